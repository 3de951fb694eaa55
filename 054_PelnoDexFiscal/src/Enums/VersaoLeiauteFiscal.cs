/*
 * Layout version codes "100" to "107" held in Description, with implicit integers 0 to 7 in
 * declaration order.
 */
using System.ComponentModel;

namespace PelnoDex.Fiscal.Enums {
    public enum VersaoLeiauteFiscal {
        [Description("100")]Versao100, [Description("101")]Versao101, [Description("102")]Versao102, [Description("103")]Versao103, [Description("104")]Versao104, 
        [Description("105")]Versao105, [Description("106")]Versao106, [Description("107")]Versao107
    }
}
