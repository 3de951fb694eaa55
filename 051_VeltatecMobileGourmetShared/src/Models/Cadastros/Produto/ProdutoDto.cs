/*
 * Product row with stock, sale price, a Checksum string, an optional add-on category id and a
 * fractional-quantity flag. ToString shows Descricao and falls back to the type name only when it
 * is null, not when it is empty.
 */
namespace Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Produto
{
    public class ProdutoDto : Contracts.Entity
    {
        public double Id { get; set; }
        public string Descricao { get; set; }
        public string Unidade { get; set; }
        public double ProdutoId { get; set; }
        public double GrupoId { get; set; }
        public decimal EstoqueAtual { get; set; }
        public decimal PrecoVenda { get; set; }
        public string Checksum { get; set; }
        public double? ProdutoAdicionalCategoriaId { get; set; }
        public bool PermiteQtdFracionada { get; set; }

        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
