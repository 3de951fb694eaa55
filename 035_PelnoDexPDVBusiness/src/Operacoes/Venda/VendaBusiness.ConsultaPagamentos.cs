/*
 * Reads the payment records of a sale, split by means of payment (boleto, credit, Pix, deposit,
 * TEF and non-TEF card, cheque installments and installments), and totals the full value per
 * client. Each query builds an empty entity as a template and a list of property expressions that
 * picks the columns to load. It also builds a DetachedCriteria filter, then hands all three to the
 * entity manager's GetAllArray, GetAllList or GetSumValue. Overloads without an IEntityManager
 * open one for PdvEntity in a using block and delegate to the overload that takes one, so the
 * manager is disposed when the call returns. Most methods return an empty array without querying
 * when the sale is null or has no Id, and a caller's own expression list replaces the default
 * column list.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Resources.Utils;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Loads the boleto payments of a sale by filtering on the sale id and on
        /// MeioPagamento.Boleto being true. The default columns cover the payment, its form and
        /// means, the operator's id, name and register, and ValorIntegral.
        /// </summary>
        public static IList<VendaPagamentoVO> GetVendaPagamentoBoletoCollection(IEntityManager em, VendaVO venda,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            // A sale that has not been saved yet has no Id to filter on, so an empty array is
            // returned instead of running a query.
            if (venda == null || !venda.Id.HasValue) { return new VendaPagamentoVO[0]; }
            // The template is only read through lambdas, which name property paths such as
            // Venda.Operador.Nome for the column list and the filter.
            var vendaPagamento = new VendaPagamentoVO();
            expressionsUsed = expressionsUsed ?? ExpressionList.New(() => vendaPagamento.Id, () => vendaPagamento.FormaPagamento.Id, () => vendaPagamento.FormaPagamento.MeioPagamento, () => vendaPagamento.Venda.Id, () => vendaPagamento.Venda.Operador.Id, () => vendaPagamento.Venda.Operador.Nome, () => vendaPagamento.Venda.Operador.Registradora.Id, () => vendaPagamento.ValorIntegral);
            return em.GetAllArray<VendaPagamentoVO>(vendaPagamento, expressionsUsed, DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id, () => vendaPagamento.FormaPagamento.MeioPagamento.Boleto == true));
        }
        /// <summary>
        /// Loads the credit payments of a sale, filtering on the sale id and on
        /// MeioPagamento.Credito being true.
        /// </summary>
        public static IList<VendaPagamentoVO> GetVendaPagamentoCreditoCollection(IEntityManager em, VendaVO venda,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue) { return new VendaPagamentoVO[0]; }
            var vendaPagamentoVO = new VendaPagamentoVO();
            var detachedCriteria = DetachedCriteria.New(() => vendaPagamentoVO.Venda.Id == venda.Id, () => vendaPagamentoVO.FormaPagamento.MeioPagamento.Credito == true);
            // This default list is wider than the boleto one: it adds the sale's DataHora and
            // ValorTotal, the payment's Cliente.Id and Valor, next to ValorIntegral.
            expressionsUsed = expressionsUsed ?? ExpressionList.New(() => vendaPagamentoVO.Id, () => vendaPagamentoVO.FormaPagamento.Id, () => vendaPagamentoVO.FormaPagamento.MeioPagamento, () => vendaPagamentoVO.Venda.Id, () => vendaPagamentoVO.Venda.Operador.Id, () => vendaPagamentoVO.Venda.Operador.Nome, () => vendaPagamentoVO.Venda.Operador.Registradora.Id,
                () => vendaPagamentoVO.Venda.DataHora, () => vendaPagamentoVO.Venda.ValorTotal, () => vendaPagamentoVO.Cliente.Id, () => vendaPagamentoVO.Valor, () => vendaPagamentoVO.ValorIntegral);
            return em.GetAllArray<VendaPagamentoVO>(vendaPagamentoVO, expressionsUsed, detachedCriteria);
        }
        /// <summary>
        /// Loads the Pix payments of a sale through the VendaPagamentoPixVW type. The sale id is
        /// the only filter here, with no condition on the means of payment.
        /// </summary>
        public static IList<VendaPagamentoVO> GetVendaPagamentoPixCollection(IEntityManager em, VendaVO venda,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue) { return new VendaPagamentoVO[0]; }
            var vendaPagamentoVO = new VendaPagamentoPixVW();
            // Default columns end with Valor rather than ValorIntegral.
            expressionsUsed = expressionsUsed ?? ExpressionList.New(() => vendaPagamentoVO.Id, () => vendaPagamentoVO.FormaPagamento.Id, () => vendaPagamentoVO.FormaPagamento.MeioPagamento, () => vendaPagamentoVO.Venda.Id, () => vendaPagamentoVO.Venda.Operador.Id, () => vendaPagamentoVO.Venda.Operador.Nome, () => vendaPagamentoVO.Venda.Operador.Registradora.Id, () => vendaPagamentoVO.Valor);
            return em.GetAllArray<VendaPagamentoPixVW>(vendaPagamentoVO, expressionsUsed, DetachedCriteria.New(() => vendaPagamentoVO.Venda.Id == venda.Id));
        }
        /// <summary>
        /// Returns the Pix payments of a sale that still have to be handled online. It opens its
        /// own manager and has no column parameter. It always loads the amount, the Pix identifiers
        /// and the bank account's Pix API key and client and account ids.
        /// </summary>
        public static IList<VendaPagamentoVO> GetVendaPagamentoPixOnLineNaoEstornadoCollection(VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue) { return new VendaPagamentoVO[0]; }
            using (var em = EntityManagerHelper.CreateEntityManager(typeof (PdvEntity)))
            {
                var vendaPagamentoVO = new VendaPagamentoPixVW();
                // Rows already marked IsPixEstornado, or with no IdePix, are filtered out. The
                // result only holds payments that carry a Pix id and have not been reversed.
                return em.GetAllArray<VendaPagamentoPixVW>(vendaPagamentoVO, ExpressionList.New(() => vendaPagamentoVO.Valor, () => vendaPagamentoVO.IdePix, () => vendaPagamentoVO.EndToEndIdPix, () => vendaPagamentoVO.ContaBancaria.Id, () => vendaPagamentoVO.ContaBancaria.ChavePixApi, () => vendaPagamentoVO.ContaBancaria.IdeClientPixApi, () => vendaPagamentoVO.ContaBancaria.IdeAccountPixApi),
                    DetachedCriteria.New(() => vendaPagamentoVO.Venda.Id == venda.Id, () => vendaPagamentoVO.IsPixEstornado == false, () => vendaPagamentoVO.IdePix != null));
            }
        }
        /// <summary>
        /// Loads the deposit payments of a sale, filtering on the sale id and on
        /// MeioPagamento.Deposito being true. The default columns end with Valor.
        /// </summary>
        public static IList<VendaPagamentoVO> GetVendaPagamentoDepositoCollection(IEntityManager em, VendaVO venda,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue) { return new VendaPagamentoVO[0]; }
            var vendaPagamentoVO = new VendaPagamentoVO();
            var detachedCriteria = DetachedCriteria.New(() => vendaPagamentoVO.Venda.Id == venda.Id, () => vendaPagamentoVO.FormaPagamento.MeioPagamento.Deposito == true);
            expressionsUsed = expressionsUsed ?? ExpressionList.New(() => vendaPagamentoVO.Id, () => vendaPagamentoVO.FormaPagamento.Id, () => vendaPagamentoVO.FormaPagamento.MeioPagamento, () => vendaPagamentoVO.Venda.Id, () => vendaPagamentoVO.Venda.Operador.Id, () => vendaPagamentoVO.Venda.Operador.Nome, () => vendaPagamentoVO.Venda.Operador.Registradora.Id,
                                                                    () => vendaPagamentoVO.Valor);
            return em.GetAllArray<VendaPagamentoVO>(vendaPagamentoVO, expressionsUsed, detachedCriteria);
        }
        /// <summary>
        /// Convenience overload that opens a PdvEntity manager for the duration of the query.
        /// </summary>
        public static IList<VendaPagamentoCartaoVO> GetVendaPagamentoTefCollection(VendaVO venda,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            // The guard runs before the manager is created, so an unsaved sale opens no
            // connection.
            if (venda == null || !venda.Id.HasValue) { return new VendaPagamentoCartaoVO[0]; }
            using (var em = EntityManagerHelper.CreateEntityManager(typeof (PdvEntity)))
            {
                return GetVendaPagamentoTefCollection(em, venda, expressionsUsed);
            }
        }
        /// <summary>
        /// Loads the TEF card rows of a sale. The sale is reached through VendaPagamento.Venda.Id,
        /// because card rows hang off a payment. The caller's expression list is passed through as
        /// given, even when null, since this method has no default column list.
        /// </summary>
        public static IList<VendaPagamentoCartaoVO> GetVendaPagamentoTefCollection(IEntityManager em, VendaVO venda,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            if (venda == null || !venda.Id.HasValue) { return new VendaPagamentoCartaoVO[0]; }
            var vendaPagamentoCartaoVO = new VendaPagamentoCartaoVO();
            return em.GetAllArray<VendaPagamentoCartaoVO>(vendaPagamentoCartaoVO, expressionsUsed, DetachedCriteria.New(() => vendaPagamentoCartaoVO.VendaPagamento.Venda.Id == venda.Id, () => vendaPagamentoCartaoVO.IsTef == true));
        }
        /// <summary>
        /// Loads the non-TEF card rows of one payment. The payment id, its sale id and its
        /// form-of-payment id must all match. With no null check here, callers pass a payment whose
        /// Venda and FormaPagamento are set.
        /// </summary>
        public static IList<VendaPagamentoCartaoVO> GetVendaPagamentoCartaoCollection(IEntityManager em, VendaPagamentoVO vendaPagamento,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            var vendaPagamentoCartaoVO = new VendaPagamentoCartaoVO();
            return em.GetAllArray<VendaPagamentoCartaoVO>(vendaPagamentoCartaoVO, expressionsUsed, DetachedCriteria.New(() => vendaPagamentoCartaoVO.VendaPagamento.Id == vendaPagamento.Id,
                                                                        () => vendaPagamentoCartaoVO.VendaPagamento.Venda.Id == vendaPagamento.Venda.Id,
                                                                        () => vendaPagamentoCartaoVO.VendaPagamento.FormaPagamento.Id == vendaPagamento.FormaPagamento.Id,
                                                                        () => vendaPagamentoCartaoVO.IsTef == false));
        }
        /// <summary>
        /// Loads the cheque installments of one payment, matched on the same three keys as the card
        /// rows but with no TEF condition.
        /// </summary>
        public static IList<VendaPagamentoChequeParcelaVO> GetVendaPagamentoChequeParcelaCollection(IEntityManager em, VendaPagamentoVO vendaPagamento,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            var vendaPagamentoChequeParcelaVO = new VendaPagamentoChequeParcelaVO();
            return em.GetAllArray<VendaPagamentoChequeParcelaVO>(vendaPagamentoChequeParcelaVO, expressionsUsed, DetachedCriteria.New(() => vendaPagamentoChequeParcelaVO.VendaPagamento.Id == vendaPagamento.Id,
                                                                        () => vendaPagamentoChequeParcelaVO.VendaPagamento.Venda.Id == vendaPagamento.Venda.Id,
                                                                        () => vendaPagamentoChequeParcelaVO.VendaPagamento.FormaPagamento.Id == vendaPagamento.FormaPagamento.Id));
        }
        /// <summary>
        /// Opens a PdvEntity manager and delegates to the overload that takes one, which works out
        /// the pending credit value for the client id given as a double.
        /// </summary>
        public static decimal GetVendaPagamentoCreditoUsadoPendenteValor(double clienteId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof (PdvEntity)))
            {
                return GetVendaPagamentoCreditoUsadoPendenteValor(em, clienteId);
            }
        }
        /// <summary>
        /// Loads the installments of one payment. It returns an empty array before opening a
        /// manager when the payment, its sale or the sale id is missing.
        /// </summary>
        public static IList<VendaPagamentoParcelaVO> GetVendaPagamentoParcelaCollection(VendaPagamentoVO vendaPagamento,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (vendaPagamento == null || vendaPagamento.Venda == null || !vendaPagamento.Venda.Id.HasValue)
                return new VendaPagamentoParcelaVO[0];
            using (var em = EntityManagerHelper.CreateEntityManager(typeof (PdvEntity)))
            {
                return GetVendaPagamentoParcelaCollection(em, vendaPagamento, expressions);
            }
        }
        /// <summary>
        /// This overload does not check its input, so the payment and its Venda and FormaPagamento
        /// must be set. By default it loads each installment's Parcela, Emissao, Vencimento and
        /// Valor.
        /// </summary>
        public static IList<VendaPagamentoParcelaVO> GetVendaPagamentoParcelaCollection(IEntityManager em, VendaPagamentoVO vendaPagamento,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var vendaPagamentoParcelaVO = new VendaPagamentoParcelaVO();
            expressions = expressions ?? ExpressionList.New(() => vendaPagamentoParcelaVO.Parcela, () => vendaPagamentoParcelaVO.Emissao, () => vendaPagamentoParcelaVO.Vencimento, () => vendaPagamentoParcelaVO.Valor);
            return
                em.GetAllArray<VendaPagamentoParcelaVO>(vendaPagamentoParcelaVO, expressions,
                    DetachedCriteria.New(() => vendaPagamentoParcelaVO.VendaPagamento.Id == vendaPagamento.Id,
                        () => vendaPagamentoParcelaVO.VendaPagamento.Venda.Id == vendaPagamento.Venda.Id,
                        () => vendaPagamentoParcelaVO.VendaPagamento.FormaPagamento.Id == vendaPagamento.FormaPagamento.Id));
        }
        /// <summary>
        /// Loads the installments of every payment of a sale, not of a single payment, filtering
        /// only on the sale id.
        /// </summary>
        public static IList<VendaPagamentoParcelaVO> GetVendaPagamentoParcelaCollection(IEntityManager em, VendaVO venda,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (venda == null || !venda.Id.HasValue) { return new VendaPagamentoParcelaVO[0]; }
            var vendaPagamentoParcelaVO = new VendaPagamentoParcelaVO();
            expressions = expressions ?? ExpressionList.New(() => vendaPagamentoParcelaVO.Parcela, () => vendaPagamentoParcelaVO.Emissao, () => vendaPagamentoParcelaVO.Vencimento, () => vendaPagamentoParcelaVO.Valor);
            // Unlike the other queries this uses GetAllList with an OrderBy on Vencimento, so the
            // result comes ordered by due date.
            IList<VendaPagamentoParcelaVO> ret = em.GetAllList<VendaPagamentoParcelaVO>(vendaPagamentoParcelaVO, OrderBy.New(() => vendaPagamentoParcelaVO.Vencimento), expressions,
                DetachedCriteria.New(() => vendaPagamentoParcelaVO.VendaPagamento.Venda.Id == venda.Id));
            return ret;
        }
        /// <summary>
        /// Sums ValorIntegral over the payments of a sale that belong to the given client. For
        /// example, a sale with payments of 30 and 20 for client 5 and 10 for another client gives
        /// 50 for clientId 5.
        /// </summary>
        public static decimal GetVendaPagamentoValorIntegral(IEntityManager em, VendaVO venda, double clienteId)
        {
            if (venda == null || !venda.Id.HasValue) { return decimal.Zero; }
            // Despite its local name the template is a VendaPagamentoVO, so the sum runs over
            // payments, not installments.
            var vendaPagamentoParcelaVO = new VendaPagamentoVO();
            // GetSumValue returns a single decimal computed from the matching rows.
            return em.GetSumValue<decimal>(vendaPagamentoParcelaVO, () => vendaPagamentoParcelaVO.ValorIntegral, DetachedCriteria.New(() => vendaPagamentoParcelaVO.Venda.Id == venda.Id, () => vendaPagamentoParcelaVO.Cliente.Id == clienteId));
        }
    }
}
