/*
 * Builds queries on a table named by the caller for fuel nozzles and fuel dispensing records,
 * optionally limited to one company, and runs some of them through the repository. The nozzle path
 * returns its query with a count validator and a per-entity cleaner, which the caller applies to
 * the rows it loads. The dispensing DTO path runs its query right away and throws on the first row
 * with a missing nozzle or product. Another query filters records by a list of ids, and the
 * pending check reads at most one id to see whether any row exists.
 */
using PelnoDex.PDV.Model.Models.Cadastros.PostoCombustivel;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    internal static class AbastecimentolRepositoryExtensions
    {
        /// <summary>
        /// Reads id, description, both nozzle codes and product id, sorted by id ascending, so the
        /// row order is stable.
        /// </summary>
        private static Query<T> AbastecimentoBicoCsvQuery<T>(this T model, string tableName, int? empresaId) where T : AbastecimentoBico
        {
            var query = model.Of(tableName)
                .Select(m => (object)m.Id, m => m.Descricao, m => m.Bico, m => m.BicoAlternativo, m => (object)m.ProdutoId)
                .OrderBy(m => (object)m.Id);

            // With a null company id no filter is added, so every row in the table is selected.
            if (empresaId.HasValue)
                query.WhereAnd(m => m.EmpresaId, empresaId);

            return query;
        }

        public static (Query<AbastecimentoBico>, Action<IEnumerable<AbastecimentoBico>>, Action<AbastecimentoBico>) AbastecimentoBicoCsvQueryTuple<TRep>(this TRep repository, string tableName, int? empresaId = default)
            where TRep : IRepository, IAbastecimentoRepository
        {
            var entity = new AbastecimentoBico();
            var query = entity.AbastecimentoBicoCsvQuery(tableName, empresaId);
            // The second item passes the loaded list to EntitiesCountValidator with a label text
            // for its message. The third is the method group that cleans one nozzle's text fields.
            return (query, entities => repository.EntitiesCountValidator(entities, "bico(s) de combustível cadastrado(s)"), RemoveInvalidCharsAbastecimentoBico<TRep>);
        }

        private static Query<T> AbastecimentoDtoQuery<T>(this T model, string tableName, int? empresaId = default) where T : AbastecimentoDto
        {
            // Sorted newest first on DataHora, with Id breaking ties between records at the same
            // time.
            var query = model.Of(tableName)
                .Select(m => (object)m.Id, m => (object)m.BicoId, m => m.Bico, m => m.BicoDescricao, m => m.BicoAlternativo,
                     m => (object)m.ProdutoId, m => m.ProdutoDescricao,
                        m => (object)m.DataHora, m => (object)m.PrecoUnitario, m => (object)m.PrecoTotal, m => (object)m.VolumeTotal,
                        m => (object)m.Encerrante, m => (object)m.IsBloqueado, m => (object)m.VendedorId, m => m.VendedorDescricao)
                .OrderByDesc(m => (object)m.DataHora, m => (object)m.Id);

            if (empresaId.HasValue)
                query.WhereAnd(m => m.EmpresaId, empresaId);

            return query;
        }

        public static IList<AbastecimentoDto> GetAbastecimentosDto<TRep>(this TRep repository, string tableName, int? empresaId = default) where TRep : IRepository, IAbastecimentoRepository
        {
            var entity = new AbastecimentoDto();
            var query = entity.AbastecimentoDtoQuery(tableName, empresaId);
            // ToArray loads the rows once, so both Array.Find scans below work on the same
            // results.
            var entities = repository.GetEntities(query).ToArray();

            // A row fails when BicoId is null or Bico is null or empty. Example: BicoId 3 with
            // Bico "" fails. The nozzle check runs first, so a row bad in both ways is reported as
            // a nozzle error.
            var abastecimentoSemIdBico = Array.Find(entities, a => !a.BicoId.HasValue || string.IsNullOrEmpty(a.Bico));
            if (abastecimentoSemIdBico != null)
                throw new InvalidOperationException($"Abastecimento '{abastecimentoSemIdBico.Id}' (Volume Total: {abastecimentoSemIdBico.VolumeTotal}) com Bico inválido no Sistema Gestor ({repository}).");

            // Product check: ProdutoId must have a value and ProdutoDescricao must be non-empty.
            // The message names the record id and its total volume.
            var abastecimentoSemIdProduto = Array.Find(entities, a => !a.ProdutoId.HasValue || string.IsNullOrEmpty(a.ProdutoDescricao));
            if (abastecimentoSemIdProduto != null)
                throw new InvalidOperationException($"Abastecimento '{abastecimentoSemIdProduto.Id}' (Volume Total: {abastecimentoSemIdProduto.VolumeTotal}) com Produto inválido no Sistema Gestor ({repository}).");

            return entities;
        }

        public static Query<Model.Models.Operacoes.Abastecimento.Abastecimento> AbastecimentoCsvQquery<TRep>(this TRep repository, string tableName, IList<double> abastecimentoIds, int? empresaId = default) where TRep : IRepository, IAbastecimentoRepository
        {
            var entity = new Model.Models.Operacoes.Abastecimento.Abastecimento();

            var query = entity.Of(tableName)
                .Select(m => m.Id, m => m.OrigemId, m => m.BicoId, m => m.VendedorId, m => m.DataHora, m => m.PrecoUnitario, m => m.PrecoTotal, m => m.VolumeTotal, m => m.Encerrante, m => m.IsBloqueado)
                .OrderBy(m => m.Id);

            // Each id adds one OR condition. With ids 10 and 11 there are two terms. An empty list
            // adds no id filter, so all rows match apart from the company filter.
            if (abastecimentoIds.Count > 0)
                foreach (var abastecimentoId in abastecimentoIds)
                    query.WhereOr(m => m.Id, abastecimentoId);

            if (empresaId.HasValue)
                query.WhereAnd(m => m.EmpresaId, empresaId);

            return query;
        }

        public static bool ContemAbastecimentoPendente<TRep>(this TRep repository, string tableName, int? empresaId = default) where TRep : IRepository, IAbastecimentoRepository
        {
            var entity = new Model.Models.Operacoes.Abastecimento.Abastecimento();
            // Limit(1) keeps the read to at most one id. Any row in the table, for the company
            // when one is given, counts as pending.
            var query = entity.Of(tableName)
                .Select(m => m.Id)
                .Limit(1);

            if (empresaId.HasValue)
                query.WhereAnd(m => m.EmpresaId, empresaId);

            var abastecimento = repository.GetEntities(query).ToArray();

            return abastecimento.Length > 0;
        }

        #region Internal

        #region AbastecimentoBico

        /// <summary>
        /// Calls RemoveInvalidChars on Descricao, Bico and BicoAlternativo in turn; it is handed to
        /// callers as the third item of the nozzle tuple.
        /// </summary>
        internal static void RemoveInvalidCharsAbastecimentoBico<TRep>(AbastecimentoBico entity) where TRep : IRepository, IAbastecimentoRepository
        {
            entity.RemoveInvalidChars(() => entity.Descricao);
            entity.RemoveInvalidChars(() => entity.Bico);
            entity.RemoveInvalidChars(() => entity.BicoAlternativo);
        }

        #endregion AbastecimentoBico

        #endregion Internal
    }
}
