/*
 * Firearm type: permitted 0 or restricted 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoArmaFogo {
        Permitido = 0,
        Restrito = 1
    }
}
