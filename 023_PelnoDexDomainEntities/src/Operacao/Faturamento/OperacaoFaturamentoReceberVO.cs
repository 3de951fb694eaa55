/*
 * Declares a receivable billing record for table TbOpr_OperacaoFaturamentoReceber, bound to its
 * operation by a composite key and referenced by the instalments in
 * OperacaoFaturamentoReceberParcelaVO. It carries a payment method, an optional cost centre,
 * treasury and register, totals, state flags and nullable bank and cheque details. Compared with
 * OperacaoFaturamentoPagarVO, it has no emission date, bank account or fee, adds IsGerado and
 * IsDevolucao, and indexes more of its columns.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Operacao.Faturamento
{
    [Table(Name = "TbOpr_OperacaoFaturamentoReceber", Description = "Tabela de Faturamento de Operacao")]
    public class OperacaoFaturamentoReceberVO : PelnoDexEntity
    {

        [IncrementalKey]
        [Column(Name = "cOperacaoFaturamento", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Operation is part of a composite key alongside the incremental Id.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Operation type, instalment count, Tipo and all four Is flags each carry an index.
        /// </summary>
        [Column(Name = "TipoOperacaoFinanceira", Header = "Tipo de Operação Financeira"), Index()]
        public TipoOperacaoFinanceiraEnum TipoOperacaoFinanceira { get; set; }

        /// <summary>
        /// Payment method is declared with Lazy = false, while the bank further down uses Lazy =
        /// true.
        /// </summary>
        [BelongsTo(Name = "cFormaPagamento", ForeignKey = "cFormaPagamento", Lazy = false)]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto", IsNullable = true)]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        [BelongsTo(Name = "cTesouraria", ForeignKey = "cTesouraria", IsNullable = true)]
        public FinanceiroTesourariaVO Tesouraria { get; set; }

        [BelongsTo(Name = "cRegistradora", ForeignKey = "cRegistradora", IsNullable = true)]
        public FinanceiroRegistradoraVO Registradora { get; set; }

        /// <summary>
        /// QtdParcelas is a stored column, and nothing here ties it to the number of
        /// OperacaoFaturamentoReceberParcelaVO rows that point at this record.
        /// </summary>
        [Column(Name = "QtdParcelas", Header = "Parcelas"), Index()]
        public int QtdParcelas { get; set; }

        [Column(Name = "ValorFatura", Header = "Valor Fatura")]
        public decimal ValorFatura { get; set; }

        /// <summary>
        /// ValorPago and ValorFatura are independent columns, and no property computes an
        /// outstanding balance from them.
        /// </summary>
        [Column(Name = "ValorPago", Header = "Valor Pago")]
        public decimal ValorPago { get; set; }

        [Column(Name = "Tipo", Header = "Tipo"), Index()]
        public FaturamentoTipoEnum Tipo { get; set; }

        [Column(Name = "IsConfirmado", Header = "Confirmado?"), Index()]
        public bool IsConfirmado { get; set; }

        /// <summary>
        /// IsGerado and IsDevolucao default to false when no value is supplied; the payable class
        /// has neither of them.
        /// </summary>
        [Column(Name = "IsGerado", Header = "Gerado?", Default = false), Index()]
        public bool IsGerado { get; set; }

        [Column(Name = "IsDevolucao", Header = "Devolução?", Default = false), Index()]
        public bool IsDevolucao { get; set; }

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
