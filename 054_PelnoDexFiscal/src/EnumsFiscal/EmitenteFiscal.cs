/*
 * Issuer: own issue 0 or third parties 1.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum EmitenteFiscal {
        EmissaoPropria = 0,
        Terceiros = 1,
    }
}
