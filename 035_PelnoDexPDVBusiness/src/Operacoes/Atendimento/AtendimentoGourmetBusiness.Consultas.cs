/*
 * Queries and deletes gourmet table services that belong to tabs. Every query is limited to
 * services of the AtendimentoEmAberto type, and every method runs on the caller's entity manager.
 * ExcluirAtendimentosPorComandaIds reuses GetAtendimentoPorComandaIds with an id-only projection,
 * then deletes record by record. GetAtendimentoFaturamentos follows the merge rows from a sale to
 * its services and collects each service's invoicing through AtendimentoBusiness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoGourmetBusiness
    {
        /// <summary>
        /// Open table services of the given tabs (comandas).
        /// </summary>
        public static IList<AtendimentoTempVW> GetAtendimentoPorComandaIds(IEntityManager em, IList<double> comandaIds, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            // A null or empty list returns an empty array and skips the query.
            if (comandaIds == null || comandaIds.Count == 0)
            { return new AtendimentoTempVW[0]; }

            AtendimentoTempVW atendimento = new AtendimentoTempVW();
            // By default the service is loaded along with the tab's id, description and IsEntrega,
            // so callers can show the tab without a second query.
            expressions = expressions ?? ExpressionList.New<object>(() => atendimento, () => atendimento.Comanda.Id, () => atendimento.Comanda.Descricao, () => atendimento.Comanda.IsEntrega);

            Disjunction comandas = new Disjunction();
            foreach (double id in comandaIds)
            {
                double comandaId = id;
                comandas.Add(() => atendimento.Comanda.Id == comandaId);
            }

            // Tipo is compared as an int. Example: tabs [3, 7] give Tipo = AtendimentoEmAberto AND
            // (Comanda.Id = 3 OR Comanda.Id = 7).
            DetachedCriteria criteria = DetachedCriteria.New(() => ((int)atendimento.Tipo) == (int)PreVendaTipoEnum.AtendimentoEmAberto).Add(comandas);
            return em.GetAllArray<AtendimentoTempVW>(atendimento, expressions, criteria);
        }

        /// <summary>
        /// Removes the open table services of the given tabs, with their items and orders.
        /// </summary>
        public static void ExcluirAtendimentosPorComandaIds(IEntityManager em, IList<double> comandaIds)
        {
            AtendimentoTempVW atendimento = new AtendimentoTempVW();
            // Only the Id is loaded, because each record is needed just for its key.
            IList<AtendimentoTempVW> atendimentos = GetAtendimentoPorComandaIds(em, comandaIds, ExpressionList.New<object>(() => atendimento.Id));

            foreach (AtendimentoTempVW a in atendimentos)
            {
                // One deletion call per service. It expects every loaded record to carry an Id
                // value.
                ExcluirAtendimento(em, (double)a.Id.Value);
            }
        }

        /// <summary>
        /// Items of the given table services.
        /// </summary>
        public static IList<AtendimentoItemTempVW> GetAtendimentoItens(IEntityManager em, IList<double> atendimentoIds, IEnumerable<Expression<Func<object>>> expression = null)
        {
            if (atendimentoIds == null || atendimentoIds.Count == 0)
            { return new AtendimentoItemTempVW[0]; }

            AtendimentoItemTempVW atendimentoItem = new AtendimentoItemTempVW();
            // The default projection brings in the parent service's id and type, the product id,
            // and the id and description of the salesperson and of the point of sale.
            expression = expression ?? ExpressionList.New<object>(() => atendimentoItem,
                () => atendimentoItem.Atendimento.Id,
                () => atendimentoItem.Atendimento.Tipo,
                () => atendimentoItem.Produto.Id,
                () => atendimentoItem.Vendedor.Id,
                () => atendimentoItem.Vendedor.Descricao,
                () => atendimentoItem.PontoVenda.Id,
                () => atendimentoItem.PontoVenda.Descricao);

            Disjunction atendimentos = new Disjunction();
            foreach (double id in atendimentoIds)
            {
                double atendimentoId = id;
                atendimentos.Add(() => atendimentoItem.Atendimento.Id == atendimentoId);
            }

            // Items are filtered on their parent service's type, so items of services of any other
            // type are never returned.
            DetachedCriteria criteria = DetachedCriteria.New(() => ((int)atendimentoItem.Atendimento.Tipo) == (int)PreVendaTipoEnum.AtendimentoEmAberto).Add(atendimentos);
            return em.GetAllArray<AtendimentoItemTempVW>(atendimentoItem, expression, criteria);
        }

        /// <summary>
        /// Invoicing rows of the tables merged into the sale.
        /// </summary>
        public static IList<AtendimentoFaturamentoTempVO> GetAtendimentoFaturamentos(IEntityManager em, VendaVO venda, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            // A sale that is null or not yet saved has no merge rows, so the result is empty.
            if (venda == null || !venda.Id.HasValue)
            { return new AtendimentoFaturamentoTempVO[0]; }

            AtendimentoMescladoTempVO atendimentoMesclado = new AtendimentoMescladoTempVO();
            double vendaId = (double)venda.Id.Value;
            // Each merge row links this sale to one service id. Only that id is loaded.
            AtendimentoMescladoTempVO[] mesclados = em.GetAllArray<AtendimentoMescladoTempVO>(atendimentoMesclado, ExpressionList.New(() => atendimentoMesclado.AtendimentoId), DetachedCriteria.New(() => atendimentoMesclado.VendaId == vendaId));

            List<AtendimentoFaturamentoTempVO> faturamentos = new List<AtendimentoFaturamentoTempVO>();
            foreach (AtendimentoMescladoTempVO mesclado in mesclados)
            {
                // One query per merged service. A service id that appears in two merge rows
                // contributes its invoicing twice.
                faturamentos.AddRange(AtendimentoBusiness.GetAtendimentoFaturamentos(em, mesclado.AtendimentoId, PreVendaTipoEnum.AtendimentoEmAberto, expressionsUsed));
            }

            return faturamentos;
        }
    }
}
