/*
 * Maps stored OAuth tokens onto the TbInt_OAuthToken table through the data framework's
 * attributes, optionally linking each token to a user record through the cUsuario foreign key.
 */
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Sistema.Google
{
    /// <summary>
    /// UserKey is marked unique and capped at 50 characters, so each key maps to one row. Token
    /// holds up to 2000 characters. Id is the incremental key, and its protected setter means code
    /// outside this class and its subclasses can't assign it.
    /// </summary>
    [Table(Name = "TbInt_OAuthToken", Description = "Tabela de Autenticação do Google")]
    public class OAuthTokenVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Identificador único
        /// </summary>
        [IncrementalKey]
        [Column(Header = "Código", Name = "cOAuthToken", Description = "Código da autenticação")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Identificação do usuário
        /// </summary>
        [Column(Header = "UserKey", Name = "UserKey", Description = "Chave do usuário", Length = 50, IsUnique = true)]
        public string UserKey { get; set; }

        /// <summary>
        /// Token do usuário
        /// </summary>
        [Column(Header = "Token", Name = "Token", Description = "Token do usuário", Length = 2000)]
        public string Token { get; set; }

        /// <summary>
        /// Usuario
        /// </summary>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário", IsNullable = true)]
        public UsuarioVO Usuario { get; set; }
    }
}
