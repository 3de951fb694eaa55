/*
 * Point of sale with an id and a description, shown by ToString.
 */
namespace Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.PontoVenda
{
    public class PontoVendaDto : Contracts.Entity
    {
        public double Id { get; set; }
        public string Descricao { get; set; }

        /// <summary>
        /// Follows the same rule as EmpresaDto: 3.0 gives "3", while zero or negative ids yield an
        /// empty string.
        /// </summary>
        public override string GetId() => this.Id > 0 ? $"{ this.Id }" : string.Empty;
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
