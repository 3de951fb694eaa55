/*
 * Builds in-memory OperacaoPagamentoVO objects linking an operation, a payment form, an amount and
 * the origin and generated financial operation types; neither method saves anything.
 */
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Operacoes.Generic
{
    public class OperacaoPagamentoBusiness
    {
        public static OperacaoPagamentoVO GerarOperacaoPagamento(OperacaoVO operacao, FinanceiroFormaPagamentoVO formaPagamento, decimal valor, TipoOperacaoFinanceiraEnum tipoOrigem, TipoOperacaoFinanceiraEnum tipoGerado)
        {
            var op = new OperacaoPagamentoVO
            {
                FormaPagamento = formaPagamento,
                Operacao = operacao,
                Valor = valor,
                TipoOperacaoFinanceiraOrigem = tipoOrigem,
                TipoOperacaoFinanceiraGerada = tipoGerado
            };

            return op;
        }

        public static OperacaoPagamentoVO GerarOperacaoPagamentoAVista(OperacaoVO operacao, decimal valor, TipoOperacaoFinanceiraEnum tipoOrigem, TipoOperacaoFinanceiraEnum tipoGerado)
        {
            // Pegar Forma de Pagamento À Vista
            var formaAvista = FormaPagamentoBusiness.GetFormaAvista();
            // The à vista variant only looks up that payment form through
            // FormaPagamentoBusiness.GetFormaAvista, called without an entity manager, and
            // delegates to GerarOperacaoPagamento.
            return GerarOperacaoPagamento(operacao, formaAvista, valor, tipoOrigem, tipoGerado);
        }
    }
}
