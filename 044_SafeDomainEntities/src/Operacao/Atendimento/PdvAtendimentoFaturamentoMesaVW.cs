/*
 * Maps rows of the VwAtendimentoMesaFaturamentoPDV view, flagged IsView. Each row holds
 * FormaPagamentoId, Valor, QuantidadeParcelas and IsConfirmado. It also carries card fields
 * (RedeCartaoId, BandeiraCartaoId, NrAutorizacao, NrDoc, Fone, IsCredito) and bank fields
 * (BancoId, Agencia, NumeroConta and the Titular values). Rows are keyed by
 * cAtendimentoFaturamento with cAtendimento and Tipo. The same cAtendimentoFaturamento column is a
 * key part of PdvAtendimentoFaturamentoMesaParcelaVW.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Atendimento
{
    [Table(
        Name        = "VwAtendimentoMesaFaturamentoPDV",
        Description = "TbOpr_AtendimentoFaturamTemp",
        IsView      = true
    )]
    public class PdvAtendimentoFaturamentoMesaVW : SafeEntity
    {
        /// <summary>
        /// Id, AtendimentoId and Tipo form the key together. Tipo also appears as a key part in the
        /// other Atendimento views, where it sits beside cAtendimento.
        /// </summary>
        [CompositeKeyPart]
        [Column(
            Name = "cAtendimentoFaturamento"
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

        [Column(
            Name = "cFormaPagamento"
        )]
        public double FormaPagamentoId { get; set; }

        [Column(
            Name = "Valor"
        )]
        public decimal Valor { get; set; }

        /// <summary>
        /// Nothing here checks QuantidadeParcelas against the number of
        /// PdvAtendimentoFaturamentoMesaParcelaVW rows that share this row's
        /// cAtendimentoFaturamento value.
        /// </summary>
        [Column(
            Name = "QtdeParcelas"
        )]
        public int QuantidadeParcelas { get; set; }

        [Column(
            Name = "IsConfirmado"
        )]
        public bool IsConfirmado { get; set; }

        /// <summary>
        /// The card and bank ids are nullable, so a row can carry no RedeCartaoId, BandeiraCartaoId
        /// or BancoId value.
        /// </summary>
        [Column(
            Name = "cRedeCartao"
        )]
        public double? RedeCartaoId { get; set; }

        [Column(
            Name = "cBandeiraCartao"
        )]
        public double? BandeiraCartaoId { get; set; }

        [Column(
            Name = "NrAutorizacao"
        )]
        public string NrAutorizacao { get; set; }

        [Column(
            Name = "NrDoc"
        )]
        public string NrDoc { get; set; }

        [Column(
            Name = "Fone"
        )]
        public string Fone { get; set; }

        [Column(
            Name = "IsCredito"
        )]
        public bool IsCredito { get; set; }

        [Column(
            Name = "cBanco"
        )]
        public double? BancoId { get; set; }

        [Column(
            Name = "Agencia"
        )]
        public string Agencia { get; set; }

        [Column(
            Name = "NumeroConta"
        )]
        public string NumeroConta { get; set; }

        [Column(
            Name = "TitularCpfCnpj"
        )]
        public string TitularCpfCnpj { get; set; }

        [Column(
            Name = "TitularNome"
        )]
        public string TitularNome { get; set; }

        [Column(
            Name = "TitularFone"
        )]
        public string TitularFone { get; set; }
    }
}
