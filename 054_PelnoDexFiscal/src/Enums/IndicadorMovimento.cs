/*
 * Movement indicator whose Description digit, "0" or "1", equals its integer value.
 */
using System.ComponentModel;
using Veltatec.Base.Utils;

namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorMovimento {
        [Description("0")] ComDados = 0,
        [Description("1")] SemDados = 1
    }
}
