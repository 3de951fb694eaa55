using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// View de Consulta de Preços.
    /// </summary>
    [Table(Name = "VwCad_ProdutoConsultaBuscaPreco", Description = "View de Consulta de Preços", IsView = true, Resource = "View.VwCad_ProdutoConsultaBuscaPreco.sql")]
    public class ProdutoConsultaBuscaPrecoVW : PelnoDexEntity
    {
        /// <summary>
        /// Id Embalagem do Produto.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cProdutoEmbalagem", Header = "Código Embalagem", Description = "Código da Embalagem")]
        public Nullable<double> Id { get; set; }

        /// <summary>
        /// Descrição Embalagem do Produto.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição Embalagem", Description = "Descrição Embalagem")]
        public string Descricao { get; set; }


        /// <summary>
        /// Id do Produto.
        /// </summary>
        [Column(Name = "cProduto", Header = "cProduto", Description = "Código do Produto")]
        public double Produto { get; set; }

        /// <summary>
        /// EAN dos Produtos.
        /// </summary>
        [Column(Name = "Ean", Header = "Código de barras", Description = "Código de barras")]
        public string Ean { get; set; }

        /// <summary>
        /// Preço dos Produtos.
        /// </summary>
        [Column(Name = "PrecoVenda", Header = "Preço de Venda", Description = "Preço de Venda")]
        public decimal PrecoVenda { get; set; }
    }
}
