/*
 * Payment terms stored as 0–2; an unset field reads as Vista.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    public enum TipoPagamentoEnum
    {
        [Description("À Vista")]
        Vista = 0,
        [Description("Prazo")]
        Prazo = 1,
        [Description("Sem Pagamento")]
        SemPagamento = 2
    }
}
