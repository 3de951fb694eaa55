/*
 * Maps an entry of the main menu table. Each row has a numeric code, descriptions for the menu and
 * its tab, a unique Nivel string, and flags for system, menu, restricted, mobile, desktop and
 * hidden. It also has an optional lazy link to a page plus a query string. DefaultText and
 * DefaultTextExpressions give different text views of an entry, one with Nivel and one with Id and
 * Descricao.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Attributes;
using System.Collections.Generic;
using System.Linq.Expressions;
using System;

namespace PelnoDex.Domain.Entities.Sistema
{

  [Table(Name = "TbSys_MenuPrincipal", Description = "Tabela de Cadastro de Menus")]

  public class MenuVO : PelnoDexEntity
  {
    [IncrementalKey]
    [Column(Name = "cMenu", Header = "Código", Description = "Código do Menu")]
    public double? Id { get; set; }

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Menu", IsNullable = false, Length = 60)]
    public string Descricao { get; set; }

    [Column(Name = "DescricaoAba", Header = "Descrição Aba", Description = "Descrição da Aba", IsNullable = true, Length = 60)]
    public string DescricaoAba { get; set; }

    [Column(Name = "DescricaoMenu", Header = "Descrição Menu", Description = "Descrição da Menu", IsNullable = true, Length = 60)]
    public string DescricaoMenu { get; set; }

    /// <summary>
    /// Nivel is marked unique and also appears in DefaultText, so no two entries can share the same
    /// level string.
    /// </summary>
    [Column(Name = "Nivel", Header = "Nível", Description = "Nível do Menu", IsUnique = true)]
    public string Nivel { get; set; }

    [Column(Name = "IsSistema", Header = "Padrão Sistema", Description = "É Padrão do Sistema?")]
    public bool IsSistema { get; set; }

    [Column(Name = "IsMenu", Header = "Menu", Description = "É Menu?")]
    public bool IsMenu { get; set; }

    [Column(Name = "IsRestringido", Header = "Restringido", Description = "É restringido o acesso a usuário comum?")]
    public bool IsRestringido { get; set; }

    [BelongsTo(Name = "cPage", ForeignKey = "cPage", Description = "Código da Page", IsNullable = true, Lazy = true)]
    public PageVO Page { get; set; }

    /// <summary>
    /// The column default is an empty string.
    /// </summary>
    [Column(Name = "QueryString", Header = "QueryString", Description = "QueryString da Page", Default = "")]
    public string QueryString { get;  set; }

    [Column(Name = "IsMobile", Header = "Mobile?")]
    public bool IsMobile { get; set; }

    [Column(Name = "IsHidden", Default = false)]
    public bool IsHidden { get; set; }

    [Column(Name = "CssClass", Header = "CssClass", Default = null, Length = 100, IsNullable = true)]
    public string CssClass { get; set; }

    [Column(Name = "IsDesktop", Header = "Desktop?", Default = null, IsNullable = true)]
    public bool IsDesktop { get; set; }

    [Column(Name = "NameSpace", Header = "NameSpace", Default = "", IsNullable = true )]
    public string NameSpace { get; set; }

    [Column(Name = "Handler", Header = "Handler", Default = "", IsNullable = true)]
    public string Handler { get; set; }

    /// <summary>
    /// Builds "[Nivel] Descricao". For Nivel "01.02" and Descricao "Vendas" this yields "[01.02]
    /// Vendas". String.Concat treats null as empty, so a null Nivel gives "[] Vendas".
    /// </summary>
    public override string DefaultText
    {
      get
      {
        return String.Concat("[", Nivel, "] ", Descricao);
      }
    }

    public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
    {
      get
      {
        // The instance is held in a local so the lambdas capture it; they read Id and Descricao,
        // not Nivel, so these expressions differ from DefaultText above.
        MenuVO entityInstance = this;
        return ExpressionList.New(() => entityInstance.Id, () => entityInstance.Descricao);
      }
    }
  }


}
