/*
 * Builds a search screen around a UcGridPanel: a tab panel with its tabs at the bottom, whose
 * first tab holds a toolbar, the grid in the center region and a south panel, plus a hidden modal
 * window for naming saved filter profiles. OnInit calls SetLayoutControls, which reads the query
 * string, creates the layout and toolbar buttons, and raises ConfigureSearchOnly and then
 * SetToolbarButtons. Page_Load then fixes the page id, adds the search-config and profile buttons,
 * wires double-click editing, and in lookup-window mode adds Confirm/Cancel buttons that send the
 * selected row back to the calling trigger field. Saved profiles are JSON filter values stored per
 * user and page; they become menu items that are applied, created and deleted through direct
 * events. Most events and selection helpers forward to the GridPanel instance built in the
 * constructor.
 */
namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using PelnoDex.Business.Preferencias.Usuario.Cadastro;
    using PelnoDex.Core;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Operacao.Generic;
    using PelnoDex.Domain.Entities.Sistema;
    using PelnoDex.Domain.Entities.Sistema.Usuario;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Entity.Master.Pages;
    using PelnoDex.Web.UI.Entity.Utils;
    using PelnoDex.Web.UI.Utils;
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Filtering;
    using Veltatec.Data.Framework.Util;
    using Veltatec.Data.Utils;
    using Ext.Net;
    using Veltatec.Serialization.Serializers;
    using PelnoDex.Domain.Contracts;
    using Veltatec.Domain.Contracts.Contracts;
    using Component = Ext.Net.Component;
    using MenuItem = Ext.Net.MenuItem;
    using ToolbarFill = Ext.Net.ToolbarFill;
    using Veltatec.Serialization.Enums;
    using System.Linq;

    /// <summary>
    /// User control that owns the whole search layout; host pages configure it through its
    /// properties and events before OnInit builds the controls, and through its helpers afterwards.
    /// </summary>
    public class UcConsulta : System.Web.UI.UserControl
    {
        #region Constants

        /// <summary>
        /// The braces are doubled, so this text is valid JavaScript only after it passes through
        /// string.Format, which turns each {{ into {.
        /// </summary>
        public const string SET_VALUE_INPUT_SEARCH_RESULT = @"
                function setValueInputSearchResult(input, value, isMoveNextFocus, enable) {{
                    input.setValue(value);
                    if (enable) {{
                        input.enable();
                    }}
                    input.validate();
                    input.focus();
                }}";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Set from the IsSearchOnly query value in SetLayoutControls and read by SetButtonAcoes to
        /// hide the Actions button; Page_Load sets it back to false once the layout is built.
        /// </summary>
        protected bool isSearchOnly;
        /// <summary>
        /// These menus and buttons are not created here; GridPanel.SetButtonPesquisar assigns them
        /// through ref parameters, and Page_Load, ConfigurePerfils and FireSearch depend on that
        /// having happened.
        /// </summary>
        private Menu menuPesquisar;
        private Menu menuPesquisarPerfil;
        public Ext.Net.Menu MenuAcoes;
        private PButton btnFilters;
        private PButton btnRefresh;
        private PButton btnFiltersPerfil;
        private PButton btnApplyFilters;
        public PButton btnAcoes;
        private PButton btnConfirmar;
        private PButton btnCancelar;
        /// <summary>
        /// True only when the query string has TipoJanela=Consulta; SetButtonsConfirmarCancelar
        /// reads it to decide whether Cancel closes or destroys the hosting window.
        /// </summary>
        private bool isSearchWindow;

        #endregion Fields

        #region Properties

        public MenuVO MenuPreferencias { get; set; }
        public Toolbar TopBar { get; set; }

        /// <summary>
        /// String view of GridPanel.PageId: the getter formats the integer and the setter parses
        /// the string back, so ConfigurePerfils and the profile save can turn it into an int again
        /// with ToInteger.
        /// </summary>
        private string PageId
        {
            get { return FormaterUtils.FormatInteger(GridPanel.PageId); }
            set { GridPanel.PageId = ConvertibleUtils.ToInteger(value); }
        }

        [DefaultValue(null)]
        [Browsable(false)]
        [System.Web.UI.TemplateInstance(System.Web.UI.TemplateInstance.Single)]
        [System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Description("")]
        public virtual ItemsCollection<Component> ToolBarItems { get; set; }

        [Browsable(false)]
        [System.Web.UI.TemplateInstance(System.Web.UI.TemplateInstance.Single)]
        [System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Description("")]
        public UcGridPanel GridPanel { get; set; }

        public bool HideButtonAcoes { get; set; }
        /// <summary>
        /// When true, ToolBarItems go after the built-in toolbar buttons; when false they are
        /// inserted at the front.
        /// </summary>
        public bool ToolBarItemsAddOnEnd { get; set; }
        public bool IsHideStrip { get; set; }
        public bool IsNotFillStoreOnLoad { get; set; }
        public bool HasSouth { get; set; }
        public Ext.Net.BorderLayout Layout { get; set; }
        public TabPanel TabPanel { get; set; }
        public PPanel PanelConsulta { get; set; }
        public System.Web.UI.MasterPage Master { get; set; }
        public Ext.Net.ResourceManager ResourceManagerGenerico { get; set; }
        /// <summary>
        /// Copied to GridPanel in SetLayoutControls during OnInit, so changing it later has no
        /// effect on the grid.
        /// </summary>
        public bool HasPageId { get; set; }
        public Ext.Net.Button ButtonPreferences { get; set; }
        public PWindow Window { get; set; }
        public bool IsNaoConfigurarPesquisa { get; set; }
        public PTextBox txtPerfilNome { get; set; }
        public PPanel PanelPreConfig { get; set; }
        public PPanel PanelSouth { get; set; }
        /// <summary>
        /// When true, Page_Load routes grid row double-clicks to EditarCadastro or
        /// DetalharCadastro, depending on the user's edit preference.
        /// </summary>
        public bool IsEditarDetalharDuploClick { get; set; }
        public Action<object, DirectEventArgs> EditarCadastro { get; set; }
        public Action<object, DirectEventArgs> DetalharCadastro { get; set; }
        protected PButton btnConfirmarPerfil { get; set; }
        protected PButton btnCancelarPerfil { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Only GridPanel and ToolBarItems are made here; all other controls are created in OnInit,
        /// so the layout properties stay null until then.
        /// </summary>
        public UcConsulta()
        {
            this.GridPanel = new UcGridPanel() { ID = "gridPanelConsultaControl" };
            ToolBarItems = new ItemsCollection<Component>();
            HasPageId = true;
        }

        #endregion Constructors

        #region Public Methods

        public virtual string GetSelectedId
        {
            get { return GridPanel.GetSelectedId(); }
        }

        /// <summary>
        /// Both this property and GetSelectedCount cast the primary selection model with "as", so
        /// they assume the grid uses a RowSelectionModel.
        /// </summary>
        public virtual int GetSelectedIndex
        {
            get { return (GridPanel.SelectionModel.Primary as RowSelectionModel).SelectedIndex; }
        }

        public virtual int GetSelectedCount
        {
            get { return (GridPanel.SelectionModel.Primary as RowSelectionModel).SelectedRows.Count; }
        }

        public virtual T GetSelectedEntity<T>()
            where T : IEntity
        {
            return GridPanel.GetSelectedEntity<T>();
        }

        public virtual T GetSelectedEntity<T>(ICollection<Expression<Func<object>>> expressions)
            where T : IEntity
        {
            return GridPanel.GetSelectedEntity<T>(expressions);
        }

        public virtual IList<T> GetMultiSelectedEntity<T>()
            where T : IEntity
        {
            return GridPanel.GetMultiSelectedEntity<T>();
        }

        #endregion Public Methods

        public PagingToolbar PagingToolBar
        {
            get { return GridPanel.PagingToolbar; }
        }

        public bool IsNotCostumizableGrid
        {
            get { return GridPanel.IsNotCostumizableGrid; }
            set { GridPanel.IsNotCostumizableGrid = value; }
        }

        #region Methods

        #region Events

        #region ConfigureSearchOnly Event

        public event EventHandler ConfigureSearchOnly;

        #endregion ConfigureSearchOnly Event

        #region SetToolbarButtons Event

        public event EventHandler SetToolbarButtons;

        #endregion SetToolbarButtons Event

        #region FillDataComplete Event

        /// <summary>
        /// The forwarding events below add and remove handlers directly on GridPanel, so
        /// subscribers are attached to the grid and not stored on this control.
        /// </summary>
        public event Action<DetachedCriteria> FillDataComplete
        {
            add { GridPanel.FillDataComplete += value; }
            remove { GridPanel.FillDataComplete -= value; }
        }

        #endregion FillDataComplete Event

        #region BeforeSetPaginationConfig Event

        public event Func<PaginationConfig, PaginationConfig> BeforeSetPaginationConfig
        {
            add { GridPanel.BeforeSetPaginationConfig += value; }
            remove { GridPanel.BeforeSetPaginationConfig -= value; }
        }

        #endregion BeforeSetPaginationConfig Event

        #region BeforeFillStore Event

        public event Action<IList<IEntity>> BeforeFillStore
        {
            add { GridPanel.BeforeFillStore += value; }
            remove { GridPanel.BeforeFillStore -= value; }
        }

        #endregion BeforeFillStore Event

        public bool IsManualConfig { get; set; }

        #region PrepareGrid Event

        /// <summary>
        /// PrepareGrid é disparado sempre que a grid cadastro for a ferida, seja pelo botão de pesquisa ou paginação.
        /// </summary>
        public event Delegates.ConsultaEventHandler PrepareGrid
        {
            add { GridPanel.PrepareGrid += value; }
            remove { GridPanel.PrepareGrid -= value; }
        }

        #endregion PrepareGrid Event

        #region PrepareGridNotPostBack Event

        /// <summary>
        /// PrepareGrid é disparado sempre que a grid cadastro for a ferida, seja pelo botão de pesquisa ou paginação.
        /// </summary>
        public event Delegates.ConsultaEventHandler PrepareGridNotPostBack
        {
            add { GridPanel.PrepareGridNotPostBack += value; }
            remove { GridPanel.PrepareGridNotPostBack -= value; }
        }

        #endregion PrepareGridNotPostBack Event

        #region PrepareGridFilters Event

        /// <summary>
        /// PrepareGridFilters é disparado sempre que a grid for recarregada através dos botões de pesquisa/ordenação/paginação(processar/ordem): Isso inclui também sempre que OrdenarGrid() for chamado.
        /// Aqui você deve se preocupar apenas com os filtros. Como os preFilters e orderByValues são setados por fora, eles não podem ser manipulado por aqui.
        /// </summary>
        public event Action PrepareGridFilters
        {
            add { GridPanel.PrepareGridFilters += value; }
            remove { GridPanel.PrepareGridFilters -= value; }
        }

        #endregion PrepareGridFilters Event

        #region PrepareGridFiltersNotPostBack Event

        /// <summary>
        /// PrepareGridFiltersNotPostBack é disparado sempre que a grid for recarregada através dos botões de pesquisa/ordenação/paginação(processar/ordem): Isso inclui também sempre que OrdenarGrid() for chamado.
        /// Aqui você deve se preocupar apenas com os filtros. Como os preFilters e orderByValues são setados por fora, eles não podem ser manipulado por aqui.
        /// </summary>
        public event Action PrepareGridFiltersNotPostBack
        {
            add { GridPanel.PrepareGridFiltersNotPostBack += value; }
            remove { GridPanel.PrepareGridFiltersNotPostBack -= value; }
        }

        #endregion PrepareGridFiltersNotPostBack Event

        /// <summary>
        /// Null-safe pass-through: it reads false and ignores writes while GridPanel is null.
        /// </summary>
        public bool IsLockingGridView
        {
            get { return GridPanel?.IsLockingGridView.ToBoolean() ?? false; }
            set
            {
                if (GridPanel != null)
                {
                    GridPanel.IsLockingGridView = value;
                }
            }
        }

        #endregion Events

        #region GetMaster

        /// <summary>
        /// Walks up the chain of nested master pages until it reaches one that implements
        /// IVeltatecMaster; the page must have such a master somewhere in that chain.
        /// </summary>
        private IVeltatecMaster GetMaster()
        {
            System.Web.UI.MasterPage master = this.Page.Master;
            while (!(master is IVeltatecMaster))
            {
                master = master.Master;
            }

            return master as IVeltatecMaster;
        }

        #endregion GetMaster

        #region SetLayoutControls

        /// <summary>
        /// Runs from OnInit, so the dynamic controls are recreated with the same IDs on every
        /// request, which ASP.NET needs to route postbacks and direct events back to them. The
        /// order matters: TopBar must exist before the search, Actions and preference buttons are
        /// added to it.
        /// </summary>
        private void SetLayoutControls()
        {
            #region Verifica se é pagina de pesquisa apenas

            // IsSearchOnly is parsed only when a query string is present; Convert.ToBoolean
            // accepts only true/false text (case-insensitive) and throws on anything else.
            if (this.Page.Request.QueryString.Count > 0)
            {
                NameValueCollection queryString = this.Page.Request.QueryString;
                if (queryString["IsSearchOnly"] != null)
                {
                    this.isSearchOnly = Convert.ToBoolean(queryString["IsSearchOnly"]);
                }

                // Raised before any control is built, so handlers can still change properties such
                // as HideButtonAcoes or HasPageId that later steps in this method read.
                if (this.isSearchOnly)
                {
                    if (this.ConfigureSearchOnly != null)
                    {
                        this.ConfigureSearchOnly(this, new EventArgs());
                    }
                }
            }

            #endregion Verifica se é pagina de pesquisa apenas

            #region Configurações Pop-Up(window) de inserir prefenercias

            // Hidden modal dialog for typing a profile name; Closable is false, so it closes only
            // through its own buttons or code calling Hide.
            PWindow window1 = new PWindow
            {
                ID = "Window",
                Title = "Nome de Perfil",
                Width = 340,
                Height = 135,
                Modal = true,
                Hidden = true,
                Maximizable = false,
                Maximized = false,
                Layout = "FitLayout",
                Closable = false
            };
            // Every hide clears the text box, so the dialog always reopens empty.
            window1.DirectEvents.Hide.Event += Windows_Hide;
            Window = window1;
            var layout = new Ext.Net.BorderLayout()
            {
                ID = "layout"
            };
            var panelWindow = new PPanel()
            {
                ID = "panel",
                Title = "",
                AutoHeight = true,
                Padding = 5,
                Border = false,
                Layout = "FormLayout"
            };
            panelWindow.Defaults.Add(new Parameter("LabelStyle", "text-align: right;", ParameterMode.Raw));
            var topBar = new Toolbar() { ID = "topBar" };
            panelWindow.TopBar.Add(topBar);

            this.txtPerfilNome = new PTextBox()
            {
                ID = "txtPerfilNome",
                FieldLabel = "Nome do Perfil",
                Width = 200,
                InputType = Ext.Net.InputType.Text
            };
            panelWindow.ContentControls.Add(this.txtPerfilNome);
            layout.Center.Items.Add(panelWindow);
            window1.ContentControls.Add(layout);
            this.Controls.Add(window1);
            btnConfirmarPerfil = new PButton
            {
                ID = "btnConfirmarPerfil",
                Text = "Confirmar",
                Flat = true,
                IconCls = "css-class-btnConfirmar",
            };

            btnCancelarPerfil = new PButton
            {
                ID = "btnCancelarPerfil",
                Text = "Cancelar",
                Flat = true,
                IconCls = "css-class-btnCancelar",
            };

            this.btnConfirmarPerfil.BindControl(this.txtPerfilNome);
            this.btnCancelarPerfil.BindControl(this.txtPerfilNome);

            topBar.Items.Add(btnConfirmarPerfil);
            topBar.Items.Add(btnCancelarPerfil);

            this.btnConfirmarPerfil.DirectClick += btnConfirmarPerfil_Click;
            this.btnCancelarPerfil.DirectClick += btnCancelarPerfil_Click;

            #endregion Configurações Pop-Up(window) de inserir prefenercias

            #region Controles principais

            // Outer border layout whose center region holds the tab panel; the tab panel is also
            // where the upload and search-config screens open as new tabs.
            this.Layout = new Ext.Net.BorderLayout() { ID = "layoutPrincipalConsultaControl" };
            this.Layout.Center.Split = true;

            #region TabPanel

            this.TabPanel = new PTabPanel()
            {
                ID = "tabPanelConsultaControl",
                Closable = true,
                Padding = 0,
                EnableTabScroll = true,
                Border = false,
                TabPosition = Ext.Net.TabPosition.Bottom
            };

            // bool.Parse throws on any value other than true/false; the flag only takes effect in
            // Page_Load, through an AfterRender script added on the first request.
            if (this.Page.Request.QueryString["isHideStrip"] != null)
            {
                this.IsHideStrip = bool.Parse(this.Page.Request.QueryString["isHideStrip"]);
            }

            this.Layout.Center.Items.Add(this.TabPanel);

            #endregion TabPanel

            #region PanelConsulta

            // First tab of the tab panel; its own border layout places the toolbar on top, the
            // grid in the center and PanelSouth in the south region.
            this.PanelConsulta = new PPanel()
            {
                ID = "panelConsultaControl",
                Padding = 0,
                Title = "Consulta",
                Border = true,
                Layout = "BorderLayout",
            };

            this.TabPanel.Items.Add(this.PanelConsulta);

            #region PP1: TopBar

            this.TopBar = new Toolbar() { ID = "topBarConsultaControl" };
            this.PanelConsulta.TopBar.Add(this.TopBar);

            #endregion PP1: TopBar

            #region PP2: GridPrincipal

            this.GridPanel.Region = Region.Center;
            this.GridPanel.HasPageId = this.HasPageId;
            this.PanelConsulta.Add(this.GridPanel);
            // GridPanel gets the toolbar so it can place its own controls there.
            this.GridPanel.TopBarControl = this.TopBar;

            #endregion PP2: GridPrincipal

            #endregion PanelConsulta

            #endregion Controles principais

            // The layout is added after the profile window, so the window comes first in this
            // control's Controls collection.
            this.Controls.Add(this.Layout);

            // Adds the search, profile-filter, refresh and apply buttons to TopBar and hands them
            // back through the ref fields; Page_Load later adds items to btnFilters' menu and
            // ConfigurePerfils fills btnFiltersPerfil's menu.
            this.GridPanel.SetButtonPesquisar(this.TopBar, ref this.btnFilters, ref this.btnFiltersPerfil,
                ref this.btnRefresh, ref this.menuPesquisar, ref this.menuPesquisarPerfil, ref this.btnApplyFilters);

            #region PanelSouth

            this.PanelSouth = new PPanel()
            {
                ID = "panelSouth",
                Title = "",
                Region = Region.South,
                AutoHeight = true,
                Padding = 0,
                Border = false,
                Layout = "FitLayout"
            };

            this.PanelConsulta.Add(this.PanelSouth);

            #endregion PanelSouth

            #region ButtonAcoes

            // Runs after the search buttons, so Actions sits to their right, and after the
            // IsSearchOnly check it depends on.
            SetButtonAcoes();

            #endregion ButtonAcoes

            #region PanelPreConfig

            this.PanelPreConfig = new PPanel()
            {
                ID = "panelPreConfig",
                Padding = 0,
                Border = false,
                Layout = "FitLayout"
            };

            this.TopBar.Items.Add(this.PanelPreConfig);

            #endregion PanelPreConfig

            #region BtnPreferences

            // Adds the fill and preferences button at the right end of the toolbar when the user
            // is allowed to see it.
            ConfigureBtnPreferences();

            #endregion BtnPreferences

            // Raised last, so handlers see the complete toolbar and can add or change buttons.
            if (this.SetToolbarButtons != null)
            {
                this.SetToolbarButtons(this, new EventArgs());
            }
        }

        #endregion SetLayoutControls

        #region Window Perfil

        /// <summary>
        /// Resets every field inside the profile window whenever it is hidden.
        /// </summary>
        private void Windows_Hide(object sender, DirectEventArgs e)
        {
            ControlUtils.LimpaTodosOsCamposNoContainer(this.Window);
        }

        private void btnCancelarPerfil_Click(object sender, DirectEventArgs e)
        {
            this.Window.Hide();
        }

        #endregion Window Perfil

        #region SetarBotões

        #region Configura Upload

        /// <summary>
        /// Configura a criação dos botões de upload caso o GED esteja habilitado para a empresa.
        /// </summary>
        public void SetMenuUpload()
        {
            // Adds the two attachment items to the Actions menu only when the logged company has
            // GED; call it after OnInit, since MenuAcoes is created there, and set GetOperacaoVO
            // first.
            if (Repository.HasGED(PageUtils.GetEmpresaLogada(this.Page)))
            {
                var menuItemAnexar = new PMenuItem()
                {
                    ID = "menuAnexar",
                    Text = "Anexar Docs e Imagens",
                    IconCls = "css-class-icon-anexar",
                };

                menuItemAnexar.DirectEvents.Click.Event += menuAnexar_DirectClick;
                this.AddMenuItemAcoes(menuItemAnexar);

                var menuItemExibirAnexos = new PMenuItem
                {
                    ID = "menuExibirAnexos",
                    Text = "Exibir Arquivos",
                    IconCls = "css-class-icon-exibir-anexo",
                };

                menuItemExibirAnexos.DirectEvents.Click.Event += menuExibirAnexos_DirectClick;
                this.AddMenuItemAcoes(menuItemExibirAnexos);
            }
        }

        /// <summary>
        /// Opens the upload page in a new tab for the operation that GetOperacaoVO returns; a null
        /// operation leaves the screen unchanged, and any exception is shown as an application
        /// error.
        /// </summary>
        private void menuAnexar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var operacaoVO = this.GetOperacaoVO();

                if (operacaoVO == null)
                {
                    return;
                }

                // The operation's primary key is encrypted before it is put into the URL.
                var tabUrl = string.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}", EncryptUtils.Encrypt(operacaoVO.PrimaryKey));

                ControlUtils.ShowTabCadOperacao(this.TabPanel.ClientID, null, "Anexar Docs e Imagens", this.Page, tabUrl, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void menuExibirAnexos_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var operacaoVO = this.GetOperacaoVO();

                if (operacaoVO == null)
                {
                    return;
                }

                // Indexer lookup by path; the Upload return page must be registered in
                // Repository.Paginas.
                var pageVO = Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];

                // Besides the encrypted key, the URL carries the return page's id, an encrypted
                // tag and the encrypted client id of this tab panel.
                var tabUrl = string.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}&tabId={3}",
                                            EncryptUtils.Encrypt(operacaoVO.PrimaryKey), pageVO.Id, EncryptUtils.Encrypt("Anexos"), EncryptUtils.Encrypt(this.TabPanel.ClientID));

                ControlUtils.ShowTabCadOperacao(this.TabPanel.ClientID, null, "Exibir Arquivos", this.Page, tabUrl, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Supplied by the host page; both attachment handlers call it to find out which operation
        /// the files belong to.
        /// </summary>
        public Func<OperacaoVO> GetOperacaoVO;

        #endregion Configura Upload

        #region Configura botão Ações

        /// <summary>
        /// Creates the Actions button and its menu; the menu is created even when the button is
        /// hidden, so AddMenuItemAcoes and Page_Load can still add items to it.
        /// </summary>
        private void SetButtonAcoes()
        {
            this.btnAcoes = new PButton()
            {
                ID = "btnAcoes",
                Text = "Ações",
                Flat = true,
                IconCls = "css-class-iconAcoes"
            };

            this.MenuAcoes = new Menu()
            {
                ID = "menuAcoes",
                Shadow = ShadowMode.None,
                StyleSpec = "z-index: 11500",
                Cls = "css-class-menu-pesquisar"
            };
            this.btnAcoes.Menu.Add(this.MenuAcoes);

            // The button is hidden, not removed, in search-only mode or when HideButtonAcoes is
            // set.
            if (this.isSearchOnly || this.HideButtonAcoes)
            {
                this.btnAcoes.Visible = false;
            }

            this.TopBar.Items.Add(this.btnAcoes);
        }

        #endregion Configura botão Ações

        #region Configura Preferências

        /// <summary>
        /// The new button is stored on the master page first and then read back from it, so the
        /// master and this control share the same instance; the ToolbarFill pushes it to the right
        /// edge.
        /// </summary>
        private void PreparePreferenceButton()
        {
            var topBarFill = new ToolbarFill() { ID = "ToolbarFill1" };

            this.GetMaster().ButtonPreference = new Button();
            this.ButtonPreferences = this.GetMaster().ButtonPreference;

            this.ButtonPreferences.Cls = "css-class-btnPreferences";
            this.ButtonPreferences.ID = "btnPreferences";
            this.ButtonPreferences.DirectEvents.Click.Event += buttonPreferences_Click;

            this.TopBar.Items.Add(topBarFill);
            this.TopBar.Items.Add(this.ButtonPreferences);
        }

        #region Configura botão Preferências

        /// <summary>
        /// The button is added only when the current path is registered, the page has a
        /// MenuPreference, and at least one UsuarioAcessoMenu row links that menu to the logged
        /// user; an empty path skips everything.
        /// </summary>
        private void ConfigureBtnPreferences()
        {
            if (Request.AppRelativeCurrentExecutionFilePath.IsEmpty())
            {
                //regra para não gerar exceção pois é uma página sem o caminho completo
            }
            else
            {
                if (!Repository.Paginas.ContainsKey(Request.AppRelativeCurrentExecutionFilePath))
                    return;

                PageVO pageVO = Repository.Paginas[Request.AppRelativeCurrentExecutionFilePath];

                if (!pageVO.MenuPreference.HasValue)
                    return;

                UsuarioVO usuario = this.Page.GetUsuarioLogado();

                UsuarioAcessoMenuVO usuarioAcessoMenu = new UsuarioAcessoMenuVO();
                // Counts access rows matching both the page's preference menu and the logged
                // user's id; a count of zero means no access.
                int count = usuarioAcessoMenu.Count(() => usuarioAcessoMenu.Menu.Id, DetachedCriteria.New(() => usuarioAcessoMenu.Menu.Id == pageVO.MenuPreference,
                                                                                                          () => usuarioAcessoMenu.Usuario.Id == usuario.Id));

                if (count <= 0)
                    return;

                this.PreparePreferenceButton();
            }
        }

        /// <summary>
        /// The click handling is delegated entirely to WMGenericRootClass.
        /// </summary>
        private void buttonPreferences_Click(object sender, DirectEventArgs e)
        {
            WMGenericRootClass.ButtonPreferencesClick(this.Page);
        }

        #endregion Configura botão Preferências

        #endregion Configura Preferências

        #region Confirmar e Cancelar

        /// <summary>
        /// Used only in lookup-window mode, called from Page_Load; it adds a fill and then Confirm
        /// and Cancel at the right of the toolbar.
        /// </summary>
        private void SetButtonsConfirmarCancelar()
        {
            var topBarFill = new ToolbarFill() { ID = "topBarFill" };

            this.TopBar.Items.Add(topBarFill);

            this.btnConfirmar = new PButton
            {
                ID = "btnConfirmar",
                Text = "Confirmar",
                Flat = true,
                IconCls = "css-class-btnConfirmar"
            };

            // Client click scripts are attached only on the first request; on postbacks the
            // buttons are recreated with the same IDs but no script is added again.
            if (this.IsPostBack == false)
            {
                this.btnConfirmar.Listeners.Click.Handler += btnConfirmar_ListenerClick();
            }

            this.TopBar.Items.Add(this.btnConfirmar);

            // GridPanel keeps a reference to the Confirm button.
            this.GridPanel.BtnConfirmarConsulta = this.btnConfirmar;

            btnCancelar = new PButton
            {
                ID = "btnCancelar",
                Text = "Cancelar",
                Flat = true,
                IconCls = "css-class-btnCancelar"
            };

            // A search window is closed and any other host is destroyed; with a WindowId the
            // script targets that window object by name, otherwise a generic parent-control script
            // is used.
            if (this.IsPostBack == false)
            {
                if (isSearchWindow)
                {
                    if (Request["WindowId"] != null)
                    {
                        // WindowId comes from the request and is JavaScript-string-encoded before
                        // it is embedded in the quoted script.
                        btnCancelar.Listeners.Click.Handler += $"getRoot(window)['{System.Web.HttpUtility.JavaScriptStringEncode(Request["WindowId"])}'].windowObject.close();";
                    }
                    else
                    {
                        btnCancelar.Listeners.Click.Handler += ControlUtils.GetCloseParentControl();
                    }
                }
                else
                {
                    if (Request["WindowId"] != null)
                    {
                        btnCancelar.Listeners.Click.Handler += $"getRoot(window)['{System.Web.HttpUtility.JavaScriptStringEncode(Request["WindowId"])}'].windowObject.destroy();";
                    }
                    else
                    {
                        btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    }
                }
            }

            this.TopBar.Items.Add(btnCancelar);
        }

        #endregion Confirmar e Cancelar

        #endregion SetarBotões

        /// <summary>
        /// Copies ToolBarItems into TopBar. Example: with items A, B, C and ToolBarItemsAddOnEnd
        /// false, they are inserted at positions 0, 1, 2, so they end up first and in declared
        /// order ahead of the built-in buttons.
        /// </summary>
        public void AddToolBarItems()
        {
            var qtd = 0;
            foreach (Ext.Net.Component toolBarItem in ToolBarItems)
            {
                if (this.ToolBarItemsAddOnEnd)
                {
                    this.TopBar.Items.Add(toolBarItem);
                }
                else
                {
                    this.TopBar.Items.Insert(qtd, toolBarItem);
                }

                qtd++;
            }
        }

        /// <summary>
        /// Forwards to GridPanel, which places the item in MenuAcoes; MenuAcoes must already exist,
        /// so call this after OnInit.
        /// </summary>
        public void AddMenuItemAcoes(MenuItem menuItem)
        {
            this.GridPanel.AddMenuItemAcoes(this.MenuAcoes, menuItem);
        }

        #endregion Methods

        #region Overrides

        /// <summary>
        /// The base call comes first, then the whole layout is built before Page_Load runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.SetLayoutControls();
        }

        /// <summary>
        /// Completes the setup that needs the page id and the request: search-config and profile
        /// buttons, double-click routing, lookup-window mode, menu scripts and custom toolbar
        /// items; any exception is shown and the parent container is destroyed.
        /// </summary>
        protected virtual void Page_Load(object sender, EventArgs e)
        {
            string pageId = null;
            PageVO page = Repository.Paginas.Get(Request.AppRelativeCurrentExecutionFilePath);

            if (page != null)
            {
                pageId = page.Id.FormatInteger();
            }

            // A PageId in the query string wins over the id registered for the current path.
            this.PageId = this.Page.Request.QueryString["PageId"] ?? pageId;

            // Holds the small icon buttons that go inside the search button's menu.
            CompositeField field = new CompositeField()
            {
                ID = "compositeField_btnPreferences"
            };

            if (this.IsNaoConfigurarPesquisa == false)
            {
                PButton btnConfigurarPesquisa = new PButton()
                {
                    ID = "btnConfigurarPesquisa",
                    Cls = "css-class-btn-configurar-pesquisa",
                    IconCls = "css-class-iconAcoes",
                    StyleSpec = "margin-top:0px;",
                    IsBlockScreen = false
                };

                // The click script hides the filter menu and opens the search-config page in a new
                // tab, passing this page's id as PageConfigId.
                btnConfigurarPesquisa.Listeners.Click.Handler += string.Format("{0}.hide();", this.GridPanel.BtnFilters.Menu.Primary.ClientID) +
                                ControlUtils.AddTab(this.TabPanel.ClientID, "FilterConfig", "Config. Pesquisa",
                                                    ControlUtils.ResolveUrl(this.Page, "~/Sistema/FrmUsuarioFiltroConfig.aspx", string.Format("?PageConfigId={0}", this.PageId)));

                // The user's IsPodeConfigurarGrids flag is loaded and checked only on the first
                // request; without it the button is hidden.
                if (!this.IsPostBack)
                {
                    UsuarioVO usuario = this.Page.GetUsuarioLogado();
                    usuario = usuario.FillEntity(() => usuario.IsPodeConfigurarGrids);

                    if (!usuario.IsPodeConfigurarGrids)
                    {
                        btnConfigurarPesquisa.Visible = false;
                    }
                }

                field.Items.Add(btnConfigurarPesquisa);
            }

            // Profile and column-width buttons exist only for customizable grids; otherwise the
            // profile filter button is hidden.
            if (this.GridPanel.IsNotCostumizableGrid == false)
            {
                PButton btnSalvarPerfil = new PButton()
                {
                    ID = "btnSalvarPerfil",
                    Cls = "css-class-btn-configurar-pesquisa",
                    IconCls = "css-class-iconSave",
                    StyleSpec = "margin-top:0px;"
                };

                btnSalvarPerfil.DirectEvents.Click.Event += btnSalvarPerfil_Click;

                PButton btnSalvarWidth = new PButton()
                {
                    ID = "btnSalvarWidth",
                    Cls = "css-class-btn-configurar-pesquisa",
                    IconCls = "css-class-iconRegua",
                    StyleSpec = "margin-top:0px;"
                };

                PButton btnResetWidth = new PButton()
                {
                    ID = "btnResetWidth",
                    Cls = "css-class-btn-configurar-pesquisa",
                    IconCls = "css-class-iconReguaCancela",
                    StyleSpec = "margin-top:0px;"
                };

                // Only btnSalvarPerfil gets a handler here; the width buttons and the profile
                // window's Confirm button are handed to GridPanel.
                this.GridPanel.BtnPerfil = this.btnConfirmarPerfil;
                this.GridPanel.BtnSalvarWidth = btnSalvarWidth;
                this.GridPanel.BtnResetWidth = btnResetWidth;

                field.Items.Add(btnSalvarPerfil);
                field.Items.Add(btnSalvarWidth);
                field.Items.Add(btnResetWidth);

                this.btnFilters.Menu.Primary.Items.Add(field);
                // Needs btnFiltersPerfil, which SetButtonPesquisar created during OnInit.
                this.ConfigurePerfils();
            }
            else
            {
                this.btnFiltersPerfil.Hide();
            }

            if (this.IsEditarDetalharDuploClick)
            {
                // The screen is blocked before the row double-click request and unblocked when it
                // completes.
                this.GridPanel.DirectEvents.RowDblClick.Before += ExtHelper.BlockScreen();

                // If the user prefers editing but EditarCadastro is null, no handler is attached
                // at all; DetalharCadastro is used only when editing is not the preference.
                if (PreferenciaUsuarioCadastroBusiness.IsCadastroEditar(PageUtils.GetEmpresaLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page)))
                {
                    if (this.EditarCadastro != null)
                    {
                        this.GridPanel.DirectEvents.RowDblClick.Event += (x, ev) => this.EditarCadastro(x, ev);
                    }
                }
                else if (this.DetalharCadastro != null)
                {
                    this.GridPanel.DirectEvents.RowDblClick.Event += (x, ev) => this.DetalharCadastro(x, ev);
                }

                this.GridPanel.DirectEvents.RowDblClick.Complete += ExtHelper.UnblockScreen();
            }

            try
            {
                // Cleared here because SetButtonAcoes has already used it during OnInit.
                this.isSearchOnly = false;

                if (this.Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection queryString = this.Page.Request.QueryString;
                    if (queryString["TipoJanela"] != null)
                    {
                        // Lookup-window mode starts only when TipoJanela is exactly "Consulta".
                        this.isSearchWindow = queryString["TipoJanela"].Equals("Consulta");

                        if (this.isSearchWindow)
                        {
                            this.inputSearchResult = queryString["InputSearchResult"];
                            this.inputSearchResultDescription = queryString["InputSearchResultDescription"];
                            // Convert.ToBoolean returns false for a missing value, so an absent
                            // IsMoveNextFocusOnCloseWindow turns the flag off.
                            this.isMoveNextFocusOnCloseWindow = Convert.ToBoolean(queryString["IsMoveNextFocusOnCloseWindow"]);
                            this.inputUniqueKeyExpression = EncryptUtils.Decrypt(queryString["InputUniqueKeyExpression"]);
                            this.btnAfterSearchClienteID = EncryptUtils.Decrypt(queryString["btnAfterSearchClienteID"]);
                            // The id of the field that opened this lookup goes to GridPanel.
                            this.GridPanel.ParentTriggerFieldId = inputSearchResult;

                            SetButtonsConfirmarCancelar();
                        }
                    }
                }

                if (this.MenuAcoes != null)
                {
                    // The print item is added to the Actions menu on every request.
                    this.GridPanel.AddButtonImprimirRegistros(this.MenuAcoes);

                    if (this.Page.IsPostBack == false)
                    {
                        // string.Format with no arguments only turns {{ into {. On the first show
                        // of the menu, this script nudges the active iframe's width by -1 and +1
                        // and marks it as adjusting (1).
                        this.MenuAcoes.Listeners.BeforeShow.Handler +=
                            string.Format(@"
                            if(top.tabPanelPrincipal){{
                                var iframe = top.tabPanelPrincipal.activeTab.iframe;
                                if (iframe.isLayoutAjdusted === undefined) {{
                                    iframe.isLayoutAjdusting = 1;
                                    iframe.setWidth(iframe.getWidth() - 1);
                                    iframe.setWidth(iframe.getWidth() + 1);
                                    iframe.isLayoutAjdusted = true;
                                }}
                            }}
                        ");
                        // While the iframe is marked as adjusting (1), the next hide of the menu
                        // is cancelled by returning false and the mark moves to 2, so later hides
                        // go through.
                        this.MenuAcoes.Listeners.BeforeHide.Handler +=
                                        string.Format(@"
                            if(top.tabPanelPrincipal){{
                                var iframe = top.tabPanelPrincipal.activeTab.iframe;
                                if (iframe.isLayoutAjdusting === 1) {{
                                    iframe.isLayoutAjdusting = 2;
                                    return false;
                                }}
                            }}
                        ");
                    }
                }

                if (this.Page.IsPostBack == false)
                {
                    if (this.IsHideStrip)
                    {
                        // Hides the tab strip on the client after rendering, leaving only the tab
                        // content visible.
                        this.TabPanel.Listeners.AfterRender.Handler += "this.stripWrap.dom.hidden = true;";
                    }
                }

                // Runs on every request, after the lookup-window buttons, so custom items inserted
                // at the front stay ahead of them.
                this.AddToolBarItems();
                ControlUtils.DoLayout(this.GridPanel);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
        }

        /// <summary>
        /// Loads the logged user's saved profiles for this page into the profile menu; nothing is
        /// done when the page id is not registered or the grid ignores dynamic configuration.
        /// </summary>
        private void ConfigurePerfils()
        {
            int pageId = PageId.ToInteger();
            PageVO pageVO = null;
            if (Repository.PaginasById.ContainsKey(pageId))
            {
                pageVO = Repository.PaginasById[pageId];
            }

            if (pageVO != null && !this.GridPanel.IsIgnoreDynamicGridConfiguration())
            {
                UsuarioFiltroPerfilConfigVO usuarioFiltroPerfilConfigVO = new UsuarioFiltroPerfilConfigVO();

                IList<UsuarioFiltroPerfilConfigVO> listPerfilConfigVO =
                    usuarioFiltroPerfilConfigVO.GetAll(() => usuarioFiltroPerfilConfigVO.Id, () => usuarioFiltroPerfilConfigVO.NomePerfil, () => usuarioFiltroPerfilConfigVO.FilterPerfil,
                       DetachedCriteria.New(() => usuarioFiltroPerfilConfigVO.Page.Id == pageId,
                                            () => usuarioFiltroPerfilConfigVO.Usuario.Id == this.Page.GetUsuarioLogado().Id));

                // With no saved profiles the profile button is disabled; otherwise one menu item
                // is built per profile and the button is enabled.
                if (listPerfilConfigVO.Count < 1)
                {
                    this.btnFiltersPerfil.Disabled = true;
                }
                else
                {
                    foreach (UsuarioFiltroPerfilConfigVO perfilConfigVO in listPerfilConfigVO)
                    {
                        this.CriarMenuItemPerfil(perfilConfigVO);
                    }

                    this.btnFiltersPerfil.Disabled = false;
                }
            }
        }

        /// <summary>
        /// Builds a menu item for one profile, with a delete icon inside it; both IDs contain the
        /// profile id, so they are unique per profile and the same on every request.
        /// </summary>
        private Ext.Net.MenuItem CriarMenuItemPerfil(UsuarioFiltroPerfilConfigVO usuarioFiltroPerfil)
        {
            var menuItem = new PMenuItem()
            {
                ID = "MenuItem" + usuarioFiltroPerfil.Id.ToString(),
                Text = usuarioFiltroPerfil.NomePerfil,
            };

            ImageButton btnDel = new ImageButton()
            {
                ID = "btnExcluirPerfil_" + usuarioFiltroPerfil.Id.ToString(),
                ImageUrl = this.Page.ResolveUrl("~\\Imagens\\Icons\\Cancel.png"),
                StyleSpec = "margin-top: -16px; margin-left: 195px;",
                Width = 16,
                Height = 16
            };

            menuItem.ContentControls.Add(btnDel);
            this.btnFiltersPerfil.Menu.Primary.Items.Add(menuItem);

            // The delete request sends the item's client id, the profile's primary key and a
            // Confirmacao value; btnExcluirPerfil_Click continues only when Confirmacao is the
            // text "true".
            btnDel.DirectEvents.Click.ExtraParams.Add(new Parameter("menuItemClientID", menuItem.ClientID, ParameterMode.Raw));
            btnDel.DirectEvents.Click.ExtraParams.Add(new Parameter("usuarioFiltroPerfilPrimaryKey", usuarioFiltroPerfil.PrimaryKey, ParameterMode.Raw));
            btnDel.DirectEvents.Click.ExtraParams.Add(new Parameter("Confirmacao", String.Format("confirmar('Deseja realmente excluir o perfil?')"), ParameterMode.Value));
            // While the delete request runs, the item is flagged with disableClick, so the item's
            // own click handler (guarded below) ignores the click that reaches it from the icon.
            btnDel.DirectEvents.Click.Before += menuItem.ClientID + ".disableClick = true;";
            btnDel.DirectEvents.Click.Complete += menuItem.ClientID + ".disableClick = false;";
            btnDel.DirectEvents.Click.Event += btnExcluirPerfil_Click;

            // The stored FilterPerfil JSON is sent raw, so it reaches the server as the profile's
            // filter values.
            menuItem.DirectEvents.Click.ExtraParams.Add(new Parameter("usuarioFiltroPerfil", usuarioFiltroPerfil.FilterPerfil, ParameterMode.Raw));
            menuItem.DirectEvents.Click.ExtraParams.Add(new Parameter("menuItemClientID", menuItem.ClientID, ParameterMode.Raw));
            menuItem.DirectEvents.Click.Before += "if (" + menuItem.ClientID + ".disableClick == true) { return false; }";
            menuItem.DirectEvents.Click.Event += menuItemPerfil_Click;
            return menuItem;
        }

        #region Eventos perfil

        /// <summary>
        /// Applies a saved profile by building one client script: every filter of the grid's search
        /// config is cleared, then filters with a saved value are set again, and finally the grid
        /// is reloaded.
        /// </summary>
        public void menuItemPerfil_Click(object sender, DirectEventArgs e)
        {
            string js = "";

            string usuarioFiltroPerfil = e.ExtraParams["usuarioFiltroPerfil"];
            ISerializer serializer = SerializerFactory.CreateSerializer(SerializationType.Json); //default
            var valueFilterCollection = serializer.Deserialize<FilterConfigDefaultJsonCollection>(usuarioFiltroPerfil);

            foreach (KeyValuePair<string, Filter> s in this.GridPanel.SearchConfig.FiltersByName)
            {
                // Each filter's client component id is this control's ClientID, an underscore and
                // the filter name.
                string clientId = this.ClientID + "_" + s.Key;
                js += string.Format("if (Ext.getCmp('{0}') != undefined) {{ {0}.clear(); }}", clientId);

                Filter filter = s.Value;

                FilterDefaultConfig valueDefaultConfig = valueFilterCollection.Get(s.Key);
                if (valueDefaultConfig != null)
                {
                    // Entity filters are rebuilt from the stored key and sent as a serialized
                    // entity. Example: a profile holding only Status=2 clears every filter, sets
                    // Status to 2 if it is an enum filter, and leaves the rest empty; values of
                    // other filter types are never restored.
                    if (s.Value.FilterType.IsEntityClass())
                    {
                        PelnoDexEntity objEntitie = EntityUtils.InitializeEntity<PelnoDexEntity>(filter.FilterType.FullName);
                        objEntitie = objEntitie.FillEntity(valueDefaultConfig.DefaultValue, ((Entity)objEntitie).DefaultTextExpressions);

                        js += string.Format("{0}.setEntity({1});", clientId, EntitySerializationUtils.EntitySerializeJSON(PEntitySearchField.EntitySerializeStatic(objEntitie, ExpressionProcessor.GetFullQualifiedAccessPaths(((Entity)objEntitie).DefaultTextExpressions))));
                    }
                    else if (s.Value.FilterType.IsEnum)
                    {
                        js += string.Format("{0}.setValue({1});", clientId, JSON.Serialize(valueDefaultConfig.DefaultValue));
                    }
                }
            }

            // The script runs only while the menu item exists and is not flagged by the delete
            // icon; it then applies the values and reloads the grid.
            ControlUtils.Call(String.Format("if({0} != null) {{ if ({0}.disableClick === undefined || {0}.disableClick === false) {{{1} ; {2}.reload();}}}}", e.ExtraParams["menuItemClientID"], js, GridPanel.ClientID));
        }

        /// <summary>
        /// Deletes a profile by its primary key; an empty key or a Confirmacao other than "true"
        /// leaves everything unchanged.
        /// </summary>
        public void btnExcluirPerfil_Click(object sender, DirectEventArgs e)
        {

            try
            {
                string usuarioFiltroPerfilPrimaryKey = e.ExtraParams["usuarioFiltroPerfilPrimaryKey"];

                if (usuarioFiltroPerfilPrimaryKey.IsEmpty() == false)
                {
                    if (e.ExtraParams["Confirmacao"] != "true")
                    {
                        return;
                    }

                    string menuPerfilClientID = e.ExtraParams["menuItemClientID"];

                    UsuarioFiltroPerfilConfigVO filtroPerfilConfigVO = new UsuarioFiltroPerfilConfigVO();
                    filtroPerfilConfigVO.SetPrimaryKey(usuarioFiltroPerfilPrimaryKey);
                    EntityUtils.DeleteSingleOperation(filtroPerfilConfigVO);

                    ControlUtils.ShowMessageBox("Perfil excluido.");
                    // The item is only hidden on the client; ConfigurePerfils rebuilds the menu
                    // from the database on the next Page_Load, so the deleted profile does not
                    // come back.
                    ControlUtils.Call(string.Format("{0}.hide();", menuPerfilClientID));
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Opens the name dialog empty; nothing happens when the grid exposes no profile
        /// components.
        /// </summary>
        public void btnSalvarPerfil_Click(object sender, DirectEventArgs e)
        {
            if (this.GridPanel.ComponentsPerfil == null)
            {
                return;
            }

            ControlUtils.LimpaTodosOsCamposNoContainer(this.Window);
            this.Window.Show();
        }

        /// <summary>
        /// Saves the current filter values as a named profile for this user and page; an empty
        /// name, a name already used by this user on this page, or no filled filter shows a message
        /// and closes the dialog without saving.
        /// </summary>
        public void btnConfirmarPerfil_Click(object sender, DirectEventArgs e)
        {
            #region Validações de salvar

            if (txtPerfilNome.Text.IsEmpty())
            {
                ControlUtils.ShowMessageBox("Nome de perfil vazio.");
                this.Window.Hide();
                return;
            }

            UsuarioFiltroPerfilConfigVO usuarioFiltroPerfilConfigVO = new UsuarioFiltroPerfilConfigVO();
            // The duplicate check matches page id, logged user and the exact name text.
            var entityExists = usuarioFiltroPerfilConfigVO.GetEntityByCriteria(() => usuarioFiltroPerfilConfigVO.Id, DetachedCriteria.New(() => usuarioFiltroPerfilConfigVO.Page.Id == PageId.ToInteger(),
                                                                                                                                       () => usuarioFiltroPerfilConfigVO.Usuario.Id == this.Page.GetUsuarioLogado().Id,
                                                                                                                                       () => usuarioFiltroPerfilConfigVO.NomePerfil ==txtPerfilNome.Text));
            if (entityExists != null)
            {
                ControlUtils.ShowMessageBox("Nome de perfil já usado.");
                this.Window.Hide();
                return;
            }

            #endregion Validações de salvar

            ISerializer serializer = SerializerFactory.CreateSerializer(SerializationType.Json); //default
            FilterConfigPerfilJsonCollection valueCollectionDefaultConfig = new FilterConfigPerfilJsonCollection();

            // Values come from ExtraParams keyed by each component's ClientID, and only non-empty
            // values count. Entity search fields are filled with the text so that their entity and
            // primary key can be read; combo boxes store the raw value, and other component types
            // are skipped.
            foreach (Component component in GridPanel.ComponentsPerfil)
            {
                if (e.ExtraParams[component.ClientID] != null && e.ExtraParams[component.ClientID] != "")
                {
                    if (component is PEntitySearchField)
                    {
                        ((Ext.Net.TextFieldBase)((PEntitySearchField)component)).Text = e.ExtraParams[component.ClientID];
                        PelnoDexEntity entity = ((PEntitySearchField)component).GetEntity<PelnoDexEntity>();
                        valueCollectionDefaultConfig.Add(component.ID, new FilterDefaultConfig(entity.PrimaryKey));
                    }
                    else if (component is PComboBox)
                    {
                        valueCollectionDefaultConfig.Add(component.ID, new FilterDefaultConfig(e.ExtraParams[component.ClientID]));
                    }
                }
            }

            if (valueCollectionDefaultConfig.Count < 1)
            {
                ControlUtils.ShowMessageBox("Não foi possível definir perfil pois não foi inserido nenhum parâmetro.");
                this.Window.Hide();
                return;
            }

            UsuarioFiltroPerfilConfigVO usuarioFiltroPerfil = new UsuarioFiltroPerfilConfigVO();
            usuarioFiltroPerfil.Usuario = this.Page.GetUsuarioLogado();
            // The page reference is built from the id alone instead of being loaded from the
            // database.
            usuarioFiltroPerfil.Page = new PageVO();
            usuarioFiltroPerfil.Page.SetEntityId(PageId);
            usuarioFiltroPerfil.Page.MakeLoaded();
            usuarioFiltroPerfil.NomePerfil = txtPerfilNome.Text;
            usuarioFiltroPerfil.FilterPerfil = serializer.Serialize(valueCollectionDefaultConfig);

            usuarioFiltroPerfil.Save();

            // The new profile gets its menu item at once, so it can be used without reloading the
            // page.
            Ext.Net.MenuItem item = CriarMenuItemPerfil(usuarioFiltroPerfil);

            item.AddTo(this.btnFiltersPerfil.Menu.Primary);

            this.Window.Hide();
        }

        #endregion Eventos perfil

        #region Itens ToolBar Grid

        /// <summary>
        /// Reads confirmaExclusao from the request; a value that is not boolean text makes
        /// Convert.ToBoolean throw, and the error is shown as an application error.
        /// </summary>
        protected void itemToolbarExcluir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                bool isConfirmacao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);
                if (!isConfirmacao)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion Itens ToolBar Grid

        #region ExtEvent btnConfirmar

        /// <summary>
        /// Lookup-window parameters, filled from the query string in Page_Load; the two ids marked
        /// as encrypted are decrypted first.
        /// </summary>
        private string inputSearchResult = "";
        private string inputSearchResultDescription = "";
        private string inputUniqueKeyExpression = "";
        private bool isMoveNextFocusOnCloseWindow = true;
        private string btnAfterSearchClienteID = "";

        /// <summary>
        /// Builds the Confirm button's client script: it needs a selected row, finds the opening
        /// trigger field stored on the parent window under WindowId, clears its entity, and posts
        /// the selected row's id with the field's id and pre-filters to
        /// PEntitySearchField.WebServiceWindowURL.
        /// </summary>
        private string btnConfirmar_ListenerClick()
        {
            string windowId = Request["WindowId"];
            // WindowId is encoded once and reused everywhere it is embedded in quoted script.
            string windowIdJs = System.Web.HttpUtility.JavaScriptStringEncode(windowId);
            string inputTriggerBoxId = string.Format("getRoot(parent)['{0}'].result_triggerBoxId", windowIdJs);

            // On success the host window is destroyed, through WindowId when it is present or the
            // generic parent script otherwise; the trigger field is re-enabled and the screen
            // unblocked whether the request succeeds or fails.
            var js = $@"
                var grid = {this.GridPanel.ClientID};
                
                var selected = grid.getSelectionModel().getSelected();
                if (selected == null) {{
                    alert('É necessário selecionar uma linha do grid!');
                    return false;
                }}

                var triggerFieldReference = {inputTriggerBoxId};
                triggerFieldReference.clearEntity();

                Ext.net.DirectEvent.confirmRequest({{
                    cleanRequest: true,
                    json: true,
                    type: 'load',
                    url: '{PEntitySearchField.WebServiceWindowURL}',
                    method: 'POST',
                    extraParams: {{
                        'Value': triggerFieldReference.Entity.DefaultId,
                        'data': {{ 
                            ...PrepareDropDownSearchParameters(null, triggerFieldReference.id, triggerFieldReference, '{windowIdJs}'),
                            UniqueKey: triggerFieldReference.Entity.DefaultId,
                            PrimaryKey: selected.id,
                            PreFilters: triggerFieldReference.serializePreFilters()
                        }}
                    }},
                    userSuccess: function(response, result, el, type, action, extraParams, o) {{
                        {(windowId.IsEmpty() ? ControlUtils.GetDestroyParentControl() : $"getRoot(window)[\"{windowIdJs}\"].windowObject.destroy();")}
                    }},
                    userComplete: function(response, result, el, type, action, extraParams, o) {{
                        triggerFieldReference.enable();
                        unblockScreen();
                    }},
                    control: this,
                    action: 'SpecialKey'
                }});
            ";

            return js;
        }
        #endregion ExtEvent btnConfirmar

        public void ReloadGrid()
        {
            this.GridPanel.Reload();
        }

        public void AddPreFilter(Expression<Func<object>> expression, object value, bool isStatelessValue = true)
        {
            this.GridPanel.AddPreFilter(expression, value, isStatelessValue);
        }

        /// <summary>
        /// Hides only the main layout; the profile window is a separate control and is not
        /// affected.
        /// </summary>
        public void Hide()
        {
            this.Layout.Hide();
        }

        /// <summary>
        /// Triggers the search on the client by firing the apply-filters button's click event, so
        /// it works only after OnInit has created that button.
        /// </summary>
        public void FireSearch()
        {
            ControlUtils.Call($"{this.btnApplyFilters.ClientID}.fireEvent('click');");
        }

        /// <summary>
        /// Reads the first selection model by index and casts it with "as"; the result is null when
        /// that model is not a RowSelectionModel.
        /// </summary>
        public RowSelectionModel GetSelectionModel()
        {
            return GridPanel.SelectionModel[0] as RowSelectionModel;
        }

        /// <summary>
        /// Throws InvalidOperationException when no row is selected; without an argument it checks
        /// the grid's own selection model.
        /// </summary>
        public void ValidarSeContemSelecao(RowSelectionModel selectionModel = null)
        {
            selectionModel = selectionModel ?? this.GetSelectionModel();

            if (selectionModel.SelectedRows.Count < 1)
            {
                throw new InvalidOperationException($"É necessário selecionar pelo menos uma linha do grid.");
            }
        }

        /// <summary>
        /// Requires exactly one selected row. Example: 0 rows throws the "select a row" message, 3
        /// rows throws the "select only one row" message, and 1 row passes.
        /// </summary>
        public void ValidarSeContemApenasUmaSelecao(RowSelectionModel selectionModel = null)
        {
            selectionModel = selectionModel ?? this.GetSelectionModel();
            
            if (selectionModel.SelectedRows.Count < 1)
            {
                throw new InvalidOperationException($"É necessário selecionar uma linha do grid.");
            }

            if (selectionModel.SelectedRows.Count > 1)
            {
                throw new InvalidOperationException($"Selecione apenas uma linha do grid.");
            }
        }

        #endregion Overrides
    }
}
