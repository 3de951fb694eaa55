using System.Collections.Generic;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// The pre-sales the PDV loads, and whether their instalments come along.
    /// </summary>
    public class ObterPreVendasRequest
    {
        public IList<PreVendaDto> PreVendas { get; set; }
        public bool IsExportarFaturamentoParcela { get; set; }
        public double? TabelaPrecoId { get; set; }
    }
}
