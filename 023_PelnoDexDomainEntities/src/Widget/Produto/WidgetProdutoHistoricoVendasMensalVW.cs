/*
 * Declares a monthly sales history view per company and packaging, bound to
 * VwWidget_ProdutoHistoricoVendasMensal. It has the same property names, types and column names as
 * ProdutoHistoricoNfFornecedorMensalVW.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Widget.Produto
{
    [Table(Name = @"VwWidget_ProdutoHistoricoVendasMensal", IsView = true, Resource = "View.VwWidget_ProdutoHistoricoVendasMensal.sql")]
    public class WidgetProdutoHistoricoVendasMensalVW : PelnoDexEntity
    {
        [Column(Name = "cEmpresa", Header = "Empresa")]
        public double CodigoEmpresa { get; set; }

        [Column(Name = "cProdutoEmbalagem", Header = "Produto Embalagem")]
        public double CodigoProdutoEmbalagem { get; set; }

        [Column(Name = "Ano", Header = "Ano")]
        public int Ano { get; set; }

        [Column(Name = "Mes", Header = "Mês")]
        public int Mes { get; set; }

        /// <summary>
        /// The average unit value, quantity and net total come straight from the view; the class
        /// computes none of them from the others.
        /// </summary>
        [Column(Name = "ValorUnitarioMedio", Header = "Valor Unitario Médio")]
        public decimal ValorUnitarioMedio { get; set; }

        [Column(Name = "Qtd", Header = "Qtd")]
        public decimal Quantidade { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "Valor Total Liquido")]
        public decimal ValorTotalLiquido { get; set; }
    }
}
