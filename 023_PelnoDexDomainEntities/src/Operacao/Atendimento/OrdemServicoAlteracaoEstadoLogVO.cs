/*
 * Logs one state change of a service order: the required attendance, the new state as an enum
 * value, the required user who made it, and the change time with both date and time.
 */
using System;
using System.Data;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.Atendimento;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    /// <summary>
    /// One change of state of a service order: the state it went to, who changed it and when.
    /// </summary>
    [Table(Name = "TbOpr_OrdemServicoAlteracaoEstadoLog", Description = "Tabela de Log de Alteração de Estado da Ordem de Serviço")]
    public class OrdemServicoAlteracaoEstadoLogVO : PelnoDexEntity
    {
        [IncrementalKey, Column(Name = "cOrdemServicoAlteracaoEstadoLog", Header = "Código")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código do Atendimento", IsNullable = false)]
        public AtendimentoVO Atendimento { get; set; }

        /// <summary>
        /// Holds the state the order moved to, stored through the enum type.
        /// </summary>
        [Column(Name = "Estado", Header = "Estado", Description = "Estado da Ordem de Serviço")]
        public OrdemServicoEstadoEnum Estado { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Non-nullable and mapped explicitly as DbType.DateTime with the time part kept. The rows
        /// of one attendance, ordered by this field, give its state history.
        /// </summary>
        [Column(Name = "DataAlteracao", DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataAlteracao { get; set; }
    }
}
