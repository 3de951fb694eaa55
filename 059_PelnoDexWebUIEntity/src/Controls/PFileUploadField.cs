/*
 * File upload field that, on the first request and only when AcceptTypes is non-empty, appends a
 * Render script that writes AcceptTypes into the file input's accept attribute.
 */
using Ext.Net;
using System;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [System.Web.UI.ToolboxData("<{0}:PFileUploadField runat=\"server\" />")]
    public class PFileUploadField : Ext.Net.FileUploadField
    {
        public string AcceptTypes { get; set; }

        protected override void PageLoadComplete(object sender, EventArgs e)
        {
            base.PageLoadComplete(sender, e);
            if (!Page.IsPostBack)
            {
                if (!Veltatec.Base.Utils.StringUtils.IsEmpty(AcceptTypes))
                {
                    base.Listeners.Render.Handler += "this.fileInput.dom.accept = '" + AcceptTypes + "';";
                }
            }
        }
    }
}
