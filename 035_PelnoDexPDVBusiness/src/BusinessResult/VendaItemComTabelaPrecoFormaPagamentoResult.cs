/*
 * Holds a product's sale price next to its price in a given price table for a given payment form,
 * with the ids and descriptions of both. ToString uses the table description unless it is null or
 * empty.
 */
namespace PelnoDex.PDV.Business.BusinessResult
{
    public class VendaItemComTabelaPrecoFormaPagamentoResult
    {
        #region declarations

        public double ProdutoId { get; set; }
        public int TabelaPrecoId { get; set; }
        public string TabelaPrecoDescricao { get; set; }
        public int FormaPagamentoId { get; set; }
        public string FormaPagamentoDescricao { get; set; }
        public decimal PrecoVenda { get; set; }
        public decimal PrecoTabela { get; set; }

        #endregion

        public override string ToString()
        {
            return string.IsNullOrEmpty(this.TabelaPrecoDescricao) ? base.ToString() : this.TabelaPrecoDescricao;
        }
    }
}
