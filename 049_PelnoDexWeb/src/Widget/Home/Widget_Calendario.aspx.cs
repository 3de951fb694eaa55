/*
 * When a date is picked in the calendar, opens a tab in the main tab panel for the menu stored
 * under key 418 and passes the encrypted date in its query string. Page_Load attaches the Select
 * direct-event handler. The handler runs three checks in order: the logged-in company's module
 * list contains "Agenda", the menu exists, and the logged-in user has an access record for it. It
 * stops silently at the first check that fails. Any exception raised along the way is shown as an
 * error notification rather than propagated.
 */
using System;
using Ext.Net;
using Menu = PelnoDex.Domain.Entities.Sistema.MenuVO;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Core;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Widget.Home {
    public class Widget_Calendario : WPGenerica {
        
        /// <summary>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </summary>
        protected Ext.Net.Viewport Viewport1;
        
        /// <summary>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </summary>
        protected Ext.Net.BorderLayout layoutPrincipal;
        
        /// <summary>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </summary>
        protected Ext.Net.DatePicker widgetCalendario;
        
        protected override void Page_Load(object sender, EventArgs e) {
            base.Page_Load(sender, e);
            // The handler is attached on every load, postbacks included, because delegate wiring
            // is not kept between requests. Without it the Select direct event has no server
            // handler.
            widgetCalendario.DirectEvents.Select.Event += new ComponentDirectEvent.DirectEventHandler(this.widgetCalendario_SelectEvent);
        }
        
        private void widgetCalendario_SelectEvent(object sender, DirectEventArgs e)
        {
            try
            {               
                // The module list is looked up by the logged-in company's PrimaryKey. If that
                // company lacks "Agenda", picking a date does nothing.
                if (false == Repository.ModulosPorEmpresa[PageUtils.GetEmpresaLogada(Page).PrimaryKey].Contains("Agenda"))
                {
                    return;
                }

                // The menu comes from the repository under the fixed key 418. A null result ends
                // the handler without any message.
                MenuVO menu = Repository.Menus[418];
                if (menu == null)
                {
                    return;
                }

                UsuarioAcessoMenuVO acesso = new UsuarioAcessoMenuVO();
                // Only Menu.Id is projected, and the criteria match both this menu and the
                // logged-in user. A null result means the user has no access row, so no tab opens.
                acesso = EntityUtils.GetEntityByCriteria<UsuarioAcessoMenuVO>(acesso, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => acesso.Menu.Id)
                    , Veltatec.Data.Framework.Criteria.DetachedCriteria.New(() => acesso.Menu.Id == menu.Id
                        , () => acesso.Usuario.Id == PageUtils.GetUsuarioLogado(Page).Id));

                if (acesso == null)
                {
                    return;
                }

                // The date is formatted with the default DateTime.ToString and then encrypted, so
                // the receiving page must decrypt it and parse it the same way. For example, a
                // QueryString "X" becomes "X&SelectedDate=<encrypted>".
                string queryString = menu.QueryString;
                queryString += string.Format("&SelectedDate={0}",
                                  Veltatec.Base.Utils.EncryptUtils.Encrypt(widgetCalendario.SelectedDate.ToString()));

                ControlUtils.AddTabOnTabPanelPrincipal(Request, menu, queryString);
            }
            catch (Exception ex)
            {
                // Failures in the repository lookups, the access query or tab creation all end up
                // here as a notification.
                ControlUtils.ShowNotificationError(ex);
            }
        }
    }
}
