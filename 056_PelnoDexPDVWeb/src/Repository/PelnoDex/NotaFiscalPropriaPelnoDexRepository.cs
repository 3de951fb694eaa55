/*
 * Queries this company's own fiscal notes: the last number used for a note model and series, and
 * the notes still pending for a model. Each method loads its SQL from an embedded resource with a
 * fixed name. It binds EmpresaId and the model code, plus the series where needed, as named
 * parameters.
 */
namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;

    public class NotaFiscalPropriaPelnoDexRepository : PelnoDexRepository, INotaFiscalPropriaRepository
    {
        public NotaFiscalPropriaPelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public double UltimoNumero(string modelo, string serie)
        {
            // The resource name is passed as a string, so it must match the embedded file name
            // exactly.
            var sql = GetSelectTextFromResource("NFeUltimoNumero.sql");
            var @params = new Dictionary<string, dynamic>
            {
                { "@cEmpresa", EmpresaId },
                { "@cNotaFiscalModelo", modelo },
                { "@Serie", serie }
            };

            // The scalar is read as decimal and widened to double for the caller. For example,
            // 1234m becomes 1234.0.
            var result = ExecuteScalar<decimal>(sql, @params);

            return Convert.ToDouble(result);
        }

        public IList<NFePendenteDtoResult> NFesPendentes(string modelo)
        {
            var sql = GetSelectTextFromResource("NFesPendentes.sql");
            var @params = new Dictionary<string, dynamic>
            {
                { "@cEmpresa", EmpresaId },
                { "@cNotaFiscalModelo", modelo }
            };

            var model = new NFePendenteDtoResult();

            return GetEntities<NFePendenteDtoResult>(model, sql, @params).ToArray();
        }
    }
}
