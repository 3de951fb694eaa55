/*
 * Reads issued-invoice data with SQL kept in named resource files. UltimoNumero returns the last
 * number used for a model and series. NFesPendentes lists pending invoices for a model.
 */
using PelnoDex.PDV.Model.Models.Operacoes.NotaFiscalPropria;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.IntegratorBusiness;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class NotaFiscalPropriaSafeRepository : SafeRepository, INotaFiscalPropriaRepository
    {
        public double UltimoNumero(string modelo, string serie)
        {
            var sql = GetSelectTextFromResource("NFeUltimoNumero.sql");

            var parameters = new Dictionary<string, object> 
            { 
                { "@Modelo", modelo },
                { "@Serie", serie },
            };

            // The scalar comes back as decimal and is converted to double to match the return
            // type. For example, 1234m becomes 1234.0.
            var result = ExecuteScalar<decimal>(sql, parameters);
            return Convert.ToDouble(result);
        }

        public IList<NFePendenteDtoResult> NFesPendentes(string modelo)
        {
            string sql = GetSelectTextFromResource("NFesPendentes.sql");

            var parameters = new Dictionary<string, object>
            {
                { "@Modelo", modelo },
            };

            // The empty model only tells GetEntities which type to create for each row.
            var model = new NFePendenteDtoResult();
            return GetEntities(model, sql, parameters).ToArray();
        }
    }
}
