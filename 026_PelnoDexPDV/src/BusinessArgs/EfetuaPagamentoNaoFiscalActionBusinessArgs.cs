/*
 * Groups optional hooks for a payment flow, each a nullable delegate that callers must check
 * before invoking. OnConcretizaPagamento returns a possibly null EcfLancamentoNaoFiscalVO and
 * OnEfetuaPagamentoSistemaGestor a possibly null double; OnPagamentoConcluido takes values of
 * those same two types.
 */
using System;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;

namespace PelnoDex.PDV.BusinessArgs;

public class EfetuaPagamentoNaoFiscalActionBusinessArgs {
    public Func<string?>? OnSetTitle { get; set; }

    public Action<ConcluiPagamentoNaoFiscalBusinessArgs>? OnConcluiPagamento { get; set; }

    public Action<EfetuaPagamentoNaoFiscalBusinessArgs>? OnEfetuaPagamento { get; set; }

    public Func<ConcretizaPagamentoNaoFiscalBusinessArgs, EcfLancamentoNaoFiscalVO?>? OnConcretizaPagamento { get; set; }

    public Action<ImprimiComprovantesPagamentoNaoFiscalBusinessArgs>? OnImprimiComprovantesPagamento { get; set; }

    public Func<EfetuaPagamentoNaoFiscalSistemaGestorBusinessArgs, double?>? OnEfetuaPagamentoSistemaGestor { get; set; }

    public Action<EcfLancamentoNaoFiscalVO?, double?>? OnPagamentoConcluido { get; set; }
}
