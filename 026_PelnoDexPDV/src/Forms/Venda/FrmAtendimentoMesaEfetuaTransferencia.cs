/*
 * Shows a modal dialog where the operator picks items of a table service, with an optional partial
 * quantity for each, either to move them to another comanda or to pay for them. Two static entry
 * points open the dialog in one of two modes and, after a confirmed close, hand back the checked
 * grid rows and the comanda loaded in the destination search box. Items load when the form is
 * shown. The check-box events and the Enter key share a dictionary of original quantities keyed by
 * row primary key, so a reduced quantity can be restored. After each change the footer label is
 * recomputed from the checked rows.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Gui.Controls;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Consultas.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmAtendimentoMesaEfetuaTransferencia : FrmDialogConfirm
    {
        /// <summary>
        /// Mode of the dialog; the Description text is passed to the quantity prompt opened from
        /// the Enter key handler.
        /// </summary>
        private enum TipoTransferencia
        {
            [Description("Transferência")]
            Transferencia,

            [Description("Pagamento")]
            Pagamento,
        }

        private readonly TipoTransferencia tipoTransferencia;

        private readonly ComandaVO comandaOrigem;
        private readonly AtendimentoTempVO atendimento;
        /// <summary>
        /// Maps a row's PrimaryKey to the quantity it had when first checked or edited; created
        /// lazily by GetQuantidadeDict and used both to restore quantities and as the upper limit
        /// for a typed quantity.
        /// </summary>
        private IDictionary<string, decimal> quantidadeDict;

        private TableLayoutPanel pnlLayout;
        private PDataGridView dataGrid;
        private Label lblInfo;
        private Label lblTotal;
        private Label lblComandaDestino;
        private SearchBox txtComandaDestino;
        private PTextBox txtComandaDestinoDescricao;
        private TableLayoutPanel pnlComandaDestino;
        private FlowLayoutPanel pnlRodape;

        private IContainer components = null;

        /// <summary>
        /// The out values are set before the dialog opens, so a cancelled dialog still yields a
        /// null comanda and an empty list; the result is true only when the dialog was confirmed
        /// with at least one checked row.
        /// </summary>
        public static bool SelecionarItensParaTransferencia(AtendimentoTempVO atendimento, out ComandaVO comandaDestino, out IList<AtendimentoItemTempVW> atendimentoItens)
        {
            comandaDestino = null;
            atendimentoItens = new AtendimentoItemTempVW[0];

            using (FrmAtendimentoMesaEfetuaTransferencia frmDialog = new FrmAtendimentoMesaEfetuaTransferencia(atendimento, TipoTransferencia.Transferencia))
            {
                frmDialog.SetSizeFromTabContentPanel();
                if (frmDialog.ShowDialog(PDV.Sistema.Global.FrmMain) == DialogResult.OK)
                {
                    atendimentoItens = frmDialog.AtendimentoItens;
                    comandaDestino = frmDialog.ComandaDestino;
                }

                return atendimentoItens?.Count > 0;
            }
        }

        /// <summary>
        /// Same flow in payment mode, where BtnConfirmar_Click does not require a destination
        /// comanda before confirming.
        /// </summary>
        public static bool SelecionarItensParaPagamento(AtendimentoTempVO atendimento, out ComandaVO comandaDestino, out IList<AtendimentoItemTempVW> atendimentoItens)
        {
            comandaDestino = null;
            atendimentoItens = new AtendimentoItemTempVW[0];

            using (FrmAtendimentoMesaEfetuaTransferencia frmDialog = new FrmAtendimentoMesaEfetuaTransferencia(atendimento, TipoTransferencia.Pagamento))
            {
                frmDialog.SetSizeFromTabContentPanel();
                if (frmDialog.ShowDialog(PDV.Sistema.Global.FrmMain) == DialogResult.OK)
                {
                    atendimentoItens = frmDialog.AtendimentoItens;
                    comandaDestino = frmDialog.ComandaDestino;
                }

                return atendimentoItens?.Count > 0;
            }
        }

        /// <summary>
        /// Filled by BtnConfirmar_Click with the checked rows as they stand at confirmation,
        /// including any quantity reduced through the Enter key.
        /// </summary>
        IList<AtendimentoItemTempVW> AtendimentoItens { get; set; }

        /// <summary>
        /// Read from the search box at the moment of the call, so it reflects whatever entity is
        /// loaded when the dialog closes.
        /// </summary>
        ComandaVO ComandaDestino => txtComandaDestino.GetEntity<ComandaVO>();

        /// <summary>
        /// Chains to the parameterless constructor so all controls exist before the mode-specific
        /// changes below are applied.
        /// </summary>
        FrmAtendimentoMesaEfetuaTransferencia(AtendimentoTempVO atendimento, TipoTransferencia tipoTransferencia) : this()
        {
            this.atendimento = atendimento;
            this.comandaOrigem = atendimento.Comanda;
            this.tipoTransferencia = tipoTransferencia;

            // Payment mode relabels the cancel button, shows the hint label and adds a filter so
            // only comandas in the Livre state can be found, on top of the not-blocked filter set
            // in InitComponents.
            if (tipoTransferencia == TipoTransferencia.Pagamento)
            {
                BtnCancelar.Text = "Ignorar";
                lblInfo.Visible = true;

                var comanda = new ComandaVW();
                txtComandaDestino.AddPreFilter(() => comanda.Estado, ComandaEstado.Livre);
            }
        }

        public FrmAtendimentoMesaEfetuaTransferencia()
        {
            this.InitializeComponent();
            this.InitComponents();
        }

        /// <summary>
        /// Runs after the designer code and wires confirmation, the grid's check events and the
        /// destination search box, which looks up ComandaVW entities through FrmMesa. The info
        /// label starts hidden; only the payment-mode constructor shows it.
        /// </summary>
        void InitComponents()
        {
            titleBar.Visible = false;

            lblInfo.SetContentFontSize(FontStyle.Bold);
            lblInfo.Visible = false;

            pnlComandaDestino.Font = new Font(pnlComandaDestino.Font.Name, FONT_SIZE_LARGE);
            lblTotal.SetTotalFontSize(FontStyle.Bold);
            lblTotal.ForeColor = Tema.FontFeaturedColor;

            BtnCancelar.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnSair;
            BtnConfirmar.Click += BtnConfirmar_Click;

            dataGrid.ConfigureAtendimentoItemMesa(true);
            dataGrid.SetDefaultFontSize(FontStyle.Regular);
            dataGrid.CheckedUncheckedRow += DataGrid_CheckedUncheckedRow;
            dataGrid.CheckedUncheckedAllRows += DataGrid_CheckedUncheckedAllRows;

            var comanda = new ComandaVW();
            this.txtComandaDestino.EntityType = comanda.GetType();
            this.txtComandaDestino.DefaultTextControl = txtComandaDestinoDescricao;
            this.txtComandaDestino.FormSearchType = typeof(FrmMesa);
            this.txtComandaDestino.AddPreFilter(() => comanda.IsBloqueada, false);
            this.txtComandaDestino.FillEntity += TxtComandaDestino_FillEntity;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            borderColor = Color.Silver;
        }

        private IDictionary<string, decimal> GetQuantidadeDict()
        {
            quantidadeDict = quantidadeDict ?? new Dictionary<string, decimal>();
            return quantidadeDict;
        }

        /// <summary>
        /// Sums PrecoVenda times the current Quantidade of each checked row. For example, checked
        /// rows of 10.00 × 2 and 5.50 × 1 show 25.50. With nothing checked the label shows a
        /// formatted zero.
        /// </summary>
        private void MostrarValorTotalSelecionado()
        {
            var valorTotal = 0M;

            var checkedRows = dataGrid.GetCheckedRows<AtendimentoItemTempVW>();
            var withRows = checkedRows.Count > 0;
            if (withRows)
                valorTotal = checkedRows.Sum(i => i.PrecoVenda * i.Quantidade);

            lblTotal.Text = valorTotal.FormatCurrency();
        }

        /// <summary>
        /// The sender carries the new checked state as a bool. Checking restores a stored quantity
        /// or records the current one. Unchecking restores the stored quantity and drops the key.
        /// Example: a row of 3 reduced to 1 through Enter (stored 3) goes back to 3 when unchecked.
        /// </summary>
        private void DataGrid_CheckedUncheckedRow(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var row = dataGrid.GetDataRow<AtendimentoItemTempVW>(e.RowIndex);
                var quantidades = GetQuantidadeDict();

                var isChecked = ((bool)sender);
                if (isChecked)
                {
                    if (quantidades.ContainsKey(row.PrimaryKey))
                    {
                        row.Quantidade = quantidades[row.PrimaryKey];
                        // The row object is changed directly, so the grid is repainted to show the
                        // restored quantity.
                        dataGrid.Invalidate();
                    }
                    else
                    {
                        quantidades.Add(row.PrimaryKey, row.Quantidade);
                    }
                }
                else
                {
                    if (quantidades.ContainsKey(row.PrimaryKey))
                    {
                        row.Quantidade = quantidades[row.PrimaryKey];
                        dataGrid.Invalidate();
                        quantidades.Remove(row.PrimaryKey);
                    }
                }

                MostrarValorTotalSelecionado();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Only the check-all case touches quantities, recording or restoring them for each checked
        /// row; unchecking all just recomputes the total.
        /// </summary>
        private void DataGrid_CheckedUncheckedAllRows(object sender, EventArgs e)
        {
            try
            {
                var quantidades = GetQuantidadeDict();

                var isChecked = ((bool)sender);
                if (isChecked)
                {
                    var rows = dataGrid.GetCheckedRows<AtendimentoItemTempVW>();
                    foreach (var row in rows)
                    {
                        if (quantidades.ContainsKey(row.PrimaryKey))
                        {
                            row.Quantidade = quantidades[row.PrimaryKey];
                            dataGrid.Invalidate();
                        }
                        else
                        {
                            quantidades.Add(row.PrimaryKey, row.Quantidade);
                        }
                    }
                }

                MostrarValorTotalSelecionado();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Enter is suppressed so the grid does not move to the next row. A quantity of 1 is taken
        /// as is; any other quantity is asked for through the quantity dialog, and cancelling it
        /// leaves the row unchanged.
        /// </summary>
        private void DataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    var row = dataGrid.GetCurrentDataRow<AtendimentoItemTempVW>();
                    if (row == null)
                        return;

                    var quantidade = row.Quantidade;

                    if (quantidade != 1)
                    {
                        var produto = new ProdutoVO();
                        // Loads only the description and the fractional-stock flag, the two
                        // product fields the quantity prompt receives.
                        produto = row.Produto.FillEntity(ExpressionList.New(() => produto.Descricao, () => produto.IsEstoqueFracionado));

                        if (!FrmAtendimentoMesaEfetuaTransferenciaInformaQtde.InformarQuantidade(this, tipoTransferencia.Description(), produto, row.Quantidade, out quantidade))
                            return;
                    }

                    var quantidades = GetQuantidadeDict();
                    // The original quantity is stored before any change, so later prompts are
                    // limited by the full amount and not by an already reduced one.
                    if (!quantidades.ContainsKey(row.PrimaryKey))
                    {
                        quantidades.Add(row.PrimaryKey, row.Quantidade);
                    }

                    if (quantidade != row.Quantidade)
                    {
                        // Example: stored original 4; typing 5 shows a warning and changes
                        // nothing, while typing 2 sets the row to 2.
                        if (quantidades[row.PrimaryKey] < quantidade)
                        {
                            ShowWarning("DataGrid_KeyDown", $"Quantidade '{quantidade}' inválida.");
                            return;
                        }

                        row.Quantidade = quantidade;
                        dataGrid.Invalidate();
                    }

                    // After a valid quantity, the row is checked if it is not already, so Enter
                    // both sets and selects it.
                    var isChecked = dataGrid.RowIsChecked(dataGrid.CurrentRow);
                    if (!isChecked)
                    {
                        dataGrid.CheckUncheckRow(dataGrid.CurrentRow);
                    }

                    MostrarValorTotalSelecionado();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Validates the picked comanda, which must differ from the origin comanda and must be
        /// usable; the helper receives true in payment mode. On failure the exception is analysed
        /// and the search box is cleared and refocused; on success focus moves to the grid.
        /// </summary>
        private void TxtComandaDestino_FillEntity(object sender, SearchBoxFillEntityEventArgs e)
        {
            try
            {
                var comanda = e.GetEntity<ComandaVW>();
                AtendimentoMesaHelper.ChecarSeComandaDeveSerDiferente(comanda, comandaOrigem);
                AtendimentoMesaHelper.ChecarSePodeUtilizarComanda(comanda, tipoTransferencia == TipoTransferencia.Pagamento);
                dataGrid.Focus();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
                SearchBox.TryClearEntityWhitFocus(sender);
            }
        }

        /// <summary>
        /// Repaints the form and shows a zero total before querying the service's items and binding
        /// them to the grid.
        /// </summary>
        private void FrmAtendimentoMesaSelecionaItemParaPagamento_Shown(object sender, EventArgs e)
        {
            try
            {
                this.Update();
                MostrarValorTotalSelecionado();

                if (atendimento != null)
                {
                    dataGrid.DataSource = AtendimentoGourmetBusiness.GetAtendimentoItens(atendimento, null);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Transfer mode stops here while the destination search box is reported empty. Both modes
        /// then require at least one checked row; otherwise a toast is shown and the dialog stays
        /// open.
        /// </summary>
        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                if (tipoTransferencia == TipoTransferencia.Transferencia)
                    if (PdvControlUtils.IsEmpty(txtComandaDestino, lblComandaDestino))
                        return;

                AtendimentoItens = dataGrid.GetCheckedRows<AtendimentoItemTempVW>();
                var withRows = AtendimentoItens.Count > 0;
                if (!withRows)
                {
                    ToastHelper.ShowToastWarning(this, "É necessário slecionar/informar pelo menos um(a) item/quantidade.");
                    dataGrid.Focus();
                    return;
                }

                // Setting DialogResult closes the modal dialog and lets the static entry points
                // read AtendimentoItens and ComandaDestino.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Disposes the designer container before the base form cleans up its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a one-column table of four rows: the hint label, the destination comanda row,
        /// the grid taking the remaining height, and a right-to-left footer holding the total. The
        /// grid's edit mode is programmatic, so quantities change only through this form's code.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmAtendimentoMesaEfetuaTransferencia));
            this.pnlLayout = new TableLayoutPanel();
            this.dataGrid = new PDataGridView();
            this.lblInfo = new Label();
            this.pnlComandaDestino = new TableLayoutPanel();
            this.txtComandaDestinoDescricao = new PTextBox();
            this.txtComandaDestino = new SearchBox();
            this.lblComandaDestino = new Label();
            this.pnlRodape = new FlowLayoutPanel();
            this.lblTotal = new Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            ((ISupportInitialize)(this.dataGrid)).BeginInit();
            this.pnlComandaDestino.SuspendLayout();
            this.pnlRodape.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new Size(638, 494);
            // 
            // titleBar
            // 
            this.titleBar.Size = new Size(638, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new Size(638, 406);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new Point(0, 438);
            this.bottomBar.Size = new Size(638, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.dataGrid, 0, 2);
            this.pnlLayout.Controls.Add(this.lblInfo, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlComandaDestino, 0, 1);
            this.pnlLayout.Controls.Add(this.pnlRodape, 0, 3);
            this.pnlLayout.Dock = DockStyle.Fill;
            this.pnlLayout.Location = new Point(10, 10);
            this.pnlLayout.Margin = new Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 4;
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.pnlLayout.Size = new Size(618, 386);
            this.pnlLayout.TabIndex = 0;
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AllowUserToOrderColumns = true;
            this.dataGrid.AlternatingRowsDefaultCellBackColor = Color.Empty;
            this.dataGrid.BackgroundColor = Color.White;
            this.dataGrid.ColumnHeadersHeight = 30;
            this.dataGrid.DataSourceType = null;
            this.dataGrid.DefaultCellSelectionBackColor = SystemColors.Highlight;
            this.dataGrid.Dock = DockStyle.Fill;
            this.dataGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dataGrid.EnableHeadersVisualStyles = false;
            this.dataGrid.GridColor = Color.Silver;
            this.dataGrid.ImageCheckAll = ((Bitmap)(resources.GetObject("dataGrid.ImageCheckAll")));
            this.dataGrid.ImageUncheckAll = ((Bitmap)(resources.GetObject("dataGrid.ImageUncheckAll")));
            this.dataGrid.Location = new Point(1, 77);
            this.dataGrid.Margin = new Padding(1);
            this.dataGrid.MousingOverRowsDefaultCellSelectionBackColor = Color.Empty;
            this.dataGrid.MultiSelect = false;
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.RowTemplate.Height = 30;
            this.dataGrid.ScrollBars = ScrollBars.Vertical;
            this.dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGrid.Size = new Size(616, 285);
            this.dataGrid.TabIndex = 2;
            this.dataGrid.KeyDown += new KeyEventHandler(this.DataGrid_KeyDown);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new Point(3, 1);
            this.lblInfo.Margin = new Padding(3, 1, 3, 20);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(547, 17);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "Selecione o(s) item(s) consumido(s) ou feche essa tela para efetuar pagamento por valor.";
            // 
            // pnlComandaDestino
            // 
            this.pnlComandaDestino.AutoSize = true;
            this.pnlComandaDestino.ColumnCount = 3;
            this.pnlComandaDestino.ColumnStyles.Add(new ColumnStyle());
            this.pnlComandaDestino.ColumnStyles.Add(new ColumnStyle());
            this.pnlComandaDestino.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlComandaDestino.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.pnlComandaDestino.Controls.Add(this.txtComandaDestinoDescricao, 2, 0);
            this.pnlComandaDestino.Controls.Add(this.txtComandaDestino, 1, 0);
            this.pnlComandaDestino.Controls.Add(this.lblComandaDestino, 0, 0);
            this.pnlComandaDestino.Dock = DockStyle.Top;
            this.pnlComandaDestino.Location = new Point(0, 38);
            this.pnlComandaDestino.Margin = new Padding(0, 0, 0, 10);
            this.pnlComandaDestino.Name = "pnlComandaDestino";
            this.pnlComandaDestino.RowCount = 1;
            this.pnlComandaDestino.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlComandaDestino.Size = new Size(618, 28);
            this.pnlComandaDestino.TabIndex = 1;
            // 
            // txtComandaDestinoDescricao
            // 
            this.txtComandaDestinoDescricao.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtComandaDestinoDescricao.BorderColor = Color.Silver;
            this.txtComandaDestinoDescricao.BorderStyle = BorderStyle.FixedSingle;
            this.txtComandaDestinoDescricao.BorderWidth = 1;
            this.txtComandaDestinoDescricao.ColorEnabled = SystemColors.Window;
            this.txtComandaDestinoDescricao.ColorError = Color.FromArgb(255, 198, 186);
            this.txtComandaDestinoDescricao.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtComandaDestinoDescricao.DataType = DataType.Text;
            this.txtComandaDestinoDescricao.Decimals = 2;
            this.txtComandaDestinoDescricao.Enabled = false;
            this.txtComandaDestinoDescricao.IsEnterTab = true;
            this.txtComandaDestinoDescricao.IsRequired = false;
            this.txtComandaDestinoDescricao.IsSelctAllOnEnter = true;
            this.txtComandaDestinoDescricao.Location = new Point(252, 3);
            this.txtComandaDestinoDescricao.Margin = new Padding(3, 3, 0, 3);
            this.txtComandaDestinoDescricao.Name = "txtComandaDestinoDescricao";
            this.txtComandaDestinoDescricao.Size = new Size(366, 22);
            this.txtComandaDestinoDescricao.TabIndex = 9;
            this.txtComandaDestinoDescricao.TextMaxLength = 0;
            // 
            // txtComandaDestino
            // 
            this.txtComandaDestino.BorderColor = Color.Silver;
            this.txtComandaDestino.BorderStyle = BorderStyle.FixedSingle;
            this.txtComandaDestino.BorderWidth = 1;
            this.txtComandaDestino.ColorEnabled = SystemColors.Window;
            this.txtComandaDestino.ColorError = Color.FromArgb(255, 198, 186);
            this.txtComandaDestino.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtComandaDestino.DataType = DataType.Code;
            this.txtComandaDestino.Decimals = 2;
            this.txtComandaDestino.DefaultTextControl = null;
            this.txtComandaDestino.EntityType = null;
            this.txtComandaDestino.Expressions = null;
            this.txtComandaDestino.FormSearchType = null;
            this.txtComandaDestino.IsEnterTab = false;
            this.txtComandaDestino.IsRequired = false;
            this.txtComandaDestino.IsSelctAllOnEnter = true;
            this.txtComandaDestino.Location = new Point(123, 3);
            this.txtComandaDestino.Name = "txtComandaDestino";
            this.txtComandaDestino.ShowTriggerButton = true;
            this.txtComandaDestino.Size = new Size(123, 22);
            this.txtComandaDestino.TabIndex = 8;
            this.txtComandaDestino.TextMaxLength = 0;
            this.txtComandaDestino.TriggerImage = ((Image)(resources.GetObject("txtComandaDestino.TriggerImage")));
            // 
            // lblComandaDestino
            // 
            this.lblComandaDestino.AutoSize = true;
            this.lblComandaDestino.Dock = DockStyle.Fill;
            this.lblComandaDestino.Location = new Point(1, 1);
            this.lblComandaDestino.Margin = new Padding(1);
            this.lblComandaDestino.Name = "lblComandaDestino";
            this.lblComandaDestino.Size = new Size(118, 26);
            this.lblComandaDestino.TabIndex = 7;
            this.lblComandaDestino.Text = "Comanda Destino:";
            this.lblComandaDestino.TextAlign = ContentAlignment.MiddleRight;
            // 
            // pnlRodape
            // 
            this.pnlRodape.AutoSize = true;
            this.pnlRodape.Controls.Add(this.lblTotal);
            this.pnlRodape.Dock = DockStyle.Bottom;
            this.pnlRodape.FlowDirection = FlowDirection.RightToLeft;
            this.pnlRodape.Location = new Point(0, 363);
            this.pnlRodape.Margin = new Padding(0);
            this.pnlRodape.Name = "pnlRodape";
            this.pnlRodape.Size = new Size(618, 23);
            this.pnlRodape.TabIndex = 2;
            // 
            // lblTotal
            // 
            this.lblTotal.AutoSize = true;
            this.lblTotal.Dock = DockStyle.Right;
            this.lblTotal.Location = new Point(583, 3);
            this.lblTotal.Margin = new Padding(3);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new Size(32, 17);
            this.lblTotal.TabIndex = 7;
            this.lblTotal.Text = "0,00";
            this.lblTotal.TextAlign = ContentAlignment.BottomRight;
            // 
            // FrmAtendimentoMesaEfetuaTransferencia
            // 
            this.ClientSize = new Size(640, 496);
            this.Name = "FrmAtendimentoMesaSelecionaItemParaPagamento";
            this.Shown += new EventHandler(this.FrmAtendimentoMesaSelecionaItemParaPagamento_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            ((ISupportInitialize)(this.dataGrid)).EndInit();
            this.pnlComandaDestino.ResumeLayout(false);
            this.pnlComandaDestino.PerformLayout();
            this.pnlRodape.ResumeLayout(false);
            this.pnlRodape.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
