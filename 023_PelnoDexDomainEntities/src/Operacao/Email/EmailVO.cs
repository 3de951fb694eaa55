/*
 * Records one email in TbOpr_Email: the company, sender, recipients, blind copies, subject, body,
 * sending user and send date. Flags mark whether it was sent, generated automatically, failed, or
 * part of a mass send. Funcao and PrimaryKey hold an originating function code and a key string.
 * Attachments are linked through AnexoPorEmailVO by cEmailEnviado.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Email
{
    [Table(Name = "TbOpr_Email", Description = "Email Enviado")]
    public class EmailVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEmailEnviado", Header = "Email Enviado", Description = "Email Enviado")]
        public double? Id { get; protected set; }


        [BelongsTo(Name = "cEmpresa",
                   ForeignKey = "cEmpresa",
                   Description = "Código da Empresa",
                   IsNullable = false)]
        public Cadastro.Tabelas.EmpresaVO Empresa { get; set; }

        [Column(Name = "EmailFrom", Header = "Email De", Description = "Remetente E-Mail", Length = 500, IsNullable = true)]
        public string EmailFrom { get; set; }

        [Column(Name = "EmailTo", Header = "Email Para", Description = "Destinatários E-Mail", IsNullable = true, Length = 500)]
        public string EmailTo { get; set; }

        [Column(Name = "EmailBcc", Header = "Email CCO", Description = "Destinatários CCO E-Mail", IsNullable = true, Length = 500)]
        public string EmailBcc { get; set; }

        [Column(Name = "EmailSubject", Header = "Email Assunto", Description = "Assunto do E-Mail", Length = 1000)]
        public string EmailSubject { get; set; }

        /// <summary>
        /// IsMax is set instead of a Length, so the body has no fixed size declared like the other
        /// text columns.
        /// </summary>
        [Column(Name = "EmailBody", Header = "Email Corpo", Description = "Corpo do E-Mail", IsMax = true)]
        public string EmailBody { get; set; }

        /// <summary>
        /// The relation is named cUsuarioEnvio but its ForeignKey is cUsuario. It is nullable, so
        /// an email can be stored without a sending user.
        /// </summary>
        [BelongsTo(Name = "cUsuarioEnvio",
                   ForeignKey = "cUsuario",
                   Description = "Código da Usuario que enviou",
                   IsNullable = true)]
        public UsuarioVO UsuarioEnvio { get; set; }

        [Column(Name = "DataEnvio", Header = "Data Envio", Description = "Data Envio", IsOnlyDatePart = false)]
        public DateTime DataEnvio { get; set; }

        /// <summary>
        /// All four flags default to false, so a new row starts as not sent, not automatic, without
        /// error and not a mass send.
        /// </summary>
        [Column(Name = "isEnviado", Header = "Mensagem Enviada?", Description = "Mensagem Enviada?", Default = false)]
        public bool IsEnviado { get; set; }

        [Column(Name = "isAutomatico", Header = "Mensagem Automática?", Description = "Mensagem Automática?", Default = false)]
        public bool IsAutomatico { get; set; }

        [Column(Name = "isErroEnvio", Header = "Erro no Envio?", Description = "Erro no Envio?", Default = false)]
        public bool IsErroEnvio { get; set; }

        [Column(Name = "Erro", Header = "Observação", Description = "Observação", IsNullable = true, Length = 500)]
        public string Erro { get; set; }

        [Column(Name = "Funcao", Header = "Função Origem", Description = "Função que originou e-mail", IsNullable = true)]
        public int Funcao { get; set; }

        /// <summary>
        /// Declared as a string, so a key of any type must be turned into text before it is stored
        /// here.
        /// </summary>
        [Column(Name = "PrimaryKey", Header = "PrimaryKey", Description = "PrimaryKey", IsNullable = true)]
        public string PrimaryKey { get; set; }

        [Column(Name = "isEnvioMassa", Header = "Envio em Massa?", Description = "Envio em Massa?", Default = false)]
        public bool IsEnvioMassa { get; set; }

    }
}
