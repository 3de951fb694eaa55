using System;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// The pre-sales a PDV takes into one sale, with the sale, register, operator, seller and
    /// customer they are taken for.
    /// </summary>
    public class PreVendaIncluisao : Entity
    {
        public double VendaId { get; set; }
        public double ClienteId { get; set; }
        public double RegistradoraId { get; set; }
        public double OperadorId { get; set; }
        public double VendedorId { get; set; }
        public string Comprador { get; set; }
        public DateTime DataMovimento { get; set; }
        public string NumeroSerie { get; set; }
        public double[] PreVendaIds { get; set; }
    }
}
