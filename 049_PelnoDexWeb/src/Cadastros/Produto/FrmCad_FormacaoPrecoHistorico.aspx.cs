/*
 * Two web pages built on a shared grid-query control. The first lists the price history of one
 * product packaging: on the first load it decrypts a key from the query string, loads the matching
 * price formation record and puts its packaging id in a hidden field. The filter handler later
 * reads that field back to add a pre-filter, falling back to -1 when it is empty. The grid handler
 * defines the columns, sorts newest first and pages 100 rows at a time. The second page sets up
 * the master page's product search grid and adds an actions menu item that opens a price formation
 * tab for the selected row.
 */
using System;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Framework.SqlCommand;

using Ext.Net;

using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Cadastros.Produto
{
    /// <summary>
    /// Price history page; both grid handlers are attached on every request, including postbacks,
    /// so the grid can be rebuilt each time.
    /// </summary>
    public class FrmCad_FormacaoPrecoHistorico : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        protected PPanel pnlNorte;
        protected PButton btnVoltar;
        protected PPanel pnlCentro;
        protected UcConsulta GridConsulta;
        protected PHidden HiddenPreFilters;
        /// <summary>
        /// Carries the packaging id from the initial load to GridConsultaPrepareGridFilters, which
        /// reads it through StatelessValue.
        /// </summary>
        protected PHidden HiddenProdutoEmbalagemFiltro;

        /// <summary>
        /// Casts Page.Master, so this throws InvalidCastException if the page runs under a master
        /// of another type.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master { get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)Page.Master; } }

        #region Eventos de página

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit, ahead of Page_Load, where the grid control is configured.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            GridConsulta.Master = Master.Master;
            GridConsulta.PrepareGrid += new ConsultaEventHandler(GridConsultaPrepareGrid);
            GridConsulta.PrepareGridFilters += new Action(GridConsultaPrepareGridFilters);
            // The grid panel shares this page's hidden field for pre-filters.
            GridConsulta.GridPanel.HiddenPreFilters = HiddenPreFilters;

            if (!IsPostBack)
            {
                // Appended only on the initial request, so postbacks do not add the handler again.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                if (Request.QueryString["PrimaryKey"] != null)
                {
                    // The query string holds the record key in encrypted form and must be
                    // decrypted before it is used in the lookup.
                    string primaryKeySrt = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
                    FormacaoPrecoVO formacaoPreco = new FormacaoPrecoVO();
                    // Only ProdutoEmbalagem.Id is requested, which is the one value this page
                    // needs from the price formation record.
                    formacaoPreco = formacaoPreco.GetEntityByCriteria(ExpressionList.New(
                        () => formacaoPreco.ProdutoEmbalagem.Id
                        ),
                        DetachedCriteria.NewFromKeys<FormacaoPrecoVO>(formacaoPreco, primaryKeySrt));
                    HiddenProdutoEmbalagemFiltro.SetValueCall(formacaoPreco.ProdutoEmbalagem.Id);
                }
            }
        }
        #endregion

        #region Consulta

        private void GridConsultaPrepareGridFilters()
        {
            FormacaoPrecoHistoricoVO entityInstance = new FormacaoPrecoHistoricoVO();

            // The filter panel must be initialised with the history entity before any pre-filter
            // or filter is added.
            GridConsulta.GridPanel.InitFilters(entityInstance, false, false, false);

            // A value such as "15" becomes the pre-filter 15.0; -1 is passed as the fallback for
            // the numeric conversion.
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenProdutoEmbalagemFiltro.StatelessValue)))
            {
                GridConsulta.AddPreFilter(() => entityInstance.ProdutoEmbalagem.Id,
                                       ConvertibleUtils.ToDouble(FormaterUtils.FormatDoubleOrLong(HiddenProdutoEmbalagemFiltro.StatelessValue, -1)),
                                       true);
            }
            else
            {
                // Without a packaging id, the grid is still pinned to id -1 rather than being left
                // unfiltered across every packaging.
                GridConsulta.AddPreFilter(() => entityInstance.ProdutoEmbalagem.Id,
                                       -1,
                                       true);
            }

            // A date-range filter on DataHora, labelled "Data".
            GridConsulta.GridPanel.AddFilter(() => entityInstance.DataHora, OperatorEnum.QBetween, "Data",
                                             true,
                                             null,
                                             "Data");
        }

        /// <summary>
        /// Configures the history grid each time the control asks for it; a fresh entity instance
        /// serves only as the target of the column expressions.
        /// </summary>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            FormacaoPrecoHistoricoVO entityInstance = new FormacaoPrecoHistoricoVO();
            args.GridPanel.SearchConfig.Title = "";

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.FooterToolBar.Visible = true;
            args.GridPanel.HasPagination = true;

            // Newest entries come first, combined with 100-row pages below.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.DataHora);
            args.GridPanel.PageSize = 100;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData
            {
                Sortable = true, 
                Header = "Código",
                Width = 100,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Embalagem",
                Width = 300,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoCompra, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Sortable = true,
                Header = "Preço de Compra",
                Width = 120,
                Renderer = new DoubleRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoCusto, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Sortable = true,
                Header = "Preço de Custo",
                Width = 120,
                Renderer = new DoubleRenderer()
            });

            // This column is bound to the whole entity because its renderer reads several fields
            // of the row; ExpressionOrder supplies PrecoVenda as its sort key.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData
            {
                Header = "Preço de Venda",
                Width = 120,
                Alignment = Alignment.Left,
                Renderer = new DelegateTextRenderer()
                {
                    Delegate = obj => {

                        FormacaoPrecoHistoricoVO x = (FormacaoPrecoHistoricoVO)obj;
                        // The format gives at least two and at most ten decimals with digit
                        // grouping in the current culture, e.g. 1234.5 gives "1,234.50" under an
                        // English culture, and 12.3456 gives "12.3456".
                        string precoVenda = x.PrecoVenda.ToString("###,###,###,###,##0.00########");

                        // These are the default styles: black, normal-weight price text and an
                        // icon box with no icon class.
                        string classIcon = "style='margin-left: 5px; float: right; width: 17px; height: 17px;'";
                        string classPrecoVenda = "style='color: black; float: right; font-weight:normal; padding-top: 2px;'";

                        // A promotion counts only when one is linked and it is not marked ended;
                        // the price then turns green and bold, and the icon receives the sales
                        // class.
                        if (x.Promocao != null && !x.IsPromocaoEncerrada)
                        {
                            classIcon = "style='margin-left: 5px; float: right; width: 17px; height: 17px;' class='css-class-icon-Sales'";
                            classPrecoVenda = "style='color: green; float: right; font-weight:bold; padding-top: 2px;'";
                        }

                        // {0} is the formatted price, {1} the icon attributes and {2} the price
                        // attributes; the values are inserted into the HTML as raw attributes and
                        // text.
                        return string.Format(@"
                                                    <div>
                                                        <div {1}>
                                                        </div>
                                                        <div {2}>
                                                            {0}
                                                        </div>
                                                    </div>", precoVenda, classIcon, classPrecoVenda);
                    }
                },
                ExpressionOrder = () => entityInstance.PrecoVenda
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoAtacado, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Sortable = true,
                Header = "Preço de Atacado",
                Width = 120,
                Renderer = new DoubleRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataHora, new ColumnMetaData
            {
                Sortable = true,
                Header = "Data",
                Width = 120,
                Renderer = new DateTimeRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.UsuarioUltimaAlteracao.Nome, new ColumnMetaData
            {
                Sortable = true,
                Header = "Usuario",
                Width = 200,
                Renderer = new TextRenderer()
            });

            // These fields are read by the sale price renderer but no column selects them on its
            // own, so they are added to the query explicitly.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.IsPromocaoEncerrada);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Promocao.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.PrecoVenda);
        }

        #endregion
    }

    /// <summary>
    /// Product search page that hooks into the consultation control of the WMCadastro master page.
    /// </summary>
    public class FrmCad_ProdutoVW : PelnoDex.Web.Gui.Web.Pages.WPCadastro
    {
        /// <summary>
        /// "new" hides the base Master property with a typed cast to WMCadastro.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master { get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastro)Page.Master; } }

        #region Eventos de página

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Cleared before the handlers are attached; the grid then has no operation URL set
            // from this page.
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = null;
            // Filters are added after the control's XML-based setup, and the columns after its own
            // grid preparation.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += new Action(PrepareGridFiltersAfterXml);
            Master.CadastroConsulta.AferPrepareGrid += new ConsultaEventHandler(AfterPrepareGrid);

            PMenuItem menuTaskFlowPedidoCompra = new PMenuItem
            {
                ID = "menuFormacaoPreco",
                Text = "Formação de Preço",
                IconCls = "css-class-btnEditar"
            };
            // A direct event, so clicking the item calls menuFormacaoPrecoClick on the server.
            menuTaskFlowPedidoCompra.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuFormacaoPrecoClick);
            Master.CadastroConsulta.AddMenuItemAcoes(menuTaskFlowPedidoCompra);
        }

        /// <summary>
        /// Opens the price formation page in a new tab for the selected product; any failure,
        /// including no row being selected, is shown as an application error instead of
        /// propagating.
        /// </summary>
        private void menuFormacaoPrecoClick(object sender, DirectEventArgs e)
        {
            try
            {
                string primaryKey = Master.CadastroConsulta.GetSelectedId;
                // A null id means no grid row is selected; the exception is caught below and its
                // message is shown to the user.
                if (primaryKey == null)
                    throw new Exception("É necessário selecionar uma linha do grid.");
                     
                PMenuItem itemMenu = (PMenuItem)sender;

                // With ID "menuFormacaoPreco", the second argument becomes 'menuFormacaoPreco1'
                // and the third '1'; the doubled braces produce a literal JavaScript object
                // carrying the encrypted product key.
                string script = string.Format("addTabById('{0}', '{1}{2}', '{2}', 'FrmCad_FormacaoPrecoOperacao.aspx', true, false, {{ Produto:'{3}' }});",
                                              Master.CadastroConsulta.TabPanel.ClientID,
                                              itemMenu.ID, "1",
                                              EncryptUtils.Encrypt(primaryKey));
                // The script runs on the client after this direct event returns.
                ControlUtils.Call(script);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        #endregion

        #region Consulta

        /// <summary>
        /// Builds the product search filters; InitFilters must run first so the filters that follow
        /// attach to the ProdutoVW entity.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                ProdutoVW entityInstance = new ProdutoVW();
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);

                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Produto", true);

                // Matches descriptions that begin with the typed text.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, OperatorEnum.QLikeBegin, "Descrição", true);

                // These classification filters are added through AddFilterExtra, separately from
                // the main filters.
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Marca, "Marca");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Grupo, "Grupo");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.SubGrupo, "SubGrupo");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Secao, "Seção");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Familia, "Família");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Linha, "Linha");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.NCM, "NCM");

                // The active-product filter starts preset to true, and its FilterConfig marks it
                // to be taken into account when filtering across all fields.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Ativo, "Prod. Ativo", false, new object[] { true }, "ProdAtivo", false, new Veltatec.Data.Framework.Filtering.FilterConfig { IsConsiderOnFilterAll = true });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Sets the title, entity, ordering and columns once the consultation control has prepared
        /// its grid; errors are reported through the same error display.
        /// </summary>
        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                ProdutoVW entityInstance = new ProdutoVW();

                Master.Master.Title = "Consulta de Produtos";

                // Ascending by description, unlike the history page, which sorts newest first.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Descricao);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();

                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Header = "Produto", Width = 80 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData { Header = "Descrição", Width = 300 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NCM.Id, new ColumnMetaData { Header = "NCM", Width = 80 });
                // The brand description is added as an extra column through AddColumnExtra rather
                // than as a main column.
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Marca.Descricao, new ColumnMetaData { Header = "Marca", Width = 100 });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion
    }
}
