/*
 * Maps TbCad_UsuarioAcessoMenu, the per-user permission row for a menu entry. Both view classes
 * UsuarioAcessoPreferenciaEmpresaVW and UsuarioAcessoPreferenciaUsuarioVW inherit from it and add
 * only their own Table attribute.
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
    [Table(Name = "TbCad_UsuarioAcessoMenu", Description = "Tabela de Cadastro de Acesso do Usuário aos Menus")]
    public class UsuarioAcessoMenuVO : PelnoDexEntity
    {
        /// <summary>
        /// User and menu form the composite key parts, and the two inheriting view classes keep
        /// these members.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário")]
        public UsuarioVO Usuario { get; set; }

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
