/*
 * Declares the VwWidget_EmbalagemQtdVendida view: one row per month and year with an integer
 * quantity sold, tied to a packaging code and a company code.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.Produto
{
    /// <summary>
    /// The Resource names the .sql script for this view; WidgetEmbalagemQtdVendidaVC uses the same
    /// view name without one.
    /// </summary>
    [Table(Name = @"VwWidget_EmbalagemQtdVendida", IsView = true, Resource = "View.VwWidget_EmbalagemQtdVendida.sql")]
    public class WidgetEmbalagemQtdVendidaVW : PelnoDexEntity
    {
        [Column(Name = @"Mes", Header = @"Mês", Description = @"Mês da venda do produto")]
        public int Mes { get; set; }

        [Column(Name = @"Ano", Header = @"Ano", Description = @"Ano da venda do produto")]
        public int Ano { get; set; }

        [Column(Name = @"Quantidade", Header = @"Quantidade", Description = @"Qtd da venda do produto")]
        public int Quantidade { get; set; }

        /// <summary>
        /// This column is named ProdutoEmbalagem, whereas several sibling views name the packaging
        /// column cProdutoEmbalagem.
        /// </summary>
        [Column(Name = @"ProdutoEmbalagem", Header = @"Produto Embalagem", Description = @"ProdutoEmbalagem")]
        public double? ProdutoEmbalagem { get; set; }

        [Column(Name = @"cEmpresa", Header = @"Empresa", Description = @"Empresa")]
        public double? Empresa { get; set; }

    }
}
