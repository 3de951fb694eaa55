using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Domain.Entities.Operacao.Notificacao
{
    /// <summary>
    /// Class that represents the notification user log database table
    /// </summary>
    [Table(Name = "TbOpr_NotificacaoUsuarioLog", Description="Tabela de Log de Notificações")]
    public class NotificacaoUsuarioLogVO: PelnoDexEntity
    {
        /// <summary>
        /// Gets or sets unique identifier.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cNotificacao", Header = "Código", Description = "Código da Notificação")]
        public double? Id { get; set; }

        /// <summary>
        /// Gets or sets recipient user code.
        /// </summary>
        [BelongsTo(Name = "cUsuarioDestinatario", ForeignKey = "cUsuario", Description = "Código do Destinatário", IsNullable = false, Lazy = true)]
        public UsuarioVO UsuarioDestinatario { get; set; }

        /// <summary>
        /// Gets or sets sender user code.
        /// </summary>
        [BelongsTo(Name = "cUsuarioRemetente", ForeignKey = "cUsuario", Description = "Código do Remetente", IsNullable = true)]
        public UsuarioVO UsuarioRemetente { get; set; }

        /// <summary>
        /// Gets or sets menu code associated with the notification.
        /// </summary>
        [BelongsTo(Name = "cMenu", ForeignKey = "cMenu", Description = "Código do Menu", Lazy = true)]
        public MenuVO Menu { get; set; }

        /// <summary>
        /// Gets or sets notification message (maximum 400 characters).
        /// </summary>
        [Column(Name = "Mensagem", Header = "Mensagem", Description = "Mensagem da Notificação", IsNullable = false, Length = 400)]
        public string Mensagem { get; set; }

        /// <summary>
        /// Gets or sets the send date.
        /// </summary>
        [Column(Name = "DataEnvio", Header = "Data Envio", Description = "Data de Envio", IsOnlyDatePart = false)]
        public DateTime DataEnvio { get; set; }

        /// <summary>
        /// Gets or sets the send time.
        /// </summary>
        [Column(Name = "HoraEnvio", Header = " Hora Envio", Description = "Hora Envio")]
        public TimeSpan HoraEnvio { get; set; }

        /// <summary>
        /// Gets or sets reception date (optional).
        /// </summary>
        [Column(Name = "DataRecebimento", Header = "Data Recebimento", Description = "Data do Recebimento", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime? DataRecebimento { get; set; }

        /// <summary>
        /// Gets or sets whether the notification was viewed.
        /// </summary>
        [Column(Name = "Visualizada", Header = "Visualizada", Description = "Notificação Visualizada")]
        public bool Visualizada { get; set; }
    }
}
