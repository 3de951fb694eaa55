/*
 * Serves add-on product data to the point of sale. It returns add-on categories as CSV, and
 * category items either for one category or for a category paired with a modifier category. Each
 * method builds its query through an extension method on this repository, passing a view constant.
 * The query then goes to the inherited GetCsvResult or GetEntities.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class ProdutoAdicionalPelnoDexRepository : PelnoDexRepository, Contracts.IProdutoAdicionalRepository
    {

        public CsvResult CategoriasCsv()
        {
            return GetCsvResult<ProdutoAdicionalCategoria>(this.ProdutoAdicionalCategoriaCsvQueryTuple<ProdutoAdicionalPelnoDexRepository>(VW_CAD_PRODUTO_ADICIONAL_CATEGORIA_PDV));
        }

        public IList<ProdutoAdicionalCategoriaItem> CategoriaItens(double categoriaId)
        {
            // ToArray enumerates the result before returning, so the caller gets a fixed-size
            // array; calling Add on the returned IList throws.
            return GetEntities<ProdutoAdicionalCategoriaItem>(this.ProdutoAdicionalCategoriaItemQuery<ProdutoAdicionalPelnoDexRepository>(VW_CAD_PRODUTO_ADICIONAL_CATEGORIA_ITEM_PDV, categoriaId)).ToArray();
        }

        public IList<ProdutoAdicionalCategoriaItem> CategoriaModificadoresItens(double categoriaId, double categoriaModificadorId)
        {
            // Returns the same item type as CategoriaItens but reads a different view and also
            // filters by the modifier category id.
            return GetEntities<ProdutoAdicionalCategoriaItem>(this.ProdutoAdicionalCategoriaItemQuery<ProdutoAdicionalPelnoDexRepository>(VW_CAD_PRODUTO_ADICIONAL_CATEGORIA_ITEM_MODIFICADOR_PDV, categoriaId, categoriaModificadorId)).ToArray();
        }
    }
}
