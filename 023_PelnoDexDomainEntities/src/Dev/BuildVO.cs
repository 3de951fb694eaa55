/*
 * Describes one build: an incremental key, the operation and project it belongs to, a version
 * string, optional notes of up to 2000 characters and an optional release. The version string also
 * serves as the build's display text.
 */
using Veltatec.Data.Framework.Attributes;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Release;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Dev
{
    [Table( Name = "TbDev_Build", Description = "Tabela de Builds" )]
    public class BuildVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column( Name = "cBuild", Header = "Código" )]
        public double? Id
        {
            get;
            // The protected setter keeps code outside this class and its subclasses from assigning
            // the key.
            protected set;
        }

        [BelongsTo( Name = "cOperacao", ForeignKey = "cOperacao" )]
        public OperacaoVO Operacao
        {
            get;
            set;
        }

        [BelongsTo( Name = "cProjeto", ForeignKey = "cProjeto" )]
        public ProjetoVO Projeto
        {
            get;
            set;
        }

        [Column( Name = "Versao", Header = "Versão" )]
        public string Versao
        {
            get;
            set;
        }

        [Column( Name = "Observacao", Header = "Observação", Length = 2000, IsNullable = true )]
        public string Observacao
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a build can be saved without a release.
        /// </summary>
        [BelongsTo( Name = "cRelease", ForeignKey = "cRelease", IsNullable = true )]
        public ReleaseVO Release
        {
            get;
            set;
        }

        /// <summary>
        /// Returns Versao unchanged, so the display text is null whenever the version is unset.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                return Versao;
            }
        }
    }
}
