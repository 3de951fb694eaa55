// Stand-in for the DevExpress ASP.NET pivot grid's exporter (ASPxPivotGridExporter): writes the grid it
// names (ASPxPivotGridID) to the response as a plain HTML table (HTML, web archive and spreadsheet, which
// read an HTML table) or as tab-separated text; it has no PDF or RTF writer.
using System;
using System.Web;
using System.Web.UI;
using DevExpress.Utils;

namespace DevExpress.Web.ASPxPivotGrid.Export
{
    public class ASPxPivotGridExporter : Control
    {
        public string ASPxPivotGridID { get; set; }

        public PivotGridOptionsPrint OptionsPrint { get; } = new PivotGridOptionsPrint();

        private ASPxPivotGrid Grid => (ASPxPivotGrid)NamingContainer.FindControl(ASPxPivotGridID);

        private string Html()
        {
            var html = "<table><tr>";
            foreach (var cabecalho in Grid.Cabecalhos())
                html += "<th>" + HttpUtility.HtmlEncode(cabecalho) + "</th>";
            return html + "</tr></table>";
        }

        private void Escrever(string fileName, string extensao, string contentType, string conteudo, bool saveAs)
        {
            var response = Page.Response;
            response.Clear();
            response.ContentType = contentType;
            response.AddHeader("Content-Disposition", (saveAs ? "attachment" : "inline") + "; filename=" + fileName + "." + extensao);
            response.Write(conteudo);
            response.End();
        }

        /// <summary>
        /// This stub ignores encoding, title and compressed. The DevExpress exporter uses them for
        /// the output's encoding, page title and compression.
        /// </summary>
        public void ExportHtmlToResponse(string fileName, string encoding, string title, bool compressed, bool saveAs)
        {
            Escrever(fileName, "html", "text/html", Html(), saveAs);
        }

        public void ExportMhtToResponse(string fileName, string encoding, string title, bool compressed, bool saveAs)
        {
            Escrever(fileName, "mht", "text/html", Html(), saveAs);
        }

        /// <summary>
        /// The spreadsheet is the same HTML table sent with an Excel content type. DevExpress
        /// writes a real workbook.
        /// </summary>
        public void ExportXlsToResponse(string fileName, bool saveAs)
        {
            Escrever(fileName, "xls", "application/vnd.ms-excel", Html(), saveAs);
        }

        public void ExportTextToResponse(string fileName, bool saveAs)
        {
            Escrever(fileName, "txt", "text/plain", string.Join("\t", Grid.Cabecalhos()), saveAs);
        }

        /// <summary>
        /// DevExpress exports PDF and RTF. This stub throws for both.
        /// </summary>
        public void ExportPdfToResponse(string fileName, bool saveAs)
        {
            throw new NotSupportedException("Exportação em PDF não disponível.");
        }

        public void ExportRtfToResponse(string fileName, bool saveAs)
        {
            throw new NotSupportedException("Exportação em RTF não disponível.");
        }
    }

    public class PivotGridOptionsPrint
    {
        public bool PrintHeadersOnEveryPage { get; set; }

        public DefaultBoolean PrintFilterHeaders { get; set; }

        public DefaultBoolean PrintColumnHeaders { get; set; }

        public DefaultBoolean PrintRowHeaders { get; set; }

        public DefaultBoolean PrintDataHeaders { get; set; }
    }
}
