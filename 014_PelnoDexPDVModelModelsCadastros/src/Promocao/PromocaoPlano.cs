using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Promocao
{
    /// <summary>
    /// This is a link row between a promotion and a plan. ToString shows both ids, for example "12
    /// - 4".
    /// </summary>
    public class PromocaoPlano : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cPromocao")]
        public double PromocaoId { get; set; }
        [Column("cPlano")]
        public double PlanoId { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => $"{(object)this.PromocaoId} - {(object) this.PlanoId}";
    }
}
