/*
 * Drives a product-stock search page on the master page's consultation grid. Page_Load attaches
 * four handlers: one builds the filters, one defines columns and paging, one rewrites the query
 * criteria, and one handles the row's search icon. Every search is limited to the logged-in
 * company. The supplier filter can be pre-filled from the "Fornecedor" query-string value.
 * AlterCriteria turns that supplier into a list of packaging ids taken from its purchase order
 * items. Clicking the row icon loads the stock record's packaging and opens an "Informações" tab
 * that shows widgets for it.
 */
namespace PelnoDex.Web.Cadastros.Produto
{
    #region Imports

    using System;
    using System.Linq;
    using Veltatec.Base.Utils;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.Compra;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Rendering;
    using PelnoDex.Web.UI.Utils;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.UI.Rendering;
    using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
    using Veltatec.Data.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Enum;
    using Veltatec.Data.Framework.Filtering;
    using Ext.Net;
    #endregion

    public partial class FrmCad_ProdutoEmbalagemFornecedor : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base page loads first, then the handlers are attached on every request,
            // postbacks included, so the grid's events find them each time.
            base.Page_Load(sender, e);
            Master.CadastroConsulta.PrepareGridFilters += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.PrepareGrid += AfterPrepareGrid;
            Master.CadastroConsulta.GridPanel.AlterCriteria += AlterCriteria;
            Master.CadastroConsulta.GridPanel.DirectEvents.Command.Event += this.CadastroConsulta_Command;
            // Each grid command sends the row's primaryKey, which is read raw from the client
            // record. CadastroConsulta_Command reads it back under the same name.
            Master.CadastroConsulta.GridPanel.DirectEvents.Command.ExtraParams.Add(new Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw));
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                var entityInstance = new ProdutoEstoqueVO();
                var pedidoCompra = new PedidoCompraVO();
                var empresa = PageUtils.GetEmpresaLogada(Page);
                object[] options = null;
                // The query-string supplier is applied only on the first request, so a supplier
                // the user later picks is not replaced on postback.
                if (Request["Fornecedor"] != null && !IsPostBack)
                {
                    var fornecedorNomeCodigo = ConvertibleUtils.ToInteger(Request["Fornecedor"]);
                    var fornecedor = new FornecedorVO();
                    // Only the person's id and name are fetched, which is what the filter needs to
                    // show the pre-selected supplier.
                    fornecedor = fornecedor.GetEntityByCriteria(
                        ExpressionList.New(() => fornecedor.Pessoa.Id, () => fornecedor.Pessoa.NomeRazao),
                        DetachedCriteria.New(
                            () => fornecedor.Id == fornecedorNomeCodigo
                        )
                    );
                    // Stays null when no supplier came in the query string. It becomes the
                    // supplier filter's initial value list.
                    options = new object[] { fornecedor };
                }
                // Filters are reset from the stock entity before any are added, so the AddFilter
                // calls below start from a clean set.
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
                // The company restriction is a pre-filter on the logged company's id, applied
                // alongside the user's filters.
                Master.CadastroConsulta.AddPreFilter(() => entityInstance.Empresa.Id, empresa.Id, true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto, "Produto", true);
                // This filter's expression points at a purchase order, not at the stock entity.
                // Its name "Fornecedor" is what AlterCriteria looks up to apply it as a
                // packaging-id restriction.
                Master.CadastroConsulta.GridPanel.AddFilter(() => pedidoCompra.Fornecedor, "Fornecedor", false, options, "Fornecedor", false, null, false, null, true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Id, OperatorEnum.Equal, "Embalagem");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Descricao, OperatorEnum.Contains, "Descrição");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Ean, OperatorEnum.Contains, "EAN");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Marca, "Marca");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Grupo, "Grupo");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.SubGrupo, "SubGrupo");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Secao, "Seção");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Familia, "Família");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Linha, "Linha");
                // Starts with true, so by default only active products are listed. The filter
                // config marks it to be taken into account on "filter all".
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Ativo, "Prod. Ativo", false, new object[] { true }, "ProdAtivo", false, new FilterConfig { IsConsiderOnFilterAll = true });
                // Starts with false, so by default packagings flagged inactive are left out.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.IsInativo, "Emb. Inativa", false, new object[] { false }, "EmbAtivo", false, new FilterConfig { IsConsiderOnFilterAll = true });
            }
            catch (Exception ex)
            {
                // Any failure while building filters is shown to the user as an application error
                // instead of breaking the page.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Method triggered after GridPanel.PrepareGrid
        /// </summary>
        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                var entityInstance = new ProdutoEstoqueVO();
                Master.Master.Title = "Consulta de Produtos";
                // The grid's primary key is the product's key, even though each row is a stock
                // record of a packaging.
                args.GridPanel.SearchConfig.PrimaryKeyExpression = () => entityInstance.ProdutoEmbalagem.Produto.PrimaryKey;
                // Rows are ordered by packaging id. With paging at 100 per page, the first page
                // holds the 100 lowest ids that pass the filters.
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.ProdutoEmbalagem.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Produto/FrmCad_ProdutoOperacao.aspx";
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;
                args.GridPanel.StorePrimary.AutoLoad = true;

                // A fixed, unlabeled 40-wide column that draws the current stock as a bullet icon.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.EstoqueAtual, new ColumnMetaData
                {
                    Header = string.Empty,
                    ConfigLabel = "Estoque Bullet",
                    Fixed = true,
                    Width = 40,
                    Renderer = new DelegateRenderer<decimal>(ProdutoRendering.EstoqueBulletRenderer),
                    Alignment = Alignment.Center
                });


                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData
                {
                    Header = "Embalagem",
                    Width = 20
                });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Ean, new ColumnMetaData
                {
                    Header = "Ean",
                    Width = 25
                });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Produto.Id, new ColumnMetaData
                {
                    Header = "Produto",
                    Width = 15
                });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData
                {
                    Header = "Descrição",
                    Width = 45
                });
                // The whole stock record goes to the renderer, so it can read several fields at
                // once. Sorting this column uses the current stock value.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance, new ColumnMetaData
                {
                    Header = "Estoque",
                    Width = 20,
                    Renderer = new DelegateRenderer<ProdutoEstoqueVO>(ProdutoRendering.EstoqueMinimoRenderer),
                    Alignment = Alignment.Left,
                    ExpressionOrder = () => entityInstance.EstoqueAtual
                });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData
                {
                    Header = "UN",
                    Width = 15
                });
                // Shows at least two decimals and up to ten, with thousands grouping.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.PrecoCompra, new ColumnMetaData
                {
                    Header = "Pr. Compra",
                    Width = 20,
                    Renderer = new DecimalFlexRenderer("###,###,###,###,##0.00########"),
                    Alignment = Alignment.Left
                });

                // The magnifier command named "consulta" raises the grid's Command event, which
                // CadastroConsulta_Command handles.
                var cmdColumnConsulta = args.GridPanel.AddImageCommandColumn(string.Empty, "consultas", 20, false, Alignment.Center);
                ControlUtils.AddImageCommand(cmdColumnConsulta, "css-class-iconPesquisar", "consulta");

                // These expressions are loaded with each row even without their own columns. This
                // includes the minimum and maximum stock that the whole-record Estoque column can
                // use.
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.EstoqueAtual);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Descricao);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.Descricao);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.EstoqueMinimo);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.EstoqueMaximo);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The supplier filter is custom: it names the purchase order's supplier, not a column of
        /// the stock, so the search keeps the packagings that this supplier's purchase orders hold.
        /// </summary>
        private void AlterCriteria(Veltatec.Data.Framework.Manager.IEntityManager em, DetachedCriteria criteria, UI.Entity.Controls.Grids.PaginationConfig paginationConfig)
        {
            Filter filtroFornecedor;
            // If no filter named "Fornecedor" is registered, the criteria are left unchanged.
            if (!Master.CadastroConsulta.GridPanel.SearchConfig.FiltersByName.TryGetValue("Fornecedor", out filtroFornecedor))
            {
                return;
            }

            // Only the first value counts. The value is a FornecedorVO when it came from the
            // query-string pre-fill, and otherwise it is converted from text.
            var valor = (filtroFornecedor.Value as object[])?.FirstOrDefault();
            // For text, the id is the part before the first '|'. For example, "42|..." gives 42.
            var fornecedorId = valor is FornecedorVO fornecedor ? fornecedor.Id : ConvertibleUtils.ToDouble(FormaterUtils.FormatString(valor).Split('|')[0]);
            // A missing or zero supplier id means "no supplier chosen", so nothing is restricted.
            if (!fornecedorId.HasValue || fornecedorId.Value == 0)
            {
                return;
            }

            var pedidoCompraItem = new PedidoCompraItemVO();
            // Every purchase order item of the supplier is read with only its packaging id, and
            // the ids are de-duplicated. For example, items with packagings 5, 5 and 8 give [5,
            // 8].
            var embalagemIds = em.GetAll(pedidoCompraItem, ExpressionList.New(() => pedidoCompraItem.ProdutoEmbalagem.Id),
                    DetachedCriteria.New(() => pedidoCompraItem.PedidoCompra.Fornecedor.Id == fornecedorId))
                .Cast<PedidoCompraItemVO>().Select(x => x.ProdutoEmbalagem.Id).Distinct().Cast<object>().ToArray();

            // A supplier with no purchase orders keeps no packaging.
            var entityInstance = new ProdutoEstoqueVO();
            if (embalagemIds.Length == 0)
            {
                // -1 is used as a packaging id so the search returns an empty result rather than
                // all rows.
                criteria.Conjunction.Add(() => entityInstance.ProdutoEmbalagem.Id == -1);
                return;
            }
            // Added to the conjunction, so it is ANDed with the company pre-filter and the other
            // filters.
            criteria.Conjunction.Add(() => RestrictionExtensions.In(entityInstance.ProdutoEmbalagem.Id, embalagemIds));
        }

        /// <summary>
        /// Evento que captura as opções do grid (editar, consultar, etc.)
        /// </summary>
        private void CadastroConsulta_Command(object sender, DirectEventArgs e)
        {
            // This is the row key attached to the command by the extra parameter registered in
            // Page_Load.
            var primaryKey = e.ExtraParams["primaryKey"];
            var produtoCadastro = new ProdutoEstoqueVO();
            // The stock record is looked up by its key, loading only the packaging id needed for
            // the tab below.
            produtoCadastro = produtoCadastro.GetEntityByCriteria(
                  ExpressionList.New(() => produtoCadastro.ProdutoEmbalagem.Id)
                  , DetachedCriteria.NewFromKeys(produtoCadastro, primaryKey)
            );
            // Opens or loads the "infos" tab with the widget page. It passes this page's id and
            // the packaging's primary key in encrypted form.
            ControlUtils.LoadTabPage(Master.CadastroConsulta.TabPanel, "infos", "Informações", "~/Sistema/FrmExibirWidgets.aspx", QueryStringArray.New(
                QueryString.New("WidgetPageId", FormaterUtils.FormatInteger(PageId)),
                QueryString.New("PrimaryKey", EncryptUtils.Encrypt(produtoCadastro.ProdutoEmbalagem.PrimaryKey)))
            );
        }


        #region Properties

        /// <summary>
        /// Typed as the cadastro master page, so handlers can reach CadastroConsulta and the inner
        /// master's title.
        /// </summary>
        public new WMCadastro Master => (WMCadastro)base.Master;
        #endregion
    }
}
