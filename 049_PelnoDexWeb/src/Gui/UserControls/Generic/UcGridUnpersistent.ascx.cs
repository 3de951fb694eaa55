/*
 * Keeps a grid's rows as a serialized entity collection that travels between requests in an
 * encrypted hidden field, rather than in a server-side store. OnInit builds the grid view and
 * wires the save hook. Page_Load then calls PrepareGrid, which raises OnLoadGrid so the host page
 * can fill a SearchConfig. On the first request, LoadEntities queries an entity manager using
 * criteria from OnSetCriteria and sends each entity through AddGrid into HandleGridChanges.
 * HandleGridChanges emits client script and records a serialized copy in
 * EntitySerializedCollection. When the page finishes loading, the collection is zipped, encrypted
 * and written back to HiddenCommandList, and the next request lazily restores it from there.
 */
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;

namespace PelnoDex.Web.Gui.UserControls.Generic
{
	using System;
	using System.Linq.Expressions;
	using System.Web.UI;
	using PelnoDex.Web.Gui.Master.Pages;
	using PelnoDex.Domain.Contracts;
	using Ext.Net;
	using Veltatec.Domain.Contracts.Contracts;
	using PelnoDex.Web.UI.Entity.Controls.Utils;
	using Veltatec.Serialization.Serializable;
    using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Utils;
    using PelnoDex.Common.Info;
    using PelnoDex.Web.Gui.Enumeradores;
    using System.Collections.Generic;
    using System.Linq;
    using Veltatec.Data;
    using Veltatec.Data.Utils;
    using Veltatec.Data.Framework.Util;
    using Veltatec.Serialization.Serializers;
    using System.Dynamic;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
    using Delegates = PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
    using Veltatec.Base.Utils;

	// <summary>
	//		Web User Control UcGrid implementation.
	// </summary>
	[ParseChildren(true)]
	[PersistChildren(false)]
    public partial class UcGridUnpersistent : UcGridUnpersistentBase
	{
        #region Components

