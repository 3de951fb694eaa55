/*
 * Serves product-group data for the company given at construction: a CSV built from
 * VW_CAD_PRODUTO_GRUPO_PDV, and one group's image read by id. The query text for each comes from
 * extension methods.
 */
using Dapper;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;

namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    public class ProdutoGrupoPelnoDexRepository : PelnoDexRepository, IProdutoGrupoRepository
    {
        public ProdutoGrupoPelnoDexRepository(DbConnection connection, int empresaId)
            : base(connection, empresaId)
        {
        }

        public CsvResultDTO GruposCsv()
        {
            return this.GetCsvResult<ProdutoGrupo>(this.GrupoCsvQueryTuple(VW_CAD_PRODUTO_GRUPO_PDV));
        }

        public ArquivoImage Foto(double grupoId)
        {
            // GrupoFotoQuery builds the query from the photo source and grupoId, and GetEntity
            // maps the result to ArquivoImage.
            return this.GetEntity<ArquivoImage>(this.GrupoFotoQuery(VW_CAD_PRODUTO_GRUPO_FOTO_PDV, grupoId));
        }
    }
}
