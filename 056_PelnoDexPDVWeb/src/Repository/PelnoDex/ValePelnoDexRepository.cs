/*
 * Reads voucher credit data for the repository's company: a validity check by control id, details
 * for several ids, and a balance. The first two build SQL against the voucher view and map aliases
 * named after the result properties. The balance sums credit movements and runs through Dapper
 * directly on the base connection. In every query the company id is interpolated into the text,
 * while control ids are bound as parameters.
 */
using Dapper;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    public class ValePelnoDexRepository : PelnoDexRepository, IValeRepository
    {
        #region Construtores

        public ValePelnoDexRepository(DbConnection connection, int empresaId)
                : base(connection, empresaId)
        {
        }

        #endregion Construtores

        #region IValeRepository Membros

        #region Métodos Públicos

        public ValeChecagemValidadeDTOResult ChecarValidade(string controleId)
        {
            var model = new ValeChecagemValidadeDTOResult();

            // The stored IdControle is cast to FLOAT so the match is numeric, e.g. a stored
            // '00123' compares as 123. TOP 1 with ORDER BY keeps the chosen row stable when
            // several match.
            var sql = $@"
                SELECT TOP 1
                    V.IdControle AS {nameof(ValeChecagemValidadeDTOResult.ControleId)},
                    V.ValorRestante AS {nameof(ValeChecagemValidadeDTOResult.ValorRestante)}
                FROM {VW_OPR_FINANCEIRO_VALE_CREDITO} V
                WHERE
                    V.cEmpresa = {EmpresaId} AND
                    CAST(V.IdControle AS FLOAT) = @IdControle
                ORDER BY V.IdControle";

            var pars = new Dictionary<string, object>
            {
                { "@IdControle", controleId }};

            // FirstOrDefault yields the default value when no voucher matches.
            return GetEntities<ValeChecagemValidadeDTOResult>(model, sql, pars).FirstOrDefault();
        }

        public IList<ValeDetalheDTOResult> Detalhes(IList<string> controleIds)
        {
            var model = new ValeDetalheDTOResult();

            // Aliases use nameof, so renaming a result property renames its column. The id list is
            // bound whole to @IdControles for the IN clause.
            var sql = $@"
                SELECT
                    V.Data AS {nameof(ValeDetalheDTOResult.Emissao)},
                    V.IdControle AS {nameof(ValeDetalheDTOResult.ControleId)},
                    V.ValorVale AS {nameof(ValeDetalheDTOResult.ValorVale)},
                    V.ValorRestante AS {nameof(ValeDetalheDTOResult.ValorRestante)}
                FROM {VW_OPR_FINANCEIRO_VALE_CREDITO} V
                WHERE
                    V.cEmpresa = {EmpresaId} AND
                    CAST(V.IdControle AS FLOAT) IN @IdControles";

            var pars = new Dictionary<string, object>
            {
                { "@IdControles", controleIds }};

            return GetEntities<ValeDetalheDTOResult>(model, sql, pars).ToArray();
        }

        public decimal Saldo(string controleId)
        {
            // The inner COALESCE counts null credits or debits as 0. The outer COALESCE returns 0
            // when no rows match, since SUM over no rows is NULL. Credits of 50 and 20 with a
            // debit of 30 give 40.
            string sql = $@"
                SELECT
                    COALESCE(SUM(COALESCE(CR.Credito, 0)) - SUM(COALESCE(CR.Debito, 0)), 0) AS Saldo
                FROM {VW_OPR_FINANCEIRO_CREDITO_MOVIMENTACAO} CR
                WHERE
                    CR.cEmpresa = {EmpresaId} AND
                    CAST(CR.IdControle AS FLOAT) = @IdControle";

            var pars = new Dictionary<string, object>
            {
                { "@IdControle", controleId }};

            return Connection.ExecuteScalar<decimal>(sql, pars);
        }

        #endregion Métodos Públicos

        #endregion IValeRepository Membros
    }
}
