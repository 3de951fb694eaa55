/*
 * Three print destinations the selection dialog offers; Impressora is zero, the default.
 */
namespace FastReport.WinForms.Enums
{
    public enum DestinoImpressaoTipo
    {
        Impressora = 0,
        Tela,
        Pdf
    }
}
