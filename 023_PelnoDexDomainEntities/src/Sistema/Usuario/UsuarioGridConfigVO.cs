/*
 * Maps TbSys_UsuarioGridConfig, one user's grid layout for one page.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    [Table(Name = "TbSys_UsuarioGridConfig", Description = "Tabela de Configuração de Grids de Usuário")]
    public class UsuarioGridConfigVO : PelnoDexEntity
    {
        [CompositeKeyPart()]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// User and page are the composite key parts, so each user has one grid row per page.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cPage", ForeignKey = "cPage")]
       
        public PageVO Page { get; set; }

        /// <summary>
        /// Both configuration texts are unbounded via IsMax and nullable.
        /// </summary>
        [Column(Name = "GridConfig", Header = "Config", IsMax = true, IsNullable=true)]
        public string GridConfig { get; set; }

        [Column(Name = "GridConfigMetaData", Header = "Config Meta Data", IsMax = true, IsNullable = true)]
        public string GridConfigMetaData { get; set; }

        /// <summary>
        /// Limited to 300 characters and may be null.
        /// </summary>
        [Column(Name = "SortAccessPath", Length=300, IsNullable = true)]
        public string SortAccessPath { get; set; }
    }
}
