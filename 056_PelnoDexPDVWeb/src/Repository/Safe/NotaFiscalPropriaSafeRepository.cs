/*
 * Queries the company's own invoices with SQL text loaded from named resource files, binding model
 * and series as parameters. UltimoNumero reads a single scalar value. NFesPendentes maps the
 * matching rows to NFePendenteDtoResult and copies them into an array.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using PelnoDex.PDV.Model.Models.Operacoes.NotaFiscalPropria;

namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class NotaFiscalPropriaSafeRepository : SafeRepository, INotaFiscalPropriaRepository
    {
        public NotaFiscalPropriaSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public double UltimoNumero(string modelo, string serie)
        {
            var sql = GetSelectTextFromResource("NFeUltimoNumero.sql");

            var parameters = new Dictionary<string, object>
            {
                {"@Modelo", modelo},
                {"@Serie", serie}
            };

            // The scalar is read as a decimal and converted to double for the return type. Whole
            // numbers such as 1523 convert exactly.
            decimal resultado = ExecuteScalar<decimal>(sql, parameters);

            return Convert.ToDouble(resultado);
        }

        public IList<NFePendenteDtoResult> NFesPendentes(string modelo)
        {
            var sql = GetSelectTextFromResource("NFesPendentes.sql");

            var parameters = new Dictionary<string, object>
            {
                {"@Modelo", modelo}
            };

            var entity = new NFePendenteDtoResult();
            // The empty entity instance only tells GetEntities which type to build for each row.
            return GetEntities(entity, sql, parameters).ToArray();
        }
    }
}
