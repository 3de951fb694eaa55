/*
 * Subscriber types numbered 0 to 5, whereas TipoAssinanteFiscal starts at 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoAssinante {
        ComercialIndustrial = 0,
        PodrPublico = 1,
        Residencial = 2,
        Publico = 3,
        SemiPublico = 4,
        Outros = 5,
    }
}
