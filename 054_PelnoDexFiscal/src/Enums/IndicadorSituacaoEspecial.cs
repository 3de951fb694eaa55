/*
 * Special-situation events with implicit values 0 to 4, in declaration order.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorSituacaoEspecial {
        Abertura,

        Cisao,

        Fusao,

        Incorporacao,

        Encerramento
    }
}
