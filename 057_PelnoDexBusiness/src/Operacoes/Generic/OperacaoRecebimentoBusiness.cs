/*
 * Builds OperacaoRecebimentoVO objects for receipts. GerarOperacaoRecebimento only fills the
 * object, with installment count and days between installments defaulting to 0. The à vista path
 * looks up the payment form through an entity manager: the overload without one creates its own
 * and runs the lookup in a transaction, the other uses the caller's.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Operacoes.Generic
{
    public static class OperacaoRecebimentoBusiness
    {
        public static OperacaoRecebimentoVO GerarOperacaoRecebimento(OperacaoVO operacao, FinanceiroFormaPagamentoVO formaPagamento, decimal valor, TipoOperacaoFinanceiraEnum tipoOrigem, TipoOperacaoFinanceiraEnum tipoGerado, int quantidadeParcela = 0, int diasEntreParcelas = 0)
        {
            var op = new OperacaoRecebimentoVO
            {
                FormaPagamento = formaPagamento,
                Operacao = operacao,
                Valor = valor,
                TipoOperacaoFinanceiraOrigem = tipoOrigem,
                TipoOperacaoFinanceiraGerada = tipoGerado,
                QuantidadeParcelas = quantidadeParcela,
                DiasEntreParcelas = diasEntreParcelas
            };

            return op;
        }

        public static OperacaoRecebimentoVO GerarOperacaoRecebimentoAVista(OperacaoVO operacao, decimal valor, TipoOperacaoFinanceiraEnum tipoOrigem, TipoOperacaoFinanceiraEnum tipoGerado)
        {
            OperacaoRecebimentoVO operacaoRecebimento;

            using(var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    // The returned object is not saved; the transaction only covers the
                    // payment-form lookup.
                    operacaoRecebimento = GerarOperacaoRecebimentoAVista(em, operacao, valor, tipoOrigem, tipoGerado);
                    em.CommitTransaction();
                }
                catch
                {
                    // Rolls back and rethrows with throw; so the original exception and stack
                    // reach the caller.
                    em.RollbackTransaction();
                    throw;
                }
            }

            return operacaoRecebimento;
        }

        public static OperacaoRecebimentoVO GerarOperacaoRecebimentoAVista(IEntityManager em, OperacaoVO operacao, decimal valor, TipoOperacaoFinanceiraEnum tipoOrigem, TipoOperacaoFinanceiraEnum tipoGerado)
        {
            // Pegar Forma de Pagamento À Vista
            var formaAvista = FormaPagamentoBusiness.GetFormaAvista(em);
            // Installment count and interval keep their default of 0 for à vista receipts.
            return GerarOperacaoRecebimento(operacao, formaAvista, valor, tipoOrigem, tipoGerado);
        }
    }
}
