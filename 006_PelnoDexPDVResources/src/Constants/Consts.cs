/*
 * Declares six report file names with the .frx extension as constants in a static class that
 * cannot be instantiated.
 */
namespace PelnoDex.PDV.Resources.Constants
{
    public static class Consts
    {
        /// <summary>
        /// Being const, each value is compiled into the code that uses it, so changing one requires
        /// rebuilding those callers.
        /// </summary>
        public const string RPT_EXTRA_VENDA_A4 = "VendaA4.frx";
        public const string RPT_EXTRA_VENDA_CARNE = "VendaCarne.frx";
        public const string RPT_EXTRA_VENDA_CONTRATO = "VendaContrato.frx";
        public const string RPT_EXTRA_VENDA_DPL = "VendaDPL.frx";
        public const string RPT_EXTRA_VENDA_PRESENTE = "VendaPresente.frx";
        public const string RPT_EXTRA_VENDA_TROCA = "VendaTroca.frx";
    }
}
