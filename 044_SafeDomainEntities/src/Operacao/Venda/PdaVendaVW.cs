/*
 * Reads the VwPdaVenda view, one row per PDA sale with its seller, customer, payment plan, date,
 * status, type, total, interest and a Condicional value.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwPdaVenda", IsView = true)]
    public class PdaVendaVW : SafeEntity
    {
        /// <summary>
        /// Marked IncrementalKey, the sale code read from Codigo is the row's key and has a
        /// protected setter.
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "Codigo")]
        public double Venda { get; protected set; }

        [Column(Name = "CodigoOrigem")]
        public double CodigoOrigem { get; set; }

        [Column(Name = "Vendedor")]
        public double Vendedor { get; set; }

        [Column(Name = "Cliente")]
        public double Cliente { get; set; }

        [Column(Name = "PlanoPagamento")]
        public double PlanoPagamento { get; set; }

        [Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }

        [Column(Name = "Status")]
        public string Status { get; set; }

        /// <summary>
        /// TipoPedido reads the Tipo column, and AcrescimoValor below reads Juros.
        /// </summary>
        [Column(Name = "Tipo")]
        public string TipoPedido { get; set; }

        [Column(Name = "TotalVenda")]
        public double TotalVenda { get; set; }

        [Column(Name = "Juros")]
        public double AcrescimoValor { get; set; }

        [Column(Name = "Condicional")]
        public double Condicional { get; set; }
    }
}
