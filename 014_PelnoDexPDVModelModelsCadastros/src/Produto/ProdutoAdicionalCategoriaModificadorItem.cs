/*
 * Reuses every ProdutoAdicionalCategoriaItem field, unchanged, under a separate type name.
 */
namespace PelnoDex.PDV.Model.Models.Cadastros.Produto
{
    public class ProdutoAdicionalCategoriaModificadorItem : ProdutoAdicionalCategoriaItem
    {
    }
}
