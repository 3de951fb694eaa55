/*
 * Input handed to the item entry: the product, its table price and stock, whether the price may be
 * negotiated, and the discount it starts with and the most it may take.
 */
namespace Veltatec.Win.UI.BusinessArgs
{
    /// <summary>
    /// Product, price and discount limits the item entry starts from.
    /// </summary>
    public class FrmLancaItemBusinessArgs
    {
        public double ProdutoId { get; set; }
        public string Descricao { get; set; }
        /// <summary>
        /// Two decimal places for the unit price unless the caller sets another count.
        /// </summary>
        public int CasasDecimaisPrecoUnitario { get; set; } = 2;
        public decimal PrecoVendaTabela { get; set; }
        public bool IsPermitePrecoNegociado { get; set; }
        public decimal Quantidade { get; set; }
        public decimal DescontoMaximoPercentual { get; set; }
        public decimal DescontoPercentual { get; set; }
        public decimal EstoqueAtual { get; set; }
        public decimal ImbutidoValor { get; set; }
    }
}
