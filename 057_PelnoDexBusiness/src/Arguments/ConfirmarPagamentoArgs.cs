/*
 * Adds the DocumentoPagamentoVO, a ValorPago kept separate from the inherited ValorRecebido, and a
 * renegotiation flag that defaults to false.
 */
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;

namespace PelnoDex.Business.Arguments
{
    public class ConfirmarPagamentoArgs : ConfirmarBaixaArgs
    {
        public DocumentoPagamentoVO Pagamento { get; set; }

        public decimal ValorPago { get; set; }

        public bool IsRenegociacao { get; set; }
    }
}
