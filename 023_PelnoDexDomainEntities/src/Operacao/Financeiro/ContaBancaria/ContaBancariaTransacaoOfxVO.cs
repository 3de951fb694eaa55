/*
 * Maps one OFX transaction used in bank reconciliation to
 * TbOpr_FinanceiroContaBancariaTransacaoOfx, tied to a required bank account and company. Each row
 * keeps the reference number, date, amount and history text from the OFX data, along with the
 * processing date and time in DataHoraInclusao.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria
{
    [Table(Name = "TbOpr_FinanceiroContaBancariaTransacaoOfx", Description = "Tabela de Transações OFXs de Conciliações Bancárias")]
    public class ContaBancariaTransacaoOfxVO : PelnoDexEntity
    {
        #region Columns
        [IncrementalKey]
        [Column(Name = "cContaBancariaTransacao", Header = "Código", Description = "Código da Transação")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cContaBancaria", ForeignKey = "cContaBancaria", Description = "Código da Conta Bancária", IsNullable = false)]
        public FinanceiroContaBancariaVO ContaBancaria { get; set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Nullable and limited to 40 characters, the same length as NumeroReferenciaOfx on
        /// ContaBancariaMovimentacaoEspecieVO.
        /// </summary>
        [Index]        
        [Column(Name = "NumeroReferencia", Header = "Nr. Referência", Description = "Número da Referência da Transação OFX", Length = 40, IsNullable = true)]
        public string NumeroReferencia { get; set; }

        [Index]
        [Column(Name = "Data", Header = "Data", Description = "Data da Transação OFX")]
        public DateTime Data { get; set; }

        /// <summary>
        /// Stored with precision 15 and scale 2, the same as Credito and Debito on the movement
        /// entity, which leaves at most 13 digits before the decimal point.
        /// </summary>
        [Index]
        [Column(Name = "Valor", Header = "Valor", Description = "Valor da Transação OFX", Precision = 15, Scale = 2)]
        public decimal Valor { get; set; }

        [Column(Name = "Historico", Header = "Histórico", Description = "Histórico da Transação OFX", Length = 500, IsNullable = true)]
        public string Historico { get; set; }

        [Index]
        [Column(Name = "DataHoraInclusao", Header = "Data/Hora", Description = "Data/Hora Processamento", IsOnlyDatePart = false)]
        public DateTime DataHoraInclusao { get; set; }

        #endregion
    }
}
