using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Projeto;

namespace PelnoDex.Domain.Entities.Cadastro.Release
{
    /// <summary>
    /// Releases belong to exactly one project, since cProjeto is required. Besides the key, the
    /// named index covers only Descricao, which supports lookups by description rather than by
    /// version.
    /// </summary>
    [Table(Name = "TbEgn_Release", Description = "Release do Sistema")]
    [NamedIndex(Name = "IDX_Release_CUSTOM_INDEX", Fields = "Descricao")]
    public class ReleaseVO : PelnoDexEntity
    {
        /// <summary>
        /// Código da Release
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cRelease", Header = "Código", Description = "Código da Release")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Código do Projeto
        /// </summary>
        [BelongsTo(Name = "cProjeto", ForeignKey = "cProjeto", Description = "Código do Projeto", IsNullable = false)]
        public ProjetoVO Projeto { get; set; }

        /// <summary>
        /// Versão da Release
        /// </summary>
        [Column(Name = "Versao", Header="Versão", Description = "Versão da Release", IsNullable = false, Length=20)]
        public string Versao { get; set; }

        /// <summary>
        /// Descrição da Release
        /// </summary>
        [Column(Name = "Descricao", Header="Descrição", Description = "Descrição da Release", IsNullable = false, Length=250)]
        public string Descricao { get; set; }

        /// <summary>
        /// Observações da Release
        /// </summary>
        [Column(Name = "Observacoes", Header="Observações", Description = "Observações da Release", IsNullable = true, Length=1000)]
        public string Observacoes { get; set; }

        /// <summary>
        /// Data de Inclusão
        /// </summary>
        [Column(Name = "DataInclusao", Header="Data Inclusão", Description = "Data da Inclusão da Release", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime DataInclusao { get; set; }

        /// <summary>
        /// Responsável por retornar o texto padrão da entidade
        /// </summary>
        public override string DefaultText
        {
            // Unlike UsuarioVO, this getter has no fallback to the base text. The display text is
            // the description, which the mapping requires, up to 250 characters.
            get { return Descricao; }
        }
    }
}
