/*
 * A WinForms row control with a single check box for an item that can be removed from the product.
 * While the box is checked, DescontoRemovedor gives the discount value that was read from the item
 * at construction. Otherwise it gives 0. Each check-state change invokes OnClick so the owner can
 * recompute. The item constructor fixes Quantidade at 1.
 */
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
    public class UcAtendimentoMesaProdutoRemovedorTemplate : UserControl
    {
        #region Atributos
        private IContainer components = null;
        private TableLayoutPanel pnlLayout;
        private CheckBox chkRemovedor;
        /// <summary>
        /// A copy of the item's DescontoRemovedor taken in the constructor. Since decimal is a
        /// value type, later changes on the item are not seen here.
        /// </summary>
        private readonly decimal descontoRemovedor;
        #endregion

        #region Métodos Estáticos
        public static UcAtendimentoMesaProdutoRemovedorTemplate New(ProdutoAdicionalCategoriaItem produtoAdicionalCategoriaEmbalagem)
        {
            var template = new UcAtendimentoMesaProdutoRemovedorTemplate(produtoAdicionalCategoriaEmbalagem)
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
        /// <summary>
        /// Example: with a stored discount of 0.50, this gives 0.50 while checked and 0 while
        /// unchecked.
        /// </summary>
        public decimal DescontoRemovedor { get { return GetDescontoRemovedor(); } }
        /// <summary>
        /// Set to 1 by the item constructor and to 0 when the parameterless constructor is used.
        /// Nothing in this class changes it afterwards.
        /// </summary>
        public decimal Quantidade { get; private set; }
        public bool Checked { get { return this.chkRemovedor.Checked; } }
        public override string ToString()
        {
            return ProdutoAdicionalCategoriaItem != null ? ProdutoAdicionalCategoriaItem.ToString() : base.ToString();
        }
        public Action OnClick { get; set; }
        #endregion

        #region Construtores
        public UcAtendimentoMesaProdutoRemovedorTemplate()
        {
            InitializeComponent();

            FontSizeHelper.SetContentFontSize(this.pnlLayout, FontStyle.Regular);

            this.pnlLayout.Padding = new Padding(0, 5, 0, 5);
        }
        public UcAtendimentoMesaProdutoRemovedorTemplate(ProdutoAdicionalCategoriaItem produtoAdicionalCategoriaItem)
            : this()
        {
            this.ProdutoAdicionalCategoriaItem = produtoAdicionalCategoriaItem;

            // The check box carries the description itself, because there is no separate label.
            // CheckAlign puts the box at the right edge.
            this.chkRemovedor.Text = produtoAdicionalCategoriaItem.ProdutoAdicionalDescricao;
            this.descontoRemovedor = produtoAdicionalCategoriaItem.DescontoRemovedor;
            this.Quantidade = 1;
        }
        #endregion

        #region Eventos
        private void ChkRemovedor_CheckStateChanged(object sender, EventArgs e)
        {
            // Raised on both checking and unchecking, so the owner reads DescontoRemovedor again
            // each time.
            this.OnClick?.Invoke();
        }
        #endregion

        #region Métodos
        private decimal GetDescontoRemovedor()
        {
            // Reads the live check state rather than a cached flag, so the value always matches
            // what the user sees.
            return this.chkRemovedor.Checked ? this.descontoRemovedor : 0;
        }
        #endregion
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
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.chkRemovedor = new System.Windows.Forms.CheckBox();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.AutoSize = true;
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Controls.Add(this.chkRemovedor, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 1;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(425, 23);
            this.pnlLayout.TabIndex = 4;
            this.pnlLayout.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlLayout_Paint);
            // 
            // chkRemovedor
            // 
            this.chkRemovedor.AutoSize = true;
            this.chkRemovedor.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkRemovedor.Dock = System.Windows.Forms.DockStyle.Top;
            this.chkRemovedor.Location = new System.Drawing.Point(3, 3);
            this.chkRemovedor.Name = "chkRemovedor";
            this.chkRemovedor.Size = new System.Drawing.Size(419, 17);
            this.chkRemovedor.TabIndex = 1;
            this.chkRemovedor.Text = "Descrição";
            this.chkRemovedor.UseVisualStyleBackColor = true;
            this.chkRemovedor.CheckStateChanged += new System.EventHandler(this.ChkRemovedor_CheckStateChanged);
            // 
            // UcAtendimentoMesaProdutoRemovedorTemplate
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pnlLayout);
            this.Name = "UcAtendimentoMesaProdutoRemovedorTemplate";
            this.Size = new System.Drawing.Size(425, 23);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
