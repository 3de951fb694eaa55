/*
 * Maps one installment of a payable billing operation onto the TbOpr_OperacaoFaturamentoParcela
 * table through the framework's mapping attributes. An installment is identified by its
 * incremental number together with the parent billing operation, and the read-only Parcela
 * property exposes that number as an int.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Faturamento
{
    [Table(Name = "TbOpr_OperacaoFaturamentoParcela", Description = "Tabela de Parcelas Faturamento de Operacao")]
    public class OperacaoFaturamentoPagarParcelaVO : PelnoDexEntity
    {
        #region Columns
        /// <summary>
        /// Incremental installment number, which forms the key together with the parent operation
        /// below, so the number is only meaningful under one billing operation.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cOperacaoFaturamentoParcela", Header = "Parcela")]
        public double? Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacaoFaturamento", ForeignKey = "cOperacaoFaturamento")]
        public OperacaoFaturamentoPagarVO OperacaoFaturamentoPagar { get; set; }

        [Column(Name = "Emissao", Header = "Emissão", IsNullable = true)]
        public DateTime? Emissao { get; set; }

        [Column(Name = "Vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "Tipo", Header = "Tipo")]
        public FaturamentoTipoEnum Tipo { get; set; }

        [Column(Name = "NumeroCheque", Header = "Número", Description = "Número do Cheque", IsNullable = true)]
        public string NumeroCheque { get; set; }

        [Column(Name = "NossoNumero", Header = "Nosso Número", IsNullable = true)]
        public string NossoNumero { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Número Documento", IsNullable = true)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "LinhaDigitavel", Header = "Linha Digitável", IsNullable = true)]
        public string LinhaDigitavel { get; set; }

        /// <summary>
        /// Installment number as an int, read from Id through Convert.ToInt32. A null Id gives 0,
        /// and a whole value such as 3.0 gives 3. A fractional value is rounded to the nearest
        /// integer with halves going to even, so 2.5 gives 2. A value outside the int range throws
        /// OverflowException.
        /// </summary>
        public int Parcela
        {
            get
            {
                return Convert.ToInt32(this.Id);
            }
        }
        #endregion
    }
}
