using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Operador
{
    /// <summary>
    /// An operator belongs to one company. The vendedor, registradora and tesouraria links are all
    /// nullable.
    /// </summary>
    public class Operador : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cOperador")]
        public double Id { get; set; }
        public string Nome { get; set; }
        public string Senha { get; set; }
        [Column("cVendedor")]
        public double? VendedorId { get; set; }
        [Column("cRegistradora")]
        public double? RegistradoraId { get; set; }
        [Column("cTesouraria")]
        public double? TesourariaId { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Nome ?? base.ToString();
    }
}
