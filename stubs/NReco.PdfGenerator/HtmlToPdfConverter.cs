// Stand-in for NReco.PdfGenerator's HtmlToPdfConverter: the HTML's text (block tags and <br> give
// line breaks, the other tags are dropped, entities decoded) becomes a PDF through the FastReport
// stand-in's text layout and PDF export.
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using FastReport;
using FastReport.Export.PdfSimple;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        private const string MODELO = "<Report><ReportPage Name=\"Pagina\"><DataBand Name=\"Corpo\"><TextObject Name=\"Texto\" Text=\"[Texto]\" /></DataBand></ReportPage></Report>";

        public string CustomWkHtmlArgs { get; set; }

        public string PdfToolPath { get; set; }

        public byte[] GeneratePdf(string htmlContent)
        {
            string texto = Regex.Replace(htmlContent ?? string.Empty, @"<(br|/p|/div|/tr|/h\d|/li)\s*/?>", "\n", RegexOptions.IgnoreCase);
            texto = HttpUtility.HtmlDecode(Regex.Replace(texto, "<[^>]*>", string.Empty));

            using (var report = new Report())
            using (var saida = new MemoryStream())
            {
                report.Load(new MemoryStream(Encoding.UTF8.GetBytes(MODELO)));
                report.SetParameterValue("Texto", texto.Trim());
                report.Prepare();
                report.Export(new PDFSimpleExport(), saida);
                return saida.ToArray();
            }
        }
    }
}
