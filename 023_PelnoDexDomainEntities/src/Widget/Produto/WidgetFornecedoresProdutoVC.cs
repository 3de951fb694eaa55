/*
 * Reads supplier entries for a product from VwWidget_FornecedoresProduto: posting date, quantity,
 * supplier name, and net unit and total values.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Widget.Produto
{
    /// <summary>
    /// Marked IsNotDefinition with no Resource, and no class shown here declares this view with
    /// IsView.
    /// </summary>
    [Table(Name = @"VwWidget_FornecedoresProduto", IsNotDefinition = true)]
    public class WidgetFornecedoresProdutoVC : PelnoDexEntity
    {
        [Column(Name = "DataLancamento", Header = "Data de Lançamento")]
        public DateTime DataLancamento { get; set; }

        [Column(Name = "Quantidade", Header = "Qtd")]
        public decimal Quantidade { get; set; }

        [Column(Name = "Fornecedor", Header = "Fornecedor")]
        public string Fornecedor { get; set; }

        /// <summary>
        /// Net unit and total values are separate columns; the class holds both and derives neither
        /// from the other.
        /// </summary>
        [Column(Name = "ValorUnitarioLiquido", Header = "Valor Unitario Liquido")]
        public decimal ValorUnitarioLiquido { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "Valor Total Liquido")]
        public decimal ValorTotalLiquido { get; set; }
    }
}
