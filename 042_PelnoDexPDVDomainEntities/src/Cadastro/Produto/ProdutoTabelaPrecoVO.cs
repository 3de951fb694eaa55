/*
 * Maps product prices per price table in TbCad_ProdutoTabelaPreco, keyed by a nullable table id
 * together with the product id. Each row holds a retail price, a wholesale price and a wholesale
 * quantity. DefaultText picks one of two formats depending on whether a table id is present.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoTabelaPreco", Description = "Preços de Produtos/Mercadorias")]
    public class ProdutoTabelaPrecoVO : PdvEntity
    {
        #region Propriedades

        [CompositeKeyPart]
        [Column(Name = "cTabelaPreco")]
        public double? TabelaPrecoId { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        [Column(Name = "PrecoVenda")]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "PrecoAtacado")]
        public decimal PrecoAtacado { get; set; }

        [Column(Name = "QuantidadeAtacado")]
        public decimal QuantidadeAtacado { get; set; }

        public override string DefaultText => GetDefaultText();

        #endregion

        #region Métodos

        /// <summary>
        /// With TabelaPrecoId null, ProdutoId 7 and PrecoVenda 12.50m, this gives "7 (12.50)". With
        /// TabelaPrecoId 3 it gives "3 - 7 (12.50)". The decimal separator follows the current
        /// culture.
        /// </summary>
        private string GetDefaultText()
        {
            if (!TabelaPrecoId.HasValue)
                return $"{ProdutoId} ({PrecoVenda})";

            return $"{TabelaPrecoId} - {ProdutoId} ({PrecoVenda})";
        }

        #endregion
    }
}
