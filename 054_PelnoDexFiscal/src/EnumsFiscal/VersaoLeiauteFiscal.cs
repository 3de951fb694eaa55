/*
 * Layout versions whose explicit integer equals the version number and whose Description is that
 * number zero-padded to three digits, so Versao012 = 12 carries "012". A second
 * VersaoLeiauteFiscal in PelnoDex.Fiscal.Enums uses codes "100" to "107", so code importing both
 * namespaces must qualify the name. Adding a version needs both the value and the matching
 * Description.
 */
using System.ComponentModel;

namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum VersaoLeiauteFiscal {
        [Description("001")] Versao001 = 1,
        [Description("002")] Versao002 = 2,
        [Description("003")] Versao003 = 3,
        [Description("004")] Versao004 = 4,
        [Description("005")] Versao005 = 5,
        [Description("006")] Versao006 = 6,
        [Description("007")] Versao007 = 7, 
        [Description("008")] Versao008 = 8,
        [Description("009")] Versao009 = 9, 
        [Description("010")] Versao010 = 10,
        [Description("011")] Versao011 = 11,
        [Description("012")] Versao012 = 12, 
        [Description("013")] Versao013 = 13,
        [Description("014")] Versao014 = 14, 
        [Description("015")] Versao015 = 15,
        [Description("016")] Versao016 = 16,
        [Description("017")] Versao017 = 17, 
        [Description("018")] Versao018 = 18,
        [Description("019")] Versao019 = 19, 
        [Description("020")] Versao020 = 20
    }
}
