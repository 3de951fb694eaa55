/*
 * Master page base classes for the web UI. WMGenericClass is a MasterPage that can build a company
 * search field filled from the session. WMGenericDefaultClass forwards its preferences button to
 * its own master. WMGenericRootClass does more work. In OnInit it creates the Confirmar, Cancelar
 * and Sair buttons and raises the client request timeouts. The SetButtons methods then choose
 * which of those buttons go into Buttons. In OnLoad it adds the script and style tags to the head
 * on the first request. It then creates a hidden preferences button and shows it in a panel only
 * when the current page path is registered, has a preference menu, and the logged user has an
 * access row for that menu. A click opens that menu as a tab.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Sistema;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web;
using System.Web.Routing;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace PelnoDex.Web.UI.Entity.Master.Pages
{
    /// <summary>
    /// Preferences button is delegated to the enclosing master, which must implement IVeltatecMaster
    /// or the cast throws.
    /// </summary>
    public class WMGenericDefaultClass : WMGenericClass, IVeltatecMaster
    {
        #region IVeltatecMaster Members

        /// <summary>
        /// Button de Preferences, que se encontra no W.M.Root, no topo direito da área de conteudo.
        /// </summary>
        public virtual Button ButtonPreference
        {
            // Both accessors go through the enclosing master, so this class keeps no button of its
            // own and any assignment lands on the master's property.
            get { return ((IVeltatecMaster)Master).ButtonPreference; }
            set { ((IVeltatecMaster)Master).ButtonPreference = value; }
        }

        #endregion IVeltatecMaster Members
    }

    /// <summary>
    /// MasterPage base shared by the default and root masters. It adds the optional company field
    /// and two hooks that subclasses override.
    /// </summary>
    public class WMGenericClass : MasterPage
    {
        /// <summary>
        /// Stays null until LoadPreRequisiteEmpresa runs, because nothing else in this class
        /// assigns it.
        /// </summary>
        public PEntitySearchField PreRequisiteEmpresa { get; private set; }


        #region Protected Methods

        protected void LoadPreRequisiteEmpresa()
        {
            // A new field is built on each call, so calling twice replaces the earlier instance
            // rather than reusing it.
            PreRequisiteEmpresa = new PEntitySearchField();

            // Passes a hand-built expression tree equivalent to () => new EmpresaVO(), typed as
            // Func<object>, with null as the second argument.
            PreRequisiteEmpresa.SetDataColumn(
                Expression.Lambda<System.Func<Object>>(
                    Expression.New(typeof(EmpresaVO)),
                    new ParameterExpression[0]
                ),
                null
            );

            // The field text starts with the company code read from the session for this page.
            PreRequisiteEmpresa.Text = SisUtils.GetSession(SessionNameEnum.EmpresaCodigo, Page);
        }

        /// <summary>
        /// Only forwards to the base; subclasses override this to add their own initialisation.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);

        }

        /// <summary>
        /// Empty virtual hook; subclasses override it to do their load work.
        /// </summary>
        protected virtual void Page_Load(object sender, EventArgs e)
        {
        }

        #endregion Protected Methods
    }

    /// <summary>
    /// Root master that owns the standard action buttons, the injected client libraries and the
    /// preferences button.
    /// </summary>
    public class WMGenericRootClass : WMGenericClass, IVeltatecMaster
    {
        /// <summary>
        /// Assigned from outside this class; nothing here sets it.
        /// </summary>
        public virtual ResourceManager ResourceManagerGenerico { get; set; }
        /// <summary>
        /// Must be set before a first-request load reaches PreparePreferenceButton, which adds the
        /// preferences panel to its Items and would throw on null.
        /// </summary>
        public virtual Panel PanelPreferencesGenerico { get; set; }

        /// <summary>
        /// Backing list for Buttons, created in OnInit on each request.
        /// </summary>
        private List<PButton> buttons;

        /// <summary>
        /// Public fields recreated in every OnInit, so references kept from an earlier request are
        /// not these instances.
        /// </summary>
        public PButton btnConfirmar;

        public PButton btnCancelar;

        public PButton btnSair;

        #region IVeltatecMaster Members

        /// <summary>
        /// Button de Preferences, que se encontra no W.M.Root, no topo direito da área de conteudo.
        /// </summary>
        public virtual Button ButtonPreference { get; set; }

        #endregion IVeltatecMaster Members

        #region Public Methods

        /// <summary>
        /// Returns the live list, not a copy, so callers can add or remove buttons. It is null
        /// before OnInit.
        /// </summary>
        public List<PButton> Buttons
        {
            get { return buttons; }
        }

        #endregion Public Methods

        protected override void OnInit(EventArgs e)
        {
            // Created before the buttons, so the SetButtons methods and Buttons are only usable
            // once OnInit has run.
            buttons = new List<PButton>();

            //Buttons com tamales e icones em CSS
            btnConfirmar = new PButton
            {
                Width = 70,
                ID = "btnConfirmar",
                Text = "Confirmar",
                IconCls = "css-class-btnConfirmar",
            };

            // Same width as Confirmar; only the ID, text and icon class differ.
            btnCancelar = new PButton
            {
                Width = 70,
                ID = "btnCancelar",
                Text = "Cancelar",
                IconCls = "css-class-btnCancelar",
            };

            // The only one of the three buttons marked Flat.
            btnSair = new PButton
            {
                Width = 70,
                ID = "btnSair",
                Text = "Sair",
                IconCls = "css-class-btnSair",
                Flat = true
            };

            /* Ext.net.DirectEvent.timeout = 30000 indica que o request do direct event irá demorar X ms timeout.*/
            ControlUtils.Call("Ext.net.DirectEvent.timeout = 1200000;");
            // The values are milliseconds: 1,200,000 ms is 20 minutes for direct events and
            // 36,000,000 ms is 10 hours for Ext Ajax calls. Both are set before base.OnInit.
            ControlUtils.Call("Ext.Ajax.timeout = 36000000;");

            // Chama o Metodo Base "Init"
            base.OnInit(e);
        }

        /// <summary>
        /// Adding order is display order in Buttons. The list is never cleared, so calling two of
        /// these methods appends both sets, and a button can then appear twice.
        /// </summary>
        public void SetButtonsCancelarConfirmarSair()
        {
            buttons.Add(btnCancelar);
            buttons.Add(btnConfirmar);
            buttons.Add(btnSair);
        }

        /// <summary>
        /// Adds Cancelar then Confirmar, with no Sair.
        /// </summary>
        public void SetButtonsCancelarConfirmar()
        {
            buttons.Add(btnCancelar);
            buttons.Add(btnConfirmar);
        }

        /// <summary>
        /// Adds Confirmar then Sair, with no Cancelar.
        /// </summary>
        public void SetButtonsConfirmarSair()
        {
            buttons.Add(btnConfirmar);
            buttons.Add(btnSair);
        }

        /// <summary>
        /// Adds only Sair.
        /// </summary>
        public void SetButtonsSair()
        {
            buttons.Add(btnSair);
        }

        #region Public Methods

        /// <summary>
        /// Método para abrir uma aba com a página de preferences
        /// </summary>
        /// <param name="page"></param>
        public static void ButtonPreferencesClick(Page page)
        {
            //Pega o menu relacionado à página atual
            PageVO pageMenu = Repository.Paginas[page.Request.AppRelativeCurrentExecutionFilePath];

            //Pega o menu de preferencias da página atual
            MenuVO menuPreferences = Repository.Menus[pageMenu.MenuPreference.Value];

            //Cria ou retorna uma aba caso já exista
            ControlUtils.AddTabOnTabPanelPrincipal(page.Request, menuPreferences);
        }

        #endregion Public Methods
        /// <summary>
        /// Runs the base load first, then adds head assets and sets up the preferences button.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The head tags are added only on the first, non-postback request.
            if (!IsPostBack)
            {
                // One literal holds all script tags, each path resolved from the application root.
                // The order matters: jQuery is loaded before the jquery.maskMoney plugin, and
                // kendo.core before the other Kendo modules that build on it.
                var jsFramework = new LiteralControl($@"
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/lodash.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/jquery.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/jquery.maskMoney.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/kendo/kendo.core.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/kendo/kendo.data.odata.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/kendo/kendo.data.xml.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/kendo/kendo.data.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/kendo/kendo.popup.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/kendo/kendo.list.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/kendo/kendo.userevents.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/kendo/kendo.draganddrop.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/kendo/kendo.fx.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/kendo/kendo.mobile.scroller.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/kendo/kendo.autocomplete.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/decimal.min.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/PScript.1.2025.11.1.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/ExtHelper.1.2025.11.1.js")}""></script>
                    <script src=""{ControlUtils.ResolveUrl(Page, @"~/Scripts/bootstrap.min.js")}""></script>
                ");
                // Page.Header is only available when the page head is a server control; otherwise
                // this line has no header to add to.
                this.Page.Header.Controls.Add(jsFramework);

                // The Kendo material stylesheet is added as a link element after the scripts.
                var cssKedoInterface = new HtmlLink
                {
                    Attributes = {
                        ["href"] = ControlUtils.ResolveUrl(Page, @"~/Styles/kendo/kendo.common-material.min.css")
                        ,["type"] = "text/css"
                        ,["rel"] = "stylesheet"
                    }
                };
                // Appended after the script literal, so it appears later in the head.
                this.Page.Header.Controls.Add(cssKedoInterface);

                // The Bootstrap stylesheet is added the same way, after the Kendo one.
                var cssBootstrap = new HtmlLink
                {
                    Attributes = {
                        ["href"] = ControlUtils.ResolveUrl(Page, @"~/Styles/bootstrap.min.css"),
                        ["type"] = "text/css"
                        ,["rel"] = "stylesheet"
                    }
                };
                // This is the last of the head additions.
                this.Page.Header.Controls.Add(cssBootstrap);
            }

            /* Initial Button for Preferences */
            if (ButtonPreference == null)
            {
                // Created only when nothing has assigned ButtonPreference yet. It starts hidden,
                // so pages without a preference menu never show it.
                ButtonPreference = new PButton
                {
                    ID = "btnPreference",
                    Cls = "css-class-btnPreferences",
                    Hidden = true
                };

                // The click handler is attached on every request, postbacks included, so a direct
                // event posted by the button finds a server handler.
                ButtonPreference.DirectEvents.Click.Event += ButtonPreferences_Click;

                if (IsPostBack == false)
                {
                    // The access check and panel setup run only on the first request.
                    ConfigureButtonPreferencias();
                }
            }
        }

        /// <summary>
        /// Each guard below returns early and leaves the button hidden and outside any panel.
        /// </summary>
        private void ConfigureButtonPreferencias()
        {
            //Pega a Página  W.M.Object que o usuário está tentando Acessar
            if (StringUtils.IsEmpty(Request.AppRelativeCurrentExecutionFilePath) == true)
            {
                return;
            }

            // Paths not registered in Repository.Paginas get no preferences button.
            if (Repository.Paginas.ContainsKey(Request.AppRelativeCurrentExecutionFilePath) == false)
            {
                return;
            }

            var page = Repository.Paginas[Request.AppRelativeCurrentExecutionFilePath];


            // The page needs a preference menu id before there is anything to open.
            if ((page.MenuPreference == null) || (page.MenuPreference.HasValue == false))
            {
                return;
            }

            // Gets the logged user for this page; its Id is used in the access criteria below.
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
            UsuarioAcessoMenuVO usuarioAcessoMenu = new UsuarioAcessoMenuVO();

            // Looks up one access row matching the page's preference menu and the logged user's
            // id; ExpressionList names Menu.Id.
            usuarioAcessoMenu = EntityUtils.GetEntityByCriteria(
                usuarioAcessoMenu,
                ExpressionList.New(() => usuarioAcessoMenu.Menu.Id),
                DetachedCriteria.New(
                    () => usuarioAcessoMenu.Menu.Id == page.MenuPreference,
                    () => usuarioAcessoMenu.Usuario.Id == usuario.Id
                )
            );

            // No access row means the user cannot open the preference menu, so the button is not
            // shown.
            if (usuarioAcessoMenu == null)
            {
                return;
            }

            // Reached only when every check above passed.
            PreparePreferenceButton();
        }

        /// <summary>
        /// Prepara o PanelPreferences, e coloca o botão de Preferences dentro do PanelPreferences.
        /// </summary>
        private void PreparePreferenceButton()
        {
            // A borderless, transparent panel with a fit layout that hosts the toolbar.
            PPanel pnlPreferences = new PPanel
            {
                ID = "pnlPreference",
                Title = "",
                Layout = "FitLayout",
                BodyStyle = "background-color: transparent;",
                Cls = "css-class-panelPreferences-base",
                Border = false,
            };
            
            // Toolbar that carries the preferences button in the panel's top bar.
            Toolbar tlbSair = new Toolbar
            {
                ID = "toolBarConfig",
                Cls = "css-class-widget-toolbar"
            };

            // The toolbar fill takes up the free space, so items added after it are pushed to the
            // right edge.
            ToolbarFill tbfBack = new ToolbarFill { ID = "ToolbarFill1" };

            //Esses estilos são somente para os botões que estão em modo ícone
            ButtonPreference.Cls = "css-class-btnPreferences";
            // The ID changes from btnPreference to btnPreferences only when the button is actually
            // shown.
            ButtonPreference.ID = "btnPreferences";
            // Makes visible the button that was created hidden in OnLoad.
            ButtonPreference.Hidden = false;
            
            // The fill is added before the button, which places the button at the right end of the
            // toolbar.
            tlbSair.Add(tbfBack);
            tlbSair.Add(ButtonPreference);
            // The toolbar goes into the panel's top bar, and the panel goes into
            // PanelPreferencesGenerico.
            pnlPreferences.TopBar.Add(tlbSair);

            //Configurando o PanelPreferences para colocar dentro do formlayout
            PanelPreferencesGenerico.Items.Add(pnlPreferences);
        }

        #region Private Methods

        /// <summary>
        /// Server handler for the direct click event; it hands the current Page to the static
        /// method, which opens the preference menu as a tab.
        /// </summary>
        private void ButtonPreferences_Click(object sender, DirectEventArgs e)
        {
            ButtonPreferencesClick(this.Page);
        }

        #endregion Private Methods
    }
}
