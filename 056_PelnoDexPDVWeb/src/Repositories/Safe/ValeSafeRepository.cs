/*
 * Reads voucher credit data for the Safe backend. The validity check and the details come from the
 * voucher credit view through GetEntities. The balance is summed from the credit table through
 * Dapper on Connection.
 */
using Dapper;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale;
using PelnoDex.PDV.Web.Repositories.Contracts;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class ValeSafeRepository : SafeRepository, IValeRepository
    {
        public ValeChecagemValidadeResponse ChecarValidade(string controleId)
        {
            // TOP 1 with ORDER BY Cod returns the row with the lowest Cod for this control id.
            // FirstOrDefault gives null when no row matches.
            var query = $@"
                SELECT TOP 1
                    ControleOrigem AS {nameof(ValeChecagemValidadeResponse.ControleId)},
                    ValorRestante AS {nameof(ValeChecagemValidadeResponse.ValorRestante)}
                FROM {VW_CR_VALE_CREDITO}
                WHERE ControleOrigem = @controleId
                ORDER BY Cod";
            var parms = new Dictionary<string, object> { { "@controleId", controleId } };
            return GetEntities(new ValeChecagemValidadeResponse(), query, parms).FirstOrDefault();
        }

        public IList<ValeDetalheResponse> Detalhes(IList<string> controleIds)
        {
            var model = new ValeDetalheResponse();
            var query = $@"
                SELECT
                    V.Emissao AS {nameof(model.Emissao)},
                    V.ControleOrigem AS {nameof(model.ControleId)},
                    V.ValorVale AS {nameof(model.ValorVale)},
                    V.ValorRestante AS {nameof(model.ValorRestante)}
                FROM {VW_CR_VALE_CREDITO} V
                WHERE
                    V.ControleOrigem IN @controleIds";
            // The whole list is bound to @controleIds for the IN clause, and ToArray runs the
            // query before returning.
            var parms = new Dictionary<string, object> { { "@controleIds", controleIds } };
            return GetEntities(model, query, parms).ToArray();
        }

        public decimal Saldo(string controleId)
        {
            // The result is credits minus debits, with NULL amounts counted as zero. The outer
            // COALESCE turns the NULL from a control id with no rows into 0. For example, credits
            // of 50 and 20 with a debit of 30 give 40.
            const string query = @"
                SELECT
                    COALESCE(SUM(COALESCE(CR.Credito, 0)) - SUM(COALESCE(CR.Debito, 0)), 0) AS Saldo
                FROM CRcredito CR
                WHERE CR.ControleOrigem = @controleId";
            return Connection.ExecuteScalar<decimal>(query, new { controleId });
        }
    }
}
