/*
 * Maps the PdaPedido table, the header of a PDA order, with its seller, customer, payment plan,
 * linked sale, batch, total, notes and one-character type and status codes.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "PdaPedido", Description = "Tabela de PDA Pedidos")]
    public class PdaPedidoVO : SafeEntity
    {
        /// <summary>
        /// With a private setter, only code inside this class can assign the key, so all other code
        /// treats it as read-only.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; private set; }

        [Column(Name = "Vendedor", Header = "Vendedor", IsNullable = false)]
        public double Vendedor { get; set; }

        /// <summary>
        /// IsOnlyDatePart = false keeps the time of day as well as the date; DataEmail below uses
        /// the same setting and may be null.
        /// </summary>
        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = false)]
        public DateTime Data { get; set; }

        [Column(Name = "Cliente", Header = "Cliente", IsNullable = false)]
        public double Cliente { get; set; }

        [Column(Name = "PlanoPagamento", Header = "Plano", IsNullable = true)]
        public double PlanoPagamento { get; set; }

        [Column(Name = "Venda", Header = "Venda", IsNullable = false)]
        public double Venda { get; set; }

        [Column(Name = "CodigoOrigem", Header = "CodigoOrigem", IsNullable = false)]
        public double CodigoOrigem { get; set; }

        [Column(Name = "Lote", Header = "Lote")]
        public double Lote { get; set; }

        /// <summary>
        /// Declares 0 as the column's default value.
        /// </summary>
        [Column(Name = "ValorTotal", Header = "Total", IsNullable = false, Default = 0)]
        public decimal ValorTotal { get; set; }

        /// <summary>
        /// Tipo and Status are limited to one character each; the codes they hold are not defined
        /// here.
        /// </summary>
        [Column(Name = "Tipo", Header = "Tipo", Length = 1)]
        public string Tipo { get; set; }

        [Column(Name = "Status", Header = "Status", Length = 1)]
        public string Status { get; set; }

        [Column(Name = "Obs", Header = "Observações", Length = 300)]
        public string Observacoes { get; set; }

        [Column(Name = "DataEmail", Header = "Data Email", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataEmail { get; set; }
    }
}
