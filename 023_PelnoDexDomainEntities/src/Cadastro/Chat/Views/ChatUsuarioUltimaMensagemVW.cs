/*
 * Exposes the VwOpr_ChatUsuarioUltimaMensagem view, defined by its SQL resource. Each row pairs a
 * sender and a recipient user with an UltimaMensagem value. The class declares no key attribute,
 * and both user links are nullable and marked Lazy.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Chat.Views
{
    [Table(
        Name = "VwOpr_ChatUsuarioUltimaMensagem",
        Description = "View de Últimas Mensagens de Chat Por Usuário ",
        IsView = true,
        Resource = "View.VwOpr_ChatUsuarioUltimaMensagem.sql"
    )]
    public class ChatUsuarioUltimaMensagemVW : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// The sender and the recipient both reference cUsuario and differ only by column name.
        /// </summary>
        [BelongsTo(
            Name = "cUsuarioRemetente",
            ForeignKey = "cUsuario",
            Description = "Código do Usuario Remetente",
            IsNullable = true,
            Lazy = true
        )]
        public UsuarioVO UsuarioRemetente { get; set; }

        [BelongsTo(
            Name = "cUsuarioDestinatario",
            ForeignKey = "cUsuario",
            Description = "Código do Usuario Destinatario",
            IsNullable = true,
            Lazy = true
        )]
        public UsuarioVO UsuarioDestinatario { get; set; }

        /// <summary>
        /// This is a non-nullable double, matching the column in ChatGrupoUltimaMensagemVW.
        /// </summary>
        [Column(
           Name = "UltimaMensagem",
           Header = "Última Mensagem"
       )]
        public double UltimaMensagem { get; set; }

        #endregion Propriedades
    }
}
