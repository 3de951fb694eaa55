/*
 * Holds a promotion's header: the price table and operation it belongs to, a description, the
 * planned start and end dates, and the actual start, close and cancel moments with the user for
 * each. PromocaoItemVO and PromocaoLogVO both reference this entity through cPromocao, so item and
 * log rows attach to one of these rows. Estado carries the current PromocaoEstadoEnum value.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Promocao;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_Promocao", Description = "Tabela de Promoção")]
    public class PromocaoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cPromocao", Header = "Promoção", Description = "Promoção")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco", Description = "Código da Tabela")]
        public TabelaPrecoVO TabelaPreco { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Tabela", Length = 150)]
        public string Descricao { get; set; }

        #region " Agendamento "

        /// <summary>
        /// Planned dates are date-only and non-nullable, so a new instance holds DateTime.MinValue
        /// in both until set; DataEncerramento is the planned end, distinct from DataEncerrada
        /// below, which stamps the actual close.
        /// </summary>
        [Column(Name = "DataAgendamento", Header = "Data Agendamento", Description = "Data para iniciar a Promoção", IsOnlyDatePart = true)]
        public DateTime DataAgendamento { get; set; }

        /// <summary>
        /// Nullable even though DataAgendamento is required, so a schedule can be stored without a
        /// user.
        /// </summary>
        [BelongsTo(Name = "cUsuarioAgendamento", ForeignKey = "cUsuario", Description = "Usuário", IsNullable = true)]
        public UsuarioVO UsuarioAgendamento { get; set; }

        [Column(Name = "DataEncerramento", Header = "Data Encerramento", Description = "Data para encerrar a Promoção", IsOnlyDatePart = true)]
        public DateTime DataEncerramento { get; set; }

        #endregion " Agendamento "

        #region " Inicio "

        /// <summary>
        /// These stamps keep the time part and stay null until that step is recorded, each paired
        /// with a user in its own column keyed to cUsuario.
        /// </summary>
        [Column(Name = "DataInicio", Header = "Data Inicio", Description = "Data da Inicio da Promoção", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataInicio { get; set; }

        [BelongsTo(Name = "cUsuarioInicio", ForeignKey = "cUsuario", Description = "Usuário", IsNullable = true)]
        public UsuarioVO UsuarioInicio { get; set; }

        #endregion " Inicio "

        #region " Encerrada "

        [Column(Name = "DataEncerrada", Header = "Data Encerrada", Description = "Data do Encerramento da Promoção", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataEncerrada { get; set; }

        [BelongsTo(Name = "cUsuarioEncerrada", ForeignKey = "cUsuario", Description = "Usuário", IsNullable = true)]
        public UsuarioVO UsuarioEncerrada { get; set; }

        #endregion " Encerrada "

        #region " Cancelada "

        [Column(Name = "DataCancelada", Header = "Data Cancelada", Description = "Data do Cancelamento da Promoção", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataCancelada { get; set; }

        [BelongsTo(Name = "cUsuarioCancelada", ForeignKey = "cUsuario", Description = "Usuário", IsNullable = true)]
        public UsuarioVO UsuarioCancelada { get; set; }

        #endregion " Cancelada "

        /// <summary>
        /// Free text of up to 1000 characters, and nullable.
        /// </summary>
        [Column(Name = "Observacoes", Header = "Observações", Description = "Observações da Promoção", IsNullable = true, Length = 1000)]
        public string Observacoes { get; set; }

        /// <summary>
        /// Non-nullable enum, so a new instance starts at the enum's zero value until set.
        /// </summary>
        [Column(Name = "Estado", Header = "Estado")]
        public PromocaoEstadoEnum Estado { get; set; }
    }
}
