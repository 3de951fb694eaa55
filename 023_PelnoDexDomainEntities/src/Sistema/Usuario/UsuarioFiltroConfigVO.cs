/*
 * Maps TbSys_UsuarioFiltroConfig, one user's filter settings for one page.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Sistema.Usuario
{
    [Table(Name = "TbSys_UsuarioFiltroConfig", Description = "Tabela de Configuração de Filtros de Usuário")]
    public class UsuarioFiltroConfigVO : PelnoDexEntity
    {
        [CompositeKeyPart()]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// User and page together are the composite key parts, so each user has one row per page.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cPage", ForeignKey = "cPage")]
       
        public PageVO Page { get; set; }


        /// <summary>
        /// Unlike FilterDefaultConfig, this column is not declared nullable.
        /// </summary>
        [Column(Name = "FilterConfig", Header = "Config", IsMax = true)]
        public string FilterConfig { get; set; }

        [Column(Name = "FilterDefaultConfig", Header = "Config Default", IsNullable=true, IsMax = true)]
        public string FilterDefaultConfig { get; set; }
    }
}
