/*
 * Maps a partner link: each row has its own incrementing key and two references into the person
 * table, both joined on cPessoa, the required owner Pessoa and the optional, lazily marked partner
 * PessoaSocio.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
    /// <summary>
    /// Both relations target the same cPessoa key and differ only by their columns, cPessoa and
    /// cPessoaSocio; no display-text override is declared, so the inherited one applies.
    /// </summary>
    [TableAttribute(Name = "TbCad_PessoaSocio", Description = "Tabela de Cadastro de Sócios")]
    public class PessoaSocioVO : PelnoDexEntity
    {
        #region Atributos de Chaves

        /// <summary>
        /// ID da Entidade Sócio
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cSocio", Header = "Código", Description = "ID da Entidade Sócio")]
        public double? Id { get; protected set; }

        #endregion

        #region Relacionamentos

        /// <summary>
        /// Código da Pessoa
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// Código da Pessoa Sócio
        /// </summary>
        [BelongsTo(Name = "cPessoaSocio", ForeignKey = "cPessoa", Description = "Código da Pessoa Sócio", IsNullable = true, Lazy = true)]
        public PessoaVO PessoaSocio { get; set; }

		#endregion
	}
}
