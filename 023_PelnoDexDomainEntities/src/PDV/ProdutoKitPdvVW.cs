/*
 * Lists the components of product kits for the point of sale, one row per component with its sale
 * price and quantity.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.PDV
{
    [Table(Name = "VwCad_ProdutoKitPDV", Description = "TbCad_ProdutoKit", IsView = true)]
    public class ProdutoKitPdvVW : PelnoDexEntity
    {
        /// <summary>
        /// The main product id and the component id together form the key, so a component appears
        /// at most once per kit.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cProdutoPrincipal")]
        public double ProdutoPrincipalId { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        [Column(Name = "PrecoVenda", Header = "Preço Venda")]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade")]
        public decimal Quantidade { get; set; }
    }
}
