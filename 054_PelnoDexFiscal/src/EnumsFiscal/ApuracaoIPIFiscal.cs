/*
 * IPI period, monthly 0 or ten-day 1, in the EnumsFiscal namespace.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum ApuracaoIPIFiscal : int {
        Mensal = 0,
        Decendial = 1
    }
}
