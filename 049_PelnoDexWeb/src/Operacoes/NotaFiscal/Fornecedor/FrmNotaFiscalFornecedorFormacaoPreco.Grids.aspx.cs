/*
 * Sets up two grids on a supplier-invoice price formation page. The first lists invoice items from
 * a view of items without an original price formation. The second lists the price formation items
 * tied to the same invoice. For each grid, a PrepareGridFilters method decrypts the invoice key
 * held in hiddenNotaPrimaryKey, stores it in the page's NotaFiscalFornecedor property, and adds
 * one pre-filter for each of the five key parts. A FrmLoad method declares the grid's entity type,
 * turns off automatic loading, pagination and the footer, and lists its columns. Each column is
 * named by a lambda over an entity instance that is never populated.
 */
using System;
using System.Linq.Expressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : Gui.Web.Pages.WPGenerica
	{
        #region Grid Items Sem Formacao Preco Original

        /// <summary>
        /// Narrows gridProdutos to the rows of one invoice. The invoice is identified by the
        /// encrypted key kept in the hidden field, so the filter follows the key across requests.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            // This instance holds no data. It only gives the lambdas below a root, so each filter
            // names a property path such as NotaFiscalFornecedor.Empresa.Id.
            NotaFiscalFornecedorItemSemFormacaoPrecoOriginalVW entityInstance = new NotaFiscalFornecedorItemSemFormacaoPrecoOriginalVW();

            // When the hidden value is empty, no pre-filter is added and the method makes no
            // change to the grid or to NotaFiscalFornecedor.
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
            {
                // Any invoice previously held in the page-level NotaFiscalFornecedor property is
                // replaced by a new object. That object carries only the key decoded from the
                // hidden field.
                NotaFiscalFornecedor = new NotaFiscalFornecedorVO();
                // The hidden value is decrypted before SetPrimaryKey receives it. The filter
                // values below are then read from the key members of this object, so they hold
                // whatever SetPrimaryKey placed there.
                ManagedEntityUtils.SetPrimaryKey(NotaFiscalFornecedor, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

                // The five filters together pin down one invoice: company, person, model, series
                // and number. Each is added separately, so a row has to match all five parts to be
                // listed.
                this.gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Empresa.Id, NotaFiscalFornecedor.Empresa.Id);
                this.gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Pessoa.Id, NotaFiscalFornecedor.Pessoa.Id);
                this.gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Modelo.Id, NotaFiscalFornecedor.Modelo.Id);
                this.gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Serie, NotaFiscalFornecedor.Serie);
                this.gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Numero, NotaFiscalFornecedor.Numero);
            }
        }

        /// <summary>
        /// Builds the gridProdutos layout when the form loads. The values set here shape what the
        /// PrepareGridFilters step will later filter.
        /// </summary>
        private void gridProdutos_FrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            NotaFiscalFornecedorItemSemFormacaoPrecoOriginalVW entityInstance = new NotaFiscalFornecedorItemSemFormacaoPrecoOriginalVW();

            args.GridPanel.SearchConfig.Title = "";
            // The search configuration and the panel are both told the view type. The column
            // lambdas below are resolved against this same instance.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // With AutoLoad off, the store fetches no rows when the page renders. Rows appear only
            // when the store is loaded explicitly.
            args.GridPanel.StorePrimary.AutoLoad = false;
            // Pagination is off and the footer toolbar is hidden, so every item of the filtered
            // invoice is shown in one list.
            args.GridPanel.HasPagination = false;
            // Rows are ordered by Id, the value shown in the "Item" column.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Item",
                    Width = 45,
                    Renderer = new IntegerRenderer()
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CodigoProduto,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Ref.",
                    Width = 60,
                    Renderer = new IntegerRenderer()
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Ean",
                    Width = 120,
                    Renderer = new TextRenderer()
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Embal.",
                    Width = 80,
                    Renderer = new IntegerRenderer()
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Descrição",
                    Width = 200,
                    Renderer = new TextRenderer()
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "UN",
                    Width = 50,
                    Renderer = new IntegerRenderer()
                }
            );

            // The format "0.####" shows up to four decimal places and drops trailing zeros. For
            // example, a quantity of 2.5 shows as 2.5 and a quantity of 3 shows as 3. The money
            // columns below use DoubleRenderer's default format instead.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Qtd",
                    Width = 60,
                    Renderer = new DoubleRenderer("0.####"),
                    Alignment = Ext.Net.Alignment.Right
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioLiquido,
                new ColumnMetaData()
                {
                    Fixed = true,
                    Header = "Vlr",
                    Width = 60,
                    Renderer = new DoubleRenderer(),
                    Alignment = Ext.Net.Alignment.Right
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Total",
                    Width = 80,
                    Alignment = Ext.Net.Alignment.Right
                }
            );
        }

        #endregion

        #region Grid Formações de Preço da Nota

        /// <summary>
        /// Narrows gridFormacoesPreco to the same invoice. Here each filter path goes through
        /// NotaFiscalFornecedorFormacaoPreco, so a formation item matches through its parent
        /// formation's invoice key.
        /// </summary>
        private void gridFormacoesPreco_PrepareGridFilters()
        {
            NotaFiscalFornecedorFormacaoPrecoItemVO entityInstance = new NotaFiscalFornecedorFormacaoPrecoItemVO();

            // As in gridProdutos_PrepareGridFilters, an empty hidden value leaves this grid
            // without invoice filters.
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
            {
                // NotaFiscalFornecedor is rebuilt here from the same hidden value. Both
                // PrepareGridFilters methods therefore leave the property with the same key
                // whichever one runs last.
                NotaFiscalFornecedor = new NotaFiscalFornecedorVO();
                ManagedEntityUtils.SetPrimaryKey(NotaFiscalFornecedor, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

                this.gridFormacoesPreco.AddPreFilter(() => entityInstance.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Empresa.Id, NotaFiscalFornecedor.Empresa.Id);
                this.gridFormacoesPreco.AddPreFilter(() => entityInstance.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Pessoa.Id, NotaFiscalFornecedor.Pessoa.Id);
                this.gridFormacoesPreco.AddPreFilter(() => entityInstance.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Modelo.Id, NotaFiscalFornecedor.Modelo.Id);
                this.gridFormacoesPreco.AddPreFilter(() => entityInstance.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Serie, NotaFiscalFornecedor.Serie);
                this.gridFormacoesPreco.AddPreFilter(() => entityInstance.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Numero, NotaFiscalFornecedor.Numero);
            }
        }

        /// <summary>
        /// Builds the gridFormacoesPreco layout. Unlike gridProdutos, no SearchConfig.Order is set
        /// here.
        /// </summary>
        private void gridFormacoesPreco_FrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            NotaFiscalFornecedorFormacaoPrecoItemVO entityInstance = new NotaFiscalFornecedorFormacaoPrecoItemVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // As in the first grid, automatic loading, pagination and the footer are turned off.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;

            // This status column binds to the whole entity rather than to one property. That lets
            // StatusPrecoRenderer see each complete row and compare two of its prices. It is not
            // sortable because it maps to no single field.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance,
                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new DelegateRenderer<NotaFiscalFornecedorFormacaoPrecoItemVO>(StatusPrecoRenderer)
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id,
                new ColumnMetaData() {
                    Sortable = true,
                    Fixed = true,
                    Header = "Embalagem",
                    Width = 80,
                    Renderer = new IntegerRenderer()
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Ean,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Ean",
                    Width = 120,
                    Renderer = new IntegerRenderer()
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Descrição",
                    Width = 200,
                    Renderer = new IntegerRenderer()
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "UN",
                    Width = 50,
                    Renderer = new IntegerRenderer()
                }
            );

            // "Anterior" is the previous sale price. StatusPrecoRenderer compares it with
            // PrecoVenda to pick the row's icon.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoVendaAnterior,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Anterior",
                    Width = 80,
                    Renderer = new DoubleRenderer(),
                    Alignment = Ext.Net.Alignment.Right
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoCompra,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Compra",
                    Width = 80,
                    Renderer = new DoubleRenderer(),
                    Alignment = Ext.Net.Alignment.Right
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoCusto,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Custo",
                    Width = 80,
                    Renderer = new DoubleRenderer(),
                    Alignment = Ext.Net.Alignment.Right
                }
            );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoVenda,
                new ColumnMetaData()
                {
                    Sortable = true,
                    Fixed = true,
                    Header = "Venda",
                    Width = 80,
                    Renderer = new DoubleRenderer(),
                    Alignment = Ext.Net.Alignment.Right
                }
            );
        }

        /// <summary>
        /// Chooses the status icon for one formation item by comparing the new sale price with the
        /// previous one. The inner EmptyRenderer means the cell shows only the icon, with no text.
        /// </summary>
        private Renderer StatusPrecoRenderer(NotaFiscalFornecedorFormacaoPrecoItemVO entityInstance)
        {
            // A price increase gets the green circle. For example, a PrecoVenda of 12.50 against a
            // PrecoVendaAnterior of 10.00 returns here.
            if (entityInstance.PrecoVenda > entityInstance.PrecoVendaAnterior)
            {
                return new ImageRenderer()
                {
                    ImageClass = "css-class-icon-GreenCircle",
                    Renderer = new EmptyRenderer()
                };
            }

            // A price decrease gets the red circle. For example, 8.00 against 10.00 returns here.
            if (entityInstance.PrecoVenda < entityInstance.PrecoVendaAnterior)
            {
                return new ImageRenderer()
                {
                    ImageClass = "css-class-icon-RedCircle",
                    Renderer = new EmptyRenderer()
                };
            }

            // The blue circle is the fallback when neither comparison holds, for example 10.00
            // against 10.00.
            return new ImageRenderer()
            {
                ImageClass = "css-class-icon-BlueCircle",
                Renderer = new EmptyRenderer()
            };
        }

        #endregion

        #region Métodos Auxiliares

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

        #endregion
	}
}
