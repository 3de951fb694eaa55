/*
 * Arguments for a non-fiscal payment: payment means, cost centre, amount, and whether the payment
 * enters the cash register's movement. The properties are get-only, so all four are fixed in the
 * constructor, which stores the values as given, with no checks on null or the amount.
 */
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class PagamentoNaoFiscalBusinessArgs
    {
        public FinanceiroMeioPagamentoVO MeioPagamento { get; }
        public FinanceiroCentroCustoVO CentroCusto { get; }
        public decimal ValorPagamento { get; }
        public bool IsIncluirNaMovimentacaoDaRegistradora { get; }

        public PagamentoNaoFiscalBusinessArgs(FinanceiroMeioPagamentoVO meioPagamento, FinanceiroCentroCustoVO centroCusto, decimal valorPagamento, bool isIncluirNaMovimentacaoDaRegistradora)
        {
            MeioPagamento = meioPagamento;
            CentroCusto = centroCusto;
            ValorPagamento = valorPagamento;
            IsIncluirNaMovimentacaoDaRegistradora = isIncluirNaMovimentacaoDaRegistradora;
        }
    }
}
