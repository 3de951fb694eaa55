/*
 * Contribution layout versions whose Description holds the three-digit code, "001" to "006". The
 * integers are implicit, so Versao001 is 0.
 */
using System.ComponentModel;

namespace PelnoDex.Fiscal.Enums {
    public enum VersaoLeiauteContribuicoes {
        [Description("001")]
        Versao001,
        [Description("002")]
        Versao002,
        [Description("003")]
        Versao003,
        [Description("004")]
        Versao004,
        [Description("005")]
        Versao005,
        [Description("006")]
        Versao006,
    }
}
