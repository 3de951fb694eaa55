/*
 * Image that, on the first request, gives an empty ImageUrl an explicit empty client config value
 * and adds a BeforeLoad script that shows the image only when imageUrl is non-empty.
 */
using Ext.Net;
using System;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [System.Web.UI.ToolboxData("<{0}:PExtImage runat=\"server\" />")]
    public class PExtImage : Ext.Net.Image
    {
        public PExtImage()
        {
        }

        protected override void PageLoadComplete(object sender, EventArgs e)
        {
            base.PageLoadComplete(sender, e);
            if (!Page.IsPostBack)
            {
                // Hide Image by Default if ImageUrl is empty
                if (Veltatec.Base.Utils.StringUtils.IsEmpty(this.ImageUrl))
                {
                    CustomConfig.Add(new ConfigItem("imageUrl", "''"));
                }

                // Using += keeps any BeforeLoad handler already set in markup.
                Listeners.BeforeLoad.Handler += @"
                    if (!isEmpty(item.imageUrl)) {
                        item.show();
                    } else {
                        item.hide();
                    }";
            }
        }
    }
}
