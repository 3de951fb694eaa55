/*
 * Declares an event for table TbOpr_Evento that belongs to an operation. Its start and its end are
 * each split into a date-only column and a separate TimeSpan hour column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Evento
{

    [Table(Name = "TbOpr_Evento", Description = "Tabela de Eventos")]
    public class EventoVO : PelnoDexEntity
    {

        [IncrementalKey]
        [Column(Name = "cEvento", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        [Column(Name = "Descricao", Header = "Descrição")]
        public string Descricao { get; set; }

        [Column(Name = "Localizacao", Header = "Localização", Length = 100, IsNullable = true)]
        public string Localizacao { get; set; }

        [Column(Name = "DataInicio", Header = "Data de Início", IsOnlyDatePart = true)]
        public DateTime DataInicio { get; set; }

        [Column(Name = "HoraInicio", Header = "Hora de Início")]
        public TimeSpan HoraInicio { get; set; }

        /// <summary>
        /// End date and end hour are each nullable on their own, so an event may lack either one.
        /// </summary>
        [Column(Name = "DataFim", Header = "Data Fim", IsNullable = true, IsOnlyDatePart = true)]
        public DateTime? DataFim { get; set; }

        [Column(Name = "HoraFim", Header = "Hora Fim", IsNullable = true)]
        public TimeSpan? HoraFim { get; set; }

        /// <summary>
        /// Falls back to the base DefaultText only when Descricao is null; an empty description is
        /// returned as it is.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;
    }
}
