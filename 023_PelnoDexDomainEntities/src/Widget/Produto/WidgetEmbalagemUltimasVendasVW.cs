/*
 * Declares the VwWidget_EmbalagemUltimasVendas view: a gross sales value per month and year for a
 * packaging code within a company.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.Produto
{
    [Table(Name = @"VwWidget_EmbalagemUltimasVendas", IsView = true, Resource = "View.VwWidget_EmbalagemUltimasVendas.sql")]
    public class WidgetEmbalagemUltimasVendasVW : PelnoDexEntity
    {
        [Column(Name = @"Mes", Header = @"Mês", Description = @"Mês da venda do produto")]
        public int Mes { get; set; }

        [Column(Name = @"Ano", Header = @"Ano", Description = @"Ano da venda do produto")]
        public int Ano { get; set; }

        /// <summary>
        /// Valor is decimal?, unlike the non-nullable Valor of WidgetUltimasVendasVW. That class
        /// has the same month, year and value columns but no packaging code.
        /// </summary>
        [Column(Name = @"Valor", Header = @"Valor", Description = @"Valor Bruto do produto")]
        public decimal? Valor { get; set; }

        [Column(Name = @"ProdutoEmbalagem", Header = @"Produto Embalagem", Description = @"ProdutoEmbalagem")]
        public double? ProdutoEmbalagem { get; set; }

        [Column(Name = @"cEmpresa", Header = @"Empresa", Description = @"Empresa")]
        public double? Empresa { get; set; }

    }
}
