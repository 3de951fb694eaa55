/*
 * Maps one commit record tied to a task onto table TbDev_TarefaCommit: the task, an optional
 * activity, the user, the commit timestamp, an optional note and an optional numeric revision.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Contracts;
using System;
using System.Data;

namespace PelnoDex.Domain.Entities.Dev
{
    [Table(Name = "TbDev_TarefaCommit", Description = "Tabela de Histórico de Tarefas")]
    public class TarefaCommitVO : PelnoDexEntity
    {
        #region Properties

        [IncrementalKey]
        [Column(
            Name = "cTarefaCommit",
            Header = "Código"
        )]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cTarefa", ForeignKey = "cTarefa")]
        public TarefaVO Tarefa { get; set; }

        /// <summary>
        /// Despite its name, TarefaCommit links to a TarefaAtividadeVO, and the link may be null.
        /// </summary>
        [BelongsTo(Name = "cTarefaAtividade", ForeignKey = "cTarefaAtividade", IsNullable = true)]
        public TarefaAtividadeVO TarefaCommit { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        [Column(
            Name = "DataHora",
            Header = "Data/Hora",
            IsOnlyDatePart = false
        )]
        public DateTime DataHora { get; set; }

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

        /// <summary>
        /// Revision is a nullable long, so a commit can be stored without a revision number.
        /// </summary>
        [Column(
            Name = "Revision",
            Header = "Revision",
            IsNullable = true
        )]
        public long? Revision { get; set; }

        /// <summary>
        /// The public parameterless constructor sets nothing.
        /// </summary>
        public TarefaCommitVO() { }
        #endregion
    }
}