        /// <summary>
        /// Created in OnInit as either a LockingGridView or a plain GridView, so it is null before
        /// OnInit runs.
        /// </summary>
        public GridView GridView { get; set; }

        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Browsable(false)]
        [TemplateInstance(TemplateInstance.Single)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [System.ComponentModel.NotifyParentProperty(true)]
        [System.ComponentModel.Description("")]
        public ITemplate Windows { get; set; }

        /// <summary>
        /// AddToolBarItems places these items at the front of ToolBar. OnInit replaces null with an
        /// empty collection, and an empty collection hides the toolbar.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Browsable(false)]
        [TemplateInstance(TemplateInstance.Single)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [System.ComponentModel.NotifyParentProperty(true)]
        [System.ComponentModel.Description("")]
        public override ItemsCollection<Component> ToolBarItems { get; set; }

        #endregion

        #region Propriedades

        /// <summary>
        /// MasterOperacaoTipoEnum casts this to WMCadastroOperacao, so reading that property under
        /// any other master type throws InvalidCastException.
        /// </summary>
        public override MasterPage Master { get; set; }

        /// <summary>
        /// Called once per entity in LoadEntities(IEnumerable), with the father instance first and
        /// the loaded entity second, before the row is added.
        /// </summary>
        public Action<IEntity, IEntity> BeforeLoadEntity { get; set; }

        /// <summary>
        /// When set, it receives the decrypted father key string and fully replaces the default way
        /// FatherEntityInstance is rebuilt.
        /// </summary>
        public Func<string, IEntity> GetFatherEntityCustom { get; set; }

        public string Title { get; set; }

        public OperacaoTipoEnum MasterOperacaoTipoEnum
        {
            get
            {
                return ((WMCadastroOperacao)Master).OperacaoTipoEnum;
            }
        }

        public override PGridPanel GridPanel
        {
            get
            {
                return gridPanel;
            }
            set
            {
                gridPanel = value;
            }
        }

        public override PelnoDex.Web.UI.Entity.Controls.PHidden HiddenCommandList
        {
            get
            {
                return hiddenCommandList;
            }
            set
            {
                hiddenCommandList = value;
            }
        }

        public override PelnoDex.Web.UI.Entity.Controls.PHidden HiddenEntitiesToDelete
        {
            get
            {
                return hiddenEntitiesToDelete;
            }
            set
            {
                hiddenEntitiesToDelete = value;
            }
        }

        /// <summary>
        /// The key round-trips through the hidden field via Encrypt and Decrypt. An empty value
        /// means there is no father, so FatherEntityInstance returns null and
        /// LoadEntities(SearchConfig) does nothing.
        /// </summary>
        public override string FatherEntityKeyValuesSerialized
        {
            get
            {
                return hiddenFatherEntityKeyValues.Text.Decrypt();
            }
            set
            {
                hiddenFatherEntityKeyValues.Text = value.Encrypt();
            }
        }

        public override RowSelectionModel RowSelModel
        {
            get
            {
                return rowSelModel;
            }
        }

        IEntity fatherEntityInstance;

        /// <summary>
        /// Returns null if nothing was ever assigned, and returns the cached instance once it has a
        /// primary key. A keyless instance, such as the placeholder from SetFatherDataColumn, only
        /// tells the getter which type to rebuild. The getter then creates a fresh instance of that
        /// type and fills its key from the serialized value.
        /// </summary>
        public override IEntity FatherEntityInstance
        {
            get
            {
                if (fatherEntityInstance == null)
                    return null;
                else if (fatherEntityInstance.PrimaryKey != null)
                    return fatherEntityInstance;

                // With no stored key, the getter returns null even when a keyless placeholder
                // instance is held.
                if (string.IsNullOrEmpty(FatherEntityKeyValuesSerialized))
                    return null;

                if (GetFatherEntityCustom != null)
                {
                    fatherEntityInstance = GetFatherEntityCustom(FatherEntityKeyValuesSerialized);
                }
                else
                {
                    fatherEntityInstance = fatherEntityInstance
                        .GetType()
                        .InitializeEntity<PelnoDexEntity>();

                    fatherEntityInstance.SetPrimaryKey(FatherEntityKeyValuesSerialized);
                }

                return fatherEntityInstance;
            }

            set
            {
                fatherEntityInstance = value;
            }
        }

        /// <summary>
        /// Derives the father type from the expression's column attribute, using the property
        /// type's full name, and stores an empty instance of it. That instance has no primary key,
        /// so the getter later rebuilds it from the serialized key.
        /// </summary>
        public override void SetFatherDataColumn(Expression<Func<object>> expression)
        {
            FatherDataExpression = expression;
            FatherDataColumn = ManagedEntityUtils.GetColumnAttribute(expression);
            FatherEntityInstance = FatherDataColumn.Property.PropertyType.FullName.InitializeEntity<PelnoDexEntity>();
        }

        public bool HasColumnModel { get; set; }

        #endregion

        #region Eventos

        /// <summary>
        /// Subscribing here attaches the handler directly to the row selection model's RowSelect
        /// direct event.
        /// </summary>
        public override event ComponentDirectEvent.DirectEventHandler RowSelect
        {
            add
            {
                RowSelModel.DirectEvents.RowSelect.Event += value;
            }
            remove
            {
                RowSelModel.DirectEvents.RowSelect.Event -= value;
            }
        }

        public event Delegates.LoadGridEventHandler AfterLoadGrid;
        public override event Delegates.LoadGridEventHandler OnLoadGrid;
        public override event Delegates.CriteriaEventHandler OnSetCriteria;
        /// <summary>
        /// If a handler returns a non-null sequence, it replaces configure.GetAccessPaths(false) as
        /// the paths loaded with each entity.
        /// </summary>
        public override event Func<IEntity, IEnumerable<Expression<Func<object>>>> OnGetExpressions;
        public override event EventHandler OnStoreChangeEvent;

        #endregion

        #region Métodos

        EntitySerializableObjectCollection entitySerializedCollection;

        /// <summary>
        /// The getter is cached for the request. On first access it decrypts
        /// HiddenCommandList.StatelessValue, then decodes and unzips it into a collection, falling
        /// back to a new empty collection when nothing is stored. The setter flags a non-null
        /// collection as changed.
        /// </summary>
        public override EntitySerializableObjectCollection EntitySerializedCollection
        {
            get
            {
                if (entitySerializedCollection != null)
                    return entitySerializedCollection;

                if (HiddenCommandList.StatelessValue != null)
                {
                    entitySerializedCollection = BinarySerializer.DeserializeBase64Zipped<EntitySerializableObjectCollection>(((string)HiddenCommandList.StatelessValue).Decrypt());
                }

                return entitySerializedCollection ?? (entitySerializedCollection = new EntitySerializableObjectCollection());
            }

            set
            {
                entitySerializedCollection = value;

                if (entitySerializedCollection != null)
                {
                    entitySerializedCollection.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Looks up GetSelectedId in the full dictionary, which does not skip entries marked
        /// deleted. A missing key makes the Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public virtual T GetSelectedSerializedEntity<T>() where T : PelnoDexEntity
        {
            var dictionary = GetEntityDictionary();
            return (T)(object)dictionary[GetSelectedId];
        }

        public virtual Dictionary<string, PelnoDexEntity> GetEntityDictionary()
        {
            return EntitySerializedCollection
                .EntitySerializableObjectDictionaryDeserialize<PelnoDexEntity>();
        }

        /// <summary>
        /// Unlike GetEntityDictionary, this leaves out entries marked IsDeleted.
        /// </summary>
        public virtual List<PelnoDexEntity> GetEntityList()
        {
            return EntitySerializedCollection
                .Where(x => !x.IsDeleted)
                .EntitySerializableObjectCollectionDeserialize<PelnoDexEntity>();
        }

        public virtual List<T> GetEntityList<T>() where T : PelnoDexEntity
        {
            return EntitySerializedCollection
                .Where(x => !x.IsDeleted)
                .EntitySerializableObjectCollectionDeserialize<T>();
        }

        /// <summary>
        /// The OnInit event is raised first for all child controls and then for the parent control. The Init event initializes the control.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // The template is instantiated before base.OnInit so its windows exist as child
            // controls during the rest of the lifecycle.
            if (Windows != null)
                Windows.InstantiateIn(WindowsContentHolder);

            if (ToolBarItems == null)
                ToolBarItems = new ItemsCollection<Component>();

            // Registers the step that writes the collection back into the hidden field at the end
            // of every request.
            HiddenCommandList.OnPageLoadComplete = HiddenCommandList_OnPageLoadComplete;

            // A locking view keeps column widths as declared (ForceFit false), while the plain
            // view stretches columns to fit (ForceFit true).
            if (IsLockingGridView)
            {
                GridView = new LockingGridView();
                GridView.ForceFit = false;
            }
            else {
                GridView = new GridView();
                GridView.ForceFit = true;
            }

            GridView.ID = "GridView";
            GridView.MarkDirty = false;
            GridView.EnableRowBody = true;
            gridPanel.View.Add(GridView);
            gridPanel.Store.Add(Store);

            base.OnInit(e);
        }

        /// <summary>
        /// The Page Load event handles the initial post back and data binding process.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // PrepareGrid runs on every request, postbacks included, so columns and configuration
            // are rebuilt each time. Data is loaded only on the first request, and only when
            // IsInitialLoaded is set.
            var args = PrepareGrid();

            if (!IsPostBack && args.Configure.IsInitialLoaded)
            {
                LoadEntities(Configure);
            }
        }

        private bool gridPrepared;

        private LoadGridEventArgs PrepareGrid()
        {
            // Set first so that PrepareGridData skips preparation once it has happened in this
            // request.
            gridPrepared = true;
            var args = new LoadGridEventArgs();

            args.Configure.GridPanel = GridPanel;
            args.Configure.JsonReader = new JsonReader();
            args.Configure.ColumnsMetaData = new ColumnMetaDataDictionary();
            args.Configure.FatherEntityInstance = FatherEntityInstance;

            // Rows are identified on the client by the primary-key property, which matches the
            // idValue passed to updateGrid.
            args.Configure.JsonReader.IDProperty = Constants.PRIMARY_KEY_PROPERTY;

            // Invoked without a null check, so a page that attaches no OnLoadGrid handler gets a
            // NullReferenceException here.
            OnLoadGrid(args);

            Configure = args.Configure;
            // The store never fetches by itself; rows reach it only through the addGrid and
            // updateGrid scripts.
            Store.AutoLoad = false;
            HasColumnModel = args.Configure.HasColumnModel;
            Title = args.Configure.Title;
            EntityInstance = args.Configure.EntityInstance;

            // Without a column model, a single centered integer column 50 wide, titled with the
            // configured title, is added, and row styling is delegated to UcGridBase.GetRowClass.
            if (!HasColumnModel)
            {
                ControlUtils.AddIntegerColumn(
                    GridPanel,
                    args.Configure.Title,
                    "DummyColumn",
                   50,
                    false,
                    Alignment.Center);

                GridView.GetRowClass.Handler
                    = UcGridBase.GetRowClass(args.Configure);
            }

            // Runs after OnLoadGrid, so items added by its handlers are also placed on the
            // toolbar.
            AddToolBarItems();

            if (AfterLoadGrid != null)
                AfterLoadGrid(args);

            return args;
        }

        /// <summary>
        /// Clears the grid.
        /// </summary>
        public override void ClearData()
        {
            // Dropping the cache and the hidden value means the save at load complete writes a new
            // empty collection. The StoreRemoveAll script also clears the client-side rows.
            entitySerializedCollection = null;
            HiddenCommandList.StatelessValue = null;

            ControlUtils.Call(ExtHelper.StoreRemoveAll(Store));
        }

        public override void PrepareGridData()
        {
            // Lets callers outside Page_Load fill the grid without preparing it twice.
            if (!gridPrepared)
                PrepareGrid();
            LoadEntities(Configure);
        }

        public override void LoadEntities(SearchConfig configure)
        {
            // Without a configuration or a father key, nothing happens and the rows already in the
            // grid stay as they are.
            if (configure != null && !string.IsNullOrEmpty(FatherEntityKeyValuesSerialized))
            {
                var args = new CriteriaEventArgs();

                args.FatherEntity = FatherEntityInstance;

                // Like OnLoadGrid, this is raised without a null check. The criteria it fills in
                // are passed to GetAllList.
                OnSetCriteria(args);

                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    IEnumerable<PelnoDexEntity> entities;
                    IEnumerable<Expression<Func<object>>> expressions = null;

                    if (OnGetExpressions != null)
                    {
                        expressions = OnGetExpressions(configure.EntityInstance);
                    }

                    if (expressions != null)
                        entities = entityManager.GetAllList<PelnoDexEntity>((PelnoDexEntity)configure.EntityInstance, expressions, args.Criteria);
                    else
                        entities = entityManager.GetAllList<PelnoDexEntity>((PelnoDexEntity)configure.EntityInstance, configure.GetAccessPaths(false), args.Criteria);

                    LoadEntities(entities);
                }
            }
        }

        public override void LoadEntities(IEnumerable<PelnoDexEntity> entities)
        {
            // Clearing first means a load replaces the rows rather than appending to them. Every
            // entity then takes the Incluir path through AddGrid, keyed by its own PrimaryKey.
            ClearData();

            foreach (var entity in entities)
            {
                if (BeforeLoadEntity != null)
                    BeforeLoadEntity(FatherEntityInstance, entity);

                AddGrid(entity.PrimaryKey, entity);
            }
        }

        public override void LoadEntitiesWhenEmpty(IEnumerable<PelnoDexEntity> entities)
        {
            // Count covers the whole collection, including entries marked deleted, so deleted rows
            // still prevent a reload.
            if (EntitySerializedCollection.Count == 0)
            {
                LoadEntities(entities);
            }
        }

        public override void AddToolBarItems()
        {
            // Add items to the beginning
            int index = 0;

            foreach (var item in ToolBarItems)
            {
                ToolBar.Items.Insert(index, item);
                index++;
            }

            if (ToolBarItems.Count == 0)
                ToolBar.Hidden = true;
        }

        public override EntitySerializableObject AddGrid(string id, IEntity entityInstance)
        {
            return HandleGridChanges(OperacaoTipoEnum.Incluir, Configure.ColumnsMetaData, id, entityInstance);
        }

        /// <summary>
        /// Builds the client call addGrid('&lt;grid client id&gt;', &lt;json&gt;) from the entity's
        /// JSON, using the full access paths, and marks the hidden field as changed.
        /// </summary>
        public string AddGrid(IEntity entity, string idValue = null)
        {
            HiddenCommandList.HasDataChanged = true;

            var json = ControlUtils.GetJsonData(Configure, entity, idValue, Configure.GetAccessPaths(true), null);

            return string.Format("addGrid('" + GridPanel.ClientID + "', {0});", json);
        }

        public override EntitySerializableObject UpdateGrid(string id, IEntity entityInstance)
        {
            return HandleGridChanges(OperacaoTipoEnum.Editar, Configure.ColumnsMetaData, id, entityInstance);
        }

        /// <summary>
        /// Same as the add variant, except that the row id is quoted as the second argument so the
        /// client can find which row to replace.
        /// </summary>
        private string UpdateGrid(IEntity entity, string idValue = null)
        {
            HiddenCommandList.HasDataChanged = true;

            var json = ControlUtils.GetJsonData(Configure, entity, idValue, Configure.GetAccessPaths(true), null);

            return string.Format("updateGrid('" + GridPanel.ClientID + "', '{0}', {1});", idValue, json);
        }

        /// <summary>
        /// First queues the add or update script, then mirrors the change in the serialized
        /// collection. Add appends an entry, and update replaces the entry whose PrimaryKey equals
        /// idValue.
        /// </summary>
        public EntitySerializableObject HandleGridChanges(OperacaoTipoEnum operacaoTipoEnum, ColumnMetaDataDictionary columnsMetaData, string idValue, IEntity entityInstance)
        {
            ControlUtils.Call(
                operacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir) ?

                    AddGrid(entityInstance, idValue) :

                    UpdateGrid(entityInstance, idValue));

            var serializableEntity = entityInstance.EntitySerialize();
            // An entity that has no key of its own takes the caller's id, so a later UpdateGrid
            // with the same id finds this entry.
            serializableEntity.PrimaryKey = serializableEntity.PrimaryKey ?? idValue;

            if (operacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir))
            {
                EntitySerializedCollection.Add(serializableEntity);
            }
            else
            {
                EntitySerializedCollection[
                    EntitySerializedCollection.FindIndex(x => x.PrimaryKey == idValue)]
                        = serializableEntity;
            }

            // Subscribers are notified only after both the client script and the stored collection
            // reflect the change.
            OnStoreChange(EventArgs.Empty);

            return serializableEntity;
        }

        void HiddenCommandList_OnPageLoadComplete()
        {
            // Reading EntitySerializedCollection here restores or creates the collection if this
            // request never touched it. The whole collection is then written back, so every change
            // made during the request survives to the next postback.
            HiddenCommandList.StatelessValue = BinarySerializer.SerializeBase64Zipped(EntitySerializedCollection).Encrypt();
		}

        public void OnStoreChange(EventArgs args)
        {
            // The event is optional, so raising it is skipped when there are no subscribers.
            if (OnStoreChangeEvent != null)
                OnStoreChangeEvent(this, args);
        }

        #endregion

    }
}
