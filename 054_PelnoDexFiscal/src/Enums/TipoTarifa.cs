/*
 * Tariff kinds 0 to 3, with Outra last and no descriptions.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoTarifa {
        Exp = 0,
        Enc = 1,
        CI = 2,
        Outra = 3,
    }
}
