using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Promocao
{
    /// <summary>
    /// A promotion is identified by company plus cPromocao. ToString shows the Id because the
    /// record has no description.
    /// </summary>
    public class Promocao : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cPromocao")]
        public double Id { get; set; }
        /// <summary>
        /// The two dates bound the promotion, but nothing here checks that DataInicial is not after
        /// DataFinal.
        /// </summary>
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Id.ToString();
    }
}
