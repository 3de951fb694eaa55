/*
 * Same members and values as ApuracaoIPI, declared as a separate type.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorApuracaoIpi {
        Mensal = 0,
        Decendial = 1,
    }
}
