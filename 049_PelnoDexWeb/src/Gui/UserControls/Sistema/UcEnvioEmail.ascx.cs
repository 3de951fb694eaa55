/*
 * Lets the user write one e-mail and send it to many recipients, chosen from people and agenda
 * contacts that have an e-mail address. OnInit builds the recipient grid, and Page_Load reads
 * MenuId/PageId, creates the toolbar buttons and wires the two search fields and the "add all"
 * buttons. On first load it also fills the sender box with the company's SMTP address, or closes
 * the parent window when none is set. The recipient list is held only in the client grid: the "add
 * all" handlers push rows into it, and Confirmar posts every grid record back as JSON.
 * btnConfirmar_DirectClick then builds the message, attaches the uploaded file if it has content,
 * and sends it through EmailUtils.
 */
using Newtonsoft.Json;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Operacao.Email;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using System.Collections.Specialized;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Web.UI;
using static PelnoDex.Web.Util.RepositoryUtils;

namespace PelnoDex.Web.Gui.UserControls.Sistema
{
    public partial class UcEnvioEmail : UserControl
    {
        /// <summary>
        /// Both buttons are created again on every request by ConfigureButtons, so the Confirmar
        /// direct-event handler is attached before the postback event is dispatched.
        /// </summary>
        private PButton btnConfirmar;
        private PButton btnCancelar;

        /// <summary>
        /// Both are set only when the query string holds a parsable integer; otherwise they keep
        /// their default of 0.
        /// </summary>
        public int MenuId { get; set; }
        public int PageId { get; set; }
        /// <summary>
        /// This text is placed inside single quotes in client script in ConfigureButtons, so it
        /// must not contain a single quote.
        /// </summary>
        public const string htmlModeMessage = "Desative o modo de edição de HTML no editor de corpo do E-mail para enviar a mensagem";

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The grid's store and columns are built on every request, before Page_Load wires the
            // rest of the form.
            ConfigureGrid();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection qb = this.Page.Request.QueryString;

                    if (qb["MenuId"] != null)
                    {
                        int menuId;
                        // A non-numeric value such as "abc" fails TryParse and leaves MenuId
                        // unchanged.
                        if (int.TryParse(qb["MenuId"], out menuId))
                            MenuId = menuId;
                    }

                    if (qb["PageId"] != null)
                    {
                        int pageId;
                        if (int.TryParse(qb["PageId"], out pageId))
                            PageId = pageId;
                    }
                }

                // Runs on postbacks too, since the toolbar buttons exist only when code adds them.
                ConfigureButtons();

                // The alias instance is only captured by the lambdas below to name the view's
                // columns; the search field shows and searches by the person's e-mail.
                var pessoaAlias = new PessoaVW();
                this.txtPessoa.SetDataColumn(() => pessoaAlias);
                this.txtPessoa.ExpressionList = ExpressionList.New(() => pessoaAlias.Email.Email);
                this.txtPessoa.SearchExpressionList = ExpressionList.NewList(() => pessoaAlias.Email.Email);
                this.txtPessoa.Template = Template.PessoaEmail;

                txtPessoa.DefaultTextControl = txtPessoaDescricao;
                txtPessoa.ConsultaUrl = "~/Consultas/Pessoa/FrmConsulta_PessoaEmail.aspx";
                this.txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // People without an e-mail record are never offered in the search.
                this.txtPessoa.AddPreFilter(() => pessoaAlias.Email != null);

                var agendaContatoVO = new AgendaContatoVO();
                this.txtContato.SetDataColumn(() => agendaContatoVO);
                this.txtContato.ExpressionList = ExpressionList.New(() => agendaContatoVO.Email);
                this.txtContato.SearchExpressionList = ExpressionList.NewList(() => agendaContatoVO.Email);
                this.txtContato.Template = Template.AgendaContatoEmail;
                this.txtContato.AddUniqueKeyExpression(() => agendaContatoVO.Id);
                txtContato.DefaultTextControl = txtContatoDescricao;
                txtContato.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_AgendaContato.aspx";

