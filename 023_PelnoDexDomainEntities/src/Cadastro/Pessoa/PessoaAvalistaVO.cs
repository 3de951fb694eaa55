/*
 * Maps a guarantor row in table TbCad_PessoaAvalista that joins two PessoaVO references, Pessoa
 * and PessoaAvalista.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
  [Table(Name = "TbCad_PessoaAvalista", Description = "Tabela de Cadastro de Avalistas")]
  public class PessoaAvalistaVO : PelnoDexEntity
  {
    #region Propriedades

    [IncrementalKey]
    [Column(Name = "cAvalista", Header = "Código", Description = "ID da Entidade Avalista")]
    public virtual double? Id { get; protected set; }

    [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
    public virtual PessoaVO Pessoa { get; set; }

    /// <summary>
    /// Name cPessoaAvalista differs from the cPessoa used by Pessoa, while both share ForeignKey
    /// cPessoa; this reference alone is nullable and Lazy.
    /// </summary>
    [BelongsTo(Name = "cPessoaAvalista", ForeignKey = "cPessoa", Description = "Código da Pessoa Avalista", IsNullable = true, Lazy = true)]
    public virtual PessoaVO PessoaAvalista { get; set; }
    
    #endregion
  }
}
