/*
 * Cumulative regime method numbered 1 to 3; 0 is undefined.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorRegimeCumulativo : int {
        RegimeCaixa = 1,
        RegimeCompetenciaConsolidada = 2,
        RegimeCompetenciaDetalhada = 3,
    }
}
