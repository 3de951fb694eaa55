/*
 * Service payment indicator: cash 0, term 1, no payment 9.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorPagamentoServico : int {
        Avista = 0,
        Prazo = 1,
        SemPagamento = 9,
    }
}
