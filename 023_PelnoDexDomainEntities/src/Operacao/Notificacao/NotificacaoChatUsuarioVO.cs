using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Notificacao
{
    /// <summary>
    /// Chat notification counter per user. The user is the only key part, so each user has a single
    /// row, and the counter starts at 0.
    /// </summary>
    [Table(Name = "TbOpr_NotificacaoChatUsuario", Description = "Tabela de Notificação de Chat Por Usuário")]
    public class NotificacaoChatUsuarioVO : PelnoDexEntity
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
        
        /// <summary>
        /// Código do Menu que será aberto quando for recebida a notificação
        /// </summary>
        [Obsolete]
        [Column(Name = "cMenu", Header = "Código", Description = "Código do Menu", IsNullable = true, IsDeprecated = true)]
        public double? cMenu { get; set; }
    }
}
