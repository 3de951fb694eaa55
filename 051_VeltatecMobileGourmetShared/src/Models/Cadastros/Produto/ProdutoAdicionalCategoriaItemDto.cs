/*
 * Describes one option in an add-on category. It carries separate flags and a price or discount
 * for adding, removing and modifying, plus packaging quantity and an optional modifier category
 * id. The flags are independent booleans. GetId is not overridden and throws.
 */
namespace Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Produto
{
    public class ProdutoAdicionalCategoriaItemDto : Contracts.Entity
    {
        public double? Id { get; set; }
        public double? ProdutoAdicionalId { get; set; }
        public string ProdutoAdicionalDescricao { get; set; }
        public double? ProdutoEmbalagemBaseId { get; set; }
        public string ProdutoEmbalagemBaseDescricao { get; set; }
        public decimal QtdeEmbalagem { get; set; }
        public bool IsAdicional { get; set; }
        public decimal PrecoAdicional { get; set; }
        public bool IsAceitaMultiplosAdicionais { get; set; }
        public bool IsRemovedor { get; set; }
        public decimal DescontoRemovedor { get; set; }
        public bool IsAceitaMultiplosRemovedores { get; set; }
        public bool IsModificador { get; set; }
        public decimal PrecoModificador { get; set; }
        public double? ProdutoAdicionalCategoriaModificadorId { get; set; }

        public override string ToString()
        {
            // Returns the first label with text: the add-on description, then the base packaging
            // description, then Id; a null Id gives an empty string, because an empty Nullable
            // returns "" from ToString.
            if (!string.IsNullOrEmpty(ProdutoAdicionalDescricao))
            {
                return ProdutoAdicionalDescricao;
            }
            else if (!string.IsNullOrEmpty(ProdutoEmbalagemBaseDescricao))
            {
                return ProdutoEmbalagemBaseDescricao;
            }
            return Id.ToString();
        }
    }
}
