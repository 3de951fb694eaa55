/*
 * Maps rows of the VwAtendimentoMesaPDV view, one per cAtendimento and Tipo. Each row holds
 * VendedorId, ClienteId, DataHora, ValorTotal, Comprador, ComandaId, LocalizacaoComandaId,
 * EntregadorId, NumeroIntegrantes and Observacoes. Several of these columns also appear in
 * PdvAtendimentoMesaMapaVW, which adds names and descriptions but keys on cAtendimento alone.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Atendimento
{
    [Table(
        Name        = "VwAtendimentoMesaPDV",
        Description = "TbOpr_AtendimentoTemp",
        IsView      = true
    )]
    public class PdvAtendimentoMesaVW : SafeEntity
    {
        /// <summary>
        /// Id and Tipo together form the key, so the same cAtendimento can map to more than one row
        /// when Tipo differs.
        /// </summary>
        [CompositeKeyPart]
        [Column(
            Name = "cAtendimento"
        )]
        public double Id { get; set; }

        [CompositeKeyPart]
        [Column(
            Name = "Tipo"
        )]
        public int Tipo { get; set; }

        [Column(
            Name = "cVendedor"
        )]
        public double VendedorId { get; set; }

        [Column(
            Name = "cCliente"
        )]
        public double ClienteId { get; set; }

        [Column(
            Name = "DataHora"
        )]
        public DateTime DataHora { get; set; }

        [Column(
            Name = "ValorTotal"
        )]
        public decimal ValorTotal { get; set; }

        [Column(
            Name = "Comprador"
        )]
        public string Comprador { get; set; }

        [Column(
            Name = "cComanda"
        )]
        public double ComandaId { get; set; }

        [Column(
            Name = "cLocalizacaoComanda"
        )]
        public double? LocalizacaoComandaId { get; set; }

        [Column(
            Name = "cEntregador"
        )]
        public double? EntregadorId { get; set; }

        /// <summary>
        /// NumeroIntegrantes is a nullable int, so a row may carry no count at all rather than
        /// zero.
        /// </summary>
        [Column(
            Name = "NumeroIntegrantes"
        )]
        public int? NumeroIntegrantes { get; set; }

        [Column(
            Name = "Observacoes"
        )]
        public string Observacoes { get; set; }

    }
}
