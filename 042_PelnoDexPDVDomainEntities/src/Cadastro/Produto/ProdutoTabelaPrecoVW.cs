/*
 * Extends ProdutoTabelaPrecoVO with a description, purchase and cost prices and their markups, and
 * names VwCad_ProdutoTabelaPreco as its table. The inherited key parts, prices and DefaultText all
 * still apply.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "VwCad_ProdutoTabelaPreco", Description = "Formação de Preços de Produtos/Mercadorias")]
    public class ProdutoTabelaPrecoVW : ProdutoTabelaPrecoVO
    {
        #region Propriedades

        [Column(Name = "Descricao")]
        public string Descricao { get; set; }

        [Column(Name = "PrecoCompra")]
        public decimal PrecoCompra { get; set; }

        [Column(Name = "PrecoCusto")]
        public decimal PrecoCusto { get; set; }

        [Column(Name = "MarkUpPrecoCompra")]
        public decimal MarkupPrecoCompra { get; set; }

        [Column(Name = "MarkUpPrecoCusto")]
        public decimal MarkupPrecoCusto { get; set; }

        #endregion
    }
}
