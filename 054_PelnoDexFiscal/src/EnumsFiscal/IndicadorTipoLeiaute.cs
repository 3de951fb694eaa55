/*
 * Layout type indicator whose Description digits, "0", "1" and "2", match the integer values.
 */
using System.ComponentModel;
using Veltatec.Base.Utils;

namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum IndicadorTipoLeiaute {
        [Description("0")]Simplificado = 0,
        [Description("1")]Completo = 1,
        [Description("2")]RestritoSaldosEstoque = 2,
    }
}
