/*
 * Supplies operator data: a CSV export, a full list for loading, and one operator's load record.
 * Each method passes an operator or load view to an extension query builder and runs it through an
 * inherited helper.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using PelnoDex.PDV.Web.Repository.Extensions;

namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class OperadorSafeRepository : SafeRepository, IOperadorRepository
    {
        public OperadorSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO OperadoresCsv()
        {
            return GetCsvResult<Operador>(this.OperadorCsvQueryTyple(VW_OPERADOR_PDV));
        }

        public IList<Operador> OperadoresCarga()
        {
            // Runs the load query on the operator view and copies the results into an array.
            return this.GetEntities(this.OperadorCargaQuery(VW_OPERADOR_PDV)).ToArray();
        }

        public OperadorCarga Carga(double operadorId)
        {
            // Fetches a single load record from the load view by operator id.
            return GetEntity<OperadorCarga>(this.CargaQuery(VW_CARGA_PDV, operadorId));
        }
    }
}
