/*
 * Answers price-table questions against the PdvEntity store: the default table set in the company
 * parameters, a table by id or by client, tables tied to a payment form, and whether any, several
 * or a given table exists. Each lookup builds a blank TabelaPrecoVO as a field prototype, names
 * the columns to load and the filter through lambdas over it, and returns value objects holding
 * only those columns. Methods that take an IEntityManager run on the caller's manager so several
 * calls can share it. The others open a manager, call their counterpart or run the query, and
 * dispose it before returning.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Business.Cadastros.Produto
{
    public static partial class TabelaPrecoBusines
    {
        public static TabelaPrecoVO GetTabelaPrecoPadrao()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var parametro = new SistemaEmpresaParametroVO();
                // Reads the TabelaPrecoPadraoId field from the first company-parameter row;
                // FirstOrDefault gives null when there is no such row.
                parametro = em.Query(parametro, ExpressionList.New<SistemaEmpresaParametroVO>(() => parametro.TabelaPrecoPadraoId), 1).ToArray<SistemaEmpresaParametroVO>().FirstOrDefault();
                // Falls back to id 1 both when no parameter row exists and when its
                // TabelaPrecoPadraoId is null; a row holding 7 gives 7.
                var tabelaPrecoId = parametro?.TabelaPrecoPadraoId ?? 1;

                var tabelaPreco = new TabelaPrecoVO();
                var tabelasPreco = QueryCommand.Of(em, tabelaPreco)
                    .Select(ExpressionList.New<TabelaPrecoVO>(() => tabelaPreco.Id, () => tabelaPreco.Descricao, () => tabelaPreco.ClienteId))
                    .Where(DetachedCriteria.New<TabelaPrecoVO>(
                        () => tabelaPreco.Id == tabelaPrecoId))
                    .Max(1);

                // The returned table has only Id, Descricao and ClienteId loaded.
                return tabelasPreco.ToArray<TabelaPrecoVO>().FirstOrDefault();
            }
        }

        public static TabelaPrecoVO GetTabelaPrecoById(double tabelaPrecoId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                return GetTabelaPrecoById(em, tabelaPrecoId);
        }

        /// <summary>
        /// Loads only Descricao and ClienteId; Id is not among the requested fields even though it
        /// is the filter.
        /// </summary>
        public static TabelaPrecoVO GetTabelaPrecoById(IEntityManager em, double tabelaPrecoId)
        {
            var tabelaPreco = new TabelaPrecoVO();
            return em.GetEntityByCriteria(tabelaPreco,
                                              ExpressionList.New<TabelaPrecoVO>(
                                                  () => tabelaPreco.Descricao,
                                                  () => tabelaPreco.ClienteId),
                                              DetachedCriteria.New<TabelaPrecoVO>(
                                                  () => tabelaPreco.Id == tabelaPrecoId));
        }

        public static bool ContemTabelaPreco(IEntityManager em)
        {
            var tabelaPreco = new TabelaPrecoVO();
            // Only the Id column of at most one row is requested, which is enough for
            // DataUtils.Any to tell whether the table holds any price table at all.
            var query = em.Query(tabelaPreco, ExpressionList.New<TabelaPrecoVO>(() => tabelaPreco.Id), 0, 1);
            return DataUtils.Any(em, query);
        }

        public static bool ContemTabelaPrecoPorFormaPagamento()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                return ContemTabelaPrecoPorFormaPagamento(em, null, out _, out _);
        }

        public static bool ContemTabelaPrecoPorFormaPagamento(IList<double> ids, out TabelaPrecoVO tabelaPrecoOut, out FinanceiroFormaPagamentoVO formaPagamentoOut)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                return ContemTabelaPrecoPorFormaPagamento(em, ids, out tabelaPrecoOut, out formaPagamentoOut);
        }

        /// <summary>
        /// True when a price table with exactly this id exists; it reads at most one row and loads
        /// nothing but Id.
        /// </summary>
        public static bool ValidarTabelaPreco(IEntityManager em, double tabelaPrecoId)
        {
            var tabelaPreco = new TabelaPrecoVO();
            var query = em.Query(tabelaPreco, ExpressionList.New<TabelaPrecoVO>(() => tabelaPreco.Id),
                                                DetachedCriteria.New<TabelaPrecoVO>(() => tabelaPreco.Id == tabelaPrecoId), 0, 1);
            return DataUtils.Any(em, query);
        }

        public static bool ContemMultiplasTabelasDePrecos()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var tabelaPrecoVO = new TabelaPrecoVO();
                // Reading at most two ids is enough to tell one table from several: with one table
                // the count is 1 and the result is false, with five tables only two rows come back
                // and the result is true.
                var query = em.Query(tabelaPrecoVO, ExpressionList.New<TabelaPrecoVO>(() => tabelaPrecoVO.Id), 0, 2);

                var dt = em.GetDataTable(query.ToSqlString());
                return dt.Rows.Count == 2;
            }
        }

        public static TabelaPrecoVO GetTabelaPrecoPorCliente(ClienteVO cliente)
        {
            // A null client or a client with null Id returns null without opening a manager.
            if (cliente?.Id == null)
                return null;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var tabelaPrecoVO = new TabelaPrecoVO();

                // Max(1) keeps one row, so when several tables share this ClienteId just one of
                // them is returned, and no ordering is set to pick which.
                var taelasPreco = QueryCommand.Of(em, tabelaPrecoVO)
                    .Select(ExpressionList.New<TabelaPrecoVO>(() => tabelaPrecoVO.Id, () => tabelaPrecoVO.Descricao, () => tabelaPrecoVO.ClienteId))
                    .Where(DetachedCriteria.New<TabelaPrecoVO>(
                       () => tabelaPrecoVO.ClienteId == cliente.Id))
                    .Max(1);

                return taelasPreco.ToArray<TabelaPrecoVO>().FirstOrDefault();
            }
        }

        public static IList<TabelaPrecoVO> GetTabelasPrecosPorFormaPagamento(FinanceiroFormaPagamentoVO formaPagamento)
        {
            // Returns an empty array instead of null when there is no payment form or id, so
            // callers can iterate the result directly.
            if (formaPagamento?.Id == null)
                return new TabelaPrecoVO[0];

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var tabelaPrecoVO = new TabelaPrecoVO();

                // No row cap here: every table whose PlanoId equals the payment form's Id is
                // returned, with PlanoId loaded instead of ClienteId.
                var tabelasPreco = QueryCommand.Of(em, tabelaPrecoVO)
                    .Select(ExpressionList.New<TabelaPrecoVO>(() => tabelaPrecoVO.Id, () => tabelaPrecoVO.Descricao, () => tabelaPrecoVO.PlanoId))
                    .Where(DetachedCriteria.New<TabelaPrecoVO>(
                        () => tabelaPrecoVO.PlanoId == formaPagamento.Id));

                return tabelasPreco.ToArray<TabelaPrecoVO>();
            }
        }

        public static IList<TabelaPrecoVO> GetTabelasPrecosFormasPagamentos(IEntityManager em)
        {
            var tabelaPreco = new TabelaPrecoVO();
            // Picks every table linked to some plan, that is, with a non-null PlanoId; the query
            // runs on the caller's manager, which must still be open when ToArray executes it.
            var q = em.Query(tabelaPreco,
                             ExpressionList.New<TabelaPrecoVO>(() => tabelaPreco.Id, () => tabelaPreco.Descricao, () => tabelaPreco.PlanoId),
                             DetachedCriteria.New<TabelaPrecoVO>(
                                () => tabelaPreco.PlanoId != null));
            return q.ToArray<TabelaPrecoVO>();
        }
    }
}
