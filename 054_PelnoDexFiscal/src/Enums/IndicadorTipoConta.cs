/*
 * Account type whose Description gives the letter "S" or "A".
 */
using System.ComponentModel;
using Veltatec.Base.Utils;

namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorTipoConta {
       [Description("S")]
       Sintetica = 0,
       [Description("A")]
       Analitica = 1
    }
}
