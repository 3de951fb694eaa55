/*
 * Payment indicator: cash 0, term 1, other 2.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorPagamento {
        Avista = 0,
        Prazo = 1,
        Outros = 2,
    }
}
