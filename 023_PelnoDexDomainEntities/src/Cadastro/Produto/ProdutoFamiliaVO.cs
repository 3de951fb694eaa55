/*
 * Defines a product family as an Id plus a required description of up to 60 characters, and
 * displays it by that description.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Produto;

[Table(Name = "TbCad_ProdutoFamilia", Description = "Tabela de Cadastro de Famílias de Produto")]
public class ProdutoFamiliaVO : PelnoDexEntity
{
    #region Propriedades

    #region Chaves

    /// <summary>
    /// Id is a nullable double with a protected setter, so in code only this class or a subclass
    /// assigns it.
    /// </summary>
    [IncrementalKey]
    [Column(Name = "cProdutoFamilia", Header = "Código", Description = "Código da Família do Produto")]
    public double? Id { get; protected set; }

    #endregion Chaves

    #region Campos

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Família do Produto", IsNullable = false, Length = 60)]
    public string Descricao { get; set; }

    #endregion Campos

    #endregion Propriedades

    #region Métodos

    /// <summary>
    /// Returns Descricao unchanged, null included, with no fallback to base.DefaultText as
    /// ProdutoGrupoVO has.
    /// </summary>
    public override string DefaultText => Descricao;

    /// <summary>
    /// Each read builds a fresh List holding the Id and Descricao expressions, in that order.
    /// </summary>
    public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions => new Expression<System.Func<object>>[] 
    {
        () => Id,
        () => Descricao
    }.ToList();

    #endregion Métodos
}
