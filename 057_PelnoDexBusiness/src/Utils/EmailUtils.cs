/*
 * Builds, sends and logs outgoing e-mail for a company. CreateEmailDestinatario assembles a
 * MailMessage with validated recipients, the caller can add attachments, and the SendMail overload
 * that takes a user then saves an EmailVO log row. That overload links attachment records through
 * AnexoPorEmailVO, copying each attachment to disk unless existing records are passed in, and then
 * sends through the company's SMTP settings and stores the outcome on the row. ReenvioEmail
 * rebuilds a message from a stored row and its linked attachments and sends it again as a new row.
 * GerarRegistroEmailAutomatico only queues a row flagged automatic, and SendBySevicoAutomatico
 * later sends the oldest pending one and records the result. Overloads without an entity manager
 * open their own and run the work in one transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Manager;
using SqlCommand = Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Email;
using PelnoDex.Domain.Enums.Servico;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Net;
using System.Net.Mail;
using PelnoDex.Business.Operacoes.Servicos;
using PelnoDex.Business.Preferencias.Usuario.Email;
using Veltatec.Data.Framework.Criteria;
using System.Collections;
using Veltatec.Base.Validators;

namespace PelnoDex.Business.Utils
{
    /// <summary>
    /// Holds no state: every member is static, and entity managers are either passed in or created
    /// and disposed within a single call.
    /// </summary>
    public static class EmailUtils
    {
        #region SendMail
        /// <summary>
        /// Opens a short-lived entity manager for the preference and address lookups and disposes
        /// it before returning; the returned message holds only strings and addresses read through
        /// it.
        /// </summary>
        public static MailMessage CreateEmailDestinatario(EmpresaVO empresa, PessoaVW pessoa, string subject, string body = "", IList<string> emailList = null, bool possuiEmail = true)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return CreateEmailDestinatario(em, empresa, pessoa, subject, body, emailList, possuiEmail);
            }
        }
        /// <summary>
        /// Recipients are resolved in stages. When the company preference asks for all of the
        /// person's addresses, they are merged into emailList; only if the list is still empty is
        /// the person's main e-mail used. Every address is then validated before any MailMessage
        /// exists, so one bad address aborts the whole call with an exception.
        /// </summary>
        public static MailMessage CreateEmailDestinatario(IEntityManager em, EmpresaVO empresa, PessoaVW pessoa, string subject, string body = "", IList<string> emailList = null, bool possuiEmail = true)
        {
            // Lets callers omit the list; a supplied list is extended in place, so the caller sees
            // the added addresses afterwards.
            emailList = emailList ?? new List<string>();

            if ((pessoa != null) && PreferenciaEmpresaEFDBusiness.IsEnviarParaTodosEmailPessoa(em, empresa))
            {
                var pessoaEmailVO = new PessoaEmailVO();
                // Loads only the Email column of the PessoaEmailVO rows whose person Id matches.
                var emailPessoaList = em.GetAllList(pessoaEmailVO, ExpressionList.New(() => pessoaEmailVO.Email), DetachedCriteria.New(() => pessoaEmailVO.Pessoa.Id == pessoa.Id));
                if (emailPessoaList.Count > 0)
                {
                    foreach (var emailPessoa in emailPessoaList)
                    {
                        // Skips addresses already in the list, such as one passed in by the
                        // caller; a null address is added as an empty string.
                        if (!emailList.Contains(emailPessoa.Email))
                        {
                            emailList.Add(emailPessoa.Email ?? "");
                        }

                    }
                }
            }
            // Falls back to the person's main e-mail only when nothing was collected so far;
            // pessoa?.Email keeps a null person from throwing here.
            if ((emailList.Count == 0) && ((pessoa?.Email) != null))
            {
                emailList.Add(pessoa.Email.Email);
            }
            // With no recipients the method throws only when possuiEmail is true; otherwise it
            // goes on and returns a message with an empty To list.
            if (emailList.Count == 0)
            {
                if (possuiEmail)
                {
                    throw new Exception("O email do cliente/contabilista não está cadastrado ou não foi identificado no caso de NFCe.");
                }
            }
            foreach(var email in emailList)
            {
                if (!(ValidatorHelper.ValidarEmail(email)))
                {
                    throw new Exception("O email [" + email + "] é inválido ou contêm caracteres inválidos.");
                }
            }

            // The sender comes from the company's SMTP preference; a missing one stops the call
            // before the message object is built.
            var emailFrom = PreferenciaEmpresaEFDBusiness.GetSmtpEmail(em, empresa);
            if (StringUtils.IsEmpty(emailFrom))
            {
                throw new Exception("O SMTP de email da empresa não esta configurado.");
            }

            // The display name is the company's legal name, so recipients see that name next to
            // the sender address.
            var mailFrom = new MailAddress(emailFrom, empresa.PessoaJuridica.Pessoa.NomeRazao);
            var message = new MailMessage
            {
                //Setar se o corpo da Mensagem é HTML
                IsBodyHtml = true,
                // Setar o Email que esta enviando
                From = mailFrom
            };
            if (emailList.Count > 0)
            {
                foreach (var to in emailList)
                {
                    message.To.Add(new MailAddress(to));
                }
            }
            // Colocar o Subject do email (Assunto)
            message.Subject = subject;
            // Colocar o corpo da mensagem (Body)
            message.Body = body;

            return message;
        }

        /// <summary>
        /// The Attachment reads from the caller's stream when the message is sent, so the stream
        /// must stay open until then; disposing the MailMessage disposes the attachment and its
        /// stream.
        /// </summary>
        public static void AddAttachment(MailMessage mailMessage, string fileName, Stream attachment, string contentType)
        {
            Attachment data = new Attachment(attachment, fileName, contentType);
            mailMessage.Attachments.Add(data);
        }

        /// <summary>
        /// Here fileName is a path on disk that the Attachment opens itself, and the attachment's
        /// name is taken from that path.
        /// </summary>
        public static void AddAttachment(MailMessage mailMessage, string fileName, string contentType)
        {
            Attachment data = new Attachment(fileName, contentType);
            mailMessage.Attachments.Add(data);
        }

        /// <summary>
        /// Only sends; nothing is logged. Any failure, whether in reading the settings or in the
        /// send, is rethrown as a new Exception that carries just the original message text.
        /// </summary>
        public static void SendMail(EmpresaVO empresa, MailMessage mailMessage)
        {
            try
            {
                var replyTo = PreferenciaEmpresaEFDBusiness.GetSmtpReplayTo(empresa);
                if (!StringUtils.IsEmpty(replyTo))
                {
                    // A configured reply-to address is added with the fixed display name reply-to.
                    mailMessage.ReplyToList.Add(new MailAddress(replyTo, "reply-to"));
                }
                var emailUsuario = PreferenciaEmpresaEFDBusiness.GetSmtpUsuario(empresa);
                var email = PreferenciaEmpresaEFDBusiness.GetSmtpEmail(empresa);

                // When no separate SMTP user is configured, the sender address itself is used as
                // the login.
                if (StringUtils.IsEmpty(emailUsuario))
                {
                    emailUsuario = email;
                }

                var smtpPassword = PreferenciaEmpresaEFDBusiness.GetSmtpPasswordNFe(empresa);
                var smtpHost = PreferenciaEmpresaEFDBusiness.GetSmtpHostNFe(empresa);
                var smtpPort = PreferenciaEmpresaEFDBusiness.GetSmtpPortNFe(empresa);
                var smtpEnableSsl = PreferenciaEmpresaEFDBusiness.GetSmtpEnableSsl(empresa);

                var credentials = new NetworkCredential(emailUsuario, smtpPassword);

                // UseDefaultCredentials is assigned before Credentials because setting it replaces
                // the client's credentials; in the other order the explicit login would be lost.
                // Timeout is in milliseconds, so a send blocked for more than ten seconds fails.
                var smtpClient = new SmtpClient
                {
                    Host = smtpHost,
                    Port = smtpPort,
                    UseDefaultCredentials = false,
                    Credentials = credentials,
                    EnableSsl = smtpEnableSsl,
                    Timeout = 10000//10 segundos
                };
                smtpClient.Send((mailMessage));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Cria e retorna um EmailVO a partir de uma classe do sistema MailMessage
        /// </summary>
        public static EmailVO NovoEmailEnviadoLog(IEntityManager em, MailMessage mailMessage, UsuarioVO usuario, EmpresaVO empresa, bool isEnvioMassa = false)
        {
            // The log row reflects the message as it stands at this call, so recipients added
            // afterwards are not recorded.
            EmailVO emailEnviadoLog = new EmailVO();
            // Sender
            emailEnviadoLog.EmailFrom = mailMessage.From.ToString();
            // Recipients TO
            foreach (MailAddress email in mailMessage.To)
            {
                // EmailTo starts null and += on null yields only the appended text, so two
                // recipients give A;B; with a trailing semicolon. ReenvioEmail and the automatic
                // sender split this list on ';' again.
                emailEnviadoLog.EmailTo += email.ToString() + ";";
            }
            // Recipients BCC
            foreach (MailAddress email in mailMessage.Bcc)
            {
                emailEnviadoLog.EmailBcc += email.ToString() + ";";
            }

            // Both recipient lists are passed through StrMax with a limit of 500 before they are
            // stored.
            emailEnviadoLog.EmailTo = StringUtils.StrMax(emailEnviadoLog.EmailTo, 500);
            emailEnviadoLog.EmailBcc = StringUtils.StrMax(emailEnviadoLog.EmailBcc, 500);
            emailEnviadoLog.Empresa = empresa;

            // Subject
            emailEnviadoLog.EmailSubject = mailMessage.Subject;
            // Message Body
            emailEnviadoLog.EmailBody = mailMessage.Body;

            emailEnviadoLog.UsuarioEnvio = usuario;
            // DataEnvio records when the log row was created, which comes before the actual SMTP
            // send in SendMail.
            emailEnviadoLog.DataEnvio = DateTime.Now;
            emailEnviadoLog.IsEnvioMassa = isEnvioMassa;
            // Saved here so that the AnexoPorEmailVO links created afterwards can reference this
            // row.
            em.Save(emailEnviadoLog);

            return emailEnviadoLog;
        }

        /// <summary>
        /// When the caller passes existing attachment records, nothing is written and null is
        /// returned; SendMail then links those records instead. Otherwise each message attachment
        /// gets an EmailAnexoVO record and a copy on disk named by the record's Id plus the
        /// original extension, so record 42 for report.pdf becomes 42.pdf in the EmailAnexos folder
        /// under serverPath.
        /// </summary>
        public static List<EmailAnexoVO> NovoEmailAnexoLog(IEntityManager em, MailMessage mailMessage, string serverPath, EmpresaVO empresa, IList<IManagedEntity> anexoPorEmailList)
        {
            List<EmailAnexoVO> anexoVOs = new List<EmailAnexoVO>();

            if (anexoPorEmailList != null)
            {
                return null;
            }

            foreach (var item in mailMessage.Attachments)
            {
                EmailAnexoVO emailAnexo = new EmailAnexoVO();

                emailAnexo.NomeAnexo = item.Name;
                emailAnexo.Empresa = empresa;

                try
                {
                    // Saved and flushed first so that the record has the Id used as the file name
                    // below.
                    em.Save(emailAnexo);
                    em.FlushTransaction();

                    string pathAnexo = serverPath + "\\" + "EmailAnexos" + "\\";

                    if (!Directory.Exists(pathAnexo))
                    {
                        Directory.CreateDirectory(pathAnexo);
                    }
                    // The extension is the text after the last dot; a name without a dot gives a
                    // dot plus the whole name, so README becomes .README.
                    string[] splitted = emailAnexo.NomeAnexo.Split(new char[] { '.' });
                    string extensao = "." + splitted[splitted.Length - 1];

                    string filePath = pathAnexo + "\\" + emailAnexo.Id.ToString() + extensao;

                    FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);

                    // The whole content stream is copied from its current position into a buffer
                    // sized by its Length, which is converted to int for the Read call.
                    byte[] array = new byte[item.ContentStream.Length];
                    item.ContentStream.Read(array, 0, ConvertibleUtils.ToInteger(item.ContentStream.Length));
                    fileStream.Write(array, 0, array.Length);

                    // Rewinds the content stream so the SMTP send that follows can still read the
                    // attachment from the start.
                    item.ContentStream.Seek(0, SeekOrigin.Begin);

                    fileStream.Dispose();

                    // PathAnexo stores only the file name relative to the EmailAnexos folder;
                    // GetPathAnexo rebuilds the full path from it.
                    emailAnexo.PathAnexo = emailAnexo.Id.ToString() + extensao;
                    em.Save(emailAnexo);
                }
                catch (Exception)
                {
                    //Guarda o mail enviado, mesmo sem os anexos
                }

                // A record is added whether or not its file copy succeeded, so a link can point at
                // an EmailAnexoVO without a PathAnexo.
                anexoVOs.Add(emailAnexo);
            }
            return anexoVOs;
        }
        /// <summary>
        /// Insere na tabela SISTEMA.EMAIL e cria a entidade de email enviado no LOGGroup segundo foi enviado do sistema.
        /// </summary>
        public static EmailVO SendMail(EmpresaVO empresa, MailMessage mailMessage, UsuarioVO usuario, string path, IList<IManagedEntity> anexoPorEmailList = null, string mensagem = "", bool isEnvioMassa = false)
        {
            // Runs the whole log-and-send in one transaction, so an exception while logging rolls
            // back every row written. SMTP failures are caught inside the inner overload and
            // stored on the row, so they do not roll anything back.
            EmailVO emailVO;
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    emailVO = EmailUtils.SendMail(em, empresa, mailMessage, usuario, path, anexoPorEmailList, mensagem, isEnvioMassa);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return emailVO;
        }

        /// <summary>
        /// The steps run in a fixed order: the log row is saved, then attachment records and links,
        /// then the send, and finally only the outcome fields are saved again. A failed send is
        /// recorded in Erro and IsErroEnvio rather than thrown, so callers must inspect the
        /// returned row.
        /// </summary>
        public static EmailVO SendMail(IEntityManager em, EmpresaVO empresa, MailMessage mailMessage, UsuarioVO usuario, string path, IList<IManagedEntity> anexoPorEmailList = null, string mensagem = "", bool isEnvioMassa = false)
        {
            EmailVO emailEnviadoLog = NovoEmailEnviadoLog(em, mailMessage, usuario, empresa, isEnvioMassa);

            List<EmailAnexoVO> anexoVOs = NovoEmailAnexoLog(em, mailMessage, path, empresa, anexoPorEmailList);

            if (anexoPorEmailList != null)
            {
                // Existing attachment records are linked to the new log row by reference, so a
                // resend reuses the stored files rather than copying them again. The typed foreach
                // casts each item, so each one has to be an AnexoPorEmailVO.
                foreach (AnexoPorEmailVO anexoEnvioMassa in anexoPorEmailList)
                {
                    AnexoPorEmailVO anexoPorEmailVO = new AnexoPorEmailVO()
                    {
                        EmailEnviado = emailEnviadoLog,
                        EmailAnexo = anexoEnvioMassa.EmailAnexo
                    };

                    em.Save(anexoPorEmailVO);
                }
            }
            else
            {
                foreach (var value in anexoVOs)
                {
                    AnexoPorEmailVO anexoPorEmailVO = new AnexoPorEmailVO()
                    {
                        EmailEnviado = emailEnviadoLog,
                        EmailAnexo = value
                    };
                    em.Save(anexoPorEmailVO);
                }
            }

            try
            {
                SendMail(empresa, mailMessage);
                emailEnviadoLog.IsEnviado = true;
            }
            catch (Exception ex)
            {
                emailEnviadoLog.Erro = ex.Message;
                emailEnviadoLog.IsErroEnvio = true;
            }

            // mensagem is appended to any send error; on success Erro is still null, so it holds
            // only mensagem, such as the attachment read errors collected by ReenvioEmail.
            emailEnviadoLog.Erro += mensagem;

            // Only the three outcome fields are written, and the rest of the row stays as it was
            // first saved.
            em.Save(emailEnviadoLog, () => emailEnviadoLog.IsEnviado, () => emailEnviadoLog.Erro, () => emailEnviadoLog.IsErroEnvio);

            return emailEnviadoLog;
        }
        #endregion SendMail

        #region ReenvioEmail
        /// <summary>
        /// Resends a logged e-mail as a new log entry and only reads the original row. Attachment
        /// files that cannot be read are left out and their error text is gathered in erros, so the
        /// resend still happens and the text ends up on the new row.
        /// </summary>
        public static string ReenvioEmail(EmailVW email, string serverPath, UsuarioVO usuarioEnvio, bool enviarAnexos = true)
        {
            EmailVO emailLog;
            string erros = "";

            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {

                    em.BeginTransaction();

                    var emailEntidadeVW = new EmailVW();
                    // Fills the listed columns from the database, so the fields used below come
                    // from the stored row rather than from the caller's copy.
                    email = EntityUtils.FillEntity(email, em,
                        ExpressionList.New(() => emailEntidadeVW.Id,
                        () => emailEntidadeVW.IsEnvioMassa,
                        () => emailEntidadeVW.EmailTo,
                        () => emailEntidadeVW.EmailBcc,
                        () => emailEntidadeVW.EmailFrom,
                        () => emailEntidadeVW.EmailSubject,
                        () => emailEntidadeVW.EmailBody,
                        () => emailEntidadeVW.Empresa.Id));


                    // Mass sends are refused before any message is built.
                    if (email.IsEnvioMassa)
                    {
                        throw new Exception("Não é possível reenviar E-Mail enviados em massa.");
                    }

                    if (StringUtils.IsEmpty(email.EmailTo) && StringUtils.IsEmpty(email.EmailBcc))
                    {
                        throw new Exception("Não há destinatário para o reenvio deste E-Mail");
                    }

                    // The stored From text can include a display name, which the MailAddress
                    // constructor parses back into name and address.
                    var mailFrom = new MailAddress(email.EmailFrom);

                    using (MailMessage message = new MailMessage())
                    {
                        //Setar se o corpo da Mensagem é HTML
                        message.IsBodyHtml = true;
                        // Setar o Email que esta enviando
                        message.From = mailFrom;

                        if (!StringUtils.IsEmpty(email.EmailTo))
                        {
                            // Stored lists end with ';', so the last split element is empty and
                            // the check below skips it.
                            foreach (string to in email.EmailTo.Split(new char[] { ';' }))
                            {
                                if (!StringUtils.IsEmpty(to))
                                {
                                    message.To.Add(new MailAddress(to));
                                }
                            }
                        }
                        if (!StringUtils.IsEmpty(email.EmailBcc))
                        {
                            foreach (string bcc in email.EmailBcc.Split(new char[] { ';' }))
                            {
                                if (!StringUtils.IsEmpty(bcc))
                                {
                                    message.Bcc.Add(new MailAddress(bcc));
                                }
                            }
                        }
                        // Colocar o Subject do email (Assunto)
                        message.Subject = email.EmailSubject;
                        // Colocar o corpo da mensagem (Body)
                        message.Body = email.EmailBody;

                        #region AnexosReenvio

                        // Stays null when attachments are not wanted. SendMail then lets
                        // NovoEmailAnexoLog copy the message's attachments, which are none here,
                        // so the new row gets no attachment links.
                        IList<IManagedEntity> emailAnexoList = null;

                        if (enviarAnexos)
                        {
                            //Obtendo Anexos para envio

                            var anexoVo = new AnexoPorEmailVO();
                            // Links are looked up by the original row's Id and company; this same
                            // list is later passed to SendMail, which links the records to the new
                            // row.
                            emailAnexoList = em.GetAll(anexoVo, DetachedCriteria.New(
                                        () => anexoVo.EmailEnviado.Id == email.Id &&
                                        anexoVo.EmailEnviado.Empresa.Id == email.Empresa.Id)
                            );
                            foreach (AnexoPorEmailVO anexoPorEmail in emailAnexoList)
                            {
                                var entityVO = new EmailAnexoVO();
                                EmailAnexoVO emailAnexoVo = EntityUtils.GetEntityByCriteria<EmailAnexoVO>(em, entityVO,
                                    DetachedCriteria.New(
                                        () => entityVO.Id == anexoPorEmail.EmailAnexo.Id)
                                );

                                try
                                {
                                    // A read failure, such as a missing file, is collected instead
                                    // of aborting the resend, and that attachment is left out.
                                    var path = GetPathAnexo(emailAnexoVo, serverPath);
                                    // The file is read fully into memory so no file handle stays
                                    // open; the MemoryStream is disposed with the message at the
                                    // end of the using block.
                                    var mStream = new MemoryStream(File.ReadAllBytes(path));
                                    message.Attachments.Add(new Attachment(mStream, emailAnexoVo.NomeAnexo));
                                }
                                catch (Exception ex)
                                {
                                    erros += ex.Message + "\n";
                                }
                            }
                        }
                        #endregion AnexosReenvio

                        //Realizando o reenvio
                        emailLog = SendMail(em, email.Empresa, message, usuarioEnvio, serverPath, emailAnexoList, erros);

                    }

                    // The commit comes after the SMTP attempt, so the new log row and its links
                    // are stored only once sending has been tried.
                    em.CommitTransaction();
                }
                catch (Exception)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            // Reports errors when the send failed or an attachment was skipped; emailLog.Erro then
            // holds the SMTP error text followed by the attachment messages.
            if (emailLog.IsErroEnvio || !StringUtils.IsEmpty(erros))
            {
                return "E-mail reenviado com erros: " + emailLog.Erro;
            }
            return "E-mail reenviado com sucesso";
        }

        /// <summary>
        /// PathAnexo normally holds only a file name such as 42.pdf, which File.Exists resolves
        /// against the working directory, so the path under serverPath\EmailAnexos is returned. A
        /// PathAnexo that already names an existing file, such as an absolute path, is returned as
        /// is.
        /// </summary>
        private static string GetPathAnexo(EmailAnexoVO anexo, string serverPath)
        {
            if (File.Exists(anexo.PathAnexo))
            {
                return anexo.PathAnexo;
            }
            return Path.Combine(serverPath, "EmailAnexos", anexo.PathAnexo);
        }

        #endregion ReenvioEmail

        #region SendMailServicoAutomatico
        /// <summary>
        /// Método para envio de emails automáticos. 
        /// Aconselhável a execuçao apenas por serviço automatico a cada periodo estipulado pelo sistema 
        /// (atualmento a cada minuto).
        /// </summary>
        public static bool SendBySevicoAutomatico()
        {
            // Handles at most one queued e-mail per call: the lowest-Id row that is flagged
            // automatic and is neither sent nor failed. It returns true only when that e-mail was
            // sent. A failed row is flagged IsErroEnvio and so is not selected again.
            EmpresaVO empresa = null;
            try
            {
                #region Busca Email Automático
                var emailVO = new EmailVO();
                var email = EntityUtils.GetAll<EmailVO>(emailVO,
                    ExpressionList.New(() => emailVO.Id,
                        () => emailVO.Empresa.Id,
                        () => emailVO.EmailFrom,
                        () => emailVO.EmailTo,
                        () => emailVO.EmailBcc,
                        () => emailVO.EmailSubject,
                        () => emailVO.EmailBody),
                    DetachedCriteria.New(
                        () => emailVO.IsAutomatico == true &&
                              emailVO.IsEnviado == false &&
                              emailVO.IsErroEnvio == false),
                    SqlCommand.OrderBy.New(() => emailVO.Id),
                    1 //Pesquisa apenas 1
                ).FirstOrDefault();

                // An empty queue also returns false, so the result alone does not distinguish that
                // case from a failed send.
                if (email == null)
                {
                    return false;
                }
                #endregion Busca Email Automático

                // The company is captured here so that the outer error log can name it; it stays
                // null if the failure happens before a row is found.
                empresa = email.Empresa;
                //Libera o email da do entitymanager
                email.MakeLoaded();

                try
                {
                    #region Montagem Email

                    var mailFrom = new MailAddress(email.EmailFrom);
                    MailMessage message = new MailMessage
                    {
                        //Setar se o corpo da Mensagem é HTML
                        IsBodyHtml = true,
                        // Setar o Email que esta enviando
                        From = mailFrom
                    };
                    // This throw is caught below and marks the queued row as failed rather than
                    // escaping.
                    if (StringUtils.IsEmpty(email.EmailTo) && StringUtils.IsEmpty(email.EmailBcc))
                    {
                        throw new Exception("Email gerado automaticamente sem destinatário.");
                    }
                    if (!StringUtils.IsEmpty(email.EmailTo))
                    {
                        foreach (string to in email.EmailTo.Split(new char[] { ';' }).Where(emailTo => !StringUtils.IsEmpty(emailTo)))
                        {
                            message.To.Add(new MailAddress(to));
                        }
                    }
                    if (!StringUtils.IsEmpty(email.EmailBcc))
                    {
                        foreach (string bcc in email.EmailBcc.Split(new char[] { ';' }).Where(emailBcc => !StringUtils.IsEmpty(emailBcc)))
                        {
                            message.Bcc.Add(new MailAddress(bcc));
                        }
                    }
                    // Colocar o Subject do email (Assunto)
                    message.Subject = email.EmailSubject;
                    // Colocar o corpo da mensagem (Body)
                    message.Body = email.EmailBody;

                    #endregion Montagem Email

                    #region Anexos

                    var anexoVo = new AnexoPorEmailVO();
                    // Unlike ReenvioEmail, attachments here have no per-file catch, so one
                    // unreadable file fails the whole e-mail and marks it as errored.
                    IList<AnexoPorEmailVO> emailAnexoList = EntityUtils.GetAll<AnexoPorEmailVO>(anexoVo,
                                DetachedCriteria.New(
                                    () => anexoVo.EmailEnviado.Id == email.Id &&
                                    anexoVo.EmailEnviado.Empresa.Id == email.Empresa.Id)
                                    );
                    foreach (AnexoPorEmailVO anexoPorEmail in emailAnexoList)
                    {
                        var entityVO = new EmailAnexoVO();
                        EmailAnexoVO emailAnexoVo = EntityUtils.GetEntityByCriteria<EmailAnexoVO>(entityVO,
                            DetachedCriteria.New(
                                () => entityVO.Id == anexoPorEmail.EmailAnexo.Id)
                        );

                        // Files are resolved against the web application's root, because this
                        // method receives no server path.
                        var path = GetPathAnexo(emailAnexoVo, HttpRuntime.AppDomainAppPath);
                        var mStream = new MemoryStream(File.ReadAllBytes(path));
                        message.Attachments.Add(new Attachment(mStream, emailAnexoVo.NomeAnexo));
                    }

                    #endregion Anexos

                    //Realiza o envio final do email.
                    EmailUtils.SendMail(email.Empresa, message);
                    // Disposing the message also disposes the attachments and their memory
                    // streams.
                    message.Dispose();
                    email.IsEnviado = true;
                    email.DataEnvio = DateTime.Now;
                }
                catch (Exception ex)
                {
                    // On any failure the row gets the time, IsErroEnvio and the error text, and
                    // IsEnviado stays false.
                    email.DataEnvio = DateTime.Now;
                    email.IsErroEnvio = true;
                    email.Erro = ex.Message;
                }

                //Salva dados do log de email (Sucesso ou Erro)
                EntityUtils.SaveSingleOperation(email, () => email.IsEnviado, () => email.DataEnvio, () => email.IsErroEnvio, () => email.Erro);

                return email.IsEnviado;
            }
            catch (Exception ex)
            {
                // Errors outside the per-message handling, such as in the queue query or the final
                // save, go to the service error log instead of being thrown, and the method
                // returns false.
                VeltatecServiceBusiness.SaveErrorLog(empresa, ServicoCodigoEnum.EmailServicoAutomatico, ex.Message);
            }
            return false;
        }
        #endregion SendMailServicoAutomatico

        #region GerarRegistroEmailAutomatico

        public static EmailVO GerarRegistroEmailAutomatico(EmailArgs args)
        {
            EmailVO emailVO;
            // Uses the same transaction wrapper as SendMail, so the queued row becomes visible
            // only after the commit.
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    emailVO = GerarRegistroEmailAutomatico(em, args);
                    em.CommitTransaction();
                }
                catch (Exception)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return emailVO;
        }

        /// <summary>
        /// Only queues the e-mail; nothing is sent here. The row is flagged IsAutomatico with
        /// IsEnviado and IsErroEnvio left unset, for SendBySevicoAutomatico to select and send
        /// later.
        /// </summary>
        public static EmailVO GerarRegistroEmailAutomatico(IEntityManager em, EmailArgs args)
        {
            EmailVO emailVO = new EmailVO();

            // The company's SMTP address is required even when args.EmailFrom overrides it, so a
            // company without one cannot queue mail.
            var emailFrom = PreferenciaEmpresaEFDBusiness.GetSmtpEmail(em, args.Empresa);
            if (StringUtils.IsEmpty(emailFrom))
            {
                throw new Exception("E-mail de Empresa não configurado.");
            }
            var mailFrom = new MailAddress(emailFrom, args.Empresa.PessoaJuridica.Pessoa.NomeRazao);

            if (!StringUtils.IsEmpty(args.EmailFrom))
            {
                emailVO.EmailFrom = args.EmailFrom;
            }
            else
            {
                // The default sender is stored as display name plus address, which MailAddress
                // parses again when the queue is processed.
                emailVO.EmailFrom = mailFrom.ToString();
            }
            // Recipients are stored as given, and the automatic sender splits them on ';', so
            // several addresses must be separated that way.
            emailVO.EmailTo = args.EmailTo;
            emailVO.EmailBcc = args.EmailBcc;
            emailVO.Empresa = args.Empresa;

            // Subject
            emailVO.EmailSubject = args.Subject;
            // Message Body
            emailVO.EmailBody = args.Body;

            if (args.Usuario != null)
            {
                emailVO.UsuarioEnvio = args.Usuario;
            }
            emailVO.Funcao = args.Funcao;
            // Here DataEnvio is the queue time; SendBySevicoAutomatico overwrites it with the time
            // of the send or failure.
            emailVO.DataEnvio = DateTime.Now;
            emailVO.IsAutomatico = true;
            em.Save(emailVO);

            return emailVO;
        }
        #endregion GerarRegistroEmailAutomatico


        #region HasPermisson
        /// <summary>
        /// Any exception while reading the preference is swallowed and treated as no permission.
        /// </summary>
        public static bool HasEmailFindPermisson(EmpresaVO empresa, UsuarioVO usuario)
        {
            try
            {
                return PreferenciaUsuarioEmailBusiness.IsEnviarMailParaPessoasDiferentes(empresa, usuario);
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Both conditions must hold: the user preference that allows e-mail from report printing,
        /// and an access row for this user and report with IsEnviaEmail set. relatorioId is
        /// converted to a double to match the report Id, and any exception along the way yields
        /// false.
        /// </summary>
        public static bool HasEmailPermisson(string relatorioId, EmpresaVO empresa, UsuarioVO usuario)
        {
            try
            {
                if (PreferenciaUsuarioEmailBusiness.IsEnviarMailPelaImpressaoRelatorio(empresa, usuario))
                {
                    var usuarioAcessoRelatorioVO = new PelnoDex.Domain.Entities.Sistema.Usuario.UsuarioAcessoRelatorioVO();
                    var usuarioAcessoRelatorio = EntityUtils.GetEntityByCriteria<PelnoDex.Domain.Entities.Sistema.Usuario.UsuarioAcessoRelatorioVO>(usuarioAcessoRelatorioVO,
                           ExpressionList.New(() => usuarioAcessoRelatorioVO.IsEnviaEmail,
                                              () => usuarioAcessoRelatorioVO.Relatorio.Menu.Id),
                           DetachedCriteria.New(
                           () => usuarioAcessoRelatorioVO.Usuario.Id == usuario.Id,
                           () => usuarioAcessoRelatorioVO.Relatorio.Id == ConvertibleUtils.ToDouble(relatorioId))
                       );

                    if ((usuarioAcessoRelatorio != null) && (usuarioAcessoRelatorio.IsEnviaEmail))
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        #endregion HasPermisson
    }
}
