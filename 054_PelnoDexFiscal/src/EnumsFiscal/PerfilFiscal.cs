/*
 * Profiles whose Description letters, A, B and C, replace the integers 0 to 2.
 */
using System.ComponentModel;

namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum PerfilFiscal {
        [Description("A")]
        PerfilA,
        [Description("B")]
        PerfilB,
        [Description("C")]
        PerfilC
    }
}
