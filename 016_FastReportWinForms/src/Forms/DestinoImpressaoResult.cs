/*
 * Returned by the destination-selection dialog: the chosen printer, the destination type and the
 * orientation.
 */
using FastReport.WinForms.Enums;

namespace FastReport.WinForms.Forms
{
    public class DestinoImpressaoResult
    {
        public string Impressora { get; set; }
        public DestinoImpressaoTipo? DestinoImpressaoTipo { get; set; }
        public bool Paisagem { get; set; }
    }
}
