/*
 * Adjustment kind: debit 0 or credit 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoAjuste {
        Debito = 0,
        Credito = 1,
    }
}
