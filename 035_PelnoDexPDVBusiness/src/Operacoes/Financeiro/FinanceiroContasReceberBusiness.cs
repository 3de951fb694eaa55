/*
 * Manages a point-of-sale's accounts receivable: it queries open and settled receivable titles,
 * settles titles against a non-fiscal entry, splits payments into installments, deletes titles and
 * confirms that receipts were sent. The public overloads that take no IEntityManager open one for
 * PdvEntity, and the write paths wrap the work in a transaction that is rolled back and rethrown
 * on any failure. They then delegate to the overloads that take an IEntityManager, so callers can
 * run several steps on one shared manager and transaction. Queries build criteria from lambdas
 * over a blank view or VO instance, and an optional expression list chooses which properties are
 * loaded.
 */
using Veltatec.Base.Utils;
using Veltatec.Business.BusinessArgs;
using Veltatec.Business.Operacoes.Financeiro.ContasReceber;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.ECF;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Business.Operacoes.Financeiro
{
    public static partial class FinanceiroContasReceberBusiness
    {
        #region Methods Publics

        /// <summary>
        /// Opens its own entity manager, delegates to the overload that takes one, and disposes the
        /// manager after that call returns.
        /// </summary>
        public static Boolean ContemTituloBaixadoNaoExportado(double? clienteId = null)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemTituloBaixadoNaoExportado(em, clienteId);
            }
        }

        public static IList<FinanceiroContasReceberVW> GetTituloAbertoCollection(double clienteId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            return FinanceiroContasReceberBusiness.GetTituloAbertoCollection(clienteId, false, expressionsUsed);
        }

        /// <summary>
        /// Returns the client's open titles ordered by due date and then by Id, so callers see the
        /// oldest due first and ties keep a stable order.
        /// </summary>
        public static IList<FinanceiroContasReceberVW> GetTituloAbertoCollection(double clienteId, Boolean isObterTitulosRefaturados, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
            // The blank instance is only a handle for the property lambdas below; the query fills
            // new instances from it.
            FinanceiroContasReceberVW contasReceber = new FinanceiroContasReceberVW();
            // When the caller gives no list, the default loads the title plus the client's Id,
            // Limite and LimiteDisponivel and the PortadorId.
            if (expressionsUsed == null)
                expressionsUsed = ExpressionList.New<object>(
                () => contasReceber,
                () => contasReceber.Cliente.Id,
                () => contasReceber.Cliente.Limite,
                () => contasReceber.Cliente.LimiteDisponivel,
                () => contasReceber.PortadorId
                );

            //Condicao
            DetachedCriteria criteria = DetachedCriteria.New(() => contasReceber.Cliente.Id == clienteId);

            // Obter os recebimentos abertos com a ressalva de que se trata de um titulo o qual foi recebido e posteriormente estornado mas não retornou ao status Aberto
            if (isObterTitulosRefaturados)
            {
                // With refaturados the filter is (Valor > 0 and ValorPago <= 0) OR
                // (ValorRefaturado > 0 and BaixaId not null). A title that was settled and
                // re-invoiced therefore still appears even though it carries a BaixaId.
                Disjunction disjunction = Restrictions.Disjunction();

                Conjunction conjunctionA = Restrictions.Conjunction();
                conjunctionA.Add(() => contasReceber.Valor > 0);
                conjunctionA.Add(() => contasReceber.ValorPago <= 0);
                disjunction.Add(conjunctionA);

                Conjunction conjunctionB = Restrictions.Conjunction();
                conjunctionB.Add(() => contasReceber.ValorRefaturado > 0);
                conjunctionB.Add(() => contasReceber.BaixaId != null);
                disjunction.Add(conjunctionB);

                criteria.Conjunction.Add(disjunction);
            }
            else
            {
                // Without refaturados a title counts as open only when it has a positive value and
                // no BaixaId; partially paid titles that were settled do not appear here.
                criteria.Add(() => contasReceber.Valor > 0);
                criteria.Add(() => contasReceber.BaixaId == null);
            }

            return em.GetAllList<FinanceiroContasReceberVW>(contasReceber, OrderBy.NewArray(() => contasReceber.Vencimento, () => contasReceber.Id), expressionsUsed, criteria);
            }
        }

        /// <summary>
        /// Returns the first settlement view row for the operation, or null when none matches; no
        /// ordering is applied, so with several rows the one returned is whichever the query yields
        /// first.
        /// </summary>
        public static FinanceiroContasReceberBaixaVW GetTituloBaixado(double operacaoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            FinanceiroContasReceberBaixaVW contasReceberVO = new FinanceiroContasReceberBaixaVW();

            if (expressionsUsed == null)
                expressionsUsed = ExpressionList.New<object>
                (
                () => contasReceberVO
                );

            IList<FinanceiroContasReceberBaixaVW> collection = Veltatec.Data.Framework.Extension.EntityManagerExtensions.GetAll<FinanceiroContasReceberBaixaVW>(contasReceberVO,
                expressionsUsed,
                DetachedCriteria.New(() => contasReceberVO.Operacao.Id == operacaoId)
                );

            return collection.FirstOrDefault();
        }

        public static IList<FinanceiroContasReceberBaixaVO> GetTituloBaixadoCollection(double operacaoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
            return GetTituloBaixadoCollection(em, operacaoId, expressionsUsed);
            }
        }

        /// <summary>
        /// Loads every settlement record of one operation, ordered by due date and then Id.
        /// </summary>
        public static IList<FinanceiroContasReceberBaixaVO> GetTituloBaixadoCollection(IEntityManager em, double operacaoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            FinanceiroContasReceberBaixaVO contasReceberBaixa = new FinanceiroContasReceberBaixaVO();

            if (expressionsUsed == null)
                expressionsUsed = ExpressionList.New<object>
                (
                () => contasReceberBaixa
                );

            return em.GetAllList<FinanceiroContasReceberBaixaVO>(
                contasReceberBaixa,
                OrderBy.NewArray(() => contasReceberBaixa.Vencimento, () => contasReceberBaixa.Id),
                expressionsUsed,
                DetachedCriteria.New(() => contasReceberBaixa.Operacao.Id == operacaoId)
                );
        }

        public static IList<FinanceiroContasReceberBaixaVW> GetTituloBaixadoCollection(double clienteId, double aberturaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetTituloBaixadoCollection(em, clienteId, aberturaId, expressionsUsed);
            }
        }

        /// <summary>
        /// Filters on both the client and the cash-register opening, ordering the newest operation
        /// first.
        /// </summary>
        public static IList<FinanceiroContasReceberBaixaVW> GetTituloBaixadoCollection(IEntityManager em, double clienteId, double aberturaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            FinanceiroContasReceberBaixaVW contasReceberVO = new FinanceiroContasReceberBaixaVW();

            if (expressionsUsed == null)
                expressionsUsed = ExpressionList.New<object>
                (
                () => contasReceberVO
                );

            return em.GetAllList<FinanceiroContasReceberBaixaVW>(
                contasReceberVO,
                OrderByDesc.New(() => contasReceberVO.Operacao.Id),
                expressionsUsed,
                DetachedCriteria.New(
                () => contasReceberVO.Cliente.Id == clienteId,
                () => contasReceberVO.LancamentoNaoFiscal.Abertura.Id == aberturaId
                )
                );
        }

        /// <summary>
        /// Settles each listed title against the given non-fiscal entry and writes a settlement
        /// record per title. Titles paid only in part get a new title for the remainder. It runs on
        /// the caller's manager with no transaction of its own, so the caller should wrap it in
        /// one.
        /// </summary>
        public static void EfetuarBaixa(IEntityManager em, OperacaoVO operacao, IList<FinanceiroContasReceberVW> contaReceberBaixarList, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal)
        {
            for (int i = 0; i < contaReceberBaixarList.Count; i++)
            {
                FinanceiroContasReceberVW contaReceber = contaReceberBaixarList[i];

                // This changes the caller's own list items, and the remainder logic below relies
                // on BaixaId being set here.
                contaReceber.BaixaId = lancamentoNaoFiscal.Id;

                // Only the listed properties are saved on the existing title. ValorTotal here uses
                // the paid interest and fine, e.g. Valor 100, ValorPagoJuros 2, ValorPagoMulta 1
                // gives 103.
                FinanceiroContasReceberVO conta = new FinanceiroContasReceberVO
                {
                    Id = contaReceber.Id,
                    BaixaId = contaReceber.BaixaId,
                    ValorPagoJuros = contaReceber.ValorPagoJuros,
                    ValorPagoMulta = contaReceber.ValorPagoMulta,
                    ValorTotal = contaReceber.Valor + contaReceber.ValorPagoJuros + contaReceber.ValorPagoMulta,
                    ValorPago = contaReceber.ValorPago
                };
                conta.MakeLoaded();
                em.Save(conta,
                    () => conta.BaixaId,
                    () => conta.ValorPagoJuros,
                    () => conta.ValorPagoMulta,
                    () => conta.ValorTotal,
                    () => conta.ValorPago);

                // The settlement record reuses the title's Id. Its ValorTotal uses the charged
                // ValorJuros and ValorMulta rather than the paid ones, so it can differ from the
                // title's total saved above.
                FinanceiroContasReceberBaixaVO contaBaixa = new FinanceiroContasReceberBaixaVO
                {
                    Id = contaReceber.Id,
                    EmpresaId = contaReceber.EmpresaId,
                    NumeroDocumento = contaReceber.NumeroDocumento,
                    BaixaId = contaReceber.BaixaId,
                    ClienteId = contaReceber.Cliente.Id.Value,
                    Emissao = contaReceber.Emissao,
                    Vencimento = contaReceber.Vencimento,
                    Valor = contaReceber.Valor,
                    ValorJuros = contaReceber.ValorJuros,
                    ValorMulta = contaReceber.ValorMulta,
                    ValorTotal = contaReceber.Valor + contaReceber.ValorJuros + contaReceber.ValorMulta,
                    ValorPago = contaReceber.ValorPago,
                    ValorPagoJuros = contaReceber.ValorPagoJuros,
                    ValorPagoMulta = contaReceber.ValorPagoMulta,
                    TaxaJuros = contaReceber.TaxaJuros,
                    TaxaMulta = contaReceber.TaxaMulta,
                    DiasAtraso = contaReceber.DiasAtraso,
                    Operacao = operacao,
                    Pagamento = operacao.DataHora.Date,
                    IsLancamentoManual = false,
                    PortadorId = contaReceber.PortadorId,
                    Observacoes = contaReceber.Observacoes,
                    Situacao = contaReceber.Situacao,
                    Comprador = contaReceber.Comprador,
                };
                // Cliente.Id.Value above throws if a title has no client Id, which aborts the loop
                // partway; rows already saved stay in the caller's transaction.
                em.Save(contaBaixa);
            }

            //Quando existe um recebimento parcial do título, é necessário gerar uma nova conta a receber, porém com a quantidade
            //que ficou pendente de recebimento
            FinanceiroContasReceberVW contaRecebimentoParcial = contaReceberBaixarList.LastOrDefault(t => t.ValorPago > 0 && t.ValorPago < (t.Valor + t.ValorPagoJuros + t.ValorPagoMulta));

            // LastOrDefault means that when several titles are partly paid, only the last one in
            // the list gets a remainder title.
            if (contaRecebimentoParcial != null)
            {
                //Gerando uma nova conta a receber
                string dataStr = DateTime.Now.ToString("yyMMddHHmmss");
                // Example: Valor 100, ValorPagoJuros 2, ValorPagoMulta 1 and ValorPago 50 leave 53
                // pending.
                decimal valorPendente = contaRecebimentoParcial.Valor + contaRecebimentoParcial.ValorPagoJuros + contaRecebimentoParcial.ValorPagoMulta - contaRecebimentoParcial.ValorPago;

                // The remainder title carries the pending amount as its plain value with interest
                // and fine zeroed, because those are already folded into valorPendente. Its Id
                // comes from the current time formatted as yyMMddHHmmss, and it is flagged as a
                // manual entry.
                FinanceiroContasReceberVO contasReceberRestante = new FinanceiroContasReceberVO
                {
                    Id = ConvertibleUtils.ToDouble(dataStr),
                    EmpresaId = contaRecebimentoParcial.EmpresaId,
                    ClienteId = contaRecebimentoParcial.Cliente.Id.Value,
                    NumeroDocumento = contaRecebimentoParcial.NumeroDocumento,
                    BaixaId = contaRecebimentoParcial.BaixaId.Value,
                    Emissao = contaRecebimentoParcial.Emissao,
                    Vencimento = contaRecebimentoParcial.Vencimento,
                    Valor = valorPendente,
                    ValorJuros = 0,
                    ValorMulta = 0,
                    ValorTotal = valorPendente,
                    ValorPago = 0,
                    TaxaJuros = contaRecebimentoParcial.TaxaJuros,
                    TaxaMulta = contaRecebimentoParcial.TaxaMulta,
                    IsLancamentoManual = true,
                    PortadorId = contaRecebimentoParcial.PortadorId,
                    Observacoes = contaRecebimentoParcial.Observacoes,
                    Comprador = contaRecebimentoParcial.Comprador
                };
                // BaixaId.Value is safe to read only because the loop above assigned BaixaId on
                // this same item.
                em.Save(contasReceberRestante);
            }
        }

        /// <summary>
        /// Uses today's date when no emission date is given, with no fixed first due date or due
        /// day.
        /// </summary>
        public static IList<PagamentoParcelaBusinessArgs> GerarParcelas(FinanceiroFormaPagamentoVO formaPagamento, decimal valorPagamento, int quantidadeParcelas, DateTime? emissao = null)
        {
            return GerarParcelas(formaPagamento, valorPagamento, quantidadeParcelas, emissao, null, null);
        }

        public static IList<PagamentoParcelaBusinessArgs> GerarParcelas(FinanceiroFormaPagamentoVO formaPagamento, decimal valorPagamento, int quantidadeParcelas, DateTime? emissao, DateTime? primeiroVencimento, int? diaVencimento)
        {
            // The time part is dropped so every installment carries a date-only emission.
            emissao = (emissao ?? DateTime.Now).Date;

            // For means other than TEF or card, a count of zero or less falls back to the payment
            // form's maximum, and a count above that maximum throws. TEF and card counts are not
            // capped here.
            if (!formaPagamento.MeioPagamento.TEF && !formaPagamento.MeioPagamento.Cartao)
            {
                if (quantidadeParcelas <= 0)
                    quantidadeParcelas = formaPagamento.QuantidadeParcelas;
                if (quantidadeParcelas > formaPagamento.QuantidadeParcelas)
                    throw new InvalidOperationException(string.Format("A quantidade máxima de parcelas para a forma de pagamento '{0}' é {1}.", formaPagamento.Descricao, formaPagamento.QuantidadeParcelas));
            }

            // This also catches a non-TEF, non-card form whose own QuantidadeParcelas is zero or
            // less.
            if (quantidadeParcelas <= 0)
                throw new InvalidOperationException(string.Format("A quantidade de parcelas para a forma de pagamento '{0}' não pode ser menor ou igual a zero.", formaPagamento.Descricao));

            // The formula text and the interval settings of the payment form drive which due dates
            // are generated.
            FinanceiroFormaPagamentoArgs formaPagArgs = new FinanceiroFormaPagamentoArgs
            {
                Formula = FinanceiroFormaPagamentoBusiness.FormatFormula(formaPagamento),
                DiasEntreParcelas = formaPagamento.DiasEntreParcelas,
                QuantidadeParcelas = quantidadeParcelas,
                Mensal = formaPagamento.Mensal,
                UsaMaxParcelas = formaPagamento.UsaMaxParcelas
            };

            List<PagamentoParcelaBusinessArgs> parcelas = new List<PagamentoParcelaBusinessArgs>();
            List<DateTime> vencimentos = ContaReceberDocumentoParcelaBusiness.GetDatas(formaPagArgs, emissao.Value, primeiroVencimento, diaVencimento);

            // The number of installments follows the dates actually generated, which may differ
            // from the requested count.
            quantidadeParcelas = vencimentos.Count;
            decimal valorParcela = ContaReceberDocumentoParcelaBusiness.GetValorParcela(valorPagamento, quantidadeParcelas);

            decimal total = 0m;
            int parcela = 1;
            foreach (DateTime vencimento in vencimentos)
            {
                PagamentoParcelaBusinessArgs pagamentoParcela = new PagamentoParcelaBusinessArgs();
                pagamentoParcela.Parcela = parcela;
                pagamentoParcela.Emissao = emissao.Value;
                pagamentoParcela.Vencimento = vencimento;
                pagamentoParcela.Valor = valorParcela;
                total += valorParcela;
                parcelas.Add(pagamentoParcela);
                parcela++;
            }

            // Rounding leftovers go to the last installment: if GetValorParcela gave 33.33 for 100
            // over 3, the total is 99.99 and the last installment becomes 33.34.
            decimal diferenca = valorPagamento - total;
            // If no due dates were generated the list is empty and Last throws
            // InvalidOperationException.
            parcelas.Last().Valor += diferenca;

            return parcelas;
        }

        /// <summary>
        /// Copies stored billing installments into installment args as they are, with no
        /// recalculation of dates or values.
        /// </summary>
        private static IList<PagamentoParcelaBusinessArgs> GerarParcelas(IList<AtendimentoFaturamentoParcelaTempVO> atendimentoFaturamentoParcelas, Boolean isCheque)
        {
            List<PagamentoParcelaBusinessArgs> parcelas = new List<PagamentoParcelaBusinessArgs>();

            foreach (AtendimentoFaturamentoParcelaTempVO atdFatParc in atendimentoFaturamentoParcelas)
            {
                // For cheques the cheque number is carried in Id, otherwise the document number
                // is.
                String numDocCheque = isCheque ? atdFatParc.NumeroCheque : atdFatParc.NumeroDocumento;

                PagamentoParcelaBusinessArgs pagamentoParcela = new PagamentoParcelaBusinessArgs
                {
                    //Foi usado para guardar o numero do documento da parcela do cheque ou Duplicata
                    Id = numDocCheque,
                    Emissao = atdFatParc.Emissao,
                    Vencimento = atdFatParc.Vencimento,
                    Valor = atdFatParc.Valor,
                    Parcela = atdFatParc.Parcela
                };

                parcelas.Add(pagamentoParcela);
            }

            return parcelas;
        }

        public static IList<PagamentoParcelaBusinessArgs> GerarParcelas(AtendimentoFaturamentoTempVO atendimentoFaturamento)
        {
            //Carrega as parcelas do atendimento faturamento
            IList<AtendimentoFaturamentoParcelaTempVO> atdFatParcelaList = AtendimentoBusiness.GetAtendimentoFaturamentoParcelas(atendimentoFaturamento);

            // Installments here carry the document number in Id.
            return GerarParcelas(atdFatParcelaList, false);
        }

        public static IList<PagamentoParcelaBusinessArgs> GerarChequeParcelas(AtendimentoFaturamentoTempVO atendimentoFaturamento)
        {
            //Carrega as parcelas do atendimento faturamento
            IList<AtendimentoFaturamentoParcelaTempVO> atdFatParcelaList = AtendimentoBusiness.GetAtendimentoFaturamentoParcelas(atendimentoFaturamento);

            // Same as GerarParcelas for a billing, but each installment carries the cheque number
            // in Id.
            return GerarParcelas(atdFatParcelaList, true);
        }

        /// <summary>
        /// Deletes one client's titles inside its own transaction; on any failure the delete is
        /// rolled back and the exception rethrown.
        /// </summary>
        public static void DeleteContasReceberPorClienteId(double clienteId)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    DeleteAllContasReceber(em, clienteId);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// When clienteId is null no criteria is built and Delete receives null; otherwise only
        /// rows whose ClienteId matches are targeted.
        /// </summary>
        public static void DeleteAllContasReceber(IEntityManager em, double? clienteId = null)
        {
            FinanceiroContasReceberVO contasReceber = new FinanceiroContasReceberVO();
            DetachedCriteria criteria = null;
            if (clienteId.HasValue)
            {
                criteria = DetachedCriteria.New(() => contasReceber.ClienteId == clienteId);
            }

            em.Delete(contasReceber, criteria);
        }

        /// <summary>
        /// Confirms the entry by Id inside its own transaction, rolling back and rethrowing on
        /// failure.
        /// </summary>
        public static void ConfirmarEnvioRecebimento(double lancamentoId, double? idRestor)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    ConfirmarEnvioRecebimento(em, lancamentoId, idRestor);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void ConfirmarEnvioRecebimento(IEntityManager em, double lancamentoId, double? idRestor)
        {
            EcfLancamentoNaoFiscalVO lancamentoNaoFiscal = new EcfLancamentoNaoFiscalVO();

            // Only the entry's Operacao.Id is loaded, because the confirmation step needs nothing
            // else from it.
            lancamentoNaoFiscal = ComprovanteNaoFiscalBusiness.GetLancamentoNaoFiscal(em, lancamentoId, ExpressionList.New<object>(() => lancamentoNaoFiscal.Operacao.Id));
            ConfirmarEnvioRecebimento(em, lancamentoNaoFiscal, idRestor);
        }

        /// <summary>
        /// Same as the Id-based wrapper, but for an entry the caller has already loaded, which must
        /// have Operacao set.
        /// </summary>
        public static void ConfirmarEnvioRecebimento(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, double? idRestor)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    ConfirmarEnvioRecebimento(em, lancamentoNaoFiscal, idRestor);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void ConfirmarEnvioRecebimento(IEntityManager em, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, double? idRestor)
        {
            // A missing entry is ignored silently, so an unknown lancamentoId changes nothing and
            // raises no error.
            if (lancamentoNaoFiscal == null)
                return;

            // The state change and the update below run on the same manager, so under a wrapper's
            // transaction they commit or roll back together.
            ComprovanteNaoFiscalBusiness.AlterarEstadoLancamentoNaoFiscal(em, lancamentoNaoFiscal, OperacaoNaoFiscalEstadoEnum.Confirmado);

            // The blank settlement carries only IdGestor, the single column the update below
            // writes.
            FinanceiroContasReceberBaixaVO contasReceberBaixa = new FinanceiroContasReceberBaixaVO
            {
                IdGestor = idRestor
            };

            DetachedCriteria detachedCriteria = DetachedCriteria.New(() => contasReceberBaixa.Operacao.Id == lancamentoNaoFiscal.Operacao.Id);
            // Writes idRestor into IdGestor on every settlement row of the entry's operation in
            // one update command, without loading those rows first.
            UpdateCommand updateCommand = UpdateCommand.Update(em, contasReceberBaixa, true).Set(() => contasReceberBaixa.IdGestor).Where(detachedCriteria);
            updateCommand.Execute();
        }

        #endregion
    }
}
