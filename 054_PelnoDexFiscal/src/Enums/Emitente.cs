/*
 * Issuer indicator: own issue 0, third parties 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum Emitente {
        EmissaoPropria = 0,
        Terceiros = 1,
    }
}
