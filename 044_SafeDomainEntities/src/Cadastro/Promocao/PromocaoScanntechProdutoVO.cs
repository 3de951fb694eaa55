using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Promocao
{
    /// <summary>
    /// Entidade de Promoção Scanntech Produtos
    /// </summary>
    [Table(Name = "PromocaoScanntechProduto", Description = "Promoções ScannTech - Produtos")]
    public class PromocaoScanntechProdutoVO : SafeEntity
    {
        /// <summary>
        /// Código da Promoção
        /// </summary>
        [CompositeKeyPart, Column(Name = "Promocao")]
        public double PromocaoId { get; set; }
        /// <summary>
        /// Item da Promoção
        /// </summary>
        [CompositeKeyPart, Column(Name = "PromocaoItem")]
        public double PromocaoItemId { get; set; }
        /// <summary>
        /// Código do produto
        /// </summary>
        [CompositeKeyPart, Column(Name = "Produto")]
        public double ProdutoId { get; set; }
        /// <summary>
        /// Shows promotion and product, for example "12 - 4051". PromocaoItemId is part of the key
        /// but left out of the text, so two rows can display the same text.
        /// </summary>
        public override string DefaultText => string.Format("{0} - {1}", PromocaoId, ProdutoId);
    }
}
