/*
 * Builds a server-side Ext.Net grid that owns its own store, row selection model, grid view,
 * paging toolbar with a page-size combo, footer bar, hidden filter field and optional cell
 * tooltip, and wires them to client script functions. The constructor creates these parts, and
 * OnInit suffixes their IDs with the grid ID and adds them to the grid. OnLoad runs once per
 * instance. It reads MenuId, PageId and PreFilters from the query string, prepares data controls
 * and filters, and raises GridLoad. On a first request with AutoLoad it also starts an initial
 * RefreshData. OnPrepareGrid and OnPrepareGridFilters combine the cached page record with the
 * logged-in user's saved settings, let subscribers adjust them, and write page-level configuration
 * back only when its serialized text changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using PelnoDex.Domain.Contracts;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Business.Sistema;
using Veltatec.Serialization.Serializers;
using Veltatec.Serialization.Enums;

namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    [ToolboxData("<{0}:UcGridPanel runat=\"server\" />")]
    public partial class UcGridPanel : PGridPanel
    {       

        public const string GET_GRID_DATA_DEFAULT_API_URL = "api/UcGridPanelBase/GetGridData";
        /// <summary>
        /// Key into HttpContext.Items that IsLockingGridView reads when no explicit value was set,
        /// so one request-wide flag can switch grids to a locking view.
        /// </summary>
        public const string IS_LOCKING_GRID_VIEW = "IsLockingGridView";
        public const string ACCESS_PATH = "accessPath";

        #region Constructor

        /// <summary>
        /// Width used for filter field labels; the constructor sets it to 75.
        /// </summary>
        protected int FiltersLabelWidth { get; set; }

        private float columnTotalSize;
        private float pageHeight;
        private float pageWidth;
        private float spaceSize ;

        /// <summary>
        /// Raw PreFilters query-string value captured in OnLoad; it stays null when the request
        /// carries no query string.
        /// </summary>
        protected string preFiltersQueryString;
        protected bool hasFilterAll;
        /// <summary>
        /// Created in OnInit rather than the constructor, because choosing between LockingGridView
        /// and GridView depends on IsLockingGridView, which may read HttpContext.Items.
        /// </summary>
        protected GridView viewField;
        /// <summary>
        /// Built in the constructor with remote sorting and a PageProxy; OnInit suffixes its ID and
        /// adds it to the Store collection.
        /// </summary>
        protected Store storeField;
        protected RowSelectionModel selectionModelField;

        public bool IgnoreClearPreFiltersOnRefresh { get; set; }
        public Type EntityType { get; set; }
        public Type FatherEntityType { get; set; }

        public PHidden HiddenFilters { get; set; }
        public PHidden HiddenPreFilters { get; set; }
        public PTextBox TxtFiltroTodos { get; set; }
        public PButton BtnFiltersPerfil { get; set; }
        public PButton BtnApplyFilters { get; set; }
        /// <summary>
        /// OnPrepareGridFilters copies every store base parameter into the click extra params of
        /// each item here, so items must be added before filters are prepared.
        /// </summary>
        public List<MenuItem> MenuItemSendFilterList { get; set; }
        public ParameterCollection FilterParams { get; set; }
        public PButton BtnConfirmarConsulta { get; set; }
        public Toolbar TopBarControl { get; set; }
        public ToolTip ToolTipControl { get; set; }
        public Toolbar FooterToolBar { get; set; }

        public SearchConfig SearchConfig { get; set; }

        public ComboBox PagingComboBox { get; set; }

        public PagingToolbar PagingToolbar { get; set; }

        public SearchConfigXml SearchConfigXml { get; set; }

        #region Component index

        protected int currentComponentIndex = 0;

        #endregion

        #region FilterCollection index

        protected int curretFilterCollectionIndex = 0;

        #endregion

        public ParameterCollection FilterParameters { get; set; }

        public List<Component> ComponentsPerfil = new List<Component>();

        /// <summary>
        /// Deserialized in OnPrepareGridFilters from the user's saved filter JSON; null when the
        /// user has none or dynamic configuration is ignored.
        /// </summary>
        public HashSet<string> UsuarioFilterConfig { get; set; }

        public FilterConfigDefaultJsonCollection UsuarioFilterDefaultConfig { get; set; }

        /// <summary>
        /// Created empty on a first request when the page record has no FilterConfig;
        /// PrepareGridFilters subscribers can fill it, and it is then serialized into the page
        /// record.
        /// </summary>
        public FilterConfigJsonCollection FilterConfigToSave { get; set; }

        /// <summary>
        /// When true and PageId is still 0, OnLoad requires a PageId query-string value; without it
        /// an error is shown and the window is closed.
        /// </summary>
        public bool HasPageId { get; set; } 
        public bool HasPagination { get; set; }

        public int PageId { get; set; }

        public int MenuId { get; set; }

        public bool IsDataControlsReady { get; set; }

        /// <summary>
        /// Set at the end of OnPrepareGridFilters so later calls in the same request do nothing.
        /// </summary>
        public bool AlreadyPreparedGridFilters { get; set; }

        public bool IsAndBetweenFilterSets { get; set; }

        public bool AlreadyLoaded { get; set; }

        public bool IsFilterInitialized { get; set; }

        protected bool HasFiltersAtLeastOne{ get; set; }

        public bool HideToolTip { get; set; }
        
        public PButton BtnPerfil { get; set; }

        /// <summary>
        /// OnLoad only does its work while this is 0 and increments it first, so further OnLoad
        /// calls on the same instance are skipped.
        /// </summary>
        public int TimesLoaded = 0;
        
        public string ParentTriggerFieldId = "undefined";

        /// <summary>
        /// Passed through ConvertibleUtils.ToInteger as the page limit for the initial automatic
        /// load in OnLoad.
        /// </summary>
        public int? PageSize { get; set; }

        public ParameterCollection CustomParameters { get; set; }

        /// <summary>
        /// Copied into a fresh collection for the first automatic load, so that load does not add
        /// to this list.
        /// </summary>
        public ParameterCollection InitialBaseParam = new ParameterCollection();

        private PButton btnFilters;
        public PButton BtnFilters
        {
            get { return btnFilters; }
            // On a first request only, appends a BeforeHide handler to the button's primary menu
            // that returns beforeMenuHide(item), letting client code decide whether the menu
            // hides. The setter reads Page, so the control must already belong to a page.
            set
            {
                btnFilters = value;

                if (!Page.IsPostBack)
                {
                    if (btnFilters != null && btnFilters.Menu.Primary != null)
                    {
                        var primaryMenu = ((Menu)btnFilters.Menu.Primary);
                        primaryMenu.Listeners.BeforeHide.Handler += @"
                                return beforeMenuHide(item);
                        ";
                    }
                }
            }
        }

        /// <summary>
        /// Width of the filter-all text box, 355 unless changed.
        /// </summary>
        private int txtFiltroTodosWidth = 355;
        public int TxtFiltroTodosWidth
        {
            get
            {
                return txtFiltroTodosWidth;
            }

            set
            {
                txtFiltroTodosWidth = value;
            }
        }

        public bool? _isLockingGridView;

        public bool IsLockingGridView
        {
            set { _isLockingGridView = value; }
            // Precedence: an explicitly set _isLockingGridView wins, then the value stored in
            // HttpContext.Items under IS_LOCKING_GRID_VIEW, then false. Example: nothing set and
            // Items holds true gives true.
            get
            {
                if (_isLockingGridView != null)
                    return ConvertibleUtils.ToBoolean(_isLockingGridView);
                if (Context.Items.Contains(IS_LOCKING_GRID_VIEW))
                    return (bool) Context.Items[IS_LOCKING_GRID_VIEW];
                return false;
            }
        }
        public RowSelectionModel RowSelecionModel
        {
            get
            {
                // Casts the primary selection model, so a selection model of another kind fails
                // here.
                return (RowSelectionModel)SelectionModel.Primary;
            }
            set
            {
                // Replaces any existing selection model and renames the new one to
                // rowSelectionModelGridPanel_ plus the grid ID.
                SelectionModel.Clear();
                value.ID = "rowSelectionModelGridPanel_" + ID;
                SelectionModel.Add(value);
            }
        }

        public Store StorePrimary { get { return this.Store.Primary; } }

        public PButton BtnSalvarWidth { get; set; }

        public PButton BtnResetWidth { get; set; }

        public bool IsIgnoreGridPerfis { get; set; }

        public bool IsConsultaPadrao { get; set; }
        public bool IsNotCostumizableGrid { get; set; }

        public List<AbstractExpression> PreFilters { get; set; }

        public bool HeaderBorder { get; set; }

        /// <summary>
        /// Only creates and configures the child components; they are suffixed and attached to the
        /// grid later in OnInit.
        /// </summary>
        public UcGridPanel()
        {
            CustomParameters = new ParameterCollection();
            MenuItemSendFilterList = new List<MenuItem>();
            PreFilters = new List<AbstractExpression>();

             SearchConfig = new SearchConfig();
             SearchConfig.GridPanel = this;

            FiltersLabelWidth = 75;

            HeaderBorder = true;

            this.TrackMouseOver = true;

            PageProxy proxy = new PageProxy();

            storeField = new Store();
            storeField.ID = "storeGridPanel";
            ((StoreBase)storeField).RemoteSort = true;
            ((StoreBase)storeField).Proxy.Add(proxy);
            // Refreshes requested by the store are routed to Store_RefreshData.
            storeField.RefreshData += new Store.AjaxRefreshDataEventHandler(Store_RefreshData);
            
            selectionModelField = new RowSelectionModel();
            selectionModelField.ID = "rowSelectionModelGridPanel";
            selectionModelField.SingleSelect = true;

            PagingToolbar pageToobar = new PagingToolbar();
            pageToobar.ID = "pagingToolBarGridPanel";
            pageToobar.DisplayInfo = true;
            // Ext.Net fills the placeholders with the first and last record shown and the total,
            // for example "21 a 40 de 95 registro(s)".
            pageToobar.DisplayMsg = "{0} a {1} de {2} registro(s)";
            pageToobar.EmptyMsg = "Sem registros para exibir";
            pageToobar.HideRefresh = true;
            pageToobar.Cls = "pagingToolBar";
            this.PagingToolbar = pageToobar;

            this.FooterToolBar = new Toolbar();
            this.FooterToolBar.ID = "gridBottomBar";
            this.FooterToolBar.StyleSpec = "padding: 0px;";

            HasPagination = true;
            this.LoadMask.ShowMask = true;
            this.StripeRows = true;
            this.HiddenFilters = new PHidden();
            this.HiddenFilters.ID = "HiddenFilters";
        }
        #endregion
        #region Events'n Delegats

        #region Record Events
        /// <summary>
        /// Subscribers receive the current pagination config and return the one to use instead.
        /// </summary>
        public event Func<PaginationConfig, PaginationConfig> BeforeSetPaginationConfig;
        public event Action<IList<IEntity>> BeforeFillStore;
        /// <summary>
        /// Receives the requested fields, the criteria, the ordering and two integers before the
        /// query runs.
        /// </summary>
        public event Action<IEnumerable<string>, DetachedCriteria, List<OrderBy>, int, int> BeforeExecuteQuery;
        public event Action<IList<IEntity>> AfterFillStore;
        public event Action<DetachedCriteria> FillDataComplete;
        /// <summary>
        /// Gives subscribers the entity manager, the criteria and the pagination config so they can
        /// change the query.
        /// </summary>
        public event Action<IEntityManager, DetachedCriteria, PaginationConfig> AlterCriteria;
        public event Action<IEntityManager, DetachedCriteria, QueryCommand> AlterCriteriaAfterQuery;
        public event Action<IEntityManager, IEntity, Disjunction> AlterCriteriaFilterAll;
        public event Action GridLoad;
        /// <summary>
        /// Lets a subscriber supply the entity list itself.
        /// </summary>
        public event Func<IList<IEntity>> FillDataCustom;
        #endregion

        public event Action PrepareGridFilters;

        public event Func<IDictionary<string, string>> ImprimiRegistrosAditionalParameters;

        /// <summary>
        /// Subscribing goes through RowSelecionModel, so at that moment the primary selection model
        /// must be a RowSelectionModel.
        /// </summary>
        public event ComponentDirectEvent.DirectEventHandler RowSelect 
        {
            add { this.RowSelecionModel.DirectEvents.RowSelect.Event += value; }
            remove { this.RowSelecionModel.DirectEvents.RowSelect.Event -= value; }
        }

        public event ConsultaEventHandler PrepareGridNotPostBack;
        /// <summary>
        /// Raised only when at least one handler is attached.
        /// </summary>
        public void OnPrepareGridNotPostBack(ConsultaEventArgs e)
        {
            if (PrepareGridNotPostBack != null) PrepareGridNotPostBack(e);
        }

        public event ConsultaEventHandler PrepareGrid;

        /// <summary>
        /// Dynamic configuration is ignored when IsIgnoreGridPerfis is set, or when neither
        /// PrepareGridFilters nor PrepareGridFiltersNotPostBack has a subscriber. For example, a
        /// page that handles only PrepareGrid gets no page or user configuration loaded.
        /// </summary>
        public bool IsIgnoreDynamicGridConfiguration()
        {
            return ( IsIgnoreGridPerfis 
                || (PrepareGridFilters == null && PrepareGridFiltersNotPostBack == null));
        }

        #endregion 
 
        #region Event Handler

        protected override void OnInit(EventArgs e)
        {
            try
            {
                base.OnInit(e);

                // The locking view keeps the set column widths (ForceFit off), while the plain
                // view stretches columns to fill the grid.
                if (IsLockingGridView)
                {
                    viewField = new LockingGridView();
                    viewField.ForceFit = false;
                    viewField.ID = "lockingGridViewGridPanel";
                }
                else
                {
                    viewField = new GridView();
                    viewField.ForceFit = true;
                    viewField.ID = "gridViewGridPanel";
                }

                viewField.MarkDirty = false;

                // These client listeners are assigned only on the initial request.
                if (!Page.IsPostBack)
                {
                    this.Listeners.ViewReady.Handler = "removeGridUnselectable(this.view);";
                    viewField.Listeners.Refresh.Handler = "removeGridUnselectable(this);";
                }

                // Each child ID gets "_" plus the grid ID, so several grids on one page get
                // distinct IDs. For example, grid gridClientes yields store
                // storeGridPanel_gridClientes.
                Store store = storeField;
                store.ID += "_" + ID;
                
                RowSelectionModel rowSelectionModel = selectionModelField;
                rowSelectionModel.ID += "_" + ID;

                PagingToolbar pagingToolbar = PagingToolbar;
                pagingToolbar.ID += "_" + ID;
                // Must follow the store ID suffix above, or the toolbar would point at the
                // unsuffixed store ID.
                PagingToolbar.StoreID = storeField.ID;
                
                Toolbar fooerBar = FooterToolBar;
                fooerBar.ID += "_" + ID;
                
                PHidden hiddenFilter = HiddenFilters;
                hiddenFilter.ID += "_" + ID;
                
                GridView gridView = viewField;
                gridView.ID += "_" + ID;

                // The view, store and selection model become part of the grid only here; before
                // OnInit these collections do not hold them.
                View.Add(viewField);
                Store.Add(storeField);
                SelectionModel.Add(selectionModelField);
                

                FooterToolBar.Items.Add(PagingToolbar);
                FooterBar.Add(FooterToolBar);
                Controls.Add(HiddenFilters);
                

                // Page-size choices run from 20 to 1000, with the first one selected. Its Select
                // handler passes the paging toolbar's client ID, taken after that toolbar's ID was
                // suffixed, to pagingComboBoxLoadData.
                PagingComboBox = new ComboBox();
                PagingComboBox.ID = "PagingComboBox_" + ID;
                PagingComboBox.Editable = false;
                PagingComboBox.Width = 70;
                PagingComboBox.Items.AddRange(new List<ListItem> { new ListItem("20", "20"), new ListItem("50", "50"), new ListItem("100", "100"), new ListItem("200", "200"), new ListItem("1000", "1000") });
                PagingComboBox.Listeners.Select.Handler = @"
                    pagingComboBoxLoadData(this, " + PagingToolbar.ClientID + @");
                ";
                PagingComboBox.SelectedIndex = 0;
                PagingToolbar.Items.Add(PagingComboBox);

                // The tooltip targets the grid view's main body and, through Delegate, reacts only
                // over cell elements. It stays up to 30000 ms and follows the mouse.
                if (!HideToolTip)
                {
                    ToolTipControl = new ToolTip();
                    ToolTipControl.ID = "RowTip";
                    ToolTipControl.DismissDelay = 30000;
                    // The doubled braces escape to literal braces: client ID grid1 gives
                    // "={grid1.getView().mainBody}", a raw client expression.
                    ToolTipControl.Target = String.Format("={{{0}.getView().mainBody}}", ClientID);
                    ToolTipControl.Delegate = ".x-grid3-cell";
                    ToolTipControl.Tag = ClientID;
                    ToolTipControl.TrackMouse = true;
                    ToolTipControl.Listeners.Show.Fn = "showTipGridCell";
                    
                    ToolTip toolTp = ToolTipControl;
                    toolTp.ID += "_" + ID;
                    
                    Controls.Add(ToolTipControl);
                }
            }catch
            {
                throw;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (TimesLoaded == 0) 
            {
                try
                {
                    TimesLoaded++;

                    // Without a ContextMenuID, a placeholder menu with one empty item is built and
                    // the client cell and grid context-menu functions are attached. Its client ID
                    // is sent to the browser only on the first request.
                    if (StringUtils.IsEmpty(ContextMenuID))
                    {
                        Menu cellContextMenu = new Menu();
                        cellContextMenu.ID = ID + "_contextMenu";
                        cellContextMenu.Items.Add(new MenuItem());
                        Controls.Add(cellContextMenu);

                        this.Listeners.CellContextMenu.Fn = "gridCellContextMenu";
                        this.Listeners.ContextMenu.Fn = "gridContextMenu";

                        if (!Page.IsPostBack)
                        {
                            ControlUtils.Call(this.ClientID + ".cellContextMenuId = '" + cellContextMenu.ClientID  + "';");
                        }
                    }

                    if (Page.Request.QueryString.Count > 0)
                    {
                        NameValueCollection qString = Page.Request.QueryString;

                        if (!StringUtils.IsEmpty(qString["MenuId"]))
                        {
                            // Convert.ToInt32 throws a FormatException for a non-numeric MenuId.
                            MenuId = Convert.ToInt32(qString["MenuId"]);
                        }

                        if (HasPageId)
                        {
                            // A PageId already set by code takes precedence over the query string.
                            if (this.PageId == 0)
                            {
                                if (!StringUtils.IsEmpty(qString["PageId"]))
                                {
                                    PageId = Convert.ToInt32(qString["PageId"]);
                                }
                                else
                                {
                                    ControlUtils.ShowApplicationError("Page id missing.");
                                    ControlUtils.CloseWindow();
                                }
                            }
                        }
                    }

                    if (Page.Request.QueryString.Count > 0)
                    {
                        NameValueCollection qString = Page.Request.QueryString;

                        // The indexer yields null when PreFilters is absent from a non-empty query
                        // string.
                        preFiltersQueryString = qString["PreFilters"];
                    }

                    // Order matters: data controls are prepared on the first request, filter
                    // preparation runs on every request and is guarded by
                    // AlreadyPreparedGridFilters, the first-request filter hook follows, and
                    // GridLoad fires last.
                    if (!Page.IsPostBack)
                    {
                        PrepareDataControls();
                    }

                    OnPrepareGridFilters();

                    if (!Page.IsPostBack)
                    {
                        OnPrepareGridFiltersNotPostBack();
                    }

                    if (GridLoad != null)
                        GridLoad();

                    // Client script from DisableNavigation for the row selection model is sent on
                    // every request.
                    ControlUtils.Call(PelnoDex.Web.UI.Entity.Utils.ExtHelper.DisableNavigation(this.RowSelecionModel));

                    if (!Page.IsPostBack)
                    {
                        ControlUtils.Call(PelnoDex.Web.UI.Entity.Utils.ExtHelper.SetUltimaConsultaText(this, ""));
                    }

                    if (this.BtnSalvarWidth != null)
                    {
                        // Raw-mode parameters are evaluated in the browser at click time, so the
                        // current column layout and total width are sent with the click.
                        this.BtnSalvarWidth.DirectEvents.Click.ExtraParams.Add(new Parameter("gridColumnInformation", String.Format("getGridColumnInformation({0})", this.ClientID), ParameterMode.Raw));
                        this.BtnSalvarWidth.DirectEvents.Click.ExtraParams.Add(new Parameter("gridTotalWidth", String.Format("getGridTotalWidth({0})", this.ClientID), ParameterMode.Raw));
                        this.BtnSalvarWidth.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnSalvarWidth_Click);
                    }
                    if (this.BtnResetWidth != null)
                    {
                        this.BtnResetWidth.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnResetWidth_Click);
                    }

                    // The first automatic load asks for offset 0 with the configured page size and
                    // the store's current sort direction and field. AutoLoad is then switched off,
                    // so the store does not load a second time.
                    if (!Page.IsPostBack && StorePrimary.AutoLoad && !SearchConfig.UseClientSideRenderer)
                    {
                        var baseParams = new ParameterCollection();
                        baseParams.AddRange(this.InitialBaseParam);

                        this.RefreshData(0, ConvertibleUtils.ToInteger(this.PageSize), this.StorePrimary.SortInfo.Direction, this.StorePrimary.SortInfo.Field, new StoreRefreshDataEventArgs
                        {
                            Parameters = baseParams
                        }, true, false);

                        this.StorePrimary.AutoLoad = false;
                    }

                } catch {
                    throw;
                }
            }
        }
        #region Events'n Delegats Handlers

        /// <summary>
        /// The method reads page and user grid configuration into SearchConfig, raises PrepareGrid,
        /// applies the user's default sort on a first request, and persists any changed page-level
        /// grid configuration.
        /// </summary>
        public void OnPrepareGrid(ConsultaEventArgs e)
        {
            try
            {
                ISerializer gridConfigSerializer = SerializerFactory.CreateSerializer(SerializationType.Json);
                PageVO page = null;

                // PaginasById holds cached page records. GridConfig is loaded lazily from the
                // database the first time and written back into the cached record, so later
                // requests skip the query. SearchConfig.GridConfig is set from it on every request.
                if (Repository.PaginasById.ContainsKey(PageId))
                {
                    page = Repository.PaginasById[PageId];

                    if (page.GridConfig == null)
                    {
                        var pageFromBd = new PageVO();
                        // Only the GridConfig column is read, keyed by the cached page's primary
                        // key.
                        pageFromBd = EntityUtils.GetEntityByCriteria(pageFromBd, ExpressionList.New(() => pageFromBd.GridConfig), DetachedCriteria.NewFromKeys(pageFromBd, page.PrimaryKey));
                        page.GridConfig = pageFromBd.GridConfig;
                    }

                    if (page.GridConfig != null)
                    {
                        SearchConfig.GridConfig = gridConfigSerializer.Deserialize<GridConfigPageJsonCollection>(page.GridConfig);
                    }
                }

                // Without a cached page, or with dynamic configuration ignored, IsIgnoreGridPerfis
                // is forced true. This keeps IsIgnoreDynamicGridConfiguration true for the rest of
                // the request.
                if (page != null && !IsIgnoreDynamicGridConfiguration())
                {
                    if (!Page.IsPostBack)
                    {
                        if (PageId == 0 && Page.Request.QueryString["PageId"] != null)
                        {
                            PageId = ConvertibleUtils.ToInteger(Page.Request.QueryString["PageId"]);
                        }

                        // A page with no stored GridConfig gets an empty collection on the first
                        // request, which PrepareGrid subscribers can fill for saving.
                        if (page != null && page.GridConfig == null)
                        {
                            SearchConfig.GridConfigPageToSave = new GridConfigPageJsonCollection();
                        }
                    }

                    // The logged-in user's saved grid layout for this PageId, if any.
                    UsuarioGridConfigVO userGridConfig = UsuarioGridConfigBusiness.GetGridConfig(PageUtils.GetUsuarioLogado(Page), PageId);

                    // The TipoJanela=Consulta query value marks the grid as a cadastro-consulta
                    // search.
                    if (Page.Request.QueryString["TipoJanela"] == "Consulta")
                    {
                        SearchConfig.IsCadastroConsulta = true;
                    }

                    if (userGridConfig != null && userGridConfig.GridConfigMetaData != null)
                    {
                        SearchConfig.GridConfigUsuario = gridConfigSerializer.Deserialize<GridConfigUsuarioJsonCollection>(userGridConfig.GridConfigMetaData);
                        SearchConfig.DefaultSortAccessPath = userGridConfig.SortAccessPath;
                    }
                }
                else
                {
                    IsIgnoreGridPerfis = true;
                }

                // Raised after configuration is loaded, so subscribers can read and override
                // SearchConfig.
                if (PrepareGrid != null)
                {
                    PrepareGrid(e);
                }

                if (!Page.IsPostBack)
                {
                    if (!StringUtils.IsEmpty(SearchConfig.DefaultSortAccessPath))
                    {
                        // Replaces any ordering with a single OrderBy built from the user's saved
                        // sort path, and only on the first request.
                        SearchConfig.Order = OrderBy.NewList(new string[] { SearchConfig.DefaultSortAccessPath });
                    }
                }

                if (page != null && !IsIgnoreDynamicGridConfiguration())
                {
                    if (SearchConfig.GridConfigPageToSave != null)
                    {
                        var gridConfigContent = page.GridConfig;

                        page.GridConfig = gridConfigSerializer.Serialize(SearchConfig.GridConfigPageToSave);

                        // Comparing the serialized text avoids a database write when nothing
                        // changed. For example, a stored value of null versus new JSON triggers
                        // the save, while identical JSON does not. The cached page record is
                        // updated in place either way.
                        if (gridConfigContent != page.GridConfig)
                        {
                            EntityUtils.SaveSingleOperation(page, () => page.GridConfig);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Mirrors OnPrepareGrid for filters: it loads the user's visible-filter set and filter
        /// defaults, raises PrepareGridFilters, forwards store parameters to menu items and saves a
        /// changed page FilterConfig, doing so only once per instance.
        /// </summary>
        public void OnPrepareGridFilters()
        {
            if (!AlreadyPreparedGridFilters)
            {
                ISerializer gridConfigSerializer = SerializerFactory.CreateSerializer(SerializationType.Json);
                PageVO page = null;

                if (Repository.PaginasById.ContainsKey(PageId))
                {
                    page = Repository.PaginasById[PageId];
                }

                if (page != null && !IsIgnoreDynamicGridConfiguration())
                {
                    if (!Page.IsPostBack)
                    {
                        if (PageId == 0 && Page.Request.QueryString["PageId"] != null)
                        {
                            PageId = ConvertibleUtils.ToInteger(Page.Request.QueryString["PageId"]);
                        }

                        if (page != null && page.FilterConfig == null)
                        {
                            this.FilterConfigToSave = new FilterConfigJsonCollection();
                        }
                    }

                    UsuarioFiltroConfigVO userFilterConfig = UsuarioFiltroConfigBusiness.GetFilterConfig(PageUtils.GetUsuarioLogado(Page), PageId);

                    if (userFilterConfig != null && userFilterConfig.FilterConfig != null)
                    {
                        this.UsuarioFilterConfig = gridConfigSerializer.Deserialize<HashSet<string>>(userFilterConfig.FilterConfig);
                        if (userFilterConfig.FilterDefaultConfig != null)
                        {
                            // Filter defaults are read only when the user also has a saved filter
                            // set.
                            this.UsuarioFilterDefaultConfig = gridConfigSerializer.Deserialize<FilterConfigDefaultJsonCollection>(userFilterConfig.FilterDefaultConfig);
                        }
                    }
                }
                else
                {
                    IsIgnoreGridPerfis = true;
                }
                
                if (PrepareGridFilters != null)
                {
                    PrepareGridFilters();
                }

                // Runs after PrepareGridFilters so parameters added by subscribers are included.
                // With 3 base parameters and 2 menu items, 6 extra params are added in total.
                foreach (Parameter p in StorePrimary.BaseParams)
                {
                    foreach (MenuItem item in MenuItemSendFilterList)
                    {
                        item.DirectEvents.Click.ExtraParams.Add(p);
                    }
                }


                if (page != null && !IsIgnoreDynamicGridConfiguration())
                {
                    if (FilterConfigToSave != null)
                    {
                        var filterConfigContent = page.FilterConfig;

                        page.FilterConfig = gridConfigSerializer.Serialize(FilterConfigToSave);

                        if (filterConfigContent != page.FilterConfig)
                        {
                            // Saves only the FilterConfig property of the page record.
                            EntityUtils.SaveSingleOperation(page, () => page.FilterConfig);
                        }
                    }
                }

                AlreadyPreparedGridFilters = true;
            }
        }


        public event Action PrepareGridFiltersNotPostBack;
        public void OnPrepareGridFiltersNotPostBack()
        {
            if (PrepareGridFiltersNotPostBack != null)
            {
                PrepareGridFiltersNotPostBack();
            }
        }
        

        /// <summary>
        /// Reads the selected row's ID from the grid and loads the entity by its keys. When nothing
        /// is selected, it returns the default for T (null for reference types).
        /// </summary>
        public virtual T GetSelectedEntity<T>() where T : IEntity
        {
            IEntity selectedEntity = null;

            string id = UserControlsExtension.GetSelectedId(this);

            if (id != null)
            {
                selectedEntity = EntityUtils.GetEntityByKeys<T>(typeof(T), id);
            }

            return (T)selectedEntity;
        }

        public virtual T GetSelectedEntity<T>(ICollection<Expression<Func<object>>> expressions) where T : IEntity
        {
            // The entity manager is created for PelnoDexEntity, disposed after the call, and
            // passed to the overload that takes a manager and the expressions.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetSelectedEntity<T>(em, expressions);
            }
        }

        #endregion
        #endregion
    }
}
