/*
 * Adjustment direction: reduction 0, increase 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorTipoAjuste {
        Reducao = 0,
        Acrescimo = 1,
    }
}
