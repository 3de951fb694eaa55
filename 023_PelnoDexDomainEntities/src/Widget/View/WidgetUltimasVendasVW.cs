/*
 * Declares the VwWidget_UltimasVendas view: a gross sales value per month and year for a company,
 * with no packaging column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.View
{
    [Table(Name = @"VwWidget_UltimasVendas", IsView = true, Resource = "View.VwWidget_UltimasVendas.sql")]
    public class WidgetUltimasVendasVW : PelnoDexEntity
    {
        [Column(Name = @"Mes", Header = @"Mês", Description = @"Mês da venda do produto")]
        public int Mes { get; set; }

        [Column(Name = @"Ano", Header = @"Ano", Description = @"Ano da venda do produto")]
        public int Ano { get; set; }

        /// <summary>
        /// Valor is non-nullable here, while WidgetEmbalagemUltimasVendasVW declares the same
        /// column as decimal?.
        /// </summary>
        [Column(Name = @"Valor", Header = @"Valor", Description = @"Valor Bruto do produto")]
        public decimal Valor { get; set; }

        [Column(Name = @"cEmpresa", Header = @"Empresa", Description = @"Empresa Bruto do produto")]
        public double? Empresa { get; set; }

    }
}
