/*
 * A WinForms row control that lets the user swap one item for an alternative picked from a
 * drop-down list. The owner fills the list by calling ClearModificador and then AddModificador for
 * each alternative. ClearModificador puts back a blank entry that carries the base item's own Id,
 * and the getters treat that Id as "no change". PrecoModificado is the selected alternative's
 * PrecoModificador minus the base item's. Each selection change invokes OnClick so the owner can
 * recompute the total.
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
    public class UcAtendimentoMesaProdutoModificadorTemplate : UserControl
    {
        #region Atributos
        private IContainer components = null;
        private TableLayoutPanel pnlLayout;
        private Label lblDescricao;
        private ComboBox cmbModificador;
        #endregion

        #region Métodos Estáticos
        /// <summary>
        /// The item must not be null. The constructor reads it, and Id, Descricao and the selection
        /// getters dereference it later.
        /// </summary>
        public static UcAtendimentoMesaProdutoModificadorTemplate New(ProdutoAdicionalCategoriaItem produtoAdicionalCategoriaItem)
        {
            var template = new UcAtendimentoMesaProdutoModificadorTemplate(produtoAdicionalCategoriaItem)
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
        /// Throws NullReferenceException if the control was built with the parameterless
        /// constructor and no item was assigned.
        /// </summary>
        public double Id { get { return this.ProdutoAdicionalCategoriaItem.Id; } }
        public string Descricao { get { return this.ProdutoAdicionalCategoriaItem.ProdutoAdicionalDescricao; } }
        public bool IsModificado { get { return GetIsModificado(); } }
        /// <summary>
        /// Copied from the base item when the control is built. It is the baseline that alternative
        /// prices are compared against.
        /// </summary>
        public decimal PrecoModificador { get; private set; }
        public decimal PrecoModificadorSelecionado { get { return GetPrecoModificadorSelecionado(); } }
        /// <summary>
        /// Example: a base PrecoModificador of 2.00 and a selected alternative at 3.50 give 1.50.
        /// An alternative at 1.00 gives -1.00. The blank entry or no selection gives 0.
        /// </summary>
        public decimal PrecoModificado { get { return GetPrecoModificado(); } }
        public ProdutoAdicionalCategoriaItem ProdutoAdicionalCategoriaItemModificador { get { return GetProdutoAdicionalCategoriaItemModificador(); } }
        public override string ToString()
        {
            return ProdutoAdicionalCategoriaItem != null ? ProdutoAdicionalCategoriaItem.ToString() : base.ToString();
        }
        public Action OnClick { get; set; }
        #endregion

        #region Construtores
        public UcAtendimentoMesaProdutoModificadorTemplate()
        {
            InitializeComponent();

            FontSizeHelper.SetContentFontSize(this.pnlLayout, FontStyle.Regular);

            this.pnlLayout.Padding = new Padding(0, 5, 0, 5);
        }
        public UcAtendimentoMesaProdutoModificadorTemplate(ProdutoAdicionalCategoriaItem produtoAdicionalCategoriaItem)
            : this()
        {
            this.ProdutoAdicionalCategoriaItem = produtoAdicionalCategoriaItem;

            this.lblDescricao.Text = produtoAdicionalCategoriaItem.ProdutoAdicionalDescricao;

            this.PrecoModificador = produtoAdicionalCategoriaItem.PrecoModificador;
        }
        #endregion

        #region Métodos
        public void AddModificador(ProdutoAdicionalCategoriaItem produtoAdicionalCategoriaItemModificador)
        {
            // Entries are appended in call order, and nothing checks for duplicates.
            cmbModificador.Items.Add(produtoAdicionalCategoriaItemModificador);
        }
        public void ClearModificador()
        {
            this.cmbModificador.Items.Clear();
            // The blank entry reuses the base item's Id, so
            // GetProdutoAdicionalCategoriaItemModificador treats it as "not modified". It also
            // shows as an empty description in the list.
            this.AddModificador(new ProdutoAdicionalCategoriaItem()
            {
                Id = this.ProdutoAdicionalCategoriaItem.Id,
                ProdutoAdicionalDescricao = string.Empty
            });
        }
        #endregion

        #region Eventos
        private void CmbModificador_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Fires for every selection change, including a change back to the blank entry, so
                // the owner can refresh its totals.
                this.OnClick?.Invoke();
            }
            catch (Exception ex)
            {
                this.ShowError(ex.Message);
            }
        }
        #endregion

        #region Métodos
        private decimal GetPrecoModificado()
        {
            // The sign flips the base price away and adds the alternative's price, so the result
            // is a difference rather than an absolute price.
            return this.IsModificado ? -this.PrecoModificador + this.PrecoModificadorSelecionado : 0;
        }
        private decimal GetPrecoModificadorSelecionado()
        {
            var item = this.GetProdutoAdicionalCategoriaItemModificador();
            return item != null ? item.PrecoModificador : 0;
        }
        private bool GetIsModificado()
        {
            var item = this.GetProdutoAdicionalCategoriaItemModificador();
            return item != null;
        }
        private ProdutoAdicionalCategoriaItem GetProdutoAdicionalCategoriaItemModificador()
        {
            var item = this.cmbModificador.SelectedItem as ProdutoAdicionalCategoriaItem;
            // An entry counts as a modification only if it is a ProdutoAdicionalCategoriaItem
            // whose Id differs from the base item's Id. No selection, or any entry with the same
            // Id, gives null.
            return item != null && item.Id != this.ProdutoAdicionalCategoriaItem.Id ? item : null;
        }
        #endregion
        private void ShowError(string msg)
        {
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
        /// There are two columns: the description fills the remaining width, and the combo box sits
        /// at its designer width. The DropDownList style allows only listed entries to be chosen,
        /// never typed text.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblDescricao = new System.Windows.Forms.Label();
            this.cmbModificador = new System.Windows.Forms.ComboBox();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.AutoSize = true;
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.Controls.Add(this.lblDescricao, 0, 0);
            this.pnlLayout.Controls.Add(this.cmbModificador, 1, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 1;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(425, 30);
            this.pnlLayout.TabIndex = 3;
            this.pnlLayout.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlLayout_Paint);
            // 
            // lblDescricao
            // 
            this.lblDescricao.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblDescricao.Location = new System.Drawing.Point(1, 1);
            this.lblDescricao.Margin = new System.Windows.Forms.Padding(1);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new System.Drawing.Size(255, 28);
            this.lblDescricao.TabIndex = 0;
            this.lblDescricao.Text = "Descrição";
            this.lblDescricao.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbModificador
            // 
            this.cmbModificador.Dock = System.Windows.Forms.DockStyle.Top;
            this.cmbModificador.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbModificador.FormattingEnabled = true;
            this.cmbModificador.Location = new System.Drawing.Point(260, 3);
            this.cmbModificador.Name = "cmbModificador";
            this.cmbModificador.Size = new System.Drawing.Size(162, 21);
            this.cmbModificador.TabIndex = 1;
            this.cmbModificador.SelectedIndexChanged += new System.EventHandler(this.CmbModificador_SelectedIndexChanged);
            // 
            // UcAtendimentoMesaProdutoModificadorTemplate
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pnlLayout);
            this.Name = "UcAtendimentoMesaProdutoModificadorTemplate";
            this.Size = new System.Drawing.Size(425, 30);
            this.pnlLayout.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
