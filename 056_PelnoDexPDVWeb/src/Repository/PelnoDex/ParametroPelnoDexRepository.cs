/*
 * Reads settings: the company parameters as CSV from their view, restricted to EmpresaId, and the
 * point-of-sale parameter rows from the PDV table as PdvParametro entities. Those rows can be
 * filtered by an optional id.
 */
namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    using System.Data.Common;
    using System.Linq;

    public class ParametroPelnoDexRepository : PelnoDexRepository, IParametroRepository
    {
        public ParametroPelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO EmpresaParametrosCsv()
        {
            var query = this.ParametroCsvQueryTyple(VW_SYS_EMPRESA_PARAMETRO_PDV, EmpresaId);

            return GetCsvResult<EmpresaParametro>(query);
        }


        public System.Collections.Generic.IList<PdvParametro> PdvParametrosJson(double? id)
        {
            // The nullable id goes to the query builder unchanged; null and non-null ids are
            // handled there.
            var query = this.PdvParametroQuery(TB_PARAMETRO_PDV, id);

            return GetEntities<PdvParametro>(query).ToArray();
        }
    }
}
