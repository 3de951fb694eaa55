/*
 * Monthly (0) or ten-day (1) IPI period indicator, explicitly backed by int.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum ApuracaoIPI : int {
        Mensal = 0,
        Decendial = 1
    }
}
