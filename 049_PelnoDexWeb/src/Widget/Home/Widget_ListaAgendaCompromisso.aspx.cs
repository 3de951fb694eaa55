/*
 * Shows the logged-in user's upcoming agenda appointments in a small grid, and opens the chosen
 * one in a tab of the main tab panel when a row is clicked. Page_Load wires three grid events.
 * PrepareGridFilters limits rows to the current company and user, active records, and start dates
 * from today on. PrepareGrid binds the grid to AgendaCompromissoVO, sorts by start date and adds
 * four HTML-rendered columns. RowClick checks module, menu and user access before it builds an
 * encrypted query string, and rows that start today are drawn in bold blue in every column.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Operacao.Agenda;
using PelnoDex.Core;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Widget.Home
{
    public partial class Widget_ListaAgendaCompromisso : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base page setup runs before any grid handler is attached here.
            base.Page_Load(sender, e);
            WidGetGridPanel.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(GridConsultaPrepareGrid);
            // The paging toolbar is hidden even though GridConsultaPrepareGrid turns pagination on
            // with a page size of 5, so the widget shows no controls for moving between pages.
            this.WidGetGridPanel.PagingToolbar.Visible = false;
            WidGetGridPanel.HiddenPreFilters = this.widGetGridPanelHiddenField;
            WidGetGridPanel.PrepareGridFilters += new System.Action(gridProdutos_PrepareGridFilters);

            // Row clicks are handled on the server as an Ext.Net direct event.
            this.WidGetGridPanel.DirectEvents.RowClick.Event += new ComponentDirectEvent.DirectEventHandler(this.widGetGridPanel_RowClick);
        }

        /// <summary>
        /// Opens the selected appointment in the main tab panel. It returns without any message at
        /// the first failed check: the logged company's module list lacks "Agenda", menu 418 is
        /// null in the repository, the user has no access record for that menu, or no selected
        /// entity comes back.
        /// </summary>
        private void widGetGridPanel_RowClick(object sender, DirectEventArgs e)
        {
            try
            {
                if (!Repository.ModulosPorEmpresa[PageUtils.GetEmpresaLogada(this.Page).PrimaryKey].Contains("Agenda")) { return; }

                MenuVO menu = Repository.Menus[418];
                if (menu == null) { return; }

                UsuarioAcessoMenuVO _sde = new UsuarioAcessoMenuVO();
                // The access lookup matches on the menu id and the logged-in user's id and selects
                // only the menu id. A null result means no access row exists for this user, and
                // the click is ignored.
                _sde = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<UsuarioAcessoMenuVO>(_sde
                    , Veltatec.Data.Framework.Criteria.ExpressionList.New(() => _sde.Menu.Id)
                    , Veltatec.Data.Framework.Criteria.DetachedCriteria.New(() => _sde.Menu.Id == menu.Id
                                                                        , () => _sde.Usuario.Id == PageUtils.GetUsuarioLogado(this.Page).Id));
                if (_sde == null) { return; }

                AgendaCompromissoVO filtro = new AgendaCompromissoVO();
                // Only Id and Empresa.Id are requested for the selected row's entity; a null
                // result ends the handler.
                AgendaCompromissoVO agendaCompromisso = WidGetGridPanel.GetSelectedEntity<AgendaCompromissoVO>(Veltatec.Data.Framework.Criteria.ExpressionList.New(() => filtro.Id
                                                                                                                                                             , () => filtro.Empresa.Id));
                if (agendaCompromisso == null) { return; }


                // The menu's own query string is extended with the encrypted appointment key. For
                // example, a menu query string "?m=1" becomes "?m=1&EventoPrimary=" followed by
                // the encrypted PrimaryKey.
                string qs = menu.QueryString;
                qs += string.Format("&EventoPrimary={0}", Veltatec.Base.Utils.EncryptUtils.Encrypt(agendaCompromisso.PrimaryKey));

                ControlUtils.AddTabOnTabPanelPrincipal(Request, menu, qs);    
            }
            catch (Exception ex)
            {
                // Any exception from the checks, the lookup or the tab opening is shown as an
                // error notification and does not propagate.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Restricts the grid to the logged-in company and user, to appointments not flagged
        /// inactive, and to those starting today or later. The date filter compares against
        /// midnight of today, so at 14:00 an appointment that started at 09:00 the same day still
        /// appears.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            AgendaCompromissoVO entityInstance = new AgendaCompromissoVO();
            WidGetGridPanel.AddPreFilter(() => entityInstance.Empresa, PageUtils.GetEmpresaLogada(this.Page).Id);
            WidGetGridPanel.AddPreFilter(() => entityInstance.Usuario, PageUtils.GetUsuarioLogado(this.Page).Id);
            WidGetGridPanel.AddPreFilter(() => entityInstance.IsInativo, false);
            WidGetGridPanel.AddPreFilter(() => entityInstance.DataInicio >= DateTime.Now.Date);
        }

        /// <summary>
        /// Configures the grid for AgendaCompromissoVO with the entity instance, the type, ordering
        /// by DataInicio, auto-load and 5 rows per page. It then adds four columns whose renderers
        /// each return the value wrapped in a div.
        /// </summary>
        private void GridConsultaPrepareGrid(UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            AgendaCompromissoVO entityInstance = new AgendaCompromissoVO();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.DataInicio);

            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;
            args.GridPanel.Disabled = false;
            args.GridPanel.PageSize = 5;
            
            // Each renderer casts the row object to AgendaCompromissoVO. It adds a blue bold style
            // attribute when the start date's calendar day equals today's, so the time of day
            // plays no part.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig
                                    , () => entityInstance, new ColumnMetaData
                                    {
                                        Alignment = Alignment.Center,
                                        Header = "Data Início",
                                        Width = 120,
                                        Fixed = true,
                                        Renderer = new DelegateTextRenderer<object>(x =>
                                        {
                                            AgendaCompromissoVO entityGrid = (AgendaCompromissoVO)x;
                                            string value = FormaterUtils.FormatDate(entityGrid.DataInicio, "dd/MM/yyyy HH:mm");
                                            string boldStyle = "";
                                            if (entityGrid.DataInicio.ToDateTime().Date == DateTime.Now.Date)
                                            {
                                                boldStyle = "style='color: blue; font-weight:bold;'";
                                            }
                                            return String.Format("<div {1}>{0}</div>", value, boldStyle);
                                        }),
                                     }
                                 );
            ControlUtils.AddColumn(args.GridPanel.SearchConfig
                                    , () => entityInstance, new ColumnMetaData
                                    {
                                        Alignment = Alignment.Center,
                                        Header = "Data Fim",
                                        Width = 120,
                                        Fixed = true,
                                        Renderer = new DelegateTextRenderer<object>(x =>
                                        {
                                            AgendaCompromissoVO entityGrid = (AgendaCompromissoVO)x;
                                            string value = FormaterUtils.FormatDate(entityGrid.DataFinal, "dd/MM/yyyy HH:mm");
                                            string boldStyle = "";
                                            // The highlight test uses DataInicio here as in the
                                            // other columns, so all four cells of a row share the
                                            // same style.
                                            if (entityGrid.DataInicio.ToDateTime().Date == DateTime.Now.Date)
                                            {
                                                boldStyle = "style='color: blue; font-weight:bold;'";
                                            }
                                            return String.Format("<div {1}>{0}</div>", value, boldStyle);
                                        })
                                     }
                                 );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig
                                    , () => entityInstance, new ColumnMetaData
                                    {
                                        Alignment = Alignment.Center,
                                        Header = "Titulo",
                                        Renderer = new DelegateTextRenderer<object>(x =>
                                        {
                                            AgendaCompromissoVO entityGrid = (AgendaCompromissoVO)x;
                                            // Free text is HTML-encoded before it goes inside the
                                            // div, so markup characters in the title show as text.
                                            // The two date columns insert formatted dates without
                                            // encoding.
                                            string value = HttpUtility.HtmlEncode(entityGrid.Titulo);
                                            string boldStyle = "";
                                            if (entityGrid.DataInicio.ToDateTime().Date == DateTime.Now.Date)
                                            {
                                                boldStyle = "style='color: blue; font-weight:bold;'";
                                            }
                                            return String.Format("<div {1}>{0}</div>", value, boldStyle);
                                        })
                                     }
                                 );


            ControlUtils.AddColumn(args.GridPanel.SearchConfig
                                    , () => entityInstance, new ColumnMetaData
                                    {
                                        Alignment = Alignment.Center,
                                        Header = "Observação",
                                        Renderer = new DelegateTextRenderer<object>(x =>
                                        {
                                            AgendaCompromissoVO entityGrid = (AgendaCompromissoVO)x;
                                            string value = HttpUtility.HtmlEncode(entityGrid.Observacao);
                                            string boldStyle = "";
                                            if (entityGrid.DataInicio.ToDateTime().Date == DateTime.Now.Date)
                                            {
                                                boldStyle = "style='color: blue; font-weight:bold;'";
                                            }
                                            return String.Format("<div {1}>{0}</div>", value, boldStyle);
                                        })
                                     }
                                 );
        }

        /// <summary>
        /// Exposes the page's master as WMGenericBase. The cast throws InvalidCastException if the
        /// master is of another type, and it yields null when the page has no master.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)this.Page.Master;
            }
        }
    }
}
