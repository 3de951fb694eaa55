/*
 * Lists people with pending item withdrawals (RetirarOperacaoPessoaControleVW) in the
 * consultaPessoa grid and opens a new tab for the selected row. OnInit adds three entries to the
 * grid's action menu. Page_Load wires the PrepareGrid and PrepareGridFilters handlers and assigns
 * the hidden pre-filter field, and those handlers then define the columns, ordering and filters.
 * Each click handler reads the first selection model, stops when no row is selected, and passes
 * the encrypted selected record id as PrimaryKey in the new tab's query string. Exceptions in the
 * handlers are caught and shown through ControlUtils rather than propagated.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.RetirarItem;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.RetirarItem;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Util;
using System;
namespace PelnoDex.Web.Operacoes.RetirarItem
{
    public partial class FrmRetirarItem : WPGenerica
    {
        #region Props

        /// <summary>
        /// Hides the base Master with a typed cast, so callers such as ConsultaPessoaFrmLoad can
        /// reach Title and the nested Master; the cast throws InvalidCastException if the page runs
        /// under a different master type.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }

        #endregion

        #region Eventos

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs after the base pre-init and before OnInit builds the action menu.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The menu items are created on every request during OnInit, so dynamically added
            // controls and their DirectEvents handlers exist before ASP.NET dispatches the click
            // event.
            PMenuItem menuRetirar = new PMenuItem
            {
                ID = "menuRetirar",
                Text = "Retirar Itens",
                IconCls = String.Empty
            };

            menuRetirar.DirectEvents.Click.Event += menuRetirar_DirectClick;
            this.consultaPessoa.AddMenuItemAcoes(menuRetirar);

            PMenuItem menuDetalhar = new PMenuItem
            {
                ID = "menuDetalhar",
                Text = "Detalhar Itens",
                IconCls = String.Empty
            };

            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            this.consultaPessoa.AddMenuItemAcoes(menuDetalhar);

            PMenuItem menuDetalharMovimentacao = new PMenuItem
            {
                ID = "menuDetalharMovimentacao",
                Text = "Movimentação Detalhada",
                IconCls = String.Empty
            };

            menuDetalharMovimentacao.DirectEvents.Click.Event += menuDetalharMovimentacao_DirectClick;
            this.consultaPessoa.AddMenuItemAcoes(menuDetalharMovimentacao);
        }

        private void menuRetirar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // All three handlers read the grid's first selection model the same way and depend
                // on SelectedRecordID for the key they send.
                var sm = consultaPessoa.GridPanel.SelectionModel[0] as RowSelectionModel;

                // With no selected row, the handler shows a notification and returns without
                // opening a tab.
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowNotificationError("É necessário selecionar uma linha do grid!");
                    return;
                }
                // This instance exists only so the lambda can name the IsConcluido property in the
                // expression list given to GetSelectedEntity.
                var _entityIsConcluido = new RetirarOperacaoPessoaControleVW();

                var retirarOperacaoPessoaControleVW = consultaPessoa.GetSelectedEntity<RetirarOperacaoPessoaControleVW>(ExpressionList.New(() => _entityIsConcluido.IsConcluido));

                // A concluded withdrawal throws here. The catch below shows the message "Retirada
                // já concluida" as an application error, and no tab opens.
                if (retirarOperacaoPessoaControleVW.IsConcluido)
                {
                    throw new Exception("Retirada já concluida");
                }

                // Looks up the operation page by its virtual path and builds the URL by hand, for
                // example Url?PrimaryKey=<encrypted id>&TabId=<panel client id>. Unlike the detail
                // action, it sends no OperacaoTipo parameter.
                var page = Repository.Paginas["~/Operacoes/RetirarItem/FrmRetirarItemOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(consultaPessoa.TabPanel.ClientID, null, "Retirar Item", Page, string.Format("{0}?PrimaryKey={1}&TabId={2}", page.Url, sm.SelectedRecordID.Encrypt(), consultaPessoa.TabPanel.ClientID), true);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var sm = consultaPessoa.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowNotificationError("É necessário selecionar uma linha do grid!");
                    return;
                }

                // Targets the same operation page as the withdraw action but adds OperacaoTipo set
                // to the encrypted, formatted Detalhar value. TabId is sent unencrypted, and there
                // is no IsConcluido check, so concluded rows can still be detailed.
                QueryStringArray pars = QueryStringArray.New(
                    QueryString.New("PrimaryKey", sm.SelectedRecordID.Encrypt()),
                    QueryString.New("OperacaoTipo", FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar).Encrypt()),
                    QueryString.New("TabId", consultaPessoa.TabPanel.ClientID));

                ControlUtils.AddTab(Page, consultaPessoa.TabPanel.ClientID, null, "Detalhar Itens", "~/Operacoes/RetirarItem/FrmRetirarItemOperacao.aspx", pars);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void menuDetalharMovimentacao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var sm = consultaPessoa.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowNotificationError("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The movement-detail page receives only the encrypted PrimaryKey, with no TabId
                // or OperacaoTipo.
                QueryStringArray pars = QueryStringArray.New(
                    QueryString.New("PrimaryKey", sm.SelectedRecordID.Encrypt()));

                ControlUtils.AddTab(Page, consultaPessoa.TabPanel.ClientID, null, "Movimentação Detalhada", "~/Operacoes/RetirarItem/FrmRetirarItemDetalhe.aspx", pars);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private static void CorrigirRetirada()
        {
            try
            {
                RetirarItemBusiness.ApagarRetiradasNaoConfirmadas();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base load runs first, and the grid wiring below follows it.
            base.Page_Load(sender, e);

            try
            {
                // The grid control gets the outer master page, reached through the typed Master
                // property.
                this.consultaPessoa.Master = this.Master.Master;
                // ConsultaPessoaFrmLoad defines the search, so the grid's columns and order come
                // from it.
                this.consultaPessoa.PrepareGrid += ConsultaPessoaFrmLoad;
                this.consultaPessoa.PrepareGridFilters += ConsultaPessoaPrepareGridFilters;
                // The hidden field declared with the page supplies the grid's pre-applied filters.
                this.consultaPessoa.GridPanel.HiddenFilters = this.HiddenConsultaPessoaPreFilters;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

        }

        private void ConsultaPessoaPrepareGridFilters()
        {
            // A fresh view instance whose property lambdas identify the filter fields.
            var entityInstance = new RetirarOperacaoPessoaControleVW();

            this.consultaPessoa.GridPanel.InitFilters(entityInstance, false, false, false);

            // Empresa gets the extended overload with extra options, while Pessoa and IsConcluido
            // use the short form.
            this.consultaPessoa.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            this.consultaPessoa.GridPanel.AddFilter(() => entityInstance.Pessoa, "Pessoa");
            this.consultaPessoa.GridPanel.AddFilter(() => entityInstance.IsConcluido, "Concluido?");

            // Runs after the three filters are added and applies the user-by-company control to
            // the same grid.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consultaPessoa.GridPanel);
        }

        private void ConsultaPessoaFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new RetirarOperacaoPessoaControleVW();

            args.GridPanel.SearchConfig.Title = "Itens à Retirar";

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // AutoLoad with pagination off and the footer hidden means the grid loads every
            // matching row in one request, with no paging toolbar.
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Hidden = true;

            // Newest person id first: ids 7, 3 and 12 are listed as 12, 7, 3.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Pessoa.Id);

            // A narrow unlabeled status column. The predicate casts the cell value to bool, so
            // true shows the green check icon and false shows the red circle.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.IsConcluido,
                columnMetaData: new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-GreenCheck", Renderer = new EmptyRenderer() }, new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() }, x => (bool)x)
                });

            // Company and person ids are shown as centered integers.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Empresa.Id,
                   columnMetaData: new ColumnMetaData
                   {
                       Header = "Empresa",
                       Width = 100,
                       Renderer = new IntegerRenderer(null),
                       Alignment = Alignment.Center
                   });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Pessoa.Id,
                   columnMetaData: new ColumnMetaData
                   {
                       Header = "Pessoa",
                       Width = 100,
                       Renderer = new IntegerRenderer(null),
                       Alignment = Alignment.Center
                   });

            // The person's name or company name gets the widest column.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Pessoa.NomeRazao,
                columnMetaData: new ColumnMetaData { Header = "Nome", Width = 300, Renderer = new TextRenderer() });

            // Shows the quantity with the flexible decimal renderer, centered.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Quantidade,
                                                  columnMetaData: new ColumnMetaData
                                                  {
                                                      Alignment = Alignment.Center,
                                                      Header = "Quantidade",
                                                      Width = 100,
                                                      Renderer = new DecimalFlexRenderer(null, null)
                                                  });

            // The page title shown through the master comes from the grid title, "Itens à
            // Retirar".
            Master.Title = args.GridPanel.SearchConfig.Title;
        }
        #endregion
    }
}
