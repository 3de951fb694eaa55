/*
 * Carries the inputs for the OnImprimiComprovantesPagamento callback: operator, operation,
 * per-payment argument list and remaining amount. The constructor stores each value as given; the
 * list is the caller's own reference, so items added to it later are visible here.
 */
using System.Collections.Generic;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;

namespace PelnoDex.PDV.BusinessArgs;

public class ImprimiComprovantesPagamentoNaoFiscalBusinessArgs {
    public OperadorVO Operador { get; }

    public OperacaoVO Operacao { get; }

    public IList<PagamentoNaoFiscalBusinessArgs> PagamentoNaoFiscalArgsList { get; }

    public decimal ValorRestante { get; }

    public ImprimiComprovantesPagamentoNaoFiscalBusinessArgs(
      OperadorVO operador,
      OperacaoVO operacao,
      IList<PagamentoNaoFiscalBusinessArgs> pagamentoNaoFiscalArgsList,
      decimal valorRestante) {
        Operador = operador;
        Operacao = operacao;
        PagamentoNaoFiscalArgsList = pagamentoNaoFiscalArgsList;
        ValorRestante = valorRestante;
    }
}
