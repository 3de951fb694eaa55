/*
 * Maps rows of the VwAtendimentoMesaPedidoPDV view, one per pedido within an atendimento, with
 * VendedorId, PontoVendaId and the DataHora, send and print times. Its key combines
 * cAtendimentoMesaPedido and cAtendimento. The same cAtendimentoMesaPedido column is referenced by
 * PdvAtendimentoItemMesaVW.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Atendimento
{
    [Table(
        Name        = "VwAtendimentoMesaPedidoPDV",
        Description = "TbOpr_AtendimentoMesaPedidoTemp",
        IsView      = true
    )]
    public class PdvAtendimentoMesaPedidoVW : SafeEntity
    {
        [CompositeKeyPart]
        [Column(
            Name = "cAtendimentoMesaPedido"
        )]
        public double Id { get; set; }

        [CompositeKeyPart]
        [Column(
            Name = "cAtendimento"
        )]
        public double AtendimentoId { get; set; }

        [Column(
            Name = "cVendedor"
        )]
        public double VendedorId { get; set; }

        [Column(
            Name = "cPontoVenda"
        )]
        public double? PontoVendaId { get; set; }
        
        [Column(
            Name = "DataHora"
        )]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// The send and print times are nullable while DataHora is not, so only those two can be
        /// absent.
        /// </summary>
        [Column(
            Name = "DataHoraEnvio"
        )]
        public DateTime? DataHoraEnvio { get; set; }

        [Column(
            Name = "DataHoraImpressao"
        )]
        public DateTime? DataHoraImpressao { get; set; }

    }
}
