/*
 * Maps the header of an ECF sale to TbOpr_VendaEcf: company, operation, the linked VendaVO,
 * seller, register opening, customer and an optional originating pre-sale. It also holds
 * timestamps, sale-level discounts and surcharges, fiscal counters, serial number, model and
 * state. Item lines in VendaEcfItemVO point back here through cVendaEcf. A cancellation is
 * recorded through the optional cancelling user and date. The only logic is DescontoValorTotal,
 * which adds the sale-level and product discounts on each read.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Atendimento;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento.ECF
{
    [Table(Name = "TbOpr_VendaEcf", Description = "Vendas")]
    public class VendaEcfVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cVendaEcf", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// The company is marked as a composite key part alongside Id and, like most references
        /// here, sets Lazy = false; UsuarioCancelamento and PreVendaOrigem leave Lazy unset.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", IsNullable = false, Lazy = false)]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", IsNullable = false, Lazy = false)]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioCancelamento { get; set; }

        /// <summary>
        /// Nullable like its column, so an uncanceled sale reads back with no cancellation date.
        /// </summary>
        [Index]
        [Column(Name = "DataCancelamento", Header = "Data Cancelamento", IsNullable = true)]
        public DateTime? DataCancelamento { get; set; }

        [BelongsTo(Name = "cVenda", ForeignKey = "cVenda", IsNullable = false, Lazy = false)]
        public VendaVO Venda { get; set; }

        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", IsNullable = false, Lazy = false)]
        public VendedorVO Vendedor { get; set; }

        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", IsNullable = false, Lazy = false)]
        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", IsNullable = false, Lazy = false)]
        public ClienteVO Cliente { get; set; }

        /// <summary>
        /// The moment of sale is stored three ways: DataHora keeps date and time, Data keeps only
        /// the date part, and Hora keeps the time as a TimeSpan. All three are set independently,
        /// so they agree only if the caller fills them from one value.
        /// </summary>
        [Index]
        [Column(Name = "DataHora", Header = "Data / Hora", DbType = System.Data.DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Index]
        [Column(Name = "Data", Header = "Data", DbType = System.Data.DbType.DateTime, IsOnlyDatePart = true)]
        public DateTime Data { get; set; }

        [Column(Name = "Hora", Header = "Hora")]
        public TimeSpan Hora { get; set; }

        /// <summary>
        /// DataMovimento keeps the time part too (IsOnlyDatePart = false), so filtering it by day
        /// needs a range rather than an equality on the date.
        /// </summary>
        [Index]
        [Column(Name = "DataMovimento", Header = "DataMovimento", DbType = System.Data.DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataMovimento { get; set; }

        [Column(Name = "Observacoes", Header = "Observações", Length = 600)]
        public string Observacoes { get; set; }

        [Column(Name = "ValorTotal", Header = "Valor Total")]
        public decimal ValorTotal { get; set; }

        [Column(Name = "DescontoValor", Header = "Desconto(R$)")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "DescontoPercentual", Header = "Desconto(%)")]
        public decimal DescontoPercentual { get; set; }

        [Column(Name = "AcrescimoValor", Header = "Acréscimo($)")]
        public decimal AcrescimoValor { get; set; }

        [Column(Name = "AcrescimoPercentual", Header = "Acréscimo(%)")]
        public decimal AcrescimoPercentual { get; set; }

        /// <summary>
        /// These product-level discount totals sit beside the sale-level DescontoValor and
        /// DescontoPercentual; DescontoValorTotal below sums the two amounts.
        /// </summary>
        [Column(Name = "DescontoValorProdutos", Header = "Desconto($) Produtos")]
        public decimal DescontoValorProdutos { get; set; }

        [Column(Name = "DescontoPercentualProdutos", Header = "Desconto(%) Produtos")]
        public decimal DescontoPercentualProdutos { get; set; }

        [Index]
        [Column(Name = "NumCOO", Header = "COO", IsNullable = true)]
        public int NumeroCOO { get; set; }

        [Column(Name = "NumCCF", Header = "CCF", IsNullable = true)]
        public int NumeroCCF { get; set; }

        [Index]
        [Column(Name = "NumeroSerie", Header = "Número Série", IsNullable = false, Length = 20)]
        public string NumeroSerie { get; set; }

        [Column(Name = "Modelo", Header = "Modelo Doc Fiscal", IsNullable = false, Length = 20)]
        public string Modelo { get; set; }

        [BelongsTo(Name = "cPreVendaOrigem", ForeignKey = "cPreVenda", Description = "Código da Pré-Venda de Origem", IsNullable = true)]
        public PreVendaVO PreVendaOrigem { get; set; }

        [Column(Name = "Estado", Header = "Estado")]
        public VendaEcfEstadoEnum Estado { get; set; }

        /// <summary>
        /// This property is read-only and has no Column attribute, and it is computed from the
        /// stored amounts on each read: for example, DescontoValor 5.00 + DescontoValorProdutos
        /// 3.20 = 8.20. The percentages are not combined.
        /// </summary>
        public decimal DescontoValorTotal
        {
            get { return DescontoValor + DescontoValorProdutos; }
        }
    }
}
