/*
 * Reads and deletes attendance-related rows through the Veltatec entity manager: it deletes an
 * attendance's billing, looks up products and payment forms, checks order items and tab printers,
 * and finds the valid items behind a set of pre-sales. Each method builds its criteria from
 * lambdas over a fresh, empty entity instance, which only serves as the root the lambdas navigate.
 * Most methods tie the rows to a company id as well as to the parent id. All but the tab-printer
 * check run on the caller's entity manager, so they join whatever transaction the caller has open.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class PelnoDexIntegratorBusiness
    {
        /// <summary>
        /// Removes the attendance's billing: the installments first, then the billing rows.
        /// </summary>
        public static void ExcluirAtendimentoFaturamento(IEntityManager em, AtendimentoVO atendimento)
        {
            // The installments are matched through their billing row's attendance, so they must go
            // while those billing rows still exist; deleting the billing first would leave this
            // criteria nothing to join through.
            var atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaVO();
            em.Delete(atendimentoFaturamentoParcela, DetachedCriteria.New(
                () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Id == atendimento.Id,
                () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Empresa.Id == atendimento.Empresa.Id));

            var atendimentoFaturamento = new AtendimentoFaturamentoVO();
            em.Delete(atendimentoFaturamento, DetachedCriteria.New(
                () => atendimentoFaturamento.Atendimento.Id == atendimento.Id,
                () => atendimentoFaturamento.Atendimento.Empresa.Id == atendimento.Empresa.Id));
        }

        /// <summary>
        /// The product query rows of the company's price table for the given packages.
        /// </summary>
        public static IList<ProdutoConsultaVW> GetProdutosConsulta(IEntityManager em, double empresaId, double tabelaPrecoId, double[] produtoEmbalagemIds, IEnumerable<Expression<Func<object>>> expressions)
        {
            var produtoConsulta = new ProdutoConsultaVW();
            // The In restriction receives the ids as an object array, so the double ids are boxed
            // first; the other id-list methods below do the same.
            var ids = produtoEmbalagemIds.Cast<object>().ToArray();

            // Only the columns named by the caller's expressions are loaded; the three conditions
            // are combined, so a row must belong to the company, to the price table and to one of
            // the packages.
            return em.GetAllList(produtoConsulta, expressions, DetachedCriteria.New(
                () => produtoConsulta.Empresa.Id == empresaId,
                () => produtoConsulta.TabelaPreco.Id == tabelaPrecoId,
                () => RestrictionExtensions.In(produtoConsulta.ProdutoEmbalagem.Id, ids)));
        }

        /// <summary>
        /// True when the order holds more than one item that is valid or still pending (Invalido
        /// until the order is sent).
        /// </summary>
        public static bool HasMultiplosAtendimentoItemValidoOuPendenteByPedidoMesa(IEntityManager em, AtendimentoMesaPedidoVO atendimentoMesaPedido)
        {
            var atendimentoItem = new AtendimentoItemVO();
            // The two states are passed to In as boxed values, the same way the id lists are.
            var estados = new object[] { AtendimentoItemEstadoEnum.Valido, AtendimentoItemEstadoEnum.Invalido };

            // Only the number of returned rows matters; the 0 and 2 arguments pair with the > 1
            // test, since two matching items already decide the answer. Example: one valid item
            // and one pending item give two rows and true; a single item gives false.
            return em.Query(atendimentoItem, ExpressionList.New(() => atendimentoItem.Id), DetachedCriteria.New(
                () => atendimentoItem.AtendimentoMesaPedido.Id == atendimentoMesaPedido.Id,
                () => atendimentoItem.AtendimentoMesaPedido.Atendimento.Id == atendimentoMesaPedido.Atendimento.Id,
                () => atendimentoItem.AtendimentoMesaPedido.Atendimento.Empresa.Id == atendimentoMesaPedido.Atendimento.Empresa.Id,
                () => RestrictionExtensions.In(atendimentoItem.Estado, estados)), 0, 2).ToArray<AtendimentoItemVO>().Length > 1;
        }

        /// <summary>
        /// True when any of the packages is set to print on a tab printer.
        /// </summary>
        public static bool HasImpressaoComandaProduto(double[] produtoEmbalagemIds)
        {
            // An empty array returns false without opening an entity manager or sending an empty
            // In list.
            if (produtoEmbalagemIds.Length == 0) return false;

            // This check creates and disposes its own entity manager, so it takes no part in any
            // transaction the caller holds.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var impressoraComandaProduto = new ImpressoraComandaProdutoVO();
                var ids = produtoEmbalagemIds.Cast<object>().ToArray();

                // No company filter is applied: a package linked to a tab printer in any company
                // counts. The 0 and 1 arguments pair with the > 0 test, since one row is enough.
                return em.Query(impressoraComandaProduto, ExpressionList.New(() => impressoraComandaProduto.ProdutoEmbalagem.Id), DetachedCriteria.New(
                    () => RestrictionExtensions.In(impressoraComandaProduto.ProdutoEmbalagem.Id, ids)), 0, 1).ToArray<ImpressoraComandaProdutoVO>().Length > 0;
            }
        }

        /// <summary>
        /// The company settings of the given payment forms.
        /// </summary>
        public static IList<FinanceiroFormaPagamentoEmpresaVO> GetAllFinanceiroFormaPagamentoEmpresaList(IEntityManager em, double empresaId, double[] formaPagamentoIds, IEnumerable<Expression<Func<object>>> expressions)
        {
            var formaPagamentoEmpresa = new FinanceiroFormaPagamentoEmpresaVO();
            var ids = formaPagamentoIds.Cast<object>().ToArray();

            return em.GetAllList(formaPagamentoEmpresa, expressions, DetachedCriteria.New(
                () => formaPagamentoEmpresa.Empresa.Id == empresaId,
                () => RestrictionExtensions.In(formaPagamentoEmpresa.FinanceiroFormaPagamento.Id, ids)));
        }

        /// <summary>
        /// The attendances of the company's pre-sales among the given ids.
        /// </summary>
        public static IList<AtendimentoVO> GetAtendimentoCollectionByPreVendaIds(IEntityManager em, double empresaId, double[] preVendaIds)
        {
            var preVenda = new PreVendaVO();
            var ids = preVendaIds.Cast<object>().ToArray();

            // Only the attendance id and its company id are selected, so the returned
            // AtendimentoVO objects carry just those two values, which is what
            // GetAtendimentoItemValidoCollection reads from them. Pre-sales sharing an attendance
            // yield it more than once.
            return em.GetAllList(preVenda, ExpressionList.New(() => preVenda.Atendimento.Id, () => preVenda.Atendimento.Empresa.Id), DetachedCriteria.New(
                () => preVenda.Empresa.Id == empresaId,
                () => RestrictionExtensions.In(preVenda.Id, ids)))
                .Where(p => p.Atendimento != null)
                .Select(p => p.Atendimento)
                .ToList();
        }

        /// <summary>
        /// The valid items of the given attendances.
        /// </summary>
        public static IList<AtendimentoItemVO> GetAtendimentoItemValidoCollection(IEntityManager em, IList<AtendimentoVO> atendimentos, IEnumerable<Expression<Func<object>>> expressions)
        {
            var atendimentoItem = new AtendimentoItemVO();
            // The attendance ids are boxed for In, as in the other id-list methods.
            var ids = atendimentos.Select(a => (object)a.Id).ToArray();
            // The company is taken from the first attendance, so an empty list throws from First;
            // items of an attendance from another company are not returned.
            var empresaId = atendimentos.First().Empresa.Id;

            return em.GetAllList(atendimentoItem, expressions, DetachedCriteria.New(
                () => atendimentoItem.Atendimento.Empresa.Id == empresaId,
                () => RestrictionExtensions.In(atendimentoItem.Atendimento.Id, ids),
                () => atendimentoItem.Estado == AtendimentoItemEstadoEnum.Valido));
        }
    }
}
