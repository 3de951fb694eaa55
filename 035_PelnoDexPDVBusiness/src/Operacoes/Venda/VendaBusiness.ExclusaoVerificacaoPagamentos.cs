/*
 * Removes every payment record of a sale and undoes pricing changes on its items, and answers
 * whether a sale has payments of a given kind. The removal path starts at ExcluirVendaPagamentos,
 * which opens a transaction or uses the caller's entity manager. It then checks for payments or
 * pre-sale billing before calling ExcluirVendaPagamento. That method deletes payment child rows,
 * then the payments, restores wholesale quantities, resets promotional item prices and finally
 * clears the sale-level discount or surcharge. The Contem methods each select at most one payment
 * Id matching a criterion and report whether any row came back. Most come in pairs: one opens its
 * own entity manager, the other takes the caller's.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.Enums;
using PelnoDex.PDV.Business.Operacoes.PreVenda;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Resources;
using System;
using System.Data.Common;
using System.Linq;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Runs on the caller's entity manager and opens no transaction, so it relies on the caller
        /// to commit or roll back the deletes and item updates together. It returns only the value
        /// em.Delete gives for the payment rows themselves.
        /// </summary>
        private static int ExcluirVendaPagamento(IEntityManager em, VendaVO venda)
        {

            var vendaId = venda.Id;
            // These empty instances only serve as templates that the criteria lambdas refer to;
            // vendaId is copied into a local so the expressions compare against a plain value.
            var vendaPagamentoChequeParcelaVO = new VendaPagamentoChequeParcelaVO();
            var vendaPagamentoParcelaCartaoVO = new VendaPagamentoCartaoVO();
            var vendaPagamentoParcelaVO = new VendaPagamentoParcelaVO();
            var vendaPagamentoVO = new VendaPagamentoVO();
            var vendaItemVO = new VendaItemVO();

            using (new InvariantCultureScope())
            {
                // Cheque parcels, card rows and parcels reach the sale through VendaPagamento, so
                // they are removed first and the payment rows last.
                em.Delete(vendaPagamentoChequeParcelaVO, DetachedCriteria.New(() => vendaPagamentoChequeParcelaVO.VendaPagamento.Venda.Id == vendaId));

                em.Delete(vendaPagamentoParcelaCartaoVO, DetachedCriteria.New(() => vendaPagamentoParcelaCartaoVO.VendaPagamento.Venda.Id == vendaId));

                em.Delete(vendaPagamentoParcelaVO, DetachedCriteria.New(() => vendaPagamentoParcelaVO.VendaPagamento.Venda.Id == vendaId));

                // The counts from the three child deletes are discarded; only this one becomes the
                // method's result.
                var ret = em.Delete(vendaPagamentoVO, DetachedCriteria.New(() => vendaPagamentoVO.Venda.Id == vendaId));

                // Selects non-cancelled items with no discount or surcharge, a wholesale price
                // above zero and a wholesale quantity of zero. Each of these gets the product's
                // wholesale quantity back, e.g. PrecoAtacado 5.00, item QuantidadeAtacado 0 and
                // product QuantidadeAtacado 10 leaves the item at 10.
                var result = QueryCommand.Of(em, vendaItemVO).Select(
                    () => vendaItemVO.Id,
                    () => vendaItemVO.Produto.Id,
                    () => vendaItemVO.Produto.QuantidadeAtacado)
                    .Where(DetachedCriteria.New(() => vendaItemVO.Venda.Id == vendaId, () => vendaItemVO.Cancelado == false, () => vendaItemVO.DescontoValor == decimal.Zero, () => vendaItemVO.AcrescimoValor == decimal.Zero, () => vendaItemVO.PrecoAtacado > decimal.Zero, () => vendaItemVO.QuantidadeAtacado == decimal.Zero)).ToArray<VendaItemVO>();
                if (result.Length > 0)
                {
                    foreach (var vendaItem in result)
                    {
                        vendaItem.QuantidadeAtacado = vendaItem.Produto.QuantidadeAtacado;

                        // Only the QuantidadeAtacado column is written, so the other fields loaded
                        // by the projection are not touched.
                        em.Save(vendaItem, () => vendaItem.QuantidadeAtacado);
                    }
                }

                // A fresh template instance is used for the second query's criteria.
                vendaItemVO = new VendaItemVO();

                // Loads non-cancelled items flagged with an active promotion, including the tax
                // fields listed by GetVendaItemImpostoExpressionList. The Preco ==
                // PrecoNaoPromocional test is applied in memory after the fetch, not in the
                // database.
                result = (from i in em.GetAllArray(vendaItemVO, GetVendaItemImpostoExpressionList(vendaItemVO),
                    DetachedCriteria.New(() => vendaItemVO.Venda.Id == vendaId, () => vendaItemVO.Cancelado == false, () => vendaItemVO.IsPromocaoAtiva == true))
                          where i.Preco == i.PrecoNaoPromocional
                          select i).ToArray();

                if (result.Length > 0)
                {
                    foreach (var vendaItem in result)
                    {
                        // Discount values and price type are reset before the price is recomputed
                        // from PrecoVenda.
                        vendaItem.DescontoValor = decimal.Zero;

                        vendaItem.DescontoPercentual = decimal.Zero;

                        vendaItem.TipoPreco = TipoPrecoEnum.Normal;

                        vendaItem.Preco = vendaItem.PrecoVenda;

                        // For example, PrecoVenda 4.50 and Quantidade 3 give PrecoTotal 13.50.
                        vendaItem.PrecoTotal = vendaItem.Preco * vendaItem.Quantidade;

                        // Taxes are recalculated from the new PrecoTotal, with zero for both
                        // adjustment arguments and the sale's Modelo. This call comes before the
                        // save below.
                        CalcularGravarImpostosVendaItem(em, vendaItem, vendaItem.PrecoTotal, decimal.Zero, decimal.Zero, venda.Modelo, null);

                        // Only these five pricing columns are written by this save.
                        em.Save(vendaItem, () => vendaItem.DescontoValor, () => vendaItem.DescontoPercentual, () => vendaItem.TipoPreco, () => vendaItem.Preco, () => vendaItem.PrecoTotal);
                    }
                }

                // Runs after all item updates, so sale-level discount or surcharge handling sees
                // the reset item prices.
                ZerarDescontoOuAcrescimoVenda(em, venda);

                return ret;
            }

        }

        /// <summary>
        /// Owns its entity manager and transaction. Any exception from the removal rolls back every
        /// delete and update and is rethrown; the result is returned only after a commit.
        /// </summary>
        public static int ExcluirVendaPagamentos(VendaVO venda)
        {
            var ret = 0;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    ret = ExcluirVendaPagamentos(em, venda);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();

                    throw;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns 0 without touching the database when the sale or its Id is null. It also returns
        /// 0 when the sale has neither payments nor pre-sale billing; otherwise it returns the
        /// payment delete result.
        /// </summary>
        public static int ExcluirVendaPagamentos(IEntityManager em, VendaVO venda)
        {
            using (new InvariantCultureScope())
            {
                if (venda?.Id == null)
                {
                    return 0;
                }

                // Pre-sale billing alone is enough to run the removal, even when no payment row
                // exists, so the item and sale price resets still happen.
                if (ContemVendaPagamento(em, venda) || PreVendaBusiness.ContemPreVendaFaturamento(em, venda))
                {
                    return ExcluirVendaPagamento(em, venda);
                }

                return 0;
            }
        }

        /// <summary>
        /// Opens a short-lived entity manager for a single check; the null test here avoids
        /// creating one needlessly.
        /// </summary>
        public static bool ContemVendaPagamento(VendaVO venda)
        {
            if (venda?.Id == null)
            {
                return false;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemVendaPagamento(em, venda);
            }
        }

        /// <summary>
        /// The query selects only Id with offset 0 and limit 1, so at most one row is fetched no
        /// matter how many payments exist.
        /// </summary>
        public static bool ContemVendaPagamento(IEntityManager em, VendaVO venda)
        {
            if (venda?.Id == null)
            {
                return false;
            }

            var vendaPagamentoVO = new VendaPagamentoVO();

            var query = em.Query(vendaPagamentoVO,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(() => vendaPagamentoVO.Id),
                DetachedCriteria.New(() => vendaPagamentoVO.Venda.Id == venda.Id), 0, 1);

            return DataUtils.Any(em, query);
        }

        public static bool ContemVendaPagamentoPrazoOuBoleto(VendaVO venda)
        {
            if (venda?.Id == null)
            {
                return false;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemVendaPagamentoPrazoOuBoleto(em, venda);
            }
        }

        /// <summary>
        /// The criteria becomes: sale Id matches AND (means of payment is Prazo OR Boleto).
        /// </summary>
        public static bool ContemVendaPagamentoPrazoOuBoleto(IEntityManager em, VendaVO venda)
        {
            if (venda?.Id == null)
            {
                return false;
            }

            var vendaPagamentoVO = new VendaPagamentoVO();

            var disjunction = new Veltatec.Data.Framework.Criteria.Disjunction();
            disjunction.Add(() => vendaPagamentoVO.FormaPagamento.MeioPagamento.Prazo == true);
            disjunction.Add(() => vendaPagamentoVO.FormaPagamento.MeioPagamento.Boleto == true);

            var criteria = DetachedCriteria.New(() => vendaPagamentoVO.Venda.Id == venda.Id);
            // The disjunction is nested inside the criteria's conjunction, so the OR is grouped
            // rather than joined to the Id test.
            criteria.Conjunction.Add(disjunction);

            var query = em.Query(vendaPagamentoVO,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(() => vendaPagamentoVO.Id),
                criteria, 0, 1);

            return DataUtils.Any(em, query);
        }

        public static bool ContemVendaPagamentoPrazo(VendaVO venda)
        {
            if (venda?.Id == null)
            {
                return false;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemVendaPagamentoPrazo(em, venda);
            }
        }

        /// <summary>
        /// Max(1) limits the result to one row, the same way the offset and limit do in the
        /// em.Query variants.
        /// </summary>
        public static bool ContemVendaPagamentoPrazo(IEntityManager em, VendaVO venda)
        {
            if (venda?.Id == null)
            {
                return false;
            }

            var vendaPagamentoVO = new VendaPagamentoVO();

            var query = QueryCommand.Of(em, vendaPagamentoVO).Select(() => vendaPagamentoVO.Id).
                Where(DetachedCriteria.New(() => vendaPagamentoVO.Venda.Id == venda.Id, () => vendaPagamentoVO.FormaPagamento.MeioPagamento.Prazo == true)).Max(1);

            return DataUtils.Any(em, query);
        }

        public static bool ContemVendaPagamentoBoleto(IEntityManager em, VendaVO venda)
        {
            if (venda?.Id == null)
            {
                return false;
            }

            var vendaPagamentoVO = new VendaPagamentoVO();

            var query = QueryCommand.Of(em, vendaPagamentoVO).Select(() => vendaPagamentoVO.Id).
                Where(DetachedCriteria.New(() => vendaPagamentoVO.Venda.Id == venda.Id, () => vendaPagamentoVO.FormaPagamento.MeioPagamento.Boleto == true)).Max(1);

            return DataUtils.Any(em, query);
        }

        public static bool ContemVendaPagamentoPix(VendaVO venda)
        {
            if (venda?.Id == null)
            {
                return false;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemVendaPagamentoPix(em, venda);
            }
        }

        /// <summary>
        /// Reads from the VendaPagamentoPixVW view and filters only by sale Id, with no
        /// means-of-payment flag.
        /// </summary>
        public static bool ContemVendaPagamentoPix(IEntityManager em, VendaVO venda)
        {
            if (venda?.Id == null)
            {
                return false;
            }

            var vendaPagamentoVO = new VendaPagamentoPixVW();

            var query = QueryCommand.Of(em, vendaPagamentoVO).Select(() => vendaPagamentoVO.Id).
                Where(DetachedCriteria.New(() => vendaPagamentoVO.Venda.Id == venda.Id)).Max(1);

            return DataUtils.Any(em, query);
        }

        public static bool ContemVendaPagamentoDeposito(IEntityManager em, VendaVO venda)
        {
            if (venda?.Id == null)
            {
                return false;
            }

            var vendaPagamentoVO = new VendaPagamentoVO();

            var query = QueryCommand.Of(em, vendaPagamentoVO).Select(() => vendaPagamentoVO.Id).
                Where(DetachedCriteria.New(() => vendaPagamentoVO.Venda.Id == venda.Id, () => vendaPagamentoVO.FormaPagamento.MeioPagamento.Deposito == true)).Max(1);

            return DataUtils.Any(em, query);
        }

        /// <summary>
        /// Reports whether the sale has a TEF card payment, and through the out flags, whether its
        /// first and second receipt copies hold image text.
        /// </summary>
        public static bool ContemVendaPagamentoTef(IEntityManager em, VendaVO venda, out bool contem1aVia, out bool contem2aVia)
        {
            // Both out parameters are set before any early return, as C# requires on every exit
            // path.
            contem1aVia = false;

            contem2aVia = false;

            using (new InvariantCultureScope())
            {
                if (venda?.Id == null)
                {
                    return false;
                }

                var ret = false;

                var vendaPagamentoCartaoVO = new VendaPagamentoCartaoVO();

                // Builds SQL text selecting both receipt image columns for TEF card rows of this
                // sale.
                string query = EntityUtils.GetSelectQuery(em, vendaPagamentoCartaoVO,
                    ExpressionList.New(() => vendaPagamentoCartaoVO.ImagemComprovante1aVia, () => vendaPagamentoCartaoVO.ImagemComprovante2aVia),
                    DetachedCriteria.New(() => vendaPagamentoCartaoVO.VendaPagamento.Venda.Id == venda.Id, () => vendaPagamentoCartaoVO.IsTef == true));

                string imagemComprovante1aVia = null, imagemComprovante2aVia = null;

                using (DbDataReader reader = em.GetDataReader(query))
                {
                    // Only the first row returned is read; any further TEF rows of the same sale
                    // are ignored.
                    if (reader.HasRows && reader.Read())
                    {
                        ret = true;

                        // Convert.ToString turns a database null into an empty string, so a null
                        // column ends up as an absent copy below.
                        imagemComprovante1aVia = Convert.ToString(reader[0]);

                        imagemComprovante2aVia = Convert.ToString(reader[1]);
                    }
                }

                // With no matching row the strings stay null and both flags stay false, while the
                // method returns false.
                contem1aVia = !string.IsNullOrEmpty(imagemComprovante1aVia);

                contem2aVia = !string.IsNullOrEmpty(imagemComprovante2aVia);

                return ret;
            }
        }

        /// <summary>
        /// Opens its own entity manager and delegates to the overload that takes one.
        /// </summary>
        public static bool ContemVendaPagamentoCartao(VendaVO venda)
        {
            if (venda?.Id == null)
            {
                return false;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemVendaPagamentoCartao(em, venda);
            }
        }
    }
}
