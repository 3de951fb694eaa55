/*
 * Maps a per-user favourite report. The report and user references together form a composite key,
 * so each user holds at most one row per report, and Contador has a column default of 0.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using System;

namespace PelnoDex.Domain.Entities.Sistema
{
  [Table(Name = "TbSys_FavoritosRelatorio", Description = "Tabela de Relatorios Favoritos")]
  public class FavoritoRelatorioVO : PelnoDexEntity
  {
    /// <summary>
    /// Only the report side is marked Lazy; the user reference carries no such flag.
    /// </summary>
    [CompositeKeyPart]
    [BelongsTo(Name = "cRelatorio", ForeignKey = "cRelatorio", Description = "Relatorio", Lazy = true)]
    public RelatorioVO Relatorio { get; set; }

    [CompositeKeyPart]
    [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Usuário")]
    public UsuarioVO Usuario { get; set; }

    [Column(Name = "Contador", Header = "Contador", Description = "Contador", Default = 0)]
    public int Contador { get; set; }
  }
}
