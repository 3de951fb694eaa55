/*
 * Maps the kitchen orders of a table ticket from a view, each with its seller, optional point of
 * sale, creation time, and send and print times.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using System;
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// The kitchen orders of a table ticket as the PDV keeps them (its
    /// TbOpr_AtendimentoMesaPedidoTemp).
    /// </summary>
    [Table(Name = "VwOpr_AtendimentoMesaPedidoPDV", Description = "TbOpr_AtendimentoMesaPedidoTemp", IsView = true)]
    public class AtendimentoMesaPedidoPdvVW : PelnoDexEntity
    {
        /// <summary>
        /// The key is made of the order id and its attendance id together.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cAtendimentoMesaPedido")]
        public double Id { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cAtendimento")]
        public double AtendimentoId { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "cVendedor")]
        public double VendedorId { get; set; }

        [Column(Name = "cPontoVenda")]
        public double? PontoVendaId { get; set; }

        [Column(Name = "DataHora")]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Both later times are nullable, so an order row can exist before it is sent or printed.
        /// </summary>
        [Column(Name = "DataHoraEnvio")]
        public DateTime? DataHoraEnvio { get; set; }

        [Column(Name = "DataHoraImpressao")]
        public DateTime? DataHoraImpressao { get; set; }
    }
}
