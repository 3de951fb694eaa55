/*
 * Scale layouts numbered from zero, each with its display name in a Description attribute.
 */
using System.ComponentModel;

namespace PelnoDex.Web.Enuns
{
    public enum BalancaLayoutEnum
    {
        [Description("Toledo (MGV5)")]
        MGV5 = 0,
        [Description("Filizola")]
        Filizola = 1,
        [Description("Micheletti (Prima)")]
        Prima = 2
    }
}
