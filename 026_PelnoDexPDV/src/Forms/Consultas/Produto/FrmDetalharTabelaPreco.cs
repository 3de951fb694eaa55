/*
 * Shows a product's price-table rows in a read-only grid inside a modal dialog. Detalhar builds
 * the form with the product id, limits its size to the owner window and shows it. The rows are
 * loaded only in the Shown handler, and when none exist a single row is built from the product's
 * own prices. Pressing Enter while the grid has focus closes the dialog.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Utils;
using System;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Consultas.Produto
{
    public partial class FrmDetalharTabelaPreco : FrmDialog
    {
        /// <summary>
        /// Set only by the parameterized constructor. The parameterless one leaves it at 0, and
        /// Shown queries with whatever value it holds.
        /// </summary>
        private readonly double produtoId;

        public FrmDetalharTabelaPreco()
        {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the grid and handlers are in place
        /// before the id is stored. The id is read only later, in Shown.
        /// </summary>
        public FrmDetalharTabelaPreco(double produtoId) : this()
        {
            this.produtoId = produtoId;
        }

        private void InitComponent()
        {
            Title = "Lista de Preços";

            dataGrid.ConfigureDetalheTabelaPreco();


            // Runs before the panels and the grid are switched to auto-size.
            ControlUtils.SetMinimumSizeFromCurrentSize(this);
            ControlUtils.SetAutoSizeModelWhithAllParents(pnlContent, AutoSizeMode.GrowAndShrink);
            dataGrid.AutoSize = true;

            this.Shown += FrmDetalharTabelaPreco_Shown;
            KeyDown += FrmDetalharTabelaPreco_KeyDown;
        }

        private void FrmDetalharTabelaPreco_Shown(object sender, EventArgs e)
        {
            try
            {
                var tabelaPrecoList = ProdutoBusiness.GetProdutoTabelaPrecoList(produtoId);

                // With no price-table rows, the grid would be empty. Instead it falls back to one
                // row holding the product's sale, wholesale, purchase and cost values.
                if (tabelaPrecoList.Count == 0)
                {
                    ProdutoVO produto = new ProdutoVO();

                    // The expression list names the fields loaded for the product; they are the
                    // same fields copied into the row below.
                    produto = ProdutoBusiness.GetProdutoVOById(produtoId, ExpressionList.New(() => produto.Id, () => produto.PrecoVenda,
                                                                                                () => produto.PrecoAtacado, () => produto.QuantidadeAtacado,
                                                                                                () => produto.Descricao, () => produto.PrecoCompra, () => produto.PrecoCusto,
                                                                                                () => produto.MarkupPrecoCompra, () => produto.MarkupPrecoCusto));
                    // If no product is found, the list stays empty and the grid shows no rows.
                    if (produto != null)
                    {
                        ProdutoTabelaPrecoVW tabelaPrecoVW = new ProdutoTabelaPrecoVW();
                        tabelaPrecoVW.ProdutoId = produto.Id;
                        tabelaPrecoVW.PrecoVenda = produto.PrecoVenda;
                        tabelaPrecoVW.PrecoAtacado = produto.PrecoAtacado;
                        tabelaPrecoVW.QuantidadeAtacado = produto.QuantidadeAtacado;
                        tabelaPrecoVW.Descricao = produto.Descricao;
                        tabelaPrecoVW.PrecoCompra = produto.PrecoCompra;
                        tabelaPrecoVW.PrecoCusto = produto.PrecoCusto;
                        tabelaPrecoVW.MarkupPrecoCompra = produto.MarkupPrecoCompra;
                        tabelaPrecoVW.MarkupPrecoCusto = produto.MarkupPrecoCusto;

                        tabelaPrecoList = new[] { tabelaPrecoVW };
                    }
                }

                dataGrid.DataSource = tabelaPrecoList;
                dataGrid.Focus();

                // Centering happens after the rows are bound.
                PdvControlUtils.CenterForm(this);
            }
            catch (Exception ex)
            {
                // Any failure while loading is shown to the user, and the dialog stays open
                // without rows.
                ShowError(ex);
            }
        }

        private void FrmDetalharTabelaPreco_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter closes the dialog only while the grid has focus. SuppressKeyPress keeps the
            // grid from also handling the key and moving to the next row.
            if (e.KeyCode == Keys.Return && dataGrid.Focused)
            {
                e.SuppressKeyPress = true;

                Close();
            }
        }

        public static void Detalhar(IWin32Window owner, double produtoId)
        {
            using (var frmDetalharTabelaPreco = new FrmDetalharTabelaPreco(produtoId))
            {
                // The owner is cast to Form, so any other IWin32Window throws here. For example,
                // an owner of 1024×768 caps the dialog at 924×668.
                frmDetalharTabelaPreco.MaximumSize = new System.Drawing.Size(((Form)owner).Size.Width - 100, ((Form)owner).Size.Height - 100);

                frmDetalharTabelaPreco.ShowDialog(owner);
            }
        }
    }
}
