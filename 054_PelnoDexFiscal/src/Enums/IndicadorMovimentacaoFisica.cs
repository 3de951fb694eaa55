/*
 * Physical movement flag where Sim is 0 and Nao is 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorMovimentacaoFisica {
        Sim = 0,
        Nao = 1,
    }
}
