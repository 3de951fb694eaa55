/*
 * Join entity that assigns product packagings to a Scanntech promotion item; the item and the
 * packaging together form the key.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Scanntech
{
    [Table(Name = BaseVO.PrefixoTabela + "Cad_PromocaoScanntechProdutoEmbalagem", Description = "Promoções ScannTech - Produtos Embalagens")]
    public class PromocaoScanntechProdutoEmbalagemVO : PelnoDexEntity
    {
        #region Propriedades
        [CompositeKeyPart]
        [BelongsTo(Name = "cPromocaoItem", ForeignKey = "cPromocaoItem", Description = "Código do Item/Regra da Promoção", IsNullable = true)]
        public PromocaoScanntechItemVO PromocaoItem { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem", IsNullable = true)]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
        /// <summary>
        /// Promotion 7 and packaging 30 give "7 - 30". A missing item or promotion falls back to
        /// the base text, and a missing packaging leaves nothing after the dash.
        /// </summary>
        public override string DefaultText => PromocaoItem?.Promocao != null ? $"{PromocaoItem.Promocao.Id} - {ProdutoEmbalagem?.Id}" : base.DefaultText;
        #endregion

    }
}
