/*
 * Profile letters A, B and C come from Description; the integers are 0 to 2.
 */
using System.ComponentModel;

namespace PelnoDex.Fiscal.Enums {
    public enum Perfil {
        [Description("A")]
        PerfilA,
        [Description("B")]
        PerfilB,
        [Description("C")]
        PerfilC
    }
}
