/*
 * Export kind: direct 0 or indirect 1, with no descriptions.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum Exportacao {
        Direta = 0,
        Indireta = 1,
    }
}
