/*
 * Reads month, year and sold quantity from VwWidget_EmbalagemQtdVendida, the same view that
 * WidgetEmbalagemQtdVendidaVW declares with IsView.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Widget.Produto
{
    /// <summary>
    /// Carries only three of the five columns of WidgetEmbalagemQtdVendidaVW, leaving out
    /// ProdutoEmbalagem and cEmpresa.
    /// </summary>
    [Table(Name = @"VwWidget_EmbalagemQtdVendida", IsNotDefinition = true)]
    public class WidgetEmbalagemQtdVendidaVC : PelnoDexEntity
    {
        [Column(Name = @"Mes", Header = @"Mês", Description = @"Mês da venda do produto")]
        public int Mes { get; set; }

        [Column(Name = @"Ano", Header = @"Ano", Description = @"Ano da venda do produto")]
        public int Ano { get; set; }

        [Column(Name = @"Quantidade", Header = @"Quantidade", Description = @"Qtd da venda do produto")]
        public int Quantidade { get; set; }

    }
}
