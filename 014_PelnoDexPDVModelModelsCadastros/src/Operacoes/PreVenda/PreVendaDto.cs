/*
 * Listing shape of a pre-sale. It has the same keys as PreVenda, plus the salesperson and customer
 * names, the payment form id and description, and the user. Column marks the key and reference
 * columns, while the text fields carry no attribute. The names are separate strings, and this
 * class does not keep them in step with the ids.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// A pre-sale as the PDV lists them for the operator to pick.
    /// </summary>
    public class PreVendaDto : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cAtendimento")]
        public double Id { get; set; }
        public int Tipo { get; set; }
        [Column("cVendedor")]
        public double? VendedorId { get; set; }
        public string VendedorNomeRazao { get; set; }
        [Column("cCliente")]
        public double? ClienteId { get; set; }
        public string ClienteNomeRazao { get; set; }
        public DateTime DataHora { get; set; }
        public decimal ValorTotal { get; set; }
        public string Comprador { get; set; }
        public string Observacoes { get; set; }
        [Column("cDav")]
        public double? DavId { get; set; }
        [Column("cFormaPagamento")]
        public double? FormaPagamentoId { get; set; }
        public string FormaPagamentoDescricao { get; set; }
        public string Usuario { get; set; }
        public decimal FreteValor { get; set; }
    }
}
