using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Produto
{
    /// <summary>
    /// A price table may be tied to a client and/or a plan, and both links are nullable.
    /// </summary>
    public class TabelaPreco : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cTabelaPreco")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        [Column("cCliente")]
        public double? ClienteId { get; set; }
        [Column("cPlano")]
        public double? PlanoId { get; set; }
        /// <summary>
        /// This property has no Column attribute, so it maps by the name IdGestor.
        /// </summary>
        public double IdGestor { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
