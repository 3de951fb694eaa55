/*
 * Looks up tabs and tab locations through the entity manager. Most lookups come in pairs: one
 * overload opens its own manager in a using block and delegates to the overload that takes an
 * existing one, which lets a caller run several reads on one manager. GetComandas pages through
 * the tabs that are not delivery tabs, filtering by numeric id or by description prefix, while its
 * id-list overload matches any of the given ids. IsEntrega loads only the delivery flag and
 * reports false when no tab comes back.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using sn = System.Linq;
using df = System.Data;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using Veltatec.Domain.Contracts.Contracts;

namespace PelnoDex.PDV.Business.Cadastros.Atendimento
{
    public static class ComandaBusiness
    {
        public static ComandaVO GetComanda(double comandaId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetComanda(em, comandaId, expressionsUsed);
            }
        }

        public static ComandaVO GetComanda(IEntityManager em, double comandaId, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            var comanda = new ComandaVO();

            return EntityUtils.GetEntityByCriteria(em, comanda, expressionsUsed, DetachedCriteria.New(() => comanda.Id == comandaId));
        }

        public static IList<ComandaVO> GetComandas(string filtro, int skip, int max, out int totalRegistros)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                totalRegistros = 0;

                var comanda = new ComandaVO();
                // Delivery tabs are always excluded from this listing.
                var criteria = DetachedCriteria.New(() => comanda.IsEntrega == false);

                if (!string.IsNullOrEmpty(filtro))
                {
                    double outDouble;
                    // A filter that parses as a number matches the id exactly, e.g. "12" finds tab
                    // 12; any other filter is a prefix match on the upper-cased description, e.g.
                    // "mesa" becomes a LIKE on "MESA%".
                    if (double.TryParse(filtro, out outDouble))
                    {
                        criteria.Add(() => comanda.Id == outDouble);
                    }
                    else
                    {
                        criteria.Add(() => comanda.Descricao.IsLike(string.Format("{0}%", filtro.ToUpper())));
                    }
                }

                var queryCommand = em.Query(comanda, criteria, OrderBy.New<object>(() => comanda.Id), skip, max);

                // Count runs on an explicitly opened connection, which finally closes even when
                // Count throws.
                try
                {
                    em.OpenConnection();

                    totalRegistros = em.Count(queryCommand);
                }
                finally
                {
                    em.CloseConnection();
                }

                return queryCommand.ToArray<ComandaVO>();
            }
        }

        /// <summary>
        /// The tabs of the given ids, at most max of them ordered by id; totalRegistros receives
        /// how many there are.
        /// </summary>
        public static IList<ComandaVO> GetComandas(IList<double> comandaIds, int max, ref int totalRegistros)
        {
            totalRegistros = 0;
            // A null or empty id list returns an empty array with totalRegistros at 0, without
            // creating an entity manager.
            if (comandaIds == null || comandaIds.Count == 0)
                return new ComandaVO[0];

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var comanda = new ComandaVO();
                var ids = new Disjunction();
                foreach (var id in comandaIds)
                {
                    // Copying into a local gives each lambda its own captured id for the
                    // disjunction.
                    var comandaId = id;
                    ids.Add(() => comanda.Id == comandaId);
                }

                // Every matching tab is loaded (max is int.MaxValue), so totalRegistros is the
                // full match count; max is applied only afterwards in memory, e.g. five existing
                // ids with max 2 give totalRegistros 5 and the first two tabs in id order.
                var comandas = em.Query(comanda, DetachedCriteria.New().Add(ids), OrderBy.New<object>(() => comanda.Id), 0, int.MaxValue)
                    .ToArray<ComandaVO>();
                totalRegistros = comandas.Length;
                return comandas.Take(max).ToArray();
            }
        }

        public static LocalizacaoComandaVO GetLocalizacaoComanda(double localizacaoId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetLocalizacaoComanda(em, localizacaoId);
            }
        }

        public static LocalizacaoComandaVO GetLocalizacaoComanda(IEntityManager em, double localizacaoId)
        {
            var localizacao = new LocalizacaoComandaVO();

            return EntityUtils.GetEntityByCriteria<LocalizacaoComandaVO>(em, localizacao, DetachedCriteria.New(() => localizacao.Id == localizacaoId));
        }

        public static bool ContemLocalizacaoComanda()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemLocalizacaoComanda(em);
            }
        }

        public static bool ContemLocalizacaoComanda(IEntityManager em)
        {
            var localizacao = new LocalizacaoComandaVO();

            // One row holding just the id is enough to answer whether any location exists.
            var queryCommand = em.Query(localizacao, ExpressionList.New<object>(() => localizacao.Id), 0, 1);

            return DataUtils.Any(em, queryCommand);
        }

        public static bool IsEntrega(IEntityManager em, double comandaId)
        {
            var comanda = new ComandaVO();
            // Only IsEntrega is requested; if GetComanda returns null, the null-conditional makes
            // the result false.
            comanda = GetComanda(em, comandaId, ExpressionList.New<object>(() => comanda.IsEntrega));

            return comanda?.IsEntrega ?? false;
        }
    }
}
