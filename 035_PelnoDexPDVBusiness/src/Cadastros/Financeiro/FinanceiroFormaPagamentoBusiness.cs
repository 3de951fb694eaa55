/*
 * Looks up payment configuration records for the PDV: formas de pagamento together with their
 * linked meio de pagamento, card networks and card brands. It also checks that the records a
 * payment type needs are present. Most lookups come in pairs: a parameterless overload creates an
 * entity manager for PdvEntity and disposes it, and an overload taking an IEntityManager lets a
 * caller run several lookups on one manager. The forma "Padrao" lookups take the first match in
 * query order and throw InvalidOperationException when none exists, while the "SeForUnica" lookups
 * return a record only when exactly one matches and null otherwise. The card criteria builders
 * feed both the default card lookups and the existence checks, so changing them changes both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Entities;
using Veltatec.Data;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;

namespace PelnoDex.PDV.Business.Cadastros.Financeiro
{
    public static class FinanceiroFormaPagamentoBusiness
    {
        #region GetFormaPagamento
        /// <summary>
        /// Opens its own entity manager and delegates to the overload below; the manager is
        /// disposed when the using statement ends, after the result has been produced.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoById(double id)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return GetFormaPagamentoById(em, id);
        }

        /// <summary>
        /// Puts MeioPagamento in the selection list next to the forma itself, so callers can read
        /// the meio flags from the returned object without a second query.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoById(IEntityManager em, double id)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            return EntityUtils.GetEntityByCriteria(em, formaPagamento, ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento), DetachedCriteria.New(() => formaPagamento.Id == id));
        }

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoDinheiroPadrao()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return GetFormaPagamentoDinheiroPadrao(em);
        }

        /// <summary>
        /// Takes the first forma whose meio is flagged Dinheiro, ordered by Id and capped by Max(1)
        /// so at most one row is read. With several cash formas, the one with the first Id wins. It
        /// throws rather than returning null, so callers need no null check.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoDinheiroPadrao(IEntityManager em)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            var command = QueryCommand.Of(em, formaPagamento)
                .Select(ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento))
                .Where(DetachedCriteria.New(() => formaPagamento.MeioPagamento.Dinheiro == true))
                .OrderBy(OrderBy.New(() => formaPagamento.Id))
                .Max(1);

            // FirstOrDefault yields null when the query returned no rows, and the check below
            // turns that case into the exception.
            formaPagamento = command.ToArray<FinanceiroFormaPagamentoVO>().FirstOrDefault();
            if (formaPagamento == null)
                throw new InvalidOperationException("Não há plano de pagamento em dinheiro para esta operação.");
            return formaPagamento;
        }

        /// <summary>
        /// Same lookup as the Dinheiro default, filtered on the Vale flag instead. It has no
        /// IEntityManager overload, so it always opens and disposes its own manager.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoValePadrao()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
            {
                var formaPagamento = new FinanceiroFormaPagamentoVO();
                var command = QueryCommand.Of(em, formaPagamento)
                    .Select(ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento))
                    .Where(DetachedCriteria.New(() => formaPagamento.MeioPagamento.Vale == true))
                    .OrderBy(OrderBy.New(() => formaPagamento.Id))
                    .Max(1);

                formaPagamento = command.ToArray<FinanceiroFormaPagamentoVO>().FirstOrDefault();
                if (formaPagamento == null)
                    throw new InvalidOperationException("Não há plano de pagamento em Vale para esta operação.");
                return formaPagamento;
            }
        }

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoPixPadrao()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return GetFormaPagamentoPixPadrao(em);
        }

        /// <summary>
        /// Same shape as the Dinheiro default, filtered on the Pix flag; the first Pix forma by Id
        /// is returned, or the method throws.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoPixPadrao(IEntityManager em)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            var command = QueryCommand.Of(em, formaPagamento)
                .Select(ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento))
                .Where(DetachedCriteria.New(() => formaPagamento.MeioPagamento.Pix == true))
                .OrderBy(OrderBy.New(() => formaPagamento.Id))
                .Max(1);

            formaPagamento = command.ToArray<FinanceiroFormaPagamentoVO>().FirstOrDefault();
            if (formaPagamento == null)
                throw new InvalidOperationException("Não há plano de pagamento em Pix para esta operação.");
            return formaPagamento;
        }

        /// <summary>
        /// Filters on the Deposito flag and, like the Vale default, exists only in a form that
        /// opens its own manager.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoContaDepositoPadrao()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
            {
                var formaPagamento = new FinanceiroFormaPagamentoVO();
                var command = QueryCommand.Of(em, formaPagamento)
                    .Select(ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento))
                    .Where(DetachedCriteria.New(() => formaPagamento.MeioPagamento.Deposito == true))
                    .OrderBy(OrderBy.New(() => formaPagamento.Id))
                    .Max(1);

                formaPagamento = command.ToArray<FinanceiroFormaPagamentoVO>().FirstOrDefault();
                if (formaPagamento == null)
                    throw new InvalidOperationException("Não há plano de pagamento em Conta Bancária para esta operação.");
                return formaPagamento;
            }
        }


        public static FinanceiroFormaPagamentoVO GetFormaPagamentoPrazoPadrao()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return GetFormaPagamentoPrazoPadrao(em);
        }

        /// <summary>
        /// Throws when no Prazo forma exists; GetFormaPagamentoPrazoSeForUnica runs the same filter
        /// but returns null instead.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoPrazoPadrao(IEntityManager em)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            var command = QueryCommand.Of(em, formaPagamento)
                .Select(ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento))
                .Where(DetachedCriteria.New(() => formaPagamento.MeioPagamento.Prazo == true))
                .OrderBy(OrderBy.New(() => formaPagamento.Id))
                .Max(1);

            formaPagamento = command.ToArray<FinanceiroFormaPagamentoVO>().FirstOrDefault();
            if (formaPagamento == null)
                throw new InvalidOperationException("Não há plano de pagamento a Prazo para esta operação.");
            return formaPagamento;
        }

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoCreditoPadrao()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return GetFormaPagamentoCreditoPadrao(em);
        }

        /// <summary>
        /// Filters on the meio's Credito flag, which is separate from the card criteria used for
        /// credit-card formas below.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoCreditoPadrao(IEntityManager em)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            var command = QueryCommand.Of(em, formaPagamento)
                .Select(ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento))
                .Where(DetachedCriteria.New(() => formaPagamento.MeioPagamento.Credito == true))
                .OrderBy(OrderBy.New(() => formaPagamento.Id))
                .Max(1);

            formaPagamento = command.ToArray<FinanceiroFormaPagamentoVO>().FirstOrDefault();
            if (formaPagamento == null)
                throw new InvalidOperationException("Não há plano de pagamento de Crédito para esta operação.");
            return formaPagamento;
        }

        /// <summary>
        /// The filter comes from GetFormaPagamentoCartaoCreditoCriteria with no installment count,
        /// so any credit-card forma qualifies. Ordering is by QuantidadeParcelas rather than Id, so
        /// the forma picked is the first by installment count. Only an IEntityManager overload
        /// exists.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoCartaoCreditoPadrao(IEntityManager em)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            var command = QueryCommand.Of(em, formaPagamento)
                .Select(ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento))
                .Where(GetFormaPagamentoCartaoCreditoCriteria(formaPagamento))
                .OrderBy(OrderBy.New(() => formaPagamento.QuantidadeParcelas))
                .Max(1);

            formaPagamento = command.ToArray<FinanceiroFormaPagamentoVO>().FirstOrDefault();
            if (formaPagamento == null)
                throw new InvalidOperationException("Não há plano de pagamento de Cartão de Crédito para esta operação.");
            return formaPagamento;
        }

        /// <summary>
        /// Uses the shared debit criteria and Id ordering, so it returns the debit forma with the
        /// first Id, or throws when ContemPlanoPagamentoCartaoDebito would report false.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoCartaoDebitoPadrao(IEntityManager em)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            var command = QueryCommand.Of(em, formaPagamento)
                .Select(ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento))
                .Where(GetFormaPagamentoCartaoDebitoCriteria(formaPagamento))
                .OrderBy(OrderBy.New(() => formaPagamento.Id))
                .Max(1);

            formaPagamento = command.ToArray<FinanceiroFormaPagamentoVO>().FirstOrDefault();
            if (formaPagamento == null)
                throw new InvalidOperationException("Não há plano de pagamento de Cartão de Débito para esta operação.");
            return formaPagamento;
        }
        
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoChequeSeForUnica()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return GetFormaPagamentoChequeSeForUnica(em);
        }

        /// <summary>
        /// Fetches at most two matching rows, which is enough to tell "exactly one" from "more than
        /// one" without reading every match. Example: with three cheque formas the query returns
        /// two rows, Length is 2, and null comes back.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoChequeSeForUnica(IEntityManager em)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            var command = QueryCommand.Of(em, formaPagamento)
                .Select(ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento))
                .Where(DetachedCriteria.New(() => formaPagamento.MeioPagamento.Cheque == true))
                .OrderBy(OrderBy.New(() => formaPagamento.Id))
                .Max(2);

            FinanceiroFormaPagamentoVO[] formaPagamentos = command.ToArray<FinanceiroFormaPagamentoVO>();

            // Null is returned both when no cheque forma exists and when several do, so callers
            // cannot tell those two cases apart from the result.
            if (formaPagamentos.Length == 1)
            {
                return formaPagamentos[0];
            }


            return null;
        }

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoBoletoSeForUnica()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return GetFormaPagamentoBoletoSeForUnica(em);
        }

        /// <summary>
        /// Same two-row test as the cheque lookup, filtered on the Boleto flag.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoBoletoSeForUnica(IEntityManager em)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            var command = QueryCommand.Of(em, formaPagamento)
                .Select(ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento))
                .Where(DetachedCriteria.New(() => formaPagamento.MeioPagamento.Boleto == true))
                .OrderBy(OrderBy.New(() => formaPagamento.Id))
                .Max(2);

            FinanceiroFormaPagamentoVO[] formaPagamentos = command.ToArray<FinanceiroFormaPagamentoVO>();

            if (formaPagamentos.Length == 1)
            {
                return formaPagamentos[0];
            }


            return null;
        }

        public static FinanceiroFormaPagamentoVO GetFormaPagamentoPrazoSeForUnica()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return GetFormaPagamentoPrazoSeForUnica(em);
        }


        /// <summary>
        /// Same two-row test, filtered on Prazo; unlike GetFormaPagamentoPrazoPadrao it returns
        /// null when there is no single match.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoPrazoSeForUnica(IEntityManager em)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            var command = QueryCommand.Of(em, formaPagamento)
                .Select(ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento))
                .Where(DetachedCriteria.New(() => formaPagamento.MeioPagamento.Prazo == true))
                .OrderBy(OrderBy.New(() => formaPagamento.Id))
                .Max(2);

            FinanceiroFormaPagamentoVO[] formaPagamentos = command.ToArray<FinanceiroFormaPagamentoVO>();

            if (formaPagamentos.Length == 1)
            {
                return formaPagamentos[0];
            }


            return null;
        }
        /// <summary>
        /// Puts the Prazo flag into the criteria alongside the Id condition, so the lookup is
        /// restricted to formas whose meio is Prazo.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoPrazoById(double id)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
            {
                var formaPagamento = new FinanceiroFormaPagamentoVO();
                return EntityUtils.GetEntityByCriteria(em, formaPagamento, ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento),
                    DetachedCriteria.New(() => formaPagamento.MeioPagamento.Prazo == true, () => formaPagamento.Id == id));
            }
        }

        /// <summary>
        /// Same as the Prazo lookup by id, but restricted to formas whose meio is flagged Boleto.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoBoletoById(double id)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
            {
                var formaPagamento = new FinanceiroFormaPagamentoVO();
                return EntityUtils.GetEntityByCriteria(em, formaPagamento, ExpressionList.New(() => formaPagamento, () => formaPagamento.MeioPagamento),
                    DetachedCriteria.New(() => formaPagamento.MeioPagamento.Boleto == true, () => formaPagamento.Id == id));
            }
        }
        #endregion

        /// <summary>
        /// Runs the full scan in ContemAlgumMeioPagamento and keeps only the Vale flag; the other
        /// out variables exist only because the signature requires them.
        /// </summary>
        public static bool ContemMeioPagamentoVale()
        {
            bool contemCredito;
            bool contemDinheiro;
            bool contemCartao;
            bool contemPrazo;
            bool contemCheque;
            bool contemVale;
            bool contemBoleto;
            bool contemPix;
            bool contemDeposito;
            bool contemTroca;
            FinanceiroFormaPagamentoBusiness.ContemAlgumMeioPagamento(
                out contemDinheiro,
                out contemCartao,
                out contemPrazo,
                out contemCheque,
                out contemVale,
                out contemBoleto,
                out contemCredito,
                out contemPix,
                out contemDeposito,
                out contemTroca);

            return contemVale;
        }

        /// <summary>
        /// Returns true when at least one forma's meio is flagged Credito or Vale, using the same
        /// full scan.
        /// </summary>
        public static bool ContemMeioPagamentoValeOuCredito()
        {
            bool contemCredito;
            bool contemDinheiro;
            bool contemCartao;
            bool contemPrazo;
            bool contemCheque;
            bool contemVale;
            bool contemBoleto;
            bool contemPix;
            bool contemDeposito;
            bool contemTroca;
            FinanceiroFormaPagamentoBusiness.ContemAlgumMeioPagamento(
                out contemDinheiro,
                out contemCartao,
                out contemPrazo,
                out contemCheque,
                out contemCredito,
                out contemBoleto,
                out contemVale,
                out contemPix,
                out contemDeposito,
                out contemTroca);

            return contemCredito || contemVale;
        }

        /// <summary>
        /// Exposes six of the flags and discards Vale, Boleto, Deposito and Troca. The return value
        /// is still true when any of all ten flags is set, including the discarded ones.
        /// </summary>
        public static bool ContemAlgumMeioPagamentoNaoFiscal(
            out bool contemDinheiro,
            out bool contemCartao,
            out bool contemPrazo,
            out bool contemCheque,
            out bool contemCredito,
            out bool contemPix)
        {
            bool contemVale;
            bool contemBoleto;
            bool contemDeposito;
            bool contemTroca;
            return FinanceiroFormaPagamentoBusiness.ContemAlgumMeioPagamento(out contemDinheiro, out contemCartao, out contemPrazo, out contemCheque, out contemVale, out contemBoleto, out contemCredito, out contemPix, out contemDeposito, out contemTroca);
        }

        /// <summary>
        /// Discards only the Troca flag, but the returned value still counts Troca: a table holding
        /// only Troca formas returns true with every exposed flag false.
        /// </summary>
        public static bool ContemAlgumMeioPagamentoVenda(
            out bool contemDinheiro,
            out bool contemCartao,
            out bool contemPrazo,
            out bool contemCheque,
            out bool contemVale,
            out bool contemBoleto,
            out bool contemCredito,
            out bool contemPix,
            out bool contemDeposito)
        {
            bool contemTroca;
            return FinanceiroFormaPagamentoBusiness.ContemAlgumMeioPagamento(
                out contemDinheiro,
                out contemCartao,
                out contemPrazo,
                out contemCheque,
                out contemVale,
                out contemBoleto,
                out contemCredito,
                out contemPix,
                out contemDeposito,
                out contemTroca);
        }

        /// <summary>
        /// Loads every forma de pagamento with its MeioPagamento through EntityUtils.GetAll, with
        /// no entity manager passed in, and sets each flag when at least one forma's meio has it.
        /// All out parameters are assigned false first because C# requires every out parameter to
        /// be set before any return, including the early return below. Example: one Dinheiro forma
        /// and one Pix forma give contemDinheiro and contemPix true, the other eight false, and a
        /// result of true.
        /// </summary>
        public static bool ContemAlgumMeioPagamento(
            out bool contemDinheiro,
            out bool contemCartao,
            out bool contemPrazo,
            out bool contemCheque,
            out bool contemVale,
            out bool contemBoleto,
            out bool contemCredito,
            out bool contemPix,
            out bool contemDeposito,
            out bool contemTroca)
        {
            contemDinheiro = false;
            contemCartao = false;
            contemPrazo = false;
            contemCheque = false;
            contemVale = false;
            contemBoleto = false;
            contemCredito = false;
            contemPix = false;
            contemDeposito = false;
            contemTroca = false;
            FinanceiroFormaPagamentoVO formaPagamentoVO = new FinanceiroFormaPagamentoVO();
            IList<FinanceiroFormaPagamentoVO> entities = EntityUtils.GetAll(formaPagamentoVO, ExpressionList.New(() => formaPagamentoVO.MeioPagamento));

            // With an empty table every flag stays false and the method reports false.
            if (entities.Count == 0)
            {
                return false;
            }

            // Each Any walks the whole list again, so the list is traversed up to ten times.
            // f.MeioPagamento is read from the relation loaded through the expression list above.
            contemDinheiro = entities.Any(f => f.MeioPagamento.Dinheiro);
            contemCartao = entities.Any(f => f.MeioPagamento.Cartao);
            contemPrazo = entities.Any(f => f.MeioPagamento.Prazo);
            contemCheque = entities.Any(f => f.MeioPagamento.Cheque);
            contemVale = entities.Any(f => f.MeioPagamento.Vale);
            contemBoleto = entities.Any(f => f.MeioPagamento.Boleto);
            contemCredito = entities.Any(f => f.MeioPagamento.Credito);
            contemPix = entities.Any(f => f.MeioPagamento.Pix);
            contemDeposito = entities.Any(f => f.MeioPagamento.Deposito);
            contemTroca = entities.Any(f => f.MeioPagamento.Troca);
            // True when at least one flag is set; a forma whose meio has none of the ten flags
            // does not make the result true.
            return contemDinheiro || contemCartao || contemPrazo || contemCheque || contemVale || contemBoleto || contemCredito || contemPix || contemDeposito || contemTroca;
        }

        #region GetMeioPagamento
        public static FinanceiroMeioPagamentoVO GetMeioPagamentoVale()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return GetMeioPagamentoVale(em);
        }

        /// <summary>
        /// Queries the meio de pagamento table directly rather than going through a forma,
        /// selecting only Descricao and Vale, filtered on Vale and ordered by Id.
        /// </summary>
        public static FinanceiroMeioPagamentoVO GetMeioPagamentoVale(IEntityManager em)
        {
            var meioPagamentoVO = new FinanceiroMeioPagamentoVO();
            FinanceiroMeioPagamentoVO[] pagamentos = em.Query(meioPagamentoVO, ExpressionList.New(() => meioPagamentoVO.Descricao, () => meioPagamentoVO.Vale), DetachedCriteria.New(() => meioPagamentoVO.Vale == true), OrderBy.New(() => meioPagamentoVO.Id), 0, 1).ToArray<FinanceiroMeioPagamentoVO>();
            // Because an empty result throws here, the FirstOrDefault below always has a row to
            // return.
            if (pagamentos.Length == 0)
                throw new InvalidOperationException("Meio de pagamento 'Vale' não encontrado.");
            return pagamentos.FirstOrDefault();
        }

        /// <summary>
        /// Selects the whole meio entity by Id inside its own entity manager.
        /// </summary>
        public static FinanceiroMeioPagamentoVO GetMeioPagamentoById(double id)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
            {
                var meioPagamentoVO = new FinanceiroMeioPagamentoVO();
                return EntityUtils.GetEntityByCriteria(em, meioPagamentoVO, ExpressionList.New(() => meioPagamentoVO), DetachedCriteria.New(() => meioPagamentoVO.Id == id));
            }
        }
        #endregion

        /// <summary>
        /// Existence check: selects only Id from meios flagged Cartao, limits the query to one row,
        /// and returns what DataUtils.Any reports for that command.
        /// </summary>
        public static bool ContemMeioPagamentoCartao(IEntityManager em)
        {
            var meioPagamento = new FinanceiroMeioPagamentoVO();
            var command = em.Query(meioPagamento, ExpressionList.New(() => meioPagamento.Id), DetachedCriteria.New(() => meioPagamento.Cartao == true), 0, 1);
            return DataUtils.Any(em, command);
        }

        /// <summary>
        /// Uses the same debit criteria as GetFormaPagamentoCartaoDebitoPadrao, so the check and
        /// the lookup agree on what counts as a debit forma.
        /// </summary>
        public static bool ContemPlanoPagamentoCartaoDebito(IEntityManager em)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            var command = em.Query(formaPagamento, ExpressionList.New(() => formaPagamento.Id), FinanceiroFormaPagamentoBusiness.GetFormaPagamentoCartaoDebitoCriteria(formaPagamento), 0, 1);
            return DataUtils.Any(em, command);
        }

        /// <summary>
        /// Passes no installment count to the credit criteria, so any credit-card forma makes this
        /// true, matching the filter of GetFormaPagamentoCartaoCreditoPadrao.
        /// </summary>
        public static bool ContemPlanoPagamentoCartaoCredito(IEntityManager em)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            var command = em.Query(formaPagamento, ExpressionList.New(() => formaPagamento.Id), FinanceiroFormaPagamentoBusiness.GetFormaPagamentoCartaoCreditoCriteria(formaPagamento), 0, 1);
            return DataUtils.Any(em, command);
        }

        /// <summary>
        /// Builds the filter from expressions on the instance passed in; the callers in this class
        /// pass the same instance they give to em.Query or QueryCommand.Of. A null instance is
        /// replaced by a new one. The filter requires the meio's Cartao flag and the forma's
        /// IsCartaoCredito flag.
        /// </summary>
        public static DetachedCriteria GetFormaPagamentoCartaoCreditoCriteria(FinanceiroFormaPagamentoVO formaPagamento, int? parcelas = null)
        {
            formaPagamento = formaPagamento ?? new FinanceiroFormaPagamentoVO();
            var criteria = DetachedCriteria.New(() => formaPagamento.MeioPagamento.Cartao == true,
                                                () => formaPagamento.IsCartaoCredito == true);

            // The installment count only narrows the filter when it is positive: null, 0 or -1
            // leave every count allowed, while parcelas 3 adds QuantidadeParcelas == 3.
            if (parcelas.HasValue && parcelas.Value > 0)
                criteria.Add(() => formaPagamento.QuantidadeParcelas == parcelas.Value);

            return criteria;
        }

        /// <summary>
        /// Requires the meio's Cartao flag and the forma's IsCartaoDebito flag, with no installment
        /// filter; the instance parameter is optional here, unlike the credit builder.
        /// </summary>
        public static DetachedCriteria GetFormaPagamentoCartaoDebitoCriteria(FinanceiroFormaPagamentoVO formaPagamento = null)
        {
            formaPagamento = formaPagamento ?? new FinanceiroFormaPagamentoVO();
            var criteria = DetachedCriteria.New(() => formaPagamento.MeioPagamento.Cartao == true,
                                                () => formaPagamento.IsCartaoDebito == true);

            return criteria;
        }

        #region RedeCartao
        public static bool ContemRedeCartao()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
            {
                return ContemRedeCartao(em);
            }
        }

        /// <summary>
        /// Only tests whether any card network row exists, selecting just Id with 1 as the limit
        /// argument.
        /// </summary>
        public static bool ContemRedeCartao(IEntityManager em)
        {
            var redeCartao = new FinanceiroRedeCartaoVO();
            var command = em.Query(redeCartao, ExpressionList.New(() => redeCartao.Id), 1);
            return DataUtils.Any(em, command);
        }

        public static FinanceiroRedeCartaoVO GetRedeCartaoSeForUnica()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
            {
                return GetRedeCartaoSeForUnica(em);
            }
        }

        /// <summary>
        /// Same two-row test as the forma SeForUnica lookups: the network is returned only when
        /// exactly one exists, and null otherwise. Only Id and Descricao are in the selection list.
        /// </summary>
        public static FinanceiroRedeCartaoVO GetRedeCartaoSeForUnica(IEntityManager em)
        {
            var redeCartao = new FinanceiroRedeCartaoVO();
            var command = QueryCommand.Of(em, redeCartao)
                .Select(ExpressionList.New(() => redeCartao.Id,
                                           () => redeCartao.Descricao))
                .OrderBy(OrderBy.New(() => redeCartao.Id))
                .Max(2);

            FinanceiroRedeCartaoVO[] redes = command.ToArray<FinanceiroRedeCartaoVO>();

            if (redes.Length == 1)
            {
                return redes[0];
            }

            return null;
        }

        /// <summary>
        /// Returns the network with the first Id, with only Id selected. When there is none it
        /// returns null rather than throwing as the forma defaults do.
        /// </summary>
        public static FinanceiroRedeCartaoVO GetRedeCartaoPadrao(IEntityManager em)
        {
            var redeCartao = new FinanceiroRedeCartaoVO();
            FinanceiroRedeCartaoVO[] redeCartaoArr = em.Query(redeCartao, ExpressionList.New(() => redeCartao.Id), OrderBy.NewArray(() => redeCartao.Id), 1).ToArray<FinanceiroRedeCartaoVO>();

            return redeCartaoArr.FirstOrDefault();
        }
        #endregion

        #region Bandeira Cartão
        /// <summary>
        /// Same as GetRedeCartaoPadrao for card brands: the brand with the first Id with only Id
        /// selected, or null when the table is empty.
        /// </summary>
        public static FinanceiroBandeiraCartaoVO GetBandeiraCartaoPadrao(IEntityManager em)
        {
            var bandeiraCartao = new FinanceiroBandeiraCartaoVO();
            FinanceiroBandeiraCartaoVO[] bandeiraCartaoArr = em.Query(bandeiraCartao, ExpressionList.New(() => bandeiraCartao.Id), OrderBy.NewArray(() => bandeiraCartao.Id), 1).ToArray<FinanceiroBandeiraCartaoVO>();
            return bandeiraCartaoArr.FirstOrDefault();
        }

        public static FinanceiroBandeiraCartaoVO GetBandeiraCartaoSeForUnica()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
            {
                return GetBandeiraCartaoSeForUnica(em);
            }
        }

        /// <summary>
        /// Returns the brand only when exactly one exists, reading at most two rows with Id and
        /// Descricao selected.
        /// </summary>
        public static FinanceiroBandeiraCartaoVO GetBandeiraCartaoSeForUnica(IEntityManager em)
        {
            var bandeiraCartao = new FinanceiroBandeiraCartaoVO();
            var command = QueryCommand.Of(em, bandeiraCartao)
                .Select(ExpressionList.New(() => bandeiraCartao.Id,
                                           () => bandeiraCartao.Descricao))
                .OrderBy(OrderBy.New(() => bandeiraCartao.Id))
                .Max(2);

            FinanceiroBandeiraCartaoVO[] bandeiras = command.ToArray<FinanceiroBandeiraCartaoVO>();

            if (bandeiras.Length == 1)
            {
                return bandeiras[0];
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Runs four checks on one manager in a fixed order: network, card meio, debit plano, then
        /// credit plano. The first one that fails throws, so the message names only the first gap
        /// and the later checks are not run.
        /// </summary>
        public static void ChecarSeContemCadastrosNecessariosParaPagamentoEmCartao()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
            {
                if (!FinanceiroFormaPagamentoBusiness.ContemRedeCartao(em))
                {
                    throw new InvalidOperationException("Não foi encontrada nenhuma rede de cartão crédito/débito.");
                }
                if (!FinanceiroFormaPagamentoBusiness.ContemMeioPagamentoCartao(em))
                {
                    throw new InvalidOperationException("Não foi encontrado nenhum meio de pagamento para cartão crédito/débito.");
                }
                if (!FinanceiroFormaPagamentoBusiness.ContemPlanoPagamentoCartaoDebito(em))
                {
                    throw new InvalidOperationException("Não foi encontrado nenhum plano de pagamento para cartão débito.");
                }
                if (!FinanceiroFormaPagamentoBusiness.ContemPlanoPagamentoCartaoCredito(em))
                {
                    throw new InvalidOperationException("Não foi encontrado nenhum plano de pagamento para cartão crédito.");
                }
            }
        }

        /// <summary>
        /// Collects every card network whose Cnpj is empty, null or equal to the all-zero literal,
        /// adds one message line per network, and throws a single InvalidOperationException listing
        /// them all. It returns normally when no network matches.
        /// </summary>
        public static void ChecarSeContemRedeCartaoSemCnpj()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
            {
                var redeCartao = new FinanceiroRedeCartaoVO();
                var searchCriteria = DetachedCriteria.New();

                // A disjunction, so a network matching any one of the three Cnpj conditions is
                // included; it is then added to the criteria's conjunction.
                var junction = Restrictions.Disjunction();
                junction.Add(() => redeCartao.Cnpj == string.Empty);
                junction.Add(() => redeCartao.Cnpj == null);
                junction.Add(() => redeCartao.Cnpj == "00000000000000");

                searchCriteria.Conjunction.Add(junction);

                var command = QueryCommand.Of(em, redeCartao)
                    .Select(ExpressionList.New(() => redeCartao.Id,
                                               () => redeCartao.Descricao))
                    .Where(searchCriteria);

                FinanceiroRedeCartaoVO[] redesCartoes = command.ToArray<FinanceiroRedeCartaoVO>();

                StringBuilder errors = new StringBuilder();

                foreach (var item in redesCartoes)
                {
                    // Repeats the query's Cnpj test in memory before adding a message line for the
                    // network.
                    if (string.IsNullOrEmpty(item.Cnpj) || item.Cnpj == "00000000000000")
                    {
                        errors.AppendLine($"A rede de cartão '{item.Id}' ({item.Descricao}) não possui CNPJ cadastrado.");
                    }
                }

                // Throws only when at least one line was appended; the message holds one line per
                // network found.
                if (errors.Length > 0)
                {
                    throw new InvalidOperationException(errors.ToString());
                }
            }
        }
        /// <summary>
        /// Returns null when the forma is null or its Formula is null or empty. Otherwise it
        /// returns a new string with every '|' replaced by ';', so "30|60|90" becomes "30;60;90"
        /// and the forma itself is left unchanged.
        /// </summary>
        public static string FormatFormula(FinanceiroFormaPagamentoVO formaPagamento)
        {
            if (string.IsNullOrEmpty(formaPagamento?.Formula))
            {
                return null;
            }

            return formaPagamento.Formula.Replace('|', ';');
        }
    }
}
