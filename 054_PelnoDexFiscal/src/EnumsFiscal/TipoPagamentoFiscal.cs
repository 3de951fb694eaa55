/*
 * Payment type: cash 0, term 1, other 2, with no member at 9.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum TipoPagamentoFiscal {
        Vista = 0,
        Prazo = 1,
        Outros = 2,
    }
}
