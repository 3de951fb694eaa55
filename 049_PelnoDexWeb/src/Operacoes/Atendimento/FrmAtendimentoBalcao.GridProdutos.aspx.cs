/*
 * Sets up two grids on the counter service page and the client-side behaviour around them.
 * gridProdutos_PrepareGrid defines the product search grid: it is paged, ordered by product id and
 * filled in the browser through a JavaScript function and a REST endpoint, and two icon columns
 * appear only when the logged-in company has the matching module.
 * gridAtendimentoItens_PrepareGridFilters first gives this.Atendimento its primary key from a
 * hidden field, and then limits the items grid to that attendance and its company, leaving out
 * invalid items. gridAtendimentoItens_PrepareGridFiltersNotPostBack adds client scripts that put
 * focus back in a grid's filter box. Both setup methods read this.Atendimento, so its Id and
 * Empresa must be set before the grids are built.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System.Web.UI;
using PelnoDex.Business.Sistema;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Ext.Net;
using PelnoDex.Domain.Enums.Atendimento;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        /// <summary>
        /// Fills the search configuration of the grid panel passed in args. Every column, renderer,
        /// tooltip service and extra field the product grid uses is declared here.
        /// </summary>
        private void gridProdutos_PrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                // The instance is the root of every member lambda below, in AddColumn,
                // AddColumnExtra, ExtraExpressions and the sort order. Its runtime type also
                // becomes the grid's EntityType, so all paths must start from
                // ProdutoPesquisaAtendimentoVC.
                ProdutoPesquisaAtendimentoVC entityInstance = new ProdutoPesquisaAtendimentoVC();

                // The store does not load when it is created, so the grid stays empty until a
                // search is triggered.
                args.GridPanel.StorePrimary.AutoLoad = false;
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                // Each page holds at most 100 rows.
                args.GridPanel.SetPageLimit(100);
                // The default order is by Produto.Id. Columns that set ExpressionOrder, such as
                // the module icon columns, provide their own sort path.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Produto.Id);
                // Rows are drawn on the client. The data comes from the JavaScript function
                // getProdutosGridData and the REST URL below, so renaming either one must be
                // matched on the client side and the API side.
                args.GridPanel.SearchConfig.UseClientSideRenderer = true;
                args.GridPanel.SearchConfig.GetGridDataFn = "getProdutosGridData";
                args.GridPanel.SearchConfig.RestUrl = "/api/AtendimentoBalcao/GetProdutosGridData";

                // Module checks are made against the logged-in company. The two ifs are
                // independent, so zero, one or both icon columns can be added.
                if (ModuloBusiness.HasModulo(PageUtils.GetEmpresaLogada(this.Page), "Confeccoes"))
                {
                    // Narrow fixed icon column (25 px, empty header) drawn by the client function
                    // rendererAtendimentoItemGrade. It sorts by the same grade id it shows.
                    var column = args.GridPanel.SearchConfig.AddColumn(
                        () => entityInstance.ProdutoEmbalagem.GradeColuna.Grade.Id,
                        new ColumnMetaData
                        {
                            Fixed = true,
                            Sortable = true,
                            Header = "",
                            Width = 25,
                            Renderer = new CustomFnJavaScriptRenderer("rendererAtendimentoItemGrade"),
                            Alignment = Alignment.Right,
                            ExpressionOrder = () => entityInstance.ProdutoEmbalagem.GradeColuna.Grade.Id
                        });
                    // AddColumn may return null, hence the null-conditional. Ext.Net's
                    // ParameterMode.Raw emits true as a bare literal instead of the quoted string
                    // that ParameterMode.Value would produce.
                    column?.CustomConfig.Add(new ConfigItem("isNoTooltip", "true", ParameterMode.Raw));
                }

                if (ModuloBusiness.HasModulo(PageUtils.GetEmpresaLogada(this.Page), "AutoPecas"))
                {
                    // Same layout as the grade column, but it shows the equivalence id through
                    // rendererAtendimentoItemEquivalencia.
                    var column = args.GridPanel.SearchConfig.AddColumn(
                        () => entityInstance.ProdutoEmbalagem.ProdutoEmbalagemEquivalencia.Id,
                        new ColumnMetaData
                        {
                            Fixed = true,
                            Sortable = true,
                            Header = "",
                            Width = 25,
                            Renderer = new CustomFnJavaScriptRenderer(
                                "rendererAtendimentoItemEquivalencia"),
                            Alignment = Alignment.Right,
                            ExpressionOrder = () =>
                                entityInstance.ProdutoEmbalagem.ProdutoEmbalagemEquivalencia.Id
                        });

                    column?.CustomConfig.Add(new ConfigItem("isNoTooltip", "true", ParameterMode.Raw));
                }

                // Camera icon column. Its header is empty, and ConfigLabel names it instead. The
                // image renderer is wrapped in a conditional renderer, and the tooltip is fetched
                // from the service AtendimentoProdutoImagem, passed as a quoted value.
                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.cOperacaoImagem,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "",
                        ConfigLabel = "Câmera Bullet",
                        Fixed = true,
                        Width = 25,
                        Renderer = new ConditionalJavascriptRenderer(
                            ImageJavaScriptRenderer.GetInstance("css-class-icon-Camera")),
                        CustomConfig = new List<ConfigItem>
                        {
                            new ConfigItem("tooltipService", "AtendimentoProdutoImagem", ParameterMode.Value),
                        }
                    }
                );

                // Product id, left-aligned and formatted as an integer.
                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.ProdutoEmbalagem.Produto.Id,
                    new ColumnMetaData
                    {
                        Alignment = Alignment.Left,
                        Header = "Produto",
                        Width = 100,
                        Renderer = new IntegerRenderer(null)
                    }
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.ProdutoEmbalagem.Id,
                    new ColumnMetaData
                    {
                        Alignment = Alignment.Left,
                        Header = "Embalagem",
                        Width = 110,
                        Renderer = new IntegerRenderer(null)
                    }
                );

                // The EAN also goes through IntegerRenderer, not a text renderer.
                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.ProdutoEmbalagem.Ean,
                    new ColumnMetaData
                    {
                        Alignment = Alignment.Left,
                        Header = "Ean",
                        Width = 110,
                        Renderer = new IntegerRenderer(null)
                    }
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.ProdutoEmbalagem.Descricao,
                    new ColumnMetaData
                    {
                        Header = "Descrição",
                        Width = 280,
                    }
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    new ColumnMetaData
                    {
                        Alignment = Alignment.Left,
                        Header = "UN",
                        Width = 60
                    }
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.ProdutoEmbalagem.Produto.Marca.Descricao,
                    new ColumnMetaData
                    {
                        Header = "Marca",
                        Width = 100
                    }
                );

                // Localização, Ref. and Características are added with AddColumnExtra, not
                // AddColumn. Keep that call when editing them.
                args.GridPanel.SearchConfig.AddColumnExtra(
                    () => entityInstance.ProdutoEmbalagemPreferencia.Localizacao,
                    new ColumnMetaData
                    {
                        Header = "Localização",
                        Width = 100
                    }
                );

                // The reference column asks the AtendimentoProdutoReferencia tooltip service for
                // its hover content.
                args.GridPanel.SearchConfig.AddColumnExtra(
                    () => entityInstance.ProdutoEmbalagem.Referencia,
                    new ColumnMetaData
                    {
                        Header = "Ref.",
                        Width = 150,
                        CustomConfig = new List<ConfigItem>
                        {
                            new ConfigItem("tooltipService", "AtendimentoProdutoReferencia",
                                ParameterMode.Value),
                        }
                    }
                );

                args.GridPanel.SearchConfig.AddColumnExtra(
                    () => entityInstance.Produto.Caracteristicas,
                    new ColumnMetaData
                    {
                        Header = "Características",
                        Width = 120
                    }
                );

                // Stock is drawn by rendererAtendimentoItemEstoque. Its tooltip uses the
                // EstoquePorEmpresa service, which lists stock by company.
                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.EstoqueAtual,
                    new ColumnMetaData
                    {
                        Sortable = true,
                        Header = "Estoque",
                        Width = 100,
                        Renderer = new CustomFnJavaScriptRenderer("rendererAtendimentoItemEstoque"),
                        Alignment = Alignment.Left,
                        CustomConfig = new List<ConfigItem>
                        {
                            new ConfigItem("tooltipService", "EstoquePorEmpresa", ParameterMode.Value),
                        }
                    }
                );

                args.GridPanel.SearchConfig.AddColumnExtra(
                    () => entityInstance.EntregaFutura,
                    new ColumnMetaData
                    {
                        Sortable = true,
                        Header = "À Retirar",
                        Width = 100,
                        Alignment = Alignment.Left,
                    }
                );

                // Price column with a two-part tooltip: a service name, plus tooltipServiceInfo,
                // which is a raw JavaScript arrow function the client calls to build the extra
                // parameter. For example, with client IDs txtCliente and txtVendedor and company
                // 7, the emitted code is () => getExtraParam(txtCliente, txtVendedor, 7). The IDs
                // are left unquoted, so they work as client-side identifiers. The company id,
                // however, is fixed as a number when the grid is prepared.
                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.PrecoVenda,
                    new ColumnMetaData
                    {
                        Sortable = true,
                        Header = "Preço",
                        Width = 100,
                        Alignment = Alignment.Left,
                        CustomConfig = new List<ConfigItem>
                        {
                            new ConfigItem("tooltipService",
                                "UltimasCincoVendasDoProdutoPorClienteExtraParam", ParameterMode.Value),
                            new ConfigItem(
                                "tooltipServiceInfo",
                                string.Format(
                                    "() => getExtraParam({0}, {1}, {2})",
                                    txtCliente.ClientID,
                                    txtVendedor.ClientID,
                                    this.Atendimento.Empresa.Id),
                                ParameterMode.Raw
                            )
                        },
                        Renderer = new CustomFnJavaScriptRenderer("rendererAtendimentoItemPreco"),
                    }
                );

                // From here through the Tabela column, every AtendimentoItem column has Sortable =
                // false and LoadInQuery = false. New item columns should follow the same pattern
                // so they are not added to the product query.
                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.AtendimentoItem.Estado,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "Estado",
                        Width = 100,
                        Renderer = new EnumRenderer(),
                        LoadInQuery = false
                    }
                );

                // Quantity and all the money columns below use DecimalFlexRenderer and are
                // left-aligned.
                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.AtendimentoItem.Quantidade,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "Qtde",
                        Width = 100,
                        Renderer = new DecimalFlexRenderer(null),
                        Alignment = Alignment.Left,
                        LoadInQuery = false
                    }
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.AtendimentoItem.ValorTotalLiquido,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "Pr. Total",
                        Width = 100,
                        Renderer = new DecimalFlexRenderer(null),
                        Alignment = Alignment.Left,
                        LoadInQuery = false
                    }
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.AtendimentoItem.ValorUnitarioBruto,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "Valor Un.",
                        Width = 100,
                        Renderer = new DecimalFlexRenderer(null),
                        Alignment = Alignment.Left,
                        LoadInQuery = false
                    }
                );

                // Discounts come in pairs: a per-product value (Desconto) and a final value (Desc.
                // Final). The increase and other-expense columns that follow use the same pairing.
                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.AtendimentoItem.DescontoProdutoValor,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "Desconto (R$)",
                        Width = 110,
                        Renderer =
                            new DecimalFlexRenderer(null),
                        Alignment = Alignment.Left,
                        LoadInQuery = false
                    }
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.AtendimentoItem.DescontoValor,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "Desc. Final (R$)",
                        Width = 120,
                        Renderer = new DecimalFlexRenderer(null),
                        Alignment = Alignment.Left,
                        LoadInQuery = false
                    }
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.AtendimentoItem.AcrescimoProdutoValor,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "Acrescimo (R$)",
                        Width = 110,
                        Renderer =
                            new DecimalFlexRenderer(null),
                        Alignment = Alignment.Left,
                        LoadInQuery = false
                    }
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.AtendimentoItem.AcrescimoValor,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "Acrésc. Final (R$)",
                        Width = 120,
                        Renderer = new DecimalFlexRenderer(null),
                        Alignment = Alignment.Left,
                        LoadInQuery = false
                    }
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.AtendimentoItem.OutrasDespesasProdutoValor,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "Outras Desp. (R$)",
                        Width = 120,
                        Renderer = new DecimalFlexRenderer(null),
                        Alignment = Alignment.Left,
                        LoadInQuery = false

                    }
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.AtendimentoItem.OutrasDespesasValor,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "Outras Desp. Final (R$)",
                        Width = 150,
                        Renderer = new DecimalFlexRenderer(null),
                        Alignment = Alignment.Left,
                        LoadInQuery = false
                    }
                );

                // Price table id, shown as an integer and not loaded in the query like the other
                // item columns.
                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.AtendimentoItem.IdTabelaPreco,
                    new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "Tabela",
                        Width = 120,
                        Renderer = new IntegerRenderer(null),
                        LoadInQuery = false,
                    }
                );

                // Extra expressions ask for fields the client needs even where no column shows
                // them. EstoqueMinimo, EstoqueMaximo and IsPromocaoAtiva appear only here, so
                // removing any of these lines removes that field.
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Produto.Id);
                // Grade.Id and Equivalencia.Id are requested whether or not the Confeccoes or
                // AutoPecas module is on, so the data stays available when their icon columns are
                // absent.
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.GradeColuna.Grade.Id);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.EstoqueMinimo);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.EstoqueMaximo);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.ProdutoEmbalagemEquivalencia.Id);
                // Stock and price are shown as columns and also requested here as extra
                // expressions.
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.EstoqueAtual);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.PrecoVenda);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.IsPromocaoAtiva);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the fixed filters of the items grid, so it lists only the items of the current
        /// attendance.
        /// </summary>
        private void gridAtendimentoItens_PrepareGridFilters()
        {
            try
            {
                // Used only as the root for the filter lambdas, the same way entityInstance is
                // used in the product grid.
                AtendimentoItemVO entityInstance = new AtendimentoItemVO();

                gridAtendimentoItens.GridPanel.InitFilters(entityInstance, false, false, false);

                // Sets the primary key of this.Atendimento from the hidden field's stateless
                // value. This must happen before the pre-filters below, because they read
                // Atendimento.Id. Moving it later would filter on whatever id was there before.
                ManagedEntityUtils.SetPrimaryKey(
                    this.Atendimento, FormaterUtils.FormatString(this.HiddenAtendimento.StatelessValue));

                // Hides the grid's own "all" filter button, so only the pre-filters below restrict
                // the list.
                gridAtendimentoItens.GridPanel.HideBtnFiltroTodos();

                // An item must match the current attendance id.
                gridAtendimentoItens.GridPanel.AddPreFilter(() => entityInstance.Atendimento.Id,
                    this.Atendimento.Id, true);

                // The company id must also match, which keeps items of an attendance with the same
                // id in another company out of the list.
                gridAtendimentoItens.GridPanel.AddPreFilter(() => entityInstance.Atendimento.Empresa.Id,
                    this.Atendimento.Empresa.Id, true);

                // Items in the Inválido state stay stored but are never listed here.
                gridAtendimentoItens.GridPanel.AddPreFilter(() => entityInstance.Estado != AtendimentoItemEstadoEnum.Invalido);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Client-side focus behaviour; its name marks it for the initial, non-postback load. The
        /// Hide handler is appended with +=, so each extra call adds another copy of the script.
        /// The activeTab test compares against the two panel client IDs, and focus goes to the
        /// filter box of the grid on the tab that is showing, or to neither if another tab is
        /// active.
        /// </summary>
        private void gridAtendimentoItens_PrepareGridFiltersNotPostBack()
        {
            //
            // Volta ao estado inicial de visualização quando a janela de
            // seleção do produto fecha.
            //
            this.windowProduto.Listeners.Hide.Handler += string.Format(
                @"
                    if ({0}.activeTab == {1}) {{
                        {3}.focus();
                    }} else if ({0}.activeTab == {2}) {{
                        {4}.focus();
                    }}",
                this.tabAtendimento.ClientID,
                this.pnlProdutos.ClientID,
                this.pnlItens.ClientID,
                this.gridProdutos.GridPanel.TxtFiltroTodos.ClientID,
                this.gridAtendimentoItens.GridPanel.TxtFiltroTodos.ClientID
            );

            // Whenever the items panel is activated, focus goes to the items grid's filter box.
            // Plain = is used here, so this replaces any earlier Activate handler instead of
            // stacking on it.
            this.pnlItens.Listeners.Activate.Handler = string.Format(
                "{0}.focus();",
                this.gridAtendimentoItens.GridPanel.TxtFiltroTodos.ClientID
            );
        }
    }
}
