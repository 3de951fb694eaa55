/*
 * Credit appropriation method numbered 1 and 2; 0 is undefined.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorApropriacaoCredito : int {
        ApropriacaoDireta = 1,
        RateioProporcional = 2,
    }
}
