/*
 * Carries an accepted delivery order as flat data: order identifiers, pickup code, payment form,
 * the money amounts, the customer's document and name, and the address fields. DataHora,
 * DataHoraAceitacao and Provider are nullable, so an order can arrive without an order time, an
 * acceptance time or a provider code.
 */
using System;

namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class IncluiDeliveryPedidoAceitoBusinessArgs
    {
        #region declarations
        public string PedidoId { get; set; }
        public string IdePedido { get; set; }
        public string CodigoColeta { get; set; }
        public DateTime? DataHora { get; set; }
        public string FormaPagamento { get; set; }
        public decimal SubTotal { get; set; }
        public decimal Desconto { get; set; }
        public decimal Frete { get; set; }
        public decimal Taxa { get; set; }
        public decimal ValorTotal { get; set; }
        public decimal Troco { get; set; }
        public string CpfCnpj { get; set; }
        public string NomeRazao { get; set; }
        public string Endereco { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Municipio { get; set; }
        public string Uf { get; set; }
        public string Cep { get; set; }
        public DateTime? DataHoraAceitacao { get; set; }
        public int? Provider { get; set; }
        #endregion
    }
}
