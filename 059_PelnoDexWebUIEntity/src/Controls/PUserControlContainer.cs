/*
 * Borderless, untitled panel with no padding that grows its height to fit its content and hides by
 * visibility.
 */
#region

using System.Web.UI;
using Ext.Net;

#endregion

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PUserControlContainer runat=\"server\" />")]
    public class PUserControlContainer : Panel
    {

        public PUserControlContainer()
        {
            Title = "";
            Padding = 0;
            Border = false;
            AutoHeight = true;
            HideMode = HideMode.Visibility;
        }
    }
}
