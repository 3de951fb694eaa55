/*
 * Builds a window of report print buttons for one page and sends those reports by e-mail as PDF
 * attachments. Page_Load decrypts TabId, reads PageId, adds a fresh UcEmailOperacao and then calls
 * ConfigureButtons, which loads the page's ImpressaoVO records and adds a print button and an
 * e-mail button for each. Printing runs PrepareReport and opens the report in the caller's tab.
 * E-mail buttons keep JSON arrays of print keys, which OpenMailWindow passes to the e-mail
 * control. The control later hands the keys back to Master_AdicionarAnexoImpressoes to build PDF
 * attachments. Content pages plug in through the delegate properties, which ConfigureButtons and
 * the print methods read.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using FastReport;
using Ext.Net;

using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.SqlCommand;

using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System.IO;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.Util;
using PelnoDex.Core;
using PelnoDex.Business.Cadastros.Pessoa;
using System.Net.Mail;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.UI.Utils;

#endregion

namespace PelnoDex.Web.Gui.Master.Pages.Sistema
{
    public partial class WMImpressoes : WMGenericOperacao
    {
        #region Fields

        /// <summary>
        /// Created again on every Page_Load. OpenMailWindow and the attachment callback both use
        /// this instance, so it must exist before any e-mail button click is handled.
        /// </summary>
        public UcEmailOperacao UcEmailOperacao { get; private set; }

        /// <summary>
        /// Appended to a print button's ID to name its e-mail button. For example, a button with ID
        /// "Boleto" gets an e-mail button with ID "Boleto_Mail".
        /// </summary>
        private const string SufixMail = "_Mail";

        #endregion

        #region Properties

        /// <summary>
        /// Raw query-string text. ConfigureButtons converts it to a double to filter impressões by
        /// Page.Id.
        /// </summary>
        private string PageId { get; set; }
        /// <summary>
        /// Holds the decrypted tab identifier. It is used as the target when a report is opened in
        /// a tab.
        /// </summary>
        public string TabId { get; set; }

        /// <summary>
        /// Informa o menu correnta para vincular a alguns dados gerados do Email
        /// </summary>
        public int? MenuId { get; set; }

        /// <summary>
        /// Informa a chave primaria do registro da tela
        /// </summary>
        public string PrimaryKey { get; set; }

        /// <summary>
        /// PrepareReport starts from the dictionary this delegate returns. GetAnexo and Imprimir
        /// call it through OnGetParameterDictionary when they get no specific dictionary, so it
        /// must be set before those calls.
        /// </summary>
        public Func<IDictionary<string, ParameterItem>> GetParameterDictionary { get; set; }

        /// <summary>
        /// ConfigureButtons reads this during Page_Load. Returning true skips the database lookup,
        /// so only buttons added through AddButton are shown.
        /// </summary>
        public Func<bool> BeforeLoadImpressoes { get; set; }

        /// <summary>
        /// Takes precedence over OnGetPessoa when choosing the e-mail recipient. If it is set and
        /// returns null, no recipient is found and there is no fallback.
        /// </summary>
        public Func<PessoaVO> OnGetPessoaToEmail { get; set; }

        /// <summary>
        /// Supplies the person whose e-mail is passed as the receptor when printing. It is also the
        /// fallback recipient when OnGetPessoaToEmail is not set.
        /// </summary>
        public Func<PessoaVO> OnGetPessoa { get; set; }

        /// <summary>
        /// Propriedade para adicionar na master botões especificos
        /// </summary>
        public PPanel PnlBotoes { get => pnlBotoes; set => pnlBotoes = value; }

        /// <summary>
        /// Propriedade para adicionar no Get da Master os métodos de get de anexos da impressão.
        /// A string da chave é o PrimaryKey da impressão
        /// </summary>
        public IDictionary<string, Func<EmailAnexoArgs>> AnexoDictionary { get; private set; } = new Dictionary<string, Func<EmailAnexoArgs>>();

        /// <summary>
        /// Adiciona os PButton que quando acionado enviam impressões por e-mail
        /// </summary>
        public IList<PButton> EmailButtonCollection { get; private set; } = new List<PButton>();

        #endregion

        #region Events

        /// <summary>
        /// Base setup runs first, then the query string is read, then the e-mail control is added,
        /// and only then are the buttons configured.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // AbrirPaginaImpressoes encrypts TabId when it builds the URL, so it is decrypted
            // here. PageId is sent in plain form.
            TabId = EncryptUtils.Decrypt(Request.QueryString["TabId"]);
            PageId = Request.QueryString["PageId"];

            // A dynamic control must be rebuilt on every request with the same fixed ID so that
            // its events and hidden field map back to it. Both callbacks are wired before it is
            // added to the panel.
            UcEmailOperacao = new UcEmailOperacao(true);
            UcEmailOperacao.ID = "ucEmailOperacaoImpressoes";
            UcEmailOperacao.AdicionarAnexoImpressoes = Master_AdicionarAnexoImpressoes;
            UcEmailOperacao.EmailFinalizado = UcEmailOperacao_EmailFinalizado;
            pnlGenerico.Controls.Add(UcEmailOperacao);

            // Runs after the e-mail control exists, because buttons built here may open it later.
            ConfigureButtons();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Invokes the delegate directly, with no null check. Callers must make sure
        /// GetParameterDictionary was assigned.
        /// </summary>
        private IDictionary<string, ParameterItem> OnGetParameterDictionary()
        {
            return GetParameterDictionary();
        }

        /// <summary>
        /// Turns each key sent back by the e-mail control into an attachment, according to its
        /// first letter. For example, ["I3","E7","35"] skips "I3", calls the AnexoDictionary
        /// delegate stored under "E7", and loads impressão 35 from the database to render it as a
        /// PDF. A key starting with "E" that is not in AnexoDictionary throws KeyNotFoundException.
        /// </summary>
        private IList<EmailAnexoArgs> Master_AdicionarAnexoImpressoes(IList<string> impressaoIdList)
        {
            List<EmailAnexoArgs> emailAnexoArgsList = new List<EmailAnexoArgs>();

            foreach (var impressaoId in impressaoIdList)
            {
                // Caso o primeiro caracter da impressão seja 'I' é uma impressão filho
                if (impressaoId.StartsWith("I"))
                    continue;
                // Se for 'E' a impressão é uma anexo pelo delegate do Dictionary
                else if (impressaoId.StartsWith("E"))
                {
                    // Obtém o delegate pela chave do impressaoId pega e adiciona na lista de 'emailAnexoArgsList'
                    Func<EmailAnexoArgs> guiHandler = AnexoDictionary[impressaoId];
                    // The delegate builds the whole attachment itself, including title, stream and
                    // content type.
                    EmailAnexoArgs parameterGuiHandler = guiHandler();
                    emailAnexoArgsList.Add(parameterGuiHandler);
                }
                // Impressão tradicional
                else
                {
                    // Only Titulo and Relatorio.Path are fetched. GetAnexo then runs the report
                    // with the parameters returned by OnGetParameterDictionary.
                    ImpressaoVO impressao = new ImpressaoVO();
                    impressao = EntityUtils.GetEntityByCriteria<ImpressaoVO>(impressao, 
                        ExpressionList.New(
                                () => impressao.Titulo,
                                () => impressao.Relatorio.Path), 
                        DetachedCriteria.NewFromKeys(impressao, impressaoId));

                    EmailAnexoArgs emailAnexoArgs = GetAnexo(impressao.Titulo, impressao.Relatorio);
                    emailAnexoArgsList.Add(emailAnexoArgs);
                }
            }

            return emailAnexoArgsList;
        }

        /// <summary>
        /// Closes the e-mail window once the control reports that sending has finished.
        /// </summary>
        private void UcEmailOperacao_EmailFinalizado()
        {
            UcEmailOperacao.Hide();
        }

        /// <summary>
        /// The database lookup runs only when BeforeLoadImpressoes is unset or returns false. The
        /// send-all button is added afterwards, so it counts every e-mail button created so far,
        /// including ones added earlier by the content page.
        /// </summary>
        private void ConfigureButtons()
        {
            bool beforeInit = false;

            if (BeforeLoadImpressoes != null)
            {
                beforeInit = BeforeLoadImpressoes();
            }

            if (!beforeInit)
            {
                ImpressaoVO impressao = new ImpressaoVO();
                // Impressões are ordered by DataHora, so the buttons appear in that order. Only
                // title and report id and path are loaded.
                IList<ImpressaoVO> impressaoList = EntityUtils.GetAll<ImpressaoVO>(impressao, 
                    OrderBy.New(() => impressao.DataHora),
                    ExpressionList.New(
                        () => impressao.Titulo,
                        () => impressao.Relatorio.Id,
                        () => impressao.Relatorio.Path),
                    DetachedCriteria.New(() => impressao.Page.Id == ConvertibleUtils.ToDouble(PageId)));

                foreach (ImpressaoVO item in impressaoList)
                {
                    // The control ID comes from the title: special characters and spaces are
                    // removed and hyphens become underscores, so the result can serve as a client
                    // ID.
                    string id = StringUtils.RemoveSpecialsAndSpace(item.Titulo).Replace('-', '_');

                    AddButton(
                        id: id, 
                        impressaoPrimaryKey: item.PrimaryKey, 
                        action: ButtonPrint_Click, 
                        actionEmail: buttonEmail_Click,
                        isEnviarTodos: false,
                        titulo: item.Titulo);
                }
            }

            // The send-all button appears only when at least one individual e-mail button exists.
            if (EmailButtonCollection.Count > 0)
            {
                AddButton(
                    id: "buttonEmailTodos",
                    impressaoPrimaryKey: null,
                    actionEmail: buttonEmailTodos_click,
                    isEnviarTodos: true,
                    titulo: "Enviar Todos"
                    );
            }
        }

        /// <summary>
        /// The clicked button's Tag holds the raw impressão primary key, which PrepareReport uses
        /// to load the report and its parameters.
        /// </summary>
        private void ButtonPrint_Click(object sender, DirectEventArgs e)
        {
            try
            {
                IDictionary<string, ParameterItem> parameterList;
                ImpressaoVO impressao;
                PrepareReport(sender, out parameterList, out impressao);

                // Stays null unless the main person, their Email record and the address are all
                // present.
                string emailReceptor = null;
                PessoaVW pessoa = GetPessoaVW();

                if (pessoa != null && pessoa.Email != null && pessoa.Email.Email != null)
                {
                    emailReceptor = pessoa.Email.Email;
                }

                // Any "parent." prefix is removed before one is added, so "tab1" and "parent.tab1"
                // both become "parent.tab1".
                ReportUtils.PrintReportTab(this.Page, "parent." + TabId.Replace("parent.", ""), 
                    String.Format("{0}", impressao.Titulo),
                    impressao.Relatorio, parameterList, true, false, emailReceptor);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void buttonEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // For e-mail buttons, Tag holds a JSON array of keys rather than a single key.
                var control = (PButton)sender;
                var impressoesIdList = (string)control.Tag;

                ImpressaoVO impressao = new ImpressaoVO();
                // The e-mail subject title comes from the first key in the array. Deserializing an
                // empty array would make First() throw, and that error is shown in the message
                // box.
                impressao = EntityUtils.GetEntityByCriteria<ImpressaoVO>(impressao,
                        ExpressionList.New(
                        () => impressao.Titulo),
                        DetachedCriteria.NewFromKeys(impressao, JSON.Deserialize<string[]>(impressoesIdList).First()));

                string titulo = impressao.Titulo;

                OpenMailWindow(titulo, PrimaryKey, impressoesIdList);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Merges the key arrays of all e-mail buttons into one JSON array. For example, tags ["5"]
        /// and ["E7"] become ["5","E7"], and Master_AdicionarAnexoImpressoes later splits them
        /// again.
        /// </summary>
        private void buttonEmailTodos_click(object sender, DirectEventArgs e)
        {
            try
            {
                List<string> impressaoIdList = new List<string>();
                foreach (PButton button in EmailButtonCollection)
                {
                    var impressoes = JSON.Deserialize<string[]>((button.Tag).ToString());
                    foreach (var impressaoIdString in impressoes)
                    {
                        impressaoIdList.Add(impressaoIdString);
                    }
                }
                string impressoesIdList = JSON.Serialize(impressaoIdList);

                OpenMailWindow("Enviar Todos os Documentos", PrimaryKey, impressoesIdList);
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, errors here are shown as a notification instead of a
                // message box.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Reads the impressão key from the clicked button's Tag and passes it to the string
        /// overload.
        /// </summary>
        public void PrepareReport(object sender, out IDictionary<string, ParameterItem> parameterList, out ImpressaoVO impressao)
        {
            PButton control = (PButton)sender;
            string impressaoId = (string)control.Tag;

            PrepareReport(impressaoId, out parameterList, out impressao);
        }

        /// <summary>
        /// Starts with an empty dictionary, or with the dictionary from GetParameterDictionary if
        /// that is set. It then loads the report definition only to find which parameters it
        /// declares, adding defaults for the known ones.
        /// </summary>
        public void PrepareReport(string impressaoId,out IDictionary<string, ParameterItem> parameterList, out ImpressaoVO impressao)
        {
            parameterList = new Dictionary<string, ParameterItem>();

            if (GetParameterDictionary != null)
            {
                parameterList = GetParameterDictionary();
            }

            ImpressaoVO impressaoVO = new ImpressaoVO();
            impressao = EntityUtils.GetEntityByCriteria<ImpressaoVO>(impressaoVO,
                    ExpressionList.New(
                    () => impressaoVO.Titulo,
                    () => impressaoVO.Relatorio.Id,
                    () => impressaoVO.Relatorio.Path), DetachedCriteria.NewFromKeys(impressaoVO, impressaoId));

            // Report definitions are read from files under ~/Rpt/, found by the stored
            // Relatorio.Path.
            using (Stream arquivoRelatorio = new FileStream(Server.MapPath("~/Rpt/" + impressao.Relatorio.Path), FileMode.Open, FileAccess.Read))
            using (Report report = new Report())
            {
                report.Load(arquivoRelatorio);

                // Only parameter names are inspected. The loaded report is disposed when the block
                // ends and is not returned.
                foreach (FastReport.Data.Parameter item in report.Parameters)
                {
                    switch (item.Name)
                    {
                        // Verificações de default/padrão para parâmetros de relatórios
                        case "cUsuario":
                            item.Clear();
                            // Adds the logged-in user's id as text. Dictionary.Add throws if the
                            // dictionary from GetParameterDictionary already contains "cUsuario".
                            parameterList.Add("cUsuario", new ParameterItem()
                            {
                                Type = typeof(string).ToString(),
                                Value = PageUtils.GetUsuarioLogado(this.Page).Id.ToString()
                            });
                            break;
                        default:

                            break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Método para adicinar button de impressão na tela
        /// </summary>
        /// <param name="action">Método de clique do botão</param>
        /// <param name="actionEmail">Método de clique do botão de E-mail</param>
        public PButton AddButton(string id, string impressaoPrimaryKey, ComponentDirectEvent.DirectEventHandler action = null, ComponentDirectEvent.DirectEventHandler actionEmail = null, bool isEnviarTodos = false, string titulo = null, Func<EmailAnexoArgs> delegateEmailAnexo = null)
        {
            // Any added button hides the "no impressões" panel, including the send-all button.
            pnlSemImpressoes.Hide();

            // Each print button and its e-mail button share one horizontal panel, named after the
            // button ID.
            PPanel pnlButton = new PPanel();
            pnlButton.ID = "Panel_" + id;
            pnlButton.Layout = "HBoxLayout";
            pnlButton.Padding = 0;
            pnlButton.MaxWidth = 709;

            PButton button = new PButton();
            button.ID = id;
            // Print buttons keep the raw key in Tag. Their e-mail buttons keep it wrapped in a
            // JSON array.
            button.Tag = impressaoPrimaryKey;
            button.Text = titulo;
            button.Width = 645;
            button.Height = 60;

            // The send-all button is wider and is wired only to actionEmail, so the action
            // argument is ignored in this branch.
            if (isEnviarTodos)
            {
                button.Text = "Enviar Todos Por Email";
                button.Width = 703;
                button.Height = 60;
                button.StyleSpec = $@" 
            background-image: url(../../../Imagens/icons/Envelope-Mails.png); 
            background-repeat: no-repeat; 
            background-size: 35px; 
            background-position: 99% center;
        ";
                // It is not added to EmailButtonCollection, so its own empty Tag never takes part
                // in the send-all merge.
                button.DirectClick += actionEmail;
                pnlButton.Items.Add(button);
            }
            else
            {
                // Direct Events
                if (action != null)
                {
                    button.DirectClick += action;
                }

                pnlButton.Items.Add(button);

                // Caso tenha e-mail também adiciona o botão
                if (actionEmail != null)
                {
                    PButton buttonEmail = new PButton();
                    buttonEmail.ID = id + SufixMail;
                    // Wrapping the key in a one-element array lets buttonEmail_Click and
                    // buttonEmailTodos_click deserialize every e-mail tag the same way.
                    buttonEmail.Tag = JSON.Serialize(new[] { impressaoPrimaryKey });
                    buttonEmail.Width = 68;
                    buttonEmail.Height = 60;
                    buttonEmail.DirectClick += actionEmail;
                    buttonEmail.Margins = $@"0, 0, 0, -10";
                    buttonEmail.StyleSpec = $@" 
            background-image: url(../../../Imagens/icons/Envelope-Mail.png); 
            background-repeat: no-repeat; 
            background-size: 35px; 
            background-position: center;
        ";

                    pnlButton.Items.Add(buttonEmail);
                    // Every e-mail button goes into this collection. This is what causes
                    // ConfigureButtons to add the send-all button.
                    EmailButtonCollection.Add(buttonEmail);

                    // Adiciona o método de callback do anexo na lista de Dictionary
                    if (delegateEmailAnexo != null)
                    {
                        // The key should start with "E" so that Master_AdicionarAnexoImpressoes
                        // routes it to this delegate. Adding the same key twice throws
                        // ArgumentException.
                        AnexoDictionary.Add(impressaoPrimaryKey, delegateEmailAnexo);
                    }
                }
            }

            // Rows appear in the order AddButton is called.
            pnlBotoes.ContentControls.Add(pnlButton);

            return button;
        }

        /// <summary>
        /// Preenche o anexo de uma impressão para enviar via email
        /// </summary>
        /// <param name="prepareImpressao">Argumentos que retornam da impressão, título, parâmetros e caminho do relatório</param>
        public EmailAnexoArgs GetAnexo(string titulo, PrepareImpressaoArgs prepareImpressao)
        {
            // Unpacks the arguments and forwards to the overload below.
            return GetAnexo(titulo, prepareImpressao.Relatorio, prepareImpressao.SpecificParameterList);
        }

        /// <summary>
        /// Preenche o anexo de uma impressão para enviar via email
        /// </summary>
        /// <param name="specificParameterDictionary">Dictionary única com os parâmetros para uso do anexo, não para argumentos das impressões</param>
        public EmailAnexoArgs GetAnexo(string titulo, RelatorioVO relatorio, IDictionary<string, ParameterItem> specificParameterDictionary = null)
        {
            // A specific dictionary replaces the master's parameters; the two are not merged. The
            // report is prepared with the logged company and user, then converted to a PDF stream
            // named after the title with ".pdf" added.
            var parameterList = specificParameterDictionary != null ? specificParameterDictionary : OnGetParameterDictionary();

            if (parameterList == null)
            {
                throw new Exception("Não foi adicionado Método de Get para a lista de parâmetros.");
            }

            var empresa = PageUtils.GetEmpresaLogada(this.Page);
            var usuario = PageUtils.GetUsuarioLogado(this.Page);

            var report = ReportUtils.GetReportPreparedFromWebApi(Server, empresa, usuario, relatorio, parameterList);

            EmailAnexoArgs emailAnexo = new EmailAnexoArgs();

            emailAnexo.Titulo = titulo + ".pdf";
            emailAnexo.Stream = ReportBusinessUtils.ReportToPDFStream(report);
            emailAnexo.ContentType = System.Net.Mime.MediaTypeNames.Application.Pdf;

            return emailAnexo;
        }

        public void Imprimir(string titulo, PrepareImpressaoArgs prepareImpressao)
        {
            // Unpacks the arguments and forwards to the overload below.
            Imprimir(titulo, prepareImpressao.Relatorio, prepareImpressao.SpecificParameterList);
        }

        /// <summary>
        /// Imprime o relatório em uma response
        /// </summary>
        /// <param name="specificParameterList">Dictionary única com os parâmetros para uso do anexo, não para argumentos das impressões</param>
        public void Imprimir(string titulo, RelatorioVO relatorio, IDictionary<string, ParameterItem> specificParameterList = null, bool autoHeader = true)
        {
            // The relatorio null check runs before parameters are used, so both preconditions fail
            // early with their own messages.
            var parameterList = specificParameterList != null ? specificParameterList : OnGetParameterDictionary();

            if (relatorio == null)
            {
                throw new Exception("Relatório não existente ou não configurado.");
            }

            if (parameterList == null)
            {
                throw new Exception("Não foi adicionado Método de Get para a lista de parâmetros.");
            }

            string emailReceptor = null;
            PessoaVW pessoa = GetPessoaVW();

            if (pessoa != null && pessoa.Email != null && pessoa.Email.Email != null)
            {
                emailReceptor = pessoa.Email.Email;
            }

            // Reloads the report by id so that settings such as IsMatricial are present even when
            // the caller passed a partly filled object.
            relatorio = ReportUtils.GetRelatorio(ConvertibleUtils.ToInteger(relatorio.Id), true);

            // Matrix reports go to a client-side printer chooser. All others open in a tab, the
            // same way ButtonPrint_Click does.
            if (relatorio.IsMatricial)
            {
                ReportUtils.CallJSShowImpressoras(relatorio, parameterList);
            } else
            {
                ReportUtils.PrintReportTab(Page, "parent." + TabId.Replace("parent.", ""),
                                    titulo ?? "",
                                    relatorio, parameterList, autoHeader: autoHeader, email: emailReceptor);
            }
        }

        /// <summary>
        ///  Abre a página que contém as impressões
        /// </summary>
        /// <param name="queryStringArray">QueryString adicionais</param>
        /// <param name="isWindowOnTop">Parâmetro opcional, por default o window sempre será aberto no topo e com opção para '_top'. Caso seja informado 'false' significa que o Window será aberto na posição do 'tabId'</param>
        /// <param name="isParent">Verifica se existe no parant um 'chat' aberto, caso ele esteja aberto coloca com margem direita para ele ficar acima e não ficar escondido, esse está setado como 'false' pois não é validado a relação da url com o chat</param>
        public static void AbrirPaginaImpressoes(Page page, string titulo, string tabId, string url, QueryStringArray queryStringArray,
            bool isWindowOnTop = true, bool isParent = false)
        {
            try
            {
                // Repository.Paginas must contain the URL. Its page id becomes PageId, which
                // ConfigureButtons uses to find the impressões.
                PelnoDex.Domain.Entities.Sistema.PageVO page2 = Repository.Paginas[url];

                QueryStringArray queryStringArray2 = QueryStringArray.New(new QueryString[]
                {
                    QueryString.New("TabId", EncryptUtils.Encrypt(tabId)),
                    QueryString.New("PageId", FormaterUtils.FormatInteger(page2.Id))
                });

                // Extra query strings are appended after TabId and PageId.
                foreach (QueryString queryString in queryStringArray.Dictionary.Values)
                {
                    queryStringArray2.Add(queryString);
                }

                // A null renderTo opens the window at the top. Otherwise it is rendered inside the
                // tab.
                string renderTo = null;
                // Configurar para a janela estar fixada no 'parent'
                if (!isWindowOnTop)
                {
                    renderTo = tabId;
                }

                // One window ID per tab, 735 by 530.
                ControlUtils.ShowWindow(page, "window_impressao_" + tabId, titulo, queryStringArray2.Url(url, false), 735, 530, 
                    tabId: renderTo, isParent: isParent);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #region Email Methods

        /// <summary>
        /// Prepara a ucEmail para enviar anexo
        /// </summary>
        public void OpenMailWindow(string titulo, string primaryKey, string impressoesIdList)
        {
            // Checks run in this order: the user's e-mail permission, then the recipient person,
            // then the person's e-mail. Each failure shows a notification and stops.
            try
            {
                // Busca a pessoa para enviar, se o método específico for null, busca a pessoa principal (OnGetPessoaToEmail -> OnGetPessoa)
                var pessoa = GetPessoaToEmailVW();
                var usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                // Validar permissão do usuário logado
                if (!EmailUtils.HasEmailFindPermisson(PageUtils.GetEmpresaLogada(this.Page), usuarioLogado))
                {
                    ControlUtils.ShowNotification($"Usuário [{usuarioLogado.Id}] não tem permissão para enviar e-mail.", 
                        Icon.Information, 3500);

                    return;
                }

                // Verifica se existe a pessoa cadastrada
                if (pessoa == null)
                {
                    ControlUtils.ShowNotification("A operação não possui uma pessoa referenciada.", Icon.Information, 3500);
                    return;
                }

                // Verificar se a pessoa tem e-mail
                if (pessoa.Email == null)
                {
                    ControlUtils.ShowNotification($"{pessoa.NomeRazao} [{pessoa.Id}] - Não possui e-mail cadastrado.", Icon.Information, 3500);
                    return;
                }

                // Cria o email com o destinatário específico
                var mail = EmailUtils.CreateEmailDestinatario(PageUtils.GetEmpresaLogada(Page),
                    pessoa, titulo ?? "", null, null, false);

                // Cria os args do email com os dados do email configurados
                var emailOperacaoArgs = new EmailOperacaoArgs();

                // Recipient, subject and body are copied from the MailMessage built for the
                // company. MenuId and the record key link the sent e-mail to the screen.
                emailOperacaoArgs.To = mail.To;
                emailOperacaoArgs.Subject = mail.Subject;
                emailOperacaoArgs.Corpo = mail.Body;
                emailOperacaoArgs.Funcao = ConvertibleUtils.ToInteger(MenuId);
                emailOperacaoArgs.PrimaryKey = primaryKey;

                // Envia os ids por parâmetro
                UcEmailOperacao.hiddenAnexo.SetValueCall(impressoesIdList);

                // The key list was stored in the control's hidden field first. The control later
                // returns those keys to Master_AdicionarAnexoImpressoes.
                UcEmailOperacao.Show(emailOperacaoArgs, false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Busca a pessoa para preencher o destinatário do email;
        /// Caso não exista o método OnGetPessoaToEmail busca pelo método OnGetPessoa() que são configurados no master;
        /// </summary>
        private PessoaVW GetPessoaToEmailVW()
        {
            // The fallback to GetPessoaVW happens only when the delegate is unset, not when it
            // returns null.
            if (OnGetPessoaToEmail != null)
            {
                var pessoa = OnGetPessoaToEmail();

                if (pessoa != null)
                {
                    // Busca o VW
                    PessoaVW pVW = new PessoaVW();
                    // Only Email and NomeRazao are requested for the view, which is enough for the
                    // e-mail and notification checks.
                    return PessoaBusiness.GetPessoaVW(pessoa,
                        ExpressionList.New(
                        () => pVW.Email, () => pVW.NomeRazao));
                }
                else
                {
                    return null;
                }
            }
            // Caso não exista o método específico, busca o principal
            else
            {
                return GetPessoaVW();
            }
        }
        // BUSCA A PESSOA PRINCIPAL
        /// <summary>
        /// Busca a pessoa principal definida no master.
        /// </summary>
        private PessoaVW GetPessoaVW()
        {
            // Returns null when the delegate is unset or returns null. Print and e-mail callers
            // treat null as "no receptor".
            if (OnGetPessoa != null)
            {
                var pessoa = OnGetPessoa();

                if (pessoa != null)
                {
                    // Busca o VW
                    PessoaVW pVW = new PessoaVW();
                    return PessoaBusiness.GetPessoaVW(pessoa,
                        ExpressionList.New(
                        () => pVW.Email, () => pVW.NomeRazao));
                }
            }

            return null;
        }

        #endregion

        #endregion
        #region Other Methods

        /// <summary>
        /// Casts this master's own master page to WMGenericBase. This throws InvalidCastException
        /// if the outer master has a different type.
        /// </summary>
        public WMGenericBase Master { get { return (WMGenericBase)((MasterPage)this).Master; } }
        #endregion
    }
}
