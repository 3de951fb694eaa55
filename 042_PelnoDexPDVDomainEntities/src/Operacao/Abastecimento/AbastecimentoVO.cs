/*
 * Maps rows of TbOpr_Abastecimento and carries the widest set of links among these classes: an
 * optional Operacao, a required Abertura, an optional Vendedor and a required Bico. Alongside them
 * it holds price, volume and Encerrante figures, Tipo and Estado, the manual and local flags, and
 * NumCOO. All values are stored as given, with nothing derived or checked inside the class.
 */
using System;
using System.Data;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento
{
    [Table(Name = "TbOpr_Abastecimento", Description = "Abastecimentos")]
    public class AbastecimentoVO : PdvEntity
    {
        /// <summary>
        /// Unlike the reading classes, Id here has a public setter even though it is an
        /// IncrementalKey, so other code can assign it. It is null while unset.
        /// </summary>
        [IncrementalKey, Column(Name = "cAbastecimento", Header = "Código")]
        public double? Id { get; set; }
        /// <summary>
        /// OrigemId is a plain double and reads as 0 when nothing has been assigned.
        /// </summary>
        [Column(Name = "cAbastecimentoOrigem", Header = "Código Origem")]
        public double OrigemId { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", IsNullable = true, Lazy = false)]
        public Operacao.Generic.OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Abertura is the only relation in this class that leaves Lazy unset, so it follows
        /// whatever default the framework applies instead of Lazy = false.
        /// </summary>
        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Código da Abertura da Registradora", IsNullable = false)]
        public FinanceiroRegistradoraAberturaVO Abertura { get; set; }

        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", IsNullable = true, Lazy = false)]
        public VendedorVO Vendedor { get; set; }

        /// <summary>
        /// Bico is required, while Operacao and Vendedor above are marked IsNullable = true.
        /// </summary>
        [BelongsTo(Name = "cAbastecimentoBico", ForeignKey = "cAbastecimentoBico", IsNullable = false, Lazy = false)]
        public AbastecimentoBicoVO Bico { get; set; }

        [Column(Name = "DataHora", Header = "Data", DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "PrecoTotal", Header = "Preço Total")]
        public decimal PrecoTotal { get; set; }

        [Column(Name = "VolumeTotal", Header = "Volume Total")]
        public decimal VolumeTotal { get; set; }

        [Column(Name = "Encerrante", Header = "Encerrante")]
        public decimal Encerrante { get; set; }
        
        [Column(Name = "PrecoUnitario", Header = "Preço Unitário Bomba")]
        public decimal PrecoUnitario { get; set; }

        [Column(Name ="Tipo", Header = "Tipo")]
        public AbastecimentoTipoEnum Tipo { get; set; }

        [Column(Name = "Estado", Header = "Estado")]
        public AbastecimentoEstadoEnum Estado { get; set; }

        /// <summary>
        /// These are two independent flags, and nothing in this class keeps them consistent with
        /// each other or with Tipo.
        /// </summary>
        [Column(Name = "IsLancamentoManual", Header = "É lançameto Manual")]
        public bool IsLancamentoManual { get; set; }

        [Column(Name = "IsLancamentoLocal", Header = "É lançameto Local")]
        public bool IsLancamentoLocal { get; set; }

        [Column(Name = "NumCOO", Header = "COO", IsNullable = true)]
        public int NumCOO { get; set; }

    }
}
