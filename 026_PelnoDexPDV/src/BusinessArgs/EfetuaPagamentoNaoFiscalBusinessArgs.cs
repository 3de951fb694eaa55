/*
 * Holds the entity manager, operation, a queue of per-payment arguments and the amount still owed,
 * and serves as the argument of the OnEfetuaPagamento callback. Every property has a setter, so a
 * handler may replace the queue or update ValorRestante in place.
 */
using System.Collections.Generic;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;

namespace PelnoDex.PDV.BusinessArgs;

public class EfetuaPagamentoNaoFiscalBusinessArgs {
    public decimal ValorRestante { get; set; }

    public IEntityManager EntityManager { get; set; }

    public OperacaoVO Operacao { get; set; }

    public Queue<EfetuaPagamentoBusinessArgs> PagamentoArgsQueue { get; set; }

    public EfetuaPagamentoNaoFiscalBusinessArgs(IEntityManager entityManager, OperacaoVO operacao, Queue<EfetuaPagamentoBusinessArgs> pagamentoArgsQueue, decimal valorRestante) {
        EntityManager = entityManager;
        Operacao = operacao;
        PagamentoArgsQueue = pagamentoArgsQueue;
        ValorRestante = valorRestante;
    }
}