                this.txtContato.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtContato.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                this.txtContato.AddPreFilter(() => agendaContatoVO.Email != null);
                // Only active contacts can be picked one by one. The "all contacts" query in
                // btnAdicionarContatoTodos_Click also leaves inactive contacts out.
                this.txtContato.AddPreFilter(() => agendaContatoVO.IsInativo, false, false);

                // Handlers are reattached on each request, like the buttons, so the direct clicks
                // reach the server methods.
                this.btnAdicionarPessoaTodas.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnAdicionarPessoaTodas_Click);
                this.btnAdicionarContatoTodos.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnAdicionarContatoTodos_Click);

                htmlEditor.FontFamilies = new string[] { "Arial", "Tahoma", "Verdana" };

                // On postbacks the sender box keeps the value it already has.
                if (!IsPostBack)
                {
                    // The company's SMTP address is used as the sender, despite the variable's
                    // name.
                    string emailDestino = PreferenciaEmpresaEFDBusiness.GetSmtpEmail(PageUtils.GetEmpresaLogada(Page));

                    if (StringUtils.IsEmpty(emailDestino))
                    {
                        ControlUtils.ShowApplicationError("E-mail da empresa para envio não está configurado corretamente.");
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                        // Returning here skips filling txtFrom, because the parent window is being
                        // closed.
                        return;
                    }

                    // The MailAddress constructor throws FormatException on a malformed address;
                    // the catch below shows its message.
                    MailAddress eMailOrigem = new MailAddress(emailDestino);

                    this.txtFrom.Text = eMailOrigem.ToString();
                }
            }
            catch (Exception ex)
            {
                // Any failure while setting up the form is shown as an application error instead
                // of breaking the page.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Loads name and e-mail for every person who has an e-mail and adds one grid row per
        /// distinct address.
        /// </summary>
        private void btnAdicionarPessoaTodas_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                PessoaVW pessoaVW = new PessoaVW();

                IList<PessoaVW> pessoaVWs = EntityUtils.GetAll(pessoaVW,
                    ExpressionList.New
                    (
                    () => pessoaVW.NomeRazao,
                    () => pessoaVW.Email.Email
                    ),
                    DetachedCriteria.New(
                    () => pessoaVW.Email != null)
                    );

                Dictionary<string, Dictionary<string, object>> dic = new Dictionary<string, Dictionary<string, object>>();

                int j = 0;

                // GroupBy keeps groups in order of first appearance and First takes the earliest
                // person. For A a@x, B b@x, C a@x this gives rows A a@x and B b@x. The comparison
                // is case-sensitive, so a@x and A@x both stay.
                var distinctEmails = pessoaVWs.GroupBy(x => x.Email.Email).Select(y => y.First()).ToList();

                foreach (var i in distinctEmails)
                {
                    Dictionary<string, object> litem = new Dictionary<string, object>();
                    litem.Add("Nome", i.NomeRazao);
                    litem.Add("Email", i.Email.Email);

                    // Keys are "0", "1", … in row order; the dictionary is serialized by
                    // GetBulkJsonData for the client function.
                    dic.Add(j.ToString(), litem);

                    j++;
                }

                // Rows are added on the client only; nothing is stored on the server.
                ControlUtils.Call(string.Format("addBulkGrid('" + gridEmail.ClientID + "', {0}, {1});", ControlUtils.GetBulkJsonData(dic), 0));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Same as the person version, but for agenda contacts, with inactive ones removed in
        /// memory.
        /// </summary>
        private void btnAdicionarContatoTodos_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                AgendaContatoVO contatoVO = new AgendaContatoVO();

                IList<AgendaContatoVO> contatoVOs = EntityUtils.GetAll(contatoVO,
                    ExpressionList.New
                    (
                    () => contatoVO.Nome,
                    () => contatoVO.Email,
                    () => contatoVO.IsInativo
                    ),
                    DetachedCriteria.New(
                    () => contatoVO.Email != null)
                    );

                Dictionary<string, Dictionary<string, object>> dic = new Dictionary<string, Dictionary<string, object>>();

                int j = 0;

                // Inactive contacts are removed before grouping, so an inactive contact that
                // shares an address with an active one cannot take that address's row.
                var distinctEmails = contatoVOs.Where(x => x.IsInativo == false).GroupBy(x => x.Email).Select(y => y.First()).ToList();

                foreach (var i in distinctEmails)
                {
                    Dictionary<string, object> litem = new Dictionary<string, object>();
                    litem.Add("Nome", i.Nome);
                    litem.Add("Email", i.Email);

                    dic.Add(j.ToString(), litem);

                    j++;
                }

                ControlUtils.Call(string.Format("addBulkGrid('" + gridEmail.ClientID + "', {0}, {1});", ControlUtils.GetBulkJsonData(dic), 0));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void ConfigureButtons()
        {
            btnConfirmar = new PButton();
            btnConfirmar.Width = 70;
            btnConfirmar.ID = "btnConfirmar";
            btnConfirmar.Text = "Confirmar";
            btnConfirmar.IconCls = "css-class-btnConfirmar";
            // Raw mode makes the browser evaluate confirmar(...) and send its result, which
            // btnConfirmar_DirectClick reads as a boolean.
            btnConfirmar.DirectEvents.Click.ExtraParams.Add(
               new Ext.Net.Parameter("Confirmacao", string.Format("confirmar('Deseja realmente enviar E-mail?')"), Ext.Net.ParameterMode.Raw));

            // The grid records travel as a raw JSON value and are deserialized into Contato
            // objects on the server.
            btnConfirmar.DirectEvents.Click.ExtraParams.Add(
               new Ext.Net.Parameter("contatos", string.Format("getGridRecords()"), Ext.Net.ParameterMode.Raw));

            btnConfirmar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmar_DirectClick);
            toolbar.Items.Add(btnConfirmar);

            // Runs in the browser before the request. If the HTML editor is in source mode it
            // alerts, unblocks the screen, re-enables the button and returns false, which cancels
            // the request.
            btnConfirmar.DirectEvents.Click.Before += @"
                var isHtmlMode = validateHtmleditorMode();
                if (isHtmlMode) {
                    alert('" + htmlModeMessage + @"');
                    " + ExtHelper.UnblockScreen() + @"
                    " + btnConfirmar.ClientID + @".enable();
                    return false;
                }
            ";

            btnCancelar = new PButton();
            btnCancelar.Width = 70;
            btnCancelar.ID = "btnCancelar";
            btnCancelar.Text = "Cancelar";
            btnCancelar.IconCls = "css-class-btnCancelar";
            toolbar.Items.Add(btnCancelar);

            if (!IsPostBack)
            {
                // The close handler is assigned only on the initial request.
                btnCancelar.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl("");
            }
        }

        private void btnConfirmar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // A declined confirmation arrives as false and ends the click without sending
                // anything.
                bool bConfirm = Convert.ToBoolean(e.ExtraParams["Confirmacao"]);

                if (!bConfirm)
                {
                    return;
                }

                List<Contato> listaContatos = Ext.Net.JSON.Deserialize<List<Contato>>(e.ExtraParams["contatos"]);

                // An empty grid is reported through the catch below as a message box.
                if (listaContatos.Count < 1)
                {
                    throw new Exception("Nenhum E-mail selecionado");
                }

                MailMessage message = MontarMessage(listaContatos);

                // Reads the first posted file. An empty file input has length 0, so no attachment
                // is added.
                byte[] fileData = new byte[Request.Files[0].ContentLength];
                Request.Files[0].InputStream.Read(fileData, 0, fileData.Length);

                if (fileData.Length > 0)
                    EmailUtils.AddAttachment(message, Request.Files[0].FileName, new MemoryStream(fileData), Request.Files[0].ContentType);

                // Sends on behalf of the logged company and user, passing the site's root physical
                // path.
                EmailVO retorno = EmailUtils.SendMail(PageUtils.GetEmpresaLogada(Page), message, PageUtils.GetUsuarioLogado(Page), Server.MapPath("~"), null);

                ControlUtils.ShowMessageBox("E-mails enviados com sucesso.");

                // The parent window is closed only after a send that did not throw.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
            catch (Exception ex)
            {
                // Errors from the send path, including validation, are shown in a message box
                // rather than as an application error.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Builds the message from the grid contacts and the subject and body fields. The sender is
        /// read again from the company preference rather than from txtFrom.
        /// </summary>
        private MailMessage MontarMessage(List<Contato> contatoList)
        {
            string emailOrigem = PreferenciaEmpresaEFDBusiness.GetSmtpEmail(PageUtils.GetEmpresaLogada(Page));

            if (StringUtils.IsEmpty(emailOrigem))
            {
                throw new Exception("E-mail da Empresa não cadastrado.");
            }

            MailAddress eMailOrigem = new MailAddress(emailOrigem);

            MailMessage email = new MailMessage();
            // The body comes from the HTML editor, so it is sent as HTML.
            email.IsBodyHtml = true;
            email.From = eMailOrigem;

            foreach (var contato in contatoList)
            {
                // Rows without an address are skipped silently.
                if (StringUtils.IsEmpty(contato.Email))
                {
                    continue;
                }

                if (!ValidatorHelper.ValidarEmail(contato.Email.ToLower().Trim()))
                {
                    // One invalid address throws a FormatException without a message and stops the
                    // whole send, so no one gets the e-mail.
                    throw new FormatException();
                }

                email.Bcc.Add(new MailAddress(contato.Email.ToLower(), contato.Nome));
            }

            email.Subject = txtSubject.Text;
            email.Body = htmlEditor.Text;

            return email;
        }

        /// <summary>
        /// Defines the client store and columns for the recipient grid, plus a delete command
        /// column.
        /// </summary>
        private void ConfigureGrid()
        {
            Ext.Net.Store storeEmail = new Ext.Net.Store();
            storeEmail.ID = "storeEmail";

            Ext.Net.JsonReader readerEmail = new Ext.Net.JsonReader();
            readerEmail.Fields.AddRange(new List<Ext.Net.RecordField>() {
                new Ext.Net.RecordField(){Name = "Nome"},
                new Ext.Net.RecordField(){Name = "Email"}});
            // Each record's id is its e-mail address.
            readerEmail.IDProperty = "Email";

            // The CommExcluir command is handled on the client by commandHandler, set below.
            Ext.Net.ImageCommand champCommExcluir = new Ext.Net.ImageCommand() { CommandName = "CommExcluir", IconCls = "css-class-btnCancelar" };
            Ext.Net.ImageCommandColumn colcmdExcluir = new Ext.Net.ImageCommandColumn() { Header = "", DataIndex = "Excluir", Width = 65, Align = Ext.Net.Alignment.Center, Hidden = false, Fixed = true };
            colcmdExcluir.Commands.Add(champCommExcluir);

            List<Ext.Net.ColumnBase> listaColumns = new List<Ext.Net.ColumnBase>();
            listaColumns.Add(new Ext.Net.Column() { Header = "Nome", DataIndex = "Nome", Width = 250 });
            listaColumns.Add(new Ext.Net.Column() { Header = "E-mail", DataIndex = "Email", Width = 250 });
            listaColumns.Add(colcmdExcluir);

            storeEmail.Reader.Add(readerEmail);

            this.gridEmail.Store.Add(storeEmail);
            this.gridEmail.ColumnModel.Columns.AddRange(listaColumns);

            if (!IsPostBack)
            {
                // The single-add buttons run client-side functions and then return focus to their
                // search field.
                btnAdicionarPessoa.Listeners.Click.Handler = "btnAdicionarPessoa_Click(); " + txtPessoa.ClientID + ".focus();";
                btnAdicionarContato.Listeners.Click.Handler = "btnAdicionarContato_Click(); " + txtContato.ClientID + ".focus();";

                gridEmail.Listeners.Command.Handler = "commandHandler(command, record, rowIndex, colIndex);";
            }
        }
    }
}
