/*
 * Carries one print request from the public overloads into the shared print routine. Copies
 * defaults to 1, and Landscape is replaced by the first report page's setting before it is used.
 */
using FastReport.WinForms.Enums;

namespace FastReport.WinForms.Utils
{
    internal class PrintArgs
    {
        public Report Report { get; set; }
        public string PrinterName { get; set; }
        public bool ShowDialog { get; set; }
        public bool Preview { get; set; }
        public bool Pdf { get; set; }
        public DestinoImpressaoTipo? DestinoImpressaoTipo { get; set; }
        public bool UnlimitedHeight { get; set; }
        public bool Landscape { get; set; }
        public short Copies { get; set; } = 1;
    }
}
