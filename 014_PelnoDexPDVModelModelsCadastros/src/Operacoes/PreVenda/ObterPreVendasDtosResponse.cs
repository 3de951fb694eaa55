using System.Collections.Generic;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// The pre-sales that match the filters, with their items and payments.
    /// </summary>
    public class ObterPreVendasDtosResponse
    {
        public IList<PreVendaDto> PreVendas { get; set; }
        public IList<PreVendaItemDto> PreVendasItens { get; set; }
        public IList<PreVendaFaturamentoDto> PreVendasFaturamentos { get; set; }
    }
}
