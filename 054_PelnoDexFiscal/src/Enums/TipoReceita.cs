/*
 * Revenue owner: own 0 or third party 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoReceita {
        Propria = 0,
        Terceiro = 1,
    }
}
