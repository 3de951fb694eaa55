/*
 * Maps TbSys_UsuarioFiltroPerfilConfig, a named filter profile that a user saves for a page.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    [Table(Name = "TbSys_UsuarioFiltroPerfilConfig", Description = "Tabela de Configuração de Perfil de Filtros de Usuário")]
    public class UsuarioFiltroPerfilConfigVO : PelnoDexEntity
    {
        /// <summary>
        /// Has an incremental Id and also composite key parts, Usuario and Page.
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cUsuarioFiltroPerfilConfig", Header = "Código", Description = "Código da Configuração de Perfil de Filtros de Usuário")]
        public Nullable<Double> Id { get; protected set; }

        [CompositeKeyPart()]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        [CompositeKeyPart()]
        [BelongsTo(Name = "cPage", ForeignKey = "cPage")]
       
        public PageVO Page { get; set; }


        /// <summary>
        /// The profile name is limited to 200 characters.
        /// </summary>
        [Column(Name = "NomePerfil", Header = "Nome Perfil", Length = 200)]
        public string NomePerfil { get; set; }

        /// <summary>
        /// The profile content is unbounded via IsMax and may be null.
        /// </summary>
        [Column(Name = "FilterPerfil", Header = "Filter Perfil", IsMax = true, IsNullable=true)]
        public string FilterPerfil { get; set; }
    }
}
