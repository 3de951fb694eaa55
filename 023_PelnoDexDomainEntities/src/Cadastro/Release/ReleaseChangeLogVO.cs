/*
 * Records one change-log entry of a release: its text, the release it belongs to (required),
 * optionally a developer and a change request, and inclusion and alteration timestamps. The only
 * behaviour is DefaultText, which shows the entry's text.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Desenvolvedor;
using PelnoDex.Domain.Entities.Dev;

namespace PelnoDex.Domain.Entities.Cadastro.Release
{
    /// <summary>
    /// Id has a protected setter, so only this class and its subclasses can assign the key. Both
    /// date columns keep the time part, since IsOnlyDatePart is false.
    /// </summary>
    [Table(Name = "TbEgn_ReleaseChangeLog", Description = "Tabela de Cadastro de Change Log")]
    public class ReleaseChangeLogVO : PelnoDexEntity
    {
        /// <summary>
        /// Código do Change Log
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cChangeLog", Header = "Código", Description = "Código do Change Log")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Código da Release
        /// </summary>
        [BelongsTo(Name = "cRelease", ForeignKey = "cRelease", Description = "Código da Release", IsNullable = false)]
        public ReleaseVO Release { get; set; }

        /// <summary>
        /// Código do Desenvolvedor
        /// </summary>
        [BelongsTo(Name = "cDesenvolvedor", ForeignKey = "cDesenvolvedor", Description = "Código da Desenvolvedor", IsNullable = true)]
        public DesenvolvedorVO Desenvolvedor { get; set; }        

        /// <summary>
        /// Change Log
        /// </summary>
        [Column(Name = "ChangeLog", Header = "Change Log", Description = "Change Log", IsNullable = false, Length = 1000)]
        public string ChangeLog { get; set; }

        /// <summary>
        /// Data de Inclusão
        /// </summary>
        [Column(Name = "DataInclusao", Header = "Data Inclusão", Description = "Data da Inclusão da Release", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime DataInclusao { get; set; }

        /// <summary>
        /// Data de Alteração
        /// </summary>
        [Column(Name = "DataAlteracao", Header = "Data Alteração", Description = "Data da Alteração da Release", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime DataAlteracao { get; set; }

        /// <summary>
        /// Solicitacao de Mudanca
        /// </summary>
        [BelongsTo(Name = "cSolicitacaoMudanca", ForeignKey = "cSolicitacaoMudanca", IsNullable = true)]
        public SolicitacaoMudancaVO SolicitacaoMudanca { get; set; }        

        /// <summary>
        /// The entity's display text is the change-log body itself, not its key or its release.
        /// </summary>
        public override string DefaultText
        {
            // Returns null when ChangeLog is unset, because unlike UsuarioVO there is no fallback
            // to base.DefaultText.
            get { return ChangeLog; }
        }
    }
}
