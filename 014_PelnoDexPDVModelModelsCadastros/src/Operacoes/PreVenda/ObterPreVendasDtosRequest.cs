using System;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// The filter of the pre-sales the PDV asks the back office for.
    /// </summary>
    public class ObterPreVendasDtosRequest
    {
        public double? PreVendaId { get; set; }
        public double? VendedorId { get; set; }
        public double? ClienteId { get; set; }
        public DateTime? DataInicial { get; set; }
        public DateTime? DataFinal { get; set; }
    }
}
