/*
 * Hosts an editable grid whose rows live only in serialized form on the page, plus a pop-up window
 * for including, editing, viewing and deleting rows. A toolbar click records the chosen operation
 * in a hidden field, clears and prepares the window, and fills it from the selected row.
 * Confirming reads that hidden field back, rebuilds the entity from the window's fields, and adds
 * or updates the grid row. Deleting drops the row from the serialized collection and queues stored
 * keys for removal. Before/After events let the hosting page veto or react at each step.
 */
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Validation;
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Parameter = Ext.Net.Parameter;
using Veltatec.Base.Utils;
using Veltatec.Serialization;
using Veltatec.Serialization.Serializable;
using Veltatec.Serialization.Serializers;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Domain.Contracts;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using System.Linq;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System.Web.Routing;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Utils;
using static PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent;
using Component = Ext.Net.Component;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Gui.UserControls.Generic
{
    [ParseChildren(true)]
    [PersistChildren(false)]
    public partial class UcCadGridUnpersistent : UserControl
    {
        /// <summary>
        /// Handlers for the After events, which are only notified; the Check delegate below returns
        /// false to cancel the step it guards.
        /// </summary>
        public delegate void CadGridUnpersistentButtonActionEventHandler(CadGridUnpersistentButtonEventArgs args);
        public delegate bool CadGridUnpersistentButtonCheckEventHandler(CadGridUnpersistentButtonEventArgs args);

        /// <summary>
        /// If several handlers are attached to a bool-returning event, only the last handler's
        /// result is used, as with any multicast delegate.
        /// </summary>
        public event CadGridUnpersistentButtonCheckEventHandler BeforeConfirmClick;
        public event CadGridUnpersistentButtonActionEventHandler AfterConfirmClick;

        public event CadGridUnpersistentButtonCheckEventHandler BeforeItemToolbarClick;
        public event CadGridUnpersistentButtonActionEventHandler AfterItemToolbarClick;

        /// <summary>
        /// Raised during confirm for include or edit only; setting IsCanceled on the args stops the
        /// confirm.
        /// </summary>
        public event ValidateFormFieldsEventHandler OnValidateFormFields;
        /// <summary>
        /// Receives the rebuilt entity just before it is added to or updated in the grid, so a
        /// handler can still change it.
        /// </summary>
        public event Action<IEntity> BeforeAddGrid;

        #region Propriedades UC

        [Browsable(false)]
        [DefaultValue(null)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        [NotifyParentProperty(true)]
        [Description("")]
        public ItemsCollection<Component> MenuContent { get; set; }

        [Browsable(false)]
        [DefaultValue(null)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        [NotifyParentProperty(true)]
        [Description("")]
        public ITemplate WindowContent { get; set; }

        public Unit WinWidth { get; set; }
        public Unit WinHeight { get; set; }

        public PButton BtnCancelar { get { return btnCancelar; } }
        public PButton BtnEditar { get { return btnEditar; } }
        public PButton BtnIncluir { get { return btnIncluir; } }
        public PButton BtnExcluir { get { return btnExcluir; } }
        public PButton BtnDetalhar { get { return btnDetalhar; } }
        public PWindow WinCadastro { get { return winCadastro; } }

        /// <summary>
        /// Settable by the hosting page; MasterOperacaoTipoEnum reads the grid's own Master, not
        /// this property.
        /// </summary>
        public WMGenericOperacao Master
        {
            get;
            set;
        }

        /// <summary>
        /// Falls back to Outra when the grid has no master page or the master is not a
        /// WMGenericOperacao.
        /// </summary>
        public OperacaoTipoEnum MasterOperacaoTipoEnum
        {
            get
            {
                if (EntityGridUnpersistent.Master == null) return OperacaoTipoEnum.Outra;

                if (!(EntityGridUnpersistent.Master is WMGenericOperacao)) return OperacaoTipoEnum.Outra;

                return (EntityGridUnpersistent.Master as WMGenericOperacao).OperacaoTipoEnum;
            }
        }

        /// <summary>
        /// Reads the operation saved by itemToolbar_DirectClick, which stores the enum as an int;
        /// Enum.Parse accepts that numeric text. This is how a later direct event such as confirm
        /// knows which operation opened the window.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipoEnum
        {
            get
            {
                return (OperacaoTipoEnum) Enum.Parse(typeof(OperacaoTipoEnum), FormaterUtils.FormatString(this.hiddenOperacao.StatelessValue));
            }
        }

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
            get
            {
                return EntityGridUnpersistent.FatherEntityKeyValuesSerialized;
            }
            set
            {
                EntityGridUnpersistent.FatherEntityKeyValuesSerialized = value;
            }
        }

        public EntitySerializableObjectCollection EntitySerializedCollection
        {
            get
            {
                return EntityGridUnpersistent.EntitySerializedCollection;
            }
            set
            {
                EntityGridUnpersistent.EntitySerializedCollection = value;
            }
        }
        #endregion

        protected override void OnInit(EventArgs e)
        {
            // The page's window template and menu items are added during init, before view state
            // and events are processed, so their controls take part in the postback.
            WindowContent?.InstantiateIn(WindowContentHolder);

            if (MenuContent != null)
                EntityGridUnpersistent.ToolBarItems.Add(MenuContent);

            // Disables the confirm button on the client at click to stop a second submit;
            // btnConfirmar_DirectClick enables it again when confirming fails.
            BtnConfirmar.Listeners.Click.Handler = "this.disabled = true;";

            btnCancelar.IsBlockScreen = false;
            // Cancel runs only on the client: it enables the button again and hides the window
            // without a server round trip.
            btnCancelar.Listeners.Click.Handler = string.Format("this.disabled = false; {0}.hide();", winCadastro.ClientID);

            // The raw parameter is evaluated in the browser at click time, so the result of the
            // confirmation prompt reaches btnExcluir_DirectClick as "confirmaExclusao".
            btnExcluir.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmaExclusao", string.Format("confirmaExclusao('{0}')", EntityGridUnpersistent.GridPanel.ClientID), ParameterMode.Raw));

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, so the grid stays read-only whenever the master page is in
            // detail mode.
            if (this.MasterOperacaoTipoEnum.Equals(OperacaoTipoEnum.Detalhar))
            {
                btnIncluir.Disabled = true;
                btnEditar.Disabled = true;
                btnExcluir.Disabled = true;
            }

            // Window size is set only on first load; a missing height switches to automatic height
            // instead.
            if (!IsPostBack)
            {
                if (!this.WinWidth.IsEmpty)
                {
                    WinCadastro.Width = WinWidth;
                }

                if (!this.WinHeight.IsEmpty)
                {
                    WinCadastro.Height = WinHeight;
                }
                else
                {
                    WinCadastro.AutoHeight = true;
                }
            }
        }

        protected void btnConfirmar_DirectClick(object sender, DirectEventArgs e)
        {
            // ConfirmClickEvent returns false on any rejection or error, so the button disabled on
            // the client becomes usable again.
            if (!ConfirmClickEvent())
            {
                BtnConfirmar.Disabled = false;
            }
        }

        /// <summary>
        /// Returns true only after an include or edit has been written to the grid. Any other
        /// operation, a missing required field, a cancel from a hook, or an exception returns
        /// false.
        /// </summary>
        public bool ConfirmClickEvent()
        {
            OperacaoTipoEnum operacaoTipoEnum;

            try
            {
                operacaoTipoEnum = OperacaoTipoEnum;

                if (operacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir) || operacaoTipoEnum.Equals(OperacaoTipoEnum.Editar))
                {
                    // Stops when a required field in the window is empty; the helper reports it to
                    // the user.
                    if (ControlUtils.IsCampoObrigatorioNoContainerWithNotification(WinCadastro, new ValidationNotification(), new PTabPanel()))
                        return false;

                    if (OnValidateFormFields != null)
                    {
                        ValidateFormFieldsEventArgs args = new ValidateFormFieldsEventArgs() { OperacaoTipo = operacaoTipoEnum };
                        OnValidateFormFields(args);

                        if (args.IsCanceled)
                            return false;
                    }

                    if (this.BeforeConfirmClick != null)
                    {
                        CadGridUnpersistentButtonEventArgs args = new CadGridUnpersistentButtonEventArgs { OperacaoTipoEnum = operacaoTipoEnum };

                        if (!this.BeforeConfirmClick(args))
                        {
                            BtnConfirmar.Disabled = false;
                            return false;
                        }
                    }
                    // Pegar RecorID
                    string recordId = DateTime.Now.ToString("HHmmss");

                    // For edit the key is the selected row's RecordID, which matches the
                    // PrimaryKey of the serialized entry found below.
                    if (!operacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir))
                    {
                        RowSelectionModel sm = EntityGridUnpersistent.GridPanel.SelectionModel[0] as RowSelectionModel;
                        recordId = sm.SelectedRow.RecordID;
                    }

                    // Load das informações no objeto
                    EntitySerializablePlainObject entityPlain = EntitySerializer.EntityPlainSerialize(EntityInstance);
                    ControlUtils.SetEntityPlainFromContainer(WinCadastro, entityPlain);
                    EntityInstance = EntitySerializer.EntityPlainDeserialize<PelnoDexEntity>(entityPlain);

                    // Se for editar altera o recordId
					if (operacaoTipoEnum.Equals(OperacaoTipoEnum.Editar))
					{
						// The rebuilt entity can lose the loaded state of the stored row, so the
						// stored entry is looked up to restore it.
						Veltatec.Serialization.Serializable.EntitySerializableObject entityGridRecovered = EntityGridUnpersistent.EntitySerializedCollection.Find(x => x.PrimaryKey == recordId);

						// Recupera a IsLoaded
						if (entityGridRecovered.IsLoaded && EntityInstance.IsLoaded == false)
						{
							EntityInstance.MakeLoaded();
						}

						// A loaded entity without a key gets the row's RecordID as its primary
						// key, so the update targets the same record.
						if (EntityInstance.IsLoaded && EntityInstance.PrimaryKey == null)
						{
							ManagedEntityUtils.SetPrimaryKey(EntityInstance, recordId);
						}
					}

					BeforeAddGrid?.Invoke(EntityInstance);

					if (operacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir))
                    {
                        EntityGridUnpersistent.AddGrid(recordId, EntityInstance);
                        // The loaded flag is cleared on EntityInstance after the row is added.
                        EntityInstance.MakeUnloaded();
                    }
                    else
                    {
                        EntityGridUnpersistent.UpdateGrid(recordId, EntityInstance);
                    }

                    // The window is closed before the After handlers run, so they see the grid
                    // already updated.
                    WinCadastro.Hide();

                    if (AfterConfirmClick != null)
                    {
                        var args = new CadGridUnpersistentButtonEventArgs { OperacaoTipoEnum = operacaoTipoEnum, EntityInstance = (PelnoDexEntity) EntityInstance };
                        AfterConfirmClick(args);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

            return false;
        }

        protected void itemToolbar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Every field is cleared first so values from an earlier operation do not show up
                // in this one.
                ControlUtils.LimpaTodosOsCamposNoContainer(WinCadastro);
                // The operation is worked out from the clicked button's text and kept in the
                // hidden field for ConfirmClickEvent.
                OperacaoTipoEnum operacaoTipoEnum = CadastroUtils.GetOperacao((sender as Ext.Net.Button).Text);
                hiddenOperacao.StatelessValue = (int)operacaoTipoEnum;

                if (operacaoTipoEnum.Equals(OperacaoTipoEnum.Detalhar))
                {
                    ControlUtils.HabilitaTodosOsCamposNoContainer(WinCadastro, false);
                    // Detail mode locks every field, but Cancel has to stay usable so the window
                    // can be closed.
                    btnCancelar.Enabled = true;
                }
                else
                {
                    ControlUtils.HabilitaTodosOsCamposNoContainer(WinCadastro, true);
                    if (operacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir))
                    {
                        // Include mode then sets some fields back to inactive through
                        // SetCamposInativosNoContainer.
                        ControlUtils.SetCamposInativosNoContainer(WinCadastro);
                    }

                    // Focus goes to the main field if the window has one, otherwise to the first
                    // active field.
                    if (!ControlUtils.SetFocusPrincipal(WinCadastro))
                    {
                        ControlUtils.SetFocusNoPrimeiroCampoAtivo(WinCadastro);
                    }
                }

                if (this.BeforeItemToolbarClick != null)
                {
                    CadGridUnpersistentButtonEventArgs args = new CadGridUnpersistentButtonEventArgs { OperacaoTipoEnum = operacaoTipoEnum };

                    // A veto returns here after the fields have been reset but before the window
                    // is filled or shown.
                    if (!this.BeforeItemToolbarClick(args))
                    {
                        return;
                    }
                }

                EntitySerializableObject entitySerializableObject = null;

                if (operacaoTipoEnum.Equals(OperacaoTipoEnum.Editar) || operacaoTipoEnum.Equals(OperacaoTipoEnum.Detalhar))
                {
                    RowSelectionModel sm = (RowSelectionModel)EntityGridUnpersistent.GridPanel.SelectionModel[0];
                    // Edit and detail need a selected row; SelectedIndex is below zero when
                    // nothing is selected.
                    if (sm.SelectedIndex < 0)
                    {
                        ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                        return;
                    }

                    entitySerializableObject = EntitySerializedCollection.Find(x => x.PrimaryKey == sm.SelectedRow.RecordID);
                    // dependentPrimaryKey gets the row's key only for a stored (loaded) row;
                    // otherwise it is cleared.
                    dependentPrimaryKey.Text = entitySerializableObject.IsLoaded ? entitySerializableObject.PrimaryKey : null;

                    ControlUtils.FillContainerFromEntityInstance(WinCadastro, EntitySerializer.EntitySerializableObjectDeserialize<PelnoDexEntity>(entitySerializableObject), false);
                }

                BtnConfirmar.Disabled = false;
                btnCancelar.Disabled = false;

                switch (operacaoTipoEnum)
                {
                    case OperacaoTipoEnum.Incluir:
                        WinCadastro.Title = string.Format("Inclusão de {0}", EntityGridUnpersistent.Title);
                        break;
                    case OperacaoTipoEnum.Editar:
                        WinCadastro.Title = string.Format("Edição de {0}", EntityGridUnpersistent.Title);
                        break;
                    case OperacaoTipoEnum.Detalhar:
                        WinCadastro.Title = string.Format("Detalhe de {0}", EntityGridUnpersistent.Title);
                        // Detail only views the row, so Confirm stays disabled.
                        BtnConfirmar.Disabled = true;
                        break;
                }

                WinCadastro.Show();

                if (AfterItemToolbarClick != null)
                {
                    CadGridUnpersistentButtonEventArgs args = new CadGridUnpersistentButtonEventArgs { OperacaoTipoEnum = operacaoTipoEnum };

                    // A loaded row is passed as the grid's selected entity, and an unloaded row is
                    // rebuilt from its serialized entry. For include the entry is null, both tests
                    // are false, and the args carry no entity.
                    if (entitySerializableObject?.IsLoaded == true)
                        args.EntityInstance = EntityGridUnpersistent.GetSelectedEntity<PelnoDexEntity>();
                    if (entitySerializableObject?.IsLoaded == false)
                        args.EntityInstance = EntitySerializer.EntitySerializableObjectDeserialize<PelnoDexEntity>(entitySerializableObject);

                    AfterItemToolbarClick(args);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void btnExcluir_DirectClick(object sender, DirectEventArgs e)
        {

            try
            {

                // Nothing is removed when the client-side confirmation returned false.
                if (!Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]))
                    return;

                RowSelectionModel sm = (RowSelectionModel)EntityGridUnpersistent.GridPanel.SelectionModel[0];

                EntitySerializableObjectCollection collection = new EntitySerializableObjectCollection();

                // The collection is rebuilt from every entry except the selected one, which is
                // left out.
                foreach (EntitySerializableObject item in EntitySerializedCollection)
                {

                    if (item.PrimaryKey != sm.SelectedRecordID)
                    {
                        collection.Add(item);
                    }
                    else
                    {

                        if (item.IsLoaded)
                        {
                            // Only rows that were loaded are queued for deletion; keys are joined
                            // with "@", e.g. rows 10 then 12 give "10@12@". New rows are just
                            // dropped.
                            HiddenEntitiesToDelete.StatelessValue += item.PrimaryKey + "@";
                        }

                        item.IsDeleted = true;
                        ControlUtils.Call(string.Format("removeGrid('{0}', '{1}');", EntityGridUnpersistent.GridPanel.ClientID, sm.SelectedRecordID)); //necessário uma vez que nesse report o array está em outro context e não faz effeito a alteração em JS.
                    }
                }

                // Putting the filtered collection back into the grid is what actually removes the
                // row from the server-side state.
                EntitySerializedCollection = collection;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens a map for the address whose key is the selected row's RecordID, after checking
        /// that a row is selected.
        /// </summary>
        private void btnMapa_ClickEvent(object sender, DirectEventArgs e)
        {
            var sm = (RowSelectionModel)EntityGridUnpersistent.GridPanel.SelectionModel[0];
            if (sm.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                return;
            }

            var apikey = "";

            // Pesquisa o endereco com a chave selecionada na lista
            var endereco = EntityUtils.GetEntityByKeys(new PessoaEnderecoVO(), sm.SelectedRecordID);

            //Abrir tela de mapa
            PWindow window = new PWindow
            {
                ID = "winMapa",
                Title = "Mapa",
                Width = Unit.Pixel(600),
                Height = Unit.Pixel(400),
                Modal = true,
                Collapsible = false,
                Maximizable = false,
                Minimizable = false,
                StyleSpec = "z-index:999999999999999999"
            };

            // The address description, number and CEP go to the map page in the query string,
            // which loads inside an iframe in the modal window.
            window.AutoLoad.Url = string.Format("../../Operacoes/Mapa/FrmMapa.aspx?end={0}&nun={1}&cep={2}&apikey={3}",  endereco.Descricao, endereco.Numero, endereco.Cep, apikey);
            window.AutoLoad.Mode = Ext.Net.LoadMode.IFrame;

            window.Render();
            window.Show();
        }
    }
}
