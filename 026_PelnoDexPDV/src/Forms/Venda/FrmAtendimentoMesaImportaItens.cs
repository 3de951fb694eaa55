/*
 * Modal dialog that lets the operator pick a comanda whose items are imported into a sale.
 * ImportarComanda opens it and hands back the selected entity only when the dialog ends with OK.
 * When the form is first shown, it loads in the background the items already imported into the
 * sale, records their comanda ids and lists them in a group box. Picking a comanda in the search
 * box rejects ids already imported and comandas with no items, otherwise fills the grid and the
 * big total label. Clearing the box resets both, and confirming requires a filled box.
 */
using Veltatec.Base.Enums;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.Controls;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Consultas.Venda;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmAtendimentoMesaImportaItens : Gui.Forms.FrmDialogConfirm
    {
        /// <summary>
        /// Returns true only when the dialog closed with OK and the search box still held an
        /// entity. comandaResult is read inside the using block, before the form is disposed, and
        /// stays null on cancel.
        /// </summary>
        public static bool ImportarComanda(VendaVO venda, out ComandaVO comandaResult)
        {
            comandaResult = null;

            using (FrmAtendimentoMesaImportaItens form = new(venda))
            {
                if (form.ShowDialog(Global.FrmMain) == DialogResult.OK)
                {
                    comandaResult = form.ComandaResult;
                }

                return comandaResult != null;
            }
        }

        /// <summary>
        /// Reads whatever entity the search box currently holds, so it reflects the last selection
        /// at the moment OK is pressed.
        /// </summary>
        private ComandaVO ComandaResult => txtComanda.GetEntity<ComandaVO>();

        /// <summary>
        /// Comanda ids already imported into this sale, filled once in the Shown handler and
        /// checked in TxtComanda_FillEntity to refuse a second import of the same comanda.
        /// </summary>
        private readonly IList<double> comandasImportadas = new List<double>();
        private readonly VendaVO venda;
        #region Components

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel pnlLayout;
        private Veltatec.Util.Lib.Windows.Controls.PDataGridView dataGrid;
        private Label lblComanda;
        private TableLayoutPanel pnlComanda;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtComandaDescricao;
        private SearchBox txtComanda;
        private GroupBox groupComandasImportadas;
        private Label lblComandasIncluidas;
        private Panel pnlGrid;
        private TableLayoutPanel pnlRodape;
        private Label lblTotal;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAtendimentoMesaImportaItens));
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.groupComandasImportadas = new System.Windows.Forms.GroupBox();
            this.lblComandasIncluidas = new System.Windows.Forms.Label();
            this.pnlComanda = new System.Windows.Forms.TableLayoutPanel();
            this.txtComandaDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblComanda = new System.Windows.Forms.Label();
            this.txtComanda = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.pnlGrid = new System.Windows.Forms.Panel();
            this.dataGrid = new Veltatec.Util.Lib.Windows.Controls.PDataGridView();
            this.pnlRodape = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotal = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.groupComandasImportadas.SuspendLayout();
            this.pnlComanda.SuspendLayout();
            this.pnlGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.pnlRodape.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(848, 621);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(848, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(848, 533);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 565);
            this.bottomBar.Size = new System.Drawing.Size(848, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.groupComandasImportadas, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlComanda, 0, 1);
            this.pnlLayout.Controls.Add(this.pnlGrid, 0, 2);
            this.pnlLayout.Controls.Add(this.pnlRodape, 0, 3);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 4;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(828, 513);
            this.pnlLayout.TabIndex = 1;
            // 
            // groupComandasImportadas
            // 
            this.groupComandasImportadas.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupComandasImportadas.AutoSize = true;
            this.groupComandasImportadas.Controls.Add(this.lblComandasIncluidas);
            this.groupComandasImportadas.Location = new System.Drawing.Point(1, 1);
            this.groupComandasImportadas.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
            this.groupComandasImportadas.Name = "groupComandasImportadas";
            this.groupComandasImportadas.Padding = new System.Windows.Forms.Padding(10);
            this.groupComandasImportadas.Size = new System.Drawing.Size(826, 56);
            this.groupComandasImportadas.TabIndex = 0;
            this.groupComandasImportadas.TabStop = false;
            this.groupComandasImportadas.Text = "Comanda(s) importada(s)";
            this.groupComandasImportadas.Visible = false;
            // 
            // lblComandasIncluidas
            // 
            this.lblComandasIncluidas.AutoSize = true;
            this.lblComandasIncluidas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblComandasIncluidas.Location = new System.Drawing.Point(10, 28);
            this.lblComandasIncluidas.Margin = new System.Windows.Forms.Padding(1);
            this.lblComandasIncluidas.Name = "lblComandasIncluidas";
            this.lblComandasIncluidas.Size = new System.Drawing.Size(17, 18);
            this.lblComandasIncluidas.TabIndex = 0;
            this.lblComandasIncluidas.Text = "...";
            // 
            // pnlComanda
            // 
            this.pnlComanda.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlComanda.AutoSize = true;
            this.pnlComanda.ColumnCount = 3;
            this.pnlComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlComanda.Controls.Add(this.txtComandaDescricao, 2, 0);
            this.pnlComanda.Controls.Add(this.lblComanda, 0, 0);
            this.pnlComanda.Controls.Add(this.txtComanda, 1, 0);
            this.pnlComanda.Location = new System.Drawing.Point(0, 67);
            this.pnlComanda.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlComanda.Name = "pnlComanda";
            this.pnlComanda.RowCount = 1;
            this.pnlComanda.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlComanda.Size = new System.Drawing.Size(828, 31);
            this.pnlComanda.TabIndex = 5;
            // 
            // txtComandaDescricao
            // 
            this.txtComandaDescricao.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtComandaDescricao.BorderColor = System.Drawing.Color.Silver;
            this.txtComandaDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtComandaDescricao.BorderWidth = 1;
            this.txtComandaDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtComandaDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtComandaDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtComandaDescricao.DataType = Veltatec.Base.Enums.DataType.STRING;
            this.txtComandaDescricao.Decimals = 2;
            this.txtComandaDescricao.Enabled = false;
            this.txtComandaDescricao.IsEnterTab = true;
            this.txtComandaDescricao.IsRequired = false;
            this.txtComandaDescricao.IsSelctAllOnEnter = true;
            this.txtComandaDescricao.Location = new System.Drawing.Point(199, 3);
            this.txtComandaDescricao.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
            this.txtComandaDescricao.Name = "txtComandaDescricao";
            this.txtComandaDescricao.Size = new System.Drawing.Size(628, 25);
            this.txtComandaDescricao.TabIndex = 2;
            this.txtComandaDescricao.TextMaxLength = 0;
            // 
            // lblComanda
            // 
            this.lblComanda.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblComanda.AutoSize = true;
            this.lblComanda.Location = new System.Drawing.Point(1, 1);
            this.lblComanda.Margin = new System.Windows.Forms.Padding(1);
            this.lblComanda.Name = "lblComanda";
            this.lblComanda.Size = new System.Drawing.Size(65, 29);
            this.lblComanda.TabIndex = 0;
            this.lblComanda.Text = "Comanda:";
            this.lblComanda.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtComanda
            // 
            this.txtComanda.BorderColor = System.Drawing.Color.Silver;
            this.txtComanda.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtComanda.BorderWidth = 1;
            this.txtComanda.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtComanda.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtComanda.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtComanda.DataType = Veltatec.Base.Enums.DataType.Number;
            this.txtComanda.Decimals = 2;
            this.txtComanda.DefaultTextControl = null;
            this.txtComanda.EntityType = null;
            this.txtComanda.Expressions = null;
            this.txtComanda.FormSearchType = null;
            this.txtComanda.IsEnterTab = false;
            this.txtComanda.IsRequired = false;
            this.txtComanda.IsSelctAllOnEnter = true;
            this.txtComanda.Location = new System.Drawing.Point(70, 3);
            this.txtComanda.Name = "txtComanda";
            this.txtComanda.ShowTriggerButton = true;
            this.txtComanda.Size = new System.Drawing.Size(123, 25);
            this.txtComanda.TabIndex = 1;
            this.txtComanda.TextMaxLength = 0;
            this.txtComanda.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtComanda.TriggerImage")));
            // 
            // pnlGrid
            // 
            this.pnlGrid.Controls.Add(this.dataGrid);
            this.pnlGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlGrid.Location = new System.Drawing.Point(1, 109);
            this.pnlGrid.Margin = new System.Windows.Forms.Padding(1);
            this.pnlGrid.Name = "pnlGrid";
            this.pnlGrid.Size = new System.Drawing.Size(826, 379);
            this.pnlGrid.TabIndex = 6;
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AllowUserToOrderColumns = true;
            this.dataGrid.AlternatingRowsDefaultCellBackColor = System.Drawing.Color.Empty;
            this.dataGrid.BackgroundColor = System.Drawing.Color.White;
            this.dataGrid.ColumnHeadersHeight = 30;
            this.dataGrid.DataSourceType = null;
            this.dataGrid.DefaultCellSelectionBackColor = System.Drawing.SystemColors.Highlight;
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGrid.EnableHeadersVisualStyles = false;
            this.dataGrid.GridColor = System.Drawing.Color.Silver;
            this.dataGrid.ImageCheckAll = ((System.Drawing.Bitmap)(resources.GetObject("dataGrid.ImageCheckAll")));
            this.dataGrid.ImageUncheckAll = ((System.Drawing.Bitmap)(resources.GetObject("dataGrid.ImageUncheckAll")));
            this.dataGrid.Location = new System.Drawing.Point(0, 0);
            this.dataGrid.Margin = new System.Windows.Forms.Padding(1);
            this.dataGrid.MousingOverRowsDefaultCellSelectionBackColor = System.Drawing.Color.Empty;
            this.dataGrid.MultiSelect = false;
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.RowTemplate.Height = 30;
            this.dataGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGrid.Size = new System.Drawing.Size(826, 379);
            this.dataGrid.TabIndex = 4;
            this.dataGrid.TabStop = false;
            // 
            // pnlRodape
            // 
            this.pnlRodape.AutoSize = true;
            this.pnlRodape.ColumnCount = 1;
            this.pnlRodape.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlRodape.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlRodape.Controls.Add(this.lblTotal, 0, 0);
            this.pnlRodape.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlRodape.Location = new System.Drawing.Point(0, 489);
            this.pnlRodape.Margin = new System.Windows.Forms.Padding(0);
            this.pnlRodape.Name = "pnlRodape";
            this.pnlRodape.RowCount = 1;
            this.pnlRodape.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlRodape.Size = new System.Drawing.Size(828, 24);
            this.pnlRodape.TabIndex = 7;
            // 
            // lblTotal
            // 
            this.lblTotal.AutoSize = true;
            this.lblTotal.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblTotal.Location = new System.Drawing.Point(793, 3);
            this.lblTotal.Margin = new System.Windows.Forms.Padding(3);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new System.Drawing.Size(32, 18);
            this.lblTotal.TabIndex = 8;
            this.lblTotal.Text = "0,00";
            this.lblTotal.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // FrmAtendimentoMesaImportaItens
            // 
            this.ClientSize = new System.Drawing.Size(850, 623);
            this.Name = "FrmAtendimentoMesaImportaItens";
            this.Shown += new System.EventHandler(this.FrmAtendimentoMesaImportaItens_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.groupComandasImportadas.ResumeLayout(false);
            this.groupComandasImportadas.PerformLayout();
            this.pnlComanda.ResumeLayout(false);
            this.pnlComanda.PerformLayout();
            this.pnlGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.pnlRodape.ResumeLayout(false);
            this.pnlRodape.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region Events

        public FrmAtendimentoMesaImportaItens()
        {
            InitializeComponent();
            InitComponents();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before venda is stored; a
        /// null venda makes the Shown handler load nothing.
        /// </summary>
        public FrmAtendimentoMesaImportaItens(VendaVO venda) : this()
        {
            this.venda = venda;
        }

        /// <summary>
        /// Applies title, fonts and total formatting, configures the grid, and binds the search box
        /// to the ComandaVW type with FrmMesa as its search form.
        /// </summary>
        private void InitComponents()
        {
            this.Title = "Importação de Comanda";
            this.ActiveControl = txtComanda;
            pnlComanda.Font = new Font(pnlComanda.Font.Name, FONT_SIZE_LARGE);

            lblTotal.Font = new Font(lblTotal.Font.Name, 36, FontStyle.Bold);
            lblTotal.ForeColor = Veltatec.Win.UI.Theme.VeltatecColorThemeEnviroment.Tema.FontFeaturedColor;
            lblTotal.Text = Veltatec.Base.Utils.FormaterUtils.FormatCurrency(0);

            dataGrid.ConfigureAtendimentoItemMesa();
            dataGrid.SetDefaultFontSize();
            dataGrid.KeyDown += DataGrid_KeyDown;

            ComandaVW comandaVW = new();
            txtComanda.EntityType = comandaVW.GetType();
            txtComanda.DefaultTextControl = txtComandaDescricao;
            txtComanda.FormSearchType = typeof(FrmMesa);
            // The lookup gets a pre-filter on IsEntrega with the value false.
            txtComanda.AddPreFilter(() => comandaVW.IsEntrega, false);
            txtComanda.FillEntity += TxtComanda_FillEntity;
            txtComanda.CleanedEntity += TxtComanda_CleanedEntity;

            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private void FrmAtendimentoMesaImportaItens_Shown(object sender, EventArgs e)
        {
            try
            {
                // A sale without an Id has nothing imported yet, so the group box stays hidden.
                if (venda?.Id == null)
                {
                    return;
                }

                // Repaints the form before RunTask starts, so the window is drawn while the
                // background load runs.
                Update();

                IList<VendaItemMesaVW> vendaItensImportados = RunTask("Atualizando comanda(s) importada(s)", () => VendaBusiness.GetVendaItemAtendimentoMesas(venda));

                if (vendaItensImportados.Count == 0)
                {
                    return;
                }

                StringBuilder comandasImportadasMsg = new();

                // Ids are deduplicated but the message is not: two items from comanda 5 give two
                // lines "5 (desc): value" and a single 5 in comandasImportadas.
                foreach (VendaItemMesaVW item in vendaItensImportados)
                {
                    double comandaId = item.ComandaId;
                    if (!comandasImportadas.Contains(comandaId))
                    {
                        comandasImportadas.Add(comandaId);
                    }

                    comandasImportadasMsg.AppendFormat("{0} ({1}): {2}{3}", comandaId, item.ComandaDescricao, Veltatec.Base.Utils.FormaterUtils.FormatCurrency(item.PrecoTotalLiquido), NewLine());
                }

                lblComandasIncluidas.Text = comandasImportadasMsg.ToString();
                groupComandasImportadas.Visible = true;
                groupComandasImportadas.Update();
            }
            catch (Exception ex)
            {
                // On a failed load, the exception is analysed and the dialog closes without a
                // result, since the duplicate check would have no data.
                AnalisarExcecao(ex);
                Close();
            }
        }

        private void MostrarValorTotal(decimal valorTotal)
        {
            // BeginInvoke queues the label update on the label's UI thread and returns without
            // waiting for it.
            lblTotal.BeginInvoke(new MethodInvoker(() => lblTotal.Text = Veltatec.Base.Utils.FormaterUtils.FormatCurrency(valorTotal)));
        }

        private void TxtComanda_FillEntity(object sender, SearchBoxFillEntityEventArgs e)
        {
            try
            {
                ComandaVW comanda = e.GetEntity<ComandaVW>();

                if (comandasImportadas.Contains(comanda.Id.Value))
                {
                    ToastHelper.ShowToastWarning(this, AtendimentoMesaHelper.GetComandaEstaIncluidaNaVendaInfo(comanda));
                    SearchBox.TryClearEntityWhitFocus(sender);
                    return;
                }

                // In the background, the comanda's atendimento is fetched and then its items. A
                // missing atendimento yields an empty array, so it reaches the same warning as an
                // atendimento with no items.
                IList<AtendimentoItemTempVW> atendimentoItens = RunTask("Obtendo item(s) da comanda", () =>
                {
                    AtendimentoTempVW atendimento = AtendimentoMesaHelper.ReceiveAndGetAtendimentoPorComanda(comanda);
                    return atendimento != null ? AtendimentoMesaHelper.ReceiveAndGetAtendimentoItensPorAtendimento(atendimento) : Array.Empty<AtendimentoItemTempVW>();
                });

                if (atendimentoItens.Count == 0)
                {
                    ToastHelper.ShowToastWarning(this, AtendimentoMesaHelper.GetComandaNaoPossuiAtendiementoOuItensInfo(comanda));
                    SearchBox.TryClearEntityWhitFocus(sender);
                    return;
                }

                // Total is the sum of PrecoVenda times Quantidade: items 2 × 10.00 and 1 × 5.50
                // show 25.50.
                MostrarValorTotal(atendimentoItens.Sum(i => i.PrecoVenda * i.Quantidade));

                dataGrid.DataSource = atendimentoItens;
                dataGrid.Focus();
            }
            catch (Exception ex)
            {
                // Any failure while loading also clears the search box, so a half-loaded comanda
                // cannot be confirmed.
                AnalisarExcecao(ex);
                SearchBox.TryClearEntityWhitFocus(sender);
            }
        }

        /// <summary>
        /// Clearing the box zeroes the total and unbinds the grid, so no stale items remain
        /// visible.
        /// </summary>
        private void TxtComanda_CleanedEntity(object sender, SearchBoxCleaneEntityEventArgs e)
        {
            try
            {
                MostrarValorTotal(decimal.Zero);
                dataGrid.DataSource = null;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void DataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter in the grid confirms the dialog; Handled stops the grid from also
                // processing the key.
                if (e.KeyCode == Keys.Return)
                {
                    e.Handled = true;
                    BtnConfirmar_Click(BtnCancelar, e);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing happens while the search box is empty; the label is passed along to the
                // emptiness check.
                if (PdvControlUtils.IsEmpty(txtComanda, lblComanda))
                {
                    return;
                }

                // Setting DialogResult closes the modal dialog, and ImportarComanda then reads
                // ComandaResult.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }

        }
        #endregion

        #region Functions

        /// <summary>
        /// Runs the function through BackgroundWorkerHelper with this form and the given progress
        /// message, and returns its result to the caller.
        /// </summary>
        private T RunTask<T>(string msg, Func<T> function)
        {
            return Veltatec.Win.UI.Helpers.BackgroundWorkerHelper.RunTask(this, msg, function);
        }

        #endregion
    }
}
