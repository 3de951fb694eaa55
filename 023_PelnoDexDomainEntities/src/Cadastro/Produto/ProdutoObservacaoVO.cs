/*
 * Stores product observations as an Id and an indexed description of up to 200 characters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Produto;

[Table(Name = "TbCad_ProdutoObservacao", Description = "Tabela de Observações de Produto")]
public class ProdutoObservacaoVO : PelnoDexEntity
{
    #region Propriedades

    #region Chaves

    /// <summary>
    /// Unlike the family, group, line and brand entities, this Id has a public setter.
    /// </summary>
    [IncrementalKey]
    [Column(Name = "cProdutoObservacao", Header = "Código")]
    public double? Id { get; set; }

    #endregion Chaves

    #region Campos

    /// <summary>
    /// Length = 200 is more than three times the 60 allowed for the family, group, line and brand
    /// descriptions.
    /// </summary>
    [Index]
    [Column(Name = "Descricao", Header = "Descrição", Length = 200)]
    public string Descricao { get; set; }

    #endregion Campos

    #endregion Propriedades

    #region Métodos

    /// <summary>
    /// There is no DefaultText override, so the display text comes from the base class, while these
    /// expressions list Id and then Descricao.
    /// </summary>
    public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions => new Expression<System.Func<object>>[]
    {
        () => Id,
        () => Descricao
    }.ToList();

    #endregion Métodos
}
