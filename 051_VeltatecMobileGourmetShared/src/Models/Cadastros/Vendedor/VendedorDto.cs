/*
 * Seller with id, name and Senha; ToString shows Nome, or the type name when it is null.
 */
namespace Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Vendedor
{
    public class VendedorDto : Contracts.Entity
    {
        public double Id { get; set; }
        public string Nome { get; set; }
        public string Senha { get; set; }

        public override string ToString() => this.Nome ?? base.ToString();
    }
}
