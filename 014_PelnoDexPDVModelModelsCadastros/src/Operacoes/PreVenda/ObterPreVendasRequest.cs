using System.Collections.Generic;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// The pre-sales the PDV loads, whether their payment installments come too, and the price
    /// table of their products.
    /// </summary>
    public class ObterPreVendasRequest
    {
        public IList<PreVendaDto> PreVendas { get; set; }
        public bool IsExportarFaturamentoParcela { get; set; }
        public double TabelaPrecoId { get; set; }
    }
}
