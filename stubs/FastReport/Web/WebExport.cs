// Stand-in for FastReport's web export: an exported file kept in the site's cache until the browser asks for
// it, the export settings of the web report control, the PDF export options they carry and its exports
// written to the response.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Caching;
using FastReport.Export.Pdf;

namespace FastReport.Web
{
    public class WebExportItem
    {
        public byte[] File { get; set; }

        public string FileName { get; set; }

        public string Format { get; set; }

        public string ContentType { get; set; }
    }

    /// <summary>
    /// Objects of the web reports kept in the site's cache by key.
    /// </summary>
    public class WebReportCache
    {
        private readonly HttpContext context;

        public WebReportCache(HttpContext context)
        {
            this.context = context;
        }

        public void PutObject(string key, object value)
        {
            context.Cache.Insert(key, value, null, Cache.NoAbsoluteExpiration, TimeSpan.FromMinutes(30));
        }
    }

    public static class WebUtils
    {
        public static string GetGUID()
        {
            return Guid.NewGuid().ToString().Replace("-", "");
        }

        /// <summary>
        /// A response that no cache keeps.
        /// </summary>
        public static void SetupResponse(WebReport report, HttpContext context)
        {
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
        }
    }

    public partial class WebReport
    {
        public bool PdfEmbeddingFonts { get; set; } = true;
        public bool PdfBackground { get; set; } = true;
        public bool PdfPrintOptimized { get; set; } = true;
        public string PdfTitle { get; set; }
        public string PdfAuthor { get; set; }
        public string PdfSubject { get; set; }
        public string PdfKeywords { get; set; }
        public string PdfCreator { get; set; }
        public string PdfProducer { get; set; }
        public bool PdfOutline { get; set; } = true;
        public bool PdfDisplayDocTitle { get; set; } = true;
        public bool PdfHideToolbar { get; set; }
        public bool PdfHideMenubar { get; set; }
        public bool PdfHideWindowUI { get; set; }
        public bool PdfFitWindow { get; set; }
        public bool PdfCenterWindow { get; set; } = true;
        public bool PdfPrintScaling { get; set; }
        public string PdfUserPassword { get; set; }
        public string PdfOwnerPassword { get; set; }
        public bool PdfAllowPrint { get; set; } = true;
        public bool PdfAllowCopy { get; set; } = true;
        public bool PdfAllowModify { get; set; } = true;
        public bool PdfAllowAnnotate { get; set; } = true;

        /// <summary>
        /// Whether the HTML export carries the pictures inside the page (here it has only text).
        /// </summary>
        public bool EmbedPictures { get; set; }

        /// <summary>
        /// The report's PDF written to the response.
        /// </summary>
        public void ExportPdf(HttpContext context, bool print, bool displayInline, bool terminateRequest)
        {
            using (var pdf = new MemoryStream())
            {
                Report.Export(new PDFExport(), pdf);
                Responder(context, pdf.ToArray(), "pdf", "application/pdf", displayInline, terminateRequest);
            }
        }

        /// <summary>
        /// The prepared pages' lines as an HTML page, each page in its own block.
        /// </summary>
        public void ExportHtml(HttpContext context, bool displayInline, bool terminateRequest)
        {
            var html = "<html><body>" + string.Concat(Paginas().Select(p => "<pre>" + HttpUtility.HtmlEncode(string.Join("\n", p)) + "</pre>")) + "</body></html>";
            Responder(context, Encoding.UTF8.GetBytes(html), "html", "text/html", displayInline, terminateRequest);
        }

        /// <summary>
        /// The prepared pages' lines, one row a line (a sheet of one column, written as tab-separated text).
        /// </summary>
        public void ExportExcel2007(HttpContext context)
        {
            Responder(context, Encoding.UTF8.GetBytes(string.Join("\r\n", Paginas().SelectMany(p => p))), "xls", "application/vnd.ms-excel", false, false);
        }

        /// <summary>
        /// The prepared pages' lines as plain text, pages apart by a form feed.
        /// </summary>
        public void ExportText(HttpContext context)
        {
            Responder(context, Encoding.UTF8.GetBytes(string.Join("\f", Paginas().Select(p => string.Join("\r\n", p)))), "txt", "text/plain", false, false);
        }

        private System.Collections.Generic.IEnumerable<System.Collections.Generic.List<string>> Paginas()
        {
            if (Report.PreparedPages == null)
                Report.Prepare();
            return Report.PreparedPages.Select(p => p.Lines);
        }

        private void Responder(HttpContext context, byte[] arquivo, string formato, string tipo, bool displayInline, bool terminateRequest)
        {
            context.Response.Clear();
            context.Response.ContentType = tipo;
            context.Response.AddHeader("Content-Disposition", (displayInline ? "inline" : "attachment") + "; filename=" + GetExportFileName(formato));
            context.Response.BinaryWrite(arquivo);
            // The file is the whole answer: what the page renders after it is not sent.
            context.Response.Flush();
            context.Response.SuppressContent = true;
            if (terminateRequest)
                context.Response.End();
        }

        /// <summary>
        /// The exported file's name: the control's id with the extension of the export format.
        /// </summary>
        public string GetExportFileName(string format)
        {
            return (string.IsNullOrEmpty(ID) ? "report" : ID) + "." + format;
        }
    }
}
