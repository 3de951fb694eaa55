/*
 * Reads one product's sale price and promotion price within one promotion from the
 * VwPromocaoProdutoPDV view. The row is keyed by promotion and product. PromocaoId reads the same
 * cPromocao column that PdvPromocaoVW uses as its Id.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Promocao
{
    /// <summary>
    /// These prices are decimal, while PdaProdutoVW keeps PrecoVenda and PrecoPromocao as double.
    /// </summary>
    [Table(Name = "VwPromocaoProdutoPDV", Description = "TbCad_PromocaoProduto")]
    public class PdvPromocaoProdutoVW : SafeEntity
    {
        /// <summary>
        /// Codigo da Promocao
        /// </summary>
        [CompositeKeyPart, Column(Name = "cPromocao")]
        public double PromocaoId { get; set; }

        /// <summary>
        /// Codigo da produto
        /// </summary>
        [CompositeKeyPart, Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        /// <summary>
        /// PrecoVenda
        /// </summary>
        [Column(Name = "PrecoVenda")]
        public decimal PrecoVenda { get; set; }

        /// <summary>
        /// PrecoPromocao
        /// </summary>
        [Column(Name = "PrecoPromocao")]
        public decimal PrecoPromocao { get; set; }
    }
}
