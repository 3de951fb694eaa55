/*
 * Lists the products of each ScannTech promotion item in TbCad_PromocaoScanProd. The key combines
 * promotion id, item id and product id.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Promocao
{
    [Table(Name = "TbCad_PromocaoScanProd", Description = "Produtos de Promoções ScannTech")]
    public class PromocaoScanntechProdutoVO : PdvEntity
    {
        #region Propriedades

        [CompositeKeyPart]
        [Column(Name = "cPromocao")]
        public double PromocaoId { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cPromocaoItem")]
        public double PromocaoItemId { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        /// <summary>
        /// The item id is left out, so the same product under two items of one promotion shows the
        /// same text, e.g. "4 - 305".
        /// </summary>
        public override string DefaultText => $"{PromocaoId} - {ProdutoId}";

        #endregion

    }
}
