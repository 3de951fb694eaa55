/*
 * Defines one rule line of a Scanntech promotion, tied to its parent promotion and holding a
 * numeric type and a quantity.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Scanntech
{
    [Table(Name = BaseVO.PrefixoTabela + "Cad_PromocaoScanntechItem", Description = "Promoções ScannTech - Itens")]
    public class PromocaoScanntechItemVO : PelnoDexEntity
    {
        #region Propriedades
        [IncrementalKey]
        [Column(Name = "cPromocaoItem", Header = "Código", Description = "Código do Item/Regra da Promoção")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cPromocao", ForeignKey = "cPromocao", Description = "Código da Promoção", IsNullable = false)]
        public PromocaoScanntechVO Promocao { get; set; }

        [Column(Name = "Tipo", Header = "Tipo", IsNullable = false)]
        public int Tipo { get; set; }

        [Column(Name = "Quantidade")]
        public decimal Quantidade { get; set; }
        
        /// <summary>
        /// Promotion 5 and item 12 give "5 - 12"; without a loaded promotion the base text is used.
        /// </summary>
        public override string DefaultText => Promocao != null ? $"{Promocao.Id} - {Id}" : base.DefaultText;
        #endregion

    }
}
