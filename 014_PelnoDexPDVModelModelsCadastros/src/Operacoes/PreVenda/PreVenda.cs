/*
 * Data record of a pre-sale header of one company, keyed by cAtendimento. It has optional
 * salesperson, customer, channel and DAV links, plus the date, total, freight and Tipo. ValorTotal
 * and FreteValor are stored values, and nothing here sums the items.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// A pre-sale (or order, quote) of the back office, loaded into the PDV's service records.
    /// </summary>
    public class PreVenda : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cAtendimento")]
        public double Id { get; set; }
        [Column("cVendedor")]
        public double? VendedorId { get; set; }
        [Column("cCliente")]
        public double? ClienteId { get; set; }
        [Column("cCanalVenda")]
        public double? CanalVendaId { get; set; }
        public DateTime DataHora { get; set; }
        public decimal ValorTotal { get; set; }
        public string Comprador { get; set; }
        public string Observacoes { get; set; }
        [Column("cDav")]
        public double? DavId { get; set; }
        public decimal FreteValor { get; set; }
        public int Tipo { get; set; }
    }
}
