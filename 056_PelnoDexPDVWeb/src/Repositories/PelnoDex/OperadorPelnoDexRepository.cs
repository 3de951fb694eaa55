/*
 * Handles point-of-sale operators and operator loads (carga). Operators are exported as CSV, or
 * listed for building loads, from the operator view scoped to EmpresaId. Creating a load and
 * confirming its receipt are delegated to the integrator business layer. ChecarCarga reads one
 * load row by operator id. No call order between these methods is enforced here.
 */
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using PelnoDex.PDV.Web.Repositories.Extensions;
using PelnoDex.PDV.Web.IntegratorBusiness;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class OperadorPelnoDexRepository : PelnoDexRepository, IOperadorRepository
    {
        #region Csv

        public CsvResult OperadoresCsv()
        {
            var tuple = this.OperadorCsvQueryTyple(VW_CAD_OPERADOR_PDV, EmpresaId);
            return GetCsvResult<Operador>(tuple);
        }
        #endregion

        #region Host


        /// <summary>
        /// The list is handed to the integrator business layer as is; this method neither queries
        /// nor checks anything.
        /// </summary>
        public void GerarCarga(IList<OperadorCarga> operadoresCarga)
        {
            PelnoDexIntegratorBusiness.GerarCargaOperadores(operadoresCarga);
        }

        public IList<Operador> OperadoresCarga()
        {
            var query = this.OperadorCargaQuery(VW_CAD_OPERADOR_PDV, EmpresaId);
            var operadores = GetEntities<Operador>(query);

            return operadores.ToArray();
        }

        /// <summary>
        /// Returns whatever GetEntity yields for the operator's row in the load view. Only the
        /// operator id is passed to the query helper, not EmpresaId.
        /// </summary>
        public OperadorCarga ChecarCarga(Double operadorId)
        {
            var model = this.CargaQuery(VW_OPR_OPERADOR_CARGA_PDV, operadorId);
            var result = GetEntity<OperadorCarga>(model);

            return result;
        }

        public void ConfirmarCarga(Double operadorId)
        {
            PelnoDexIntegratorBusiness.ConfirmarRecebimentoCargaOperador(operadorId);
        }

        #endregion
    }
}
