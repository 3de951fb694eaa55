/*
 * Shows the pending pre-sales in a grid and hands the user's choice to FrmMain, either as a sale
 * or as a cancellation. AtualizarDataGrid empties the grid, disables both actions and loads the
 * list in the background. AtualizarDataGridTaskCompleted then fills the grid sorted by date and
 * enables the actions only when rows came back. The buttons and the A, F11 and F12 keys all reach
 * the same methods, and each path sends exceptions to AnalisarExcecao. Confirming takes the
 * checked rows or the current row and checks the merge settings before importing; cancelling
 * always works on the current row.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Helpers;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;

#endregion

namespace PelnoDex.PDV.Panels.Venda
{
    /// <summary>
    /// Tab of the pre-sales (counter pre-sales and orders launched in the back office): lists them
    /// from the back office, imports the chosen ones into a sale (several are merged when the
    /// configuration allows) or cancels one.
    /// </summary>
    public class PanelPreVenda : PanelGenericoVenda
    {
        #region Private Fields

        private TableLayoutPanel pnlLayout;
        private FlowLayoutPanel pnlBotoes;
        private Button btnAtualizar;
        private Button btnCancelar;
        private Button btnConfirmar;
        private PDataGridView dataGridPreVendas;

        #endregion

        #region Constructors

        public PanelPreVenda()
        {
            InitializeComponent();
            InitComponent();
        }

        #endregion

        #region Private Methods

        private void InitComponent()
        {
            dataGridPreVendas.ConfigureDefaultAttributes();
            dataGridPreVendas.SetDefaultFontSize();

            // Checked rows are imported together (merged) into one sale.
            dataGridPreVendas.AddColumn(new DataGridViewCheckBoxColumn
            {
                Name = "CheckBoxColumn",
                HeaderText = "Mesclar",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                Visible = AppConfig.PreVenda.IsPermiteMesclar
            });
            // AddColumn uses the name as DataPropertyName too, so each nameof binds the column to
            // that PreVendaDto property; the format pads a numeric id to ten digits, e.g. 42 is
            // shown as 0000000042.
            AddColumn(nameof(PreVendaDto.Id), "Número", DataGridViewAutoSizeColumnMode.AllCells, "0000000000");
            AddColumn(nameof(PreVendaDto.DataHora), "Data/Hora", DataGridViewAutoSizeColumnMode.AllCells, "dd/MM/yyyy HH:mm");
            AddColumn(nameof(PreVendaDto.ClienteNomeRazao), "Cliente", DataGridViewAutoSizeColumnMode.Fill, null);
            AddColumn(nameof(PreVendaDto.VendedorNomeRazao), "Vendedor", DataGridViewAutoSizeColumnMode.AllCells, null);
            AddColumn(nameof(PreVendaDto.Comprador), "Comprador", DataGridViewAutoSizeColumnMode.AllCells, null);
            // The returned column is adjusted in place, so the payment column appears only when
            // the configuration asks for it.
            AddColumn(nameof(PreVendaDto.FormaPagamentoDescricao), "Forma Pagamento", DataGridViewAutoSizeColumnMode.AllCells, null)
                .Visible = AppConfig.PreVenda.IsMostrarFormaPagamentoNoGrid;
            // The format shows two decimals with the current culture's group separator, e.g.
            // 1234.5 becomes 1,234.50 or 1.234,50; right alignment lines the amounts up.
            AddColumn(nameof(PreVendaDto.ValorTotal), "Valor", DataGridViewAutoSizeColumnMode.AllCells, "#,##0.00")
                .DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // Every handler goes through Executar, so an exception thrown from a click reaches
            // AnalisarExcecao instead of escaping the event.
            btnAtualizar.Click += (sender, e) => Executar(AtualizarDataGrid);
            btnConfirmar.Click += (sender, e) => Executar(ConfirmarPreVenda);
            btnCancelar.Click += (sender, e) => Executar(CancelarPreVenda);
        }

        private DataGridViewColumn AddColumn(string name, string header, DataGridViewAutoSizeColumnMode autoSize, string format)
        {
            var column = new DataGridViewTextBoxColumn
            {
                Name = name,
                DataPropertyName = name,
                HeaderText = header,
                AutoSizeMode = autoSize,
                DefaultCellStyle = new DataGridViewCellStyle { Format = format }
            };
            dataGridPreVendas.AddColumn(column);
            return column;
        }

        /// <summary>
        /// Runs the action and passes any exception to AnalisarExcecao without rethrowing, so the
        /// caller carries on as if the action had returned.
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

        /// <summary>
        /// The checked rows, or the current row when none is checked.
        /// </summary>
        private IList<PreVendaDto> GetPreVendasSelecionadas()
        {
            // Any checked row wins over the current row; the current row counts only when nothing
            // is checked.
            if (dataGridPreVendas.CheckedRowsCount > 0)
                return dataGridPreVendas.GetCheckedRows<PreVendaDto>();

            var preVenda = dataGridPreVendas.CurrentRow == null ? null : dataGridPreVendas.GetCurrentDataRow<PreVendaDto>();
            // An empty array rather than null comes back when there is no current row, so callers
            // only test Count.
            return preVenda == null ? new PreVendaDto[0] : new[] { preVenda };
        }

        private void ConfirmarPreVenda()
        {
            var preVendasDto = GetPreVendasSelecionadas();
            if (preVendasDto.Count == 0)
            {
                ShowWarning("Selecione uma pré-venda.");
                dataGridPreVendas.Focus();
                return;
            }

            // Several pre-sales mean a merge. It is refused when merging is off; when it is on, a
            // supervisor must authenticate only if the configuration requires it. A failed
            // authentication returns without any message.
            if (preVendasDto.Count > 1)
            {
                if (!AppConfig.PreVenda.IsPermiteMesclar)
                {
                    ShowWarning("Não é permitido mesclar pré-vendas.");
                    return;
                }
                if (AppConfig.PreVenda.IsRequerSenhaSupervisorAoMesclar &&
                    !FrmAutenticaPessoa.AutenticarSupervisor(FrmMain, "Mesclar Pré-Vendas", $"{preVendasDto.Count} pré-vendas"))
                {
                    return;
                }
            }

            // The pre-sales are received into the local database, then the back office decides
            // which one the sale is based on (a counter pre-sale is copied under a new id).
            var preVenda = RunTask("Importando pré-venda(s)", () =>
            {
                var preVendas = PreVendaHelper.ReceiveAndGetPreVendas(preVendasDto);
                // When nothing was received the lambda yields null, which leads to the warning
                // below instead of calling IniciarPreVendaNoSistemaGestor with an empty list.
                return preVendas.Count == 0 ? null : PreVendaHelper.IniciarPreVendaNoSistemaGestor(preVendas);
            });

            if (preVenda == null)
            {
                ShowWarning("Falha ao importar pré-venda do Sistema Gestor.");
                return;
            }

            // Only the single pre-sale returned by the back office reaches FrmMain, even when
            // several were merged.
            FrmMain.ConfirmarPreVenda(preVenda);
        }

        private void CancelarPreVenda()
        {
            // Cancelling ignores checked rows and uses the current row alone.
            var preVendaDto = dataGridPreVendas.CurrentRow == null ? null : dataGridPreVendas.GetCurrentDataRow<PreVendaDto>();
            if (preVendaDto == null)
            {
                ShowWarning("Selecione uma pré-venda.");
                return;
            }

            // The back office refuses (throws) when the pre-sale cannot be cancelled.
            var preVenda = RunTask("Cancelando pré-venda", () =>
            {
                // The id is converted to a double because the check takes an array of ids; here
                // the array always holds exactly one.
                PreVendaHelper.ChecarSePodeCancelarPreVendasNoSistemaGestor(new[] { Convert.ToDouble(preVendaDto.Id) });
                return PreVendaHelper.ReceiveAndGetPreVenda(preVendaDto);
            });

            if (preVenda == null)
            {
                ShowWarning("Falha ao obter pré-venda do Sistema Gestor.");
                return;
            }

            FrmMain.CancelarPreVenda(preVenda);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Called when the tab is selected: the actions wait for the refresh.
        /// </summary>
        internal void CarregarPanelPreVenda()
        {
            btnConfirmar.Enabled = false;
            btnCancelar.Enabled = false;
        }

        internal void AtualizarDataGrid()
        {
            // Emptying the grid and disabling the buttons first means no stale row can be
            // confirmed or cancelled while the new list loads. They stay disabled if the load
            // fails or is cancelled.
            dataGridPreVendas.DataSource = new PreVendaDto[0];
            btnConfirmar.Enabled = false;
            btnCancelar.Enabled = false;

            // All filters are passed as null. A null result or a null PreVendas becomes an empty
            // array, so a successful task always hands the completion a list.
            RunTaskContinueWith("Atualizando pré-venda(s)",
                () => PreVendaHelper.ReceiveAndGetPreVendaDto(null, null, null, null, null)?.PreVendas ?? new PreVendaDto[0],
                AtualizarDataGridTaskCompleted);
        }

        private void AtualizarDataGridTaskCompleted(TaskCompletionResult<IList<PreVendaDto>> taskCompletion)
        {
            try
            {
                if (taskCompletion.IsCanceled)
                    return;

                // Rethrowing sends the task's exception into the catch below, to the same
                // AnalisarExcecao as the other actions.
                if (taskCompletion.IsFaulted)
                    throw taskCompletion.Exception;

                // Rows are shown oldest first by DataHora.
                var preVendas = taskCompletion.Result.OrderBy(p => p.DataHora).ToList();
                dataGridPreVendas.DataSource = preVendas;

                btnConfirmar.Enabled = preVendas.Count > 0;
                btnCancelar.Enabled = preVendas.Count > 0;
                dataGridPreVendas.Focus();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// A refreshes; F12 imports the selected pre-sale(s) into a sale; F11 cancels the current one.
        /// </summary>
        public void DoKeyDown(KeyEventArgs e)
        {
            try
            {
                // Plain A refreshes with no enabled check, while F12 and F11 act only while their
                // button is enabled, so the keys follow the buttons' state. SuppressKeyPress keeps
                // the key from also reaching the focused control as a typed character.
                if (e.KeyCode == Keys.A)
                {
                    e.SuppressKeyPress = true;
                    AtualizarDataGrid();
                }
                else if (e.KeyCode == Keys.F12 && btnConfirmar.Enabled)
                {
                    e.SuppressKeyPress = true;
                    ConfirmarPreVenda();
                }
                else if (e.KeyCode == Keys.F11 && btnCancelar.Enabled)
                {
                    e.SuppressKeyPress = true;
                    CancelarPreVenda();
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
        /// The grid's row takes all remaining height (100 percent) and the button row, with a
        /// default RowStyle, is sized to its content. Because the button flow runs right to left,
        /// the first button added sits rightmost: Confirmar on the edge, then Cancelar, then
        /// Atualizar.
        /// </summary>
        private void InitializeComponent()
        {
            pnlLayout = new TableLayoutPanel();
            pnlBotoes = new FlowLayoutPanel();
            btnAtualizar = new Button();
            btnCancelar = new Button();
            btnConfirmar = new Button();
            dataGridPreVendas = new PDataGridView();

            pnlLayout.SuspendLayout();
            SuspendLayout();

            pnlLayout.ColumnCount = 1;
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlLayout.RowCount = 2;
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Margin = new Padding(0);
            pnlLayout.Controls.Add(dataGridPreVendas, 0, 0);
            pnlLayout.Controls.Add(pnlBotoes, 0, 1);

            dataGridPreVendas.Dock = DockStyle.Fill;
            dataGridPreVendas.Name = "dataGridPreVendas";

            pnlBotoes.AutoSize = true;
            pnlBotoes.Dock = DockStyle.Fill;
            pnlBotoes.FlowDirection = FlowDirection.RightToLeft;
            pnlBotoes.Controls.Add(btnConfirmar);
            pnlBotoes.Controls.Add(btnCancelar);
            pnlBotoes.Controls.Add(btnAtualizar);

            SetButton(btnConfirmar, "Confirmar (F12)");
            SetButton(btnCancelar, "Cancelar (F11)");
            SetButton(btnAtualizar, "Atualizar (A)");

            pnlMain.Controls.Add(pnlLayout);
            Name = "PanelPreVenda";

            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            ResumeLayout(false);
        }

        private static void SetButton(Button button, string text)
        {
            button.AutoSize = true;
            // AutoSize lets a button grow to fit its text, but this minimum keeps it at least 150
            // by 45 pixels.
            button.MinimumSize = new System.Drawing.Size(150, 45);
            button.FlatStyle = FlatStyle.Flat;
            button.Text = text;
        }

        #endregion
    }
}
