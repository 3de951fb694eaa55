/*
 * Reads pre-sale headers for the point of sale from the VwOpr_PreVendaPDV view. Each row holds one
 * sale with its company, optional seller, customer and DAV link, timestamp, total, buyer name and
 * notes.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.PDV
{
    [Table(Name = "VwOpr_PreVendaPDV", Description = "TbOpr_AtendimentoTemp", IsView = true)]
    public class PreVendaPdvVW : PelnoDexEntity
    {
        /// <summary>
        /// Id alone is the key, and it maps the same cAtendimento column that PreVendaItemPdvVW
        /// uses to tie items to their sale.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cAtendimento")]
        public double Id { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        /// <summary>
        /// The seller, customer and DAV ids are nullable, so a pre-sale can exist without any of
        /// them.
        /// </summary>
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
