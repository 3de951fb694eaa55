/*
 * Reads company and PDV parameters from the Safe data source through the query extensions. Company
 * parameters come from VW_EMPRESA_PDV as CSV. PDV parameters come from VW_PARAMETRO_PDV as a list
 * of entities.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Empresa;
using PelnoDex.PDV.Model.Models.Cadastros.Sistema;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class ParametroSafeRepository : SafeRepository, IParametroRepository
    {
        public CsvResult EmpresaParametrosCsv()
        {
            return GetCsvResult<EmpresaParametro>(this.ParametroCsvQueryTyple(VW_EMPRESA_PDV));
        }

        public IList<PdvParametro> PdvParametrosJson(int? id)
        {
            // The nullable id goes unchanged to PdvParametroQuery, and ToArray reads all rows
            // before returning.
            return GetEntities<PdvParametro>(this.PdvParametroQuery(VW_PARAMETRO_PDV, id)).ToArray();
        }
    }
}
