/*
 * Builds query objects for the receivables table and for Portador records, exposed as extension
 * methods on any IContasReceberRepository. Each public method creates a fresh model instance and
 * hands it to a private generic builder that fixes the selected columns and the sort order. The
 * receivables builder can also add client and company filters, and the Portador method returns a
 * character-cleaning callback alongside its query.
 */
using System;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    internal static class ContasReceberRepositoryExtensions
    {
        #region Private Methods
        /// <summary>
        /// Rows sort by client, then due date, then issue date. Each id that has a value is added
        /// through WhereAnd, and a null id adds no condition for that column.
        /// </summary>
        private static Query<T> GetQuery<T>(this T model, string tableName, double? clienteId, int? empresaId)
            where T : ContasReceber
        {
            var query = model.Of(tableName)
                .Select(
                    m => m.Id,
                    m => m.EmpresaId,
                    m => m.ClienteId,
                    m => m.PortadorId,
                    m => m.NumeroDocumento,
                    m => m.Emissao,
                    m => m.Vencimento,
                    m => m.Valor,
                    m => m.TaxaJuros,
                    m => m.TaxaMulta,
                    m => m.Observacoes,
                    m => m.Situacao,
                    m => m.Comprador
                    )
                .OrderBy(
                    m => m.ClienteId,
                    m => m.Vencimento,
                    m => m.Emissao
                );

            if (clienteId.HasValue)
            {
                query.WhereAnd(m => m.ClienteId, clienteId);
            }

            if (empresaId.HasValue)
            {
                query.WhereAnd(m => m.EmpresaId, empresaId);
            }

            return query;
        }

        private static Query<T> PortadorCsvQuery<T>(this T model, string tableName)
                where T : Portador
        {
            return model.Of(tableName)
                .Select(
                    m => m.Id,
                    m => m.Descricao
                ).OrderBy(m => m.Id);
        }
        #endregion

        #region Extension Methods
        public static Query<ContasReceber> GetQuery<TRep>(this TRep repository, string tableName, double? clienteId)
            where TRep : IContasReceberRepository
        {
            // default(int?) is null, so this overload never adds the company condition.
            return new ContasReceber().GetQuery(tableName, clienteId, default(int?));
        }

        public static Query<ContasReceber> GetQuery<TRep>(this TRep repository, string tableName, double? clienteId, int empresaId)
            where TRep : IContasReceberRepository
        {
            // The int converts to a non-null int?, so the company condition is always added here.
            return new ContasReceber().GetQuery(tableName, clienteId, empresaId);
        }

        public static (Query<Portador>, Action<Portador>) GetQueryTuplePortador<TRep>(this TRep repository, string tableName)
            where TRep : IContasReceberRepository
        {
            var entity = new Portador();
            var query = entity.PortadorCsvQuery(tableName);
            // The callback that strips invalid characters from Descricao is returned with the
            // query for the caller to apply and is not run here.
            return (query, e => e.RemoveInvalidChars(m => m.Descricao));
        }
        #endregion
    }
}
