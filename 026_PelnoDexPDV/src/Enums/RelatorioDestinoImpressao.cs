using System.ComponentModel;

namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Where a report goes: the printer, the screen or a PDF file.
    /// </summary>
    public enum RelatorioDestinoImpressao
    {
        [Description("Impressora")]
        Impressora,
        [Description("Tela")]
        Tela,
        [Description("PDF")]
        Pdf
    }
}
