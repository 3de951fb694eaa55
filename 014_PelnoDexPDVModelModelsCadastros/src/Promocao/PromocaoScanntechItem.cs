using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Promocao
{
    /// <summary>
    /// An item row is keyed by promotion plus cPromocaoItem. ToString omits Tipo and Quantidade.
    /// </summary>
    public class PromocaoScanntechItem : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cPromocao")]
        public double PromocaoId { get; set; }
        [Column("cPromocaoItem")]
        public double PromocaoItemId { get; set; }
        public int Tipo { get; set; }
        public int Quantidade { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => $"{(object)this.PromocaoId} - {(object)this.PromocaoItemId}";
    }
}
