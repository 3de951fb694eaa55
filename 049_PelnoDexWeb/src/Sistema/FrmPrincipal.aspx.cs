/*
 * Builds the main shell page that every signed-in user lands on, with its menus, shortcut buttons,
 * notification polling and tabs. On the first request it checks the user in session and may switch
 * the session company from the encrypted "hb" query value. It then runs the version and contract
 * checks and fills the start menu, favorites, notification buttons and the Home tab from the
 * user's access rows. The start menu is built as a tree by AddMenu from sorted dotted Nivel codes,
 * and reports are hung under each menu node through plainMenuDictionary. Direct events and
 * DirectMethods handle function search, company switch, logout and register prompts, mostly by
 * sending JavaScript through ControlUtils.Call that opens tabs in tabPanelPrincipal. Failures
 * while loading the page or switching company end the session and send the browser to the login
 * page.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Calsalio;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Preferencias.Sistema.Liberacao;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Sistema;
using PelnoDex.Common.Sistema;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Sistema;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Web.Util.Operacoes.Atendimento;
using UsuarioAcessoEmpresaVO = PelnoDex.Domain.Entities.Sistema.Usuario.UsuarioAcessoEmpresaVO;
using UsuarioAcessoRelatorioVO = PelnoDex.Domain.Entities.Sistema.Usuario.UsuarioAcessoRelatorioVO;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Web;
using System.Reflection;
using UsuarioAcessoMenuVO = PelnoDex.Domain.Entities.Sistema.Usuario.UsuarioAcessoMenuVO;

namespace PelnoDex.Web.Sistema
{
    public partial class FrmPrincipal : WPGenerica
    {
        private static bool IsDebug {
            // Exposes the debug flag from the web configuration through WebConfigUtils.
            get { return WebConfigUtils.IsDebug; }
        }
        /// <summary>
        /// Applied to every generated menu by CreateNewMenu: a menu is capped at 600 pixels high
        /// and scrolls its items instead of growing past that height.
        /// </summary>
        public const int MENU_MAX_HEIGHT    = 600;
        public const bool MENU_ENABLE_SCROLLING = true;

        public TabPanel MainTabPanel { get; set; }

        /// <summary>
        /// Runs before Page_Load. On the first request only, it registers a proxy script that sets
        /// a client-side menu property on txtEmpresa pointing at the company-switch menu. The
        /// search field's client object can then reach the menu that contains it.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            if (!IsPostBack)
            {
                // Registered under key -2L, which is distinct from the -1L key that Page_Load uses
                // for the menu render script, so the two entries do not share a key.
                ExtNet.ResourceManager.ProxyScripts.Add(-2L, String.Format("{0}.menu = {1};", txtEmpresa.ClientID,
                    menuTrocaEmpresa.ClientID));
            }
        }

        /// <summary>
        /// Runs on every request. The company switch from the query string and all first-render
        /// setup are guarded by IsPostBack. Server-side event subscriptions are repeated on each
        /// request, because ASP.NET does not keep handlers attached with += between requests, and
        /// Ext.NET direct events need them present to dispatch.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                var usuario = PageUtils.GetUsuarioLogado(Page);
                // A missing session user throws into the catch at the end, which shows the
                // message, abandons the session and opens the login page.
                if (usuario == null)
                {
                    throw new InvalidOperationException("Usuário não logado.");
                }

                // Starts as an empty instance; only the hb branch below replaces it with a company
                // loaded through the user's access row.
                var empresa = new EmpresaVO();


                // hb carries an encrypted company id; BtnTrocar_Click reloads this page with it
                // after a successful switch. It is handled only on the initial GET, so postbacks
                // do not repeat the access check and session update.
                if (Page.Request.QueryString["hb"] != null && !IsPostBack)
                {
                    // Queues the client render of the company-switch menu under key -1L.
                    ExtNet.ResourceManager.ProxyScripts.Add(-1L, $"{menuTrocaEmpresa.ClientID}.render();");

                    var queryString = Page.Request.QueryString;

                    // Decrypts the text that BtnTrocar_Click produced with
                    // Convert.ToString(empresa.Id) and parses it as the double id type used by the
                    // entities. An unreadable or non-numeric value throws and ends in the login
                    // redirect.
                    var parsedCod = Convert.ToDouble(EncryptUtils.Decrypt(queryString["hb"]));
                    empresa.SetEntityId(parsedCod);
                    empresa.MakeLoaded();

                    var empresaAcessoVW = new UsuarioAcessoEmpresaVO();
                    // Loads the access row that joins this user to this company, projecting the
                    // company's contract, trade name and CPF/CNPJ. Later code reads these from
                    // empresa: the header label, the contract check and the serial lookup.
                    var list = empresaAcessoVW.GetAll(ExpressionList.New(() => empresaAcessoVW.Empresa.Id,
                        () => empresaAcessoVW.Empresa.Contrato,
                        () => empresaAcessoVW.Empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                        () => empresaAcessoVW.Empresa.PessoaJuridica.Pessoa.CpfCnpj),
                        DetachedCriteria.New(() => empresaAcessoVW.Usuario.Id == usuario.Id,
                                             () => empresaAcessoVW.Empresa.Id == empresa.Id));
                    // Exactly one access row is required. Zero rows means no access, and more than
                    // one row is rejected the same way, with the same message.
                    if (list.Count != 1)
                        throw new InvalidOperationException($"Este usuário não possui acesso a empresa {empresa.Id:0}.");

                    // Swaps the id-only instance for the company loaded through the access row and
                    // stores it as the session company before the base page load runs.
                    empresa = list.FirstOrDefault().Empresa;
                    SisUtils.SetSessionEmpresa(empresa, Page);
                }

                base.Page_Load(sender, e);

                //Configura valores iniciais
                txtEmpresa.SetDataColumn(() => empresa);
                // The search field writes the selected company's description into
                // txtEmpresaDescricao and opens the company registration page for lookups. Its
                // trigger and special-key events use the shared consulta handlers, which are
                // subscribed again on every request.
                txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
                txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
                txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Once a company is picked, focus moves to btnTrocar. The Enter-key script
                // registered below lets the keyboard path finish the switch.
                txtEmpresa.NextComponentFocus = btnTrocar;


                // One access-row instance serves both button lookups below; each GetAll builds its
                // own criteria from the lambdas.
                UsuarioAcessoMenuVO usuarioAcessoMenuVO = new UsuarioAcessoMenuVO();
                // Calculadora Html

                var acessoCalculadoraHtml = usuarioAcessoMenuVO.GetAll(ExpressionList.New(() => usuarioAcessoMenuVO.Menu.Id,
                                    () => usuarioAcessoMenuVO.Permissao),
                                    DetachedCriteria.New(() => usuarioAcessoMenuVO.Menu.Id == 437,
                                                         () => usuarioAcessoMenuVO.Usuario.Id == usuario.Id)).FirstOrDefault();

                // The calculator button appears whenever any access row exists for menu 437.
                // Permissao is projected but not tested here, so a row with Permissao false still
                // shows the button.
                if (acessoCalculadoraHtml != null)
                    btnCalculadoraHtml.Visible = true;

                // Envio Email
                var acessoEnvioEmail = usuarioAcessoMenuVO.GetAll(ExpressionList.New(() => usuarioAcessoMenuVO.Menu.Id,
                                    () => usuarioAcessoMenuVO.Permissao),
                                    DetachedCriteria.New(() => usuarioAcessoMenuVO.Menu.Id == 450,
                                                         () => usuarioAcessoMenuVO.Usuario.Id == usuario.Id)).FirstOrDefault();

                // Same rule for menu 450 and the e-mail button: row presence alone decides
                // visibility.
                if (acessoEnvioEmail != null)
                    btnEnvioEmail.Visible = true;

                // Client handler strings are appended with +=, and this block builds them once on
                // the initial render.
                if (!IsPostBack)
                {
                    // When the version check on the executing assembly fails, Page_Load returns
                    // here. Menus, favorites, the Home tab, the contract check and the menu
                    // styling are then all skipped.
                    if (!SisUtils.CheckVersionPrincipal(Assembly.GetExecutingAssembly(), Page))
                    {
                        return;
                    }

                    //Calculadora Html
                    var urlCalc = Page.Request.Url.Scheme + "://" + Page.Request.Url.Authority + Page.ResolveUrl(@"Calculadora/calculadora.html");
                    var urlCalcJuros = Page.Request.Url.Scheme + "://" + Page.Request.Url.Authority + Page.ResolveUrl(@"Calculadora/FrmCalculadoraJuros.aspx");
                    var urlCalcDias = Page.Request.Url.Scheme + "://" + Page.Request.Url.Authority + Page.ResolveUrl(@"Calculadora/FrmCalculadoraDias.aspx");
                    // The three calculator URLs are passed to the client function showWindowCalc
                    // when the button is clicked.
                    btnCalculadoraHtml.Listeners.Click.Handler += $"showWindowCalc('{urlCalc}', '{urlCalcJuros}', '{urlCalcDias}');";

                    // Envio Email
                    var urlEnvEmail = Page.Request.Url.Scheme + "://" + Page.Request.Url.Authority + Page.ResolveUrl(@"../Utilidades/FrmEnvioEmail.aspx");
                    // The e-mail utility opens in a client window through showWindowEmail, with
                    // window id, title, absolute URL, the sizes 740 and 670, and false.
                    btnEnvioEmail.Listeners.Click.Handler += $"showWindowEmail('EnvioEmail', 'Envio de Email', '{urlEnvEmail}', 740, 670, false);";
                }

                // btnTrocar does not block the screen on click; BtnTrocar_Click blocks it itself
                // only when it is about to reload the page.
                btnTrocar.IsBlockScreen = false;
                btnTrocar.DirectEvents.Click.Event += BtnTrocar_Click;

                // The show listener runs its focus call 100 ms after the function menu appears,
                // putting the cursor in txtFuncao.
                menuFuncao.Listeners.Show.Delay = 100;
                menuFuncao.Listeners.Show.Handler += ExtHelper.SetFocus(txtFuncao);
                // Two paths read the same Value parameter. Trigger click opens a function or
                // report directly by its code through TxtFuncao_DirectClick. The search button
                // runs a text search through TxtFuncao_KeyPress.
                txtFuncao.DirectEvents.TriggerClick.Event += TxtFuncao_DirectClick;
                btnPesquisarFuncao.DirectEvents.Click.Event += TxtFuncao_KeyPress;
                btnPesquisarFuncao.IsBlockScreen = false;

                // Evento Click New-Mensagem
                btnNovoAtendimento.DirectClick += this.BtnNovoAtendimento_Click;


                if (!IsPostBack)
                {
                    //Realiza a busca imediata das funções
                    txtFuncao.DirectEvents.TriggerClick.ExtraParams.Add(new Parameter("Value",
                        $"{txtFuncao.ClientID}.getValue()", ParameterMode.Raw));
                    // ParameterMode.Raw makes the client evaluate txtFuncao.getValue() when the
                    // event fires, so the server receives the text typed at that moment rather
                    // than a fixed string.
                    btnPesquisarFuncao.DirectEvents.Click.ExtraParams.Add(new Parameter("Value",
                        $"{txtFuncao.ClientID}.getValue()", ParameterMode.Raw));

                    // Sends the shortcut script that ExtHelper.PrincipalShortcut builds from the
                    // calculator and search buttons.
                    ControlUtils.Call(ExtHelper.PrincipalShortcut(btnCalculadoraHtml, btnPesquisar));

                    // Binds Enter (keyCode 13) on the switch button's DOM element to its Ext click
                    // event, so pressing Enter there posts BtnTrocar_Click like a mouse click.
                    ControlUtils.Call($@"
                        {btnTrocar.ClientID}.el.dom.onkeydown = (e) => {{
                            if (e.keyCode == 13) {{
                                {btnTrocar.ClientID}.fireEvent('click');
                            }}
                        }};
                    ");

                    //Configura o click do botão trocar                        
                    btnTrocar.DirectEvents.Click.ExtraParams.Add(new Parameter(txtEmpresa.ID, $"{txtEmpresa.ClientID}.Entity.DefaultId", ParameterMode.Raw));

                    var usuarioAcessoNovoAtendimento = new UsuarioAcessoMenuVO();
                    // The new-service button needs an access row for menu 402; Permissao is not
                    // part of this criteria.
                    usuarioAcessoNovoAtendimento = usuarioAcessoNovoAtendimento.GetEntityByCriteria<UsuarioAcessoMenuVO>(ExpressionList.New(
                        () => usuarioAcessoNovoAtendimento.Menu.Id),
                        DetachedCriteria.New(() => usuarioAcessoNovoAtendimento.Menu.Id == 402,
                                             () => usuarioAcessoNovoAtendimento.Usuario.Id == usuario.Id));
                    if (usuarioAcessoNovoAtendimento != null)
                    {
                        btnNovoAtendimento.Show();
                    }

                    // Stores the document body in the global ExtBody for use by client scripts.
                    ControlUtils.Call(@"ExtBody = Ext.getBody();");
                    // Assigns the key-up handler with =, replacing any earlier text. funcaoKeyUp
                    // receives both search buttons as arguments.
                    this.txtFuncao.Listeners.KeyUp.Handler = $"funcaoKeyUp(e, {this.btnPesquisarFuncao.ClientID}, {this.btnPesquisar.ClientID});";

                    // The label reads like "12 - Trade Name". ConvertibleUtils.ToInteger turns the
                    // double id into an integer so no decimals are printed.
                    lbEmpresaNome.Text = string.Format("{0} - {1}",  ConvertibleUtils.ToInteger(empresa.Id), empresa.PessoaJuridica.Pessoa.ApelidoFantasia);

                    //Configura título da página
                    usuario = usuario.FillEntity<UsuarioVO>(ExpressionList.New(() => usuario.Nome,
                                                                               () => usuario.Login));

                    // FillEntity reloads only Nome and Login. Login is also needed below to
                    // compute the intervention key.
                    lbUsuarioSaudacao.Text = usuario.Nome;

                    //Preenche o manu principal
                    ConfigureMenuPrincipal();

                    //Preenche os favoritos
                    ConfigureFavoritos();

                    //Cria automaticamente a tab Home
                    var tabPage = new PPanel
                    {
                        ID = "idHome",
                        Title = "Início",
                        Closable = false,
                        AutoLoad =
                        {
                            Url = "FrmHome.aspx",
                            Mode = LoadMode.Merge,
                            MaskMsg = "Carregando informações iniciais...",
                            ShowMask = false
                        },
                        Padding = 0,
                    };
                    // The Home tab cannot be closed and merges FrmHome.aspx into the panel without
                    // showing its loading mask.
                    tabPanelPrincipal.Add(tabPage);

                    // Carrega Menu-Atendimento Mesa
                    UsuarioAcessoMenuVO usuarioAcessoAtendimentoMesa = new UsuarioAcessoMenuVO();
                    usuarioAcessoAtendimentoMesa = usuarioAcessoAtendimentoMesa.GetAll(ExpressionList.New(
                        () => usuarioAcessoAtendimentoMesa.Menu.Id),
                        DetachedCriteria.New(() => usuarioAcessoAtendimentoMesa.Menu.Id == 391,
                                             () => usuarioAcessoAtendimentoMesa.Usuario.Id == usuario.Id)).FirstOrDefault();
                    // The Mesa button needs both an access row for menu 391 and the text
                    // "Restaurante" in the company's module list from
                    // Repository.ModulosPorEmpresa, looked up by the company's PrimaryKey.
                    if (usuarioAcessoAtendimentoMesa != null && Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Restaurante"))
                    {
                        btnAtendimentoMesa.Show();
                    }

                    if (PageUtils.GetUsuarioLogado(this.Page) != null)
                    {
                        // GereciadorTasks reads the session user again and sets up notification
                        // buttons and polling.
                        GereciadorTasks();
                    }

                    var hardDriveSerial = ContratoCalsalioBusiness.GetHardDriveSerialVeltatec(empresa.PessoaJuridica.Pessoa.CpfCnpj);
                    // The serial returned for the company's CPF/CNPJ decides whether contract
                    // checks apply. For the two listed values the whole check is skipped. For any
                    // other value the contract must pass unless the intervention key matches.
                    if (hardDriveSerial != "10552364000138" && 
                        hardDriveSerial != "04360535000124")
                    {
                        var chaveIntervensao = Page.Request.QueryString["Inv"];
                        // When a debugger is attached and debug is configured, the expected key is
                        // generated here, so the comparison below matches and the contract checks
                        // are skipped on such runs.
                        if (Debugger.IsAttached && WebConfigUtils.IsDebug)
                            chaveIntervensao = EncryptUtils.EncryptMd5(usuario.Login + DateTime.Now.Date.ToShortDateString());

                        // The expected key is the MD5 of the login followed by today's short date
                        // string. It only matches for this login on the current server day, and
                        // the date text follows the server culture, for example "ana" plus
                        // "05/03/2024" under dd/MM/yyyy.
                        if (chaveIntervensao != EncryptUtils.EncryptMd5(usuario.Login + DateTime.Now.Date.ToShortDateString()))
                        {
                            //verificando status do contrato
                            ContratoCalsalioBusiness.CheckContrato(empresa);

                            // CheckContrato runs before IsLiberado is queried. When the company is
                            // not released, the session and cookies are cleared and the exception
                            // is thrown. The outer catch then shows the message and opens the
                            // login page.
                            var liberacao = ContratoCalsalioBusiness.IsLiberado(empresa);
                            //se não estiver liberado realiza logout
                            if (!liberacao.IsLiberado)
                            {
                                Session.Abandon();
                                SisUtils.ClearCookies(Page);
                                throw new InvalidOperationException("Sistema bloqueado.");
                            }
                        }
                        else
                        {
                            // A matching key skips both contract calls and marks the header with
                            // the intervention label instead.
                            lbIntervensao.Text = @"INTERVENSÃO";
                        }
                    }

                    // Publishes the tab panel's client id under the name tabPrincipal through
                    // ExtHelper.AddToTopVariable.
                    ControlUtils.Call(ExtHelper.AddToTopVariable("tabPrincipal", tabPanelPrincipal.ClientID));

                    // The prompt needs both the company module and the user preference. The Yes/No
                    // answer is sent back as a bool to the DirectMethod
                    // AbrirImpressorEtiquetaInstantanea.
                    if (ModuloBusiness.HasModulo(empresa, "EtiquetaInstantanea"))
                    {
                        if (PreferenciaUsuarioEstoqueBusiness.IsUtilizarEtiquetaInstantanea(PageUtils.GetEmpresaLogada(Page), usuario))
                        {
                            MessageUtils.ConfirmYesNo("Etiqueta Instantânea", "Deseja abrir a Etiqueta Instantânea?", AbrirImpressorEtiquetaInstantanea, MessageBox.Icon.QUESTION);
                        }
                    }

                    //Verifica se o usuário tem permissão de abrir a janela automática da registradora ao logar
                    if (PreferenciaUsuarioAtendimentoBusiness.IsAbrirRegistradoraAoLogar(PageUtils.GetEmpresaLogada(Page), usuario))
                    {
                        // The open and close register checks are independent, so both prompts can
                        // be queued in the same load when both preferences are set.
                        AbrirRegistradoraAoLogar(usuario);
                    }

                    //Verifica se o usuário tem permissão de abrir a janela automática para encerrar registradora aberta em dia diferente do atual ao logar
                    if (PreferenciaUsuarioAtendimentoBusiness.IsEncerrarRegistradoraAoLogarDiaDiferente(PageUtils.GetEmpresaLogada(Page), usuario))
                    {
                        EncerrarRegistradoraAoLogar(usuario);
                    }
                }

                //Evento clique do menu logout
                this.btnLogout.DirectEvents.Click.ExtraParams.Add(new Parameter("ConfirmaLogout", $"confirmaLogout()", ParameterMode.Raw));

                //Register para interface do menu com mouser over e out
                if (!IsPostBack)
                {
                    // Must run after ConfigureMenuPrincipal and ConfigureFavoritos, because
                    // ConfigureMenuJSInterface reads each button's primary menu, and those methods
                    // are what add menus to btnIniciar and btnFavoritos.
                    ConfigureAllMenuJSInterface();
                }
            }
            catch (Exception ex)
            {
                // Every failure during setup ends here. The message is shown, the session and
                // cookies are cleared and the top window is sent to login; the exception is not
                // rethrown.
                ControlUtils.ShowApplicationError(ex.Message);

                OpenLogin();
            }
        }

        #region Private Methods

        /// <summary>
        /// Applies the focus styling to the four header buttons that own drop-down menus.
        /// </summary>
        private void ConfigureAllMenuJSInterface()
        {
            ConfigureMenuJSInterface(btnIniciar);
            ConfigureMenuJSInterface(btnPesquisar);
            ConfigureMenuJSInterface(btnFavoritos);
            ConfigureMenuJSInterface(btnTrocarEmpresa);
        }

        private static void ConfigureMenuJSInterface(Button button)
        {
            // Casts the button's first menu to Ext.Net.Menu. The Show and Hide handlers add and
            // remove the menu-focus CSS class on the button, so the button looks pressed while its
            // menu is open.
            var menuBtnPesquisar = (Menu)button.Menu.Primary;
            menuBtnPesquisar.Listeners.Show.Handler += $"{button.ClientID}.addClass('menu-focus');";
            menuBtnPesquisar.Listeners.Hide.Handler += $"{button.ClientID}.removeClass('menu-focus');";
        }

        private void BtnNovoAtendimento_Click(object sender, DirectEventArgs e)
        {
            // Opens a new service tab in the main tab panel for the session user through
            // AtendimentoUtils, passing the panel's client id.
            AtendimentoUtils.AbrirAbaNovoAtendimento(Page, PageUtils.GetUsuarioLogado(Page), $"{tabPanelPrincipal.ClientID}");
        }

        /// <summary>
        /// Opens a function by the code typed in txtFuncao. Digits only are read as a menu id, and
        /// R followed by digits as a report id. Any other text, a code without an access row, or a
        /// menu without a page all end in the "inexistente ou não autorizada" message.
        /// </summary>
        protected void TxtFuncao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Upper-casing lets "r15" match the report pattern the same way "R15" does. Empty
                // text returns without clearing the field or showing any message.
                var menuValue = e.ExtraParams["Value"].ToUpper();
                if (StringUtils.IsEmpty(menuValue))
                    return;

                var open = false;
                var usuario = PageUtils.GetUsuarioLogado(Page);

                //Busca Função
                if (Regex.IsMatch(menuValue, @"^\d+$"))
                {
                    // Example: "215" becomes menu id 215.0. Access is looked up for this user and
                    // that menu with no Permissao filter, so any existing row counts.
                    var menuId = Convert.ToDouble(menuValue);
                    var menuAcessoVO = new UsuarioAcessoMenuVO();
                    menuAcessoVO = menuAcessoVO.GetEntityByCriteria<UsuarioAcessoMenuVO>(
                        new Expression<Func<bool>>[]
                        {
                            () => menuAcessoVO.Menu.Id == menuId,
                            () => menuAcessoVO.Usuario.Id == usuario.Id
                        });

                    if (menuAcessoVO != null)
                    {
                        var menuVO = menuAcessoVO.Menu;
                        // Only menus with a page and a non-empty URL open a tab; otherwise open
                        // stays false and the message is shown.
                        if (menuVO.Page != null && !String.IsNullOrEmpty(menuVO.Page.Url))
                        {
                            ControlUtils.Call(ControlUtils.ConfigureScriptAddTabByIdOnTabPanelPrincipal(Page.Request,
                                menuVO, tabPanelPrincipal.ClientID));
                            open = true;
                        }
                    }
                }
                else if (Regex.IsMatch(menuValue, @"^R\d+$")) //Busca Relatório
                {
                    // RightBut with 1 removes the single leading R that the pattern guarantees, so
                    // "R15" gives report id 15.
                    var relatorioId = Convert.ToDouble(StringUtils.RightBut(menuValue, 1));

                    var relatorioAcessoVO = new UsuarioAcessoRelatorioVO();
                    relatorioAcessoVO = relatorioAcessoVO.GetEntityByCriteria<UsuarioAcessoRelatorioVO>(
                        ExpressionList.New(() => relatorioAcessoVO.Relatorio.Id,
                                           () => relatorioAcessoVO.Relatorio.Titulo),
                        DetachedCriteria.New(new Expression<Func<bool>>[]
                        {
                            () => relatorioAcessoVO.Relatorio.Id == relatorioId,
                            () => relatorioAcessoVO.Usuario.Id == usuario.Id
                        }));

                    if (relatorioAcessoVO != null)
                    {
                        var relatorioVO = relatorioAcessoVO.Relatorio;
                        // The tab id is "R" plus the id's text, and the same id is passed as
                        // ReportId to FrmLoadReport.aspx. Favorites and the start menu build
                        // report tabs the same way.
                        ControlUtils.Call(ControlUtils.ConfigureScriptAddTabRelatorio(
                            Page.Request, "R" + relatorioVO.Id.ToString(),
                            relatorioVO.Titulo,
                            $"~/Relatorios/FrmLoadReport.aspx?ReportId={relatorioId}",
                            tabPanelPrincipal.ClientID));

                        open = true;
                    }
                }

                //Limpa o campo para nova consulta
                this.txtFuncao.Text = "";
                // The field is cleared and the function menu hidden whether or not anything
                // opened, ready for the next code.
                this.menuFuncao.Hidden = true;

                if (!open)
                {
                    ControlUtils.ShowMessageBox("Função inexistente ou não autorizada.");
                }
            }
            catch (Exception ex)
            {
               // Errors are shown as an application error without logging out, unlike the failures
               // handled in Page_Load.
               ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Handles the search button click. It clears the results of an earlier search from
        /// btnPesquisar's menu, then asks the client to run BuscaFuncao with the typed text.
        /// </summary>
        private void TxtFuncao_KeyPress(object sender, DirectEventArgs e)
        {
            try
            {
                if (e.ExtraParams["key"] != null)
                {
                    var key = e.ExtraParams["key"];
                    // An event that posts key 13 (Enter) returns here before anything is cleared
                    // or searched.
                    if (key == "13")
                        return;
                }

                // The client loop destroys the item at index 1 until only one item is left. This
                // keeps the first menu item and removes results from the previous search so they
                // do not pile up.
                ControlUtils.Call($@"
                while ({btnPesquisar.ClientID}.menu.items.length != 1) {{
                        Ext.net.ResourceMgr.destroyCmp({btnPesquisar.ClientID}.menu.items.get(1).id);
                }}");

                var value = e.ExtraParams["Value"];
                
                // Empty text stops after the old results are cleared, leaving only the first item.
                if (StringUtils.IsEmpty(value))
                    return;

                // JavaScriptStringEncode escapes quotes and backslashes, so the typed text can sit
                // inside the single-quoted argument of BuscaFuncao.
                ControlUtils.Call($"BuscaFuncao('{HttpUtility.JavaScriptStringEncode(value)}');");

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Decides which notification buttons this user gets and starts one client polling loop if
        /// any are enabled. msgObjetoJS collects one tag per enabled kind in a fixed order, for
        /// example "msg-not-" when messages and notifications are allowed. The tags are sent as lib
        /// to the notification handler.
        /// </summary>
        private void GereciadorTasks()
        {
            var usuario = PageUtils.GetUsuarioLogado(Page);
            var msgObjetoJS = "";

            bool temObjetoNotificacao = false;

            //Verifica se o usuario tem aceeso as mensagens
            UsuarioAcessoMenuVO usuarioAcessoMenuVO = new UsuarioAcessoMenuVO();
            usuarioAcessoMenuVO = usuarioAcessoMenuVO.GetAll(
                                ExpressionList.New(() => usuarioAcessoMenuVO.Menu.Id,
                                () => usuarioAcessoMenuVO.Permissao),
                                DetachedCriteria.New(() => usuarioAcessoMenuVO.Menu.Id == 252,
                                                     () => usuarioAcessoMenuVO.Usuario.Id == usuario.Id)).FirstOrDefault();

            // Unlike the button checks in Page_Load, these buttons need Permissao true on the
            // access row, not just its presence.
            if (usuarioAcessoMenuVO != null && usuarioAcessoMenuVO.Permissao)
            {
                btnMensagem.Visible = true;
                msgObjetoJS += "msg-";
                temObjetoNotificacao = true;
            }

            //Verifica se o usuario tem acesso as notificações
            usuarioAcessoMenuVO = new UsuarioAcessoMenuVO();
            usuarioAcessoMenuVO = usuarioAcessoMenuVO.GetAll(
                                ExpressionList.New(() => usuarioAcessoMenuVO.Menu.Id,
                                () => usuarioAcessoMenuVO.Permissao),
                                DetachedCriteria.New(() => usuarioAcessoMenuVO.Menu.Id == 258,
                                                     () => usuarioAcessoMenuVO.Usuario.Id == usuario.Id)).FirstOrDefault();

            if (usuarioAcessoMenuVO != null && usuarioAcessoMenuVO.Permissao)
            {
                btnNotificacao.Visible = true;
                msgObjetoJS += "not-";
                temObjetoNotificacao = true;
            }

            //Verifica se o usuario tem acess as notificações de supevisão
            SupervisorOperacionalVO supervisorOperacionalVO = new SupervisorOperacionalVO();
            // Supervision notifications need two things: a supervisor record for the user here,
            // and Permissao on menu 212 below.
            supervisorOperacionalVO = supervisorOperacionalVO.GetAll(ExpressionList.New(
                                           () => supervisorOperacionalVO.Usuario.Id),
                                           DetachedCriteria.New(() => supervisorOperacionalVO.Usuario.Id == usuario.Id)).FirstOrDefault();

            usuarioAcessoMenuVO = new UsuarioAcessoMenuVO();
            usuarioAcessoMenuVO = usuarioAcessoMenuVO.GetAll(
                                ExpressionList.New(() => usuarioAcessoMenuVO.Menu.Id,
                                () => usuarioAcessoMenuVO.Permissao),
                                DetachedCriteria.New(() => usuarioAcessoMenuVO.Menu.Id == 212,
                                                     () => usuarioAcessoMenuVO.Usuario.Id == usuario.Id)).FirstOrDefault();

            if (supervisorOperacionalVO != null && usuarioAcessoMenuVO != null && usuarioAcessoMenuVO.Permissao)
            {
                btnNotificacaoSupervicao.Visible = true;
                msgObjetoJS += "sup-";
                temObjetoNotificacao = true;
            }


            // With no enabled kind, no script is sent and no polling happens.
            if (temObjetoNotificacao)
            {
                // Kept as the text "true" or "false" because it is pasted into the script as a
                // JavaScript boolean literal.
                var hasNotificacaoSonora = "false";
                if (PreferenciaUsuarioCadastroBusiness.HasNotificacaoSonoraTelaPrincipal(PageUtils.GetEmpresaLogada(Page), usuario))
                {
                    hasNotificacaoSonora = "true";
                }
                    
                //Validando chamada para script de notificação
                string notificacaoJs = $@"            
            var hasNotificacaoSonora = {hasNotificacaoSonora};
            
            function playSound(){{
                if(hasNotificacaoSonora){{
                    document.getElementById('notificationSound').innerHTML=""<audio autoplay='autoplay'><source src='../Sounds/notification-pop.mp3' type='audio/mp3' /></audio>"";
                }}
            }};

            function ContUpdade () {{
                var xmlhttp = new XMLHttpRequest();
                
                var bubbleStyle = 'display: block; position: absolute; background: #FA3E3E; color: #FFF; font-size: 11px; font-weight: bold; font-family: Roboto; padding: 2px 4px; margin: -8px 0 0 25px; border-radius: 50%; -moz-border-radius: 50%; -webkit-border-radius: 50%; z-index: 1; top: 15px; right: 5px;';

                xmlhttp.onreadystatechange = function () {{
                    if (xmlhttp.readyState == 4 && xmlhttp.status == 200) {{
                        var array = xmlhttp.responseText.split(',');
                        if(document.getElementById('{btnNotificacao.ClientID}')) {{
                            var bubble =  $('#chat-bubble');
                            if (bubble.length == 0) {{
                                $('#{btnNotificacao.ClientID}').prepend(""<span id='chat-bubble' style='"" + bubbleStyle + ""'>"" + array[0] + ""</span>"");
                                bubble =  $('#chat-bubble');
                            }}

                            if (array[0] > 0) {{
                                if(bubble.text() != array[0]){{
                                    bubble.text(array[0]);
                                    bubble.show();
                                    playSound();
                                }}
                            }} else {{
                                bubble.hide();
                            }}
                        }}

                        if (document.getElementById('{btnMensagem.ClientID}')) {{
                            var bubble =  $('#notificacao-bubble');
                            if (bubble.length == 0) {{
                                $('#{btnMensagem.ClientID}').prepend(""<span id='notificacao-bubble' style='"" + bubbleStyle + ""'>"" + array[1] + ""</span>"");
                                bubble =  $('#notificacao-bubble');
                            }}

                            if (array[1] > 0) {{
                                if(bubble.text() != array[1]){{
                                    bubble.text(array[1]);
                                    bubble.show();
                                    playSound();
                                }}
                            }} else {{
                                bubble.hide();
                            }}
                        }}
                        if (document.getElementById('{btnNotificacaoSupervicao.ClientID}')) {{
                            var bubble =  $('#supervisao-bubble');
                            if (bubble.length == 0) {{
                                $('#{btnNotificacaoSupervicao.ClientID}').prepend(""<span id='supervisao-bubble' style='"" + bubbleStyle + ""'>"" + array[2] + ""</span>"");
                                bubble =  $('#supervisao-bubble');
                            }}

                            if (array[2] > 0) {{
                                if(bubble.text() != array[2]){{
                                    bubble.text(array[2]);
                                    bubble.show();
                                    playSound();
                                }}
                            }} else {{
                                bubble.hide();
                            }}
                        }}
                    }}
                }};
                xmlhttp.open('POST', '../Util/Notificacao/NotificacaoHandler.ashx?us={PageUtils.GetUsuarioLogado(Page).Id}&lib={msgObjetoJS}', true);
                xmlhttp.send();

               setTimeout(ContUpdade, 10000);
            }};
            
            ContUpdade();";

                // The script posts to NotificacaoHandler.ashx with the user id and tags, then
                // re-arms itself with setTimeout every 10 seconds whatever the reply. The reply is
                // split on commas in the order [notifications, messages, supervision]. Each bubble
                // is created on the first reply. It plays the sound only when its count changes to
                // a positive value, and is hidden at zero. Buttons left invisible are not in the
                // DOM, so their bubbles are skipped.
                ControlUtils.Call(notificacaoJs);
            }
        }

        
        /// <summary>
        /// Re-checks access when clicked. Menu 252's page opens as a tab only if the user still has
        /// Permissao and the page has a URL; otherwise the click does nothing.
        /// </summary>
        protected void btnMensagem_DirectClick(object sender, DirectEventArgs e)
        {
            var usuario = PageUtils.GetUsuarioLogado(Page);

            var usuarioAcessoMenuVO = new UsuarioAcessoMenuVO();
            // Projects the menu fields that ConfigureScriptAddTabByIdOnTabPanelPrincipal reads to
            // build the tab: id, level, query string, description, page URL, page id and tab
            // title.
            usuarioAcessoMenuVO = usuarioAcessoMenuVO.GetEntityByCriteria<UsuarioAcessoMenuVO>(
                ExpressionList.New(() => usuarioAcessoMenuVO.Menu.Id,
                                   () => usuarioAcessoMenuVO.Permissao,
                                   () => usuarioAcessoMenuVO.Menu.Nivel,
                                   () => usuarioAcessoMenuVO.Menu.QueryString,
                                   () => usuarioAcessoMenuVO.Menu.Descricao,
                                   () => usuarioAcessoMenuVO.Menu.Page.Url,
                                   () => usuarioAcessoMenuVO.Menu.Page.Id,
                                   () => usuarioAcessoMenuVO.Menu.Page.TituloAba
                                   ),
                DetachedCriteria.New(new Expression<Func<bool>>[]
                {
                                () => usuarioAcessoMenuVO.Menu.Id == 252,
                                () => usuarioAcessoMenuVO.Usuario.Id == usuario.Id
                }));

            if (usuarioAcessoMenuVO != null && usuarioAcessoMenuVO.Permissao)
            {
                var menuVO = usuarioAcessoMenuVO.Menu;
                if (menuVO.Page != null && !String.IsNullOrEmpty(menuVO.Page.Url))
                {
                    ControlUtils.Call(ControlUtils.ConfigureScriptAddTabByIdOnTabPanelPrincipal(Page.Request, menuVO, tabPanelPrincipal.ClientID));
                }
            }
        }

        /// <summary>
        /// Same click rule as the message button, for menu 258.
        /// </summary>
        protected void btnNotificacao_DirectClick(object sender, DirectEventArgs e)
        {
            var usuario = PageUtils.GetUsuarioLogado(Page);

            var usuarioAcessoMenuVO = new UsuarioAcessoMenuVO();
            usuarioAcessoMenuVO = usuarioAcessoMenuVO.GetEntityByCriteria<UsuarioAcessoMenuVO>(
                ExpressionList.New(() => usuarioAcessoMenuVO.Menu.Id,
                                   () => usuarioAcessoMenuVO.Permissao,
                                   () => usuarioAcessoMenuVO.Menu.Nivel,
                                   () => usuarioAcessoMenuVO.Menu.QueryString,
                                   () => usuarioAcessoMenuVO.Menu.Descricao,
                                   () => usuarioAcessoMenuVO.Menu.Page.Url,
                                   () => usuarioAcessoMenuVO.Menu.Page.Id,
                                   () => usuarioAcessoMenuVO.Menu.Page.TituloAba
                                   ),
                DetachedCriteria.New(new Expression<Func<bool>>[]
                {
                                () => usuarioAcessoMenuVO.Menu.Id == 258,
                                () => usuarioAcessoMenuVO.Usuario.Id == usuario.Id
                }));

            if (usuarioAcessoMenuVO != null && usuarioAcessoMenuVO.Permissao)
            {
                var menuVO = usuarioAcessoMenuVO.Menu;
                if (menuVO.Page != null && !String.IsNullOrEmpty(menuVO.Page.Url))
                {
                    ControlUtils.Call(ControlUtils.ConfigureScriptAddTabByIdOnTabPanelPrincipal(Page.Request, menuVO, tabPanelPrincipal.ClientID));
                }
            }
        }

        /// <summary>
        /// Same click rule, for menu 212; unlike the polling setup, it does not look for a
        /// supervisor record.
        /// </summary>
        protected void btnNotificacaoSupervicao_DirectClick(object sender, DirectEventArgs e)
        {
            var usuario = PageUtils.GetUsuarioLogado(Page);

            var usuarioAcessoMenuVO = new UsuarioAcessoMenuVO();
            usuarioAcessoMenuVO = usuarioAcessoMenuVO.GetEntityByCriteria<UsuarioAcessoMenuVO>(
                ExpressionList.New(() => usuarioAcessoMenuVO.Menu.Id,
                                   () => usuarioAcessoMenuVO.Permissao,
                                   () => usuarioAcessoMenuVO.Menu.Nivel,
                                   () => usuarioAcessoMenuVO.Menu.QueryString,
                                   () => usuarioAcessoMenuVO.Menu.Descricao,
                                   () => usuarioAcessoMenuVO.Menu.Page.Url,
                                   () => usuarioAcessoMenuVO.Menu.Page.Id,
                                   () => usuarioAcessoMenuVO.Menu.Page.TituloAba
                                   ),
                DetachedCriteria.New(new Expression<Func<bool>>[]
                {
                                () => usuarioAcessoMenuVO.Menu.Id == 212,
                                () => usuarioAcessoMenuVO.Usuario.Id == usuario.Id
                }));

            if (usuarioAcessoMenuVO != null && usuarioAcessoMenuVO.Permissao)
            {
                var menuVO = usuarioAcessoMenuVO.Menu;
                if (menuVO.Page != null && !String.IsNullOrEmpty(menuVO.Page.Url))
                {
                    ControlUtils.Call(ControlUtils.ConfigureScriptAddTabByIdOnTabPanelPrincipal(Page.Request, menuVO, tabPanelPrincipal.ClientID));
                }
            }
        }

        /// <summary>
        /// Same access rule for menu 391, but the page opens in a new browser window instead of a
        /// tab.
        /// </summary>
        protected void btnAtendimentoMesa_DirectClick(object sender, DirectEventArgs e)
        {
            var usuario = PageUtils.GetUsuarioLogado(Page);

            var usuarioAcessoMenuVO = new UsuarioAcessoMenuVO();
            usuarioAcessoMenuVO = usuarioAcessoMenuVO.GetEntityByCriteria<UsuarioAcessoMenuVO>(
                ExpressionList.New(() => usuarioAcessoMenuVO.Menu.Id,
                                   () => usuarioAcessoMenuVO.Permissao,
                                   () => usuarioAcessoMenuVO.Menu.Nivel,
                                   () => usuarioAcessoMenuVO.Menu.QueryString,
                                   () => usuarioAcessoMenuVO.Menu.Descricao,
                                   () => usuarioAcessoMenuVO.Menu.Page.Url,
                                   () => usuarioAcessoMenuVO.Menu.Page.Id,
                                   () => usuarioAcessoMenuVO.Menu.Page.TituloAba
                                   ),
                DetachedCriteria.New(new Expression<Func<bool>>[]
                {
                    () => usuarioAcessoMenuVO.Menu.Id == 391,
                    () => usuarioAcessoMenuVO.Usuario.Id == usuario.Id
                }));

            if (usuarioAcessoMenuVO != null && usuarioAcessoMenuVO.Permissao)
            {
                var menuVO = usuarioAcessoMenuVO?.Menu;
                if (menuVO.Page != null && !String.IsNullOrEmpty(menuVO.Page.Url))
                {
                    // window.open needs an absolute URL, so scheme and authority are joined to the
                    // application-resolved page URL.
                    var url = Request.Url.Scheme + "://" + Request.Url.Authority + ResolveUrl(menuVO.Page.Url);
                    ControlUtils.Call(string.Format(@"window.open('{0}', '_blank');", url));
                }
            }
        }

        /// <summary>
        /// Fills the favorites drop-down with at most ten menus ordered by Contador, highest first.
        /// It keeps only menus the user still holds with Permissao, then lets
        /// ConfigureFavoritosRelatorio append report favorites to the same menu.
        /// </summary>
        private void ConfigureFavoritos()
        {
            var usuario = PageUtils.GetUsuarioLogado(Page);

            //Realiza a consulta
            FavoritoVO favoritoVO = new FavoritoVO();
            List<FavoritoVO> favoritoVOs;
            
            // The paged query (offset 0, ten rows) runs on its own entity manager, which the using
            // block disposes once the list is read.
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                favoritoVOs = manager.Query(
                               favoritoVO,
                               ExpressionList.New(() => favoritoVO.Menu.Id,
                                                  () => favoritoVO.Menu.Nivel,
                                                  () => favoritoVO.Menu.QueryString,
                                                  () => favoritoVO.Menu.Descricao,
                                                  () => favoritoVO.Menu.Page.Url,
                                                  () => favoritoVO.Menu.Page.Id,
                                                  () => favoritoVO.Menu.Page.TituloAba
                                                  ),
                               DetachedCriteria.New(() => favoritoVO.Usuario.Id == usuario.Id),
                               OrderByDesc.New(() => favoritoVO.Contador),
                                                0, 10).ToList<FavoritoVO>().ToList();
            }

            var menuAcessoVO = new UsuarioAcessoMenuVO();
            // ToDictionary keyed by menu id needs one access row per menu; a second row for the
            // same id would raise ArgumentException.
            var acessoMenus = menuAcessoVO.GetAll(ExpressionList.New(() => menuAcessoVO.Menu.Id),
                                              DetachedCriteria.New(new Expression<Func<bool>>[]
                                              {
                                                        () => menuAcessoVO.Usuario.Id == usuario.Id,
                                                        () => menuAcessoVO.Permissao == true
                                              })).ToDictionary(x => (double)x.Menu.Id, x => x);

            //Cria o menu principal
            var menu = new Menu { ID = "MenuFavoritos" };

            //Caso o usuário tenha opções de favoritos cria os itens
            if (favoritoVOs.Count > 0)
            {
                //Cria os itens dentro do menu
                foreach (var x in favoritoVOs)
                {
                    // Favorites whose menu lost permission are left out without notice, so the
                    // list can show fewer than ten entries, or none.
                    if (acessoMenus.ContainsKey(ConvertibleUtils.ToDouble(x.Menu.Id)))
                    {
                        // Item text reads like "215 - Tab title": {0:0} prints the double id
                        // without decimals, and the tab title is trimmed.
                        menu.Add(new MenuItem
                        {
                            ID = "MenuFavorito" + x.Menu.Id.ToString(),
                            Text = string.Format("{0:0} - {1}", x.Menu.Id, x.Menu.Page.TituloAba.Trim()),
                            Handler = new JFunction(ControlUtils.ConfigureScriptAddTabByIdOnTabPanelPrincipal(Page.Request, 
                                      x.Menu, tabPanelPrincipal.ClientID)).ToScript()
                        });
                    }
                }
            }

            //Cria os menus de relatórios favoritos
            ConfigureFavoritosRelatorio(menu);

            //Cria placeholder de favoritos header
            this.btnFavoritos.Menu.Add(menu);
        }

        /// <summary>
        /// Builds the report part of the favorites. Up to ten report favorites are read by
        /// Contador, highest first, and only reports with Permissao true are kept. They go into a
        /// "Relatórios" submenu appended to the given favorites menu.
        /// </summary>
        private void ConfigureFavoritosRelatorio(Ext.Net.MenuBase menuFavoritos)
        {
            var usuario = PageUtils.GetUsuarioLogado(Page);

            //Realiza a consulta
            FavoritoRelatorioVO favoritoRelatorioVO = new FavoritoRelatorioVO();
            List<FavoritoRelatorioVO> favoritoRelatorioVOs;

            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                favoritoRelatorioVOs = manager.Query(
                               favoritoRelatorioVO,
                               ExpressionList.New(() => favoritoRelatorioVO.Relatorio.Id,
                                                  () => favoritoRelatorioVO.Relatorio.Titulo,
                                                  () => favoritoRelatorioVO.Relatorio.Menu.QueryString,
                                                  () => favoritoRelatorioVO.Relatorio.Menu.Descricao,
                                                  () => favoritoRelatorioVO.Relatorio.Menu.Page.Url,
                                                  () => favoritoRelatorioVO.Relatorio.Menu.Page.Id,
                                                  () => favoritoRelatorioVO.Relatorio.Menu.Page.TituloAba
                                                  ),
                               DetachedCriteria.New(() => favoritoRelatorioVO.Usuario.Id == usuario.Id),
                               OrderByDesc.New(() => favoritoRelatorioVO.Contador),
                                                0, 10).ToList<FavoritoRelatorioVO>().ToList();
            }

            // The Relatórios entry is added only when at least one report favorite exists, even if
            // none of them is still permitted and its submenu ends up empty.
            if (favoritoRelatorioVOs.Count > 0)
            {
                var relatorioAcessoVO = new UsuarioAcessoRelatorioVO();
                var relatoriosAcessos = relatorioAcessoVO.GetAll(ExpressionList.New(() => relatorioAcessoVO.Relatorio.Id),
                                                                 DetachedCriteria.New(new Expression<Func<bool>>[]
                                                                    {
                                                                                () => relatorioAcessoVO.Usuario.Id == usuario.Id,
                                                                                () => relatorioAcessoVO.Permissao == true
                                                                    })).ToDictionary(x => (double)x.Relatorio.Id, x => x);

                // HideOnClick false keeps the favorites menu open when the Relatórios entry is
                // clicked, so its submenu can be used.
                var itemRelatorio = new MenuItem { ID = "menuItemRelatorio", Text = "Relatórios", HideOnClick = false };
                var menu = new Ext.Net.Menu { ID = "MenuFavoritosRelatorio" };

                foreach (var x in favoritoRelatorioVOs)
                {
                    if (relatoriosAcessos.ContainsKey(ConvertibleUtils.ToDouble(x.Relatorio.Id)))
                    {
                        menu.Add(new MenuItem
                        {
                            ID = "MenuFavoritoRelatorio" + x.Relatorio.Id.ToString(),
                            Text = string.Format("R{0:0} - {1}", x.Relatorio.Id, x.Relatorio.Titulo.Trim()),
                            Handler = new JFunction(ControlUtils.ConfigureScriptAddTabRelatorio(Page.Request,
                                "R" + x.Relatorio.Id.ToString(),
                                x.Relatorio.Titulo,
                                $"~/Relatorios/FrmLoadReport.aspx?ReportId={x.Relatorio.Id}",
                                tabPanelPrincipal.ClientID)).ToScript()
                        });
                    }
                }

                itemRelatorio.Menu.Add(menu);
                menuFavoritos.Add(itemRelatorio);
            }
        }

        protected void BtnLogout_DirectClick(object sender, DirectEventArgs e)
        {
            // ConfirmaLogout is the result of the client confirmaLogout(). Convert.ToBoolean
            // accepts "true" or "false" in any case and throws FormatException on other text;
            // anything but true returns without logging out.
            var result = Convert.ToBoolean(e.ExtraParams["ConfirmaLogout"]);

            if (!result) return;

            var usuario = PageUtils.GetUsuarioLogado(Page);

            // With the preference set, logout first goes through the register check, which may ask
            // a question before leaving. Otherwise the user is logged out at once.
            if (PreferenciaUsuarioAtendimentoBusiness.IsEncerrarRegistradoraAoDeslogar(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                EncerrarRegistradoraAoDeslogar(usuario);
            }
            else
            {
                Logout();
            }
        }

        /// <summary>
        /// Exposed as a DirectMethod, so the client can call it back as the "Sair" option of the
        /// three-option register prompt as well as from BtnLogout_DirectClick.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Sistema", ShowMask = true)]
        public void Logout()
        {
            //Limpa a sessão
            Session.Abandon();
            SisUtils.ClearCookies(Page);
            //URL do login, manter em absoluto
            var url = Page.Request.Url.Scheme + "://" + Page.Request.Url.Authority + Page.Request.ApplicationPath.TrimEnd('/') + Page.ResolveUrl(GlobalObjetos.Sistema.LoginUrl);
            Response.Redirect(url);
        }

        /// <summary>
        /// Error path to login. It clears the session and cookies like Logout, but instead of
        /// redirecting the response it sends a script that opens the login page in _top, replacing
        /// the whole window.
        /// </summary>
        private void OpenLogin()
        {
            Session.Abandon();
            SisUtils.ClearCookies(Page);

            ControlUtils.Call($"window.open('{Request.ApplicationPath.TrimEnd('/') + GlobalObjetos.Sistema.LoginUrl}','_top');");
        }

        /// <summary>
        /// Switches the session company in this order: validate the posted id and load the company;
        /// reject the company already in use; check access; save it as the user's default company;
        /// run the contract check unless the intervention key matches; store company and user in
        /// the session; reload this page with the encrypted id. Page_Load then checks the access
        /// again when it reads hb.
        /// </summary>
        protected void BtnTrocar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                //Recupera id da empresa
                var value = e.ExtraParams[txtEmpresa.ID];

                double empresaId = 0;
                // The value comes from txtEmpresa's client Entity.DefaultId; empty or non-numeric
                // text fails here with the invalid-company message.
                if (!Double.TryParse(value, out empresaId))
                {
                    throw new InvalidOperationException("Empresa [" + value + "] inválida.");
                }

                var empresa = new EmpresaVO();
                empresa = empresa.GetEntityByCriteria<EmpresaVO>(
                    ExpressionList.New(() => empresa.PessoaJuridica.Pessoa.Id,
                                       () => empresa.PessoaJuridica.Pessoa.NomeRazao,
                                       () => empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                                       () => empresa.PessoaJuridica.Pessoa.CpfCnpj,
                                       () => empresa.Contrato),
                    DetachedCriteria.New(() => empresa.Id == empresaId)
                    );


                if (empresa == null)
                {
                    throw new InvalidOperationException("Empresa [" + value + "] inválida.");
                }


                var empresaOriginal = PageUtils.GetEmpresaLogada(Page);
                // Choosing the company already in session shows a message and stops without saving
                // or reloading.
                if (empresa.Id == empresaOriginal.Id)
                {
                    ControlUtils.ShowMessageBox("A empresa selecionada é a mesma já logada neste momento.");
                    return;
                }

                var usuario = PageUtils.GetUsuarioLogado(Session);

                var empresaAcessoVO = new UsuarioAcessoEmpresaVO();
                var empresaAcessos = empresaAcessoVO.GetAll(ExpressionList.New(() => empresaAcessoVO.Empresa.Id),
                    DetachedCriteria.New(() => empresaAcessoVO.Usuario.Id == usuario.Id,
                                         () => empresaAcessoVO.Empresa.Id == empresa.Id));
                // Unlike Page_Load, which needs exactly one row, any number of access rows above
                // zero is accepted here.
                if (empresaAcessos.Count == 0)
                {
                    throw new InvalidOperationException($"Este usuário não possui acesso a empresa {empresa.Id:0}.");
                }

                usuario = usuario.FillEntity<UsuarioVO>(ExpressionList.New(() => usuario.Id,
                                                                           () => usuario.Login,
                                                                           () => usuario.Nome));

                //Atualiza qual empresa o usuário vai acessar
                usuario.EmpresaPadrao = empresa;
                // The default company is saved before the contract check. It therefore stays saved
                // even when the switch stops below because the company is not released.
                EntityUtils.SaveSingleOperation(usuario, () => usuario.EmpresaPadrao);

                //Chave de intervensão
                var chaveIntervensao = Page.Request.QueryString["Inv"];
                if (Debugger.IsAttached && WebConfigUtils.IsDebug)
                    chaveIntervensao = EncryptUtils.EncryptMd5(usuario.Login + DateTime.Now.Date.ToShortDateString());

                // Same daily key rule as Page_Load: MD5 of login plus today's short date, with
                // debug runs generating the matching value themselves.
                if (chaveIntervensao != EncryptUtils.EncryptMd5(usuario.Login + DateTime.Now.Date.ToShortDateString()))
                {
                    //verificando status do contrato
                    ContratoCalsalioBusiness.CheckContrato(empresa);

                    var liberacao = ContratoCalsalioBusiness.IsLiberado(empresa);
                    //se não estiver liberado realiza logout
                    if (!liberacao.IsLiberado)
                    {
                        if (!StringUtils.IsEmpty(liberacao.Mensagem))
                            ControlUtils.ShowMessageBox(liberacao.Mensagem);

                        // A company that is not released shows its message, if there is one, and
                        // returns. The session keeps the previous company and the user stays
                        // logged in, unlike the same outcome in Page_Load.
                        return;
                    }
                    else
                    {
                        // A released company may still carry a message, which is shown before the
                        // reload.
                        if (!StringUtils.IsEmpty(liberacao.Mensagem))
                            ControlUtils.ShowMessageBox(liberacao.Mensagem);
                    }
                }

                //Configura os valores da empresa alterada na sessão
                //Valores guardados em cookies
                SisUtils.SetSessionEmpresaUsuario(empresa, usuario, Session);

                //Recarrega a página
                ControlUtils.Call(ExtHelper.BlockScreen());
                // The screen stays blocked until the browser leaves. location.replace loads
                // FrmPrincipal.aspx?hb=<encrypted id> without adding a history entry, so Back does
                // not return to the old company's page.
                ControlUtils.Call($"window.location.replace('FrmPrincipal.aspx?{"hb"}={EncryptUtils.Encrypt(Convert.ToString(empresa.Id))}');");
            }

            #region [ Exception ] 

            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                // Any failure while switching, including an invalid id, no access or a save error,
                // ends the session and opens login.
                OpenLogin();
            }

            #endregion
        }

        /// <summary>
        /// Adds a synthetic "Liberação Safe" menu (id 999, Nivel "999.999") pointing to the release
        /// page. This happens only when the company's module list contains the checked module and
        /// GetActLikeAChampz returns true for the user.
        /// </summary>
        private void ConfigureLiberacaoSafe(List<KeyValuePair<double, MenuVO>> menuDictionary)
        {
            var usuario = PageUtils.GetUsuarioLogado(Page);
            
            //só aparece em modulo contrato Calsalio
            if (Repository.ModulosPorEmpresa[PageUtils.GetEmpresaLogada(Page).PrimaryKey].Contains("Calsalio"))
            {
                //Verifica preferencia do usuário liberação Safe
                var isActLikeAChampz = PreferenciaUsuarioLiberacaoBusiness.GetActLikeAChampz(PageUtils.GetEmpresaLogada(Page), usuario);

                if (!isActLikeAChampz)
                {
                    return;
                }

                //Cria menu liberação Safe, caso tenha as preferencias
                var menuVO = new MenuVO
                {
                    Id = 999,
                    Descricao = "Liberação Safe",
                    IsMenu = true,
                    IsRestringido = false,
                    IsSistema = true,
                    Nivel = "999.999",
                    QueryString = "",
                    Page = Repository.Paginas["~/Sistema/Liberacao/FrmLiberacaoSafe.aspx"]
                };

                // Appended to the end of the list, which was already sorted by Nivel; AddMenu can
                // only attach it if the tree already holds a node for its parent level "999".
                menuDictionary.Add(new KeyValuePair<double, MenuVO>(ConvertibleUtils.ToDouble(menuVO.Id), menuVO));
            }
        }

        /// <summary>
        /// When BI is configured and the company has the "BI" module, each cube the user may use
        /// becomes a synthetic menu under level "011", ordered by cube name. The cube name travels
        /// encrypted in the Cube query value for FrmCubeViewer.aspx.
        /// </summary>
        private void ConfigureCubos(List<KeyValuePair<double, MenuVO>> menuDictionary)
        {
            var usuario = PageUtils.GetUsuarioLogado(Page);

            if (ConfigBI.IsConfigured && Repository.ModulosPorEmpresa[PageUtils.GetEmpresaLogada(Page).PrimaryKey].Contains("BI"))
            {
                var cuboAcessoVO = new UsuarioAcessoCuboVO();
                var cuboAcessos = cuboAcessoVO.GetAll(OrderBy.New(() => cuboAcessoVO.Cubo.Nome), ExpressionList.New(() => cuboAcessoVO.Cubo.Nome),
                                                                 DetachedCriteria.New(new Expression<Func<bool>>[]
                                                                    {
                                                                                () => cuboAcessoVO.Usuario.Id == usuario.Id,
                                                                                () => cuboAcessoVO.Permissao == true
                                                                    }));

                // Ids count from 100000 and levels from 1. Example: the third cube by name gets id
                // 100002 and Nivel "011.003", since {0:000} pads the level to three digits.
                var id = 100000;
                var nivel = 1;

                foreach (var x in cuboAcessos)
                {
                    var menu = new MenuVO
                    {
                        Id = id,
                        Descricao = x.Cubo.Nome,
                        IsMenu = true,
                        IsRestringido = false,
                        IsSistema = false,
                        Nivel = string.Format("011.{0:000}", nivel),
                        QueryString = string.Format("Cube={0}", EncryptUtils.Encrypt(x.Cubo.Nome)),
                        Page = Repository.Paginas["~/Operacoes/BI/FrmCubeViewer.aspx"]
                    };

                    nivel++;
                    id++;

                    // Appended after the Nivel sort, in creation order. That order already runs
                    // "011.001", "011.002" and so on, and the entries need an existing "011" node
                    // to attach to.
                    menuDictionary.Add(new KeyValuePair<double, MenuVO>(ConvertibleUtils.ToDouble(menu.Id), menu));
                }
            }
        }

        #region MenuPrincipal

        /// <summary>
        /// Applies the shared height and scrolling settings, watches for resizes, and returns the
        /// same instance so it can wrap an object initializer.
        /// </summary>
        private static Ext.Net.Menu CreateNewMenu(Ext.Net.Menu menu)
        {
            menu.MaxHeight = MENU_MAX_HEIGHT;
            menu.EnableScrolling = MENU_ENABLE_SCROLLING;
            menu.MonitorResize = true;

            return menu;
        }

        /// <summary>
        /// Builds the start menu from the user's permitted desktop menus plus the synthetic
        /// entries, feeding each one through AddMenu in Nivel order. Permitted reports are then
        /// placed under a "Relatórios" item inside their own menu's node, found through
        /// plainMenuDictionary. The finished tree is attached to btnIniciar, and the company-switch
        /// button is hidden for users with a single company.
        /// </summary>
        private void ConfigureMenuPrincipal()
        {
            try
            {
                var usuario = PageUtils.GetUsuarioLogado(Page);
                var empresaLogada = PageUtils.GetEmpresaLogada(Page);

                //Realiza a consulta
                var menuAcessoVO = new UsuarioAcessoMenuVO();
                // Only menus that are not mobile, not hidden and carry Permissao true; the
                // dictionary is keyed by menu id for Repository.GetMenus.
                var menuAcessos = menuAcessoVO.GetAll(
                    ExpressionList.New(() => menuAcessoVO.Menu.Id,
                                       () => menuAcessoVO.Permissao,
                                       () => menuAcessoVO.Menu.Nivel,
                                       () => menuAcessoVO.Menu.QueryString,
                                       () => menuAcessoVO.Menu.Descricao,
                                       () => menuAcessoVO.Menu.DescricaoAba,
                                       () => menuAcessoVO.Menu.Page.Url,
                                       () => menuAcessoVO.Menu.Page.Id,
                                       () => menuAcessoVO.Menu.Page.TituloAba
                                       ),
                    DetachedCriteria.New(new Expression<Func<bool>>[]
                    {
                                        () => menuAcessoVO.Usuario.Id == usuario.Id,
                                        () => menuAcessoVO.Menu.IsMobile == false,
                                        () => menuAcessoVO.Menu.IsHidden == false,
                                        () => menuAcessoVO.Permissao == true
                    })).ToDictionary(x => (double)x.Menu.Id, x => x);


                //Monta o dicionario ordenando por NIVEL, isso faz com que da pra montar a arvore em 1 único passo
                var menuDictionary = Repository.GetMenus(empresaLogada, menuAcessos).OrderBy(x => x.Value.Nivel).ToList();

                ///Realiza a adição de menus não controlados pelo repository
                ConfigureLiberacaoSafe(menuDictionary);
                ConfigureCubos(menuDictionary);


                //Menu que guarda todas as instancias do MenuDictionary, sendo controlado por chaves
                var plainMenuDictionary = new Dictionary<string, MenuDictionaryItem>();

                //Raiz da árvore
                var Tree = new MenuDictionary();
                // Root node of the tree; its menu gets the shared size settings and a 200px top
                // margin.
                Tree.Menu = CreateNewMenu(new Ext.Net.Menu
                {
                    ID = "MenuPrincipal",
                    StyleSpec = "margin-top:200px !important;"
                });


                var EmpresaAcesso = new UsuarioAcessoEmpresaVO();
                var EmpresasAcessos = EmpresaAcesso.GetAll(ExpressionList.New(() => EmpresaAcesso.Empresa.Id),
                                                         DetachedCriteria.New(new Expression<Func<bool>>[]
                                                         {() => EmpresaAcesso.Usuario.Id == usuario.Id}));

                //Caso usuario tenha somente uma empresa, oculta a troca de empresa
                if (EmpresasAcessos.Count <= 1)
                {
                    // With access to at most one company there is nothing to switch to, so the
                    // switch button is hidden.
                    btnTrocarEmpresa.Hidden = true;
                }

                if (menuDictionary.Count > 0)
                {
                    // One pass is enough because a parent's Nivel is a prefix of its children's
                    // and sorts before them, for example "002" before "002.001" before
                    // "002.001.003". Zero padding keeps "002" ahead of "010".
                    foreach (var menu in menuDictionary)
                    {
                        //split do nivel, caso nivel 1 fica 0, nivel 2 fica 0.0, nivel 3 fica 0.0.0
                        var nivelArray = menu.Value.Nivel.Split('.');
                        AddMenu(plainMenuDictionary, Tree, menu.Value, nivelArray, 0);
                    }
                }


                //Realiza a consulta
                var relatorioAcessoVO = new UsuarioAcessoRelatorioVO();
                // Only permitted reports that have a Menu are read; each is placed under its
                // menu's node below.
                var relatoriosAcessos = relatorioAcessoVO.GetAll(ExpressionList.New(() => relatorioAcessoVO.Relatorio.Id,
                                                                                     () => relatorioAcessoVO.Relatorio.Titulo,
                                                                                     () => relatorioAcessoVO.Relatorio.Menu.Id
                                                                                     ),
                                                                 DetachedCriteria.New(new Expression<Func<bool>>[]
                                                                  {
                                                                                () => relatorioAcessoVO.Usuario.Id == usuario.Id,
                                                                                () => relatorioAcessoVO.Permissao == true,
                                                                                () => relatorioAcessoVO.Relatorio.Menu != null
                                                                  }));
                var relatoriosVO = relatoriosAcessos.Select(x => x.Relatorio).ToList();

                //Mantém a árvore de menus principais, fazendo pertencer aos Menus e Relatórios
                if (relatoriosVO.Count > 0)
                {
                    foreach (var relatorio in relatoriosVO)
                    {
                        // relId turns the double id into whole-number text for the report URL, so
                        // 15.0 becomes "15".
                        var relId = Convert.ToString(Convert.ToInt32(relatorio.Id));

                        // The item shows the trimmed title with the R code floated to the right by
                        // RenderMenuFuncao. That is the same code TxtFuncao_DirectClick accepts
                        // when typed.
                        var menuItem = new MenuItem
                        {
                            Text = relatorio.Titulo.Trim() + " " + RenderMenuFuncao("R" + FormaterUtils.FormatInteger(relatorio.Id)),
                            Handler = new JFunction(ControlUtils.ConfigureScriptAddTabRelatorio(Page.Request,
                                                                                  "R" + relatorio.Id.ToString(),
                                                                                  relatorio.Titulo,
                                                                                  string.Format("~/{0}/FrmLoadReport.aspx?ReportId={1}",
                                                                                   "Relatorios", relId), tabPanelPrincipal.ClientID)).ToScript()
                        };

                        //verifica se o dicionario contem a chave
                        if (plainMenuDictionary.ContainsKey(relatorio.Menu.PrimaryKey))
                        {
                            //pega a instancia da chave que mapeia o menu
                            var mDICT = plainMenuDictionary[relatorio.Menu.PrimaryKey];

                            // Reached only when the report's menu was placed in the tree; reports
                            // whose menu was not placed are skipped. Each menu node gets one
                            // "Relatorio" child, created for its first report and reused for the
                            // rest.
                            MenuDictionaryItem mDICT_relatorio = null;
                            //verifica se o dicionario possui a chave estatica Relatorio
                            if (!mDICT.MenuDictionary.ContainsKey("Relatorio"))
                            {
                                mDICT_relatorio = new MenuDictionaryItem();
                                mDICT.MenuDictionary.Add("Relatorio", mDICT_relatorio);
                                mDICT_relatorio.MenuDictionary = new MenuDictionary();
                                // The new node's own menu goes under the "Relatórios" item, and
                                // that item is appended to the owning menu node's menu.
                                mDICT_relatorio.MenuDictionary.Menu = CreateNewMenu(new Ext.Net.Menu());

                                //cria o item de menu para relatórios
                                mDICT_relatorio.MenuItem = new MenuItem
                                {
                                    ID = "Relatorio" + relatorio.Menu.Id.ToString(),
                                    Text = "Relatórios",
                                    HideOnClick = false
                                };

                                ((MenuItem)mDICT_relatorio.MenuItem).Menu.Add(mDICT_relatorio.MenuDictionary.Menu);
                                mDICT.MenuDictionary.Menu.Add(mDICT_relatorio.MenuItem);
                            }
                            else
                            {
                                //obtém a instancia
                                mDICT_relatorio = mDICT.MenuDictionary["Relatorio"];
                            }

                            //adiciona a Relatórios o menu
                            ((MenuItem)mDICT_relatorio.MenuItem).Menu.Primary.Add(menuItem);

                            // A leaf node made by AddMenu has no submenu attached until a deeper
                            // level passes through it. When its item's menu list is still empty,
                            // its menu is attached here so the Relatórios entry becomes visible.
                            if (((List<MenuBase>)((MenuItem)mDICT.MenuItem).Menu).Count == 0)
                            {
                                ((MenuItem)mDICT.MenuItem).Menu.Add(mDICT.MenuDictionary.Menu);
                            }
                        }
                    ///fim dos ifs
                    }
                ///fim do foreach
                }

                // The finished tree is attached to the start button as its menu.
                this.btnIniciar.Menu.Add(Tree.Menu);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Se o index for a notação de que está no ultimo nível ele não entra no recursivo, desta forma o nó passado manterá o valor inicial
        /// </summary>
        /// <param name="index"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private static bool IsLast(int index, int length)
        {
            // Example: for a Nivel split into three parts, index 2 is the last because 2 + 1 >= 3.
            return index + 1 >= length;
        }

        /// <summary>
        /// Faz montagem dos menus em Arvore em apenas 1 único passo
        /// </summary>
        /// <param name="plainMenuDictionary"></param>
        /// <param name="menuDictionary"></param>
        /// <param name="menuVO"></param>
        /// <param name="niveis"></param>
        /// <param name="index"></param>
        private MenuDictionary AddMenu(Dictionary<string, MenuDictionaryItem> plainMenuDictionary,
                       MenuDictionary menuDictionary,
                       MenuVO menuVO,
                       string[] niveis, int index)
        {
            // Trace for Nivel "002.001", split into ["002","001"]. At index 0, node "002" exists
            // and is not last, so its submenu is attached if still empty and the call recurses
            // into it with index 1. There "001" is missing and is last, so a leaf is created. If
            // "002" were missing, nothing would be created and the entry would be dropped; if the
            // last level already exists, the call returns without adding it.
            try
            {
                //pega o nivel atual
                string nivelAtual = niveis[index];

                //verifica se o dicionario contém o nó associado o nivelAtual
                if (menuDictionary.ContainsKey(nivelAtual))
                {
                    //pega o nó
                    MenuDictionaryItem menuDictionaryItem = menuDictionary[nivelAtual];

                    //caso seja o ultimo nó, não realiza a ação do else
                    if (IsLast(index, niveis.Length))
                        return menuDictionary;


                    //caso o nó de menu não tenha filhos, adiciona o menu
                    if (((List<MenuBase>)((MenuItem)menuDictionaryItem.MenuItem).Menu).Count == 0)
                    {
                        ((MenuItem)menuDictionaryItem.MenuItem).Menu.Add(menuDictionaryItem.MenuDictionary.Menu);
                    }

                    //se não for o ultimo nivel, entra na recursiva para percorrer a arvore
                    return AddMenu(plainMenuDictionary, menuDictionaryItem.MenuDictionary, menuVO, niveis, ++index);
                }
                //caso o nó não exista e o index seja o ultimo nível do nó cria a estrutura necessária
                else
                {
                    // Only the last level creates a node; missing intermediate levels never get
                    // placeholder nodes.
                    if (IsLast(index, niveis.Length))
                    {
                        var menuDictionaryItem = new MenuDictionaryItem();
                        menuDictionary.Add(nivelAtual, menuDictionaryItem);
                        menuDictionaryItem.MenuDictionary = new MenuDictionary();
                        menuDictionaryItem.MenuDictionary.Menu = CreateNewMenu(new Ext.Net.Menu());

                        // Maps the menu's PrimaryKey to its node so reports can find it without
                        // walking the tree; Dictionary.Add throws ArgumentException if the same
                        // PrimaryKey is placed twice.
                        plainMenuDictionary.Add(menuVO.PrimaryKey, menuDictionaryItem);

                        // A description of "-" becomes a separator instead of a clickable item.
                        if (menuVO.Descricao.Trim().Equals("-"))
                        {
                            menuDictionaryItem.MenuItem = new MenuSeparator();
                        }
                        else
                        {
                            // DescricaoMenu, when present, is used instead of the trimmed
                            // Descricao.
                            string descricao = menuVO.DescricaoMenu ?? menuVO.Descricao.Trim();

                            if (menuVO.Handler != null)
                            {
                                string url = Request.Url.Scheme + "://" + Request.Url.Authority + ResolveUrl(menuVO.Page.Url);
                                string urlRadar = Request.Url.Scheme + "://" + Request.Url.Authority + ResolveUrl(Repository.PaginasById[536d].Url);
                                string urlPlus = Request.Url.Scheme + "://" + Request.Url.Authority + ResolveUrl(Repository.PaginasById[537d].Url);
                                // A menu with a Handler template has it filled by String.Format
                                // with three absolute URLs: {0} is this menu's page, {1} page 536
                                // and {2} page 537 from Repository.PaginasById. Such a menu needs
                                // a Page, because its Url is read.
                                menuDictionaryItem.MenuItem = new MenuItem
                                {
                                    ID = "Menu" + menuVO.Id.ToString(),
                                    Text = descricao,
                                    Handler = new JFunction(String.Format(menuVO.Handler, url, urlRadar, urlPlus)).ToScript()
                                };
                            }
                            else if (menuVO.Page == null)
                            {
                                // A menu without a page is a grouping item that stays open when
                                // clicked, so its submenu can be used.
                                menuDictionaryItem.MenuItem = new MenuItem
                                {
                                    ID = "Menu" + menuVO.Id.ToString(),
                                    Text = descricao,
                                    HideOnClick = false
                                };
                            }
                            else
                            {
                                // Items with a page show their menu id on the right. This is the
                                // same id TxtFuncao_DirectClick accepts as a typed code.
                                descricao = descricao + " " + RenderMenuFuncao(FormaterUtils.FormatInteger(menuVO.Id));

                                menuDictionaryItem.MenuItem = new MenuItem
                                {
                                    ID = "Menu" + menuVO.Id.ToString(),
                                    Text = descricao,
                                    Handler = new JFunction(ControlUtils.ConfigureScriptAddTabByIdOnTabPanelPrincipal(Page.Request, menuVO, tabPanelPrincipal.ClientID)).ToScript()
                                };
                            }
                        }

                        // Every new item, separators included, is appended to the current level's
                        // menu, so sibling order follows the order of the AddMenu calls, which is
                        // Nivel order.
                        menuDictionary.Menu.Add(menuDictionaryItem.MenuItem);
                    }
                    ///fim if IsLast(index, niveis.Length)
                }
                ///fim else (monta estrutura caso não exista)

                return menuDictionary;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Offers to open the user's default register at login. It returns without asking when
        /// there is no register, when the register is a PDV, or when it already has an open session
        /// (no DataEncerramento and not IsEncerrada). The answer is sent to AbrirRegistradora.
        /// </summary>
        private void AbrirRegistradoraAoLogar(UsuarioVO usuario)
        {
            try
            {
                var registradora = RegistradoraBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);

                if (registradora == null || registradora.IsPDV)
                {
                    return;
                }

                var registradoraUltimaAbertura = new RegistradoraAberturaVO();
                var registradoraAberturas = registradoraUltimaAbertura.GetAll(
                    ExpressionList.New(() => registradoraUltimaAbertura.Id),
                    DetachedCriteria.New(() => registradoraUltimaAbertura.Registradora.Id == registradora.Id,
                                         () => registradoraUltimaAbertura.DataEncerramento == null,
                                         () => registradoraUltimaAbertura.IsEncerrada == false)).ToArray();

                if (registradoraAberturas.Any())
                {
                    return;
                }

                MessageUtils.ConfirmYesNo("Abertura de registradora ", $"Deseja abrir a registradora [{registradora.Id} - {registradora.Descricao}]",
                    AbrirRegistradora, MessageBox.Icon.QUESTION);
            }
            catch (Exception ex)
            {
                // Errors become a notification, so a register problem does not abort the rest of
                // the page load.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        //Ao faze login caso a preferecia de encerrar a registradora aberta em diaferente esteja setada faz o processo abaixo
        //Verifica se a registradora está aberta, se a abertura é em outro dia
        private void EncerrarRegistradoraAoLogar(UsuarioVO usuario)
        {
            try
            {
                var registradora = RegistradoraBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);

                if (registradora == null || registradora.IsPDV)
                {
                    return;
                }

                var registradoraUltimaAbertura = new RegistradoraAberturaVO();
                var registradoraAberturas = registradoraUltimaAbertura.GetAll(
                    ExpressionList.New(() => registradoraUltimaAbertura.Id,
                                       () => registradoraUltimaAbertura.DataAbertura,
                                       () => registradoraUltimaAbertura.HoraAbertura),
                    DetachedCriteria.New(() => registradoraUltimaAbertura.Registradora.Id == registradora.Id,
                                         () => registradoraUltimaAbertura.DataEncerramento == null,
                                         () => registradoraUltimaAbertura.IsEncerrada == false)).ToArray();

                if (registradoraAberturas.Any())
                {
                    // Only the first open session is examined. The prompt appears when it was
                    // opened on an earlier calendar day, for example opened yesterday at 23:50 and
                    // checked today at 00:10.
                    registradoraUltimaAbertura = registradoraAberturas.First();

                    //caso a abertura seja diferente do dia atual abre mensagem de confirmação para fazer o encerramento para o dia atual.
                    if (registradoraUltimaAbertura.DataAbertura.Date < DateTime.Now.Date)
                    {
                        // The message shows the opening date and time; a Yes answer goes to
                        // EncerrarRegistradora.
                        MessageUtils.ConfirmYesNo("Encerramento de registradora ",
                            $"Deseja encerrar a registradora [{registradora.Id} - {registradora.Descricao}] aberta dia {registradoraUltimaAbertura.DataAbertura.ToShortDateString()} às {FormaterUtils.FormatTime(registradoraUltimaAbertura.HoraAbertura)}",
                            EncerrarRegistradora, MessageBox.Icon.QUESTION);
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Used at logout when its preference is set. With no register, or a PDV register, it
        /// returns without logging out; with no open session it logs out at once. Otherwise it asks
        /// with three options: "Encerrar registradora" runs EncerrarRegistradoraDeslogar, "Sair"
        /// runs Logout, and the third label has no action in the array.
        /// </summary>
        private void EncerrarRegistradoraAoDeslogar(UsuarioVO usuario)
        {
            try
            {
                var registradora = RegistradoraBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);

                if (registradora == null || registradora.IsPDV)
                {
                    return;
                }
                var registradoraUltimaAbertura = new RegistradoraAberturaVO();
                var registradoraAberturas = registradoraUltimaAbertura.GetAll(
                    ExpressionList.New(() => registradoraUltimaAbertura.Id),
                    DetachedCriteria.New(() => registradoraUltimaAbertura.Registradora.Id == registradora.Id,
                                         () => registradoraUltimaAbertura.DataEncerramento == null,
                                         () => registradoraUltimaAbertura.IsEncerrada == false)).ToArray();

                if (!registradoraAberturas.Any())
                {
                    Logout();
                }
                else
                {
                    registradoraUltimaAbertura = registradoraAberturas.First();
                    MessageUtils.ConfirmThreeOptions("Atenção", 
                                                     $"A registradora [{registradora.Id} - {registradora.Descricao}] está aberta, o que deseja fazer?", 
                                                     new Action[] { EncerrarRegistradoraDeslogar, Logout }, 
                                                     new[] { "Encerrar registradora", "Sair", "Cancelar" }, 
                                                     icon: MessageBox.Icon.QUESTION);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
                // On error the notification is shown and the user is still logged out.
                Logout();
            }
        }

        /// <summary>
        /// Client callback for the open-register prompt. No returns at once; Yes opens menu 214's
        /// page as a tab.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Sistema", ShowMask = true)]
        public void AbrirRegistradora(bool value)
        {
            //Pressionou NÃO
            if (!value) return;

            try
            {
                var menuVO = Repository.Menus[214d];
                ControlUtils.AddTabOnTabPanelPrincipal(Page.Request, menuVO, "", "tabPanelPrincipal");

            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Client callback for the close-register prompt; Yes opens menu 217's page as a tab.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Sistema", ShowMask = true)]
        public void EncerrarRegistradora(bool value)
        {
            //Pressionou NÃO
            if (!value) return;

            try
            {
                var menuVO = Repository.Menus[217d];
                ControlUtils.AddTabOnTabPanelPrincipal(Page.Request, menuVO, "", "tabPanelPrincipal");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        [DirectMethod(Namespace = "PelnoDex.Web.Sistema", ShowMask = true)]
        public void EncerrarRegistradoraDeslogar()
        {
            // Parameterless wrapper so the three-option prompt can call it as an Action; it opens
            // the closing tab and does not log out afterward.
            EncerrarRegistradora(true);
        }

        /// <summary>
        /// Faz a renderização do label de ID da função ao lado do menu
        /// </summary>
        /// <param name="value">O código da função</param>
        /// <returns>HTML formatado</returns>
        private static string RenderMenuFuncao(string value)
        {
            // Wraps the code in a span floated to the right in grey. Both callers pass a formatted
            // id, with or without the R prefix.
            return "<span style='float: right; color: #999'>" + value + "</span>";
        }

        [DirectMethod(Namespace = "PelnoDex.Web.Sistema", ShowMask = true)]
        public void AbrirImpressorEtiquetaInstantanea(bool value)
        {
            //Pressionou NÃO
            if (!value) return;

            // On Yes the whole window leaves the shell: the screen is blocked, then the browser
            // navigates to the absolute URL of the instant label page.
            var page = Repository.Paginas["~/Operacoes/Estoque/FrmEtiquetaInstantanea.aspx"];
            var pageUrl = Page.Request.Url.Scheme + "://" + Page.Request.Url.Authority + ResolveUrl(page.Url);
            ControlUtils.Call(ExtHelper.BlockScreen());
            ControlUtils.Call($"window.location = '{pageUrl}';");
        }

        #endregion
        #endregion

        /// <summary>
        /// Typed access to the master page; the cast throws InvalidCastException if the page uses a
        /// master of another type.
        /// </summary>
        public WMGenericBase Master => (WMGenericBase)Page.Master;
    }
}
