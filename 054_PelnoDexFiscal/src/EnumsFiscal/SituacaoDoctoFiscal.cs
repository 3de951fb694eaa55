/*
 * Document status codes 0 to 8, explicit and contiguous. With no Description, their text comes
 * from EnumUtils.GetValueAsString.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum SituacaoDoctoFiscal {
        Regular = 0,
        ExtempRegular = 1,
        Cancelado = 2,
        CanceladoExtemp = 3,
        DoctoDenegado = 4,
        DoctoNumInutilizada = 5,
        FiscalCompl = 6,
        ExtempCompl = 7,
        RegimeEspecNEsp = 8,
    }
}
