/*
 * Declares one instalment of a receivable billing for table
 * TbOpr_OperacaoFaturamentoReceberParcela, keyed by its incremental Id together with the parent
 * OperacaoFaturamentoReceberVO.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Domain.Entities.Operacao.Faturamento
{
    [Table(Name ="TbOpr_OperacaoFaturamentoReceberParcela", Description = "Tabela de Parcelas Faturamento de Operacao")]
    public class OperacaoFaturamentoReceberParcelaVO : PelnoDexEntity
    {

        [IncrementalKey]
        [Column(Name ="cOperacaoFaturamentoParcela", Header = "Parcela")]
        public double? Id { get; set; }

        /// <summary>
        /// The parent link uses ForeignKey cOperacaoFaturamento, which is the key column name
        /// declared by OperacaoFaturamentoReceberVO.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacaoFaturamento", ForeignKey = "cOperacaoFaturamento")]
        public OperacaoFaturamentoReceberVO OperacaoFaturamentoReceber { get; set; }

        [Column(Name = "Emissao", Header = "Emissão")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "Tipo", Header = "Tipo")]
        public FaturamentoTipoEnum Tipo { get; set; }

        [Column(Name = "NumeroCheque", Header = "Número", Description = "Número do Cheque", IsNullable = true)]
        public string NumeroCheque { get; set; }

        /// <summary>
        /// Parcela has no Column attribute and is computed from Id through Convert.ToInt32, which
        /// receives the nullable value boxed: a null Id gives 0 and an Id of 3 gives 3.
        /// </summary>
        public int Parcela { get { return Convert.ToInt32(Id); } }

    }
}
