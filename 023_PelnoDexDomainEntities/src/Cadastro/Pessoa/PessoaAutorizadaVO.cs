/*
 * Maps an authorised person attached to a PessoaVO to table TbCad_PessoaAutorizada. Identity
 * documents, address and job title are stored as length-capped text. Two audit pairs record
 * inclusion and last change, each made of a nullable date and a UsuarioVO reference.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
  [Table(Name = "TbCad_PessoaAutorizada", Description = "Tabela de Cadastro de Pessoas Autorizadas")]
  public class PessoaAutorizadaVO : PelnoDexEntity
  {
    #region Propriedades

    /// <summary>
    /// Id has a protected setter, so only this class or a subclass can assign it; it stays null
    /// until then.
    /// </summary>
    [IncrementalKey]
    [Column(Name = "cAutorizada", Header = "Código", Description = "ID da Pessoa Autorizada")]
    public virtual double? Id { get; protected set; }

    [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código do Cliente")]
    public virtual PessoaVO Pessoa { get; set; }

    [Column(Name = "Nome", Header = "Nome", IsNullable = false, Description = "Nome da Pessoa Autorizada", Length = 60)]
    public virtual string Nome { get; set; }

    /// <summary>
    /// Length 11 holds a CPF as its 11 bare digits; the punctuated form 123.456.789-09 takes 14
    /// characters and would not fit.
    /// </summary>
    [Column(Name = "Cpf", Header = "CPF", IsNullable = true, Description = "CPF da Pessoa Autorizada", Length = 11)]
    public virtual string Cpf { get; set; }

    [Column(Name = "Rg", Header = "RG", IsNullable = true, Description = "RG da Pessoa Autorizada" , Length=10)]
    public virtual string Rg { get; set; }

    [Column(Name = "Endereco", Header = "Endereço", IsNullable = true, Description = "Endereço da Pessoa Autorizada", Length = 60)]
    public virtual string Endereco { get; set; }

    [Column(Name = "Cargo", Header = "Cargo", IsNullable = true, Description = "Cargo Ocupado na Empresa em que Trabalha", Length = 60)]
    public virtual string Cargo { get; set; }

    /// <summary>
    /// Nullable like its column, so a missing date reads as null.
    /// </summary>
    [Column(Name = "DataInclusao", Header = "Data de Inclusão", Description = "Data de Inclusão da Pessoa Autorizada", IsNullable = true)]
    public virtual DateTime? DataInclusao { get; set; }

    /// <summary>
    /// The two user references have distinct Names, cUsuarioInclusao and cUsuarioAlteracao, with
    /// the same ForeignKey cUsuario, so the two links to UsuarioVO differ only by Name.
    /// </summary>
    [BelongsTo(Name = "cUsuarioInclusao", ForeignKey = "cUsuario", Description = "Usuário Inclusão", IsNullable = true)]
    public virtual UsuarioVO UsuarioInclusao { get; set; }

    [Column(Name = "DataAlteracao", Header = "Data de Alteração", Description = "Data de Alteração da Pessoa Autorizada", IsNullable = true)]
    public virtual DateTime? DataAlteracao { get; set; }

    [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Description = "Usuário Última Alteração", IsNullable = true)]
    public virtual UsuarioVO UsuarioAlteracao { get; set; }

    #endregion
  }
}
