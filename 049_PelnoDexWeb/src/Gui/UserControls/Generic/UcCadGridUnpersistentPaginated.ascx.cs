/*
 * A reusable editing panel pairs a paginated grid with a modal window for adding, editing, viewing
 * and deleting child records. A toolbar click records the chosen operation in a hidden field,
 * clears the window's fields, fills them from the selected row for edit or view, and opens the
 * window. Confirm later reads that hidden value back, copies the window fields into a fresh
 * entity, and either saves it straight away or keeps it only in the grid's serialized collection.
 * The choice depends on whether the grid returns a father entity. Delete follows the same split:
 * rows found in the serialized collection are dropped in memory, and other rows are deleted
 * through an entity manager transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Serialization.Serializable;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Gui.UserControls.Generic
{
    /// <summary>
    /// Wraps a UcGridUnpersistentPaginated and routes state such as EntityInstance, the father
    /// entity and the serialized collection to it, so the grid holds the data and this control
    /// drives the window and buttons.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class UcCadGridUnpersistentPaginated : System.Web.UI.UserControl
    {
        /// <summary>
        /// Holds the current operation as its integer enum value; itemToolbar_DirectClick writes it
        /// and OperacaoTipoEnum parses it back on confirm.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenOperacao;
        public UcGridUnpersistentPaginated EntityGridUnpersistent;
        public PelnoDex.Web.UI.Entity.Controls.PButton btnIncluir;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnEditar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnDetalhar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnExcluir;
        protected PelnoDex.Web.UI.Entity.Controls.PWindow winCadastro;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected Ext.Net.Toolbar WindowToolbar;
        public PelnoDex.Web.UI.Entity.Controls.PButton BtnConfirmar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected System.Web.UI.WebControls.PlaceHolder WindowContentHolder;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlErrorNotification;
        /// <summary>
        /// Receives the selected entity's primary key when a loaded row is opened for edit or view,
        /// and null otherwise.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden dependentPrimaryKey;

        /// <summary>
        /// Handlers return false to veto the step they precede; BeforeConfirmClick and
        /// BeforeItemToolbarClick both use this signature.
        /// </summary>
        public delegate bool CadGridUnpersistentButtonCheckEventHandler(CadGridUnpersistentButtonEventArgs args);
        public event CadGridUnpersistentButtonCheckEventHandler BeforeConfirmClick;

        public delegate void CadGridUnpersistentButtonActionEventHandler(CadGridUnpersistentButtonEventArgs args);
        public event CadGridUnpersistentButtonActionEventHandler AfterConfirmClick;

        /// <summary>
        /// Raised inside the delete transaction with the open entity manager, so work done by the
        /// handler shares the same commit or rollback.
        /// </summary>
        public event Action<IEntityManager, IEntity> BeforeExcluirClick;

        public event CadGridUnpersistentButtonCheckEventHandler BeforeItemToolbarClick;
        public event CadGridUnpersistentButtonActionEventHandler AfterItemToolbarClick;
        public event ValidateFormFieldsEventHandler OnValidateFormFields;
        /// <summary>
        /// Receives the entity built from the window and the row id before it is saved or placed in
        /// the grid.
        /// </summary>
        public event Action<IEntity, string> BeforeAddGrid;

        /// <summary>
        /// Extra toolbar components; OnInit appends them to the grid's toolbar.
        /// </summary>
        [DefaultValue((string) null), Browsable(false), TemplateInstance(TemplateInstance.Single), PersistenceMode(PersistenceMode.InnerProperty), NotifyParentProperty(true), Description("")]
        public ItemsCollection<Ext.Net.Component> MenuContent { get; set; }

        /// <summary>
        /// Markup for the window's fields, instantiated into WindowContentHolder during OnInit.
        /// </summary>
        [DefaultValue((string)null), Browsable(false), TemplateInstance(TemplateInstance.Single), PersistenceMode(PersistenceMode.InnerProperty), NotifyParentProperty(true), Description("")]
        public ITemplate WindowContent { get; set; }

        /// <summary>
        /// Applied to the window only on the first load; an empty WinHeight makes the window
        /// auto-size its height instead.
        /// </summary>
        public Unit WinWidth { get; set; }
        public Unit WinHeight { get; set; }

        public PelnoDex.Web.UI.Entity.Controls.PButton BtnCancelar
        {
            get { return btnCancelar; }
        }

        public PelnoDex.Web.UI.Entity.Controls.PButton BtnEditar
        {
            get { return btnEditar; }
        }
        
        public PelnoDex.Web.UI.Entity.Controls.PButton BtnIncluir
        {
            get { return btnIncluir; }
        }

        public PelnoDex.Web.UI.Entity.Controls.PButton BtnExcluir
        {
            get { return btnExcluir; }
        }

        public PelnoDex.Web.UI.Entity.Controls.PButton BtnDetalhar
        {
            get { return btnDetalhar; }
        }

        public PelnoDex.Web.UI.Entity.Controls.PWindow WinCadastro
        {
            get { return winCadastro; }
        }

        /// <summary>
        /// When true and a father entity exists, confirm writes that father into the grid's
        /// FatherDataColumn property before saving.
        /// </summary>
        public bool HasFatherEntity { get; set; } = true;

        /// <summary>
        /// Non-empty list limits the direct save of an edited entity to these expressions; empty or
        /// null saves the whole entity.
        /// </summary>
        public ICollection<Expression<Func<object>>> ExpressionListToSave { get; set; }

        public WMGenericOperacao Master { get; set; }

        /// <summary>
        /// Falls back to Outra when the grid has no master page or the master is not a
        /// WMGenericOperacao, so only that master type can put the control into read-only mode.
        /// </summary>
        public OperacaoTipoEnum MasterOperacaoTipoEnum
        {
            get
            {
                if (EntityGridUnpersistent.Master == null)
                    return OperacaoTipoEnum.Outra;

                if (!(EntityGridUnpersistent.Master is WMGenericOperacao))
                    return OperacaoTipoEnum.Outra;

                return ((WMGenericOperacao)EntityGridUnpersistent.Master).OperacaoTipoEnum;
            }
        }

        /// <summary>
        /// Parses the numeric string stored by itemToolbar_DirectClick, for example "2" becomes the
        /// enum member with value 2.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipoEnum => (OperacaoTipoEnum) Enum.Parse(typeof (OperacaoTipoEnum), this.hiddenOperacao.StatelessValue.FormatString());

        protected PHidden HiddenEntitiesToDelete
        {
            get
            {
                return EntityGridUnpersistent.HiddenEntitiesToDelete;
            }
            set
            {
                EntityGridUnpersistent.HiddenEntitiesToDelete = value;
            }
        }

        protected PHidden HiddenCommandList
        {
            get
            {
                return EntityGridUnpersistent.HiddenCommandList;
            }
            set
            {
                EntityGridUnpersistent.HiddenCommandList = value;
            }
        }

        public IEntity EntityInstance
        {
            get
            {
                return EntityGridUnpersistent.EntityInstance;
            }
            set
            {
                EntityGridUnpersistent.EntityInstance = value;
            }
        }

        public IEntity FatherEntityInstance
        {
            get
            {
                return EntityGridUnpersistent.FatherEntityInstance;
            }
            set
            {
                EntityGridUnpersistent.FatherEntityInstance = value;
            }
        }

        public string FatherEntityKeyValuesSerialized
        {
            get { return EntityGridUnpersistent.FatherEntityKeyValuesSerialized;}
            set {EntityGridUnpersistent.FatherEntityKeyValuesSerialized = value;}
        }

        public EntitySerializableObjectCollection EntitySerializedCollection
        {
            get { return EntityGridUnpersistent.EntitySerializedCollection; }
        }

        #region Page Control Events
        /// <summary>
        /// Template and menu items are added before base.OnInit so the window fields and toolbar
        /// buttons exist for the rest of the page lifecycle.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (this.WindowContent != null)
            {
                WindowContent.InstantiateIn(this.WindowContentHolder);
            }

            if (this.MenuContent != null)
            {
                this.EntityGridUnpersistent.ToolBarItems.Add(this.MenuContent);
            }

            // Disables Confirm in the browser as soon as it is clicked to block repeat submits;
            // the server side re-enables it whenever confirmation fails.
            BtnConfirmar.Listeners.Click.Handler =
                "this.disabled = true;";

            btnCancelar.IsBlockScreen = false;

            // Cancel works only on the client: it re-enables the button and hides the window
            // without a server round trip.
            btnCancelar.Listeners.Click.Handler = string.Format(
                "this.disabled = false; {0}.hide();", this.winCadastro.ClientID);

            // The parameter is sent raw, so the browser evaluates confirmaExclusao with the grid's
            // client id at click time and btnExcluir_DirectClick receives its result as a boolean
            // string.
            this.btnExcluir.DirectEvents.Click.ExtraParams.Add(
                new Ext.Net.Parameter("confirmaExclusao",
                              string.Format("confirmaExclusao('{0}')", this.EntityGridUnpersistent.GridPanel.ClientID),
                              ParameterMode.Raw));

            base.OnInit(e);
        }

        /// <summary>
        /// Runs on every request, so the read-only lock under a Detalhar master is reapplied after
        /// each postback, while window sizing is set only once.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (MasterOperacaoTipoEnum == OperacaoTipoEnum.Detalhar)
            {
                this.btnIncluir.Disabled = true;
                this.btnEditar.Disabled = true;
                this.btnExcluir.Disabled = true;
            }

            if (!IsPostBack)
            {
                if (!this.WinWidth.IsEmpty)
                {
                    this.WinCadastro.Width = WinWidth;
                }

                if (!this.WinHeight.IsEmpty)
                {
                    this.WinCadastro.Height = WinHeight;
                }
                else
                {
                    this.WinCadastro.AutoHeight = true;
                }
            }
        }
        #endregion Page Control Events

        #region Action Events

        /// <summary>
        /// Undoes the client-side disable from OnInit whenever confirmation does not complete.
        /// </summary>
        protected void btnConfirmar_DirectClick(object sender, DirectEventArgs e)
        {
            if (!ConfirmClickEvent())
            {
                this.BtnConfirmar.Disabled = false;
            }
        }

        /// <summary>
        /// Returns true only when an Incluir or Editar operation passes every check and is stored;
        /// any other operation, a failed check or a thrown error returns false.
        /// </summary>
        public bool ConfirmClickEvent()
        {
            try
            {
                OperacaoTipoEnum operacao = this.OperacaoTipoEnum;

                if (operacao.Equals(OperacaoTipoEnum.Incluir) ||
                    operacao.Equals(OperacaoTipoEnum.Editar))
                {
                    // A true result stops the confirm; required-field checks run first, then
                    // OnValidateFormFields, then BeforeConfirmClick.
                    if (this.WinCadastro.IsCampoObrigatorioNoContainerWithNotification(
                        new ValidationNotification(),
                        new PTabPanel()))
                    {
                        return false;                        
                    }

                    if (OnValidateFormFields != null)
                    {
                        ValidateFormFieldsEventArgs args = new ValidateFormFieldsEventArgs();
                        args.OperacaoTipo = operacao;

                        OnValidateFormFields(args);

                        if (args.IsCanceled)
                            return false;
                    }

                    if (this.BeforeConfirmClick != null)
                    {
                        CadGridUnpersistentButtonEventArgs args = new CadGridUnpersistentButtonEventArgs();
                        args.OperacaoTipoEnum = operacao;

                        if (!this.BeforeConfirmClick(args))
                        {
                            BtnConfirmar.Disabled = false;
                            return false;
                        }
                    }

                    // New rows get a time-based id, for example 14:03:07 gives "140307"; edits use
                    // the selected grid row's record id instead.
                    string id = DateTime.Now.ToString("HHmmss");

                    if (!operacao.Equals(OperacaoTipoEnum.Incluir))
                    {
                        RowSelectionModel smodel = EntityGridUnpersistent.GridPanel.SelectionModel[0] as RowSelectionModel;
                        id = smodel.SelectedRow.RecordID;
                    }

                    // The current entity is serialized, overwritten with the window's field
                    // values, and deserialized into a new PelnoDexEntity, so EntityInstance is
                    // replaced rather than modified in place.
                    EntitySerializablePlainObject entitySerialized =
                        this.EntityInstance.EntityPlainSerialize();

                    this.winCadastro.SetEntityPlainFromContainer(entitySerialized);

                    EntityInstance =
                        entitySerialized.EntityPlainDeserialize<PelnoDexEntity>();

                    // When the row is in the serialized collection, only loaded entries are marked
                    // loaded and keyed; a row missing from the collection must have come from the
                    // database, so it is always marked loaded with the selected id.
                    if (operacao.Equals(OperacaoTipoEnum.Editar))
                    {
                        int index = this.EntitySerializedCollection.FindIndex(x => (x.PrimaryKey == id));

                        if (index != -1)
                        {
                            EntitySerializableObject entityObject = this.EntitySerializedCollection[index];
                            if (entityObject.IsLoaded)
                            {
                                EntityInstance.MakeLoaded();
                                EntityInstance.SetPrimaryKey(id);
                            }
                        }
                        else
                        {
                            EntityInstance.MakeLoaded();
                            EntityInstance.SetPrimaryKey(id);
                        }
                    }

                    if (this.BeforeAddGrid != null)
                    {
                        this.BeforeAddGrid(this.EntityInstance, id);
                    }

                    // A non-null father means the record is saved immediately; null means it is
                    // kept only in the grid until something else persists it.
                    IEntity fastFatherEntityInstance = EntityGridUnpersistent.GetFastFatherEntityInstance();

                    if (fastFatherEntityInstance != null)
                    {
                        if (this.HasFatherEntity)
                        {
                            EntityGridUnpersistent.FatherDataColumn.Property.SetValue(this.EntityInstance, fastFatherEntityInstance, null);
                        }

                        // New entities are marked unloaded before saving, the reverse of the
                        // MakeLoaded call used for edited rows.
                        if (operacao.Equals(OperacaoTipoEnum.Incluir))
                        {
                            this.EntityInstance.MakeUnloaded();
                            this.EntityInstance.SaveSingleOperation();
                        }
                        else
                        {
                            if (this.ExpressionListToSave?.Count > 0)
                            {
                                this.EntityInstance.SaveSingleOperation(this.ExpressionListToSave.ToArray());
                            }
                            else
                            {
                                this.EntityInstance.SaveSingleOperation();
                            }
                        }
                    }
                    else
                    {
                        // Without a father, inserts go through AddGrid and edits through
                        // UpdateGrid, keyed by the id computed above.
                        if (operacao.Equals(OperacaoTipoEnum.Incluir))
                        {
                            this.EntityInstance.MakeUnloaded();
                            this.EntityGridUnpersistent.AddGrid(id, this.EntityInstance);
                        }
                        else
                        {
                            this.EntityGridUnpersistent.UpdateGrid(id, this.EntityInstance);
                        }
                    }

                    // The window is hidden before AfterConfirmClick, so handlers run after the
                    // dialog closes and receive the rebuilt entity.
                    this.WinCadastro.Hide();

                    if (this.AfterConfirmClick != null)
                    {
                        CadGridUnpersistentButtonEventArgs args = new CadGridUnpersistentButtonEventArgs();
                        args.OperacaoTipoEnum = operacao;
                        args.EntityInstance = (PelnoDexEntity)EntityInstance;

                        this.AfterConfirmClick(args);
                    }

                    // Only the direct-save path needs a reload; AddGrid and UpdateGrid already
                    // change the grid's rows.
                    if (fastFatherEntityInstance != null)
                    {
                        this.EntityGridUnpersistent.GridPanel.Reload();
                    }

                    return true;
                }

                return false;
            }
            catch (Exception errorException)
            {
                // Errors are shown to the user instead of propagating, and the false result makes
                // the caller re-enable Confirm.
                ControlUtils.ShowApplicationError(errorException.Message);
                return false;
            }
        }

        /// <summary>
        /// The operation comes from the clicked button's text, mapped by CadastroUtils.GetOperacao.
        /// </summary>
        protected void itemToolbar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Fields are cleared before anything else so values from an earlier open never
                // carry over into a new record.
                ControlUtils.LimpaTodosOsCamposNoContainer(this.WinCadastro);

                OperacaoTipoEnum operacao = CadastroUtils.GetOperacao(((Ext.Net.Button)sender).Text);
                // Stored before the BeforeItemToolbarClick veto, so the hidden field already holds
                // the new operation even when the window is not shown.
                hiddenOperacao.StatelessValue = (int)operacao;

                // View mode makes every field read-only but keeps Cancel usable; other modes
                // re-enable the fields, and inserts additionally apply
                // SetCamposInativosNoContainer.
                if (operacao.Equals(OperacaoTipoEnum.Detalhar))
                {
                    this.WinCadastro.HabilitaTodosOsCamposNoContainer(false);
                    this.btnCancelar.Enabled = true;
                }
                else
                {
                    this.WinCadastro.HabilitaTodosOsCamposNoContainer(true);

                    if (operacao.Equals(OperacaoTipoEnum.Incluir))
                    {
                        this.WinCadastro.SetCamposInativosNoContainer();
                    }

                    // Focus goes to the main field when SetFocusPrincipal succeeds, otherwise to
                    // the first active field.
                    if (!this.WinCadastro.SetFocusPrincipal())
                    {
                        this.WinCadastro.SetFocusNoPrimeiroCampoAtivo();
                    }

                }

                if (this.BeforeItemToolbarClick != null)
                {
                    CadGridUnpersistentButtonEventArgs args = new CadGridUnpersistentButtonEventArgs();
                    args.OperacaoTipoEnum = operacao;

                    if (!this.BeforeItemToolbarClick(args))
                        return;
                }

                PelnoDexEntity entityInstance = null;
                // Edit and view need a selected row; with none, the thrown message is shown
                // through the catch below and the window stays closed.
                if (operacao.Equals(OperacaoTipoEnum.Editar) || operacao.Equals(OperacaoTipoEnum.Detalhar))
                {
                    entityInstance = GetSelectedEntity();

                    if (entityInstance == null)
                        throw new Exception("É necessário selecionar uma linha do grid.");

                    this.dependentPrimaryKey.Text = entityInstance.IsLoaded ? entityInstance.PrimaryKey : null;
                    this.WinCadastro.FillContainerFromEntityInstance(entityInstance);
                }

                // Both window buttons are re-enabled for each opening; view mode then disables
                // Confirm again in the switch.
                this.BtnConfirmar.Disabled = false;
                this.btnCancelar.Disabled = false;

                switch (operacao)
                {
                    case OperacaoTipoEnum.Incluir:
                        this.WinCadastro.Title = string.Format("Inclusão de {0}", this.EntityGridUnpersistent.Title);
                        break;

                    case OperacaoTipoEnum.Editar:
                        this.WinCadastro.Title = string.Format("Edição de {0}", this.EntityGridUnpersistent.Title);
                        break;

                    case OperacaoTipoEnum.Detalhar:
                        this.WinCadastro.Title = string.Format("Detalhe de {0}", this.EntityGridUnpersistent.Title);
                        this.BtnConfirmar.Disabled = true;
                        break;
                }

                this.WinCadastro.Show();

                if (this.AfterItemToolbarClick != null)
                {
                    CadGridUnpersistentButtonEventArgs args = new CadGridUnpersistentButtonEventArgs();
                    args.OperacaoTipoEnum = operacao;

                    // Handlers get the entity only when it is loaded; new rows and unloaded
                    // collection entries leave EntityInstance unset.
                    if (entityInstance != null && entityInstance.IsLoaded)
                    {
                        args.EntityInstance = entityInstance;
                    }

                    AfterItemToolbarClick(args);
                }
            }
            catch (Exception errorException)
            {
                ControlUtils.ShowApplicationError(errorException.Message);
            }
        }

        /// <summary>
        /// A false confirmation ends the method silently, with no message shown.
        /// </summary>
        protected void btnExcluir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                Boolean confirm = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);

                if (!confirm)
                    return;

                RowSelectionModel selectionModel = (RowSelectionModel)this.EntityGridUnpersistent.GridPanel.SelectionModel[0];

                if (selectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
                    return;
                }
                
                // A row found in the serialized collection is removed in memory and from the grid
                // without touching the database.
                EntitySerializableObject entity = this.EntitySerializedCollection.Find(x => x.PrimaryKey == selectionModel.SelectedRow.RecordID);
                if (entity != null)
                {
                    this.EntitySerializedCollection.Remove(entity);
                    EntityGridUnpersistent.RemoveGrid(selectionModel.SelectedRow.RecordID);
                }
                else
                {
                    // Other rows are deleted through a new entity manager; the grid
                    // configuration's entity instance is reused and given the selected row's key.
                    SearchConfig config = this.EntityGridUnpersistent.Configure;
                    IEntity entityExcluir = config.EntityInstance;

                    using (IEntityManager dao = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                    {
                        try
                        {
                            dao.BeginTransaction();

                            entityExcluir.SetPrimaryKey(selectionModel.SelectedRecordID);

                            if (this.BeforeExcluirClick != null)
                            {
                                this.BeforeExcluirClick(dao, entityExcluir);
                            }

                            dao.Delete(entityExcluir,
                                       DetachedCriteria.NewFromKeys(entityExcluir, selectionModel.SelectedRecordID));

                            // The grid reloads only after a successful commit; on failure the
                            // transaction is rolled back and the error rethrown to the outer
                            // catch, which skips the success message.
                            dao.CommitTransaction();

                            this.EntityGridUnpersistent.GridPanel.Reload();
                        }
                        catch
                        {
                            dao.RollbackTransaction();
                            throw;
                        }
                    }
                }
                // Shown after either the in-memory removal or the database delete.
                ControlUtils.ShowMessageBox("Exclusão realizada com sucesso.");
            }
            catch (Exception errorException)
            {
                ControlUtils.ShowApplicationError(errorException.Message);
            }
        }

        /// <summary>
        /// Returns null when no row is selected; otherwise it prefers the serialized collection and
        /// only queries the database for rows not held there.
        /// </summary>
        protected PelnoDexEntity GetSelectedEntity()
        {
            RowSelectionModel selectionModel = (RowSelectionModel)this.EntityGridUnpersistent.GridPanel.SelectionModel[0];
            
            if (selectionModel.SelectedRow == null)
                return null;
            
            PelnoDexEntity entityInstance = null;
            EntitySerializableObject entityObject = null;

            SearchConfig config = this.EntityGridUnpersistent.Configure;

            entityObject = this.EntitySerializedCollection.Find(x => x.PrimaryKey == selectionModel.SelectedRow.RecordID);
            if (entityObject != null)
            {
                entityInstance = entityObject.EntitySerializableObjectDeserialize<PelnoDexEntity>();
            }
            else
            {
                // The grid's expression delegate, when supplied, decides what the database load
                // fetches; otherwise the configuration's access paths are used.
                var getExpressionDelegate = EntityGridUnpersistent.OnGetExpressionDelegate();
                if (getExpressionDelegate == null)
                {
                    entityInstance = ((PelnoDexEntity)config.EntityInstance).GetEntityByCriteria<PelnoDexEntity>(config.GetAccessPaths(), DetachedCriteria.NewFromKeys(config.EntityInstance, selectionModel.SelectedRow.RecordID));
                }
                else
                {
                    entityInstance = ((PelnoDexEntity)config.EntityInstance).GetEntityByCriteria<PelnoDexEntity>(getExpressionDelegate, DetachedCriteria.NewFromKeys(config.EntityInstance, selectionModel.SelectedRow.RecordID));
                }
            }
            // Can still be null if the database query finds no entity for the selected key.
            return entityInstance;
        }
        #endregion Action Events

       }
}
