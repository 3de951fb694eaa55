/*
 * Data record for a cash register of one company, keyed by cEmpresa and cRegistradora. ToString
 * shows Descricao, or the base text when it is null.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Financeiro
{
    /// <summary>
    /// A cash register of the company.
    /// </summary>
    public class Registradora : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cRegistradora")]
        public double Id { get; set; }
        public string Descricao { get; set; }

        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
