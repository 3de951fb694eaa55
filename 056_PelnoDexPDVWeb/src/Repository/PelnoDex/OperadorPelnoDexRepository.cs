/*
 * Reads operator data: the operator list as CSV, the same view as entity objects for loading, and
 * the single load record for one operator. The first two are restricted to EmpresaId. The load
 * lookup is filtered by operator id only.
 */
namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    using System.Data.Common;
    using System.Collections.Generic;
    using System.Linq;

    public class OperadorPelnoDexRepository : PelnoDexRepository, IOperadorRepository
    {
        public OperadorPelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO OperadoresCsv()
        {
            var query = this.OperadorCsvQueryTyple(VW_CAD_OPERADOR_PDV, EmpresaId);

            return GetCsvResult<Operador>(query);
        }

        public IList<Operador> OperadoresCarga()
        {
            // This reads the same view as the CSV method above, but returns Operador entities in
            // an array instead of a CSV result.
            var query = this.OperadorCargaQuery(VW_CAD_OPERADOR_PDV, EmpresaId);

            return GetEntities<Operador>(query).ToArray();
        }

        public OperadorCarga Carga(double operadorId)
        {
            var query = this.CargaQuery(VW_OPR_OPERADOR_CARGA_PDV, operadorId);
            // GetEntity returns a single OperadorCarga rather than a list.
            return GetEntity<OperadorCarga>(query);
        }
    }
}
