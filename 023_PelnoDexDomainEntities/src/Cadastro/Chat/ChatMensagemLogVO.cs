/*
 * Records the per-recipient delivery state of a chat message in TbCad_ChatMensagemLog. A row is
 * keyed by the message and the recipient user, and it also stores an optional sender and group, a
 * nullable receipt timestamp and a read flag. Named indexes cover the receipt date and the read
 * flag.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Chat
{
    /// <summary>
    /// The two NamedIndex attributes index DataRecebimento and MensagemLida separately.
    /// </summary>
    [Table(
        Name = "TbCad_ChatMensagemLog",
        Description = "Tabela de Log de Mensagens"
    )]
    [NamedIndex(
        Name = "IDX_DataRecebimento_CUSTOM_INDEX",
        Fields = "DataRecebimento"
    )]
    [NamedIndex(
        Name = "IDX_MensagemLida_CUSTOM_INDEX",
        Fields = "MensagemLida"
    )]
    public class ChatMensagemLogVO : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// With the message and recipient as the composite key, each message has one log row per
        /// recipient.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(
            Name = "cMensagem",
            ForeignKey = "cMensagem",
            Description = "Código da Mensagem",
            IsNullable = false,
            Lazy = true
        )]
        public ChatMensagemVO ChatMensagem { get; set; }

        [CompositeKeyPart()]
        [BelongsTo(
            Name = "cUsuarioDestinatario",
            ForeignKey = "cUsuario",
            Description = "Código do Destinatário",
            IsNullable = false,
            Lazy = true
        )]
        public UsuarioVO UsuarioDestinatario { get; set; }

        /// <summary>
        /// The sender and recipient both point at cUsuario and are told apart only by their column
        /// names. Here the sender is nullable, while in ChatMensagemVO it is required.
        /// </summary>
        [BelongsTo(
            Name = "cUsuarioRemetente",
            ForeignKey = "cUsuario",
            Description = "Código do Remetente",
            IsNullable = true
        )]
        public UsuarioVO UsuarioRemetente { get; set; }

        [BelongsTo(
           Name = "cChatGrupo",
           ForeignKey = "cChatGrupo",
           Description = "Código do Grupo",
           IsNullable = true,
           Lazy = true
       )]
        public ChatGrupoVO ChatGrupo { get; set; }

        /// <summary>
        /// IsOnlyDatePart = false keeps the time of day along with the date. The value stays null
        /// until set.
        /// </summary>
        [Column(
            Name = "DataRecebimento",
            Header = "Data Recebimento",
            Description = "Data do Recebimento",
            IsNullable = true,
            IsOnlyDatePart = false
        )]
        public DateTime? DataRecebimento { get; set; }

        [Column(
            Name = "MensagemLida",
            Header = "Mensagem Lida",
            Description = "Mensagem Lida"
        )]
        public Boolean MensagemLida { get; set; }

        #endregion Propriedades
    }
}
