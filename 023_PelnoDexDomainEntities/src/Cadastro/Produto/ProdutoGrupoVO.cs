/*
 * Defines a product group with a required 60-character description, a gourmet flag, a change
 * timestamp, a commission percentage and an optional emoji. It displays by description and falls
 * back to the base text when the description is null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Produto;

[Table(Name = "TbCad_ProdutoGrupo", Description = "Tabela de Grupos de Produto")]
public class ProdutoGrupoVO : PelnoDexEntity
{
    #region Propriedades

    #region Chaves

    [IncrementalKey]
    [Column(Name = "cProdutoGrupo", Header = "Código", Description = "Código do Grupo do Produto")]
    public double? Id { get; protected set; }

    #endregion Chaves

    #region Campos

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Grupo do Produto", IsNullable = false, Length = 60)]
    public string Descricao { get; set; }

    /// <summary>
    /// Default = false matches the C# default for bool, so an unset flag reads the same in memory
    /// and in the column.
    /// </summary>
    [Column(Name = "IsGourmet", Header = "Gourmet?", Default = false)]
    public bool IsGourmet { get; set; }

    /// <summary>
    /// Keeps the time of day as well as the date, and may be null.
    /// </summary>
    [Column(Name = "DataAlteracao", Header = "Data Alteração", Description = "Data da Alteração do Cadastro", IsNullable = true, IsOnlyDatePart = false)]
    public DateTime? DataAlteracao { get; set; }

    /// <summary>
    /// Holds a percentage, per its Comissão(%) header, so 2.5 means 2.5%; it defaults to zero.
    /// </summary>
    [Column(Name = "Comissao", Header = "Comissão(%)", Description = "Comissão do Grupo", Default = 0)]
    public decimal Comissao { get; set; }

    /// <summary>
    /// IsUnicode = true is what lets emoji characters be stored. Length = 10 limits the text, and
    /// in C# a single emoji can already span two or more UTF-16 chars.
    /// </summary>
    [Column(Name = "Emoji", Header = "Emoji", Description = "Emoji do Grupo do Produto", IsNullable = true, Length = 10, IsUnicode = true)]
    public string Emoji { get; set; }

    #endregion Campos

    #endregion Propriedades

    #region Métodos
    
    /// <summary>
    /// Falls back to base.DefaultText only when Descricao is null, for example a new group with no
    /// description yet.
    /// </summary>
    public override string DefaultText => Descricao ?? base.DefaultText;

    /// <summary>
    /// Returns the array itself rather than copying it into a List, still building a new one on
    /// each read.
    /// </summary>
    public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions => new Expression<System.Func<object>>[]
    {
        () => Id,
        () => Descricao
    };

    #endregion Métodos
}
