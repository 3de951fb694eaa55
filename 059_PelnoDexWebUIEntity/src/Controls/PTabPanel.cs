/*
 * Ext.Net tab panel without a border that can attach a tab-change direct event gated by a
 * client-side check.
 */
using System.Web.UI;
using Ext.Net;
using System.Web;
using PelnoDex.Core;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PTabPanel runat=\"server\" />")]
    public class PTabPanel: TabPanel
    {
        public PTabPanel()
            : base()
        {

            this.Border = false;
        }

        /// <summary>
        /// Garante que em um PostBack o evento TabChange não é disparado.
        /// </summary>
        public void AddTabChangeFireOnlyOnAjaxRequest(ComponentDirectEvent.DirectEventHandler tabChangeHandler) {
            
            // On the client, isPostBack starts unset, so the first tab change returns false and
            // skips the server call. The script then sets the flag, so every later change reaches
            // tabChangeHandler.
            this.DirectEvents.TabChange.Before += @"
                var isPostBack = this.isPostBack;
                this.isPostBack = true;
                console.log(this);
                return isPostBack === true;
            ";

            this.DirectEvents.TabChange.Event += tabChangeHandler;
        }
    }
}
