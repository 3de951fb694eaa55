/*
 * Maps rows of VwCad_ProdutoQuantidadePendente, each pairing a product id, which is the key part,
 * with a decimal pending quantity.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// No DefaultText override exists here, so the display text comes from PdvEntity unchanged.
    /// </summary>
    [Table(Name = "VwCad_ProdutoQuantidadePendente", Description = "Produtos/Mercadorias - Quantidade Pendente")]
    public class ProdutoQuantidadePendenteVW : PdvEntity
    {
        #region Propriedades

        /// <summary>
        /// Id do Produto
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cProduto", Header = "Código")]
        public double ProdutoId { get; set; }

        /// <summary>
        /// Quantidade Pendente
        /// </summary>
        [Column(Name = "QuantidadePendente", Header = "Quantidade Pendente")]
        public decimal QuantidadePendente { get; set; }

        #endregion
    }
}
