/*
 * Serves product groups as CSV by passing the query and field tuple built by GrupoCsvQueryTuple
 * for the product-group view to the generic GetCsvResult of SafeRepository.
 */
using System.Data.Common;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Extensions;

namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class ProdutoGrupoSafeRepository : SafeRepository, IProdutoGrupoRepository
    {
        public ProdutoGrupoSafeRepository(DbConnection connection, int empresaId)
            : base(connection, empresaId)
        {
        }

        public CsvResultDTO GruposCsv()
        {
            // The ProdutoGrupo type argument and the tuple from the extension are all GetCsvResult
            // receives.
            return GetCsvResult<ProdutoGrupo>(this.GrupoCsvQueryTuple(VW_PRODUTO_GRUPO_PDV));
        }

        public ArquivoImage Foto(double grupoId)
        {
            return null;
        }
    }
}
