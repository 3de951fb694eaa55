/*
 * Stores a single register movement: when it happened, which opening and cost centre it belongs
 * to, separate credit and debit amounts, and one boolean flag per payment method. Document number
 * and COO identify it against external records. Sale, customer and operation links are optional.
 * The opening and cost centre are required links.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using System;
using System.Data;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora
{
    [Table(Name = "TbOpr_FinanceiroRegistraMov", Description = "Lançamentos Registradora")]
    public class FinanceiroRegistradoraMovimentacaoVO : Contracts.PdvEntity
    {
        /// <summary>
        /// The key is incremental and its setter is protected, so code outside the class hierarchy
        /// cannot assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cRegistradoraMovimentacao", Header = "Código", Description = "Código da Movimentação da Registradora")]
        public double? Id { get; protected set; }

        /// <summary>
        /// IsOnlyDatePart = false keeps the time of day along with the date.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", Description = "Data/Hora do Movimento", DbType = DbType.DateTime, IsOnlyDatePart = false, IsNullable = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Required link, with no Lazy setting given, unlike the optional links below that set Lazy
        /// = false.
        /// </summary>
        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Código da Abertura da Registradora", IsNullable = false)]
        public FinanceiroRegistradoraAberturaVO Abertura { get; set; }

        [BelongsTo(Name = "cCentroCusto", ForeignKey = "cCentroCusto", Description = "Código do Centro Custo", IsNullable = false)]
        public FinanceiroCentroCustoVO CentroCusto { get; set; }

        /// <summary>
        /// Limited to 50 characters and may be null.
        /// </summary>
        [Column(Name = "NumeroDocumento", Header = "Nr. Documento", Description = "Numero do Documento", Length = 50, IsNullable = true)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "NumCOO", Header = "COO", IsNullable = true)]
        public int NumCOO { get; set; }

        [BelongsTo(Name = "cVenda", ForeignKey = "cVenda", IsNullable = true, Lazy = false)]
        public VendaVO Venda { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", IsNullable = true, Lazy = false)]
        public ClienteVO Cliente { get; set; }

        /// <summary>
        /// Credit and debit are separate decimal columns, so one row can carry either amount, and
        /// nothing here forces the other to zero.
        /// </summary>
        [Column(Name = "Credito", Header = "Crédito", Description = "Valor do Crédito")]
        public decimal Credito { get; set; }

        [Column(Name = "Debito", Header = "Débito", Description = "Valor do Débito")]
        public decimal Debito { get; set; }

        /// <summary>
        /// Ten flags, each defaulting to false, mirror the ten payment groups of the opening view.
        /// This class does not enforce that only one is set per row.
        /// </summary>
        [Column(Name = "IsDinheiro", Header = "Dinheiro", Default = false)]
        public bool IsDinheiro { get; set; }

        [Column(Name = "IsPrazo", Header = "Prazo", Default = false)]
        public bool IsPrazo { get; set; }

        [Column(Name = "IsCartao", Header = "Cartão", Default = false)]
        public bool IsCartao { get; set; }

        [Column(Name = "IsCheque", Header = "Cheque", Default = false)]
        public bool IsCheque { get; set; }

        [Column(Name = "IsVale", Header = "Vale", Default = false)]
        public bool IsVale { get; set; }

        [Column(Name = "IsBoleto", Header = "Boleto", Default = false)]
        public bool IsBoleto { get; set; }

        [Column(Name = "IsCredito", Header = "Crédito", Default = false)]
        public bool IsCredito { get; set; }

        [Column(Name = "IsPix", Header = "Pix", Default = false)]
        public bool IsPix { get; set; }

        [Column(Name = "IsDeposito", Header = "Depósito", Default = false)]
        public bool IsDeposito { get; set; }

        [Column(Name = "IsTroca", Header = "Troca", Default = false)]
        public bool IsTroca { get; set; }

        /// <summary>
        /// Free-text notes limited to 600 characters.
        /// </summary>
        [Column(Name = "Observacoes", Header = "Observações", Length = 600)]
        public string Observacoes { get; set; }

        /// <summary>
        /// Optional, eagerly loaded operation link, the same kind of reference the closing entity
        /// holds.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", IsNullable = true, Lazy = false)]
        public OperacaoVO Operacao { get; set; }
    }
}
