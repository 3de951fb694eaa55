/*
 * Credit origin indicator: OperacoesProprias 0 or IncorporacaoCisaoFusao 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorCreditoOriundo : int {
        OperacoesProprias = 0,
        IncorporacaoCisaoFusao = 1,
    }
}
