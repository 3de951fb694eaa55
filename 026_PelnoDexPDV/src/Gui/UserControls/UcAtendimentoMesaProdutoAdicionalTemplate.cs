/*
 * A WinForms row control for one add-on item. It shows the item's description and a quantity/price
 * label, plus either a check box or plus/minus buttons, chosen by IsAceitaMultiplosAdicionais.
 * Quantidade changes through the buttons or the check box, and each change invokes OnClick so the
 * owner can recalculate. PrecoTotal is Quantidade times the item's PrecoAdicional. New builds an
 * instance docked to the top and auto-sized, so several rows can be stacked in one container.
 * Exceptions from the handlers are shown as messages on the containing form.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Gui.UserControls
{
    public class UcAtendimentoMesaProdutoAdicionalTemplate : UserControl
    {
        #region Atributos
        private IContainer components = null;
        private TableLayoutPanel pnlLayout;
        private Button btnMenos;
        private Button btnMais;
        private Label lblDescricao;
        private Label lblValorTotal;
        private CheckBox chkAdicional;
        #endregion

        #region Métodos Estáticos
        /// <summary>
        /// The item must not be null, because the constructor reads its fields directly.
        /// </summary>
        public static UcAtendimentoMesaProdutoAdicionalTemplate New(ProdutoAdicionalCategoriaItem produtoAdicionalCategoriaEmbalagem)
        {
            var template = new UcAtendimentoMesaProdutoAdicionalTemplate(produtoAdicionalCategoriaEmbalagem)
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Margin = new Padding(0)
            };
            return template;
        }
        #endregion

        #region Propriedades
        public ProdutoAdicionalCategoriaItem ProdutoAdicionalCategoriaItem { get; private set; }
        public decimal Quantidade { get; private set; }
        /// <summary>
        /// Gives 0 when no item is attached, for example when the parameterless constructor was
        /// used.
        /// </summary>
        public decimal Preco { get { return GetPreco(); } }
        /// <summary>
        /// Example: Quantidade 2 and Preco 3.50 give 7.00.
        /// </summary>
        public decimal PrecoTotal { get { return Quantidade * Preco; } }
        public override string ToString()
        {
            return ProdutoAdicionalCategoriaItem != null ? ProdutoAdicionalCategoriaItem.ToString() : base.ToString();
        }
        /// <summary>
        /// The owner's callback, invoked after each quantity change made through the buttons or the
        /// check box. When it is null, nobody is notified.
        /// </summary>
        public Action OnClick { get; set; }
        #endregion

        #region Construtores
        public UcAtendimentoMesaProdutoAdicionalTemplate()
        {
            InitializeComponent();

            FontSizeHelper.SetContentFontSize(this.pnlLayout, FontStyle.Regular);
            // Clears the designer placeholder text so it never shows before the first real value.
            this.lblValorTotal.Text = string.Empty;
            this.pnlLayout.Padding = new Padding(0, 5, 0, 5);
        }
        public UcAtendimentoMesaProdutoAdicionalTemplate(ProdutoAdicionalCategoriaItem produtoAdicionalCategoriaItem)
            : this()
        {
            this.ProdutoAdicionalCategoriaItem = produtoAdicionalCategoriaItem;

            this.lblDescricao.Text = produtoAdicionalCategoriaItem.ProdutoAdicionalDescricao;
            // Only one input mode is visible: the check box for single-choice items, or the
            // plus/minus pair for items that accept several.
            this.chkAdicional.Visible = !produtoAdicionalCategoriaItem.IsAceitaMultiplosAdicionais;

            this.btnMais.Visible = produtoAdicionalCategoriaItem.IsAceitaMultiplosAdicionais;
            this.btnMenos.Visible = produtoAdicionalCategoriaItem.IsAceitaMultiplosAdicionais;

            // Quantidade is still 0 here, so the label shows the unit price if it is above 0, and
            // is empty otherwise.
            this.MostrarValorTotal();
        }
        #endregion

        #region Eventos
        private void BtnMenos_Click(object sender, EventArgs e)
        {
            try
            {
                this.DiminuirQuantidade();
            }
            catch (Exception ex)
            {
                // Turns any exception into a message box on the form instead of letting it escape
                // the click handler.
                this.ShowError(ex.Message);
            }
        }
        private void BtnMais_Click(object sender, EventArgs e)
        {
            try
            {
                this.AumentarQuantidade();
            }
            catch (Exception ex)
            {
                this.ShowError(ex.Message);
            }
        }
        #endregion

        #region Métodos
        private void AumentarQuantidade()
        {
            // The quantity has no upper limit. Every click adds exactly 1.
            this.Quantidade += 1;

            this.MostrarValorTotal();

            this.OnClick?.Invoke();
        }
        private void DiminuirQuantidade()
        {
            // The quantity never goes below 0. At 0 a minus click does nothing and OnClick is not
            // raised.
            if (this.Quantidade > 0)
            {
                this.Quantidade -= 1;

                this.MostrarValorTotal();

                this.OnClick?.Invoke();
            }
        }
        private decimal GetPreco()
        {
            if (this.ProdutoAdicionalCategoriaItem == null)
                return 0;

            return this.ProdutoAdicionalCategoriaItem.PrecoAdicional;
        }
        private void MostrarValorTotal()
        {
            // There are four cases. Example: Quantidade 2 and Preco 1.50 give "2 X price = total"
            // with 1.50 and 3.00 in currency format. If the price is 0, only the quantity is
            // shown. If the quantity is 0, only the price is shown. If both are 0, the label is
            // empty.
            if (this.Preco > 0 && this.Quantidade > 0)
            {
                this.lblValorTotal.Text = string.Format("{0} X {1} = {2}"
                    , this.Quantidade.FormatDoubleOrLong()
                    , this.Preco.FormatCurrency()
                    , (this.Preco * this.Quantidade).FormatCurrency()
                );
            }
            else if (this.Preco == 0 && this.Quantidade > 0)
            {
                this.lblValorTotal.Text = this.Quantidade.FormatDoubleOrLong();
            }
            else if (this.Preco > 0 && this.Quantidade == 0)
            {
                this.lblValorTotal.Text = this.Preco.FormatCurrency();
            }
            else
            {
                this.lblValorTotal.Text = string.Empty;
            }
        }
        #endregion
        private void ChkAdicional_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                var chk = (CheckBox)sender;
                // The check box sets the quantity outright to 1 when checked and to 0 when
                // unchecked. It does not increment.
                this.Quantidade = chk.Checked ? 1 : 0;

                this.OnClick?.Invoke();
            }
            catch (Exception ex)
            {
                this.ShowError(ex.Message);
            }
        }
        private void LblDescricao_Click(object sender, EventArgs e)
        {
            // Clicks on the description or the value label toggle the check box only in
            // single-choice mode. In multiple mode they are ignored.
            if (this.chkAdicional.Visible)
            {
                this.chkAdicional.Checked = !this.chkAdicional.Checked;
                this.chkAdicional.Focus();
            }
        }
        private void ShowError(string msg)
        {
            // Shows the error through the containing form, using InvokeIfRequired to run it on
            // that form's thread.
            this.FindForm().InvokeIfRequired((form) => form.ShowError(msg));
        }
        public bool ShowBorder { get; set; } = true;
        private void PnlLayout_Paint(object sender, PaintEventArgs e)
        {
            if (this.ShowBorder)
            {
                ((Control)sender).DrawBottonLine(e.Graphics, Color.Silver, 2f);
            }
        }
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The grid has five columns: description (fills the remaining width), value, minus, plus
        /// and check box. The buttons have TabStop off, so keyboard focus skips them.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.btnMenos = new System.Windows.Forms.Button();
            this.btnMais = new System.Windows.Forms.Button();
            this.lblDescricao = new System.Windows.Forms.Label();
            this.lblValorTotal = new System.Windows.Forms.Label();
            this.chkAdicional = new System.Windows.Forms.CheckBox();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.AutoSize = true;
            this.pnlLayout.ColumnCount = 5;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.Controls.Add(this.btnMenos, 2, 0);
            this.pnlLayout.Controls.Add(this.btnMais, 3, 0);
            this.pnlLayout.Controls.Add(this.lblDescricao, 0, 0);
            this.pnlLayout.Controls.Add(this.lblValorTotal, 1, 0);
            this.pnlLayout.Controls.Add(this.chkAdicional, 4, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 1;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(425, 32);
            this.pnlLayout.TabIndex = 2;
            this.pnlLayout.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlLayout_Paint);
            // 
            // btnMenos
            // 
            this.btnMenos.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnMenos.Location = new System.Drawing.Point(341, 1);
            this.btnMenos.Margin = new System.Windows.Forms.Padding(1);
            this.btnMenos.Name = "btnMenos";
            this.btnMenos.Size = new System.Drawing.Size(30, 30);
            this.btnMenos.TabIndex = 2;
            this.btnMenos.TabStop = false;
            this.btnMenos.Text = "-";
            this.btnMenos.UseVisualStyleBackColor = true;
            this.btnMenos.Click += new System.EventHandler(this.BtnMenos_Click);
            // 
            // btnMais
            // 
            this.btnMais.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnMais.Location = new System.Drawing.Point(373, 1);
            this.btnMais.Margin = new System.Windows.Forms.Padding(1);
            this.btnMais.Name = "btnMais";
            this.btnMais.Size = new System.Drawing.Size(30, 30);
            this.btnMais.TabIndex = 4;
            this.btnMais.TabStop = false;
            this.btnMais.Text = "+";
            this.btnMais.UseVisualStyleBackColor = true;
            this.btnMais.Click += new System.EventHandler(this.BtnMais_Click);
            // 
            // lblDescricao
            // 
            this.lblDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescricao.Location = new System.Drawing.Point(1, 1);
            this.lblDescricao.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new System.Drawing.Size(256, 30);
            this.lblDescricao.TabIndex = 0;
            this.lblDescricao.Text = "Descrição";
            this.lblDescricao.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblDescricao.Click += new System.EventHandler(this.LblDescricao_Click);
            // 
            // lblValorTotal
            // 
            this.lblValorTotal.AutoSize = true;
            this.lblValorTotal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorTotal.Location = new System.Drawing.Point(259, 1);
            this.lblValorTotal.Margin = new System.Windows.Forms.Padding(1);
            this.lblValorTotal.Name = "lblValorTotal";
            this.lblValorTotal.Size = new System.Drawing.Size(80, 30);
            this.lblValorTotal.TabIndex = 1;
            this.lblValorTotal.Text = "0 X 0,00 = 0,00";
            this.lblValorTotal.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblValorTotal.Click += new System.EventHandler(this.LblDescricao_Click);
            // 
            // chkAdicional
            // 
            this.chkAdicional.AutoSize = true;
            this.chkAdicional.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkAdicional.Location = new System.Drawing.Point(407, 3);
            this.chkAdicional.Name = "chkAdicional";
            this.chkAdicional.Size = new System.Drawing.Size(15, 26);
            this.chkAdicional.TabIndex = 5;
            this.chkAdicional.UseVisualStyleBackColor = true;
            this.chkAdicional.CheckedChanged += new System.EventHandler(this.ChkAdicional_CheckedChanged);
            // 
            // UcAtendimentoMesaProdutoAdicionalTemplate
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pnlLayout);
            this.Name = "UcAtendimentoMesaProdutoAdicionalTemplate";
            this.Size = new System.Drawing.Size(425, 32);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
