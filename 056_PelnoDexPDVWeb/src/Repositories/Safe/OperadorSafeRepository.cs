/*
 * Serves operator data from the Safe data source and hands load operations to
 * SafeIntegratorBusiness. CSV export and the load list read the VW_OPERADOR_PDV view through the
 * query extensions. Load status for one operator comes from VW_CARGA_PDV. Generating loads and
 * confirming that a load was received do not query; they pass EmpresaId and the input on to the
 * integrator.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class OperadorSafeRepository : SafeRepository, IOperadorRepository
    {
        public CsvResult OperadoresCsv()
        {
            return GetCsvResult<Operador>(this.OperadorCsvQueryTyple(VW_OPERADOR_PDV));
        }

        public void GerarCarga(IList<OperadorCarga> operadoresCarga)
        {
            // Write path: the company id from the base class is passed along with the operator
            // loads, and the repository itself runs no query.
            SafeIntegratorBusiness.GerarCargaOperadores(EmpresaId, operadoresCarga);
        }

        public IList<Operador> OperadoresCarga()
        {
            // ToArray reads all results in this call, so the returned list no longer depends on
            // the query.
            return GetEntities<Operador>(this.OperadorCargaQuery(VW_OPERADOR_PDV)).ToArray();
        }

        public OperadorCarga ChecarCarga(double operadorId)
        {
            // Looks up the load record for one operator id in VW_CARGA_PDV.
            return GetEntity<OperadorCarga>(this.CargaQuery(VW_CARGA_PDV, operadorId));
        }

        public void ConfirmarCarga(double operadorId)
        {
            SafeIntegratorBusiness.ConfirmarRecebimentoCargaOperador(EmpresaId, operadorId);
        }
    }
}
