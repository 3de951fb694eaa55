/*
 * Reads the VwOpr_Email view, defined by the View.VwOpr_Email.sql resource. It repeats most of
 * EmailVO's columns and adds a NumeroAnexos count. It has no IsAutomatico or IsErroEnvio column.
 * Some declarations differ from EmailVO: EmailFrom is not marked nullable, EmailBody has Length
 * 1000, and the sent flag is named isEnviado.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Operacao.Email
{
    [Table(Name = "VwOpr_Email", Description = "View de Email", IsView = true, Resource = "View.VwOpr_Email.sql")]
    public class EmailVW : PelnoDexEntity
    {
        /// <summary>
        /// Marked IncrementalKey with a protected setter like EmailVO, and mapped to the same
        /// cEmailEnviado column.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cEmailEnviado", Header = "Email Enviado", Description = "Email Enviado")]
        public double? Id { get; protected set; }


        [BelongsTo(Name = "cEmpresa",
                   ForeignKey = "cEmpresa",
                   Description = "Código da Empresa",
                   IsNullable = false)]
        public Cadastro.Tabelas.EmpresaVO Empresa { get; set; }

        [Column(Name = "EmailFrom", Header = "Email De", Description = "Remetente E-Mail", Length = 500)]
        public string EmailFrom { get; set; }

        [Column(Name = "EmailTo", Header = "Email Para", Description = "Destinatários E-Mail", IsNullable = true, Length = 500)]
        public string EmailTo { get; set; }

        [Column(Name = "EmailBcc", Header = "Email CCO", Description = "Destinatários CCO E-Mail", IsNullable = true, Length = 500)]
        public string EmailBcc { get; set; }

        [Column(Name = "EmailSubject", Header = "Email Assunto", Description = "Assunto do E-Mail", Length = 1000)]
        public string EmailSubject { get; set; }

        /// <summary>
        /// Declared with Length 1000 here, whereas EmailVO declares the same column IsMax.
        /// </summary>
        [Column(Name = "EmailBody", Header = "Email Corpo", Description = "Corpo do E-Mail", Length = 1000)]
        public string EmailBody { get; set; }

        [BelongsTo(Name = "cUsuarioEnvio",
                   ForeignKey = "cUsuario",
                   Description = "Código da Usuario que enviou")]
        public UsuarioVO UsuarioEnvio { get; set; }

        [Column(Name = "DataEnvio", Header = "Data Envio", Description = "Data Envio", IsOnlyDatePart = false)]
        public System.DateTime DataEnvio { get; set; }

        /// <summary>
        /// The property is named isEnviado in lower case, unlike IsEnviado in EmailVO, so code that
        /// moves between the two types must use each name as declared.
        /// </summary>
        [Column(Name = "isEnviado", Header = "Mensagem Enviada?", Description = "Mensagem Enviada?", Default = false)]
        public bool isEnviado { get; set; }

        [Column(Name = "Erro", Header = "Observação", Description = "Observação", IsNullable = true, Length = 500)]
        public string Erro { get; set; }

        [Column(Name = "Funcao", Header = "Função Origem", Description = "Função que originou e-mail", IsNullable = true)]
        public int Funcao { get; set; }

        [Column(Name = "PrimaryKey", Header = "PrimaryKey", Description = "PrimaryKey", IsNullable = true)]
        public string PrimaryKey { get; set; }
                 
        /// <summary>
        /// Exists only in the view, so its value comes from the view's SQL and not from any column
        /// mapped by EmailVO. It is declared as a double.
        /// </summary>
        [Column(Name = "NumeroAnexos", Header = "Número de Anexos", Description = "Número de Anexos")]
        public double NumeroAnexos { get; set; }

        [Column(Name = "isEnvioMassa", Header = "Envio Massa?", Description = "Envio Massa?", Default = false)]
        public bool IsEnvioMassa { get; set; }

    }
}
