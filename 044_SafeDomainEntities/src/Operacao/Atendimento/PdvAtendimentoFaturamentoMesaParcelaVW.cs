/*
 * Maps rows of the VwAtendimentoFaturamentoParcelaMesaPDV view, flagged IsView, each holding
 * Emissao, Vencimento, Valor and NumeroCheque. Its cAtendimentoFaturamento key part is the same
 * column that serves as Id in PdvAtendimentoFaturamentoMesaVW, which links each row to a row of
 * that view.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.Atendimento
{
    [Table(
        Name        = "VwAtendimentoFaturamentoParcelaMesaPDV",
        Description = "TbOpr_AtendimentoFatParcTemp",
        IsView      = true
    )]
    public class PdvAtendimentoFaturamentoMesaParcelaVW : SafeEntity
    {
        /// <summary>
        /// Four properties form the key together, so a row is identified only by the combination of
        /// Id, AtendimentoId, Tipo and AtendimentoFaturamentoId. Id alone is not the key.
        /// </summary>
        [CompositeKeyPart]
        [Column(
            Name = "cAtendimentoFaturamentoParcela"
        )]
        public double Id { get; set; }

        [CompositeKeyPart]
        [Column(
            Name = "cAtendimento"
        )]
        public double AtendimentoId { get; set; }

        [CompositeKeyPart]
        [Column(
            Name = "Tipo"
        )]
        public int Tipo { get; set; }

        [CompositeKeyPart]
        [Column(
            Name = "cAtendimentoFaturamento"
        )]
        public double AtendimentoFaturamentoId { get; set; }

        [Column(
            Name = "Emissao"
        )]
        public DateTime Emissao { get; set; }

        [Column(
            Name = "Vencimento"
        )]
        public DateTime Vencimento { get; set; }

        [Column(
            Name = "Valor"
        )]
        public decimal Valor { get; set; }

        [Column(
            Name = "NumeroCheque"
        )]
        public string NumeroCheque { get; set; }
    }
}
