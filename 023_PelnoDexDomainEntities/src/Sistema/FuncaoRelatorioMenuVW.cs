/*
 * Maps a database view flagged IsView, whose definition comes from the
 * View.VwSys_FuncaoRelatorioMenu.sql resource. Each row carries a string code marked as its key, a
 * description of up to 60 characters, and links to a menu, a report and a user.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Relatorio;

namespace PelnoDex.Domain.Entities.Sistema
{
  [Table(Name = "VwSys_FuncaoRelatorioMenu", Description = "View para Função Relatório e Menu", IsView = true, Resource = "View.VwSys_FuncaoRelatorioMenu.sql")]
  public class FuncaoRelatorioMenuVW : PelnoDexEntity
  {
    [IncrementalKey]
    [Column(Name = "Codigo", Header = "Código", Description = "Código")]
    public string Id { get; set; }

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Menu", IsNullable = false, Length = 60)]
    public string Descricao { get; set; }

    /// <summary>
    /// Menu and Relatorio are both marked nullable, so a row may lack either reference; Usuario has
    /// no IsNullable flag.
    /// </summary>
    [BelongsTo(Name = "cMenu", ForeignKey = "cMenu", Description = "Código do menu", IsNullable = true)]
    public MenuVO Menu { get; set; }

    [BelongsTo(Name = "cRelatorio", ForeignKey = "cRelatorio", Description = "Código do Relatório", IsNullable = true)]
    public RelatorioVO Relatorio { get; set; }

    [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
    public UsuarioVO Usuario { get; set; }
  }
}
