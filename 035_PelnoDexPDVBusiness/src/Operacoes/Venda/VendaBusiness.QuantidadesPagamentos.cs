/*
 * Answers read-only questions about a stored sale: whether it carries wholesale-price or Scanntech
 * promotion discounts, how much item quantity or how many item rows it has, and which of its
 * payments match given payment-method and change rules. Most queries come in pairs: the overload
 * without an entity manager opens one through EntityManagerHelper, disposes it when done and
 * delegates to the overload taking an IEntityManager, so callers already holding a manager can
 * reuse it. Methods taking a sale first reject a null sale or one without an Id, returning false,
 * zero or an empty array before any query.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Cadastros.Promocao;
using PelnoDex.PDV.Business.Enums;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Shortcut for callers that only need the flag; the wholesale discount total is discarded.
        /// </summary>
        public static Boolean ContemDescontoPrecoAtacado(IEntityManager em, VendaVO venda)
        {
            return ContemDescontoPrecoAtacado(em, venda, out _);
        }

        /// <summary>
        /// Runs the stored procedure SpOpr_HasVendaItemPrecoAtacado for the sale and reads one row:
        /// HasPrecoAtacado becomes the return value and DescontoTotal the out total.
        /// </summary>
        public static Boolean ContemDescontoPrecoAtacado(IEntityManager em, VendaVO venda, out Decimal descontoPrecoAtacadoTotal)
        {
            // Set before the guard so the out value is defined on every exit path, including the
            // early return.
            descontoPrecoAtacadoTotal = 0;

            if (venda == null || !venda.Id.HasValue)
                return false;

            var parms = new List<System.Data.Common.DbParameter>();
            DataUtils.AddInputParameter(parms, em, "@pVendaId", DbType.Double, venda.Id.Value);

            Boolean retorno = false;
            using (var reader = DataUtils.ExecuteProcedureReader(em, "SpOpr_HasVendaItemPrecoAtacado", parms))
            {
                // Only the first row is read and any further rows are ignored. With no row both
                // results keep their defaults, false and 0.
                if (reader.HasRows && reader.Read())
                {
                    Object valorHas = reader["HasPrecoAtacado"];
                    Object valorTotal = reader["DescontoTotal"];

                    // Each column is checked for DBNull separately, so a row with a null flag but
                    // a total of 12.50 returns false while still reporting 12.50.
                    if (valorHas != DBNull.Value)
                    {
                        retorno = Convert.ToBoolean(valorHas);
                    }
                    if (valorTotal != DBNull.Value)
                    {
                        descontoPrecoAtacadoTotal = Convert.ToDecimal(valorTotal);
                    }
                }
            }

            return retorno;
        }

        public static Boolean ContemDescontoPromocaoScanntech(VendaVO venda)
        {
            // The manager created here lives only for the delegated call and is disposed by the
            // using block afterwards.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return ContemDescontoPromocaoScanntech(em, venda);
            }
        }

        /// <summary>
        /// Returns true only when the Scanntech promotion total for the sale is strictly greater
        /// than zero; a total of 0 or below counts as no discount.
        /// </summary>
        public static Boolean ContemDescontoPromocaoScanntech(IEntityManager em, VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
                return false;

            var total = PromocaoBusiness.GetDescontoPromocaoScanntechValorTotal(em, venda);

            return total > 0;
        }

        public static Decimal GetQuantidadeTotalItemByProduto(VendaVO venda, ProdutoVO produto)
        {
            if (venda == null || !venda.Id.HasValue || produto == null)
                return 0;

            // The null and Id guard is repeated here so no entity manager is opened for input that
            // cannot match.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetQuantidadeTotalItemByProduto(em, venda, produto);
            }
        }

        /// <summary>
        /// Sums Quantidade over VendaItemVW rows matching both the sale Id and the product Id; for
        /// example, rows of 1.5 and 2 for the same product give 3.5.
        /// </summary>
        public static Decimal GetQuantidadeTotalItemByProduto(IEntityManager em, VendaVO venda, ProdutoVO produto)
        {
            if (venda == null || !venda.Id.HasValue || produto == null)
                return 0;

            var vendaItemVW = new VendaItemVW();
            // The new VendaItemVW is only referenced by the lambdas to name the summed column and
            // the filter paths.
            var valor = EntityUtils.GetSumValue<Decimal>(em, vendaItemVW, () => vendaItemVW.Quantidade, DetachedCriteria.New(() => vendaItemVW.Venda.Id == venda.Id, () => vendaItemVW.Produto.Id == produto.Id));
            return valor;
        }

        public static Decimal GetQuantidadeTotalItens(VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
                return 0;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetQuantidadeTotalItens(em, venda);
            }
        }

        /// <summary>
        /// Same sum as the per-product overload but filtered by sale only, so it adds quantities
        /// across every product in the sale.
        /// </summary>
        public static Decimal GetQuantidadeTotalItens(IEntityManager em, VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
                return 0;

            var vendaItemVW = new VendaItemVW();
            var valor = EntityUtils.GetSumValue<Decimal>(em, vendaItemVW, () => vendaItemVW.Quantidade, DetachedCriteria.New(() => vendaItemVW.Venda.Id == venda.Id));
            return valor;
        }

        public static Decimal GetTotalRegistrosVendaItens(VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
                return 0;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetTotalRegistrosVendaItens(em, venda);
            }
        }

        /// <summary>
        /// Counts item rows rather than summing quantity: three rows of quantity 2 give 3 here but
        /// 6 from GetQuantidadeTotalItens. The integer count is returned as Decimal.
        /// </summary>
        public static Decimal GetTotalRegistrosVendaItens(IEntityManager em, VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
                return 0;

            var vendaItemVW = new VendaItemVW();
            return EntityUtils.GetCountValue(em, vendaItemVW, DetachedCriteria.New(() => vendaItemVW.Venda.Id == venda.Id));
        }

        /// <summary>
        /// Counts installment rows whose payment matches this payment's Id, its sale Id and its
        /// payment form Id, all three at once. Unlike the sale-based queries, it has no guard on
        /// its input.
        /// </summary>
        public static Int32 GetQuantidadeParcelasVendaPagamento(IEntityManager em, VendaPagamentoVO vendaPagamento)
        {
            var vendaPagamentoParcela = new VendaPagamentoParcelaVO();
            Int32 retorno = EntityUtils.GetCountValue(em, vendaPagamentoParcela, DetachedCriteria.New(() => vendaPagamentoParcela.VendaPagamento.Id == vendaPagamento.Id, () => vendaPagamentoParcela.VendaPagamento.Venda.Id == vendaPagamento.Venda.Id, () => vendaPagamentoParcela.VendaPagamento.FormaPagamento.Id == vendaPagamento.FormaPagamento.Id));
            return retorno;
        }

        /// <summary>
        /// Returns the sale's payments whose PagamentoConcretizado is false, ordered by Sequencia.
        /// It queries with its own manager directly instead of delegating to an overload, and
        /// passes expressionsUsed through unchanged.
        /// </summary>
        public static IList<VendaPagamentoVO> GetVendaPagamentoCollectionNaoConcretizado(VendaVO venda, IEnumerable<Expression<Func<Object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return new VendaPagamentoVO[] { };

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                var vendaPagamento = new VendaPagamentoVO();
                var collection = em.GetAllArray<VendaPagamentoVO>(vendaPagamento, OrderBy.New(() => vendaPagamento.Sequencia), expressionsUsed, DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id, () => vendaPagamento.PagamentoConcretizado == false));
                return collection;
            }
        }

        public static IList<VendaPagamentoVO> GetVendaPagamentoCollection(VendaVO venda, IEnumerable<Expression<Func<Object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return new VendaPagamentoVO[] { };

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                var collection = GetVendaPagamentoCollection(em, venda, expressionsUsed);
                return collection;
            }
        }

        /// <summary>
        /// Returns every payment of the sale ordered by Sequencia; expressionsUsed is passed to
        /// GetAllArray as given.
        /// </summary>
        public static IList<VendaPagamentoVO> GetVendaPagamentoCollection(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<Object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return new VendaPagamentoVO[] { };

            var vendaPagamento = new VendaPagamentoVO();
            var collection = em.GetAllArray<VendaPagamentoVO>(vendaPagamento, OrderBy.New(() => vendaPagamento.Sequencia), expressionsUsed, DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id));
            return collection;
        }

        public static IList<VendaPagamentoVO> GetVendaPagamentoPrazoCollection(VendaVO venda, IEnumerable<Expression<Func<Object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return new VendaPagamentoVO[] { };

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                var collection = GetVendaPagamentoPrazoCollection(em, venda, expressionsUsed);
                return collection;
            }
        }

        /// <summary>
        /// Selects the sale's payments that have a client set and whose payment form's meio has the
        /// Prazo flag. No ordering is applied here, unlike the general payment collections.
        /// </summary>
        public static IList<VendaPagamentoVO> GetVendaPagamentoPrazoCollection(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<Object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return new VendaPagamentoVO[] { };

            var vendaPagamento = new VendaPagamentoVO();
            // When expressionsUsed is null, a default column list is loaded instead: payment,
            // form, sale and client Ids plus the sale total, Valor and ValorIntegral.
            var collection = em.GetAllArray<VendaPagamentoVO>(vendaPagamento, expressionsUsed ?? ExpressionList.New(() => vendaPagamento.Id, () => vendaPagamento.FormaPagamento.Id, () => vendaPagamento.Venda.Id, () => vendaPagamento.Venda.ValorTotal, () => vendaPagamento.Cliente.Id, () => vendaPagamento.Valor, () => vendaPagamento.ValorIntegral), DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id, () => vendaPagamento.Cliente.Id != null, () => vendaPagamento.FormaPagamento.MeioPagamento.Prazo == true));
            return collection;
        }

        /// <summary>
        /// A payment qualifies only when the sale matches, its change meio has the Vale flag, and
        /// its payment form's meio has at least one of the five flags Vale, Cheque, Prazo, Cartao
        /// or Dinheiro.
        /// </summary>
        public static IList<VendaPagamentoVO> GetVendaPagamentoTrocoValeCollection(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<Object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return new VendaPagamentoVO[] { };

            var vendaPagamento = new VendaPagamentoVO();

            var criteria = DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id, () => vendaPagamento.MeioPagamentoTroco.Vale == true);

            // The disjunction ORs the five flags together; adding it to the criteria's conjunction
            // ANDs that group with the sale and change conditions.
            var disjunction = Restrictions.Disjunction();
            disjunction.Add(() => vendaPagamento.FormaPagamento.MeioPagamento.Vale == true);
            disjunction.Add(() => vendaPagamento.FormaPagamento.MeioPagamento.Cheque == true);
            disjunction.Add(() => vendaPagamento.FormaPagamento.MeioPagamento.Prazo == true);
            disjunction.Add(() => vendaPagamento.FormaPagamento.MeioPagamento.Cartao == true);
            disjunction.Add(() => vendaPagamento.FormaPagamento.MeioPagamento.Dinheiro == true);
            criteria.Conjunction.Add(disjunction);

            // The default column list adds the sale's operator Id and name and its date and time
            // to the payment and total fields.
            var collection = em.GetAllArray<VendaPagamentoVO>(vendaPagamento, expressionsUsed ?? ExpressionList.New(() => vendaPagamento.Id, () => vendaPagamento.FormaPagamento.Id, () => vendaPagamento.Venda.Id, () => vendaPagamento.Venda.Operador.Id, () => vendaPagamento.Venda.Operador.Nome, () => vendaPagamento.Venda.DataHora, () => vendaPagamento.Venda.ValorTotal, () => vendaPagamento.Valor, () => vendaPagamento.ValorIntegral), criteria);
            return collection;
        }

        /// <summary>
        /// A payment qualifies when its change meio has the Credito flag, ValorIntegral is greater
        /// than Valor, and its form's meio is Credito, Cheque or Prazo.
        /// </summary>
        public static IList<VendaPagamentoVO> GetVendaPagamentoTrocoCreditoCollection(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<Object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return new VendaPagamentoVO[] { };

            var vendaPagamento = new VendaPagamentoVO();

            // GtProperty compares two columns of the same row: ValorIntegral 100 and Valor 80 are
            // included, while equal values such as 80 and 80 are excluded.
            var criteria = DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id, () => vendaPagamento.MeioPagamentoTroco.Credito == true, () => RestrictionExtensions.GtProperty(vendaPagamento.ValorIntegral, vendaPagamento.Valor));

            var disjunction = Restrictions.Disjunction();
            disjunction.Add(() => vendaPagamento.FormaPagamento.MeioPagamento.Credito == true);
            disjunction.Add(() => vendaPagamento.FormaPagamento.MeioPagamento.Cheque == true);
            disjunction.Add(() => vendaPagamento.FormaPagamento.MeioPagamento.Prazo == true);
            criteria.Conjunction.Add(disjunction);

            // The default column list also loads the client's Id and NomeRazao, alongside the
            // operator, date and value fields used by the Vale query.
            var collection = em.GetAllArray<VendaPagamentoVO>(vendaPagamento, expressionsUsed ?? ExpressionList.New(() => vendaPagamento.Id, () => vendaPagamento.FormaPagamento.Id, () => vendaPagamento.Cliente.Id, () => vendaPagamento.Cliente.NomeRazao, () => vendaPagamento.Venda.Id, () => vendaPagamento.Venda.Operador.Id, () => vendaPagamento.Venda.Operador.Nome, () => vendaPagamento.Venda.DataHora, () => vendaPagamento.Venda.ValorTotal, () => vendaPagamento.Valor, () => vendaPagamento.ValorIntegral), criteria);
            return collection;
        }
    }
}
