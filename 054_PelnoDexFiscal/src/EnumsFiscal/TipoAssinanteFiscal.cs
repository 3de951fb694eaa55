/*
 * Subscriber types numbered 1 to 6, unlike Enums.TipoAssinante, which starts at 0.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum TipoAssinanteFiscal {
        ComercialIndustrial = 1,
        PoderPublico = 2,
        Residencial = 3,
        Publico = 4,
        SemiPublico = 5,
        Outros = 6
    }
}
