/*
 * Maps a row of TbCad_ProdutoKit, where the main product id and the product id together form the
 * key. Each row also carries that product's sale price and quantity inside the kit.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoKit", Description = "Kits de Produtos/Mercadorias")]
    public class ProdutoKitVO : PdvEntity
    {
        #region Propriedades

        /// <summary>
        /// Id do Produto Principal
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cProdutoPrincipal")]
        public double ProdutoPrincipalId { get; set; }

        /// <summary>
        /// Id do Produto
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        /// <summary>
        /// Preco de Venda
        /// </summary>
        [Column(Name = "PrecoVenda", Header = "Preço Venda")]
        public decimal PrecoVenda { get; set; }

        /// <summary>
        /// Quantidade
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade")]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Joins both key parts, e.g. ProdutoPrincipalId 10 and ProdutoId 25 give "10 - 25"; price
        /// and quantity are left out.
        /// </summary>
        public override string DefaultText => $"{ProdutoPrincipalId} - {ProdutoId}";

        #endregion
    }
}
