// Stand-in for FastReport's web export: an exported file kept in the site's cache until the browser asks for
// it, the export settings of the web report control and the PDF export options they carry.
using System;
using System.Web;
using System.Web.Caching;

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
        /// The exported file's name: the control's id with the extension of the export format.
        /// </summary>
        public string GetExportFileName(string format)
        {
            return (string.IsNullOrEmpty(ID) ? "report" : ID) + "." + format;
        }
    }
}
