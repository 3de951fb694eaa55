// Stand-in for FastReport's export handler (the site's FastReport.Export.axd): answers with the exported
// file that the site put in its cache under the request's ID, inline or as a download.
using System;
using System.Web;

namespace FastReport.Web
{
    public class WebExportHandler : IHttpHandler
    {
        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            if (!(context.Cache[context.Request.QueryString["ID"] ?? string.Empty] is WebExportItem item))
            {
                context.Response.StatusCode = 404;
                return;
            }

            bool inline = string.Equals(context.Request.QueryString["displayinline"], bool.TrueString, StringComparison.OrdinalIgnoreCase);
            context.Response.ContentType = item.ContentType;
            context.Response.AddHeader("Content-Disposition", (inline ? "inline" : "attachment") + "; filename=" + item.FileName);
            context.Response.BinaryWrite(item.File);
        }
    }
}
