/*
 * Shows a paginated Ext.Net grid of child entities for a parent entity and keeps its rows in
 * memory instead of saving them. Between requests the rows live in an encrypted hidden field, and
 * the parent's key values live in another encrypted hidden field. On each load, PrepareGrid asks
 * OnLoadGrid subscribers to fill the search configuration. Store refreshes then go through
 * LoadEntities, which gets criteria from OnSetCriteria, counts and queries one page, and replaces
 * the cached rows with that page. AddGrid and UpdateGrid send client script and patch the cached
 * collection by primary key, and the collection is written back to the hidden field when the page
 * load completes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using Ext.Net;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Serialization.Serializable;
using PelnoDex.Domain;
using PelnoDex.Common.Info;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.Gui.Enumeradores;
using Veltatec.Data;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Gui.Master.Pages;
using System.Reflection;

namespace PelnoDex.Web.Gui.UserControls.Generic
{
    [ParseChildren(true), PersistChildren(false)]
    public partial class UcGridUnpersistentPaginated : PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase
    {
        /// <summary>
        /// Holds either an empty instance of the parent type, created by SetFatherDataColumn with
        /// no key yet, or a loaded parent. The FatherEntityInstance getter uses its runtime type to
        /// reload the parent from the stored keys.
        /// </summary>
        public IEntity fatherEntityInstance;
        /// <summary>
        /// Per-request cache of the rows; null means the hidden field has not been read yet during
        /// this request.
        /// </summary>
        private EntitySerializableObjectCollection entitySerializedCollection;
        /// <summary>
        /// Used as the limit of the first server-side load and as the paging toolbar's page size.
        /// </summary>
        public int PageSize { get; set; } = 30;

        #region Templates
        /// <summary>
        /// When set, this template is instantiated into WindowsContentHolder during OnInit.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        [TemplateInstance(TemplateInstance.Single)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Description("")]
        public ITemplate Windows { get; set; }

        /// <summary>
        /// These items are placed in front of the grid toolbar by AddToolBarItems; when none are
        /// declared, OnInit supplies an empty collection and the toolbar is hidden.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        [TemplateInstance(TemplateInstance.Single)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Description("")]
        public override ItemsCollection<Ext.Net.Component> ToolBarItems { get; set; }
        #endregion

        #region Properties
        public override MasterPage Master { get; set; }

        /// <summary>
        /// Called with the parent entity and each row just before the row is serialized into the
        /// cached collection.
        /// </summary>
        public Action<IEntity, IEntity> BeforeLoadEntity { get; set; }

        /// <summary>
        /// Receives the decrypted key string and replaces the default EntityUtils lookup of the
        /// parent.
        /// </summary>
        public Func<string, IEntity> GetFatherEntityCustom { get; set; }

        public string Title { get; set; }

        public override PGridPanel GridPanel
        {
            get { return this.gridPanel; }
            set { this.gridPanel = value;  }
        }

        /// <summary>
        /// Requires Master to be a WMCadastroOperacao, because the value is read through a direct
        /// cast.
        /// </summary>
        public OperacaoTipoEnum MasterOperacaoTipoEnum
        {
            get { return ((WMCadastroOperacao)Master).OperacaoTipoEnum; }
        }

        public override PHidden HiddenCommandList
        {
            get { return this.hiddenCommandList; }
            set { this.hiddenCommandList = value;  }
        }
        
        public override PHidden HiddenEntitiesToDelete
        {
            get { return this.hiddenEntitiesToDelete; }
            set { this.hiddenEntitiesToDelete = value; }
        }
        
        /// <summary>
        /// The hidden field only ever holds the encrypted text, so every get decrypts it and every
        /// set encrypts it.
        /// </summary>
        public override string FatherEntityKeyValuesSerialized
        {
            get
            {
                return EncryptUtils.Decrypt(this.hiddenFatherEntityKeyValues.Text);
            }
            set
            {
                this.hiddenFatherEntityKeyValues.Text = EncryptUtils.Encrypt(value);
            }
        }

        public override RowSelectionModel RowSelModel
        {
            get { return this.rowSelModel; }
        }

        public override IEntity FatherEntityInstance
        {
            get
            {
                if (this.fatherEntityInstance == null)
                    return null;

                // An instance that already has a primary key is treated as loaded and returned
                // without any lookup.
                if (this.fatherEntityInstance.PrimaryKey != null)
                    return this.fatherEntityInstance;
                
                // Without stored keys there is nothing to load, so the keyless template instance
                // is not returned.
                if (string.IsNullOrEmpty(FatherEntityKeyValuesSerialized))
                    return null;

                if (GetFatherEntityCustom != null)
                {
                    this.fatherEntityInstance = GetFatherEntityCustom(this.FatherEntityKeyValuesSerialized);
                    return this.fatherEntityInstance;
                }

                // Loads the parent by the runtime type of the template instance, so
                // SetFatherDataColumn or an assignment must have run first; the loaded entity
                // replaces the template in the field.
                this.fatherEntityInstance = EntityUtils.GetEntityByKeys<PelnoDexEntity>(this.fatherEntityInstance.GetType(), this.FatherEntityKeyValuesSerialized);
                return this.fatherEntityInstance;
            }

            set { this.fatherEntityInstance = value; }
        }

        /// <summary>
        /// Este metodo é mais rapido porque acessa diretamente em memoria o nome do campo que esta setado como columnExpression no TEXT ou HIDDEN correspondente ao this.FatherEntity
        /// </summary>
        public IEntity GetFastFatherEntityInstance()
        {
            // Builds the parent from the key alone, with no database read, so code that only needs
            // the key, such as the criteria in LoadEntities, avoids loading the full parent.
            if (StringUtils.IsEmpty(this.FatherEntityKeyValuesSerialized))
                return null;

            var entity = this.fatherEntityInstance ?? EntityUtils.InitializeEntity<PelnoDexEntity>(this.FatherDataColumn.Property.PropertyType.FullName);

            // When fatherEntityInstance exists, this sets the key on that same object instead of
            // on a copy.
            entity.SetPrimaryKey(this.FatherEntityKeyValuesSerialized);

            return entity;
        }

        /// <summary>
        /// Records the expression and its column attribute, then creates an empty parent instance
        /// of the column's property type, which later drives FatherEntityInstance and
        /// GetFastFatherEntityInstance.
        /// </summary>
        public override void SetFatherDataColumn(Expression<Func<object>> expression)
        {
            this.FatherDataExpression = expression;
            this.FatherDataColumn = ManagedEntityUtils.GetColumnAttribute(expression);
            this.FatherEntityInstance = (IEntity)EntityUtils.InitializeEntity<PelnoDexEntity>(this.FatherDataColumn.Property.PropertyType.FullName);
        }

        public bool HasColumnModel { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Subscribers attach straight to the row selection model's RowSelect direct event.
        /// </summary>
        public override event ComponentDirectEvent.DirectEventHandler RowSelect
        {
            add { this.RowSelModel.DirectEvents.RowSelect.Event += value; }
            remove { this.RowSelModel.DirectEvents.RowSelect.Event -= value; }
        }

        public event LoadGridEventHandler AfterLoadGrid;

        public override event LoadGridEventHandler OnLoadGrid;

        public override event CriteriaEventHandler OnSetCriteria;

        public override event Func<IEntity, IEnumerable<Expression<Func<object>>>> OnGetExpressions;

        public override event EventHandler OnStoreChangeEvent;
        #endregion

        #region Properties EventHandles
        
        public override EntitySerializableObjectCollection EntitySerializedCollection
        {
            get
            {
                // Se já foi carregado ele não carrega mais
                if (this.entitySerializedCollection != null)
                    return this.entitySerializedCollection;

                // StatelessValue holds the encrypted, zipped Base64 binary that
                // HiddenCommandList_OnPageLoadComplete wrote on the previous request.
                if (this.HiddenCommandList.StatelessValue != null) 
                {
                    this.entitySerializedCollection = BinarySerializer.DeserializeBase64Zipped<EntitySerializableObjectCollection>(EncryptUtils.Decrypt((string) this.HiddenCommandList.StatelessValue));
                }

                // Se a lista ainda é null, então cria uma nova lista...
                return this.entitySerializedCollection ?? (this.entitySerializedCollection = new EntitySerializableObjectCollection());
            }

            set
            {
                this.entitySerializedCollection = value;
            }
        }

        /// <summary>
        /// Deserializes the whole collection into a dictionary keyed by primary key, then indexes
        /// it with GetSelectedId; the dictionary indexer throws when the selected id is not among
        /// the cached rows.
        /// </summary>
        public virtual T GetSelectedSerializedEntity<T>() where T : PelnoDexEntity
        {
            return (T)GetEntityDictionary()[this.GetSelectedId];
        }
        
        /// <summary>
        /// Each call deserializes the collection again; the result is not cached.
        /// </summary>
        public virtual Dictionary<string, PelnoDexEntity> GetEntityDictionary()
        {
            return EntitySerializer.EntitySerializableObjectDictionaryDeserialize<PelnoDexEntity>(this.EntitySerializedCollection);
        }

        public virtual List<PelnoDexEntity> GetEntityList()
        {
            return EntitySerializer.EntitySerializableObjectCollectionDeserialize<PelnoDexEntity>(this.EntitySerializedCollection);
        }

        public virtual List<T> GetEntityList<T>() where T : PelnoDexEntity
        {
            return EntitySerializer.EntitySerializableObjectCollectionDeserialize<T>(this.EntitySerializedCollection);
        }
        #endregion

        #region Event Handles

        /// <summary>
        /// Instantiates the template and sets up the handlers before base.OnInit, so they are in
        /// place before any load or refresh event of this request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (this.Windows != null) {
                this.Windows.InstantiateIn(WindowsContentHolder);
            }
            
            if (ToolBarItems == null) {
                ToolBarItems = new ItemsCollection<Ext.Net.Component>();
            }

            // Paging-toolbar requests arrive as RefreshData and are served by LoadEntities.
            this.Store.RefreshData += this.Store_RefreshData;
            // Makes the hidden field call back when the page load completes, which is when the
            // collection is written back.
            this.HiddenCommandList.OnPageLoadComplete = this.HiddenCommandList_OnPageLoadComplete;
            
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runs on every request, postbacks included, because Configure and the parent key are
            // rebuilt rather than kept between requests.
            var evt = this.PrepareGrid();

            if (!this.IsPostBack && evt.Configure.IsInitialLoaded)
            {
                this.SetPageLimit(this.PageSize);
                // The limit is passed as a raw client expression read from pageSizeCustom, so a
                // page size changed on the client reaches later refresh requests.
                this.Store.BaseParams.Add(new Parameter("start", "0", ParameterMode.Raw));
                this.Store.BaseParams.Add(new Parameter("limit", $"{this.footerPagingToolBar.ClientID}.pageSizeCustom", ParameterMode.Raw));
            }

            // PrepareGrid has just set AutoLoad to true, so on a first request this branch always
            // runs. For example, with PageSize 30 the first 30 rows are loaded server-side in bulk
            // mode, and AutoLoad is then turned off so the client does not request the same page
            // again.
            if (!this.Page.IsPostBack && this.Store.AutoLoad)
            {
                var parameters = new ParameterCollection();

                parameters.Add(new Parameter("start", "0", ParameterMode.Raw));
                parameters.Add(new Parameter("limit", FormaterUtils.FormatInteger(this.PageSize), ParameterMode.Raw));

                LoadEntities(new StoreRefreshDataEventArgs { Parameters = parameters }, Configure, true);

                this.Store.AutoLoad = false;
            }

            // PrepareGrid reads this counter to add the grid view only on the first load of the
            // control.
            this.TimesLoaded++;
        }

        public void SetPageLimit(int limit)
        {
            // The server-side PageSize comes from the property, while the client config and
            // pageSizeCustom take the limit argument.
            this.footerPagingToolBar.PageSize = this.PageSize;
            this.footerPagingToolBar.Set("pageSize", limit);

            ControlUtils.Call($"{this.footerPagingToolBar.ClientID}.pageSizeCustom = { limit };");
        }

        #endregion

        #region Auxiliar Methods
        private LoadGridEventArgs PrepareGrid()
        {
            var evt = new LoadGridEventArgs();
            evt.Configure.GridPanel = this.GridPanel;
            evt.Configure.JsonReader = new JsonReader();
            evt.Configure.ColumnsMetaData = new ColumnMetaDataDictionary();
            // Records are keyed by the same primary key property that HandleGridChanges and
            // GetEntityDictionary match on.
            evt.Configure.JsonReader.IDProperty = Constants.PRIMARY_KEY_PROPERTY;

            if (this.fatherEntityInstance != null)
            {
                evt.Configure.FatherEntityInstance = this.fatherEntityInstance;
                // The template parent gets the decrypted keys again on each request.
                evt.Configure.FatherEntityInstance.SetPrimaryKey(this.FatherEntityKeyValuesSerialized);
            }

            if (!this.Page.IsPostBack)
                evt.Configure.FatherEntityInstance = this.FatherEntityInstance;

            // Subscribers fill evt.Configure with the entity instance, columns, order and title
            // that the rest of the control relies on.
            this.OnLoadGrid(evt);

            if (this.TimesLoaded == 0)
            {
                GridView view = null;

                // A locking view keeps ForceFit off, while a plain view fits its columns to the
                // grid width.
                if (evt.Configure.IsLockingGridView)
                {
                    view = new LockingGridView();
                    view.ForceFit = false;
                }
                else
                {
                    view = new GridView();
                    view.ForceFit = true;
                }

                view.MarkDirty = false;
                view.EnableRowBody = true;
                this.GridPanel.View.Add(view);
            }

            // Stored on the base so that LoadEntities, AddGrid and UpdateGrid use this request's
            // configuration.
            base.Configure = evt.Configure;
            this.Store.AutoLoad = true;
            this.HasColumnModel = evt.Configure.HasColumnModel;
            this.Title = evt.Configure.Title;
            this.EntityInstance = evt.Configure.EntityInstance;

            if (!this.HasColumnModel)
            {
                // With no column model, the grid gets a single DummyColumn captioned with the
                // configured title, plus a row class handler built from the configuration.
                ControlUtils.AddIntegerColumn(this.GridPanel, evt.Configure.Title, "DummyColumn", 50, false, Alignment.Right);
                this.GridPanel.View.View.GetRowClass.Handler = UcGridBase.GetRowClass(evt.Configure);
            }

            // Runs on every PrepareGrid call, including those made through PrepareGridData.
            this.AddToolBarItems();

            if (this.AfterLoadGrid != null)
                this.AfterLoadGrid(evt);

            return evt;
        }
        /// <summary>
        /// Resets the server cache and the hidden value, and sends a script that empties the client
        /// store, so server rows and client rows start from the same empty state.
        /// </summary>
        public override void ClearData()
        {
            this.entitySerializedCollection = null;
            this.HiddenCommandList.StatelessValue = null;
            ControlUtils.Call(ExtHelper.StoreRemoveAll(this.Store));
        }

        public override void PrepareGridData() 
        {
            this.PrepareGrid();
        }

        private void Store_RefreshData(object sender, StoreRefreshDataEventArgs e)
        {
            // The returned count becomes the store total, which the paging toolbar uses to compute
            // the number of pages.
            e.Total = LoadEntities(e, Configure);
        }

        /// <summary>
        /// Returns null when nobody subscribed, and LoadEntities then queries by the
        /// configuration's access paths.
        /// </summary>
        public IEnumerable<Expression<Func<object>>> OnGetExpressionDelegate()
        {
            if (this.OnGetExpressions != null)
                return this.OnGetExpressions(Configure.EntityInstance);

            return null;
        }

        public int LoadEntities(StoreRefreshDataEventArgs e, SearchConfig configure, bool isBulk = false) {
            // Returns a total of 0 and loads nothing until a configuration exists and parent keys
            // are stored.
            if ((configure == null) || string.IsNullOrEmpty(this.FatherEntityKeyValuesSerialized))
                return 0;

            var evt = new CriteriaEventArgs();
            // Subscribers build criteria from a key-only parent, so no parent entity is read from
            // the database here.
            evt.FatherEntity = this.GetFastFatherEntityInstance();
            this.OnSetCriteria(evt);

            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var exps = this.OnGetExpressionDelegate();

                QueryCommand cmd = null;
                // Subscriber expressions take precedence over the configured access paths; both
                // queries use e.Start and e.Limit to select one page.
                if (exps != null)
                    cmd = manager.Query(configure.EntityInstance, exps, evt.Criteria, configure.Order.ToArray(), e.Start, e.Limit);
                else
                    cmd = manager.Query(configure.EntityInstance, configure.GetAccessPaths(false), evt.Criteria, configure.Order.ToArray(), e.Start, e.Limit);

                int count;
                // The connection is opened only around the count, and the finally block closes it
                // even when the count throws.
                try
                {
                    manager.OpenConnection();
                    count = manager.Count(cmd);
                }
                finally
                {
                    manager.CloseConnection();
                }
                
                var entities = cmd.ToList<PelnoDexEntity>();

                // The cached collection holds only the current page. For example, moving from page
                // 1 to page 2 with limit 30 (start 30) replaces the first 30 rows with up to 30
                // following rows.
                this.ClearData();
                this.LoadEntities(entities);

                // The first load, in bulk mode, adds the rows and the total directly to the grid.
                // A refresh instead writes the JSON into the store that is answering the refresh
                // request.
                if (isBulk)
                {
                    var json = UcGridPanel.GetJsonData(configure, entities);
                    UcGridPanel.AddRangeGrid(this.GridPanel, json, count);
                }
                else 
                {
                    var json = UcGridPanel.GetJsonData(configure, entities);
                    SetJsonData(json);
                }

                return count;
            }
        }

        /// <summary>
        /// Does nothing; loading goes through the paged overload above.
        /// </summary>
        public override void LoadEntities(SearchConfig configure)
        { 
        }
        public void SetJsonData(string value)
        {
            // Reaches the non-public jsonData field of StoreBase by reflection; when the field is
            // not found, nothing is written.
            var info = typeof(StoreBase).GetField("jsonData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (info != null)
            {
                info.SetValue(this.Store, value);
            }
        }

        /// <summary>
        /// Appends to the current collection without clearing it, so callers that need a
        /// replacement call ClearData first, as LoadEntities does.
        /// </summary>
        public override void LoadEntities(IEnumerable<PelnoDexEntity> entities)
        {
            foreach (var entity in entities)
            {
                if (this.BeforeLoadEntity != null)
                    this.BeforeLoadEntity(this.FatherEntityInstance, entity);

                this.EntitySerializedCollection.Add(EntitySerializer.EntitySerialize(entity));
            }            
        }
        

        /// <summary>
        /// Loads only when the cache is empty, so repeated calls do not add the same rows twice.
        /// </summary>
        public override void LoadEntitiesWhenEmpty(IEnumerable<PelnoDexEntity> entities)
        {
            if (this.EntitySerializedCollection.Count == 0)
                LoadEntities(entities);
        }

        public override void AddToolBarItems()
        {
            // adiciona todos os itens da toolbar se tem
            int index = 0;
            // Inserting at increasing indices from 0 places the declared items before the existing
            // toolbar items, in their declared order.
            foreach (Ext.Net.Component item in this.ToolBarItems)
            {
                this.ToolBar.Items.Insert(index, item);
                index++;
            }

            // deixa unvisible a toolbar se nao tem itens
            if (this.ToolBarItems.Count == 0)
                this.ToolBar.Hidden = true;
        }
        
        /// <summary>
        /// Only removes the row on the client; the serialized collection is left unchanged.
        /// </summary>
        public void RemoveGrid(string id)
        {
            ControlUtils.Call(string.Format("removeGrid('{0}', '{1}');", this.GridPanel.ClientID, id));
        }

        public override EntitySerializableObject AddGrid(string id, IEntity entityInstance)
        {
            return this.HandleGridChanges(OperacaoTipoEnum.Incluir, this.Configure.ColumnsMetaData, id, entityInstance);
        }

        public override EntitySerializableObject UpdateGrid(string id, IEntity entityInstance)
        {
            return this.HandleGridChanges(OperacaoTipoEnum.Editar, this.Configure.ColumnsMetaData, id, entityInstance);
        }

        /// <summary>
        /// Marks the data as changed and only returns the addGrid script; HandleGridChanges is the
        /// caller that executes it.
        /// </summary>
        public string AddGrid(IEntity entity, string idValue = null)
        {
            this.HiddenCommandList.HasDataChanged = true;
            var paths = this.Configure.GetAccessPaths(true);
            var json = ControlUtils.GetJsonData(this.Configure, entity, idValue, paths);
            return String.Format("addGrid('" + this.GridPanel.ClientID + "', {0});",  json);
        }

        private string UpdateGrid(IEntity entity, string idValue = null)
        {
            this.HiddenCommandList.HasDataChanged = true;
            var paths = this.Configure.GetAccessPaths(true);
            var json = ControlUtils.GetJsonData(this.Configure, entity, idValue, paths);
            return String.Format("updateGrid('" + this.GridPanel.ClientID + "', '{0}', {1});", idValue, json);
        }

        /// <summary>
        /// Sends the add or update script to the client, serializes the entity and records it in
        /// the cache, then raises OnStoreChangeEvent so listeners see the changed rows.
        /// </summary>
        public EntitySerializableObject HandleGridChanges(OperacaoTipoEnum operacaoTipoEnum, PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaDataDictionary columnsMetaData, string idValue, IEntity entityInstance)
        {
            ControlUtils.Call(operacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir) ? this.AddGrid(entityInstance, idValue) : this.UpdateGrid(entityInstance, idValue));

            var entityObj = EntitySerializer.EntitySerialize(entityInstance);
            // A new entity without a primary key takes idValue, so a later update with the same id
            // can find it.
            entityObj.PrimaryKey = entityObj.PrimaryKey ?? idValue;

            if (operacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir))
            {
                this.EntitySerializedCollection.Add(entityObj);
            }
            else
            {
                // Replaces the entry whose serialized primary key equals idValue, so an entry with
                // that key must already be in the collection.
                this.EntitySerializedCollection[this.EntitySerializedCollection.FindIndex(x => x.PrimaryKey == idValue)] = entityObj;
            }

            this.OnStoreChange(new EventArgs());
            return entityObj;
        }
        #endregion

        #region Hidden Command Event Handles
        private void HiddenCommandList_OnPageLoadComplete()
        {
            // Reading EntitySerializedCollection here creates an empty collection if none was
            // loaded, so the hidden field always ends the request holding a valid encrypted value.
            this.HiddenCommandList.StatelessValue = EncryptUtils.Encrypt(BinarySerializer.SerializeBase64Zipped(EntitySerializedCollection));
        }
        #endregion
        /// <summary>
        /// Raises OnStoreChangeEvent with this control as sender, and does nothing when there are
        /// no subscribers.
        /// </summary>
        public void OnStoreChange(EventArgs args)
        {
            if (this.OnStoreChangeEvent != null)
                this.OnStoreChangeEvent(this, args);
        }
    }
}
