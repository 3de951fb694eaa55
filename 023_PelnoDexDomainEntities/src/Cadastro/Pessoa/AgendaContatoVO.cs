/*
 * Maps a contact-book entry to table TbCad_AgendaContato through attributes on each virtual
 * property, and supplies the text used to show an entry. The entry can point at a PessoaVO, a
 * BairroVO and a MunicipioVO, all declared IsNullable = true. Its address, e-mail, phone and note
 * columns are free text, each capped by its Length value. DefaultText gives a ready string built
 * from Nome. DefaultTextExpressions gives a list of member expressions over Id, Nome and Email.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
  [Table(Name = "TbCad_AgendaContato", Description = "Tabela de Agenda Contato")]
  public class AgendaContatoVO : PelnoDexEntity
  {
    #region Propriedades da Classe

    /// <summary>
    /// Id has a public setter here, unlike the entities with a protected one, so any caller may
    /// assign it; it is null on a new instance until set.
    /// </summary>
    [IncrementalKey]
    [Column(Name = "cAgendaContato", Header = "Agenda Contato", Description = "Código do Agenda Contato")]
    public virtual double? Id { get; set; }

    [Index]
    [Column(Name = "Nome", Header = "Nome", IsNullable = false, Description = "Nome do Contato")]
    public virtual string Nome { get; set; }

    [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", IsNullable = true)]
    public virtual PessoaVO Pessoa { get; set; }

    [Column(Name = "Endereco", Header = "Endereco", Description = "Endereço", Length = 200, IsNullable = true)]
    public virtual string Endereco { get; set; }

    [Column(Name = "Numero", Header = "Número", Description = "Número do Endereço", IsNullable = true, Length = 10)]
    public virtual string Numero { get; set; }

    [Column(Name = "Complemento", Header = "Complemento", Description = "Complemento do Endereço", Length = 200, IsNullable = true)]
    public virtual string Complemento { get; set; }

    [BelongsTo(Name = "cBairro", Header = "Bairro", ForeignKey = "cBairro", Description = "Código do Bairro do Endereço", IsNullable = true, Lazy = true)]
    public virtual BairroVO Bairro { get; set; }

    [BelongsTo(Name = "cMunicipio", Header = "Município", ForeignKey = "cMunicipio", Description = "Código do Município do Endereço", IsNullable = true, Lazy = true)]
    public virtual MunicipioVO Municipio { get; set; }

    /// <summary>
    /// Length 9 fits a CEP written with its hyphen, such as 01000-000.
    /// </summary>
    [Column(Name = "CEP", Header = "CEP", Description = "CEP do Endereço", IsNullable = true, Length = 9)]
    public virtual string Cep { get; set; }

    [Column(Name = "Email", Header = "Email", Description = "E-mail", IsNullable = true, Length = 50)]
    public virtual string Email { get; set; }

    [Column(Name = "Fone", Header = "Fone", Description = "Fone", IsNullable = true, Length = 18)]
    public virtual string Fone { get; set; }

    [Column(Name = "Celular", Header = "Celular", Description = "Celular", IsNullable = true, Length = 18)]
    public virtual string Celular { get; set; }

    [Column(Name = "Observacoes", Header = "Observações", Description = "Observações", IsNullable = true, Length = 1000)]
    public virtual string Observacoes { get; set; }

    [Index]
    [Column(Name = "IsInativo", Header = "Inativo?", Default = false)]
    public virtual bool IsInativo { get; set; }


    #endregion

    #region Sobrescritas

    /// <summary>
    /// Falls back to the base text only when Nome is null; an empty Nome is not null and is
    /// returned as it is.
    /// </summary>
    public override string DefaultText => Nome ?? base.DefaultText;

    public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
    {
        get
        {
            // The lambdas close over this local, so each expression reads Id, Nome or Email of
            // this instance; Email is listed here although DefaultText uses only Nome.
            var entityInstance = this;

            return ExpressionList.New(() => entityInstance.Id,
                                          () => entityInstance.Nome,
                                          () => entityInstance.Email);
        }
    }

    #endregion
  }
}
