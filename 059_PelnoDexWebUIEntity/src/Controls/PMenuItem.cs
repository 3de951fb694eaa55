using Ext.Net;
using PelnoDex.Web.UI.Entity.Utils;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.UI.Entity.Controls
{
    /// <summary>
    /// Menu item that blocks the screen while its click request runs.
    /// </summary>
    [System.Web.UI.ToolboxData("<{0}:PMenuItem runat=\"server\" />")]
    public class PMenuItem : Ext.Net.MenuItem
    {
        public List<Field> BindedControls { get; set; }
        public bool IsBlockScreen { get; set; }

        public PMenuItem()
        {
            this.IsBlockScreen = true;
        }

        protected override void PageLoadComplete(object sender, EventArgs e)
        {
            base.PageLoadComplete(sender, e);

            // Bloqueia a tela caso o item do menu não possua sub opções.
            if (Menu.Count == 0 && IsBlockScreen)
            {
                DirectEvents.Click.Before += ExtHelper.BlockScreen();
                // Unblocks when the request completes, whether it succeeds or fails.
                DirectEvents.Click.Complete = ExtHelper.UnblockScreen() + DirectEvents.Click.Complete;
            }
        }
    }
}
