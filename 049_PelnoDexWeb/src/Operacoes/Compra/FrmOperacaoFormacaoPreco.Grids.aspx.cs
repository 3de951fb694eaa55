/*
 * Sets up the two grids on the price-formation page and saves one price-formation item entered in
 * the simplified window. The products grid reads a purchase-item view, and the formations grid
 * reads OperacaoFormacaoPrecoItemVO rows. Each grid has a PrepareGridFilters handler and a FrmLoad
 * handler. The filter handler rebuilds the CompraNaoFiscal model from the encrypted hidden field
 * and query string, then restricts rows to that company and operation. The load handler sets the
 * entity type and columns, turns off pagination and the footer, and disables auto-load. The
 * confirm click builds an item from the loaded purchase item and the window's fields, saves it,
 * hides the window and reloads both grids; CarregarFormacaoPrecoSimplificadaNovo fills those same
 * fields from a base formation.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using PelnoDex.Web.Gui.Web.Pages;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Util;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data.Utils;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : WPGenerica
    {     
        #region Produtos
        /// <summary>
        /// Adds filters only when the hidden operation key is non-empty, so with an empty key the
        /// grid runs without these two pre-filters. It also replaces the page's CompraNaoFiscal
        /// property as a side effect.
        /// </summary>
        void gridProdutos_PrepareGridFilters()
        {
            var entityInstance = new PelnoDex.Domain.Entities.Operacao.Compra.CompraNaoFiscalItemSemFormacaoPrecoVW();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenOperacaoPrimaryKey.StatelessValue)))
            {
                CompraNaoFiscalVO model = new CompraNaoFiscalVO();
                // The hidden field holds an encrypted key, so it is decrypted before being
                // applied. The nested Operacao gets its key from the decrypted OperacaoPrimaryKey
                // query-string value instead.
                model.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenOperacaoPrimaryKey.StatelessValue)));
                model.Operacao = new OperacaoVO();
                model.Operacao.SetPrimaryKey(EncryptUtils.Decrypt(Request.QueryString["OperacaoPrimaryKey"]));
                // Stores the rebuilt model on the page so later code reading CompraNaoFiscal sees
                // the currently selected purchase; the formations filter handler repeats the same
                // assignment.
                CompraNaoFiscal = model;
                
                // Both pre-filters use the keys decrypted above, limiting the view's rows to the
                // selected purchase's company and operation.
                gridProdutos.AddPreFilter(() => entityInstance.CompraNaoFiscal.Empresa.Id, model.Empresa.Id, true);
                gridProdutos.AddPreFilter(() => entityInstance.CompraNaoFiscal.Operacao.Id, model.Operacao.Id, true);
            }
        }

        /// <summary>
        /// The store does not auto-load, so the grid stays empty until Reload is called, as the
        /// confirm click does after saving.
        /// </summary>
        void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new PelnoDex.Domain.Entities.Operacao.Compra.CompraNaoFiscalItemSemFormacaoPrecoVW();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;

            // configura a paginação da grid
            args.GridPanel.HasPagination = false;

            // Rows are ordered by item Id, the same value shown in the "Item" column.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);

            args.GridPanel.FooterToolBar.Visible = false;
            
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Item", Width = 45, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CodigoProduto, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Ref.", Width = 60, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Ean, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Ean", Width = 120, Renderer = new PelnoDex.Web.UI.Rendering.TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Embal.", Width = 80, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Descrição", Width = 200, Renderer = new PelnoDex.Web.UI.Rendering.TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "UN", Width = 50, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            // Quantity passes an explicit format pattern to DoubleRenderer, while the value
            // columns use the renderer's default.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Quantidade, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Qtd", Width = 60, Renderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer("0.####"), Alignment = Ext.Net.Alignment.Center });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorUnitarioLiquido, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Fixed = true, Header = "Vlr", Width = 60, Renderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(), Alignment = Ext.Net.Alignment.Center });
            // The Total column sets no Renderer, unlike every other column in this grid.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorTotalLiquido, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Total", Width = 80, Alignment = Ext.Net.Alignment.Center });
        }

        #endregion

        #region Formações de Preço
        /// <summary>
        /// Same pattern as the products filter, but the path goes through
        /// OperacaoFormacaoPreco.OperacaoOrigem, so formations are matched by the operation they
        /// originate from rather than by a direct operation link.
        /// </summary>
        void gridFormacoesPreco_PrepareGridFilters()
        {
            var entityInstance = new PelnoDex.Domain.Entities.Operacao.Compra.OperacaoFormacaoPrecoItemVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenOperacaoPrimaryKey.StatelessValue)))
            {
                CompraNaoFiscalVO model = new CompraNaoFiscalVO();
                model.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenOperacaoPrimaryKey.StatelessValue)));
                model.Operacao = new OperacaoVO();
                model.Operacao.SetPrimaryKey(EncryptUtils.Decrypt(Request.QueryString["OperacaoPrimaryKey"]));
                CompraNaoFiscal = model;

                gridFormacoesPreco.AddPreFilter(() => entityInstance.OperacaoFormacaoPreco.OperacaoOrigem.Empresa.Id, model.Empresa.Id, true);
                gridFormacoesPreco.AddPreFilter(() => entityInstance.OperacaoFormacaoPreco.OperacaoOrigem.Id, model.Operacao.Id, true);
            }
        }

        /// <summary>
        /// Mirrors the products grid setup but sets no explicit order, so row order is left to the
        /// search configuration's default.
        /// </summary>
        void gridFormacoesPreco_FrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new PelnoDex.Domain.Entities.Operacao.Compra.OperacaoFormacaoPrecoItemVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;

            // configura a paginação da grid
            args.GridPanel.HasPagination = false;

            args.GridPanel.FooterToolBar.Visible = false;

            // Binds the whole entity rather than one property so the DelegateRenderer can pass the
            // complete row to StatusPrecoRenderer, which needs both PrecoVenda and
            // PrecoVendaAnterior.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new PelnoDex.Web.UI.Rendering.DelegateRenderer<OperacaoFormacaoPrecoItemVO>(StatusPrecoRenderer) });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Embalagem", Width = 80, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Ean, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Ean", Width = 120, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Descrição", Width = 200, Renderer = new PelnoDex.Web.UI.Rendering.TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "UN", Width = 50, Renderer = new PelnoDex.Web.UI.Rendering.TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PrecoVendaAnterior, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Anterior", Width = 80, Renderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(), Alignment = Ext.Net.Alignment.Center });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PrecoCompra, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Compra", Width = 80, Renderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(), Alignment = Ext.Net.Alignment.Center });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PrecoCusto, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Custo", Width = 80, Renderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(), Alignment = Ext.Net.Alignment.Center });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PrecoVenda, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Fixed = true, Header = "Venda", Width = 80, Renderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(), Alignment = Ext.Net.Alignment.Center });
         
        }
        #endregion

        #region Formação de Preço Simplificada - Comum
        /// <summary>
        /// Picks a status icon by comparing the new sale price with the previous one. For example,
        /// with anterior 10.00 a venda of 12.50 gives green, 9.90 gives red and 10.00 falls through
        /// to blue. Each branch pairs the icon class with an EmptyRenderer.
        /// </summary>
        private Renderer StatusPrecoRenderer(OperacaoFormacaoPrecoItemVO entityInstance)
        {
            if (entityInstance.PrecoVenda > entityInstance.PrecoVendaAnterior)
            {
                return new PelnoDex.Web.UI.Rendering.ImageRenderer
                {
                    ImageClass = "css-class-icon-GreenCircle",
                    Renderer = new EmptyRenderer()
                };
            }
            else if (entityInstance.PrecoVenda < entityInstance.PrecoVendaAnterior)
            {
                return new PelnoDex.Web.UI.Rendering.ImageRenderer
                {
                    ImageClass = "css-class-icon-RedCircle",
                    Renderer = new EmptyRenderer()
                };
            }

            return new PelnoDex.Web.UI.Rendering.ImageRenderer
            {
                ImageClass = "css-class-icon-BlueCircle",
                Renderer = new EmptyRenderer()
            };
        }

        #endregion

        #region Formação de Preço Simplificada - Novo
        private bool ValidateFormacaoPrecoSimplificadaNovo()
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                return false;
            }
        }

        public void btnConfirmarFormacaoPrecoSimplificada_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Stops before any loading or saving when validation returns false; the validator
                // shows its own error message.
                if (!ValidateFormacaoPrecoSimplificadaNovo())
                {
                    return;
                }

                CompraNaoFiscalItemVO entityInstance = new CompraNaoFiscalItemVO();

                // Loads the purchase item whose encrypted key is in
                // hiddenOperacaoItemSimplificadaNovo, requesting the entity together with its
                // packaging Id and RegraTributaria.
                entityInstance = EntityUtils.GetEntityByCriteria(entityInstance,
                    ExpressionList.New(
                        () => entityInstance,
                        () => entityInstance.ProdutoEmbalagem.Id,
                        () => entityInstance.ProdutoEmbalagem.RegraTributaria),
                    DetachedCriteria.NewFromKeys(entityInstance,
                        EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenOperacaoItemSimplificadaNovo.StatelessValue))));

                PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVW empresaLogada = PageUtils.GetEmpresaVWLogada(this.Page);
                // The new item is tied to the logged-in company's default price table.
                TabelaPrecoVO tabelaPreco = PelnoDex.Business.Preferencias.Empresa.Cadastro.PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaLogada);

                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // The packaging comes from the lookup field, not from the loaded purchase item, so
                // the saved formation refers to whatever packaging the field currently holds.
                produtoEmbalagem = txtProdutoEmbalagemFormacaoSimplificada.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.Id));

                // The formation header is resolved from the decrypted origin-operation key,
                // linking the item to the purchase it came from.
                OperacaoFormacaoPrecoVO operacaoFormacaoPreco = GetCompraNaoFiscalFormacaoPreco(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenOperacaoOrigemPrimaryKey.StatelessValue)));

                OperacaoFormacaoPrecoItemVO operacaoFormacaoPrecoItem = new OperacaoFormacaoPrecoItemVO();
                operacaoFormacaoPrecoItem.TabelaPreco = tabelaPreco;
                operacaoFormacaoPrecoItem.ProdutoEmbalagem = produtoEmbalagem;
                operacaoFormacaoPrecoItem.OperacaoFormacaoPreco = operacaoFormacaoPreco;
                operacaoFormacaoPrecoItem.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(this.Page);
                operacaoFormacaoPrecoItem.DataUltimaAlteracao = DateTime.Now;
                // The IPI percentage is copied unchanged, while the IPI, discount, freight,
                // other-expense and ICMS-ST amounts below are item totals turned into per-unit
                // values by dividing by Quantidade and rounding to 2 places. For example, IpiValor
                // 15.00 over 4 units gives 3.75, and DescontoValor 10.00 over 3 units gives 3.33.
                operacaoFormacaoPrecoItem.AliquotaIpiEntradaPercentual = entityInstance.IpiPercentual;
                operacaoFormacaoPrecoItem.AliquotaIpiEntradaValor = MathUtils.RoundD(entityInstance.IpiValor / entityInstance.Quantidade, 2);
                operacaoFormacaoPrecoItem.DescontoValorEntradaValor = MathUtils.RoundD(entityInstance.DescontoValor / entityInstance.Quantidade, 2);
                operacaoFormacaoPrecoItem.FreteValorEntradaValor = MathUtils.RoundD(entityInstance.FreteValor / entityInstance.Quantidade, 2);
                operacaoFormacaoPrecoItem.OutrasDespesasEntradaValor = MathUtils.RoundD(entityInstance.OutrasDespesasValor / entityInstance.Quantidade, 2);
                operacaoFormacaoPrecoItem.AliquotaIcmsStEntradaValor = MathUtils.RoundD(entityInstance.IcmsStValor / entityInstance.Quantidade, 2);
                // Purchase, cost, markup and sale prices come from the user-edited window fields,
                // not from the purchase item.
                operacaoFormacaoPrecoItem.PrecoCompra = txtPrecoCompraSimplificadaNovo.GetDecimalValue();
                operacaoFormacaoPrecoItem.PrecoCusto = txtPrecoCustoSimplificadaNovo.GetDecimalValue();
                operacaoFormacaoPrecoItem.MarkUpPercentual = txtMarkUpPercentualSimplificadaNovo.GetDecimalValue();
                // The purchase item's ValorUnitarioBruto becomes the previous sale price, which is
                // the value StatusPrecoRenderer compares PrecoVenda against.
                operacaoFormacaoPrecoItem.PrecoVendaAnterior = entityInstance.ValorUnitarioBruto;
                // PrecoEquilibrioFiscal is read from the "TabelaDois" sale-price field, the same
                // field CarregarFormacaoPrecoSimplificadaNovo fills from PrecoEquilibrioFiscal.
                operacaoFormacaoPrecoItem.PrecoEquilibrioFiscal = txtPrecoVendaTabelaDoisSimplificadaNovo.GetDecimalValue();
                operacaoFormacaoPrecoItem.PrecoVenda = txtPrecoVendaSimplificadaNovo.GetDecimalValue();

                // Links the formation item back to the purchase item through its primary key.
                operacaoFormacaoPrecoItem.ItemPrimaryKey = entityInstance.PrimaryKey;

                // Saving comes before hiding and reloading. If it throws, the catch shows the
                // message, the window stays open and neither grid is reloaded.
                SaveOperacaoFormacaoPreco(operacaoFormacaoPrecoItem, false);
                windowFormacaoPrecoSimplificada.Hide();

                // Both grids are reloaded explicitly because their stores do not auto-load; the
                // new formation appears in one grid and the products grid is refreshed.
                gridFormacoesPreco.Reload();
                gridProdutos.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Fills the window's fields from a base formation. Money values (purchase, discount, IPI
        /// value, other expenses, freight, ICMS-ST, cost) are multiplied by proporcao. The IPI and
        /// markup percentages, both sale-price fields and the equilibrium price are copied
        /// unscaled. For example, PrecoCompra 20.00 with proporcao 0.5 shows 10.00 while PrecoVenda
        /// keeps its value; the default of 1 leaves everything as stored.
        /// </summary>
        void CarregarFormacaoPrecoSimplificadaNovo(FormacaoPrecoBaseVO formacaoPrecoBase, decimal proporcao = 1)
        {
            try
            {
                txtPrecoCompraSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoCompra * proporcao, false);
                txtDescontoValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.DescontoValorEntradaValor * proporcao, false);
                txtIpiPercentualSimplificadaNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaPercentual, false);
                txtIpiValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaValor * proporcao, false);
                txtOutrasDespesasValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.OutrasDespesasEntradaValor * proporcao, false);
                txtFreteValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.FreteValorEntradaValor * proporcao, false);
                txtIcmsStValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStEntradaValor * proporcao, false);
                txtPrecoCustoSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoCusto * proporcao, false);
                txtMarkUpPercentualSimplificadaNovo.SetTextValue(formacaoPrecoBase.MarkUpPercentual, false);
                txtPrecoVendaSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoVenda, false);
                // The suggested sale price starts equal to the sale price, so both fields show the
                // same value right after loading.
                txtPrecoVendaSugeridoSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoVenda, false);
                txtPrecoVendaTabelaDoisSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoEquilibrioFiscal, false);
            }
            catch
            {
                // The catch only rethrows, so any error setting a field reaches the caller with
                // its original stack.
                throw;
            }
        }
        #endregion
    }
}
