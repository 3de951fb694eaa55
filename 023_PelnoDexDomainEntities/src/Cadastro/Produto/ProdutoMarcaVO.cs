/*
 * Defines a product brand with a required 60-character description, an optional change date and a
 * sale commission percentage. It displays by description, with a fallback to the base text.
 * ProdutoEstoqueVO reaches this description through ProdutoEmbalagem.Produto.Marca.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Produto;

[Table(Name = "TbCad_ProdutoMarca", Description = "Tabela de Marcas de Produto")]
public class ProdutoMarcaVO : PelnoDexEntity
{
    #region Propriedades

    #region Chaves

    /// <summary>
    /// With a protected setter, only this class and its subclasses assign the Id in code.
    /// </summary>
    [IncrementalKey]
    [Column(Name = "cProdutoMarca", Header = "Código", Description = "Código da Marca do Produto")]
    public double? Id { get; protected set; }

    #endregion Chaves

    #region Campos

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Marca do Produto", IsNullable = false, Length = 60)]
    public string Descricao { get; set; }

    /// <summary>
    /// Nullable like its column, so a brand with no change date reads and saves as null.
    /// </summary>
    [Column(Name = "DataAlteracao", Header = "Data Alteração", Description = "Data da Alteração do Cadastro", IsNullable = true)]
    public DateTime? DataAlteracao { get; set; }
    
    /// <summary>
    /// IsNullable = false with Default = 0, so a brand with no commission set holds 0. The
    /// Comissão(%) header marks the value as a percentage, so 10 means 10%.
    /// </summary>
    [Column(Name = "ComissaoNaVendaPercentual", Header = "Comissão(%)", Description = "Comissão do Produto na Venda(%)", IsNullable = false, Default = 0)]
    public decimal ComissaoNaVendaPercentual { get; set; }
    
    #endregion Campos

    #endregion Propriedades

    #region Métodos
    
    /// <summary>
    /// Uses base.DefaultText only when Descricao is null.
    /// </summary>
    public override string DefaultText => Descricao ?? base.DefaultText;

    /// <summary>
    /// Hands back the new array directly, with no ToList copy.
    /// </summary>
    public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions => new Expression<System.Func<object>>[]
    {
        () => Id,
        () => Descricao
    };

    #endregion Métodos
}
