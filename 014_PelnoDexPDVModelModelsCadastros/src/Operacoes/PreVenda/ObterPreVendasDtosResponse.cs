using System.Collections.Generic;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// The pre-sales found, with their items and payments.
    /// </summary>
    public class ObterPreVendasDtosResponse
    {
        public IList<PreVendaDto> PreVendas { get; set; }
        public IList<PreVendaItem> PreVendasItens { get; set; }
        public IList<PreVendaFaturamento> PreVendasFaturamentos { get; set; }
    }
}
