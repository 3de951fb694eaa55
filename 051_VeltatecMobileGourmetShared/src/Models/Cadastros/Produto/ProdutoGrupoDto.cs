/*
 * Product group with a description and a Checksum; ToString shows Descricao, or the type name when
 * it is null.
 */
namespace Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Produto
{
    public class ProdutoGrupoDto : Contracts.Entity
    {
        public double Id { get; set; }
        public string Descricao { get; set; }
        public string Checksum { get; set; }

        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
