/*
 * Describes one installment of a temporary billing entry: issue and due dates, amount, and an
 * optional check number, document number and holder id. The installment number and the parent
 * billing entry together identify it. DefaultText follows that parent to its service to build a
 * label.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_AtendimentoFatParcTemp", Description = "Tabela de Parcelas Faturamento de Atendimento")]
    public class AtendimentoFaturamentoParcelaTempVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cAtendimentoFaturamentoParcela", Header = "Parcela")]
        public double? Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cAtendimentoFaturamento", ForeignKey = "cAtendimentoFaturamento", IsNullable = false, Lazy = false)]
        public AtendimentoFaturamentoTempVO AtendimentoFaturamento { get; set; }

        [Column(Name = "Emissao", Header = "Emissão")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "NumeroCheque", Header = "Nr. Cheque", IsNullable = true)]
        public string NumeroCheque { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Nr. Documento", IsNullable = true)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "cPortador", Header = "Portador", IsNullable = true)]
        public double? PortadorId { get; set; }

        /// <summary>
        /// Id is double?, so this binds to Convert.ToInt32(object). A null Id gives 0 and 3.0 gives
        /// 3. 2.5 rounds to even and gives 2. A value beyond int range throws OverflowException.
        /// </summary>
        public int Parcela => Convert.ToInt32(Id);

        public override string DefaultText
        {
            get
            {
                // Both links are checked because the label needs the grandparent's Id; with
                // service 10, billing 2 and installment 3 it reads "Atendimento: 10 - Faturamento:
                // 2 - Parcela: 3".
                if (AtendimentoFaturamento == null || AtendimentoFaturamento.Atendimento == null)
                    return base.DefaultText;

                return $"Atendimento: {AtendimentoFaturamento.Atendimento.Id} - Faturamento: {AtendimentoFaturamento.Id} - Parcela: {Id}";
            }
        }
    }
}
