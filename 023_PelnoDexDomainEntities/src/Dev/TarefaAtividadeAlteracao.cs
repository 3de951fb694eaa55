/*
 * Records one change to a task activity's time range in table TbDev_TarefaAtividadeAlteracao: the
 * activity, the user who made the change, and the start and end timestamps both before and after
 * it.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Dev;
using System;

namespace PelnoDex.Domain.Entities.Dev
{
    [Table(Name = "TbDev_TarefaAtividadeAlteracao", Description = "Tabela de Alteração de Atividades de Tarefas")]
    public class TarefaAtividadeAlteracao : PelnoDexEntity
    {
        #region Propriedades

        [IncrementalKey]
        [Column(
            Name = "cTarefaAtividadeAlteracao",
            Header = "Código"
        )]
        public double? Id { get; protected set; }

        /// <summary>
        /// Links the change to its activity and to the user responsible; both links are required.
        /// </summary>
        [BelongsTo(Name = "cTarefaAtividade", ForeignKey = "cTarefaAtividade")]
        public TarefaAtividadeVO TarefaAtividade { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Each "Anterior" column holds the value before the change and its partner holds the new
        /// value; IsOnlyDatePart = false keeps the time on all four.
        /// </summary>
        [Column(
            Name = "DataHoraInicioAnterior",
            Header = "DataHoraInicioAnterior",
            IsOnlyDatePart = false
        )]
        public DateTime DataHoraInicioAnterior { get; set; }

        [Column(
            Name = "DataHoraInicio",
            Header = "DataHoraInicio",
            IsOnlyDatePart = false
        )]
        public DateTime DataHoraInicio { get; set; }

        [Column(
            Name = "DataHoraEncerradoAnterior",
            Header = "DataHoraEncerradoAnterior",
            IsOnlyDatePart = false
        )]
        public DateTime DataHoraEncerradoAnterior { get; set; }

        [Column(
            Name = "DataHoraEncerrado",
            Header = "DataHoraEncerrado",
            IsOnlyDatePart = false
        )]
        public DateTime DataHoraEncerrado { get; set; }

        /// <summary>
        /// The public parameterless constructor sets nothing, so every property starts at its
        /// type's default.
        /// </summary>
        public TarefaAtividadeAlteracao() { }
        #endregion
    }
}
