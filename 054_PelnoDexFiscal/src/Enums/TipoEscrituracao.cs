/*
 * Bookkeeping type: original 0 or rectifying 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoEscrituracao {
        Original = 0,
        Retificadora = 1,
    }
}
