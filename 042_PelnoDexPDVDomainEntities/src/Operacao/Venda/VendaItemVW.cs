/*
 * Reads sale items from the view VwOpr_VendaItem, inheriting every column of VendaItemVO and
 * adding totals that the view supplies, such as net prices and the total discount. Three members
 * are computed in the class from those columns: the net NF value, and how much discount is still
 * allowed in value and in percent.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaItem", Description = "Itens de Venda")]
    public class VendaItemVW : VendaItemVO
    {
        [Column(Name = "ProdutoId", Header = "Produto Id")]
        public double ProdutoId { get; set; }

        [Column(Name = "PrecoUnitarioLiquido",
            Header = "Preço Unitário",
            Description = "Preço Unitário Líquido do Produto")]
        public decimal PrecoUnitarioLiquido { get; set; }

        /// <summary>
        /// Filled by the view; the header gives its formula, e.g. 20.00 + 1.00 + 0.50 - 2.00 - 0.50
        /// = 19.00.
        /// </summary>
        [Column(Name = "PrecoTotalLiquido",
            Header = "Preço Total Líquido (PrecoTotalBruto + AcrescimoValor + AcrescimoValorRateioVenda - DescontoValor - DescontoValorRateioVenda)")]
        public decimal PrecoTotalLiquido { get; set; }

        [Column(Name = "PrecoTotalNaoPromocional",
            Header = "Preço Total Bruto (Quantidade * PrecoNaoPromocional")]
        public decimal PrecoTotalNaoPromocional { get; set; }

        [Column(Name = "DescontoMaximoValor",
            Header = "Desconto Máximo ($)")]
        public decimal DescontoMaximoValor { get; set; }

        [Column(Name = "DescontoValorTotal",
            Header = "Desconto($)")]
        public decimal DescontoValorTotal { get; set; }

        [Column(Name = "AcrescimoValorTotal",
            Header = "Acréscimo($)")]
        public decimal AcrescimoValorTotal { get; set; }

        [Column(Name = "ValorUnitarioComercialNF",
            Header = "Valor Unitário Comercialização - NF")]
        public decimal ValorUnitarioComercialNF { get; set; }

        [Column(Name = "ValorUnitarioTributavelNF",
            Header = "Valor Unitário Tributável - NF")]
        public decimal ValorUnitarioTributavelNF { get; set; }

        [Column(Name = "ValorBrutoProdutoNF",
            Header = "Valor Total Bruto - NF")]
        public decimal ValorBrutoProdutoNF { get; set; }

        /// <summary>
        /// For example, a gross value of 30.00 minus a total discount of 3.00 gives 29.00;
        /// surcharges are not added.
        /// </summary>
        public decimal ValorLiquidoProdutoNF => ValorBrutoProdutoNF - DescontoValorTotal;

        /// <summary>
        /// Retorna o desconto máximo restante para o item de venda
        /// </summary>
        public decimal DescontoMaximoValorRestante
        {
            get
            {
                // Only the item's own DescontoValor is subtracted; a maximum of 0 or less gives 0,
                // and 5.00 - 1.20 gives 3.80, negative if the discount exceeds the maximum.
                return MathUtils.Round(DescontoMaximoValor > 0 ? DescontoMaximoValor - DescontoValor : 0, 2);
            }
        }

        /// <summary>
        /// Retorna o desconto máximo percentual restante para o item de venda
        /// </summary>
        public decimal DescontoMaximoPercentualRestante
        {
            get
            {
                // Unlike the value form, there is no guard: 10 - 2.5 gives 7.5, and a zero maximum
                // with a 5 percent discount gives -5.
                return MathUtils.Round(DescontoMaximoPercentual - DescontoPercentual, 3);
            }
        }
    }
}
