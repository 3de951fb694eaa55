/*
 * Maps one row of a monthly view keyed by company, product packaging, year and month, carrying the
 * average unit value, quantity and net total. Its property names, types and column names match
 * WidgetProdutoHistoricoVendasMensalVW field for field; only the view it is bound to differs.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Widget.Produto
{
    [Table(Name = @"VwWidget_ProdutoHistoricoNfFornecedorMensal", IsView = true, Resource = "View.VwWidget_ProdutoHistoricoNfFornecedorMensal.sql")]
    public class ProdutoHistoricoNfFornecedorMensalVW : PelnoDexEntity
    {
        /// <summary>
        /// Company and packaging codes are non-nullable doubles here, while most other widget views
        /// declare cEmpresa as double?.
        /// </summary>
        [Column(Name = "cEmpresa", Header = "Empresa")]
        public double CodigoEmpresa { get; set; }

        [Column(Name = "cProdutoEmbalagem", Header = "Produto Embalagem")]
        public double CodigoProdutoEmbalagem { get; set; }

        [Column(Name = "Ano", Header = "Ano")]
        public int Ano { get; set; }

        [Column(Name = "Mes", Header = "Mês")]
        public int Mes { get; set; }

        [Column(Name = "ValorUnitarioMedio", Header = "Valor Unitario Médio")]
        public decimal ValorUnitarioMedio { get; set; }

        [Column(Name = "Qtd", Header = "Qtd")]
        public decimal Quantidade { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "Valor Total Liquido")]
        public decimal ValorTotalLiquido { get; set; }
    }
}
