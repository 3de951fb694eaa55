/*
 * Declares a payable billing record mapped to table TbOpr_OperacaoFaturamento and tied to an
 * operation by a composite key. Money may come from a register, a treasury or a bank account, each
 * of them nullable. The record carries totals, an instalment count, confirmation state and
 * nullable bank and cheque-issuer details. Its key column cOperacaoFaturamento has the same name
 * as the key column of OperacaoFaturamentoReceberVO, although the two classes map different
 * tables.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.Domain.Entities.Operacao.Faturamento
{
    [Table(Name ="TbOpr_OperacaoFaturamento", Description = "Tabela de Faturamento de Operacao")]
    public class OperacaoFaturamentoPagarVO : PelnoDexEntity
    {

        [IncrementalKey]
        [Column(Name ="cOperacaoFaturamento", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Operation forms a composite key together with the incremental Id.
        /// </summary>
        [CompositeKeyPart]        
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Register, treasury and bank account are each nullable, and nothing in the class requires
        /// exactly one of them to be set.
        /// </summary>
        [BelongsTo(Name = "cRegistradora", ForeignKey = "cRegistradora", IsNullable = true)]
        public FinanceiroRegistradoraVO Registradora { get; set; }

        [BelongsTo(Name = "cTesouraria", ForeignKey = "cTesouraria", IsNullable = true)]
        public FinanceiroTesourariaVO Tesouraria { get; set; }

        [BelongsTo(Name = "cContaBancaria", ForeignKey = "cContaBancaria", IsNullable = true)]
        public FinanceiroContaBancariaVO ContaBancaria { get; set; }        

        [Column(Name = "TipoOperacaoFinanceira", Header = "Tipo de Operação Financeira")]
        public TipoOperacaoFinanceiraEnum TipoOperacaoFinanceira { get; set; }        

        /// <summary>
        /// Payment method is declared with Lazy = false, while Banco further down sets Lazy = true.
        /// </summary>
        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "cFormaPagamento", Lazy = false)]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto", IsNullable =true)]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        [Column(Name = "Emissao", Header = "Emissão", IsNullable = true)]
        public DateTime? Emissao { get; set; }

        /// <summary>
        /// QtdParcelas, ValorFatura and ValorPago are independent columns; no property here derives
        /// one from another, so callers keep them consistent.
        /// </summary>
        [Column(Name = "QtdParcelas", Header = "Parcelas")]
        public int QtdParcelas { get; set; }

        [Column(Name = "ValorFatura", Header = "Valor Fatura")]
        public decimal ValorFatura { get; set; }

        [Column(Name = "ValorPago", Header = "Valor Pago")]
        public decimal ValorPago { get; set; }

        /// <summary>
        /// TaxaValor defaults to 0 when no value is supplied.
        /// </summary>
        [Column(Name = "TaxaValor", Header = "Taxa Valor", Default = 0)]
        public decimal TaxaValor { get; set; }

        [Column(Name = "Tipo", Header = "Tipo")]
        public FaturamentoTipoEnum Tipo { get; set; }

        [Column(Name = "IsConfirmado", Header = "Confirmado?")]
        public bool IsConfirmado { get; set; }


        /// <summary>
        /// IsFornecedor defaults to false and is the only flag in this class that carries an index.
        /// </summary>
        [Column(Name = "IsFornecedor", Header = "Fornecedor?", Default = false), Index()]
        public bool IsFornecedor { get; set; }
      

        [Column(Name = "NumeroAutorizacao", Header = "Autorização", IsNullable = true)]
        public string NumeroAutorizacao { get; set; }


        [Column(Name = "NumeroDoc", Header = "Numero Doc", IsNullable = true)]
        public string NumeroDoc { get; set; }

        /// <summary>
        /// Bank, agency, account, issuer, issuer CPF/CNPJ and phone are all nullable; agency and
        /// account are limited to 20 characters each.
        /// </summary>
        [BelongsTo(Name = "cBanco", ForeignKey = "cBanco", Description = "Banco da Conta Bancária", IsNullable = true, Lazy = true)]
        public FinanceiroBancoVO Banco { get; set; }

        [Column(Name = "Agencia", Header = "Agência", Description = "Descrição da Agência da Conta Bancária", Length = 20, IsNullable = true)]
        public string Agencia { get; set; }

        [Column(Name = "NumeroConta", Header = "Número da Conta", Description = "Descrição do Número da Conta Bancária", Length = 20, IsNullable = true)]
        public string NumeroConta { get; set; }

        [Column(Name = "Emitente", Header = "Emitente", Description = "Emitente do Cheque", IsNullable = true)]
        public string Emitente { get; set; }

        [Column(Name = "CpfCnpjEmitente", Header = "CPF/CNPJ do Emitente", Description = "CPF/CNPJ do Emitente do Cheque", IsNullable = true)]
        public string CpfCnpjEmitente { get; set; }

        [Column(Name = "Fone", Header = "Fone", Description = "Fone", IsNullable = true)]
        public string Fone { get; set; }

    }
}
