/*
 * Maps one work period of a user on a task onto table TbDev_TarefaAtividade. Each row holds the
 * activity's state and when it started, as separate date, time and combined columns, plus nullable
 * closing state, date, time and timestamp. HorasDuracao derives the elapsed time from the start
 * and closing timestamps, and DefaultText shows the key with the state's description.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Dev;
using System;
using System.Data;

namespace PelnoDex.Domain.Entities.Dev
{
    [Table(Name = "TbDev_TarefaAtividade", Description = "Tabela de Atividades de Tarefas")]
    public class TarefaAtividadeVO : PelnoDexEntity
    {
        #region Propriedades

        [IncrementalKey]
        [Column(
            Name = "cTarefaAtividade",
            Header = "Código"
        )]
        public double? Id { get; protected set; }

        /// <summary>
        /// The task and the user links are both required.
        /// </summary>
        [BelongsTo(Name = "cTarefa", ForeignKey = "cTarefa")]
        public TarefaVO Tarefa { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        [Column(
            Name = "EstadoAtividade",
            Header = "Estado Atividade"
        )]
        public TarefaEstadoEnum EstadoAtividade { get; set; }

        [Column(
            Name = "Data",
            Header = "Data"
        )]
        public DateTime Data { get; set; }

        [Column(
            Name = "Hora",
            Header = "Hora"
        )]
        public TimeSpan Hora { get; set; }

        /// <summary>
        /// DataHora is the start timestamp with its time portion kept; HorasDuracao measures from
        /// it.
        /// </summary>
        [Column(
            Name = "DataHora",
            Header = "Data/Hora",
            IsOnlyDatePart = false
        )]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// The closing fields are nullable and stay null while the activity has no closing data.
        /// </summary>
        [Column(
            Name = "EstadoEncerrado",
            Header = "Estado Encerrado",
            IsNullable = true
        )]
        public TarefaEstadoEnum? EstadoEncerrado { get; set; }

        [Column(
            Name = "DataEncerrado",
            Header = "Data Encerrado",
            IsNullable = true
        )]
        public DateTime? DataEncerrado { get; set; }

        [Column(
            Name = "HoraEncerrado",
            Header = "Hora Encerrado",
            IsNullable = true
        )]
        public TimeSpan? HoraEncerrado { get; set; }

        [Column(
            Name = "DataHoraEncerrado",
            Header = "Data/Hora Encerrado",
            IsNullable = true,
            IsOnlyDatePart = false
        )]
        public DateTime? DataHoraEncerrado { get; set; }

        /// <summary>
        /// IsEncerrado is a stored flag of its own, separate from whether DataHoraEncerrado holds a
        /// value.
        /// </summary>
        [Column(
            Name = "IsEncerrado",
            Header = "Encerrado?"
        )]
        public bool IsEncerrado { get; set; }

        /// <summary>
        /// The column is named IsAlterado while the property is IsAlterada; the column Name is what
        /// the table uses.
        /// </summary>
        [Column(
            Name = "IsAlterado",
            Header = "Alterado?",
            Default = false
        )]
        public bool IsAlterada { get; set; }

        /// <summary>
        /// HorasDuracao has only a getter and is marked as computed in the application.
        /// </summary>
        [Column(
            Name = "HorasDuracao",
            Header = "Duração (Horas)",
            IsAppComputed = true
        )]
        public TimeSpan HorasDuracao
        {
            get
            {
                // An open activity is measured against the current local time, so its value grows
                // on each read: started 09:00 and closed 11:30 gives 2:30, while still open at
                // 10:15 it gives 1:15.
                return (DataHoraEncerrado ?? DateTime.Now) - DataHora;
            }
        }

        /// <summary>
        /// Observacao is nullable and mapped as a non-Unicode string.
        /// </summary>
        [Column(
            Name = "Observacao",
            Header = "Observação",
            IsNullable = true,
            DbType = DbType.AnsiString
        )]
        public string Observacao { get; set; }
        #endregion

        #region Text and Expressions

        /// <summary>
        /// Id is shown without decimals, so Id 7.0 gives "7 - " followed by the state's
        /// description.
        /// </summary>
        public override string DefaultText { get { return $"{Id:0} - " + EnumUtils.Description(EstadoAtividade); } }
        #endregion
    }
}
