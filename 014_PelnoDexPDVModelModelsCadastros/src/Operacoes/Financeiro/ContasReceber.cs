/*
 * Data record of a receivable title of one company and customer: document number, issue and due
 * dates, value, interest and fine rates, status and buyer. Column maps the keys, and PortadorId is
 * the only nullable one.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Operacoes.Financeiro
{
    /// <summary>
    /// An open receivable title of a customer.
    /// </summary>
    public class ContasReceber : Entity
    {
        [Column("cContasReceber")]
        public double Id { get; set; }
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cCliente")]
        public double ClienteId { get; set; }
        [Column("cPortador")]
        public double? PortadorId { get; set; }
        public string NumeroDocumento { get; set; }
        public DateTime Emissao { get; set; }
        public DateTime Vencimento { get; set; }
        public decimal Valor { get; set; }
        public decimal TaxaJuros { get; set; }
        public decimal TaxaMulta { get; set; }
        public string Observacoes { get; set; }
        public int Situacao { get; set; }
        public string Comprador { get; set; }
    }
}
