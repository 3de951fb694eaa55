/*
 * Copies pump readings into the temporary dispensings table and reads them back.
 * IncluirAbastecimentoTemps opens its own entity manager and transaction, queries the reading view
 * for the requested ids, deletes any earlier temporary rows with those ids, and saves one open,
 * locally entered row per reading. Only after the commit does it call
 * GetAbastecimentoTempCollection, which opens a second entity manager to reload the committed rows
 * together with their nozzle and salesperson. Both methods build the id filter the same way, as an
 * OR of one equality per id, and skip the query when the list is empty.
 */
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Enums;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Business.Operacoes.Abastecimento
{
    public static partial class AbastecimentoBusiness
    {
        /// <summary>
        /// The pump readings of the given ids (read by the local pump monitor) copied into the
        /// temporary dispensings the sale takes them from; an earlier copy of the same id is
        /// replaced.
        /// </summary>
        public static IList<AbastecimentoTempVO> IncluirAbastecimentoTemps(IList<double> abastecimentoIds)
        {
            // The whole replace (delete and insert) runs in one transaction on this manager, so
            // the catch below can undo the delete when any save fails.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    // Instance used only as the subject of the criteria lambdas; the data layer
                    // reads the member it names.
                    var leitura = new AbastecimentoLeituraVW();
                    var ids = new Disjunction();
                    foreach (var id in abastecimentoIds)
                    {
                        // Copied into a local so each lambda keeps its own id value.
                        var abastecimentoId = id;
                        ids.Add(() => leitura.Id == abastecimentoId);
                    }
                    // An empty id list returns no readings without a database call.
                    var leituras = abastecimentoIds.Count == 0
                        ? new AbastecimentoLeituraVW[0]
                        : em.GetAllArray<AbastecimentoLeituraVW>(leitura, ExpressionList.New<object>(() => leitura), DetachedCriteria.New().Add(ids));

                    // Deletes by every requested id, not only by the ids found, so an id with no
                    // reading loses its earlier copy and gets no new one.
                    DeleteAllAbastecimentoTemp(em, abastecimentoIds);

                    // Id and OrigemId both take the reading's id; that is what makes the delete
                    // above replace an earlier copy of the same reading. Vendedor is left null
                    // when the reading has no salesperson.
                    var abastecimentos = leituras.Select(l => new AbastecimentoTempVO
                    {
                        Id = l.Id,
                        OrigemId = l.Id,
                        Bico = EntityUtils.NewLoaded<AbastecimentoBicoVO>(l.BicoId),
                        Vendedor = l.VendedorId.HasValue ? EntityUtils.NewLoaded<VendedorVO>(l.VendedorId) : null,
                        DataHora = l.DataHora,
                        PrecoUnitario = l.PrecoUnitario,
                        VolumeTotal = l.VolumeTotal,
                        PrecoTotal = l.PrecoTotal,
                        Encerrante = l.Encerrante,
                        Estado = AbastecimentoEstadoTempEnum.EmAberto,
                        IsLancamentoLocal = true,
                        IsBloqueado = l.IsBloqueado
                    }).ToList();

                    foreach (var abastecimento in abastecimentos)
                    {
                        em.Save(abastecimento);
                    }

                    // The commit must come before the reload, because the reload reads through a
                    // separate entity manager.
                    em.CommitTransaction();
                    // Read back with their nozzle (and its product) and salesperson, as the back office's are.
                    return GetAbastecimentoTempCollection(abastecimentoIds);
                }
                catch
                {
                    // Any failure in the query, delete or saves rolls everything back, and the
                    // exception is rethrown unchanged.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// The temporary dispensings of the given ids, with their nozzle and salesperson.
        /// </summary>
        public static IList<AbastecimentoTempVO> GetAbastecimentoTempCollection(IList<double> abastecimentoIds)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                // The empty case returns before a query is built.
                if (abastecimentoIds.Count == 0)
                    return new AbastecimentoTempVO[0];

                var abastecimento = new AbastecimentoTempVO();
                var ids = new Disjunction();
                foreach (var id in abastecimentoIds)
                {
                    var abastecimentoId = id;
                    ids.Add(() => abastecimento.Id == abastecimentoId);
                }
                // Example: for ids [4, 9], this returns rows where Id = 4 OR Id = 9, loaded with
                // Bico and Vendedor.
                return em.GetAllArray<AbastecimentoTempVO>(abastecimento,
                    ExpressionList.New<object>(() => abastecimento, () => abastecimento.Bico, () => abastecimento.Vendedor),
                    DetachedCriteria.New().Add(ids));
            }
        }
    }
}
