/*
 * Maps a per-user favourite menu entry. It is keyed jointly by menu and user, so each pair appears
 * once, and Contador defaults to 0.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Attributes;
using System;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Sistema
{
  [Table(Name = "TbSys_Favoritos", Description = "Tabela de Cadastro de Menus")]
  public class FavoritoVO : PelnoDexEntity
  {

    /// <summary>
    /// As in the report favourites, the menu reference is marked Lazy while the user reference is
    /// not.
    /// </summary>
    [CompositeKeyPart]
    [BelongsTo(Name = "cMenu", ForeignKey = "cMenu", Description = "Menu", Lazy = true)]
    public MenuVO Menu { get; set; }

    [CompositeKeyPart]
    [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Usuário")]
    public UsuarioVO Usuario { get; set; }

    [Column(Name = "Contador", Header = "Contador", Description = "Contador", Default = 0)]
    public int Contador { get; set; }

  }
}
