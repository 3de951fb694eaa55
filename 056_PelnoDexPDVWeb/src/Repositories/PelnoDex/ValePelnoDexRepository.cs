/*
 * Looks up vouchers for the current company. It checks one control id's remaining value, returns
 * details for a list of ids, and computes a balance from credit movements. Each query is written
 * inline: EmpresaId is interpolated into the SQL text, while control ids are bound as parameters.
 * Ids arrive as strings but are compared against CAST(IdControle AS FLOAT), so the database
 * compares numerically and "0042" matches stored 42. The first two methods go through GetEntities,
 * while Saldo calls Dapper's ExecuteScalar directly on Connection.
 */
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Dapper;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class ValePelnoDexRepository : PelnoDexRepository, Contracts.IValeRepository
    {
        /// <summary>
        /// Returns null when no voucher of this company matches; LIMIT 1 with the ORDER BY makes the
        /// result deterministic if several rows match (LIMIT, not SQL Server's TOP: the ERP database
        /// here is MariaDB).
        /// </summary>
        public ValeChecagemValidadeResponse ChecarValidade(string controleId)
        {
            // The nameof aliases keep the column names tied to the response properties, so
            // renaming a property renames its alias too.
            var query = $@"
                SELECT
                    V.IdControle AS {nameof(ValeChecagemValidadeResponse.ControleId)},
                    V.ValorRestante AS {nameof(ValeChecagemValidadeResponse.ValorRestante)}
                FROM {VW_OPR_FINANCEIRO_VALE_CREDITO} V
                WHERE
                    V.cEmpresa = {EmpresaId} AND
                    CAST(V.IdControle AS FLOAT) = @controleId
                ORDER BY V.IdControle
                LIMIT 1";

            var parameters = new Dictionary<string, object>
            {
                { "@controleId", controleId }
            };

            var data = GetEntities<ValeChecagemValidadeResponse>(new ValeChecagemValidadeResponse(), query, parameters).FirstOrDefault();

            return data;
        }

        public IList<ValeDetalheResponse> Detalhes(IList<string> controleIds)
        {
            var entity = new ValeDetalheResponse();

            // The IN @controleIds form requires the list to be expanded into separate parameters
            // when the query is bound.
            var query = $@"
                SELECT
                    V.Data AS {nameof(ValeDetalheResponse.Emissao)},
                    V.IdControle AS {nameof(ValeDetalheResponse.ControleId)},
                    V.ValorVale AS {nameof(ValeDetalheResponse.ValorVale)},
                    V.ValorRestante AS {nameof(ValeDetalheResponse.ValorRestante)}
                FROM {VW_OPR_FINANCEIRO_VALE_CREDITO} V
                WHERE
                    V.cEmpresa = {EmpresaId} AND
                    CAST(V.IdControle AS FLOAT) IN @controleIds";

            var parameters = new Dictionary<string, object>
            {
                { "@controleIds", controleIds }
            };

            // Ids with no matching voucher are simply absent, so the result can be shorter than
            // the input; with no ORDER BY, row order is not guaranteed.
            var data = GetEntities<ValeDetalheResponse>(entity, query, parameters).ToArray();

            return data;
        }

        public decimal Saldo(string controleId)
        {
            // The inner COALESCE counts a null credit or debit as 0 per row. The outer one returns
            // 0 when no rows match, since SUM over no rows is NULL. Example: credits 100 and 20
            // and a debit of 30 give 90.
            var query = $@"
                SELECT
                    COALESCE(SUM(COALESCE(CR.Credito, 0)) - SUM(COALESCE(CR.Debito, 0)), 0) AS Saldo
                FROM {VW_OPR_FINANCEIRO_CREDITO_MOVIMENTACAO} CR
                WHERE
                    CR.cEmpresa = {EmpresaId} AND
                    CAST(CR.IdControle AS FLOAT) = @controleId";

            // The anonymous object's controleId property binds to @controleId, and the scalar
            // result is converted to decimal.
            return Connection.ExecuteScalar<decimal>(query, new { controleId });
        }
    }
}
