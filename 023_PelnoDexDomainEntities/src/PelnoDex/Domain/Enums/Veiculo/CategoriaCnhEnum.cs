/*
 * Driving-licence categories 0–8, where single letters alternate with A-plus combinations after B,
 * each Description equal to its name; the default is A.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Veiculo
{
    public enum CategoriaCnhEnum
    {
        [Description("A")]
        A = 0,
        [Description("B")]
        B = 1,
        [Description("AB")]
        AB = 2,
        [Description("C")]
        C = 3,
        [Description("AC")]
        AC = 4,
        [Description("D")]
        D = 5,
        [Description("AD")]
        AD = 6,
        [Description("E")]
        E = 7,
        [Description("AE")]
        AE = 8
    }
}
