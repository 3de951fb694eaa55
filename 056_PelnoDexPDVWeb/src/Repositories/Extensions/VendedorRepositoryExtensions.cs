/*
 * Builds the export query for the vendedor table, with id, description, password and the two card
 * fields, ordered by id and optionally filtered by company. It pairs that query with two
 * callbacks, matching the tuple form of Repository's GetCsvResult. The collection callback passes
 * the rows to EntitiesCountValidator with a label. The per-entity callback cleans Descricao and,
 * only for a SafeRepository, replaces Senha with its encrypted form before the row is written.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.Models.Cadastros.Vendedor;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Safe;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    /// <summary>
    /// Auxilia as operações de consulta da tabela "vendedor".
    /// </summary>
    internal static class VendedorRepositoryExtensions
    {
        /// <summary>
        /// Retorna a consulta do cadastro de vendedor para gerar o arquivo CSV.
        /// </summary>
        private static Query<T> VendedorCsvQuery<T>(this T model, string tableName, int? empresaId)
            where T : Model.Models.Cadastros.Vendedor.Vendedor
        {
            // Senha goes into the export as read here unless the per-entity callback below
            // replaces it.
            var query = model.Of(tableName)
                .Select(m => (object)m.Id,
                        m => (object)m.Descricao,
                        m => (object)m.Senha,
                        m => (object)m.CartaoId,
                        m => (object)m.CartaoRegistroId);

            query.OrderBy(m => (object)m.Id);

            // With no company id, no EmpresaId condition is added to the query.
            if (empresaId.HasValue)
            {
                query.WhereAnd(m => m.EmpresaId, empresaId);
            }

            return query;
        }

        /// <summary>
        /// Retorna a consulta do cadastro de vendedor de acordo com as validações desta classe.
        /// </summary>
        public static (Query<Model.Models.Cadastros.Vendedor.Vendedor>, Action<IEnumerable<Model.Models.Cadastros.Vendedor.Vendedor>>, Action<Model.Models.Cadastros.Vendedor.Vendedor>) VendedorCsvQueryTyple<TRep>(
            this TRep repository, string tableName, int? empresaId = default)
            where TRep : IRepository, IVendedorRepository
        {
            // The new instance serves only as the model the query is built from.
            var tableModel = new Model.Models.Cadastros.Vendedor.Vendedor();
            var query = tableModel.VendedorCsvQuery(tableName, empresaId);

            return (query, entities => repository.EntitiesCountValidator(entities, "vendedor(es) de PDV cadastrado(s)"),
                 entity =>
                 {
                     entity.RemoveInvalidChars(m => m.Descricao);
                     // The check is on the repository's runtime type, so any other repository
                     // exports Senha as read. Because the callback runs once per entity, each
                     // password is encrypted once per export.
                     if (repository is SafeRepository)
                     {
                         entity.Senha = EncryptUtils.Encrypt(entity.Senha);
                     }
                 });
        }
    }
}
