/*
 * Maps an asset of a PessoaVO to table TbCad_PessoaBens, holding its description, its value and a
 * settled flag, and shows the description as its display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
  [Table(Name = "TbCad_PessoaBens", Description = "Tabela de Bens da Cliente")]
  public class PessoaBensVO : PelnoDexEntity
  {
    #region Propriedades

    [IncrementalKey]
    [Column(Name = "cBens", Header = "Código", Description = "Código do Bem")]
    public virtual double? Id { get; protected set; }

    [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Cliente", IsNullable = false)]
    public virtual PessoaVO Pessoa { get; set; }

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Bem", IsNullable = false, Length = 50)]
    public virtual string Descricao { get; set; }

    /// <summary>
    /// Valor is a non-nullable decimal, so an unset value reads as 0.
    /// </summary>
    [Column(Name = "Valor", Header = "Valor (R$)", Description = "Valor do Bem(%)")]
    public virtual decimal Valor { get; set; }

    [Column(Name = "Quitado", Header = "Quitado", Description = "Quitado ou Não", IsNullable = false)]
    public virtual bool Quitado { get; set; }

    #endregion

    #region Sobreescritas

    public override string DefaultText
    {
      // There is no fallback to base.DefaultText here: a null Descricao yields a null display
      // text.
      get { return Descricao; }
    }
    #endregion
  }
}
