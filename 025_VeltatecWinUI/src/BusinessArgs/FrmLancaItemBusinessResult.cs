/*
 * Values the item entry returns once confirmed: discount and surcharge each as value and as
 * percentage, and unit and total prices both before (Bruto) and after (Liquido) them.
 */
namespace Veltatec.Win.UI.BusinessArgs
{
    /// <summary>
    /// Quantity, prices, discount and surcharge confirmed in the item entry.
    /// </summary>
    public class FrmLancaItemBusinessResult
    {
        public decimal PrecoVenda { get; set; }
        public decimal Quantidade { get; set; }
        public decimal DescontoValor { get; set; }
        public decimal DescontoPercentual { get; set; }
        public decimal AcrescimoValor { get; set; }
        public decimal AcrescimoPercentual { get; set; }
        public decimal PrecoTotalBruto { get; set; }
        public decimal PrecoTotalLiquido { get; set; }
        public decimal PrecoUnitarioBruto { get; set; }
        public decimal PrecoUnitarioLiquido { get; set; }
    }
}
