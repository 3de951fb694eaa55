/*
 * Maps a chat message to TbCad_ChatMensagem. It holds a required sender, an optional recipient
 * user and an optional group, the text of up to 1000 characters, and the send date and send time
 * as separate columns. A region of deprecated nullable columns remains mapped alongside them.
 * Per-recipient receipt and read state is stored in ChatMensagemLogVO, which keys on this
 * message's cMensagem.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Chat
{
    /// <summary>
    /// Separate named indexes cover HoraEnvio and DataEnvio, because the send moment is split
    /// across two columns.
    /// </summary>
    [Table(
        Name = "TbCad_ChatMensagem",
        Description = "Tabela de Mensagens"
    )]
    [NamedIndex(
        Name = "IDX_HoraEnvio_CUSTOM_INDEX",
        Fields = "HoraEnvio"
    )]
    [NamedIndex(
        Name = "IDX_DataEnvio_CUSTOM_INDEX",
        Fields = "DataEnvio"
    )]
    public class ChatMensagemVO : PelnoDexEntity
    {
        #region Propriedades Antigas - Para Manter Retrocompatibilidade

        /// <summary>
        /// Every column in this region is nullable, has empty header and description, and sets
        /// IsDeprecated = true.
        /// </summary>
        [Column(
            Name = "DtEnvio",
            Header = "",
            Description = "",
            IsNullable = true,
            IsDeprecated = true
        )]
        public DateTime? DtEnvio { get; set; }

        [Column(
            Name = "DtRecebimento",
            Header = "",
            Description = "",
            IsNullable = true,
            IsDeprecated = true
        )]
        public DateTime? DtRecebimento { get; set; }

        /// <summary>
        /// In this table MensagemLida is a nullable DateTime. ChatMensagemLogVO maps a column with
        /// the same name as a non-null Boolean.
        /// </summary>
        [Column(
            Name = "MensagemLida",
            Header = "",
            Description = "",
            IsNullable = true,
            IsDeprecated = true
        )]
        public DateTime? MensagemLida { get; set; }

        [Column(
            Name = "DataRecebimento",
            Header = "",
            Description = "",
            IsNullable = true,
            IsDeprecated = true
        )]
        public DateTime? DataRecebimento { get; set; }

        [Column(
            Name = "HoraRecebimento",
            Header = "",
            Description = "",
            IsNullable = true,
            IsDeprecated = true
        )]
        public DateTime? HoraRecebimento { get; set; }

        #endregion Propriedades Antigas - Para Manter Retrocompatibilidade

        #region Propriedades

        /// <summary>
        /// A protected setter limits assignment of Id to this class and its subclasses.
        /// </summary>
        [IncrementalKey()]
        [Column(
            Name = "cMensagem",
            Header = "Código",
            Description = "Código da Mensagem"
        )]
        public double? Id { get; protected set; }

        /// <summary>
        /// The sender is declared non-nullable, while the recipient and the group below are both
        /// nullable. Nothing in this class requires one of them to be set.
        /// </summary>
        [BelongsTo(
            Name = "cUsuarioRemetente",
            ForeignKey = "cUsuario",
            Description = "Código do Remetente",
            IsNullable = false,
            Lazy = true
        )]
        public UsuarioVO UsuarioRemetente { get; set; }

        [BelongsTo(
            Name = "cUsuarioDestinatario",
            ForeignKey = "cUsuario",
            Description = "Código do Destinatário",
            IsNullable = true,
            Lazy = true
        )]
        public UsuarioVO UsuarioDestinatario { get; set; }

        [BelongsTo(
            Name = "cChatGrupo",
            ForeignKey = "cChatGrupo",
            Description = "Código do Grupo",
            IsNullable = true,
            Lazy = true
        )]
        public ChatGrupoVO ChatGrupo { get; set; }

        [Column(
            Name = "Mensagem",
            Header = "Mensagem",
            Description = "Mensagem do Chat",
            IsNullable = false,
            Length = 1000
        )]
        public String Mensagem { get; set; }

        /// <summary>
        /// DataEnvio and HoraEnvio are not nullable, so an unset message carries default(DateTime)
        /// and TimeSpan.Zero.
        /// </summary>
        [Column(
            Name = "DataEnvio",
            Header = "Data Envio",
            Description = "Data de Envio"
        )]
        public DateTime DataEnvio { get; set; }

        [Column(
            Name = "HoraEnvio",
            Header = " Hora Envio",
            Description = "Hora Envio"
        )]
        public TimeSpan HoraEnvio { get; set; }

        #endregion Propriedades
    }
}
