/*
 * Same members and values as IndicadorMovimentacaoFisica: Sim 0, Nao 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum MovimentacaoFisica {
        Sim = 0,
        Nao = 1,
    }
}
