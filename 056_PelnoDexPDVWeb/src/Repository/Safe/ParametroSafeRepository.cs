/*
 * Supplies configuration: company parameters as CSV through GetCsvResult, and point-of-sale
 * parameters as entities built from the parameter view.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using PelnoDex.PDV.Web.Repository.Extensions;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Empresa;

namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class ParametroSafeRepository : SafeRepository, IParametroRepository
    {
        public ParametroSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO EmpresaParametrosCsv()
        {
            return GetCsvResult<EmpresaParametro>(this.ParametroCsvQueryTyple(VW_EMPRESA_PDV));
        }

        public IList<PdvParametro> PdvParametrosJson(double? id)
        {
            // The nullable id goes straight to PdvParametroQuery, and the returned entities are
            // copied into an array.
            return GetEntities(this.PdvParametroQuery(VW_PARAMETRO_PDV, id)).ToArray();
        }
    }
}
