/*
 * Maps rows of TbOpr_AbastEncerLeituraFinal to objects holding one Encerrante value and its
 * DataHora, tied to a required Bico and a required RegistradoraAbertura. The class has the same
 * shape as AbastecimentoEncerranteLeituraInicialVO and differs only in its table and key column.
 */
using System;
using System.Data;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento
{
    [Table(Name = "TbOpr_AbastEncerLeituraFinal", Description = "Tabela de Leitura Final de Encerrantes")]
    public class AbastecimentoEncerranteLeituraFinalVO : PdvEntity
    {
        /// <summary>
        /// The protected setter stops code outside this class and its subclasses from assigning the
        /// key, and the key stays null until something allowed to set it does.
        /// </summary>
        [IncrementalKey, Column(Name = "cAbastEncerLeituraFinal", Header = "Código")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cAbastecimentoBico", ForeignKey = "cAbastecimentoBico", IsNullable = false, Lazy = false)]
        public Cadastro.Abastecimento.AbastecimentoBicoVO Bico { get; set; }

        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Código da Abertura da Registradora", IsNullable = false, Lazy = false)]
        public Operacao.Financeiro.Registradora.FinanceiroRegistradoraAberturaVO RegistradoraAbertura { get; set; }

        /// <summary>
        /// IsOnlyDatePart = false keeps the time of day together with the date.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", Description = "Data/Hora", DbType = DbType.DateTime, IsOnlyDatePart = false, IsNullable = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "Encerrante", Header = "Encerrante")]
        public decimal Encerrante { get; set; }
    }
}
