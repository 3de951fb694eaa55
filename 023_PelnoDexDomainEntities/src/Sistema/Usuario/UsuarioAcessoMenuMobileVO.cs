/*
 * Maps TbCad_UsuarioAcessoMenuMobile, the per-user permission row for a mobile menu entry.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    /// <summary>
    /// Classe de Cadastro da tabela 
    /// </summary>
    [Table(Name = "TbCad_UsuarioAcessoMenuMobile", Description = "Tabela de Cadastro de Acesso do Usuário aos Menus Mobile")]
    public class UsuarioAcessoMenuMobileVO : PelnoDexEntity
    {
        /// <summary>
        /// User and menu together are the composite key parts. No separate Id is declared.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário")]
        public UsuarioVO Usuario { get; set; }
            
        /// <summary>
        /// Lazy is set on the menu reference, not on the user reference.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cMenu", ForeignKey = "cMenu", Description = "Código do Menu", Lazy = true)]
        public MenuVO Menu { get; set; }


        /// <summary>
        /// No Default is declared for this flag.
        /// </summary>
        [Column(Name = "Permissao", Header = "Permissão", Description = "Permissão de Usuário para acessar o Menu")]
        public Boolean Permissao { get; set; }

    }
}
