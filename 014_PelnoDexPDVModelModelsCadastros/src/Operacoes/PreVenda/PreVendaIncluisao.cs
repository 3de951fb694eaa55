using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// The pre-sales a PDV takes into one sale: the sale the PDV opens for them (id, series, day),
    /// its register, operator, seller, customer and buyer.
    /// </summary>
    public class PreVendaIncluisao
    {
        public double VendaId { get; set; }
        public string NumeroSerie { get; set; }
        public DateTime DataMovimento { get; set; }
        public double RegistradoraId { get; set; }
        public double OperadorId { get; set; }
        public double VendedorId { get; set; }
        public double ClienteId { get; set; }
        public string Comprador { get; set; }
        public IList<double> PreVendaIds { get; set; }
    }
}
