/*
 * Maps each row of the view VwOpr_AbastecimentoBicoMov, flagged IsView = true, onto an object
 * whose identity is the pair of its RegistradoraAbertura and Bico relations, both marked
 * CompositeKeyPart. The date, Encerrante and volume properties are plain values: the class
 * computes nothing from them and does not relate them to each other.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento
{
    [Table(Name = "VwOpr_AbastecimentoBicoMov", Description = "View de Movimentação de Bicos", IsView = true)]
    public class AbastecimentoBicoMovimentacaoVW : PdvEntity
    {
        /// <summary>
        /// Together with Bico below this forms the key, so each RegistradoraAbertura and Bico
        /// combination identifies a single row.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Código da Abertura da Registradora", Lazy = false)]
        public FinanceiroRegistradoraAberturaVO RegistradoraAbertura { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cAbastecimentoBico", ForeignKey = "cAbastecimentoBico", Lazy = false)]
        public AbastecimentoBicoVO Bico { get; set; }

        [Column(Name = "DataHoraInicial", Header = "Data/Hora", Description = "Data/Hora Inicial")]
        public DateTime DataHoraInicial { get; set; }

        [Column(Name = "DataHoraFinal", Header = "Data/Hora", Description = "Data/Hora Final")]
        public DateTime DataHoraFinal { get; set; }

        [Column(Name = "EncerranteInicial", Header = "Encerrante Inicial")]
        public decimal EncerranteInicial { get; set; }

        [Column(Name = "VolumeTotalVenda", Header = "Volume Total Venda")]
        public decimal VolumeTotalVenda { get; set; }

        [Column(Name = "VolumeTotalAfericao", Header = "Volume Total Aferição")]
        public decimal VolumeTotalAfericao { get; set; }

        [Column(Name = "EncerranteFinal", Header = "Encerrante Final")]
        public decimal EncerranteFinal { get; set; }

        [Column(Name = "VolumeTotal", Header = "Volume Total")]
        public decimal VolumeTotal { get; set; }

        /// <summary>
        /// Returns the Bico Id as text when a Bico with a non-zero Id is present, so Id 7 gives
        /// "7". When there is no Bico, or its Id equals default(double), which is 0, it falls back
        /// to the inherited ToString.
        /// </summary>
        public override string ToString()
        {
            return (Bico == null || Bico.Id == default(double)) ? base.ToString() : Convert.ToString(Bico.Id);
        }
    }
}
