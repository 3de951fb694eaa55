/*
 * Nested master page that forwards button lists, the preferences panel, the preference button and
 * the button-layout calls to its own WMGenericRoot master. It exposes only its own resource
 * manager directly.
 */
using System.Collections.Generic;
using System.Web.UI;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using Ext.Net;
using PelnoDex.Web.Gui.Master.Pages;

namespace PelnoDex.Web.Mobile.Gui.Master.Pages
{
    public partial class WMGenericBase : MasterPage, IVeltatecMaster
    {
        public ResourceManager ResourceManagerGenerico { get { return resourceManagerGenericoBase; } }

        public Panel PanelPreferencesGenerico { get { return Master.PanelPreferencesGenerico; } }

        public List<PButton> Buttons { get { return Master.Buttons; } }

        public void SetButtonsCancelarConfirmarSair() {
            Master.SetButtonsCancelarConfirmarSair();
        }

        public void SetButtonsCancelarConfirmar() {
            Master.SetButtonsCancelarConfirmar();
        }

        public void SetButtonsConfirmarSair() {
            Master.SetButtonsConfirmarSair();
        }

        public void SetButtonsSair() {
            Master.SetButtonsSair();
        }

        public Button ButtonPreference { get { return Master.ButtonPreference; } set { Master.ButtonPreference = value; } }

        public string Title { get; set; }

        /// <summary>
        /// Every forwarding member goes through this cast. It throws if the enclosing master is not
        /// a WMGenericRoot.
        /// </summary>
        public WMGenericRoot Master { get { return (WMGenericRoot) base.Master; }  }
    }
}
