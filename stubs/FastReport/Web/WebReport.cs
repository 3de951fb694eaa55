// Stand-in for FastReport's web report control: shows the prepared report's pages as text in the
// page and answers the toolbar's requests (the PDF of the report) through the page's query string.
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using FastReport.Export.Pdf;

namespace FastReport.Web
{
    public enum ReportState
    {
        Empty,
        Forming,
        Done,
        Canceled
    }

    public partial class WebReport : Control
    {
        public WebReport()
        {
            Toolbar = new WebReportToolbar(this);
        }

        public Report Report { get; set; } = new Report();

        public ReportState State { get; set; }

        public WebReportToolbar Toolbar { get; }

        /// <summary>
        /// A request the toolbar makes for this report (?frReport=id&amp;frAction=print_pdf) gets the
        /// report's PDF.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var request = Context?.Request;
            if (request != null && request.QueryString["frReport"] == ID && request.QueryString["frAction"] == "print_pdf" && State == ReportState.Done)
            {
                using (var pdf = new MemoryStream())
                {
                    Report.Export(new PDFExport(), pdf);
                    Context.Response.Clear();
                    Context.Response.ContentType = "application/pdf";
                    Context.Response.BinaryWrite(pdf.ToArray());
                    Context.Response.End();
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"{0}\" class=\"frReport\">", ClientID);
            if (State == ReportState.Done)
                foreach (var pagina in Report.PreparedPages)
                    writer.Write("<pre>{0}</pre>", HttpUtility.HtmlEncode(string.Join("\n", pagina.Lines)));
            writer.Write("</div>");
        }
    }

    public class WebReportToolbar
    {
        private readonly WebReport report;

        internal WebReportToolbar(WebReport report)
        {
            this.report = report;
        }

        /// <summary>
        /// The script that asks the page for the action on this report (print_pdf opens the PDF).
        /// </summary>
        public string GetRequest(string action, string value)
            => string.Format("window.open('?frReport={0}&frAction={1}&frValue={2}')", HttpUtility.JavaScriptStringEncode(report.ID), HttpUtility.JavaScriptStringEncode(action), HttpUtility.JavaScriptStringEncode(value));
    }
}
