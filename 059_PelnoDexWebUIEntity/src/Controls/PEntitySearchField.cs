/*
 * Provides an Ext.Net trigger field for picking one database entity by its key: the chosen key
 * lives in DefaultId, the visible text reads "id - description", and every state change is
 * mirrored to the browser by queuing client script through ControlUtils.Call. Server-side lookups
 * build a DetachedCriteria in one of two ways and always AND it with the PreFilters conjunction
 * before loading through an entity manager. One way matches the pipe-joined composite key taken
 * from this field and its prerequisite fields (TextFullKey via GetPreRequisites); the other
 * matches the configured unique-key columns. Static twins of the criteria, lookup and
 * serialization methods take plain access-path strings and pre-filter dictionaries, so the same
 * search can run from a web service without a control instance. On the first request
 * PageLoadComplete pushes entity type, access paths, operator, match mode and pre-filters to the
 * client. On postbacks LoadPostData restores DefaultId from the posted "_DefaultId" value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using Ext.Net.UX;
using Newtonsoft.Json;
using PelnoDex.Common.Sistema;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.UI.Entity.Controls.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Entity.ViewModels;
using Component = Ext.Net.Component;
using Control = System.Web.UI.Control;
using ScriptResourceAttribute = Ext.Net.ScriptResourceAttribute;
using WebControl = System.Web.UI.WebControls.WebControl;

namespace PelnoDex.Web.UI.Entity.Controls {
    /// <summary>
    /// Text is overridden to read and write DefaultId, so Text holds only the key while base.Text
    /// holds the displayed "id - description" string; code that needs what the user sees must read
    /// base.Text, which is what the companion DefaultTextControl getter does.
    /// </summary>
    [Meta]
    [ToolboxData("<{0}:PEntitySearchField runat=\"server\" />")]
    public class PEntitySearchField : TriggerField, IEntityControl {
        /// <summary>
        /// Operator and MatchMode are applied to every column of the free-text search in
        /// GetDetachedCriteriaGeneric. PageLoadComplete sends them to the client only on the
        /// initial request, so later changes stay on the server.
        /// </summary>
        public OperatorEnum Operator = OperatorEnum.Contains;
        public MatchModeEnum MatchMode = MatchModeEnum.EXACT;
        /// <summary>
        /// Extra columns that are ORed into the text search. The instance search adds them to
        /// DefaultTextExpressions and the unique keys. The static search uses them instead of
        /// DefaultTextExpressions. They reach the client as SearchAccessPathList.
        /// </summary>
        public List<Expression<Func<object>>> SearchExpressionList { get; set; } = new List<Expression<Func<object>>>();
        /// <summary>
        /// Backing field for Validate; starts true.
        /// </summary>
        private bool validate = true;
        /// <summary>
        /// Starts as an empty string, but Clear assigns null, so readers of DefaultId must handle
        /// both.
        /// </summary>
        public String _defaultId = "";

        /// <summary>
        /// Each of these URLs is rebuilt from ControlUtils.GetBaseURL on every read; OnInit hands
        /// WebServiceBaseURL to the client autocomplete.
        /// </summary>
        public static string WebServiceWindowURL => ControlUtils.GetBaseURL() + "api/SearchField/SpecialKeyLogic";

        public static string WebServiceDropDownSearchURL => ControlUtils.GetBaseURL() + "api/SearchField/DropDownSearch";

        public static string WebServiceBaseURL => ControlUtils.GetBaseURL() + "api/SearchField";

        /// <summary>
        /// Invoked last in the free-text criteria builders, after the OR list and pre-filters are
        /// in place, so it can add to or reshape the final criteria. The entity manager argument is
        /// null when GetDetachedCriteriaGeneric is called without one. For the client,
        /// PageLoadComplete encrypts only the declaring type and method name, so captured lambda
        /// state does not travel with it.
        /// </summary>
        public Action<IEntityManager, IEntity, DetachedCriteria, Disjunction, string> AlterCriteriaGeneric {
            get;
            set;
        }

        /// <summary>
        /// Raised by OnSearchComplete even when the entity is null, so subscribers must accept
        /// null.
        /// </summary>
        public event Action<IEntity> SearchComplete;

        /// <summary>
        /// Subscribes the handler on every call but builds the hidden after-search button only
        /// once, so the entity passed on the first call is the one every later click uses. Clicking
        /// the button reloads the entity from the field's current TextFullKey and raises
        /// SearchComplete. It must run before PageLoadComplete on the first request, because that
        /// is when the button's ClientID is handed to the client and to the search window.
        /// </summary>
        public void AddSearchComplete(IEntity entity, Action<IEntity> method, Component component = null) {
            if (entity == null) {
                throw new ArgumentNullException(nameof(entity));
            }

            // Subscribing before the early return means repeated calls stack handlers, and each
            // one runs on every completed search.
            SearchComplete += method;

            if (BtnAfterSearch != null) {
                return;
            }

            // Declared outside the lambda so the click handler captures and fills it.
            IEnumerable<string> accessPathPrimaryKey = null;

            BtnAfterSearch = new PButton();
            BtnAfterSearch.ID = ID + "_BtnAfterSearch";
            BtnAfterSearch.Hidden = true;
            BtnAfterSearch.DirectClick += (object sender, DirectEventArgs args) => {
                IEntity entityAfterSearch = null;
                // With no ExpressionList and no default-text columns on the entity, only the
                // primary-key columns are loaded. Otherwise the Type overload loads
                // DefaultTextExpressions together with ExpressionList. Both branches use
                // TextFullKey as the search value.
                if (ExpressionList == null && (entity.DefaultTextExpressions == null || !entity.DefaultTextExpressions.Any())) {
                    accessPathPrimaryKey = entity.GetAccessPathsPrimaryKey();
                    entityAfterSearch = this.GetEntityWithoutSearch(entity, accessPathPrimaryKey);
                } else {
                    entityAfterSearch = GetEntityWithoutSearch(entity.GetType());
                }

                OnSearchComplete(entityAfterSearch);
            };

            // Without a container component the button goes straight onto the page's control tree;
            // it needs to sit somewhere in the tree for its DirectClick to reach the server.
            if (component == null) {
                Page.Controls.Add(BtnAfterSearch);
            }
            else {
                component.ContentControls.Add(BtnAfterSearch);
            }
        }

        /// <summary>
        /// The handler text becomes the body of a client function that receives the entity as
        /// `entity`; it is registered only on the initial request, so calls made during a postback
        /// have no effect.
        /// </summary>
        public void AddSearchCompleteListener(string handler) {
            if (!Page.IsPostBack) {
                ControlUtils.Call($@"{ClientID}.SearchCompleteListener = function(entity) {{ {handler} }};");
            }
        }

        /// <summary>
        /// Marks the field as searched only for a real entity, but always raises SearchComplete,
        /// including with null.
        /// </summary>
        public void OnSearchComplete(IEntity obj) {
            if (obj != null) {
                SetSearched(true);
            }

            if (SearchComplete != null) {
                SearchComplete(obj);
            }
        }

        public event Action<IEntity> SearchNotFind;

        public void OnSearchNotFind(IEntity obj) {

            if (SearchNotFind != null) {
                SearchNotFind(obj);
            }
        }

        public void SetSearched(bool value) {
            UserControlsExtension.SetSearched(this, value);
        }



        public event WinConsultaBeforeShowEventHandler WinConsultaBeforeShow;

        /// <summary>
        /// Handlers may change the window size and focus behaviour, but AddTriggerClickLogic
        /// applies WindowWidth and WindowHeight afterwards, so those properties override any
        /// handler values.
        /// </summary>
        public void OnWinConsultaBeforeShow(WinConsultaBeforeShowEventArgs args) {
            if (WinConsultaBeforeShow != null) {
                WinConsultaBeforeShow(args);
            }
        }

        public int CasasDecimais {
            get;
            set;
        }

        /// <summary>
        /// Derives the limit from DataColumn: a nonzero Length wins; otherwise a nonzero Precision
        /// is used for decimal, double, int and long properties; anything else falls back to the
        /// base value. Example: Length 0, Precision 10 on an int property gives 10. The setter
        /// writes only the base value, so it has no effect whenever DataColumn supplies a limit.
        /// </summary>
        public override int MaxLength {
            get {
                if (DataColumn == null) {
                    return base.MaxLength;
                }

                if (DataColumn.Length == 0) {
                    if (DataColumn.Precision == 0) {
                        return base.MaxLength;
                    }

                    if (DataColumn.Property.PropertyType == typeof(decimal) || DataColumn.Property.PropertyType
                        == typeof(double) || DataColumn.Property.PropertyType == typeof(int)
                        || DataColumn.Property.PropertyType == typeof(long)) {
                        return DataColumn.Precision;
                    }

                    return base.MaxLength;
                }

                return DataColumn.Length;
            }

            set {
                base.MaxLength = value;
            }
        }

        /// <summary>
        /// An explicitly set label wins; without one, the column header from DataColumn is used
        /// when a column is bound.
        /// </summary>
        public override string FieldLabel {
            get {
                return !string.IsNullOrEmpty(base.FieldLabel) ? base.FieldLabel : DataColumn != null ? DataColumn.Header
                    : base.FieldLabel;
            }

            set {
                base.FieldLabel = value;
            }
        }

        /// <summary>
        /// When true, PageLoadComplete re-sends the pre-filters to the client on postbacks too, not
        /// just on the first request.
        /// </summary>
        public bool IsRefreshPreFilters {
            get;
            set;
        }

        /// <summary>
        /// Keyed by filter Name, with AddOverride replacing an entry of the same name. These
        /// filters are ANDed into every server lookup and serialized to the client by
        /// SerializePreFilters.
        /// </summary>
        public Dictionary<string, Filter> PreFilters {
            get;
            set;
        }

        public Expression<Func<object>> DataExpression {
            get;
            set;
        }

        public ColumnAttribute DataColumn {
            get;
            set;
        }

        public InputTextMask Mascara {
            get;
            set;
        }

        public int? WindowWidth {
            get;
            set;
        }

        public int? WindowHeight {
            get;
            set;
        }
        /// <summary>
        /// When set, key lookups match these columns instead of the primary key; DefaultId, the
        /// search window and the client receive only the first entry.
        /// </summary>
        public List<Expression<Func<object>>> UniqueKeyExpressionList { get; set; }

        public void AddUniqueKeyExpression(Expression<Func<object>> expression) {
            if (UniqueKeyExpressionList == null) {
                UniqueKeyExpressionList = new List<Expression<Func<object>>>();
            }

            UniqueKeyExpressionList.Add(expression);
        }

        /// <summary>
        /// Binds the field to a property expression. EntityType comes from the column's property
        /// type, or from the expression body type when the expression has no column attribute.
        /// EntityFullName, used by every InitializeEntity call, is derived from it.
        /// </summary>
        public void SetDataColumn(Expression<Func<object>> expression, Type type = null) {
            DataExpression = expression;
            DataColumn = ManagedEntityUtils.GetColumnAttribute(expression);
            EntityType = DataColumn != null ? DataColumn.Property.PropertyType : DataExpression.Body.Type;
            EntityFullName = EntityType.FullName;
        }

        public PButton BtnAfterSearch {
            get;
            set;
        }

        /// <summary>
        /// The getter always composes DefaultId with the displayed base.Text; the assigned value is
        /// only stored in _toolTipText.
        /// </summary>
        public string ToolTipText {
            get {
                return $"{DefaultId} - {base.Text}";
            }

            set {
                _toolTipText = value;
            }
        }

        public bool Validate {
            get {
                return validate;
            }

            set {
                validate = value;
            }
        }

        /// <summary>
        /// Set to true by the constructor.
        /// </summary>
        public bool IgnoreBlurInitValue {
            get;
            set;
        }

        public bool IsTextChanged {
            get;
            set;
        }

        public bool IsTriggerClickOnEnterPress {
            get;
            set;
        }

        public bool IsConsultaMaximized {
            get;
            set;
        }

        private string _toolTipText;

        public string EntityFullName {
            get {
                return entityFullName;
            }

            set {
                entityFullName = value;
            }
        }

        private string entityFullName;

        public Type EntityType {
            get;
            set;
        }

        public string ConsultaUrl {
            get;
            set;
        }

        private PTextBox defaultTextControl;
        private bool _isWidthSet;

        /// <summary>
        /// Assigning a companion text box hides it and routes its Text reads and writes to this
        /// field, so it acts as a proxy for the description part. On the first request this field's
        /// width grows by the companion's width, e.g. 200 + 300 = 500. _isWidthSet stops
        /// PageLoadComplete from adding the width a second time; if Page is still null here,
        /// PageLoadComplete does the widening instead.
        /// </summary>
        public PTextBox DefaultTextControl {
            get {
                return defaultTextControl;
            }

            set {
                defaultTextControl = value;
                defaultTextControl.Visible = false;
                defaultTextControl.OverrideTextGetDelegate += GetTextDefaultTextControl;
                defaultTextControl.OverrideTextSetDelegate += SetTextDefaultTextControl;
                if (Page != null && !Page.IsPostBack) {
                    Width = new Unit(Width.Value + defaultTextControl.Width.Value);
                    _isWidthSet = true;
                }
            }
        }

        /// <summary>
        /// Text written into the companion control becomes the description part of this field's "id
        /// - description" display.
        /// </summary>
        private void SetTextDefaultTextControl(string value) {
            SetDefaultText(value);
        }

        /// <summary>
        /// Reading the companion control's text yields the full displayed string of this field.
        /// </summary>
        private string GetTextDefaultTextControl() {
            return base.Text;
        }

        public String DefaultId {
            get {
                return _defaultId;
            }

            set {
                _defaultId = value;
            }
        }

        /// <summary>
        /// Because Text maps to DefaultId, setting it also queues client script through
        /// SetDefaultId that updates the client entity and marks it searched.
        /// </summary>
        public override string Text {
            get {
                return DefaultId;
            }

            set {
                SetDefaultId(value);
            }
        }

        /// <summary>
        /// Single-field key form: DefaultId followed by a pipe, e.g. "42" gives "42|", the same
        /// shape GetPreRequisites returns for a field without a prerequisite.
        /// </summary>
        public string TextKey => DefaultId + "|";

        /// <summary>
        /// Composite key built by walking the prerequisite chain, e.g. this field "7" with a
        /// prerequisite "3" gives "7|3|". The value is null when the chain is not satisfied or when
        /// this field is empty; every lookup overload without an explicit value uses it.
        /// </summary>
        public string TextFullKey => this.GetPreRequisites(Parent, this).Value;

        public string UnmaskedText => DefaultId;

        /// <summary>
        /// JSON of the last entity pushed to the client; SearchEntityClient resets it to null when
        /// clearing.
        /// </summary>
        public string SerializedEntity {
            get;
            set;
        }

        private DataType tipoDeDado = default(DataType);

        public DataType TipoDeDado {
            get {
                return tipoDeDado;
            }

            set {
                tipoDeDado = value;
                AjustaAtributos();
            }
        }

        /// <summary>
        /// Starts as Free; PageLoadComplete applies it through ConfigControleDeDado on the first
        /// request only.
        /// </summary>
        private DataControl controleDeDado = DataControl.Free;

        public DataControl ControleDeDado {
            get {
                return controleDeDado;
            }

            set {
                controleDeDado = value;
            }
        }

        /// <summary>
        /// Back-reference set on a field when another field names it as PreRequisiteControl;
        /// ClearRequisiteFor follows it downward.
        /// </summary>
        public PEntitySearchField RequisitedByControl {
            get;
            set;
        }

        private PEntitySearchField _preRequisitesControl;

        /// <summary>
        /// Assigning a prerequisite also points that control's RequisitedByControl back at this
        /// field, which keeps the chain walkable in both directions.
        /// </summary>
        public PEntitySearchField PreRequisiteControl {
            get {
                return _preRequisitesControl;
            }

            set {
                _preRequisitesControl = value;
                SetPreRequisiteBind();
            }
        }

        public string ExtraQueryString {
            get;
            set;
        }

        /// <summary>
        /// Extra access paths that lookups load and serialize beyond the entity's
        /// DefaultTextExpressions; they reach the client as AccessPathList.
        /// </summary>
        public ICollection<Expression<Func<object>>> ExpressionList {
            get;
            set;
        }

        /// <summary>
        /// Tested against Text, which is DefaultId, so a field showing text but holding no key
        /// counts as not populated.
        /// </summary>
        public bool IsPopulated {
            get {
                if (StringUtils.IsEmpty(Text)) {
                    return false;
                }

                return true;
            }
        }

        public string Template {
            get {
                return template;
            }

            set {
                template = value;
            }
        }

        /// <summary>
        /// Inserted unquoted into the SetAutocompleteTemplate call, so the value must already be a
        /// valid client-side expression; it takes precedence over the page's DropDownTemplate.
        /// </summary>
        public string template;
        public bool _setDefaultIdLocal;
        /// <summary>
        /// Set once an entity has been pushed to the client through SearchEntityClient.
        /// </summary>
        public bool _isSearchEntityClient;

        /// <summary>
        /// Assigning TipoDeDado here goes through its setter and calls AjustaAtributos. PreFilters
        /// is created up front so AddPreFilter can add entries without a null check.
        /// </summary>
        public PEntitySearchField() {
            EnableKeyEvents = true;
            SelectOnFocus = true;
            IsTextChanged = false;
            TipoDeDado = DataType.Entidade;
            IgnoreBlurInitValue = true;
            PreFilters = new Dictionary<string, Filter>();
        }

        private void SetPreRequisiteBind() {
            if (PreRequisiteControl == null) {
                return;
            }

            PreRequisiteControl.RequisitedByControl = this;
        }

        /// <summary>
        /// Key, MandatoryConsult and Mandatory make the field required and set the blank message;
        /// every other value makes it optional. ReadOnly sets Disabled, and nothing here sets it
        /// back to false.
        /// </summary>
        private void ConfigControleDeDado(DataControl controleDeDado) {
            if (controleDeDado.Equals(DataControl.Key) || controleDeDado.Equals(DataControl.MandatoryConsult) || controleDeDado.Equals(DataControl.Mandatory)) {
                AllowBlank = false;
                BlankText = "Este campo é requerido";
            }
            else {
                AllowBlank = true;
                BlankText = "";
            }

            if (controleDeDado.Equals(DataControl.ReadOnly)) {
                Disabled = true;
            }
        }

        /// <summary>
        /// Client-side initialisation and autocomplete wiring against WebServiceBaseURL are queued
        /// only on the initial request; Mandatory fields also take focus then.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);

            if (!Page.IsPostBack) {
                ControlUtils.Call($@"InitPEntitySearchField({ClientID});");
                ControlUtils.Call($@"CreateAutocomplete(""{ClientID}"", ""{WebServiceBaseURL}"");");

                if (ControleDeDado.Equals(DataControl.Mandatory)) {
                    Focus();
                }
            }
        }

        public void AddSearchLogic() {
            AddTriggerClickLogic();
        }

        /// <summary>
        /// Builds the script that opens the search window and appends it to the TriggerClick
        /// listener. It runs only on the initial request, and because it appends with +=, each call
        /// adds another copy of the script.
        /// </summary>
        public void AddTriggerClickLogic() {
            if (Page.IsPostBack) {
                return;
            }

            // Defaults are 830x500. The WinConsultaBeforeShow handlers may change them, and then
            // WindowWidth and WindowHeight override the handlers.
            WinConsultaBeforeShowEventArgs e = new WinConsultaBeforeShowEventArgs();
            e.Width = 830;
            e.Height = 500;
            e.IsMoveNextFocusOnCloseWindow = true;
            OnWinConsultaBeforeShow(e);

            if (WindowWidth.HasValue) {
                e.Width = WindowWidth.ToInteger();
            }

            if (WindowHeight.HasValue) {
                e.Height = WindowHeight.ToInteger();
            }

            // The page entry is looked up by ConsultaUrl; a null result stops the setup with an
            // exception instead of emitting a window without a page id.
            var page = Repository.Paginas[ConsultaUrl];
            if (page == null) {
                throw new Exception("Page id not setted.");
            }

            // Only the first unique key is handed to the window; the string stays empty when no
            // unique keys are set.
            var uniqueKeyAccessPath = "";
            if (UniqueKeyExpressionList != null) {
                uniqueKeyAccessPath = ExpressionProcessor.GetFullQualifiedAccessPath(UniqueKeyExpressionList.First());
            }

            // The after-search button only takes part if AddSearchComplete ran before this point;
            // otherwise an empty id is passed.
            var afterSearchClientID = BtnAfterSearch != null ? BtnAfterSearch.ClientID : "";

            // The default search form is used unless the page entry is marked specific, in which
            // case its own URL is opened.
            var consultaUrl = "~/Consultas/FrmConsultaPadrao.aspx";
            if (page.IsSpecific) {
                consultaUrl = page.Url;
            }

            e.IsSearchOnly = true;
            string js = ControlUtils.GetWindowConsulta(Page,
                                                       GlobalObjetos.Sistema.ApplicationName,
                                                       consultaUrl,
                                                       ClientID,
                                                       "null",
                                                       Convert.ToString(page.Id),
                                                       null,
                                                       null,
                                                       e.Width,
                                                       e.Height,
                                                       false,
                                                       e.IsMoveNextFocusOnCloseWindow,
                                                       uniqueKeyAccessPath,
                                                       afterSearchClientID, IsConsultaMaximized, ExtraQueryString);

            Listeners.TriggerClick.Handler += js;
        }

        /// <summary>
        /// Starts from FirstKey with its pipes removed, e.g. "15|" gives "15". When unique keys
        /// exist, the formatted value of the first unique-key column is used instead, so the
        /// visible id can differ from the primary key.
        /// </summary>
        public string GetDefaultId(IEntity entity) {
            var id = ((IManagedEntity)entity).FirstKey.Replace("|", "");

            if (UniqueKeyExpressionList?.Count > 0) {
                var uniqueKeyAccessPath = ExpressionProcessor.GetFullQualifiedAccessPath(UniqueKeyExpressionList.First());
                id = FormaterUtils.FormatString(entity.GetPropertyValue(uniqueKeyAccessPath));
            }

            return id;
        }

        public static string GetDefaultIdStatic(IEntity entity) {
            return GetDefaultIdStatic(entity, null);
        }

        /// <summary>
        /// Same rule as GetDefaultId, but with access-path strings supplied by the caller, so
        /// web-service code can compute the id without a control.
        /// </summary>
        public static string GetDefaultIdStatic(IEntity entity, IEnumerable<string> uniqueKeyAccessPathList) {
            var id = ((IManagedEntity)entity).FirstKey.Replace("|", "");

            if (uniqueKeyAccessPathList?.Count() > 0) {
                var uniqueKeyAccessPath = uniqueKeyAccessPathList.First();
                id = FormaterUtils.FormatString(entity.GetPropertyValue(uniqueKeyAccessPath));
            }

            return id;
        }

        /// <summary>
        /// An empty key clears both display and client state and returns default. Otherwise the
        /// entity is loaded by primaryKey, with ExpressionList columns when set. On a hit, the
        /// description is shown, the entity is pushed to the client and SearchComplete is raised.
        /// On a miss, the field is cleared and no event is raised.
        /// </summary>
        public T SearchEntity<T>(string primaryKey) where T : IEntity {
            if (string.IsNullOrEmpty(primaryKey)) {
                SetDefaultText("");
                SearchEntityClient(null, false);
                return default;
            }

            T entity;

            if (ExpressionList != null) {
                entity = GetEntity<T>(primaryKey, ExpressionList);
            } else {
                entity = GetEntity<T>(primaryKey);
            }

            // SetDefaultText runs before SearchEntityClient assigns the new DefaultId, so the
            // displayed id part comes from whatever DefaultId held at that moment.
            if (entity != null) {
                SetDefaultText(entity.DefaultText);
                SearchEntityClient(entity, false);
                OnSearchComplete(entity);
            } else {
                SetDefaultText("");
                SearchEntityClient(null, false);
            }

            return entity;
        }

        /// <summary>
        /// The instance argument only fixes T; the lookup uses TextFullKey and a new entity created
        /// from EntityFullName through the Type overload.
        /// </summary>
        public T GetEntityWithoutSearch<T>(T entity, ICollection<Expression<Func<object>>> expressions = null) where T : IEntity {
            return GetEntityWithoutSearch<T>(expressions);
        }

        public T GetEntityWithoutSearch<T>(ICollection<Expression<Func<object>>> expressions = null) where T : IEntity {
            return (T)GetEntityWithoutSearch(typeof(T), expressions);
        }

        /// <summary>
        /// Uses TextFullKey as the search value.
        /// </summary>
        public IEntity GetEntityWithoutSearch(Type entityType, ICollection<Expression<Func<object>>> expressions = null) {
            return GetEntityWithoutSearch(entityType, TextFullKey, expressions);
        }

        public IEntity GetEntityWithoutSearch(string value, ICollection<Expression<Func<object>>> expressions = null) {
            return GetEntityWithoutSearch(EntityType, value, expressions);
        }

        /// <summary>
        /// Creates the query entity by EntityFullName from the given type's assembly and converts
        /// any expressions to access paths; null expressions let the core method choose the default
        /// columns.
        /// </summary>
        public IEntity GetEntityWithoutSearch(Type entityType, string value, ICollection<Expression<Func<object>>> expressions = null) {
            var entity = EntityUtils.InitializeEntity<IEntity>(entityType.Assembly, EntityFullName);

            if (expressions == null) {
                return GetEntityWithoutSearch<IEntity>(entity, value, null);
            } else {
                return GetEntityWithoutSearch<IEntity>(entity, value, expressions.Select(x => ExpressionProcessor.GetFullQualifiedAccessPath(x)));
            }
        }

        public T GetEntityWithoutSearch<T>(string value) where T : IEntity {
            T entity = EntityUtils.InitializeEntity<T>(typeof(T).Assembly, EntityFullName);
            return GetEntityWithoutSearch<T>(entity, value, null);
        }

        public T GetEntityWithoutSearch<T>(T entityInstance, IEnumerable<string> accessPathList) where T : IEntity {
            return GetEntityWithoutSearch<T>(entityInstance, TextFullKey, accessPathList);
        }

        /// <summary>
        /// Core key lookup. An empty value returns default without touching the database. Criteria
        /// come from GetDetachedCriteria. With no explicit paths, the loaded columns are
        /// DefaultTextExpressions plus ExpressionList, or all default columns when both are empty.
        /// More than one matching row throws; otherwise the single row or default is returned. The
        /// entity manager is disposed on every exit.
        /// </summary>
        public T GetEntityWithoutSearch<T>(T entityInstance, string value, IEnumerable<string> accessPathList) where T : IEntity {
            if (StringUtils.IsEmpty(value)) {
                return default;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(entityInstance)) {
                var detachedCriteria = GetDetachedCriteria(entityInstance, value);

                IList<T> list;
                if (accessPathList == null) {
                    // Union also drops paths that appear in both lists, so each column is
                    // requested once.
                    accessPathList = entityInstance.DefaultTextExpressions?.GetFullQualifiedAccessPaths() ?? new string[] { };
                    if (ExpressionList?.Count > 0) {
                        accessPathList = accessPathList.Union(ExpressionList.GetFullQualifiedAccessPaths());
                    }

                    if (accessPathList.Any()) {
                        list = em.GetAllList<T>(entityInstance, accessPathList, detachedCriteria);
                    }
                    else {
                        list = em.GetAllList(entityInstance, detachedCriteria);
                    }
                } else {
                    list = em.GetAllList(entityInstance, accessPathList, detachedCriteria);
                }

                // A key search is expected to hit at most one row; duplicates surface as an
                // exception carrying the searched value.
                if (list.Count > 1) {
                    throw new InvalidOperationException("Resultado de registros duplicados: '" + value + "'");
                }

                return list.FirstOrDefault();
            }
        }

        /// <summary>
        /// Static lookup used without a control instance. A value containing a pipe is treated as a
        /// composite key. A value without one is searched as free text across the unique-key and
        /// search columns. Pre-filters, operator, match mode and the criteria hook all come from
        /// the caller.
        /// </summary>
        public static T GetEntityWithoutSearchStatic<T>(T entityInstance,
                                                        string value,
                                                        IEnumerable<string> accessPathList,
                                                        Dictionary<string, PreFilter> preFilters,
                                                        IEnumerable<string> searchAccessPathList,
                                                        IEnumerable<string> uniqueKeyAccessPathList,
                                                        OperatorEnum operatorEnum,
                                                        MatchModeEnum matchMode,
                                                        Action<IEntityManager, IEntity, DetachedCriteria, Disjunction, string> alterCriteriaGeneric)
            where T : IEntity {
            if (StringUtils.IsEmpty(value)) {
                return default;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(entityInstance)) {
                IList<T> list;
                // Example: "7|" takes the key branch; "12" takes the text branch.
                if (value.Contains("|")) {
                    DetachedCriteria detachedCriteria = GetDetachedCriteriaStatic(entityInstance, value, preFilters, uniqueKeyAccessPathList);

                    if (accessPathList == null) {
                        var accessPathList2 = entityInstance.DefaultTextExpressions?.GetFullQualifiedAccessPaths() ?? new string[] { };

                        if (accessPathList2.Length > 0) {
                            list = em.GetAllList<T>(entityInstance, accessPathList2, detachedCriteria);
                        }
                        else {
                            list = em.GetAllList(entityInstance, detachedCriteria);
                        }
                    }
                    else {
                        list = em.GetAllList<T>(entityInstance, accessPathList, detachedCriteria);
                    }
                } else {
                    // Here accessPathList is passed through even when null, unlike the key branch,
                    // which falls back to the default-text columns.
                    var detachedCriteria = GetDetachedCriteriaGenericStatic(em, entityInstance, value, preFilters, searchAccessPathList, uniqueKeyAccessPathList, operatorEnum, matchMode, alterCriteriaGeneric);
                    list = em.GetAllList(entityInstance, accessPathList, detachedCriteria);

                    // Among several text matches, one whose GetId equals the typed value exactly
                    // wins. Example: "12" matching "12" and "125" through Contains returns the
                    // "12" row instead of throwing.
                    if (list.Count > 1) {
                        var restuldadoExato = list.FirstOrDefault(x => x.GetId == value);
                        if (restuldadoExato != null) {
                            return restuldadoExato;
                        }
                    }
                }


                if (list.Count > 1) {
                    throw new InvalidOperationException("Resultado de registros duplicados: '" + value + "'");
                }

                return list.FirstOrDefault();
            }
        }

        /// <summary>
        /// Builds the key criteria for a single value. The unique-key branch is taken when unique
        /// keys exist and the value has at most one pipe; otherwise the value is parsed as the
        /// primary key through NewFromKeys. Pre-filters are ANDed in on both paths.
        /// </summary>
        public DetachedCriteria GetDetachedCriteria(IEntity entityInstance, string value) {
            var detachedCriteria = new DetachedCriteria();
            // Counts pipe characters. Example: "7|" has one and takes the unique-key branch;
            // "7|3|" has two and goes to NewFromKeys.
            if (UniqueKeyExpressionList != null && value.Count(x => x == "|"[0]) <= 1) {
                detachedCriteria.Conjunction = Restrictions.Conjunction();
                var disjunction = Restrictions.Disjunction();

                foreach (var item in UniqueKeyExpressionList) {
                    var accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(item);
                    var columnAttribute = accessPath.GetColumnAttribute();

                    // The value is reduced to letters and digits, e.g. "12.345-6" becomes
                    // "123456". Columns whose type cannot hold the result are skipped, so a text
                    // key never becomes a failing numeric comparison.
                    var convertedValue = StringUtils.OnlyAlphaNumericChars(value);
                    if (!ConvertUtils.CanConvertType(columnAttribute.Property.PropertyType.GetPureType(), convertedValue)) {
                        continue;
                    }

                    disjunction.Add(Restrictions.Eq(accessPath.ParseDeclaringPath(), columnAttribute.Name, convertedValue));
                }

                detachedCriteria.Conjunction.Add(GetPreFiltersConjunction());
                detachedCriteria.Conjunction.Add(disjunction);
            } else {
                // When the key parts do not fit the entity's key types, NewFromKeys throws
                // EntityKeyTypeException. The criteria are then replaced by a single
                // Restrictions.ConstantDifferent term, and pre-filters are not added.
                try {
                    detachedCriteria = DetachedCriteria.NewFromKeys(entityInstance, value);
                    detachedCriteria.Conjunction.Add(GetPreFiltersConjunction());
                } catch (EntityKeyTypeException) {
                    // The fresh Conjunction discards the one from the failed attempt.
                    detachedCriteria.Conjunction = Restrictions.Conjunction();
                    detachedCriteria.Conjunction.Add(Restrictions.ConstantDifferent());
                }
            }

            return detachedCriteria;
        }

        /// <summary>
        /// Free-text criteria: every column from DefaultTextExpressions, the unique keys and
        /// SearchExpressionList becomes a Filter using Operator and MatchMode, and all of them are
        /// ORed. Only the preFilters argument is ANDed in, not the PreFilters property.
        /// AlterCriteriaGeneric runs last and sees the finished criteria and the OR list.
        /// </summary>
        public DetachedCriteria GetDetachedCriteriaGeneric(IEntity entityInstance, string value, Dictionary<string, object> preFilters = null, IEntityManager em = null) {
            var list = entityInstance.DefaultTextExpressions;

            if (UniqueKeyExpressionList != null) {
                list = list.Union(UniqueKeyExpressionList);
            }

            if (SearchExpressionList != null) {
                list = list.Union(SearchExpressionList);
            }

            var detachedCriteria = new DetachedCriteria();
            detachedCriteria.Conjunction = Restrictions.Conjunction();

            var disjunction = Restrictions.Disjunction();

            // Union drops repeated expressions, so a column listed both as default text and as a
            // search column yields one filter.
            foreach (var item in list) {
                var criteriaExpression = new Filter(item, Operator, JunctionEnum.OR, value, "", MatchMode);
                disjunction.Add(criteriaExpression.GetExpression());
            }

            if (preFilters != null) {
                var preFilterConjunction = GetPreFilterConjunction(preFilters);
                detachedCriteria.Conjunction.Add(preFilterConjunction);
            }

            detachedCriteria.Conjunction.Add(disjunction);

            if (AlterCriteriaGeneric != null) {
                AlterCriteriaGeneric(em, entityInstance, detachedCriteria, disjunction, value);
            }

            return detachedCriteria;
        }

        /// <summary>
        /// Static twin of GetDetachedCriteria working on access-path strings and PreFilter entries:
        /// the same pipe-count branch, the same alphanumeric reduction with type check, and the
        /// same fallback when the key types do not fit.
        /// </summary>
        public static DetachedCriteria GetDetachedCriteriaStatic(IEntity entityInstance, string value, Dictionary<string, PreFilter> preFilters, IEnumerable<string> uniqueKeyAccessPathList) {
            var detachedCriteria = new DetachedCriteria();
            if (uniqueKeyAccessPathList != null && value.Count(x => x == "|"[0]) <= 1) {
                detachedCriteria.Conjunction = Restrictions.Conjunction();
                var disjunction = Restrictions.Disjunction();

                foreach (var item in uniqueKeyAccessPathList) {
                    var columnAttribute = item.GetColumnAttribute();

                    var convertedValue = StringUtils.OnlyAlphaNumericChars(value);
                    if (!ConvertUtils.CanConvertType(columnAttribute.Property.PropertyType.GetPureType(), convertedValue)) {
                        continue;
                    }

                    disjunction.Add(Restrictions.Eq(item.ParseDeclaringPath(), columnAttribute.Name, convertedValue));
                }

                // The typed pre-filters are turned into a conjunction and its Criteria are ANDed
                // with the OR list of unique keys.
                detachedCriteria.Conjunction.Add(GetPreFilterConjunction(preFilters)?.Criteria);
                detachedCriteria.Conjunction.Add(disjunction);
            } else {
                try {
                    detachedCriteria = DetachedCriteria.NewFromKeys(entityInstance, value);
                    detachedCriteria.Conjunction.Add(GetPreFilterConjunction(preFilters)?.Criteria);
                } catch (EntityKeyTypeException) {
                    detachedCriteria.Conjunction = Restrictions.Conjunction();
                    detachedCriteria.Conjunction.Add(Restrictions.ConstantDifferent());
                }
            }

            return detachedCriteria;
        }

        /// <summary>
        /// Static free-text criteria. The unique-key columns are always searched. The caller's
        /// search paths replace the entity's default-text columns when any are given, which differs
        /// from the instance method, where both are always included.
        /// </summary>
        public static DetachedCriteria GetDetachedCriteriaGenericStatic(IEntityManager em,
                                                                        IEntity entityInstance,
                                                                        string value,
                                                                        Dictionary<string, PreFilter> preFilters,
                                                                        IEnumerable<string> searchAccessPathList,
                                                                        IEnumerable<string> uniqueKeyAccessPathList,
                                                                        OperatorEnum operatorEnum,
                                                                        MatchModeEnum matchMode,
                                                                        Action<IEntityManager, IEntity, DetachedCriteria, Disjunction, string> alterCriteriaGeneric) {
            IEnumerable<string> list = new List<string>();

            if (uniqueKeyAccessPathList?.Any() == true) {
                list = list.Union(uniqueKeyAccessPathList);
            }

            if (searchAccessPathList?.Any() == true) {
                list = list.Union(searchAccessPathList);
            } else {
                list = list.Union(entityInstance.DefaultTextExpressions?.GetFullQualifiedAccessPaths() ?? new string[] { });
            }

            var detachedCriteria = new DetachedCriteria();
            detachedCriteria.Conjunction = Restrictions.Conjunction();

            var disjunction = Restrictions.Disjunction();
            foreach (var item in list) {
                var criteriaExpression = new Filter(item, operatorEnum, JunctionEnum.OR, value, "", matchMode);
                disjunction.Add(criteriaExpression.GetExpression());
            }

            if (preFilters != null) {
                var preFilterConjunction = GetPreFilterConjunction(preFilters);
                detachedCriteria.Conjunction.Add(preFilterConjunction);
            }

            detachedCriteria.Conjunction.Add(disjunction);

            if (alterCriteriaGeneric != null) {
                alterCriteriaGeneric(em, entityInstance, detachedCriteria, disjunction, value);
            }

            return detachedCriteria;
        }

        /// <summary>
        /// Accepts the client's pre-filter JSON, deserializes it into a dictionary and builds the
        /// conjunction from that.
        /// </summary>
        public static Conjunction GetPreFilterConjunction(string preFiltersJson) {
            var preFilters = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(preFiltersJson);
            return GetPreFilterConjunction(preFilters);
        }

        /// <summary>
        /// Each entry is either a nested object with Value and Operator, using that operator, or a
        /// bare value compared with Equal. Every filter uses START match mode and is ANDed. A null
        /// dictionary yields null.
        /// </summary>
        public static Conjunction GetPreFilterConjunction(Dictionary<string, object> preFilters) {
            if (preFilters == null) {
                return null;
            }

            var conjunction = Restrictions.Conjunction();
            foreach (var preFilter in preFilters) {
                Filter filter;
                // The Operator number arriving from deserialization is unboxed straight into
                // OperatorEnum.
                if (preFilter.Value is Dictionary<string, object> preFilterSerialized) {
                    var preFilterValue = preFilterSerialized["Value"];
                    var operatorEnum = (OperatorEnum)preFilterSerialized["Operator"];
                    filter = new Filter("", ManagedEntityUtils.ParseDeclaringPath(preFilter.Key), ManagedEntityUtils.GetColumnAttribute(preFilter.Key), operatorEnum, JunctionEnum.AND, preFilterValue, MatchModeEnum.START);
                } else {
                    filter = new Filter("", ManagedEntityUtils.ParseDeclaringPath(preFilter.Key), ManagedEntityUtils.GetColumnAttribute(preFilter.Key), OperatorEnum.Equal, JunctionEnum.AND, preFilter.Value, MatchModeEnum.START);
                }

                conjunction.Add(filter.GetExpression());
            }

            return conjunction;
        }

        /// <summary>
        /// Typed variant: each PreFilter's own Operator and Value become one ANDed filter on the
        /// key's column.
        /// </summary>
        public static Conjunction GetPreFilterConjunction(Dictionary<string, PreFilter> preFilters) {
            if (preFilters == null) {
                return null;
            }

            var conjunction = Restrictions.Conjunction();
            foreach (var preFilter in preFilters) {
                var preFilterValue = preFilter.Value;
                var filter = new Filter("", ManagedEntityUtils.ParseDeclaringPath(preFilter.Key), ManagedEntityUtils.GetColumnAttribute(preFilter.Key), preFilterValue.Operator, JunctionEnum.AND, preFilterValue.Value, MatchModeEnum.START);
                conjunction.Add(filter.GetExpression());
            }

            return conjunction;
        }

        /// <summary>
        /// Every value must already be a nested dictionary; any other value makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> CastPreFilters(Dictionary<string, object> preFilters) {
            var castedPreFilters = new Dictionary<string, Dictionary<string, object>>();
            foreach (var preFilter in preFilters) {
                castedPreFilters.Add(preFilter.Key, (Dictionary<string, object>)preFilter.Value);
            }

            return castedPreFilters;
        }

        /// <summary>
        /// Pushes an entity to the client or clears it. The entity is serialized with
        /// DefaultTextExpressions plus ExpressionList columns, DefaultId is taken from the
        /// serialized object, which respects unique keys, and the JSON is handed to setEntityLocal
        /// or setEntity depending on isLocal. Null clears both server and client state.
        /// </summary>
        private void SearchEntityClient(IEntity entity, bool isLocal = false) {
            if (entity == null) {
                SerializedEntity = null;
                Clear();
                return;
            }

            // Union drops expressions repeated in both lists before serialization.
            IEnumerable<Expression<Func<object>>> expressions = entity.DefaultTextExpressions.Union(ExpressionList);

            var entityObj = EntitySerialize(entity, expressions);
            // A null DefaultId from the serialized object is stored as an empty string.
            DefaultId = entityObj.DefaultId ?? "";
            _isSearchEntityClient = true;
            SerializedEntity = JSON.Serialize(entityObj);

            if (isLocal) {
                ControlUtils.Call($"{ClientID}.setEntityLocal({(SerializedEntity ?? "InitEntity()")}, true)");
            } else {
                ControlUtils.Call($"{ClientID}.setEntity({(SerializedEntity ?? "InitEntity()")})");
            }
        }

        /// <summary>
        /// Stores the new key and updates the client entity's DefaultId, JSON-quoted, before
        /// marking it searched; a null key is sent as an empty string.
        /// </summary>
        private void SetDefaultId(string value) {
            DefaultId = value;
            if (DefaultId == null) {
                value = "";
            }

            ControlUtils.Call($@"
                {ClientID}.Entity.DefaultId = {JSON.Serialize(value)};
                {ClientID}.markEntitySearched();
            ");
        }

        private void SetDefaultText<T>(T entity) where T : IEntity {
            var text = "";
            if (entity != null) {
                text = entity.DefaultText;
            }
            SetDefaultText(text);
        }

        /// <summary>
        /// Updates the client's DefaultText every time, but rewrites the displayed field text only
        /// when DefaultId is non-empty. Example: DefaultId "42" and value "Acme" display "42 -
        /// Acme". With an empty DefaultId, base.Text keeps its previous content.
        /// </summary>
        private void SetDefaultText(String value) {
            value = value ?? "";
            if (!StringUtils.IsEmpty(DefaultId)) {
                base.Text = DefaultId + " - " + value;
            }

            // JSON.Serialize produces a quoted, escaped literal, so descriptions with quotes or
            // line breaks do not break the emitted script.
            value = JSON.Serialize(value);
            ControlUtils.Call(ClientID + ".Entity.DefaultText = " + value + ";");
        }

        /// <summary>
        /// Pushes an already loaded entity without querying the database and raises SearchComplete.
        /// The default argument null clears the field and still raises the event with null.
        /// </summary>
        public void SearchEntity<T>(T entity = default(T)) where T : IEntity {
            SearchEntityClient(entity, true);
            OnSearchComplete(entity);
        }

        /// <summary>
        /// Same client push as SearchEntity but without raising SearchComplete; it sets
        /// _setDefaultIdLocal instead.
        /// </summary>
        public void SearchEntityWithoutSearch<T>(T entity) where T : IEntity {
            SearchEntityClient(entity, true);
            _setDefaultIdLocal = true;
        }

        /// <summary>
        /// Runs every request, in this order: detach the two default DirectEvent handlers when
        /// custom handlers exist, add the search-window script, then on the first request configure
        /// required state and push client metadata. Any exception is caught and discarded, so the
        /// remaining steps are skipped while the page keeps loading.
        /// </summary>
        protected override void PageLoadComplete(object sender, EventArgs e) {
            try {
                base.PageLoadComplete(sender, e);
                // These two extension handlers are detached whenever a handler is configured for
                // the event.
                if (DirectEvents.SpecialKey.HandlerIsNotEmpty) {
                    DirectEvents.SpecialKey.Event -= UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                }

                if (DirectEvents.TriggerClick.HandlerIsNotEmpty) {
                    DirectEvents.TriggerClick.Event -= UserControlsExtension.TriggerFieldConsultaClick_Event;
                }

                // A field without ConsultaUrl gets no search-window script.
                if (!StringUtils.IsEmpty(ConsultaUrl)) {
                    AddSearchLogic();
                }

                if (!Page.IsPostBack) {
                    ConfigControleDeDado(controleDeDado);

                    // A server trigger click disables the field and blocks the screen until the
                    // DirectEvent completes, which prevents double submissions while it runs.
                    if (DirectEvents.TriggerClick.HandlerIsNotEmpty) {
                        Listeners.TriggerClick.Handler += "this.disable(); blockScreen(true);";
                        DirectEvents.TriggerClick.Complete += ExtHelper.UnblockScreen();
                    }

                    // The client needs the button reference to fire the after-search round trip.
                    if (BtnAfterSearch != null) {
                        ControlUtils.Call($"{ClientID}.BtnAfterSearch = {BtnAfterSearch.ClientID};");
                    }

                    // Performs the widening skipped by the DefaultTextControl setter when Page was
                    // not yet available.
                    if (!_isWidthSet && defaultTextControl != null) {
                        Width = new Unit(Width.Value + defaultTextControl.Width.Value);
                        _isWidthSet = true;
                    }

                    // An explicit Template wins; otherwise the page entry's DropDownTemplate is
                    // used when one exists. Both are inserted as raw script.
                    if (!StringUtils.IsEmpty(Template)) {
                        ControlUtils.Call($"SetAutocompleteTemplate({ClientID}, {Template});");
                    } else {
                        if (ConsultaUrl != null && Repository.Paginas.ContainsKey(ConsultaUrl)) {
                            var pageVO = Repository.Paginas[ConsultaUrl];
                            if (!StringUtils.IsEmpty(pageVO.DropDownTemplate)) {
                                ControlUtils.Call($"SetAutocompleteTemplate({ClientID}, {pageVO.DropDownTemplate});");
                            }
                        }
                    }

                    // Returning here also skips the pre-filter push below, so a field without
                    // EntityType never receives pre-filters on the client.
                    if (EntityType == null) {
                        return;
                    }

                    ControlUtils.Call($@"{ClientID}.EntityType = {JsonConvert.SerializeObject(EntityType.FullName)};");
                    ControlUtils.Call($@"{ClientID}.AccessPathList = {JsonConvert.SerializeObject(ExpressionList?.GetFullQualifiedAccessPaths())};");
                    ControlUtils.Call($@"{ClientID}.UniqueKeyAccessPathList = {JsonConvert.SerializeObject(UniqueKeyExpressionList?.GetFullQualifiedAccessPaths())};");
                    ControlUtils.Call($@"{ClientID}.SearchAccessPathList = {JsonConvert.SerializeObject(SearchExpressionList?.GetFullQualifiedAccessPaths())};");
                    ControlUtils.Call($@"{ClientID}.Operator = {JsonConvert.SerializeObject(Operator)};");
                    ControlUtils.Call($@"{ClientID}.MatchMode = {JsonConvert.SerializeObject(MatchMode)};");
                    // Only the hook's declaring type and method name are sent, joined by a pipe
                    // and encrypted. The receiving side can resolve a static method that way, but
                    // not a lambda's captured variables.
                    string alterCriteriaGenericEncrypted = null;
                    if (AlterCriteriaGeneric != null) {
                        alterCriteriaGenericEncrypted = EncryptUtils.Encrypt(AlterCriteriaGeneric?.Method.DeclaringType.AssemblyQualifiedName + "|" + AlterCriteriaGeneric?.Method.Name);
                    }

                    ControlUtils.Call($@"{ClientID}.AlterCriteriaGeneric = {JsonConvert.SerializeObject(alterCriteriaGenericEncrypted)};");
                }

                // Pre-filters go out on the first request when any exist, and on any request when
                // IsRefreshPreFilters is set.
                if (!Page.IsPostBack && PreFilters != null && PreFilters.Count > 0) {
                    ControlUtils.Call($@"{ClientID}.PreFilters = {SerializePreFilters()};");
                } else if (IsRefreshPreFilters) {
                    ControlUtils.Call($@"{ClientID}.PreFilters = {SerializePreFilters()};");
                }
            } catch {

                //ignore
            }
        }

        /// <summary>
        /// Clears every field downstream in the prerequisite chain, because their composite keys
        /// depend on this one.
        /// </summary>
        public void ClearRequisiteFor(Control container) {
            if (RequisitedByControl == null) {
                return;
            }

            // Fields with an empty key are not cleared again, but the recursion continues past
            // them.
            if (!string.IsNullOrEmpty(RequisitedByControl.Text)) {
                RequisitedByControl.Clear();
                RequisitedByControl.DefaultTextControl?.Clear();
            }

            RequisitedByControl.ClearRequisiteFor(container);
        }

        /// <summary>
        /// An empty field reports unsatisfied with no blocking control and a null value, without
        /// consulting its prerequisites.
        /// </summary>
        public PreRequisiteResult GetPreRequisitesIgnoreEmpty(Control container) {
            if (WebControlUtils.IsControlEmpty(this)) return new PreRequisiteResult(null, false, null);
            return this.GetPreRequisites(container, this);
        }

        /// <summary>
        /// Returns which control blocks the chain, whether the chain is satisfied, and the
        /// composite key. Prerequisites are resolved first, then this field's DefaultId is
        /// prepended. Example: prerequisite "3" and this field "7" give "7|3|". An empty field that
        /// is also the starting control counts as satisfied with a null value; any other empty
        /// field is returned as the blocker.
        /// </summary>
        public PreRequisiteResult GetPreRequisites(Control container, Control initialControl) {
            /*
             * Possibilidades:
             *  - Com campo requerido vazio
             *  - Com campo requerido não preenchido, porém existe texto
             *  - Com campo requerido preenchido;
             *  - Sem campo requerido e vazio;
             *  - Sem campo requerido e preenchido (esse caso não deve acontecer)
            */

            if (PreRequisiteControl != null) {
                // Recurses to the top of the chain before looking at this field, so the first
                // unsatisfied ancestor is the one reported.
                PreRequisiteResult preRequisiteResult = PreRequisiteControl.GetPreRequisites(container, initialControl);

                if (preRequisiteResult.IsSatisfied) {
                    if (WebControlUtils.IsControlEmpty(this)) {
                        if (this.Equals(initialControl)) {
                            return new PreRequisiteResult(null, true, null);
                        }

                        return new PreRequisiteResult(this, false, null);
                    }

                    // Keys are joined newest-first with pipes, so the prerequisite's value, which
                    // already ends in a pipe, gives the trailing separator.
                    return new PreRequisiteResult(null, true, DefaultId + "|" + preRequisiteResult.Value);
                }

                return new PreRequisiteResult(preRequisiteResult.Control, false, preRequisiteResult.Value);
            }

            if (WebControlUtils.IsControlEmpty(this)) {
                if (this.Equals(initialControl)) {
                    return new PreRequisiteResult(null, true, null);
                }

                return new PreRequisiteResult(this, false, null);
            }

            // A field without a prerequisite ends its key with a pipe, e.g. "3|".
            return new PreRequisiteResult(null, true, DefaultId + "|");
        }

        public void AjustaAtributos() {
        }

        /// <summary>
        /// Replaces the prerequisite with a new control that is not in the control tree and holds
        /// only the given value as its key, so TextFullKey picks the value up; the assignment also
        /// links that control's RequisitedByControl back to this field.
        /// </summary>
        public void SetPreRequisite(object value) {
            PreRequisiteControl = new PEntitySearchField();
            PreRequisiteControl.Text = DbTypeUtils.GetStringValue(value);
        }

        /// <summary>
        /// Parses a comparison expression into access path, value and operator. For example, a
        /// comparison such as x.Status == 1 gives the Status path, the value 1 and the operator
        /// derived from that comparison. The value is stored converted, not raw.
        /// </summary>
        public void AddPreFilter(Expression<Func<bool>> expression) {
            var abstractExperession = ExpressionProcessor.ProcessExpression(expression);
            abstractExperession.TableName = abstractExperession.TypeAlias.GetTableAttribute().Name;
            var operatorEnum = FilterUtils.GetExpressionOperation(expression, abstractExperession.Value);
            AddPreFilter(abstractExperession.AccessPath, abstractExperession.Value, false, operatorEnum);
        }

        /// <summary>
        /// The value is converted to the column type as usual, then the filter is flagged raw with
        /// rawValue, so SerializePreFilters sends rawValue, quoted, to the client instead of the
        /// converted value.
        /// </summary>
        public void AddPreFilter(Expression<Func<object>> expression, object value, object rawValue) {
            string accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
            var filter = AddPreFilter(accessPath, value);
            filter.IsRaw = true;
            filter.RawValue = rawValue;
        }

        public void AddPreFilter(Expression<Func<object>> expression, object value, bool isRaw = false) {
            string accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
            AddPreFilter(accessPath, value, isRaw);
        }

        /// <summary>
        /// Builds the filter with GetPreFilter, keeps raw values as given, and stores the result
        /// under its Name; a second filter with the same Name replaces the first.
        /// </summary>
        public Filter AddPreFilter(string accessPath, object value, bool isRaw = false, OperatorEnum? operatorEnum = null) {
            Filter filterPrev = GetPreFilter(accessPath, value, isRaw, operatorEnum);
            filterPrev.IsRaw = isRaw;
            if (filterPrev.IsRaw) {
                filterPrev.RawValue = value;
            }

            PreFilters.AddOverride(filterPrev.Name, filterPrev);

            return filterPrev;
        }

        /// <summary>
        /// Produces a client-side object literal keyed by the unquoted access path, not strict
        /// JSON. Raw filters emit Operator and a quoted formatted RawValue; the others emit a
        /// serialized PreFilter holding the first element of Value. The trailing comma is removed,
        /// and an empty or null dictionary yields "{}".
        /// </summary>
        public string SerializePreFilters() {
            var js = new StringBuilder("{");
            var hasRun = false;

            if (PreFilters != null) {
                foreach (KeyValuePair<string, Filter> kvp in PreFilters) {
                    var filterPrev = kvp.Value;
                    object valueFormatted = null;

                    if (filterPrev.IsRaw) {
                        valueFormatted = StringUtils.QuotedStr(FormaterUtils.FormatString(filterPrev.RawValue));
                        js.Append(string.Format("{0}: {{ Operator: {2}, Value: {1} }},", filterPrev.AccessPath, valueFormatted, JsonConvert.SerializeObject(filterPrev.Operation)));
                    } else {
                        // GetPreFilter always stores the value as a one-element array, so element
                        // zero is the filter value.
                        valueFormatted = ((object[])filterPrev.Value)[0];
                        js.Append(string.Format("{0}: {1},", filterPrev.AccessPath, JsonConvert.SerializeObject(new PreFilter { Operator = filterPrev.Operation, Value = valueFormatted })));
                    }

                    hasRun = true;
                }
            }


            // Each entry appends a trailing comma, and the last one is dropped here.
            if (hasRun) {
                js.Remove(js.Length - 1, 1);
            }

            return js.Append("}").ToString();
        }

        /// <summary>
        /// The operator defaults to the property's default operation when none is given. The value
        /// is wrapped in a one-element array and converted to the property type unless raw.
        /// AccessPath is stored so SerializePreFilters can key the entry.
        /// </summary>
        public static Filter GetPreFilter(string accessPath, object value, bool isRaw = false, OperatorEnum? operatorEnum = null) {
            ColumnAttribute columnAttribute = accessPath.GetColumnAttribute();
            var declaringPath = "";
            var parsedAccessPath = ManagedEntityUtils.ParseDeclaringPath(accessPath);

            var filter = new Filter(declaringPath, parsedAccessPath, columnAttribute, operatorEnum ?? FilterUtils.GetPropertyDefaultOperation(columnAttribute.Property), JunctionEnum.AND, MatchModeEnum.EXACT);

            if (isRaw) {
                filter.Value = new object[] { value };
            } else {
                filter.Value = new object[] { ConvertUtils.ConvertType(value, columnAttribute.Property.PropertyType) };
            }

            filter.AccessPath = accessPath;

            return filter;
        }

        /// <summary>
        /// Wraps the current PreFilters into a standalone criteria object.
        /// </summary>
        public DetachedCriteria GetPreFiltersCriteria() {
            return Filter.GetDefaultCriteria(PreFilters);
        }

        /// <summary>
        /// Returns the PreFilters as the conjunction terms that every key lookup ANDs in.
        /// </summary>
        public IList<AbstractExpression> GetPreFiltersConjunction() {
            return Filter.GetConjunctionCriteria(PreFilters);
        }

        /// <summary>
        /// These overloads default the value to TextFullKey and open and dispose an entity manager
        /// for T when the caller supplies none; all of them end in the core GetEntity with access
        /// paths.
        /// </summary>
        public T GetEntity<T>() where T : IEntity {
            return GetEntity<T>(TextFullKey);
        }

        public T GetEntity<T>(IEnumerable<Expression<Func<object>>> expressions) where T : IEntity {
            return GetEntity<T>(TextFullKey, expressions.ToArray());
        }

        public T GetEntity<T>(params Expression<Func<object>>[] expressions) where T : IEntity {
            return GetEntity<T>(TextFullKey, expressions);
        }

        /// <summary>
        /// The instance argument only fixes T; the lookup uses TextFullKey.
        /// </summary>
        public T GetEntity<T>(T entity, IEnumerable<Expression<Func<object>>> expressions) where T : IEntity {
            return GetEntity<T>(expressions.ToArray());
        }

        public T GetEntity<T>(string value, IEnumerable<Expression<Func<object>>> expressions) where T : IEntity {
            return GetEntity<T>(value, expressions.ToArray());
        }

        public T GetEntity<T>(string value, params Expression<Func<object>>[] expressions) where T : IEntity {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(T))) {
                return GetEntity<T>(em, value, expressions);
            }
        }

        public T GetEntity<T>(IEntityManager em, params Expression<Func<object>>[] expressions) where T : IEntity {
            return GetEntity<T>(em, TextFullKey, expressions);
        }

        public T GetEntity<T>(IEntityManager em, string value, params Expression<Func<object>>[] expressions) where T : IEntity {
            string[] accessPathList = expressions.GetFullQualifiedAccessPaths();
            return GetEntity<T>(em, value, accessPathList);
        }

        public T GetEntity<T>(IEnumerable<string> accessPathList) where T : IEntity {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(T))) {
                return GetEntity<T>(em, TextFullKey, accessPathList);
            }
        }

        public T GetEntity<T>(IEntityManager em, IEnumerable<string> accessPathList) where T : IEntity {
            return GetEntity<T>(em, TextFullKey, accessPathList);
        }

        /// <summary>
        /// Core key lookup into a new instance created from EntityFullName. An empty value returns
        /// default. With unique keys, every unique-key column is matched against the value stripped
        /// to letters and digits, with no type check, and the matches are ORed; without them, the
        /// value is parsed as the primary key. Pre-filters are ANDed in both cases.
        /// </summary>
        public T GetEntity<T>(IEntityManager em, string value, IEnumerable<string> accessPathList) where T : IEntity {
            if (StringUtils.IsEmpty(value)) {
                return default;
            }

            T entity = EntityUtils.InitializeEntity<T>(EntityFullName);

            if (UniqueKeyExpressionList != null) {
                var criteriaUnique = new DetachedCriteria();
                criteriaUnique.Conjunction = Restrictions.Conjunction();
                var disjunction = Restrictions.Disjunction();

                foreach (var item in UniqueKeyExpressionList) {
                    var accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(item);
                    disjunction.Add(Restrictions.Eq(accessPath.ParseDeclaringPath(), accessPath.GetColumnAttribute().Name, StringUtils.OnlyAlphaNumericChars(value)));
                }

                criteriaUnique.Conjunction.Add(GetPreFiltersConjunction());
                criteriaUnique.Conjunction.Add(disjunction);

                return EntityUtils.GetEntityByCriteria<T>(em, entity, accessPathList, criteriaUnique);
            } else {
                var criteria = DetachedCriteria.NewFromKeys<T>(entity, value);
                criteria.Conjunction.Add(GetPreFiltersConjunction());

                return EntityUtils.GetEntityByCriteria<T>(em, entity, accessPathList, criteria);
            }
        }

        /// <summary>
        /// Write-only: stores the next component on the field's DOM element so the client can move
        /// focus there.
        /// </summary>
        public Component NextComponentFocus {
            set {
                SetNextFocusComponent(value);
            }
        }

        public void SetNextFocusComponent(Component component) {
            ControlUtils.Call($"{ClientID}.el.dom.nextFocusComponent = {component.ClientID};");
        }

        /// <summary>
        /// Builds the lightweight view model from the primary key and description; unlike
        /// GetDefaultId it ignores unique keys and passes FirstKey through RemoveSimbols.
        /// </summary>
        public static PEntitySearchFieldViewModel GetViewModel(IEntity entity) {
            if (entity == null) {
                return null;
            }

            return new PEntitySearchFieldViewModel {
                DefaultId = ((IManagedEntity)entity).FirstKey.RemoveSimbols(),
                DefaultText = entity.DefaultText
            };
        }

        public void ClearTexts() {
            Clear();
        }

        /// <summary>
        /// Sets DefaultId to null, not empty, and clears the client entity; the server-side
        /// base.Text is not reset here.
        /// </summary>
        public override void Clear() {
            DefaultId = null;
            ControlUtils.Call($@"{ClientID}.clearEntity(true);");
        }

        /// <summary>
        /// Restores server state on postback from two posted values: the field's visible text under
        /// UniqueName and the key under UniqueName plus "_DefaultId". The return value tells the
        /// framework whether a change event should fire.
        /// </summary>
        [Description("")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
            // Marks that post data was processed for this request.
            HasLoadPostData = true;

            string str1 = postCollection[this.UniqueName];
            string str2 = UniqueName + "_DefaultId";

            // A missing key value is treated as empty rather than null.
            DefaultId = postCollection[str2] ?? "";

            // The EmptyText placeholder is treated as no text.
            str1 = str1 != null && str1.Equals(this.EmptyText) ? "" : str1;

            // Scripting is suspended so restoring RawValue emits no client script.
            SuspendScripting();
            RawValue = DefaultId;
            ResumeScripting();

            // Since Text is DefaultId, the posted display text is compared with the restored key.
            // When they differ, the Text assignment runs SetDefaultId with the posted text while
            // scripting is suspended, and true is returned.
            if (str1 != null && this.Text != str1) {
                bool isValueChanged = str1 != (Text ?? "");
                try {
                    SuspendScripting();
                    Text = str1.Equals(this.EmptyText) ? "" : str1;
                } finally {
                    ResumeScripting();
                }
                return isValueChanged;
            }
            else {
                return false;
            }

        }

        /// <summary>
        /// Converts the expressions to access paths and serializes each entity with them.
        /// </summary>
        public IEnumerable<dynamic> EntitySerializeList(IEnumerable<IEntity> entityList, IEnumerable<Expression<Func<object>>> expressions) {
            return EntitySerializeList(entityList, expressions.GetFullQualifiedAccessPaths());
        }

        /// <summary>
        /// The path dictionary is built once and reused for every entity. Paths must be distinct,
        /// because Dictionary.Add throws on a repeated key.
        /// </summary>
        public IEnumerable<dynamic> EntitySerializeList(IEnumerable<IEntity> entityList, IEnumerable<string> accessPathList) {
            var serializedList = new List<dynamic>();

            Dictionary<string, ColumnAccessPath> columnDictionary = new Dictionary<string, ColumnAccessPath>();
            foreach (var accessPath in accessPathList) {
                var accessPathSequential = ManagedEntityUtils.ParseAccessPathIncremental(accessPath);
                var columnAccessPath = new ColumnAccessPath { AccessPath = accessPath, AccessPathSequential = accessPathSequential };
                columnDictionary.Add(accessPath, columnAccessPath);
            }

            foreach (IEntity entity in entityList) {
                var entityObj = EntitySerialize(entity, columnDictionary);
                serializedList.Add(entityObj);
            }

            return serializedList;
        }

        public dynamic EntitySerialize(IEntity entity, IEnumerable<Expression<Func<object>>> expressions) {
            Dictionary<string, ColumnAccessPath> columnDictionary = new Dictionary<string, ColumnAccessPath>();
            foreach (var expression in expressions) {
                var accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
                var accessPathSequential = ManagedEntityUtils.ParseAccessPathIncremental(accessPath);
                var columnAccessPath = new ColumnAccessPath { AccessPath = accessPath, AccessPathSequential = accessPathSequential };
                columnDictionary.Add(accessPath, columnAccessPath);
            }

            return EntitySerialize(entity, columnDictionary);
        }

        /// <summary>
        /// Builds an ExpandoObject shaped like the access paths and adds PrimaryKey, DefaultId and
        /// DefaultText. For a path whose incremental prefixes are root, root.Customer and
        /// root.Customer.Name, the result is { Customer: { Name: value } }. A null anywhere along
        /// the path stops that path without adding anything.
        /// </summary>
        public dynamic EntitySerialize(IEntity entity, Dictionary<string, ColumnAccessPath> columnDictionary) {

            if (entity == null) {
                return null;
            }

            dynamic entityDynamic = new ExpandoObject();

            foreach (ColumnAccessPath column in columnDictionary.Values) {

                dynamic baseEntityObject = entityDynamic;

                // The first prefix is the root entity itself, so it is skipped.
                foreach (var accessPath in column.AccessPathSequential.Skip(1)) {

                    ColumnAttribute columnAttribute = ManagedEntityUtils.GetColumnAttribute(accessPath);
                    var propertyValue = entity.GetPropertyValue(accessPath);

                    if (propertyValue == null) {
                        break;
                    }

                    var bindingEntity = (IDictionary<string, object>)baseEntityObject;
                    // An entity-valued step creates or reuses a nested object under the property
                    // name, so several paths through the same relation share one nested object.
                    if (DbTypeUtils.IsEntityClass(columnAttribute.Property.PropertyType)) {
                        var key = columnAttribute.Property.Name;
                        if (!bindingEntity.ContainsKey(key)) {
                            baseEntityObject = new ExpandoObject();
                            bindingEntity.Add(columnAttribute.Property.Name, baseEntityObject);
                        }
                        else {
                            baseEntityObject = bindingEntity[key];
                        }
                    }
                    else {
                        // A scalar value ends the path. Two paths that reach the same scalar
                        // property at the same level would make Add throw.
                        bindingEntity.Add(columnAttribute.Property.Name, propertyValue);
                        break;
                    }
                }
            }

            // These are written last and would overwrite any same-named properties collected
            // above. DefaultId follows this control's unique-key rule.
            entityDynamic.PrimaryKey = entity.PrimaryKey;
            entityDynamic.DefaultId = GetDefaultId(entity);
            entityDynamic.DefaultText = entity.DefaultText;

            return entityDynamic;
        }

        /// <summary>
        /// Static list serialization without unique keys, so DefaultId comes from the primary key.
        /// </summary>
        public static IEnumerable<dynamic> EntitySerializeListStatic(IEnumerable<IEntity> entityList, IEnumerable<string> accessPathList) {
            return EntitySerializeListStatic(entityList, accessPathList, null);
        }

        public static IEnumerable<dynamic> EntitySerializeListStatic(IEnumerable<IEntity> entityList, IEnumerable<string> accessPathList, IEnumerable<string> uniqueKeyAccessPathList) {
            var serializedList = new List<dynamic>();

            foreach (IEntity entity in entityList) {
                var entityObj = EntitySerializeStatic(entity, accessPathList, uniqueKeyAccessPathList);
                serializedList.Add(entityObj);
            }

            return serializedList;
        }

        public static dynamic EntitySerializeStatic(IEntity entity, IEnumerable<string> accessPaths) {
            return EntitySerializeStatic(entity, accessPaths, null);
        }

        public static dynamic EntitySerializeStatic(IEntity entity, IEnumerable<string> accessPaths, IEnumerable<string> uniqueKeyAccessPathList) {
            Dictionary<string, ColumnAccessPath> columnDictionary = new Dictionary<string, ColumnAccessPath>();
            foreach (var accessPath in accessPaths) {
                var accessPathSequential = ManagedEntityUtils.ParseAccessPathIncremental(accessPath);
                var columnAccessPath = new ColumnAccessPath { AccessPath = accessPath, AccessPathSequential = accessPathSequential };
                columnDictionary.Add(accessPath, columnAccessPath);
            }

            return EntitySerializeStatic(entity, columnDictionary, uniqueKeyAccessPathList);
        }

        public static dynamic EntitySerializeStatic(IEntity entity, Dictionary<string, ColumnAccessPath> columnDictionary) {
            return EntitySerializeStatic(entity, columnDictionary, null);
        }

        /// <summary>
        /// Same nesting as the instance EntitySerialize, but DefaultId comes from the caller's
        /// unique-key paths, so a web service without a control produces the same object shape.
        /// </summary>
        public static dynamic EntitySerializeStatic(IEntity entity, Dictionary<string, ColumnAccessPath> columnDictionary, IEnumerable<string> uniqueKeyAccessPathList) {
            if (entity == null) {
                return null;
            }

            dynamic entityDynamic = new ExpandoObject();

            foreach (ColumnAccessPath column in columnDictionary.Values) {

                dynamic baseEntityObject = entityDynamic;

                // The first prefix is the root entity itself and is skipped, as in the instance
                // version.
                foreach (var accessPath in column.AccessPathSequential.Skip(1)) {

                    ColumnAttribute columnAttribute = ManagedEntityUtils.GetColumnAttribute(accessPath);
                    var propertyValue = entity.GetPropertyValue(accessPath);

                    if (propertyValue == null) {
                        break;
                    }

                    var bindingEntity = (IDictionary<string, object>)baseEntityObject;
                    if (DbTypeUtils.IsEntityClass(columnAttribute.Property.PropertyType)) {
                        var key = columnAttribute.Property.Name;
                        if (!bindingEntity.ContainsKey(key)) {
                            baseEntityObject = new ExpandoObject();
                            bindingEntity.Add(key, baseEntityObject);
                        }
                        else {
                            baseEntityObject = bindingEntity[key];
                        }
                    }
                    else {
                        bindingEntity.Add(columnAttribute.Property.Name, propertyValue);
                        break;
                    }
                }
            }

            // With no unique-key paths this falls back to FirstKey with its pipes removed.
            entityDynamic.DefaultId = GetDefaultIdStatic(entity, uniqueKeyAccessPathList);
            entityDynamic.PrimaryKey = entity.PrimaryKey;
            entityDynamic.DefaultText = entity.DefaultText;

            return entityDynamic;
        }

        /// <summary>
        /// Builds a new T with only its primary key set from TextFullKey and never queries the
        /// database; an empty key returns default.
        /// </summary>
        public T GetEntityOnlyWithKeys<T>() where T : IEntity {
            if (StringUtils.IsEmpty(TextFullKey)) {
                return default;
            }

            T entity = EntityUtils.InitializeEntity<T>();
            entity.SetPrimaryKey(TextFullKey);
            return entity;
        }

        /// <summary>
        /// Same keys-only entity, additionally flagged through MakeLoaded; null stays null.
        /// </summary>
        public T GetEntityOnlyWithKeysAsLoaded<T>() where T : IEntity {
            T entity = GetEntityOnlyWithKeys<T>();
            if (entity != null) {
                entity.MakeLoaded();
            }
            return entity;
        }

        /// <summary>
        /// Rebuilds PreFilters from the client's dictionary form. Nested objects keep their
        /// Operator. Bare values get the property's default operation, not the Equal used by
        /// GetPreFilterConjunction for the same input.
        /// </summary>
        public void DeserializePreFilters(Dictionary<string, object> preFiltersSerialized) {
            foreach (var preFilter in preFiltersSerialized) {
                // Values arrive converted to the column type, because AddPreFilter is called with
                // isRaw false.
                if (preFilter.Value is Dictionary<string, object> preFilterSerialized) {
                    var preFilterValue = preFilterSerialized["Value"];
                    var operatorEnum = (OperatorEnum)preFilterSerialized["Operator"];

                    // Entries are stored with AddOverride under their filter Name, so a key that
                    // yields an existing Name replaces that filter.
                    AddPreFilter(preFilter.Key, preFilterValue, false, operatorEnum);
                } else {
                    AddPreFilter(preFilter.Key, preFilter.Value);
                }
            }
        }
    }
}
