/*
 * Declares a ticket record for table TbOpr_EventoIngresso that links an event, a batch and the
 * issuing user, with separate date and user pairs for printing and for cancellation. IsImpresso
 * and IsCancelado are stored apart from their date and user columns. Nothing in this class keeps a
 * flag in step with its pair, so code that sets one has to set the others itself.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Evento
{

    [Table(Name = "TbOpr_EventoIngresso", Description = "Tabela de Cadastro de Bandeiras de Cartão de Crédito")]
    public class EventoIngressoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEventoIngresso", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cEvento", ForeignKey = "cEvento")]
        public EventoVO Evento { get; set; }

        [BelongsTo(Name = "cEventoLote", ForeignKey = "cEventoLote")]
        public EventoLoteVO Lote { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "DataHora", Header = "Data Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// All three user references use ForeignKey cUsuario and differ only by their column Name.
        /// The printing and cancelling users may be null, while the issuing user is not marked
        /// nullable.
        /// </summary>
        [BelongsTo(Name = "cUsuarioImpressao", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioImpressao { get; set; }

        [Column(Name = "DataHoraImpressao", Header = "Data Impressão", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraImpressao { get; set; }

        [Column(Name = "IsImpresso", Header = "Impresso?")]
        public bool IsImpresso { get; set; }

        [BelongsTo(Name = "cUsuarioCancelado", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioCancelado { get; set; }

        [Column(Name = "DataHoraCancelado", Header = "Data Cancelado", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraCancelado { get; set; }

        [Column(Name = "IsCancelado", Header = "Cancelado?")]
        public bool IsCancelado { get; set; }

    }
}
