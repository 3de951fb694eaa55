/*
 * Sends the XML and PDF files of an NF-e or NFC-e by e-mail from the issuer's own SMTP account to
 * the recipients carried in the process arguments. It also provides list helpers that add
 * validated, lower-cased addresses without duplicates. EnviarNFeDestinatario validates the issuer
 * settings, builds the message and starts an asynchronous send. Failures before the send starts
 * are logged at once through the Integrator. Send failures arrive later in Smtp_SendCompleted,
 * which recovers the document and company details from the anonymous user state and logs them the
 * same way. A lazily created log4net logger records only errors that occur while handling that
 * completion.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using Veltatec.Base.Validators;
using Veltatec.NFe.Monitor.BusinessArgs;
using Veltatec.NFe.Monitor.Integrator;
using Veltatec.NFe.Monitor.Utils;
using log4net;

namespace Veltatec.NFe.Monitor.Helpers
{
    internal static class EmailHelper
    {
        #region Private Members

        /// <summary>
        /// Cached by GetLogger on first use; it stays null until something needs to write to the
        /// local log.
        /// </summary>
        private static ILog _logger;

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Returns silently when the issuer has no e-mail or the recipient list is empty. Other
        /// problems, such as bad SMTP settings or no valid recipient, are thrown inside the try and
        /// logged through the integrator rather than passed to the caller.
        /// </summary>
        public static void EnviarNFeDestinatario(ProcessoDestinatarioNFeBusinessArgs processoDestinatarioNFeArgs, Integrator.Integrator integrator, string database, int empresaId)
        {
            try
            {
                var emitente = processoDestinatarioNFeArgs.Emitente;

                if (string.IsNullOrEmpty(emitente?.Email))
                    return;

                var emails = processoDestinatarioNFeArgs.Emails;

                if (!emails.Any())
                    return;

                // Lower-cased before validation. It is used as the sender address and also, when
                // Razao is empty, as the display name.
                var email = emitente.Email.ToLower();

                if (!ValidatorHelper.ValidarEmail(email))
                    throw new System.InvalidOperationException("E-mail do emitente inválido.");

                if (string.IsNullOrEmpty(emitente.SmtpHost))
                    throw new System.InvalidOperationException("Servidor SMPT inválido.");

                if (emitente.SmtpPort == 0)
                    throw new System.InvalidOperationException("Porta do servidor SMPT inválida.");

                if (string.IsNullOrEmpty(emitente.SmtpUserName))
                    throw new System.InvalidOperationException("Usuário da conta SMPT inválido.");

                if (string.IsNullOrEmpty(emitente.SmtpPassword))
                    throw new System.InvalidOperationException("Senha do usuário da conta SMPT inválida.");

                var razao = emitente.Razao;

                if (string.IsNullOrEmpty(razao))
                    razao = email;

                // Model code "55" maps to NF-e; any other value, including null, is labelled NFC-e
                // in the subject and body.
                var model = processoDestinatarioNFeArgs.Modelo == "55" ? "NF-e" : "NFC-e";

                var from = new MailAddress(email, razao);

                var mailMessage = new MailMessage
                {
                    IsBodyHtml = true,
                    Priority = MailPriority.Normal,
                    From = from,
                    Subject = model + " " + processoDestinatarioNFeArgs.Chave,
                    Body = "Segue em anexo os arquivos (XML e PDF) refêrentes a " + model + " " + processoDestinatarioNFeArgs.Chave,
                };

                foreach (var add in emails.Select(e => e.Email))
                {
                    if (string.IsNullOrEmpty(add) || !ValidatorHelper.ValidarEmail(add))
                        continue;

                    mailMessage.To.Add(new MailAddress(add));
                }

                if (mailMessage.To.Count == 0)
                    throw new System.InvalidOperationException("Não contém nenhum e-mail de destinatário valido.");

                // The XML is attached before the PDF, and both are taken from file paths held in
                // the process arguments.
                mailMessage.Attachments.Add(new Attachment(processoDestinatarioNFeArgs.XmlNFeDestinatarioFileName));
                mailMessage.Attachments.Add(new Attachment(processoDestinatarioNFeArgs.PdfNFeDestinatarioFileName));

                var credential = new NetworkCredential(emitente.SmtpUserName, emitente.SmtpPassword);

                var smtp = new SmtpClient
                {
                    Host = emitente.SmtpHost,
                    Port = emitente.SmtpPort,
                    Credentials = credential,
                    EnableSsl = emitente.SmtpEnableSsl
                };

                // Carried through SendAsync. Smtp_SendCompleted reads these members by name
                // through dynamic, so renaming Modelo, Serie, Numero, Integrator, Database or
                // EmpresaId here breaks its lookups, and those failures reach only the local log.
                var userState = new
                {
                    processoDestinatarioNFeArgs.Modelo,
                    processoDestinatarioNFeArgs.Serie,
                    processoDestinatarioNFeArgs.Numero,
                    Integrator = integrator,
                    Database = database,
                    EmpresaId = empresaId
                };

                // Handlers run in the order they are subscribed, so the error is logged before the
                // next handler disposes the message and the client.
                smtp.SendCompleted += Smtp_SendCompleted;
                smtp.SendCompleted += (s, e) =>
                {
                    mailMessage.Dispose();
                    smtp.Dispose();
                };
                // Sending is asynchronous: SMTP errors reach Smtp_SendCompleted, not the catch
                // below. The message and client are disposed once the send completes.
                smtp.SendAsync(mailMessage, userState);
            }
            catch (System.Exception ex)
            {
                LogErrorEnviarEmailNFe(processoDestinatarioNFeArgs.Modelo, processoDestinatarioNFeArgs.Serie, processoDestinatarioNFeArgs.Numero, integrator, database, empresaId, ex);
            }
        }

        /// <summary>
        /// Passes the document identifiers, database, company id and exception to the integrator's
        /// own error logging method.
        /// </summary>
        private static void LogErrorEnviarEmailNFe(string modelo, string serie, string numero, Integrator.Integrator integrator, string database, int empresaId, System.Exception ex)
        {
            integrator.LogErrorEnviarEmailNFe(modelo, serie, numero, database, empresaId, ex);
        }

        /// <summary>
        /// Only the message text is logged; the stack trace and inner exceptions are dropped.
        /// </summary>
        private static void LogError(System.Exception ex)
        {
            LogError(ex.Message);
        }

        private static void LogError(string message)
        {
            var logger = GetLogger();
            logger.Error(message);
        }

        /// <summary>
        /// registra o erro no envio de e-mails.
        /// Ref.: https://social.msdn.microsoft.com/Forums/en-US/9b3f1f03-d743-487c-a0eb-f1e33539fbfa/net-c-status-of-smtp-mail-client?forum=csharpgeneral
        /// </summary>
        private static void Smtp_SendCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // A successful send leaves Error null and nothing is logged. A failure while unpacking
            // the user state, such as a cast mismatch, goes to the local logger, so the handler
            // does not throw back into the SMTP client.
            try
            {
                if (e.Error == null)
                    return;

                dynamic userState = e.UserState;

                var modelo = (string)userState.Modelo;
                var serie = (string)userState.Serie;
                var numero = (string)userState.Numero;
                var integrator = (Integrator.Integrator)userState.Integrator;
                var database = (string)userState.Database;
                var empresaId = (int)userState.EmpresaId;

                LogErrorEnviarEmailNFe(modelo, serie, numero, integrator, database, empresaId, e.Error);
            }
            catch (System.Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Shorthand that adds the address with isEnviarPdf set to false.
        /// </summary>
        public static void AddEmail(this IList<EmailConfig> emails, string email)
        {
            AddEmail(emails, email, false);
        }

        public static void AddEmail(this IList<EmailConfig> emails, string email, bool isEnviarPdf)
        {
            email = email?.ToLower();
            if (string.IsNullOrEmpty(email))
            {
                return;
            }

            if (!ValidatorHelper.ValidarEmail(email))
            {
                return;
            }

            var emailConfig = new EmailConfig(email, isEnviarPdf);

            if (!emails.Contains(emailConfig, new EmailConfigComparer()))
            {
                emails.Add(emailConfig);
            }
        }

        #endregion Public Methods

        #region Logger

        /// <summary>
        /// The first call stores a logger for EmailHelper's type in _logger through ??, and later
        /// calls return that cached instance.
        /// </summary>
        private static ILog GetLogger()
        {
            return _logger ?? (_logger = LoggerUtils.GetLogger(typeof(EmailHelper)));
        }

        #endregion Logger
    }
}
