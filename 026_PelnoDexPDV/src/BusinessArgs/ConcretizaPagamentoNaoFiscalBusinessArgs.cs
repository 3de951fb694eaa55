/*
 * Gathers into getter-only properties the inputs handed to the OnConcretizaPagamento callback,
 * whose result is an EcfLancamentoNaoFiscalVO. The constructor stores each argument as given, with
 * no null checks, so every value is fixed once the object is built.
 */
using System.Collections.Generic;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;

namespace PelnoDex.PDV.BusinessArgs;

public class ConcretizaPagamentoNaoFiscalBusinessArgs {
    public IEntityManager EntityManager { get; }

    public OperadorVO Operador { get; }

    public FinanceiroRegistradoraAberturaVO Abertura { get; }

    public OperacaoVO Operacao { get; }

    public EcfLancamentoNaoFiscalVO LancamentoNaoFiscal { get; }

    /// <summary>
    /// Only the reference is fixed: the list is the caller's own object, so items it adds or
    /// removes later show through here.
    /// </summary>
    public IList<PagamentoNaoFiscalBusinessArgs> PagamentoNaoFiscalArgsList { get; }

    public ConcretizaPagamentoNaoFiscalBusinessArgs(
      IEntityManager em,
      OperadorVO operador,
      FinanceiroRegistradoraAberturaVO abertura,
      OperacaoVO operacao,
      EcfLancamentoNaoFiscalVO lancamentoNaoFiscal,
      IList<PagamentoNaoFiscalBusinessArgs> pagamentoNaoFiscalArgsList) {
        EntityManager = em;
        Operador = operador;
        Abertura = abertura;
        Operacao = operacao;
        LancamentoNaoFiscal = lancamentoNaoFiscal;
        PagamentoNaoFiscalArgsList = pagamentoNaoFiscalArgsList;
    }
}
