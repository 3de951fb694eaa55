// Stand-in for FastReport's PDF export: the same pages of text as the simple PDF export.
namespace FastReport.Export.Pdf
{
    public partial class PDFExport : PdfSimple.PDFSimpleExport
    {
    }
}
