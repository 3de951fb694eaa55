/*
 * Serves additional-product data for the Safe backend. Categories come from the query-less
 * GetCsvResult overload. Both item lookups return a new empty array whatever category ids are
 * passed, so callers get empty lists rather than null.
 */
using System.Collections.Generic;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class ProdutoAdicionalSafeRepository : SafeRepository, IProdutoAdicionalRepository
    {
        public CsvResult CategoriasCsv()
        {
            return GetCsvResult<ProdutoAdicionalCategoria>();
        }

        public IList<ProdutoAdicionalCategoriaItem> CategoriaItens(double categoriaId)
        {
            return new ProdutoAdicionalCategoriaItem[] { };
        }

        public IList<ProdutoAdicionalCategoriaItem> CategoriaModificadoresItens(double categoriaId, double categoriaModificadorId)
        {
            return new ProdutoAdicionalCategoriaItem[] { };
        }
    }
}
