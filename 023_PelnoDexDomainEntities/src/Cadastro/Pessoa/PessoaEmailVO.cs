/*
 * Maps one e-mail address of a PessoaVO to table TbCad_PessoaEmail and uses the address itself as
 * the display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
  [Table(Name="TbCad_PessoaEmail", Description="Tabela de Cadastro de Emails de Pessoas")]
  public class PessoaEmailVO : PelnoDexEntity
  {
    #region Propriedades
    [IncrementalKey]
    [Column(Name = "cEmail", Header = "Código", Description = "Código do E-mail")]
    public virtual double? Id { get; protected set; }

    [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", IsNullable=false)]
    public virtual PessoaVO Pessoa { get; set; }

    [Column(Name = "Email", Header = "Email", Description = "E-mail", IsNullable = false, Length=50)]
    public virtual string Email { get; set; }
    #endregion

    #region Sobreescritas
    public override string DefaultText
    {
      // Returns Email unchanged, with no fallback to base.DefaultText, so a null Email gives a
      // null display text.
      get { return Email; }
    }
    #endregion
  }
}
