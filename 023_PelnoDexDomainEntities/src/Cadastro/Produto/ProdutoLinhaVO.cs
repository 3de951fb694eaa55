/*
 * Defines a product line as an Id and a required description of up to 60 characters, displayed by
 * that description. Its shape matches ProdutoFamiliaVO apart from table and column names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Produto;

[Table(Name = "TbCad_ProdutoLinha", Description = "Tabela de Cadastro de Linhas de Produto")]
public class ProdutoLinhaVO : PelnoDexEntity
{
    #region Propriedades

    #region Chaves

    /// <summary>
    /// The protected setter keeps the Id from being assigned outside this class and its subclasses.
    /// </summary>
    [IncrementalKey]
    [Column(Name = "cProdutoLinha", Header = "Código", Description = "Código da Linha do Produto")]
    public double? Id { get; protected set; }

    #endregion Chaves

    #region Campos

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Linha do Produto", IsNullable = false, Length = 60)]
    public string Descricao { get; set; }

    #endregion Campos

    #endregion Propriedades

    #region Métodos

    /// <summary>
    /// Returns Descricao as it is, null included.
    /// </summary>
    public override string DefaultText => Descricao;

    /// <summary>
    /// A new List of the Id and Descricao expressions is built on every read.
    /// </summary>
    public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions => new Expression<System.Func<object>>[] 
    {
        () => Id,
        () => Descricao
    }.ToList();

    #endregion Métodos
}
