/*
 * Maps VwPreVendaPDV, the header of a pre-sale with its seller, customer, date and time, total,
 * buyer, notes, linked DAV, discount reversal and an int type.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwPreVendaPDV", Description = "TbOpr_AtendimentoTemp")]
    public class PdvPreVendaVW : SafeEntity
    {
        /// <summary>
        /// This id is the only key part, and its cAtendimento column is the one the item and
        /// payment views also carry in their keys.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cAtendimento")]
        public double Id { get; set; }

        [Column(Name = "cVendedor")]
        public double? VendedorId { get; set; }

        [Column(Name = "cCliente")]
        public double? ClienteId { get; set; }

        [Column(Name = "DataHora")]
        public DateTime DataHora { get; set; }

        [Column(Name = "ValorTotal")]
        public decimal ValorTotal { get; set; }

        [Column(Name = "Comprador")]
        public string Comprador { get; set; }

        [Column(Name = "Observacoes")]
        public string Observacoes { get; set; }

        [Column(Name = "cDAV")]
        public double? DavId { get; set; }

        [Column(Name = "EstornoDesconto")]
        public decimal EstornoDesconto { get; set; }

        [Column(Name = "Tipo")]
        public int Tipo { get; set; }
    }
}
