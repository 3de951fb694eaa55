/*
 * Choosing a customer in the search box loads that customer's open titles into the grid, sorted by
 * due date. Clearing the customer empties the grid. The titulos field holds the last list shown,
 * and the total label and both buttons follow it. Receiving works from the checked rows or,
 * failing that, the current row. The operator first confirms capital and interest; the payment
 * form then drives five callbacks that record the receipt, print it, post it to the back office
 * and confirm the posting. A successful payment reloads the titles. Every handler routes
 * exceptions to AnalisarExcecao.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.Controls;
using Veltatec.Win.UI.Helpers;
using PelnoDex.PDV.Business.Operacoes.ECF;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Consultas.Cliente;
using PelnoDex.PDV.Forms.Financeiro.ContasReceber;
using PelnoDex.PDV.Forms.Pagamento;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;

#endregion

namespace PelnoDex.PDV.Panels.Financeiro
{
    /// <summary>
    /// Tab "Rec. Títulos": the customer's open receivables are fetched from the back office; the
    /// chosen ones are settled through the non-fiscal payment (values confirmed first), recorded on
    /// the till and sent to the back office.
    /// </summary>
    public class PanelContasReceber : PanelGenerico
    {
        #region Private Fields

        private TableLayoutPanel pnlLayout;
        private TableLayoutPanel pnlCliente;
        private FlowLayoutPanel pnlBotoes;
        private Label lblCliente;
        private SearchBox txtCliente;
        private PTextBox txtClienteNomeRazao;
        private Label lblTotal;
        private Button btnReimprimir;
        private Button btnReceber;
        private PDataGridView dataGridTitulos;

        /// <summary>
        /// Never null: it starts as an empty array, and MostrarTitulos also substitutes an empty
        /// array for a null list.
        /// </summary>
        private IList<FinanceiroContasReceberVW> titulos = new FinanceiroContasReceberVW[0];

        #endregion

        #region Properties

        /// <summary>
        /// DoKeyDown uses this to decide whether Escape has a customer to clear.
        /// </summary>
        internal bool ContemClienteSelecionado => txtCliente.GetEntity<ClienteVW>() != null;

        private ClienteVW Cliente => txtCliente.GetEntity<ClienteVW>();

        #endregion

        #region Constructors

        public PanelContasReceber()
        {
            InitializeComponent();
            InitComponent();
        }

        #endregion

        #region Private Methods

        private void InitComponent()
        {
            var cliente = new ClienteVW();
            txtCliente.EntityType = cliente.GetType();
            txtCliente.DefaultTextControl = txtClienteNomeRazao;
            txtCliente.FormSearchType = typeof(FrmCliente);
            // Customers are searched by Id and NomeRazao. The lambdas only name properties of the
            // throwaway cliente, whose type is also the EntityType.
            txtCliente.Expressions = Veltatec.Data.Framework.Criteria.ExpressionList.New(() => cliente.Id, () => cliente.NomeRazao);
            // Every customer fill triggers a fresh fetch. Clearing shows an empty list, which also
            // disables both buttons.
            txtCliente.FillEntity += (sender, e) => Executar(AtualizarTitulos);
            txtCliente.CleanedEntity += (sender, e) => Executar(() => MostrarTitulos(new FinanceiroContasReceberVW[0]));

            dataGridTitulos.ConfigureDefaultAttributes();
            dataGridTitulos.SetDefaultFontSize();
            // The check box column has no DataPropertyName, so its ticks are not stored on the
            // titles.
            dataGridTitulos.AddColumn(new DataGridViewCheckBoxColumn
            {
                Name = "CheckBoxColumn",
                HeaderText = "Receber",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
            });
            // Column names come from nameof, so each column stays bound to the view property of
            // the same name.
            AddColumn(nameof(FinanceiroContasReceberVW.NumeroDocumento), "Documento", DataGridViewAutoSizeColumnMode.Fill, null);
            AddColumn(nameof(FinanceiroContasReceberVW.Emissao), "Emissão", DataGridViewAutoSizeColumnMode.AllCells, "dd/MM/yyyy");
            AddColumn(nameof(FinanceiroContasReceberVW.Vencimento), "Vencimento", DataGridViewAutoSizeColumnMode.AllCells, "dd/MM/yyyy");
            AddColumn(nameof(FinanceiroContasReceberVW.DiasAtraso), "Atraso", DataGridViewAutoSizeColumnMode.AllCells, null);
            AddColumn(nameof(FinanceiroContasReceberVW.Valor), "Valor", DataGridViewAutoSizeColumnMode.AllCells, "#,##0.00");
            AddColumn(nameof(FinanceiroContasReceberVW.ValorJuros), "Juros", DataGridViewAutoSizeColumnMode.AllCells, "#,##0.00");
            AddColumn(nameof(FinanceiroContasReceberVW.ValorMulta), "Multa", DataGridViewAutoSizeColumnMode.AllCells, "#,##0.00");

            btnReceber.Click += (sender, e) => Executar(ReceberTitulos);
            // Reprint uses the same selection rule as receiving: checked rows, else the current
            // row.
            btnReimprimir.Click += (sender, e) => Executar(() => FrmPainelReimpressoes.MostrarImpresoes(GetTitulosSelecionados()));
        }

        /// <summary>
        /// Each text column binds to the property named by name. A null format leaves the values
        /// unformatted.
        /// </summary>
        private void AddColumn(string name, string header, DataGridViewAutoSizeColumnMode autoSize, string format)
        {
            dataGridTitulos.AddColumn(new DataGridViewTextBoxColumn
            {
                Name = name,
                DataPropertyName = name,
                HeaderText = header,
                AutoSizeMode = autoSize,
                DefaultCellStyle = new DataGridViewCellStyle { Format = format }
            });
        }

        /// <summary>
        /// Wraps event handlers so an exception is handed to AnalisarExcecao rather than escaping
        /// the event.
        /// </summary>
        private void Executar(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void AtualizarTitulos()
        {
            var cliente = Cliente;
            if (cliente == null)
                return;

            // Without a customer nothing is fetched and the grid keeps its rows. Otherwise the
            // list RunTask returns goes straight to MostrarTitulos.
            MostrarTitulos(RunTask("Obtendo títulos em aberto no Sistema Gestor",
                () => ContasReceberHelper.ReceiveAndGetFinanceiroContasReceberCollection(cliente)));
        }

        private void MostrarTitulos(IList<FinanceiroContasReceberVW> list)
        {
            titulos = list ?? new FinanceiroContasReceberVW[0];
            // The grid gets a copy ordered by due date, while titulos keeps the order it was
            // received in.
            dataGridTitulos.DataSource = titulos.OrderBy(t => t.Vencimento).ToList();
            // The total covers every listed title, not just the selected ones. For example, titles
            // of 100.00 + 2.00 interest + 1.00 fine and 50.00 with none sum to 153.00.
            lblTotal.Text = $"Total em aberto: {FormaterUtils.FormatCurrency(titulos.Sum(t => t.Valor + t.ValorJuros + t.ValorMulta), 2)}";
            // The buttons are enabled only while at least one title is listed. SetButton creates
            // them disabled.
            btnReceber.Enabled = titulos.Count > 0;
            btnReimprimir.Enabled = titulos.Count > 0;
        }

        /// <summary>
        /// The checked titles, or the current one when none is checked.
        /// </summary>
        private IList<FinanceiroContasReceberVW> GetTitulosSelecionados()
        {
            if (dataGridTitulos.CheckedRowsCount > 0)
                return dataGridTitulos.GetCheckedRows<FinanceiroContasReceberVW>();

            // With no current row, as in an empty grid, the result is an empty array, which
            // ReceberTitulos rejects with a warning.
            var titulo = dataGridTitulos.CurrentRow == null ? null : dataGridTitulos.GetCurrentDataRow<FinanceiroContasReceberVW>();
            return titulo == null ? new FinanceiroContasReceberVW[0] : new[] { titulo };
        }

        private void ReceberTitulos()
        {
            var cliente = Cliente;
            var selecionados = GetTitulosSelecionados();
            if (cliente == null || selecionados.Count == 0)
            {
                ShowWarning("Selecione o cliente e o(s) título(s) a receber.");
                return;
            }

            // Capital is the titles' face value; interest and fine are offered as the interest
            // the operator may change in the confirmation.
            var capital = selecionados.Sum(t => t.Valor);
            // Example: Valor 100 and 50, ValorJuros 2 and 0, ValorMulta 1 and 0 give capital 150
            // and juros 3.
            var juros = selecionados.Sum(t => t.ValorJuros + t.ValorMulta);

            // From here on the confirmed values and titles replace the computed ones. If the
            // operator cancels, the method ends here.
            if (!FrmContasReceberConfirmaValores.ConfirmarValores(cliente, selecionados, capital, juros,
                    out var capitalConfirmado, out var jurosConfirmado, out var titulosConfirmados))
                return;

            // The receipt record settles titulosConfirmados, not the first selection. The back
            // office receives the titles that GetTituloBaixadoCollection finds for the operation
            // id.
            var actions = new EfetuaPagamentoNaoFiscalActionBusinessArgs
            {
                OnSetTitle = () => $"Recebimento de Título(s) - {cliente.DefaultText}",
                OnConcretizaPagamento = args => ComprovanteNaoFiscalBusiness.EfetuarRecebimentoTitulo(args.EntityManager, args.LancamentoNaoFiscal,
                    args.Abertura, args.Operacao, args.PagamentoNaoFiscalArgsList, titulosConfirmados, AppConfig.Ambiente.NumeroSerie),
                OnImprimiComprovantesPagamento = args => PrintEngineHelper.ImprimirCupomRecebimentoTitulo(args.Operador, args.PagamentoNaoFiscalArgsList),
                OnEfetuaPagamentoSistemaGestor = args => ContasReceberHelper.EfetuarRecebimentosNoSistemaGestor(args.LancamentoNaoFiscal, args.OperacaoPagamentoList,
                    FinanceiroContasReceberBusiness.GetTituloBaixadoCollection((double)args.LancamentoNaoFiscal.Operacao.Id)),
                OnPagamentoConcluido = OnPagamentoConcluido
            };

            // The grid is refetched only when the payment form reports success.
            if (FrmPagamentoNaoFiscal.EfetuarBaixaTitulosContasReceber(cliente, capitalConfirmado, jurosConfirmado, actions))
                AtualizarTitulos();
        }

        /// <summary>
        /// The settlement is marked as sent only when the back office returned its id.
        /// </summary>
        private static void OnPagamentoConcluido(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, double? idGestor)
        {
            if (lancamentoNaoFiscal == null || idGestor == null)
                return;

            FinanceiroContasReceberBusiness.ConfirmarEnvioRecebimento(lancamentoNaoFiscal, idGestor);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Called when the tab is selected: focus on the customer.
        /// </summary>
        internal void CarregarPanelContasReceber()
        {
            txtCliente.Focus();
        }

        internal void LimparCampos()
        {
            txtCliente.ClearEntity();
        }

        /// <summary>
        /// F12 receives the selected titles; F9 reprints; Escape clears the customer.
        /// </summary>
        public void DoKeyDown(KeyEventArgs e)
        {
            try
            {
                // Each key acts only while its button is enabled, so the shortcuts follow the same
                // rules as the buttons. SuppressKeyPress keeps the key from producing a KeyPress.
                if (e.KeyCode == Keys.F12 && btnReceber.Enabled)
                {
                    e.SuppressKeyPress = true;
                    ReceberTitulos();
                }
                else if (e.KeyCode == Keys.F9 && btnReimprimir.Enabled)
                {
                    e.SuppressKeyPress = true;
                    FrmPainelReimpressoes.MostrarImpresoes(GetTitulosSelecionados());
                }
                else if (e.KeyCode == Keys.Escape && ContemClienteSelecionado)
                {
                    e.SuppressKeyPress = true;
                    LimparCampos();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #endregion

        #region Component

        /// <summary>
        /// Three rows: the customer row (label, 150-wide code box, read-only name filling the
        /// rest), the grid taking all remaining height, and the button row.
        /// </summary>
        private void InitializeComponent()
        {
            pnlLayout = new TableLayoutPanel();
            pnlCliente = new TableLayoutPanel();
            pnlBotoes = new FlowLayoutPanel();
            lblCliente = new Label();
            txtCliente = new SearchBox();
            txtClienteNomeRazao = new PTextBox();
            lblTotal = new Label();
            btnReimprimir = new Button();
            btnReceber = new Button();
            dataGridTitulos = new PDataGridView();

            pnlLayout.SuspendLayout();
            SuspendLayout();

            lblCliente.AutoSize = true;
            lblCliente.Anchor = AnchorStyles.Left;
            lblCliente.Text = "Cliente";
            txtClienteNomeRazao.ReadOnly = true;
            txtClienteNomeRazao.Dock = DockStyle.Fill;
            txtCliente.Width = 150;

            pnlCliente.AutoSize = true;
            pnlCliente.Dock = DockStyle.Fill;
            pnlCliente.ColumnCount = 3;
            pnlCliente.ColumnStyles.Add(new ColumnStyle());
            pnlCliente.ColumnStyles.Add(new ColumnStyle());
            pnlCliente.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlCliente.Controls.Add(lblCliente, 0, 0);
            pnlCliente.Controls.Add(txtCliente, 1, 0);
            pnlCliente.Controls.Add(txtClienteNomeRazao, 2, 0);

            dataGridTitulos.Dock = DockStyle.Fill;
            dataGridTitulos.Name = "dataGridTitulos";

            lblTotal.AutoSize = true;
            lblTotal.Anchor = AnchorStyles.Left;

            pnlBotoes.AutoSize = true;
            pnlBotoes.Dock = DockStyle.Fill;
            pnlBotoes.FlowDirection = FlowDirection.RightToLeft;
            pnlBotoes.Controls.Add(btnReceber);
            pnlBotoes.Controls.Add(btnReimprimir);
            pnlBotoes.Controls.Add(lblTotal);
            SetButton(btnReceber, "Receber (F12)");
            SetButton(btnReimprimir, "Reimprimir (F9)");

            pnlLayout.ColumnCount = 1;
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlLayout.RowCount = 3;
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Controls.Add(pnlCliente, 0, 0);
            pnlLayout.Controls.Add(dataGridTitulos, 0, 1);
            pnlLayout.Controls.Add(pnlBotoes, 0, 2);

            pnlMain.Controls.Add(pnlLayout);
            Name = "PanelContasReceber";

            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// RightToLeft flow puts Receber at the far right, with Reimprimir and then the total to
        /// its left. Every button starts disabled until MostrarTitulos finds titles.
        /// </summary>
        private static void SetButton(Button button, string text)
        {
            button.AutoSize = true;
            button.MinimumSize = new System.Drawing.Size(150, 45);
            button.FlatStyle = FlatStyle.Flat;
            button.Text = text;
            button.Enabled = false;
        }

        #endregion
    }
}
