/*
 * Records non-fiscal register entries, debit entries with the Sangria totalizer and credit entries
 * for suprimento, mobile top-up, title receipts and gourmet service payments, and reads them back
 * for export. Public methods either open their own entity manager and transaction, or take the
 * caller's IEntityManager and join its transaction. Every write goes through a private builder
 * that fills an EcfLancamentoNaoFiscalBusinessArgs with totalizer, value side and lançamento type,
 * and EfetuarLancamento copies those values onto a new or caller-supplied EcfLancamentoNaoFiscalVO
 * and saves it. A matching register movement is then added through
 * FinanceiroRegistradoraMovimentoBusiness. The OperacaoVO is saved before the entry, because its
 * Id becomes the entry's NumCOO and its DataHora the entry's time.
 */
namespace PelnoDex.PDV.Business.Operacoes.ECF
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using Veltatec.Base.Utils;
    using Veltatec.Data;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Data.Utils;
    using Veltatec.Domain.Contracts.Contracts;
    using Veltatec.NFe.Util;
    using PelnoDex.PDV.Business.BusinessArgs;
    using PelnoDex.PDV.Business.Cadastros.Atendimento;
    using PelnoDex.PDV.Business.Cadastros.Financeiro;
    using PelnoDex.PDV.Business.Operacoes.Atendimento;
    using PelnoDex.PDV.Business.Operacoes.ECF;
    using PelnoDex.PDV.Business.Operacoes.Financeiro;
    using PelnoDex.PDV.Business.Operacoes.Generic;
    using PelnoDex.PDV.Domain.Contracts;
    using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
    using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
    using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
    using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
    using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
    using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
    using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
    using PelnoDex.PDV.Domain.Enums;

    public static class ComprovanteNaoFiscalBusiness
    {
        /// <summary>
        /// Resolves an optional tesouraria. A null id returns null, and the entry is saved without
        /// a tesouraria. An id that GetTesourariaById cannot find throws, so the whole entry is
        /// aborted rather than saved unlinked.
        /// </summary>
        private static FinanceiroTesourariaVO GetTesouraria(IEntityManager em, double? tesourariaId)
        {
            FinanceiroTesourariaVO tesouraria = null;

            if (tesourariaId.HasValue)
            {
                tesouraria = FinanceiroRegistradoraBusiness.GetTesourariaById(em, tesourariaId.Value);
                if (tesouraria == null)
                {
                    throw new Exception(string.Format("Tesouraia '{0}' inválida ou não importada do Sistema Gestor.", tesourariaId));
                }
            }

            return tesouraria;
        }

        /// <summary>
        /// Closing-time debit entry, run inside the caller's entity manager and transaction. It
        /// writes nothing before the switch, so a centro de custo outside the listed ids throws
        /// with no partial data. The entry is flagged IsEncerramentoRegistradora through
        /// EfetuarLancamentoSangriaEncerramento.
        /// </summary>
        public static void EfetuarSangriaEncerramento(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, double? tesourariaId, FinanceiroCentroCustoVO centroCusto, decimal valor, OperacaoNaoFiscalEstadoEnum estadoOperacao, OperacaoVO operacao, string numeroSerie)
        {
            TipoLancamentoEnum tipoLancamento;

            // Unlike EfetuarSangria, there is no fallback here: id 14 maps to Normais explicitly,
            // and any unlisted id throws. For example, Id 16 gives CartaoCredito, and Id 20 raises
            // the exception naming 20.
            switch (centroCusto.Id.ToInteger())
            {
                case 14:
                    tipoLancamento = TipoLancamentoEnum.Normais;
                    break;
                case 15:
                    tipoLancamento = TipoLancamentoEnum.CartaoDebito;
                    break;
                case 16:
                    tipoLancamento = TipoLancamentoEnum.CartaoCredito;
                    break;
                case 17:
                    tipoLancamento = TipoLancamentoEnum.Cheque;
                    break;
                case 18:
                    tipoLancamento = TipoLancamentoEnum.Carteira;
                    break;
                case 29:
                    tipoLancamento = TipoLancamentoEnum.Credev;
                    break;
                case 30:
                    tipoLancamento = TipoLancamentoEnum.Boleto;
                    break;
                case 32:
                    tipoLancamento = TipoLancamentoEnum.PixOnline;
                    break;
                case 37:
                    tipoLancamento = TipoLancamentoEnum.PixQrCodeEstatico;
                    break;
                case 39:
                    tipoLancamento = TipoLancamentoEnum.PixQrCodeCobranca;
                    break;
                default:
                    throw new Exception(string.Format("Centro de custo '{0}' não compatível para: {1}.", centroCusto.Id, nameof(TipoLancamentoEnum)));
            }

            // The Id is read for the switch before filling. The filled object is kept because its
            // Descricao feeds the observation and the movement call below receives it.
            centroCusto = FinanceiroCentroCustoBusiness.FillCentroCusto(centroCusto, em);

            // Produces text such as "Descricao - Encerramento - Registradora: 3 - Hora: 18:05:12",
            // with the time taken from the operation rather than the clock.
            string observacao = string.Format("{0} - Encerramento - Registradora: {1} - Hora: {2}"
                                              , centroCusto.Descricao
                                              , abertura.Registradora.Id
                                              , operacao.DataHora.FormatDate("HH:mm:ss"));

            EfetuarLancamentoSangriaEncerramento(em, abertura, tesourariaId, valor, observacao, operacao, tipoLancamento, numeroSerie, estadoOperacao);

            // The amount goes only on the non-fiscal entry; the movement for the closing is
            // recorded with decimal.Zero and no observation.
            FinanceiroRegistradoraMovimentoBusiness.IncluirMovimentacaoSangria(em, abertura, centroCusto, decimal.Zero, null, operacao);
        }

        /// <summary>
        /// Self-contained debit entry. It opens its own entity manager, so the operation, the
        /// entry, the optional supervisor update and the movement are committed together or all
        /// rolled back.
        /// </summary>
        public static void EfetuarSangria(OperadorVO operador, double? tesourariaId, FinanceiroCentroCustoVO centroCusto, FinanceiroCentroCustoGestorVO centroCustoGestor, decimal valor, string observacao, OperacaoNaoFiscalEstadoEnum estadoOperacao, string numeroSereie, SupervisorVO supervisor)
        {
            TipoLancamentoEnum tipoLancamento;

            // Any id not listed, including 14, falls to Normais, so this switch never throws.
            switch (centroCusto.Id.ToInteger())
            {
                case 15:
                    tipoLancamento = TipoLancamentoEnum.CartaoDebito;
                    break;
                case 16:
                    tipoLancamento = TipoLancamentoEnum.CartaoCredito;
                    break;
                case 17:
                    tipoLancamento = TipoLancamentoEnum.Cheque;
                    break;
                case 18:
                    tipoLancamento = TipoLancamentoEnum.Carteira;
                    break;
                case 29:
                    tipoLancamento = TipoLancamentoEnum.Credev;
                    break;
                case 30:
                    tipoLancamento = TipoLancamentoEnum.Boleto;
                    break;
                case 32:
                    tipoLancamento = TipoLancamentoEnum.PixOnline;
                    break;
                case 37:
                    tipoLancamento = TipoLancamentoEnum.PixQrCodeEstatico;
                    break;
                case 39:
                    tipoLancamento = TipoLancamentoEnum.PixQrCodeCobranca;
                    break;
                default:
                    tipoLancamento = TipoLancamentoEnum.Normais;
                    break;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    // Requires an unclosed abertura for the operador. If null comes back, reading
                    // Registradora on the next line throws and the catch rolls back.
                    var abertura = FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(em, operador);
                    var registradora = abertura.Registradora;

                    // The operation is saved before the entry is built, because EfetuarLancamento
                    // reads its Id for NumCOO and its DataHora.
                    var operacao = OperacaoBusiness.GerarOperacao(operador, string.Format("Sangria Registradora {0} ({1})", registradora.Id, registradora.DefaultText));
                    em.Save(operacao);

                    // The observation joins the centro de custo description, an optional " - "
                    // plus the gestor description, the registradora Id and the time. Example: "A -
                    // B - Registradora: 2 - Hora: 10:15:00 - troco" when the observation is
                    // "troco".
                    string centroCustoSalvar = FinanceiroCentroCustoBusiness.FillCentroCusto(centroCusto, em).Descricao;
                    if (centroCustoGestor != null)
                    {
                        centroCustoSalvar = centroCustoSalvar + " - " + centroCustoGestor.Descricao;
                    }

                    var observacaoLancamento = string.Format("{0} - Registradora: {1} - Hora: {2}", centroCustoSalvar, registradora.Id, operacao.DataHora.FormatDate("HH:mm:ss"));
                    // Null or empty free text is left out. Other text is appended after Trim, so a
                    // whitespace-only value adds an empty part after " - ".
                    if (!string.IsNullOrEmpty(observacao))
                    {
                        observacaoLancamento = observacaoLancamento + " - " + observacao.Trim();
                    }

                    // Passes isEncerramentoRegistradora as false and stores the gestor on the
                    // entry; a null gestor is stored as null.
                    var lancamentoNaoFiscal = EfetuarLancamentoSangria(em, abertura, tesourariaId, valor, observacaoLancamento, operacao, tipoLancamento, numeroSereie, estadoOperacao, false, centroCustoGestor);

                    // The supervisor is written in a second save limited to the Supervisor
                    // property, after the full save inside EfetuarLancamento.
                    if (supervisor != null)
                    {
                        lancamentoNaoFiscal.Supervisor = supervisor.DefaultText;
                        em.Save(lancamentoNaoFiscal, () => lancamentoNaoFiscal.Supervisor);
                    }

                    // The movement receives the raw observation, not the composed text, along with
                    // the full value.
                    FinanceiroRegistradoraMovimentoBusiness.IncluirMovimentacaoSangria(em, abertura, centroCusto, valor, observacao, operacao);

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
        /// Public suprimento entry point: creates the entity manager, transaction and operation,
        /// then delegates to the overload that works inside an existing transaction.
        /// </summary>
        public static void EfetuarSuprimento(OperadorVO operador, double tesourariaId, FinanceiroCentroCustoVO centroCusto, decimal valor, string observacao, string numeroSerie, SupervisorVO supervisor)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    var abertura = FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(em, operador);
                    var registradora = abertura.Registradora;

                    var operacao = OperacaoBusiness.GerarOperacao(operador, string.Format("Suprimento Registradora {0} ({1})", registradora.Id, registradora.DefaultText));

                    // The operation is persisted first so the overload can use its Id and
                    // DataHora.
                    em.Save(operacao);

                    EfetuarSuprimento(em, abertura, tesourariaId, centroCusto, valor, observacao, operacao, numeroSerie, supervisor);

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
        /// Overload for callers that already hold a transaction. The tesouraria id is not nullable
        /// here, so GetTesouraria always looks it up and throws when it is unknown.
        /// </summary>
        public static void EfetuarSuprimento(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, double tesourariaId, FinanceiroCentroCustoVO centroCusto, decimal valor, string observacao, OperacaoVO operacao, string numeroSerie, SupervisorVO supervisor)
        {
            // FillCentroCusto is used only for its Descricao. The centroCusto parameter itself is
            // not passed on to the movement.
            string centroCustoSalvar = FinanceiroCentroCustoBusiness.FillCentroCusto(centroCusto, em).Descricao;

            var observacaoLancamento = string.Format("{0} - Registradora: {1} - Hora: {2}", centroCustoSalvar, abertura.Registradora.Id, operacao.DataHora.FormatDate("HH:mm:ss"));
            // Emptiness is decided by StringUtils.IsEmpty. Text that is kept is trimmed and
            // appended after " - ", as in the sangria path.
            if (!StringUtils.IsEmpty(observacao))
            {
                observacaoLancamento = observacaoLancamento + " - " + observacao.Trim();
            }

            // Credit entry with the Suprimento totalizer and type Normais; no Estado is given, so
            // the args default is stored.
            var lancamentoNaoFiscal = EfetuarLancamentoSuprimento(em, abertura, tesourariaId, valor, observacaoLancamento, operacao, numeroSerie);

            // As in EfetuarSangria, the supervisor name is added by a partial save that touches
            // only Supervisor.
            if (supervisor != null)
            {
                lancamentoNaoFiscal.Supervisor = supervisor.DefaultText;
                em.Save(lancamentoNaoFiscal, () => lancamentoNaoFiscal.Supervisor);
            }

            FinanceiroRegistradoraMovimentoBusiness.IncluirMovimentacaoSuprimento(em, abertura, valor, observacao, operacao);
        }

        /// <summary>
        /// Mobile top-up in the caller's transaction. It saves a new credit entry with the
        /// RecargaCelular totalizer and no tesouraria, then a movement keyed by the operation Id
        /// and time.
        /// </summary>
        public static EcfLancamentoNaoFiscalVO EfetuarRecargaCelular(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, FinanceiroCentroCustoVO centroCusto, OperacaoVO operacao, decimal valor, string obs, string numeroSerie)
        {
            var dataHora = operacao.DataHora;
            // The operation Id is converted to int for the movement, the same conversion
            // EfetuarLancamento uses for NumCOO, so both records carry the same number.
            var idOperacao = Convert.ToInt32(operacao.Id);

            var comprovante = EfetuarLancamentoRecargaCelular(em, abertura, valor, obs, operacao, numeroSerie);

            FinanceiroRegistradoraMovimentoBusiness.IncluirMovimentacaoRecargaCelular(em, abertura, centroCusto, idOperacao, valor, obs, dataHora);

            return comprovante;
        }

        /// <summary>
        /// Title receipt in the caller's transaction. Movements are created only for args flagged
        /// IsIncluirNaMovimentacaoDaRegistradora, but the entry's credit sums every arg. Example:
        /// args of 100 (flagged) and 50 (not flagged) give one movement of 100 and an entry credit
        /// of 150.
        /// </summary>
        public static EcfLancamentoNaoFiscalVO EfetuarRecebimentoTitulo(IEntityManager em, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, FinanceiroRegistradoraAberturaVO abertura, OperacaoVO operacao, IList<PagamentoNaoFiscalBusinessArgs> pagamentoTituloArgsList, IList<FinanceiroContasReceberVW> contasReceberBaixarList, string numeroSerie)
        {
            var dataHora = operacao.DataHora;
            var idOperacao = Convert.ToInt32(operacao.Id);

            foreach (var args in pagamentoTituloArgsList)
            {
                if (!args.IsIncluirNaMovimentacaoDaRegistradora) continue;

                var centroCusto = args.CentroCusto;
                var valorPagamento = args.ValorPagamento;

                // IncluirMovimentacaoRecebimento builds the movement. The partial save that
                // follows links its Operacao, which CancelarRecebimentoTitulo later uses to find
                // and delete it.
                var movimento = FinanceiroRegistradoraMovimentoBusiness.IncluirMovimentacaoRecebimento(em, abertura, centroCusto, args.MeioPagamento, idOperacao, valorPagamento, dataHora);

                movimento.Operacao = operacao;
                em.Save(movimento, () => movimento.Operacao);
            }

            // An empty list sums to 0, giving a zero-credit entry.
            var valorRecebimentoTitulo = pagamentoTituloArgsList.Sum(p => p.ValorPagamento);

            // A caller-supplied entry, for example one from IniciarLancamento, is reused and
            // overwritten. A null entry makes EfetuarLancamento create a new one.
            lancamentoNaoFiscal = EfetuarLancamentoRecebimentoTitulo(em, lancamentoNaoFiscal, abertura, valorRecebimentoTitulo, "Recebimento Titulos", operacao, numeroSerie);

            // The saved entry is handed to the baixa so the baixa rows relate to it; cancellation
            // later removes them by operation Id.
            FinanceiroContasReceberBusiness.EfetuarBaixa(em, operacao, contasReceberBaixarList, lancamentoNaoFiscal);

            return lancamentoNaoFiscal;
        }

        /// <summary>
        /// Cancels a title receipt in its own transaction. It returns silently when the entry or
        /// its operation has no Id. Otherwise it creates a new operation pointing back through
        /// OperacaoOrigemId, zeroes the entry and marks it Cancelado, then deletes the movements
        /// and baixas tied to the original operation.
        /// </summary>
        public static void CancelarRecebimentoTitulo(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal)
        {
            if (lancamentoNaoFiscal?.Id == null || lancamentoNaoFiscal.Operacao?.Id == null) return;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    // Captured before anything changes, because the deletions below match on the
                    // original operation, not the new one.
                    var operacaoOrigemId = lancamentoNaoFiscal.Operacao.Id;

                    var operacao = OperacaoBusiness.GerarOperacao(lancamentoNaoFiscal.Operador, "Cancelamento Recebimento Titulos");
                    operacao.OperacaoOrigemId = operacaoOrigemId;
                    em.Save(operacao);

                    // The entry is kept with zero values and state Cancelado instead of being
                    // deleted, and only these three properties are saved.
                    lancamentoNaoFiscal.ValorCredito = decimal.Zero;
                    lancamentoNaoFiscal.ValorDebito = decimal.Zero;
                    lancamentoNaoFiscal.Estado = OperacaoNaoFiscalEstadoEnum.Cancelado;

                    em.Save(lancamentoNaoFiscal, () => lancamentoNaoFiscal.ValorCredito,
                                                 () => lancamentoNaoFiscal.ValorDebito,
                                                 () => lancamentoNaoFiscal.Estado);

                    // The empty VO serves only as the type and expression root for the criteria.
                    // Every movement whose Operacao.Id equals the origin is deleted, including
                    // those linked in EfetuarRecebimentoTitulo.
                    var movimento = new FinanceiroRegistradoraMovimentacaoVO();
                    em.Delete(movimento, DetachedCriteria.New(() => movimento.Operacao.Id == operacaoOrigemId));

                    // Baixas are removed by the same operation-Id match, in the same transaction
                    // as the movement deletion.
                    var contasReceberBaixa = new FinanceiroContasReceberBaixaVO();
                    em.Delete(contasReceberBaixa, DetachedCriteria.New(() => contasReceberBaixa.Operacao.Id == operacaoOrigemId));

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
        /// Lists the Pix payments of the entry's operation that are not flagged IsPixEstornado and
        /// have a non-null IdePix. When the entry or its operation lacks an Id, it returns an empty
        /// array without opening an entity manager.
        /// </summary>
        public static IList<OperacaoPagamentoPixVO> GetOperacaoPagamentoPixOnLineNaoEstornadoCollection(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal)
        {
            if (lancamentoNaoFiscal?.Id == null || lancamentoNaoFiscal.Operacao?.Id == null) return new OperacaoPagamentoPixVO[0];

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                var operacaoPagamentoVO = new OperacaoPagamentoPixVO();
                // Only value, IdePix and the bank account's Id and Pix API fields are listed, so
                // other properties of the returned objects are not requested.
                return em.GetAllArray<OperacaoPagamentoPixVO>(operacaoPagamentoVO,
                                                              ExpressionList.New(() => operacaoPagamentoVO.Valor,
                                                                                 () => operacaoPagamentoVO.IdePix,
                                                                                 () => operacaoPagamentoVO.ContaBancaria.Id,
                                                                                 () => operacaoPagamentoVO.ContaBancaria.ChavePixApi,
                                                                                 () => operacaoPagamentoVO.ContaBancaria.IdeClientPixApi,
                                                                                 () => operacaoPagamentoVO.ContaBancaria.IdeAccountPixApi),
                                                              DetachedCriteria.New(() => operacaoPagamentoVO.Operacao.Id == lancamentoNaoFiscal.Operacao.Id,
                                                                                   () => operacaoPagamentoVO.IsPixEstornado == false,
                                                                                   () => operacaoPagamentoVO.IdePix != null));
            }
        }

        /// <summary>
        /// Sets IsPixEstornado in its own transaction, saving only that flag. From then on,
        /// GetOperacaoPagamentoPixOnLineNaoEstornadoCollection no longer returns the payment.
        /// </summary>
        public static void AtribuirOperacaoPagamentoPixEstornado(OperacaoPagamentoPixVO operacaoPagamento)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    operacaoPagamento.IsPixEstornado = true;
                    em.Save(operacaoPagamento, () => operacaoPagamento.IsPixEstornado);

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
        /// Gourmet payment in the caller's transaction. The entry's credit is the sum of all args,
        /// and movements are added only when the atendimento is not an entrega. The atendimento
        /// payment is recorded in every case.
        /// </summary>
        public static EcfLancamentoNaoFiscalVO EfetuarPagamentoAtendimentoGourmet(IEntityManager em, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, FinanceiroRegistradoraAberturaVO abertura, OperacaoVO operacao, IList<PagamentoNaoFiscalBusinessArgs> pagamentoArgsList, AtendimentoTempVW atendimento, string numeroSerie)
        {
            var valorPagamento = pagamentoArgsList.Sum(p => p.ValorPagamento);

            // The entry is saved before the movements because they take its NumCOO and DataHora.
            lancamentoNaoFiscal = EfetuarLancamentoPagamentoAtendimentoGourmet(em, lancamentoNaoFiscal, abertura, valorPagamento, "Recebimento Parcial Atendimento Gourmet", operacao, numeroSerie);

            // For an entrega, the only records written here are the entry and the atendimento
            // payment.
            if (!AtendimentoGourmetBusiness.IsEntrega(atendimento))
            {
                foreach (var args in pagamentoArgsList)
                {
                    var centroCusto = args.CentroCusto;
                    var valorPagamentoParcial = args.ValorPagamento;

                    // Uses the entry's NumCOO and DataHora, which EfetuarLancamento copied from
                    // the operation, instead of reading the operation directly as the title path
                    // does.
                    var movimento = FinanceiroRegistradoraMovimentoBusiness.IncluirMovimentacaoRecebimento(em, abertura, centroCusto, args.MeioPagamento, lancamentoNaoFiscal.NumCOO, valorPagamentoParcial, lancamentoNaoFiscal.DataHora);

                    movimento.Operacao = operacao;
                    em.Save(movimento, () => movimento.Operacao);
                }
            }

            // atendimento.Id.Value throws InvalidOperationException on a null Id. That happens
            // after the entry is saved, so it is undone only if the caller rolls back.
            AtendimentoGourmetBusiness.EfetuarPagamentoAtendimento(em, atendimento.Id.Value, operacao);

            return lancamentoNaoFiscal;
        }

        /// <summary>
        /// Credit with the RecebimentoAtendimento totalizer and type Normais, reusing a
        /// caller-supplied entry when one is given.
        /// </summary>
        private static EcfLancamentoNaoFiscalVO EfetuarLancamentoPagamentoAtendimentoGourmet(IEntityManager em, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, FinanceiroRegistradoraAberturaVO abertura, decimal valor, string obs, OperacaoVO operacao, string numeroSerie)
        {
            var args = new EcfLancamentoNaoFiscalBusinessArgs
            {
                EntityManager = em,
                LancamentoNaoFiscal = lancamentoNaoFiscal,
                Abertura = abertura,
                ValorCredito = valor,
                Observacao = obs,
                Operacao = operacao,
                Totalizador = TotalizadorNaoFiscalEnum.RecebimentoAtendimento,
                TipoLancamento = TipoLancamentoEnum.Normais,
                NumeroSerie = numeroSerie
            };
            return EfetuarLancamento(args);
        }

        /// <summary>
        /// Same shape as the gourmet builder, but with the RecebimentoTitulo totalizer.
        /// </summary>
        private static EcfLancamentoNaoFiscalVO EfetuarLancamentoRecebimentoTitulo(IEntityManager em, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, FinanceiroRegistradoraAberturaVO abertura, decimal valor, string obs, OperacaoVO operacao, string numeroSerie)
        {
            var args = new EcfLancamentoNaoFiscalBusinessArgs
            {
                EntityManager = em,
                LancamentoNaoFiscal = lancamentoNaoFiscal,
                Abertura = abertura,
                ValorCredito = valor,
                Observacao = obs,
                Operacao = operacao,
                Totalizador = TotalizadorNaoFiscalEnum.RecebimentoTitulo,
                TipoLancamento = TipoLancamentoEnum.Normais,
                NumeroSerie = numeroSerie
            };
            return EfetuarLancamento(args);
        }

        /// <summary>
        /// No LancamentoNaoFiscal or TesourariaId is set, so a new entry without a tesouraria is
        /// always created.
        /// </summary>
        private static EcfLancamentoNaoFiscalVO EfetuarLancamentoRecargaCelular(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, decimal valor, string obs, OperacaoVO operacao, string numeroSerie)
        {
            var args = new EcfLancamentoNaoFiscalBusinessArgs
            {
                EntityManager = em,
                Abertura = abertura,
                ValorCredito = valor,
                Observacao = obs,
                Operacao = operacao,
                Totalizador = TotalizadorNaoFiscalEnum.RecargaCelular,
                TipoLancamento = TipoLancamentoEnum.Normais,
                NumeroSerie = numeroSerie
            };
            return EfetuarLancamento(args);
        }

        /// <summary>
        /// Credit side with the Suprimento totalizer. Estado, the closing flag and the gestor are
        /// left at the args defaults.
        /// </summary>
        private static EcfLancamentoNaoFiscalVO EfetuarLancamentoSuprimento(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, double? tesourariaId, decimal valor, string obs, OperacaoVO operacao, string numeroSerie)
        {
            var args = new EcfLancamentoNaoFiscalBusinessArgs
            {
                EntityManager = em,
                Abertura = abertura,
                TesourariaId = tesourariaId,
                ValorCredito = valor,
                Observacao = obs,
                Operacao = operacao,
                Totalizador = TotalizadorNaoFiscalEnum.Suprimento,
                TipoLancamento = TipoLancamentoEnum.Normais,
                NumeroSerie = numeroSerie
            };
            return EfetuarLancamento(args);
        }

        /// <summary>
        /// The only builder that fills ValorDebito, Estado, IsEncerramentoRegistradora and
        /// CentroCustoGestor; the lançamento type comes from the caller's switch.
        /// </summary>
        private static EcfLancamentoNaoFiscalVO EfetuarLancamentoSangria(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, double? tesourariaId, decimal valor, string obs, OperacaoVO operacao, TipoLancamentoEnum tipoLancamento, string numeroSerie, OperacaoNaoFiscalEstadoEnum estado, bool isEncerramentoRegistradora, FinanceiroCentroCustoGestorVO centroCustoGestor)
        {
            var args = new EcfLancamentoNaoFiscalBusinessArgs
            {
                EntityManager = em,
                Abertura = abertura,
                TesourariaId = tesourariaId,
                ValorDebito = valor,
                Observacao = obs,
                Operacao = operacao,
                Totalizador = TotalizadorNaoFiscalEnum.Sangria,
                TipoLancamento = tipoLancamento,
                NumeroSerie = numeroSerie,
                Estado = estado,
                IsEncerramentoRegistradora = isEncerramentoRegistradora,
                CentroCustoGestor = centroCustoGestor
            };
            return EfetuarLancamento(args);
        }

        /// <summary>
        /// Fixes the closing flag to true and the gestor to null, and discards the returned entry.
        /// </summary>
        private static void EfetuarLancamentoSangriaEncerramento(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, double? tesourariaId, decimal valor, string obs, OperacaoVO operacao, TipoLancamentoEnum tipoLancamento, string numeroSerie, OperacaoNaoFiscalEstadoEnum estado)
        {
            EfetuarLancamentoSangria(em, abertura, tesourariaId, valor, obs, operacao, tipoLancamento, numeroSerie, estado, true, null);
        }

        /// <summary>
        /// Shared writer. The tesouraria is resolved first, so an invalid id throws before the
        /// entry object is touched. Every listed field is then overwritten, including those the
        /// builder left at the args defaults, and the entry is saved in full.
        /// </summary>
        private static EcfLancamentoNaoFiscalVO EfetuarLancamento(EcfLancamentoNaoFiscalBusinessArgs args)
        {
            var em = args.EntityManager;

            var tesouraria = GetTesouraria(em, args.TesourariaId);

            var lancamentoNaoFiscal = args.LancamentoNaoFiscal ?? new EcfLancamentoNaoFiscalVO();

            lancamentoNaoFiscal.Abertura = args.Abertura;
            // Operador and Registradora come from the abertura, replacing any values an entry from
            // IniciarLancamento carried.
            lancamentoNaoFiscal.Operador = args.Abertura.Operador;
            lancamentoNaoFiscal.Registradora = args.Abertura.Registradora;
            lancamentoNaoFiscal.Tesouraria = tesouraria;
            lancamentoNaoFiscal.TotalizadorNaoFiscal = args.Totalizador;
            // The operation Id becomes the NumCOO. It is also the number used to match register
            // movements for recarga and gourmet.
            lancamentoNaoFiscal.NumCOO = Convert.ToInt32(args.Operacao.Id);
            lancamentoNaoFiscal.NumeroSerie = args.NumeroSerie;
            lancamentoNaoFiscal.DataHora = args.Operacao.DataHora;
            // Both sides are copied, so the side a builder did not set takes the args default
            // instead of keeping the entry's earlier value.
            lancamentoNaoFiscal.ValorDebito = args.ValorDebito;
            lancamentoNaoFiscal.ValorCredito = args.ValorCredito;
            lancamentoNaoFiscal.Observacoes = args.Observacao;
            // This replaces the EmAndamento state set by IniciarLancamento with whatever the args
            // hold.
            lancamentoNaoFiscal.Estado = args.Estado;
            lancamentoNaoFiscal.TipoLancamento = args.TipoLancamento;
            lancamentoNaoFiscal.IsEncerramentoRegistradora = args.IsEncerramentoRegistradora;
            lancamentoNaoFiscal.Operacao = args.Operacao;
            lancamentoNaoFiscal.CentroCustoGestor = args.CentroCustoGestor;

            em.Save(lancamentoNaoFiscal);

            return lancamentoNaoFiscal;
        }

        /// <summary>
        /// Creates an entry in the EmAndamento state and saves only operador, registradora, serial,
        /// time and operation. Abertura, totalizer and values stay unset until the entry is passed
        /// back as LancamentoNaoFiscal to a receipt or payment method.
        /// </summary>
        public static EcfLancamentoNaoFiscalVO IniciarLancamento(IEntityManager em, OperadorVO operador, FinanceiroRegistradoraVO registradora, string numeroSerie, OperacaoVO operacao)
        {
            var lancamentoNaoFiscal = new EcfLancamentoNaoFiscalVO
            {
                Operador = operador,
                Registradora = registradora,
                NumeroSerie = numeroSerie,
                DataHora = operacao.DataHora,
                Estado = OperacaoNaoFiscalEstadoEnum.EmAndamento,
                Operacao = operacao
            };

            em.Save(lancamentoNaoFiscal, () => lancamentoNaoFiscal.Operador,
                                         () => lancamentoNaoFiscal.Registradora,
                                         () => lancamentoNaoFiscal.NumeroSerie,
                                         () => lancamentoNaoFiscal.DataHora,
                                         () => lancamentoNaoFiscal.Estado,
                                         () => lancamentoNaoFiscal.Operacao);

            return lancamentoNaoFiscal;
        }

        /// <summary>
        /// Filters always by totalizer and state; a null aberturaId drops the abertura filter and
        /// returns entries of every abertura. Results use DefaultExpressions and ascending Id.
        /// </summary>
        private static IList<EcfLancamentoNaoFiscalVO> GetLancamentoNaoFiscalCollection(IEntityManager em, TotalizadorNaoFiscalEnum totalizador, OperacaoNaoFiscalEstadoEnum estado, double? aberturaId)
        {
            var lancamentoNaoFiscal = new EcfLancamentoNaoFiscalVO();

            var criteria = DetachedCriteria.New(() => lancamentoNaoFiscal.TotalizadorNaoFiscal == totalizador, () => lancamentoNaoFiscal.Estado == estado);
              
            if (aberturaId.HasValue)
            {
                criteria.Add(() => lancamentoNaoFiscal.Abertura.Id == aberturaId);
            }

            return em.GetAllArray<EcfLancamentoNaoFiscalVO>(lancamentoNaoFiscal, OrderBy.New(() => lancamentoNaoFiscal.Id), lancamentoNaoFiscal.DefaultExpressions, criteria);
        }

        /// <summary>
        /// Each export reader opens its own entity manager and returns the Encerrado entries of one
        /// totalizer, here Sangria.
        /// </summary>
        public static IList<EcfLancamentoNaoFiscalVO> GetEntidadesDeSangriaExportParaExportacao(double? aberturaId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetLancamentoNaoFiscalCollection(em, TotalizadorNaoFiscalEnum.Sangria, OperacaoNaoFiscalEstadoEnum.Encerrado, aberturaId);
            }
        }
        /// <summary>
        /// Same query with the Suprimento totalizer.
        /// </summary>
        public static IList<EcfLancamentoNaoFiscalVO> GetEntidadesDeSuprimentoParaExportacao(double? aberturaId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetLancamentoNaoFiscalCollection(em, TotalizadorNaoFiscalEnum.Suprimento, OperacaoNaoFiscalEstadoEnum.Encerrado, aberturaId);
            }
        }

        /// <summary>
        /// Same query with the RecebimentoTitulo totalizer.
        /// </summary>
        public static IList<EcfLancamentoNaoFiscalVO> GetEntidadesDeRecebimentoTituloParaExportacao(double? aberturaId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetLancamentoNaoFiscalCollection(em, TotalizadorNaoFiscalEnum.RecebimentoTitulo, OperacaoNaoFiscalEstadoEnum.Encerrado, aberturaId);
            }
        }

        /// <summary>
        /// Same query with the RecargaCelular totalizer.
        /// </summary>
        public static IList<EcfLancamentoNaoFiscalVO> GetEntidadesDeRecargaCelularParaExportacao(double? aberturaId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetLancamentoNaoFiscalCollection(em, TotalizadorNaoFiscalEnum.RecargaCelular, OperacaoNaoFiscalEstadoEnum.Encerrado, aberturaId);
            }
        }

        /// <summary>
        /// Same query with the RecebimentoAtendimento totalizer.
        /// </summary>
        public static IList<EcfLancamentoNaoFiscalVO> GetEntidadesDeRecebimentoAtendimentoParaExportacao(double? aberturaId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetLancamentoNaoFiscalCollection(em, TotalizadorNaoFiscalEnum.RecebimentoAtendimento, OperacaoNaoFiscalEstadoEnum.Encerrado, aberturaId);
            }
        }

        /// <summary>
        /// Builds the entity for the id with EntityUtils.NewLoaded, then changes its state in a
        /// transaction of its own.
        /// </summary>
        public static void AlterarEstadoLancamentoNaoFiscal(double lancamentoId, OperacaoNaoFiscalEstadoEnum estado)
        {
            var lancamentoNaoFiscal = EntityUtils.NewLoaded<EcfLancamentoNaoFiscalVO>(lancamentoId);
            AlterarEstadoLancamentoNaoFiscal(lancamentoNaoFiscal, estado);
        }

        /// <summary>
        /// Transaction wrapper around the overload that takes an entity manager.
        /// </summary>
        public static void AlterarEstadoLancamentoNaoFiscal(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, OperacaoNaoFiscalEstadoEnum estado)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    AlterarEstadoLancamentoNaoFiscal(em, lancamentoNaoFiscal, estado);
                    em.CommitTransaction();
                }
                catch
                {
                    // Errors here are rolled back and passed on to the caller.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Joins the caller's transaction and saves only Estado, leaving every other column as
        /// stored.
        /// </summary>
        public static void AlterarEstadoLancamentoNaoFiscal(IEntityManager em, EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, OperacaoNaoFiscalEstadoEnum estado)
        {
            lancamentoNaoFiscal.Estado = estado;
            em.Save(lancamentoNaoFiscal, () => lancamentoNaoFiscal.Estado);
        }

        /// <summary>
        /// When no expressions are given, only the Id is requested, so callers that need other
        /// properties must list them.
        /// </summary>
        public static EcfLancamentoNaoFiscalVO GetLancamentoNaoFiscal(IEntityManager em, double id, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            var lancamentoNaoFiscal = new EcfLancamentoNaoFiscalVO();

            return EntityUtils.GetEntityByCriteria(em, lancamentoNaoFiscal, expressionsUsed ?? ExpressionList.New(() => lancamentoNaoFiscal.Id), DetachedCriteria.New(() => lancamentoNaoFiscal.Id == id));
        }

        /// <summary>
        /// Opens its own entity manager for the lookup below.
        /// </summary>
        public static EcfLancamentoNaoFiscalVO GetUltimoGetLancamentoNaoFiscalPorNumeroSerie(string numSerie)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetUltimoGetLancamentoNaoFiscalPorNumeroSerie(em, numSerie);
            }
        }

        /// <summary>
        /// Returns the entry with the highest Id for the serial, by ordering descending and taking
        /// one row from offset 0. FirstOrDefault yields null when the serial has no entries.
        /// </summary>
        public static EcfLancamentoNaoFiscalVO GetUltimoGetLancamentoNaoFiscalPorNumeroSerie(IEntityManager em, string numSerie)
        {
            var lancamentoNaoFiscal = new EcfLancamentoNaoFiscalVO();
            var criteria = DetachedCriteria.New(() => lancamentoNaoFiscal.NumeroSerie == numSerie);
            var listCommand = em.Query(lancamentoNaoFiscal, lancamentoNaoFiscal.DefaultExpressions, criteria, OrderByDesc.New(() => lancamentoNaoFiscal.Id), 0, 1);
            return listCommand.ToArray<EcfLancamentoNaoFiscalVO>().FirstOrDefault();
        }
	}
}
