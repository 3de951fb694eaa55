/*
 * Reads data on the company's own NF-e invoices for the current company, using SQL text loaded
 * from embedded resources by file name. UltimoNumero returns a single scalar for a given invoice
 * model and series. NFesPendentes maps its rows into NFePendenteDtoResult objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.PDV.Model.Models.Operacoes.NotaFiscalPropria;
using PelnoDex.PDV.Web.Repositories.Contracts;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class NotaFiscalPropriaPelnoDexRepository: PelnoDexRepository, INotaFiscalPropriaRepository
    {
        #region NFe

        public Double UltimoNumero(String modelo, String serie)
        {
            // The name includes ".sql" because this overload takes the full resource file name,
            // while the model-based overload appends the extension itself.
            var query = GetSelectTextFromResource("NFeUltimoNumero.sql");
            var parameters = new Dictionary<String, Object>
            {
                { "@cEmpresa", EmpresaId },
                { "@cNotaFiscalModelo", modelo },
                { "@Serie", serie },
            };
            // The scalar is read as Decimal and converted to Double for the interface, so 1234m
            // becomes 1234.0.
            var ultimoNumero = ExecuteScalar<Decimal>(query, parameters);
            return Convert.ToDouble(ultimoNumero);
        }

        public IList<NFePendenteDtoResult> NFesPendentes(String modelo)
        {
            var query = GetSelectTextFromResource("NFesPendentes.sql");
            var parameters = new Dictionary<String, Object>
            {
                { "@cEmpresa", EmpresaId },
                { "@cNotaFiscalModelo", modelo },
            };

            var model = new NFePendenteDtoResult();
            return GetEntities(model, query, parameters).ToArray();
        }

        #endregion
    }
}
