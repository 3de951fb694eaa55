/*
 * Company with id and name; it overrides GetId, so GetId does not throw here.
 */
namespace Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Empresa
{
    public class EmpresaDto : Contracts.Entity
    {
        public double Id { get; set; }
        public string NomeRazao { get; set; }

        /// <summary>
        /// Ids above zero become text, e.g. 7 gives "7"; zero or negative ids give an empty id.
        /// </summary>
        public override string GetId() => this.Id > 0 ? $"{ this.Id }" : string.Empty;
        public override string ToString() => this.NomeRazao ?? base.ToString();
    }
}
