/*
 * Maps rows of TbOpr_AbastecimentoTemp, which reuse the cAbastecimento and cAbastecimentoOrigem
 * column names of AbastecimentoVO. Unlike that class, the rows here are keyed by a settable Id
 * marked CompositeKeyPart, carry the cVenda and cVendaItem columns, and track state with
 * AbastecimentoEstadoTempEnum instead of AbastecimentoEstadoEnum. There is no Abertura or Operacao
 * link, only an optional Vendedor and a required Bico.
 */
using System;
using System.Data;
using System.ComponentModel;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento
{
    [Table(Name = "TbOpr_AbastecimentoTemp", Description = "Abastecimentos")]
    public class AbastecimentoTempVO : PdvEntity
    {
        /// <summary>
        /// Id is a plain double with a public setter rather than an IncrementalKey, so its value
        /// comes from whoever fills the object, and it is 0 if left unset.
        /// </summary>
        [CompositeKeyPart, Column(Name = "cAbastecimento", Header = "Código")]
        public double Id { get; set; }
        /// <summary>
        /// OrigemId is not nullable, so an unset origin reads as 0.
        /// </summary>
        [Column(Name = "cAbastecimentoOrigem", Header = "Código Origem")]
        public double OrigemId { get; set; }

        /// <summary>
        /// Vendedor may be absent, while Bico below is marked IsNullable = false.
        /// </summary>
        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", IsNullable = true, Lazy = false)]
        public Cadastro.Atendimento.VendedorVO Vendedor { get; set; }

        [BelongsTo(Name = "cAbastecimentoBico", ForeignKey = "cAbastecimentoBico", IsNullable = false, Lazy = false)]
        public Cadastro.Abastecimento.AbastecimentoBicoVO Bico { get; set; }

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

        /// <summary>
        /// VendaId and VendaItem are nullable types, so they stay null when no value is given for
        /// cVenda or cVendaItem.
        /// </summary>
        [Column(Name = "cVenda", Header = "Código Venda")]
        public double? VendaId { get; set; }

        [Column(Name = "cVendaItem", Header = "Código do Item da Venda")]
        public int? VendaItem { get; set; }

        /// <summary>
        /// This uses AbastecimentoEstadoTempEnum rather than the AbastecimentoEstadoEnum used by
        /// AbastecimentoVO, so the state values of the two classes do not share a type.
        /// </summary>
        [Column(Name = "Estado", Header = "Estado")]
        public AbastecimentoEstadoTempEnum Estado { get; set; }

        [Column(Name = "IsLancamentoManual", Header = "É lançameto Manual")]
        public bool IsLancamentoManual { get; set; }

        [Column(Name = "IsLancamentoLocal", Header = "É lançameto Local")]
        public bool IsLancamentoLocal { get; set; }

        [Column(Name = "IsBloqueado", Header = "Está bloqueado?")]
        public bool IsBloqueado { get; set; }
        
    }
}
