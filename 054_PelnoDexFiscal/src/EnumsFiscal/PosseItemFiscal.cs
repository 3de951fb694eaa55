/*
 * Item possession indicator with explicit int values 0 to 2.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum PosseItemFiscal : int {
        Informante = 0,
        InformanteNoTerceiro = 1,
        TerceiroNoInformante = 2,
    }
}
