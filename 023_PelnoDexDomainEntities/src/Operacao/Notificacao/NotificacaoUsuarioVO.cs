/*
 * Holds one notification counter per user in TbOpr_NotificacaoUsuario, keyed by the user reference
 * alone, with Contador defaulting to zero.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Notificacao
{
    /// <summary>
    /// This has the same shape as the chat counter table, with a user composite key and an integer
    /// Contador, but it has no menu column.
    /// </summary>
    [Table(Name = "TbOpr_NotificacaoUsuario", Description = "Tabela de Notificação Por Usuário")]
    public class NotificacaoUsuarioVO : PelnoDexEntity
    {
        /// <summary>
        /// Gets or sets the associated user
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Usuário")]
        public UsuarioVO Usuario{ get; set; }
        /// <summary>
        /// Gets or sets the counter value
        /// </summary>        
        [Column(Name = "Contador", Header = "Contador", Description = "Contador", Default=0)]
        public int Contador { get; set; }
    }
}
