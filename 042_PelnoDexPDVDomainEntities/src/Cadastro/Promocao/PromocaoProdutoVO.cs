/*
 * Assigns a product to a promotion in TbCad_PromocaoProduto, keyed by both ids. It keeps the
 * product's normal sale price next to its promotional price.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Promocao
{
    [Table(Name = "TbCad_PromocaoProduto", Description = "Produtos de Promoções")]
    public class PromocaoProdutoVO : PdvEntity
    {
        #region Propriedades

        [CompositeKeyPart]
        [Column(Name = "cPromocao")]
        public double PromocaoId { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        [Column(Name = "PrecoVenda", Header = "Preço Venda")]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "PrecoPromocao", Header = "Preço Promoção")]
        public decimal PrecoPromocao { get; set; }

        /// <summary>
        /// Shows both key ids, e.g. "4 - 305"; the prices are not part of the text.
        /// </summary>
        public override string DefaultText => $"{PromocaoId} - {ProdutoId}";

        #endregion
    }
}
