/*
 * Defines the items of a ScannTech promotion in TbCad_PromocaoScanItem, keyed by promotion id plus
 * item id. Each item has a required type from PromocaoScanntechItemTipoEnum and an integer
 * quantity.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Promocao
{
    [Table(Name = "TbCad_PromocaoScanItem", Description = "Itens de Promoções ScannTech")]
    public class PromocaoScanntechItemVO : PdvEntity
    {
        #region Propriedades

        [CompositeKeyPart]
        [Column(Name = "cPromocao")]
        public double PromocaoId { get; set; }

        /// <summary>
        /// PromocaoScanntechProdutoVO uses the same cPromocao and cPromocaoItem columns in its own
        /// key.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cPromocaoItem")]
        public double PromocaoItemId { get; set; }

        [Column(Name = "Tipo", Header = "Tipo", IsNullable = false)]
        public PromocaoScanntechItemTipoEnum Tipo { get; set; }

        [Column(Name = "Quantidade")]
        public int Quantidade { get; set; }

        public override string DefaultText => $"{PromocaoId} - {PromocaoItemId}";

        #endregion
    }
}
