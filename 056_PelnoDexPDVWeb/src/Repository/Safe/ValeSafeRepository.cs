/*
 * Reads vale data by control id: a validity check, details for several controls and a balance.
 * ChecarValidade and Detalhes query VwCrValeCredito through GetEntities with named parameters.
 * Saldo sums CRcredito through Dapper on Connection.
 */
using Dapper;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale;
using PelnoDex.PDV.Web.Data;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;


namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class ValeSafeRepository : SafeRepository, IValeRepository
    {
        public ValeSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
            // Empty.
        }

        public ValeChecagemValidadeDTOResult ChecarValidade(string controleId)
        {
            // When one control has several rows, TOP 1 with ORDER BY Cod picks the row with the
            // lowest Cod. FirstOrDefault yields the type's default when no row matches.
            string matches = $@"
                SELECT TOP 1
                    ControleOrigem AS ControleId,
                    ValorRestante AS ValorRestante
                FROM {VW_CR_VALE_CREDITO}
                WHERE ControleOrigem = @controleId
                ORDER BY Cod";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "@controleId", controleId }
            };
            return GetEntities(new ValeChecagemValidadeDTOResult(), matches, parameters).FirstOrDefault();
        }

        public IList<ValeDetalheDTOResult> Detalhes(IList<string> controleIds)
        {
            var model = new ValeDetalheDTOResult();
            var matches = $@"
                SELECT
                    V.Emissao AS Emissao,
                    V.ControleOrigem AS ControleId,
                    V.ValorVale AS ValorVale,
                    V.ValorRestante AS ValorRestante
                FROM {VW_CR_VALE_CREDITO} V
                WHERE
                    V.ControleOrigem IN @controleIds";
            var parameters = new Dictionary<string, object>
            {
                { "@controleIds", controleIds }
            };
            return GetEntities(model, matches, parameters).ToArray();
        }

        public decimal Saldo(string controleId)
        {
            // The inner COALESCEs turn a SUM over only null values into 0. For example, null
            // credits with debits of 30 give 0 - 30 = -30 rather than NULL. The outer COALESCE
            // returns 0 when no row matches.
            var matches = $@"
                SELECT
                    COALESCE(SUM(COALESCE(CR.Credito, 0)) - SUM(COALESCE(CR.Debito, 0)), 0) AS Saldo
                FROM {CR_CREDITO} CR
                WHERE CR.ControleOrigem = @controleId";
            return Connection.ExecuteScalar<decimal>(matches, new { controleId });
        }
    }
}
