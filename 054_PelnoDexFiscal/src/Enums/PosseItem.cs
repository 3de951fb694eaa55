/*
 * Item possession indicator with three explicit values, 0 to 2.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum PosseItem : int {
        Informante = 0,
        InformanteNoTerceiro = 1,
        TerceiroNoInformante = 2,
    }
}
