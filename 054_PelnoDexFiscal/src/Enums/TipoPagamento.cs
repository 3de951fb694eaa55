/*
 * Payment type with values 0 to 2, plus SemPagamento at 9.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoPagamento {
        Vista = 0,
        Prazo = 1,
        Outros = 2,
        SemPagamento = 9
    }
}
