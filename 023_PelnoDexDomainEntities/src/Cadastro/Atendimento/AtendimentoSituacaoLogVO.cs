/*
 * Records one change of situation of a service as a row of TbOpr_AtendimentoSituacaoLog: which
 * service, which situation it took, when and by which user, plus an optional note. Every link and
 * DataHora are declared required, and only Observacao may be null.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using System;
using System.Data;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "TbOpr_AtendimentoSituacaoLog", Description = "Tabela de Atendimento Situação Log")]
    public class AtendimentoSituacaoLogVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cAtendimentoSituacaoLog", Header = "Código", Description = "Código do Atendimento Situação Log")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código da Atendimento", IsNullable = false)]
        public AtendimentoVO Atendimento { get; set; }

        [BelongsTo(Name = "cAtendimentoSituacao", ForeignKey = "cAtendimentoSituacao", Description = "Código da Atendimento Situacao", IsNullable = false)]
        public AtendimentoSituacaoVO AtendimentoSituacao { get; set; }

        /// <summary>
        /// IsOnlyDatePart = false keeps the full time, so several changes on the same day can still
        /// be told apart and ordered.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", Description = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// DbType.AnsiString declares a non-Unicode string column instead of the default Unicode
        /// string type.
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", Description = "Observação do Atendimento Desistência", IsNullable = true, DbType = DbType.AnsiString)]
        public string Observacao { get; set; }

    }
}
