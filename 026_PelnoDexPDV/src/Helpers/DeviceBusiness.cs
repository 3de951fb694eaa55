using Veltatec.Data.Framework.Manager;

namespace PelnoDex.PDV.Helpers
{
    /// <summary>
    /// The terminal's printing device for text slips.
    /// </summary>
    internal static class DeviceBusiness
    {
        /// <summary>
        /// Prints the text of a sale slip on the receipt printer, the way the till reports are
        /// printed.
        /// </summary>
        public static void ImprimirCupomVendaPDV(IEntityManager em, string texto, bool showDialog)
        {
            PrintEngineHelper.ImprimirRelatorioGerencial(texto, 1, showDialog);
        }
    }
}
