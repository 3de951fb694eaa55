/*
 * Input handed to the destination-selection dialog: initial printer name and orientation.
 */
using FastReport.WinForms.Enums;

namespace FastReport.WinForms.Forms
{
    public class DestinoImpressaoArgs
    {
        public string Impressora { get; set; }
        public bool Paisagem { get; set; }
    }
}
