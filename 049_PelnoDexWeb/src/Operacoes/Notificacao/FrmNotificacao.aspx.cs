/*
 * Shows the logged-in user's notifications in a shared query grid and marks them read. OnInit adds
 * a mark-all item to the grid's actions menu, and Page_Load attaches the grid's setup, filter,
 * store and row-select handlers on each request. ConsultaFrmLoad defines the columns and the
 * ordering, and the filter handlers limit rows to notifications addressed to the current user.
 * Selecting an unread row, or using mark-all, calls NotificacaoUtils and then reloads the grid so
 * read markers and ordering refresh.
 */
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Operacao.Notificacao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util.Notificacao;
using System;
using System.Collections.Generic;
using System.Linq;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Notificacao
{
    public class FrmNotificacao : Gui.Web.Pages.WPGenerica
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        /// <summary>
        /// The menu item is created on every request, including postbacks, so its Click direct
        /// event still has a handler when it fires.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            MenuItem btn = new MenuItem();
            btn.ID = "btnTodas";
            btn.Text = "Marcar Todas Como Lida";
            btn.IconCls = "css-class-btnEditar";
            btn.DirectEvents.Click.Event += menuTodasLidas_DirectClick;

            consulta.AddMenuItemAcoes(btn);
        }

        /// <summary>
        /// Marks all of the logged-in user's notifications read, then reloads the grid; any failure
        /// is shown in a message box instead of propagating.
        /// </summary>
        private void menuTodasLidas_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                NotificacaoUtils.NotificacaoUsuarioDecrementAll(PageUtils.GetUsuarioLogado(Page));
                consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }            
        }

        /// <summary>
        /// Handlers are attached on every load because event subscriptions do not persist across
        /// requests; if one line throws, the message box is shown and the subscriptions after it
        /// are skipped.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {                
                consulta.Master = (System.Web.UI.MasterPage)Master.Master;
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += Consulta_PrepareGridFilters;
                consulta.PrepareGridFiltersNotPostBack += consulta_PrepareGridFiltersNotPostBack;
                consulta.GridPanel.BeforeFillStore += consulta_BeforeFillStore;
                consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
                consulta.GridPanel.SelectionModel.Primary.DirectEvents.RowSelect.Event += consulta_OnRowSelect;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Restricts the grid to rows whose recipient id equals the logged-in user's id; the blank
        /// entity supplies the property path for the filter.
        /// </summary>
        private void consulta_PrepareGridFiltersNotPostBack()
        {
            NotificacaoUsuarioLogVO entityInstace = new NotificacaoUsuarioLogVO();
            consulta.GridPanel.AddPreFilter(() => entityInstace.UsuarioDestinatario.Id, PageUtils.GetUsuarioLogado(Page).Id);
        }

        /// <summary>
        /// Declares the filters the user can apply: send date, sender, recipient and read flag.
        /// </summary>
        private void Consulta_PrepareGridFilters()
        {
            NotificacaoUsuarioLogVO entilyInstance = new NotificacaoUsuarioLogVO();

            consulta.GridPanel.InitFilters(entilyInstance);
            consulta.GridPanel.AddFilter(() => entilyInstance.DataEnvio, "Data de Envio");
            consulta.GridPanel.AddFilter(() => entilyInstance.UsuarioRemetente, "Remetente");
            consulta.GridPanel.AddFilter(() => entilyInstance.UsuarioDestinatario, "Destinatário");
            consulta.GridPanel.AddFilter(() => entilyInstance.Visualizada, "Visualizada");                        
        }

        /// <summary>
        /// Selecting a row counts as reading it: an unread notification is marked read and the grid
        /// reloaded, while an already read one changes nothing.
        /// </summary>
        private void consulta_OnRowSelect(object sender, DirectEventArgs e)
        {
            try
            {
                consulta.GridPanel.PrepareDataControls();
                NotificacaoUsuarioLogVO entity = (NotificacaoUsuarioLogVO)consulta.GetSelectedEntity<NotificacaoUsuarioLogVO>();

                // The row is fetched again by primary key so the read check uses stored state, not
                // the possibly stale grid row; this keeps an already marked notification from
                // being decremented twice.
                entity = EntityUtils.GetEntityByKeys<NotificacaoUsuarioLogVO>(entity, entity.PrimaryKey);

                if (!entity.Visualizada)
                {
                    NotificacaoUtils.NotificacaoUsuarioDecrement(PageUtils.GetUsuarioLogado(Page), entity);
                    consulta.ReloadGrid();
                }                
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        private void consulta_BeforeFillStore(IList<IEntity> entities)
        {
            entities.Where(entity => !((NotificacaoUsuarioLogVO)entity).Visualizada)
                .Select(x => (NotificacaoUsuarioLogVO)x)                
                .Select(x => x.Id);
        }

        /// <summary>
        /// Configures the grid when it is prepared: auto-loading store, entity type, title, sort
        /// order and columns.
        /// </summary>
        void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            NotificacaoUsuarioLogVO entityInstance = new NotificacaoUsuarioLogVO();

            args.GridPanel.StorePrimary.AutoLoad = true;

            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.SearchConfig.Title = "Notificações";

            // Unread rows come first because false sorts before true, then the highest id first;
            // ids 5 read, 6 unread and 7 unread list as 7, 6, 5.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(OrderBy.New(() => entityInstance.Visualizada), OrderByDesc.New(() => entityInstance.Id));

            // The first column has no header and shows either a blue-circle icon or nothing,
            // depending on the row's Visualizada value, marking read state at a glance.
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance,
                new ColumnMetaData { Lazy = true, Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new EmptyRenderer(), new ImageRenderer { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() }, x => ((NotificacaoUsuarioLogVO)x).Visualizada) }
                );
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.DataEnvio,
                new ColumnMetaData { Sortable = false, Header = "Data", Width = 100, Renderer = new DateTimeRenderer() }
                );

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.DataRecebimento,
                new ColumnMetaData { Sortable = false, Header = "Data", Width = 100, Renderer = new DateTimeRenderer() }
                );

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Mensagem,
                new ColumnMetaData { Sortable = false, Header = "Mensagem", Width = 500, Renderer = new TextRenderer() }
                );


            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Menu.Descricao,
                new ColumnMetaData { Sortable = false, Header = "Origem", Width = 100, Renderer = new TextRenderer() }
                );
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.UsuarioRemetente,
                new ColumnMetaData { Sortable = false, Header = "Remetente", Width = 100, Renderer = new TextRenderer() }
                );

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.UsuarioDestinatario,
                new ColumnMetaData { Sortable = false, Header = "Destinatário", Width = 100, Renderer = new TextRenderer() }
                );

            // Visualizada is requested as an extra expression because no column selects it, yet
            // the read-state renderer in the first column reads it.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Visualizada);            
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // The page title follows the grid title set above.
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Exposes the master page as WMGenericDefault; the cast throws if the page uses another
        /// master type.
        /// </summary>
        public new WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }
    }
}
