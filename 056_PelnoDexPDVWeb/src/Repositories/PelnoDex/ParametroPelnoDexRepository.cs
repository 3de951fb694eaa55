/*
 * Supplies configuration to the point of sale. Company parameters are exported as CSV from the
 * company-parameter view, and terminal parameters are returned as a list from the PDV table. Both
 * are scoped to EmpresaId.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Empresa;
using PelnoDex.PDV.Model.Models.Cadastros.Sistema;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class ParametroPelnoDexRepository : PelnoDexRepository, IParametroRepository
    {
        #region Csv

        public CsvResult EmpresaParametrosCsv()
        {
            var tuple = this.ParametroCsvQueryTyple(VW_SYS_EMPRESA_PARAMETRO_PDV, EmpresaId);

            return GetCsvResult<EmpresaParametro>(tuple);
        }

        #endregion


        /// <summary>
        /// A null id is passed to the query helper unchanged, together with the company id.
        /// </summary>
        public IList<PdvParametro> PdvParametrosJson(Int32? id)
        {
            var query = this.PdvParametroQuery(TB_PARAMETRO_PDV, id, EmpresaId);
            return GetEntities<PdvParametro>(query).ToArray();
        }
    }
}
