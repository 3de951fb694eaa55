/*
 * Navigation type: interior 0 or coastal 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoNavegacao {
        Interior = 0,
        Cabotagem = 1,
    }
}
