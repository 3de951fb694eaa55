/*
 * Two-value activity indicator: Industrial 0 and Outros 1, with no descriptions.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum AtividadeFiscal {
        Industrial = 0,
        Outros = 1,
    }
}
