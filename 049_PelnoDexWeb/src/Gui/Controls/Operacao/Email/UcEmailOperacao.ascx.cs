/*
 * Builds and runs a modal e-mail composer for operation screens: it lays out the window in code,
 * fills it through Show, and turns it into a MailMessage that is sent and optionally recorded when
 * the user clicks Enviar. SetLayoutControls, run from OnInit, creates every control, so the other
 * members may only be used after initialization. When the logged user lacks e-mail find
 * permission, the recipient is locked to the address stored in session by Show or by the query
 * string, and MontarMessage rejects any other text. Callers plug in attachments through the
 * delegate fields and learn about completion through EmailFinalizado.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Web.UI;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Operacao.Email;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Controls.Generic;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Gui.Controls.Operacao.Email
{
    [ToolboxData("<{0}:UcEmailOperacao runat=\"server\" />")]
    public class UcEmailOperacao : CustomUserControl
    {
        #region Properties

        /// <summary>
        /// Called with the finished message before sending, only when the attachments box is
        /// checked, so a caller can add its own attachments.
        /// </summary>
        public Action<MailMessage> AdicionarAnexo;
        /// <summary>
        /// Receives the strings read as JSON from hiddenAnexo and returns attachment descriptors;
        /// each descriptor may carry a stream list, a single stream, or both.
        /// </summary>
        public Func<IList<string>, IList<EmailAnexoArgs>> AdicionarAnexoImpressoes;
        /// <summary>
        /// Invoked after the send result has been shown; it is not reached when building or sending
        /// throws.
        /// </summary>
        public Action EmailFinalizado;

        public EmailOperacaoArgs emailOperacaoArgs { get; set;}

        public PWindow Window { get; set; }

        public CompositeField CompositeFieldPessoa { get; set; }

        public PTextBox txtFrom { get; set; }

        public PTextBox txtTo { get; set; }

        public PTextBox txtSubject { get; set; }

        public PHtmlEditor htmlEditor { get; set; }

        public PCheckBox cbxAnexos { get; set; }

        public PEntitySearchField txtPessoa { get; set; }

        public PHidden hiddenFuncao { get; set; }

        public PHidden hiddenPrimaryKey { get; set; }

        public PHidden hiddenAnexo { get; set; }

        public PHidden hiddenEmail { get; set; }

        /// <summary>
        /// Set once by the constructor and read by OnInit to decide whether the window opens
        /// maximized.
        /// </summary>
        private bool Maximized { get; set; }

        /// <summary>
        /// Kept in session under a key that includes UniqueID, so two instances on one page hold
        /// separate values; MontarMessage compares the recipient text against it when the user
        /// lacks find permission.
        /// </summary>
        private string EmailPermitido
        {
            get { return Convert.ToString(Session["UcEmailOperacao.EmailPermitido." + this.UniqueID]); }
            set { Session["UcEmailOperacao.EmailPermitido." + this.UniqueID] = value; }
        }

        protected PButton btnEnviar { get; set; }

        protected PButton btnNaoEnviar { get; set; }

        #endregion Properties

        #region Constructor

        public UcEmailOperacao(bool maximized = false)
        {
            this.Maximized = maximized;
        }

        #endregion Constructor

        #region Event(s)

        /// <summary>
        /// Layout must be built first, since every later step here touches controls that
        /// SetLayoutControls creates.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            SetLayoutControls(this.Maximized);
            // Preloads the recipient from the encrypted query-string value only when hiddenEmail
            // has no value yet, which keeps it from being overwritten on later requests.
            if (hiddenEmail.StatelessValue == null && !StringUtils.IsEmpty(Request.QueryString["EmailParaEnvio"]))
            {
                var emailAddress = EncryptUtils.Decrypt(Request.QueryString["EmailParaEnvio"]);
                txtTo.Text = emailAddress;
                hiddenEmail.SetValueCall(emailAddress);
                EmailPermitido = emailAddress;
            }
            // Without find permission the person lookup is hidden and the recipient box is locked;
            // Show undoes both when the permission exists.
            if (!EmailUtils.HasEmailFindPermisson(PageUtils.GetEmpresaLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page)))
            {
                CompositeFieldPessoa.Hide();
                txtTo.Disabled = true;
            }
            // Clears hiddenEmail on the client every time the window is hidden, so a reopened
            // window does not reuse the old address.
            Window.Listeners.Hide.Handler += this.hiddenEmail.ClientID + ".clear();";
        }
        #endregion Event(s)

        #region Method(s)

        /// <summary>
        /// Creates the whole control tree: window, border layout, form panel with a toolbar, and
        /// the fields in display order; it also wires the button and lookup events, so it must run
        /// exactly once per request before any field is read.
        /// </summary>
        private void SetLayoutControls(bool maximized)
        {
            Window = new PWindow
            {
                ID = "WindowEmail",
                Title = "E-mail",
                Width = 730,
                Height = 420,
                Modal = true,
                Hidden = true,
                Maximized = maximized,
                Layout = "FitLayout",
                Closable = false
            };
            var borderLayout = new BorderLayout
            {
                ID = "layoutMail"
            };
            var panel = new PPanel
            {
                ID = "panelMail",
                Title = "",
                AutoHeight = true,
                Padding = 5,
                Border = false,
                Layout = "FormLayout"
            };
            panel.Defaults.Add(new Parameter("LabelStyle", "text-align: right;", ParameterMode.Value));
            var topBarLayout = new Toolbar
            {
                ID = "topBarMail"
            };
            panel.TopBar.Add(topBarLayout);
            txtFrom = new PTextBox
            {
                ID = "txtFrom",
                FieldLabel = "De",
                Width = 600,
                Disabled = true,
                InputType = InputType.Text
            };
            var pessoaVW = new PessoaVW();
            // Groups the person lookup, its read-only description box and a hidden button that
            // fires after a search.
            CompositeFieldPessoa = new CompositeField
            {
                ID = "CompositeFieldPessoa",
                LabelSeparator = ":",
                FieldLabel = "Pessoa",
                Width = 600
            };
            PSmallButton btnTxtCliente = new PSmallButton
            {
                ID = "btnPessoaEmail",
                Hidden = true
            };
            var txtPessoaDesc = new PTextBox
            {
                ID = "txtPessoaDescricao",
                Width = 300,
                ControleDeDado = DataControl.Somente_Leitura,
                Disabled = true
            };
            // Searches people by e-mail; its results feed TxtClienteOnSearchComplete, which
            // appends the chosen address to txtTo.
            txtPessoa = new PEntitySearchField
            {
                ID = "txtPessoa",
                Width = 295,
                TriggerIcon = TriggerIcon.Search,
                TipoDeDado = DataType.Integer,
                ControleDeDado = DataControl.Normal
            };
            CompositeFieldPessoa.Items.Add(txtPessoa);
            CompositeFieldPessoa.Items.Add(txtPessoaDesc);
            CompositeFieldPessoa.Items.Add(btnTxtCliente);
            txtTo = new PTextBox
            {
                ID = "txtTo",
                FieldLabel = "Para",
                Width = 600,
                InputType = InputType.Text,
                Disabled = false
            };
            txtSubject = new PTextBox
            {
                ID = "txtSubject",
                FieldLabel = "Assunto",
                Width = 600,
                InputType = InputType.Text
            };
            // Starts checked, and ClearControls and Show both reset it to checked, so attachments
            // are sent unless the user unticks them.
            cbxAnexos = new PCheckBox
            {
                ID = "cbxAnexos",
                FieldLabel = "Enviar Anexos?",
                Checked = true
            };
            hiddenFuncao = new PHidden
            {
                ID = "hiddenFuncao"
            };
            hiddenPrimaryKey = new PHidden
            {
                ID = "hiddenPrimayKey"
            };
            hiddenAnexo = new PHidden
            {
                ID = "hiddenAnexo"
            };
            hiddenEmail = new PHidden
            {
                ID = "hiddenEmail"
            };
            htmlEditor = new PHtmlEditor
            {
                ID = "htmlEditor",
                FieldLabel = "Corpo",
                Height = 200,
                Width = 600
            };
            panel.ContentControls.Add(txtFrom);
            panel.ContentControls.Add(CompositeFieldPessoa);
            panel.ContentControls.Add(txtTo);
            panel.ContentControls.Add(txtSubject);
            panel.ContentControls.Add(htmlEditor);
            panel.ContentControls.Add(cbxAnexos);
            panel.ContentControls.Add(hiddenFuncao);
            panel.ContentControls.Add(hiddenPrimaryKey);
            panel.ContentControls.Add(hiddenAnexo);
            panel.ContentControls.Add(hiddenEmail);
            borderLayout.Center.Items.Add(panel);
            Window.ContentControls.Add(borderLayout);
            this.Controls.Add(Window);

            btnEnviar = new PButton
            {
                ID = "btnEnviar",
                Text = "Enviar",
                Flat = true,
                IconCls = "css-class-btnEnviarEmail"
            };

            btnNaoEnviar = new PButton
            {
                ID = "btnNaoEnviar",
                Text = "Não Enviar",
                Flat = true,
                IconCls = "css-class-btnCancelar"
            };
            // These are the fields bound to the send button.
            btnEnviar.BindControl(txtFrom);
            btnEnviar.BindControl(txtTo);
            btnEnviar.BindControl(txtSubject);
            btnEnviar.BindControl(htmlEditor);
            btnEnviar.BindControl(hiddenPrimaryKey);
            btnEnviar.BindControl(hiddenFuncao);
            topBarLayout.Items.Add(btnEnviar);
            topBarLayout.Items.Add(btnNaoEnviar);
            // Sending runs on the server through a direct event, while the Não Enviar button only
            // hides the window on the client.
            btnEnviar.DirectClick += new ComponentDirectEvent.DirectEventHandler(this.btnEnviar_Click);
            btnNaoEnviar.Listeners.Click.Handler += ExtHelper.Hide(Window);

            // Sessao de pessoa
            this.txtPessoa.SetDataColumn(() => pessoaVW);
            // The lookup returns the person's e-mail column and matches search text against the
            // same column.
            this.txtPessoa.ExpressionList = ExpressionList.New(
                () => pessoaVW.Email.Email
            );
            this.txtPessoa.SearchExpressionList = ExpressionList.NewList(
                () => pessoaVW.Email.Email
            );
            this.txtPessoa.Template = PelnoDex.Web.Util.RepositoryUtils.Template.PessoaEmail;
            this.txtPessoa.DefaultTextControl = txtPessoaDesc;
            this.txtPessoa.ConsultaUrl = "~/Consultas/Pessoa/FrmConsulta_PessoaEmail.aspx";
            this.txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // The pre-filter restricts the lookup to people who have an e-mail record.
            this.txtPessoa.AddPreFilter(() => pessoaVW.Email != null);
            this.txtPessoa.IsConsultaMaximized = true;
            // Both the search-complete event and the hidden after-search button end in
            // TxtClienteOnSearchComplete.
            this.txtPessoa.SearchComplete += TxtClienteOnSearchComplete;
            this.txtPessoa.BtnAfterSearch = btnTxtCliente;
            btnTxtCliente.DirectClick += new ComponentDirectEvent.DirectEventHandler(this.BtnTxtClienteOnSearchComplete);
            // Sessão de pessoa

            htmlEditor.FontFamilies = new string[] { "Arial", "Tahoma", "Verdana" };
        }

        /// <summary>
        /// Clears all fields before hiding, through Hide.
        /// </summary>
        private void btnNaoEnviar_Click(object sender, DirectEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Reloads the selected person with only the Id column and passes it on, so the handler can
        /// fill the e-mail itself.
        /// </summary>
        private void BtnTxtClienteOnSearchComplete(object sender, DirectEventArgs e)
        {
            var pessoaVW = new PessoaVW();
            var pessoa = txtPessoa.GetEntity<PessoaVW>(ExpressionList.New(() => pessoaVW.Id));
            TxtClienteOnSearchComplete(pessoa);
        }
        public void TxtClienteOnSearchComplete(Veltatec.Domain.Contracts.Contracts.IEntity entity)
        {
            try
            {
                var pessoaVW = new PessoaVW();
                var pessoaVw = (PessoaVW)entity;
                pessoaVw = EntityUtils.FillEntity<PessoaVW>(pessoaVw, ExpressionList.New(() => pessoaVW.Email.Email));

                if (pessoaVw.Email != null && !StringUtils.IsEmpty(pessoaVw.Email.Email))
                {
                    txtTo.Text += StringUtils.IsEmpty(txtTo.Text) ? pessoaVw.Email.Email : ", " + pessoaVw.Email.Email;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
        /// <summary>
        /// Builds the message, adds attachments if requested, checks that there is at least one
        /// recipient, sends, then records the send when an operation key or function was supplied,
        /// and reports the outcome.
        /// </summary>
        private void btnEnviar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var mensagem = this.MontarMessage();
                if (cbxAnexos.Checked)
                {
                    if (this.AdicionarAnexo != null)
                    {
                        this.AdicionarAnexo(mensagem);
                    }
                    if (this.AdicionarAnexoImpressoes != null)
                    {
                        // hiddenAnexo holds a JSON array of strings handed to the print-attachment
                        // callback.
                        var periodosDeCobranca = JSON.Deserialize<List<string>>(hiddenAnexo.StatelessValue.FormatString());
                        var emailAnexoArgs = AdicionarAnexoImpressoes(periodosDeCobranca);
                        foreach (var email in emailAnexoArgs)
                        {
                            if (email.StreamList != null && email.StreamList.Count > 0)
                            {
                                //Criação de apenas 1 e-mail com os anexos
                                for (int iBoleto = 0; iBoleto < email.StreamList.Count; iBoleto++)
                                {
                                    // Each stream in the list gets a numbered name starting at 1;
                                    // for a title "Boleto" with two streams the names are "Boleto
                                    // - Parcela 1" and "Boleto - Parcela 2".
                                    EmailUtils.AddAttachment(mensagem, string.Format("{0} - Parcela {1}", email.Titulo, iBoleto + 1), //Nome do anexo
                                        email.StreamList[iBoleto], //Streams
                                        email.ContentType); //Extensao
                                }
                            }
                            // A single stream is attached under the bare title, in addition to any
                            // numbered ones from the same descriptor.
                            if (email.Stream != null)
                            {
                                EmailUtils.AddAttachment(mensagem, email.Titulo, //Nome do anexo
                                                         email.Stream, //Stream
                                                         email.ContentType); //Extensao
                            }
                        }

                    }
                }

                // Checked after attachments are added, so an empty recipient list still fails
                // before sending.
                if (mensagem.To.Count < 1)
                {
                    txtTo.Focus();
                    throw new Exception("Insira o(s) Destinatário(s)");
                }

                // The returned record holds the send result; IsEnviado and Erro drive the message
                // shown below.
                var emailVO = EmailUtils.SendMail(PageUtils.GetEmpresaLogada(this.Page),
                                                  mensagem, PageUtils.GetUsuarioLogado(this.Page), this.Server.MapPath("~"));

                if (hiddenPrimaryKey.StatelessValue != null)
                {
                    emailVO.PrimaryKey = hiddenPrimaryKey.StatelessValue.FormatString();
                }
                if (hiddenFuncao.StatelessValue != null)
                {
                    emailVO.Funcao = hiddenFuncao.StatelessValue.ToInteger();
                }

                // The record is saved only when at least one link to the originating operation
                // exists.
                if (hiddenFuncao.StatelessValue != null || hiddenPrimaryKey.StatelessValue != null)
                {
                    emailVO.MakeLoaded();
                    EntityUtils.SaveSingleOperation(emailVO);
                }

                ControlUtils.ShowMessageBox(emailVO.IsEnviado ? "E-mail Enviado." : emailVO.Erro);
                EmailFinalizado();
            }
            catch (FormatException)
            {
                txtTo.Focus();
                ControlUtils.ShowMessageBox("Email Inválido");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Resets every field and the session-held permitted address, leaving the attachments box
        /// checked.
        /// </summary>
        public void ClearControls()
        {
            hiddenEmail.Clear();
            EmailPermitido = null;
            hiddenAnexo.Clear();
            hiddenFuncao.Clear();
            hiddenPrimaryKey.Clear();
            txtFrom.Clear();
            txtTo.Clear();
            txtSubject.Clear();
            htmlEditor.Clear();
            txtPessoa.Clear();
            cbxAnexos.Checked = true;
        }

        /// <summary>
        /// Prepares and opens the window for the given arguments. Without find permission it throws
        /// when no recipient is known from either hiddenEmail or the arguments, with a
        /// report-specific message when isReport is true.
        /// </summary>
        public void Show(EmailOperacaoArgs mailOperacaoArgs, bool isReport = false)
        {
            // Cleared first so a recipient from a previous opening never survives into this one.
            txtTo.Clear();
            emailOperacaoArgs = mailOperacaoArgs;
            if (!EmailUtils.HasEmailFindPermisson(PageUtils.GetEmpresaLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page)))
            {
                if (StringUtils.IsEmpty(Convert.ToString(hiddenEmail.StatelessValue)) && (emailOperacaoArgs.To == null || emailOperacaoArgs.To.Count == 0))
                {
                    if (isReport)
                    {
                        throw new Exception("Usuário sem permissão para enviar este relatório.");
                    }
                    throw new Exception("Destinatário sem E-mail Cadastrado");
                }
            }
            else
            {
                CompositeFieldPessoa.Show();
                txtTo.Disabled = false;
            }

            var smtpEmail = PreferenciaEmpresaEFDBusiness.GetSmtpEmail(PageUtils.GetEmpresaLogada(this.Page));
            // The sender comes from the company's SMTP preference; MailAddress throws if that
            // value is not a valid address.
            var mailObj = new MailAddress(smtpEmail);
            txtFrom.Text = mailObj.ToString();

            if (emailOperacaoArgs != null)
            {
                //MAIL TO
                if (emailOperacaoArgs.To != null && emailOperacaoArgs.To.Count > 0)
                {
                    string mailTo = "";
                    foreach (var item in emailOperacaoArgs.To)
                    {
                        mailTo += item.ToString() + ",";
                    }
                    mailTo = mailTo.Remove(mailTo.Length - 1);

                    txtTo.Text = mailTo;
                    hiddenEmail.SetValueCall(txtTo.Text);
                    // Stores the exact joined text, because MontarMessage later compares txtTo
                    // against it character for character.
                    EmailPermitido = txtTo.Text;

                }
                txtSubject.Text = emailOperacaoArgs.Subject;
                htmlEditor.Text = emailOperacaoArgs.Corpo;
                cbxAnexos.Checked = true;
                // Function and primary key travel in hidden fields so btnEnviar_Click can link the
                // sent e-mail back to the operation.
                this.hiddenFuncao.SetValueCall(emailOperacaoArgs.Funcao);
                this.hiddenPrimaryKey.SetValueCall(emailOperacaoArgs.PrimaryKey);
            }
            Window.Show();
        }

        /// <summary>
        /// Always clears before hiding, so session and hidden values are dropped together with the
        /// window.
        /// </summary>
        public void Hide()
        {
            this.ClearControls();
            Window.Hide();
        }

        /// <summary>
        /// Turns the form into an HTML MailMessage with the SMTP preference as sender and one
        /// address per comma-separated entry. Any failure, including an address that fails the
        /// pattern check, is rethrown as a plain Exception carrying the original message.
        /// </summary>
        public MailMessage MontarMessage()
        {
            try
            {
                if (!EmailUtils.HasEmailFindPermisson(PageUtils.GetEmpresaLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page)))
                {
                    // Without find permission the recipient text must match the stored text
                    // exactly, so any edit, reordering or added space is rejected.
                    if(txtTo.Text != EmailPermitido)
                    {
                        throw new Exception("E-Mail utilizado não coincide com E-mail do Destinatário.");
                    }

                }
                // Splitting on commas alone leaves spaces around entries, such as the ", " added
                // by the person lookup; each entry is trimmed below.
                var emails = txtTo.Text.Split(',');
                var smtpEmail = PreferenciaEmpresaEFDBusiness.GetSmtpEmail(PageUtils.GetEmpresaLogada(this.Page));
                var mailObj = new MailAddress(smtpEmail);

                var mailMessage = new MailMessage();
                mailMessage.IsBodyHtml = true;
                mailMessage.From = mailObj;

                //MAIL TO
                foreach (var email in emails.Where(email => email != string.Empty))
                {
                    if (email.Trim() == string.Empty) continue;

                    // validar se email
                    const string EXPRESSAO_REGULAR = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
                    // The pattern must match the entire trimmed entry, ignoring case; a single
                    // failing entry aborts the whole message.
                    if (!Regex.IsMatch(email.Trim(), EXPRESSAO_REGULAR, RegexOptions.IgnoreCase)) throw new FormatException();

                    mailMessage.To.Add(new MailAddress(email.Trim()));
                }

                mailMessage.Subject = txtSubject.Text;
                mailMessage.Body = htmlEditor.Text;
                return mailMessage;
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }
        #endregion Method(s)
    }
}
