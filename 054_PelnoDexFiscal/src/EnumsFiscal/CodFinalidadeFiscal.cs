/*
 * Purpose code: Original 0, Substituto 1, with no descriptions.
 */
using Veltatec.Base.Utils;

namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum CodFinalidadeFiscal {
        Original = 0,
        Substituto = 1,
    }
}
