/*
 * Account-group nature whose Description holds the written code. The integer values differ from
 * these codes, so Outras is 5 but carries "09", and ContasAtivo is 0 but carries "01".
 */
using System.ComponentModel;
using Veltatec.Base.Utils;

namespace PelnoDex.Fiscal.Enums {
    public enum CodNaturezaContaGrupoContas {
        [Description("01")]
        ContasAtivo = 0,
        [Description("02")]
        ContasPassivo = 1,
        [Description("03")]
        PatrimonioLiquido = 2,
        [Description("04")]
        ContasResultado = 3,
        [Description("05")]
        ContasCompensacao = 4,
        [Description("09")]
        Outras = 5,
    }
}
