/*
 * Data record for a salesperson of one company, with a password and card identifiers; CartaoId
 * maps the column CartaoID. ToString shows Descricao, or the base text when it is null.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Vendedor
{
    /// <summary>
    /// A salesperson of the company, as the PDV receives it.
    /// </summary>
    public class Vendedor : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cVendedor")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public string Senha { get; set; }
        [Column("CartaoID")]
        public string CartaoId { get; set; }
        public string CartaoRegistroId { get; set; }

        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
