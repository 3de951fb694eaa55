using System;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// The filters of the pre-sale list: one pre-sale, a seller, a customer and a date range, each
    /// optional.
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
