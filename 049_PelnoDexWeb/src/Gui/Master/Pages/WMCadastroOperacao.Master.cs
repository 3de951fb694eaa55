/*
 * Runs the register-and-edit form and its related master pages for entities. On the first request,
 * the query string supplies the operation and the encrypted key. These are kept in encrypted
 * hidden fields, so every later postback reads them back from the fields and not from the URL.
 * Page_Load rebuilds the buttons and flags on every request, and fills the form only on the first
 * one. The confirm click wraps validation, insert or update, and dependent saves in one
 * entity-manager transaction. After a commit it writes an audit log in a separate transaction,
 * reloads the calling grid and closes the window. Subscribers hook into each stage through events.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq.Expressions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System.Web.UI.WebControls;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.Web.Gui.Master.Pages
{
    /// <summary>
    /// Drives one insert, edit or read-only detail form. Its events let a page take over filling,
    /// validating or saving, with the default behaviour copying values between the panel and
    /// EntityInstance.
    /// </summary>
    public class WMCadastroOperacao : WMGenericOperacao
    {

        /// <summary>
        /// Set only when the request has a query string. The insert branch of the confirm click
        /// relies on it to create an entity if EntityInstance is still null.
        /// </summary>
        private string entityFullName;
        /// <summary>
        /// Stays empty unless the query string names a grid, and then the reload after a successful
        /// save is skipped.
        /// </summary>
        private string gridPanelId = string.Empty;
        protected ContentPlaceHolder headGenerico;
        protected Ext.Net.Viewport viewPortCadastroRoot;
        protected PPanel pnlGenerico;
        protected Ext.Net.Toolbar toolbarCadastroOperacao;
        protected PHidden hiddenOperacaoTipo;
        protected PHidden hiddenEntityKeyValuesSerialized;
        protected PPanel pnlPrincipal;
        protected ContentPlaceHolder contentPrincipal;
        public PelnoDexEntity EntityInstance { get; set; }
        /// <summary>
        /// After a successful confirm, a true result keeps the window open. A null delegate or a
        /// false result closes it.
        /// </summary>
        public Func<Veltatec.Domain.Contracts.Contracts.IEntity, bool> OnManterCadastroAberto { get; set; }
        public string TabPanelId { get; set; } = string.Empty;
        public Ext.Net.TabPanel MainTabPanel { get; set; }
        public PPanel PnlPrincipal => pnlPrincipal;
        public int FatherMenuId { get; set; }
        public bool IsAutomaticallyFillEntity { get; set; }
        public bool IsAutomaticallyFillForm { get; set; }
        public bool IsManualSave { get; set; }
        public bool IsFillTriggerWithoutQuery { get; set; }
        public PButton BtnConfirmar { get; set; }
        public PButton BtnCancelar { get; set; }
        public Ext.Net.ResourceManager ResourceManagerGenerico
        {
            get { return Master.ResourceManagerGenerico; }
        }

        public List<PButton> Buttons
        {
            get { return Master.Buttons; }
        }

        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        /// <summary>
        /// The hidden field holds the operation's integer value as encrypted text. The getter
        /// decrypts it, and Enum.Parse accepts the numeric string. This lets postbacks recover the
        /// operation without the query string.
        /// </summary>
        public override OperacaoTipoEnum OperacaoTipoEnum
        {
            get { return (OperacaoTipoEnum)Enum.Parse(typeof(OperacaoTipoEnum), EncryptUtils.Decrypt(hiddenOperacaoTipo.StatelessValue.FormatString())); }
            set { hiddenOperacaoTipo.StatelessValue = EncryptUtils.Encrypt(((int)value).ToString()); }
        }
        /// <summary>
        /// Stored encrypted in a hidden field so the key survives postbacks. After an insert it is
        /// replaced by the new entity's primary key, so later handlers see the saved key.
        /// </summary>
        public string EntityKeyValuesSerialized
        {
            get { return EncryptUtils.Decrypt(hiddenEntityKeyValuesSerialized.StatelessValue.FormatString()); }
            set { hiddenEntityKeyValuesSerialized.StatelessValue = EncryptUtils.Encrypt(value); }
        }
        public event FrmLoadEventHandler OnFrmLoad;
        public event EntityDependencesEventHandler OnSaveEntityDependences;
        public event EntityDependencesEventHandler OnLoadEntityDependences;
        public event ManualOperationEventHandler OnManualSaveEntity;
        public event ManualOperationEventHandler OnManualFillForm;
        public event ManualOperationEventHandler OnConfirmarFinalize;
        public event ValidateFormFieldsEventHandler OnValidateFormFields;
        public event ConfigureButtonsEventHandler BeforeConfigureButtons;
        public event ConfigureButtonsEventHandler AfterConfigureButtons;
        /// <summary>
        /// When set, it replaces the key-based lookup both when loading the form and when saving an
        /// edit. In the save it gets only the serialized key and no entity manager, so it does not
        /// take part in the save transaction.
        /// </summary>
        public Func<string, PelnoDex.Domain.Contracts.PelnoDexEntity> GetCustomEntity { get; set; }
        protected override void OnInit(EventArgs e)
        {

            base.OnInit(e);

            // The query string is read only on the first request. Postbacks rely on the values
            // stored in the hidden fields. The key arrives encrypted, is decrypted here, and the
            // property setter encrypts it again for the hidden field.
            if (!IsPostBack)
            {
                NameValueCollection queryString = Page.Request.QueryString;
                OperacaoTipoEnum = (OperacaoTipoEnum)queryString["Operacao"].ToInteger();
                EntityKeyValuesSerialized = EncryptUtils.Decrypt(queryString["EntityKeyValues"]);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // Runs on postbacks too, so EntityInstance is created fresh from the decrypted
                // type name whenever a query string is present and no instance was assigned
                // earlier in the request.
                if (Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection queryString = Page.Request.QueryString;
                    gridPanelId = queryString["GridPanel"];
                    TabPanelId = queryString["TabPanel"];
                    FatherMenuId = Convert.ToInt32(queryString["FatherPageId"]);
                    entityFullName = EncryptUtils.Decrypt(queryString["EntityFullName"]);
                    EntityInstance = EntityInstance ?? entityFullName.InitializeEntity<PelnoDexEntity>();
                }


                // Buttons and their handlers are rebuilt on every request, postbacks included.
                // Handlers attached in code are not kept between requests, and without this step
                // the confirm click would find no handler.
                ConfigureButtons();
                // The flags are reset to their defaults on every request before OnFrmLoad runs. A
                // subscriber must therefore set them again on each postback, or the confirm click
                // will use the defaults.
                IsAutomaticallyFillEntity = true;
                IsAutomaticallyFillForm = true;
                IsManualSave = false;
                IsFillTriggerWithoutQuery = false;

                if (OnFrmLoad != null)
                {
                    FrmLoadEventArgs eventArgs = new FrmLoadEventArgs() { IsAutomaticallyFillEntity = true, IsAutomaticallyFillForm = true, IsManualSave = false, Operation = OperacaoTipoEnum };
                    OnFrmLoad(eventArgs);
                    // The subscriber's choices are copied back from the event args.
                    // IsFillTriggerWithoutQuery comes from the args' own default, since it is not
                    // set in the initializer.
                    IsAutomaticallyFillEntity = eventArgs.IsAutomaticallyFillEntity;
                    IsAutomaticallyFillForm = eventArgs.IsAutomaticallyFillForm;
                    IsManualSave = eventArgs.IsManualSave;
                    IsFillTriggerWithoutQuery = eventArgs.IsFillTriggerWithoutQuery;
                }

                if (!IsPostBack)
                {

                    pnlPrincipal.SetLabelSeparatorDoTextBox("*:");

                    // Detail mode disables every field and the confirm button and puts focus on
                    // cancel. Other modes mark inactive fields and focus the main field, or the
                    // first active field if there is no main one.
                    if (OperacaoTipoEnum.Equals(OperacaoTipoEnum.Detalhar))
                    {
                        pnlPrincipal.HabilitaTodosOsCamposNoContainer(false);
                        BtnConfirmar.Disabled = true;
                        BtnCancelar.Focus();
                    }
                    else
                    {
                        pnlPrincipal.SetCamposInativosNoContainer();

                        if (!pnlPrincipal.SetFocusPrincipal())
                        {
                            pnlPrincipal.SetFocusNoPrimeiroCampoAtivo();
                        }
                    }

                    
                    // Only edit and detail load an existing entity. Insert keeps the blank
                    // instance created above.
                    if (OperacaoTipoEnum.Equals(OperacaoTipoEnum.Editar) || OperacaoTipoEnum.Equals(OperacaoTipoEnum.Detalhar))
                    {
                        if (GetCustomEntity != null)
                        {
                            EntityInstance = GetCustomEntity(EntityKeyValuesSerialized);
                        }
                        else
                        {
                            // The lookup is called on the blank instance created from the type
                            // name, so the query-string branch must have run for EntityInstance to
                            // be non-null here.
                            EntityInstance = EntityInstance.GetEntityByKeys<PelnoDexEntity>(EntityKeyValuesSerialized);
                        }
                        
                        if (IsAutomaticallyFillForm)
                        {
                            pnlPrincipal.FillContainerFromEntityInstance(EntityInstance, IsFillTriggerWithoutQuery);
                        }

                        // Manual filling runs after the automatic fill, so a handler can overwrite
                        // or add to what was copied from the entity.
                        if (OnManualFillForm != null)
                        {
                            ManualOperationEventArgs eventArgs = new ManualOperationEventArgs() { EntityInstance = EntityInstance, EntityPrimaryKey = EntityKeyValuesSerialized };
                            OnManualFillForm(eventArgs);
                        }

                        if (OnLoadEntityDependences != null)
                        {
                            OnLoadEntityDependences(new EntityDependencesEventArgs() { FatherEntity = EntityInstance });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any load failure is reported to the user instead of propagating, so the page
                // still renders.
                ControlUtils.ShowApplicationError(ex);
            }

        }

        /// <summary>
        /// Asks the master for a cancel-and-confirm button pair, then moves the buttons onto this
        /// page's toolbar. BeforeConfigureButtons runs before the pair is added and
        /// AfterConfigureButtons runs after, so handlers can place their own items either side.
        /// </summary>
        private void ConfigureButtons()
        {
            Master.SetButtonsCancelarConfirmar();

            if (BeforeConfigureButtons != null)
            {
                BeforeConfigureButtons(new ConfigureButtonsEventArgs() { Toolbar = toolbarCadastroOperacao });
            }


            // Confirm is taken from position 1 and cancel from position 0 in the master's list,
            // matching the order SetButtonsCancelarConfirmar produces there.
            BtnConfirmar = Buttons[1];
            BtnConfirmar.DirectClick += BtnConfirmar_DirectClick;
            toolbarCadastroOperacao.Items.Add(BtnConfirmar);

            BtnCancelar = Buttons[0];
            // Cancel does not post back. It appends a client-side yes/no prompt whose yes action
            // destroys the parent window and drops unsaved changes.
            BtnCancelar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoScript("Confirmação",
                "Caso continuar todas as mudanças serão perdidas. Deseja continuar?",
                ControlUtils.GetDestroyParentControl(""),
                "", Ext.Net.MessageBox.Icon.QUESTION);

            toolbarCadastroOperacao.Items.Add(BtnCancelar);

            if (AfterConfigureButtons != null)
            {
                AfterConfigureButtons(new ConfigureButtonsEventArgs() { Toolbar = toolbarCadastroOperacao });
            }
        }

        /// <summary>
        /// Saves the form. Required fields are checked first. Then validation, the entity write and
        /// dependency saves share one transaction that commits only if every step reports success.
        /// Logging, grid reload, finalize and closing happen only after a commit.
        /// </summary>
        private void BtnConfirmar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // A true result means a required field is missing. The method returns before any
                // transaction is opened, and the notification is shown in the given tab panel.
                if (pnlPrincipal.IsCampoObrigatorioNoContainerWithNotification(new PelnoDex.Web.UI.Validation.ValidationNotification(), MainTabPanel))
                {
                    return;
                }
                
                // saveOk goes false when a manual save or dependency handler reports failure. The
                // transaction then rolls back, and no logging or closing follows.
                bool saveOk = true;
                Operation operacao = Operation.Insert;
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();
                        
                        if (OnValidateFormFields != null)
                        {
                            ValidateFormFieldsEventArgs eventArgs = new ValidateFormFieldsEventArgs() { OperacaoTipo = OperacaoTipoEnum, EntityManager = em };
                            OnValidateFormFields(eventArgs);

                            // A cancelled validation rolls back and returns, so the window stays
                            // open with the user's input.
                            if (eventArgs.IsCanceled)
                            {
                                em.RollbackTransaction();
                                return;
                            }
                        }

                        EntityDependencesEventArgs entityDependencesArgs = new EntityDependencesEventArgs();
                        // Every operation other than Incluir takes the update path.
                        if (OperacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir))
                        {
                            entityDependencesArgs.Operation = Operation.Insert;
                            operacao = Operation.Insert;

                            // Covers a postback without a query string, where EntityInstance may
                            // still be null. If entityFullName was never set, this cannot create
                            // an instance.
                            EntityInstance = EntityInstance ?? entityFullName.InitializeEntity<PelnoDexEntity>();
                            if (IsAutomaticallyFillEntity)
                            {
                                pnlPrincipal.SetEntityFromContainer(EntityInstance);
                            }

                            // A manual save handler receives the open entity manager and can veto
                            // the save through IsOperationOk. When IsManualSave is true, it is
                            // responsible for persisting the entity itself.
                            if (OnManualSaveEntity != null)
                            {
                                ManualOperationEventArgs eventManual = new ManualOperationEventArgs() { EntityManager = em, EntityInstance = EntityInstance, EntityPrimaryKey = EntityKeyValuesSerialized, Operation = entityDependencesArgs.Operation };
                                OnManualSaveEntity(eventManual);
                                saveOk = eventManual.IsOperationOk;
                            }

                            if (!IsManualSave && saveOk)
                            {
                                em.Insert(EntityInstance);
                                // The new primary key is stored back into the encrypted field.
                                // Dependency and finalize handlers then get the inserted key, and
                                // a second click stays bound to the same record. A manual save
                                // does not update the key here.
                                EntityKeyValuesSerialized = EntityInstance.PrimaryKey;
                            }
                        }
                        else // Editar
                        {
                            entityDependencesArgs.Operation = Operation.Update;
                            operacao = Operation.Update;

                            if (GetCustomEntity != null)
                            {
                                EntityInstance = GetCustomEntity(EntityKeyValuesSerialized);
                            }
                            else
                            {
                                // Without a custom loader, the entity is read again through the
                                // transaction's manager. The form values are then applied to that
                                // fresh copy before the update.
                                EntityInstance = EntityUtils.GetEntityByKeys<PelnoDexEntity>(em, EntityInstance, EntityKeyValuesSerialized);
                            }

                            if (IsAutomaticallyFillEntity)
                            {
                                pnlPrincipal.SetEntityFromContainer(EntityInstance);
                            }

                            if (OnManualSaveEntity != null)
                            {
                                ManualOperationEventArgs eventManual = new ManualOperationEventArgs() { EntityManager = em, EntityInstance = EntityInstance, EntityPrimaryKey = EntityKeyValuesSerialized, Operation = entityDependencesArgs.Operation };
                                OnManualSaveEntity(eventManual);
                                saveOk = eventManual.IsOperationOk;
                            }
                            if (saveOk && !IsManualSave)
                            {
                                em.Update(EntityInstance);
                            }
                        }

                        // Dependent records are saved with the same manager and the parent entity,
                        // and they run only when the main save succeeded. Their failure still
                        // rolls back the parent insert or update.
                        if (saveOk && OnSaveEntityDependences != null)
                        {
                            entityDependencesArgs.EntityManager = em;
                            entityDependencesArgs.FatherEntity = EntityInstance;
                            OnSaveEntityDependences(entityDependencesArgs);
                            saveOk = entityDependencesArgs.IsOperationOk;
                        }

                        if (saveOk)
                        {
                            em.CommitTransaction();
                        }
                        else
                        {
                            em.RollbackTransaction();
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception inside the transaction rolls back and is rethrown, so the
                        // outer handlers below decide what the user sees.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                if (saveOk)
                {
                    EmpresaVO empresa = Page.GetEmpresaLogada();
                    UsuarioVO usuario = Page.GetUsuarioLogado();
                    // Logging runs after the main manager is disposed, in its own transaction, so
                    // a log failure cannot undo the committed save.
                    SaveOperacaoLog(empresa, usuario, EntityInstance, FatherMenuId, OperacaoTipoEnum);

                    if (!gridPanelId.IsEmpty())
                    {
                        CadastroUtils.ReloadGridPanel(Page, gridPanelId, true);
                    }

                    if (OnConfirmarFinalize != null)
                    {
                        ManualOperationEventArgs eventArgs = new ManualOperationEventArgs() { EntityInstance = EntityInstance, EntityPrimaryKey = EntityKeyValuesSerialized, Operation = operacao };
                        OnConfirmarFinalize(eventArgs);
                    }

                    // The window is closed unless the callback asks to keep it open. For example,
                    // a callback returning true after an insert lets the user keep working on the
                    // same record.
                    if (OnManterCadastroAberto == null || !OnManterCadastroAberto(EntityInstance))
                    {
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                    }
                }
            }
            catch (ConflictingKeysException)
            {
                ControlUtils.ShowApplicationError("Um cadastro com os mesmos dados ja existe.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Wraps the logging overload in a new manager and transaction. Any exception is rolled
        /// back and swallowed, so the caller never sees a log failure.
        /// </summary>
        public static void SaveOperacaoLog(EmpresaVO empresa, UsuarioVO usuario, PelnoDexEntity entity, int funcao, OperacaoTipoEnum operacaoTipoEnum)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    SaveOperacaoLog(em, empresa, usuario, entity, funcao, operacaoTipoEnum);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Writes the audit row with the caller's manager, so it joins whatever transaction that
        /// manager has open.
        /// </summary>
        public static void SaveOperacaoLog(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, PelnoDexEntity entity, int funcao, OperacaoTipoEnum operacaoTipoEnum)
        {
            OperacaoVO operacaoCadastro = null;
            // Builds the description from the table name, the digits of the first key and the full
            // primary key. The doubled braces produce literal braces. For table "CLIENTE", first
            // key "C-15" and primary key "15", the text is "CADASTRO DE [CLIENTE] - CODIGO: (15) -
            // PK: {15}".
            string desricao = string.Format("CADASTRO DE [{0}] - CODIGO: ({1}) - PK: {{{2}}}", entity.TableAttribute.Name, entity.FirstKey.OnlyNumericChars(), entity.PrimaryKey);

            // A parent operation record is created and saved only for inserts. For edits and other
            // types, Operacao stays null on the audit row.
            if (operacaoTipoEnum == OperacaoTipoEnum.Incluir)
            {
                operacaoCadastro = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                operacaoCadastro.Descricao = desricao;
                operacaoCadastro.IsCadastro = true;
                em.Save(operacaoCadastro);
            }


            OperacaoCadastroVO operacaoVO = new OperacaoCadastroVO();
            operacaoVO.Operacao = operacaoCadastro;
            operacaoVO.Empresa = empresa;
            operacaoVO.Usuario = usuario;
            operacaoVO.Descricao = desricao;
            operacaoVO.Data = DateTime.Now;
            operacaoVO.Hora = DateTime.Now.TimeOfDay;
            operacaoVO.Funcao = funcao;
            operacaoVO.TipoOperacao = operacaoTipoEnum.ToInteger();
            // IdCadastro keeps only the digit characters of the first key, turned into an integer
            // and then a double. In the example above, "C-15" gives 15.
            operacaoVO.IdCadastro = (double)entity.FirstKey.OnlyNumericChars().ToInteger();
            operacaoVO.PrimaryKeyCadastro = entity.PrimaryKey;

            operacaoVO.Persisted = true;
            em.Save(operacaoVO);
        }
    }

    /// <summary>
    /// Middle master layer between a content master and WMGenericRoot. It owns the resource manager
    /// and forwards button, preference and panel requests to the root master.
    /// </summary>
    public class WMGenericBase : System.Web.UI.MasterPage, UI.Entity.Master.Pages.IVeltatecMaster
    {
        protected Ext.Net.ResourcePlaceHolder ResourcePlaceHolder1;
        protected ContentPlaceHolder headGenerico;
        protected System.Web.UI.ScriptManager scriptManagerGenerico;
        protected Ext.Net.ResourceManager resourceManagerGenericoBase;
        protected ContentPlaceHolder contentGenerico;

        public Ext.Net.ResourceManager ResourceManagerGenerico
        {
            get { return resourceManagerGenericoBase; }
        }
        public Ext.Net.Panel PanelPreferencesGenerico
        {
            get { return Master.PanelPreferencesGenerico; }
        }
        /// <summary>
        /// Delegates to the root master, so every layer's Buttons property resolves to the same
        /// list that the SetButtons methods fill.
        /// </summary>
        public List<PButton> Buttons
        {
            get { return Master.Buttons; }
        }

        public void SetButtonsCancelarConfirmarSair()
        {
            Master.SetButtonsCancelarConfirmarSair();
        }

        public void SetButtonsCancelarConfirmar()
        {
            Master.SetButtonsCancelarConfirmar();
        }

        public void SetButtonsConfirmarSair()
        {
            Master.SetButtonsConfirmarSair();
        }

        public void SetButtonsSair()
        {
            Master.SetButtonsSair();
        }
        public Ext.Net.Button ButtonPreference
        {
            get { return Master.ButtonPreference; }
            set { Master.ButtonPreference = value; }
        }

        public string Title { get; set; }

        public new WMGenericRoot Master
        {
            get { return (WMGenericRoot)base.Master; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Debug scripts are used only when a debugger is attached and the web config debug
            // flag is on. Every other case gets release scripts.
            if (System.Diagnostics.Debugger.IsAttached && PelnoDex.Web.Util.WebConfigUtils.IsDebug)
            {
                resourceManagerGenericoBase.ScriptMode = Ext.Net.ScriptMode.Debug;
            }
            else
            {
                resourceManagerGenericoBase.ScriptMode = Ext.Net.ScriptMode.Release;
            }
        }
    }

    /// <summary>
    /// Master for plain content pages. It forwards button setup and Buttons to WMGenericBase and
    /// prepares the page's fields on the first request.
    /// </summary>
    public class WMGenericDefault : UI.Entity.Master.Pages.WMGenericDefaultClass
    {
        protected ContentPlaceHolder headGenerico;
        protected Ext.Net.Viewport MainViewport;
        protected ContentPlaceHolder contentPrincipal;

        public Ext.Net.ResourceManager ResourceManagerGenerico
        {
            get { return Master.ResourceManagerGenerico; }
        }
        public List<PButton> Buttons
        {
            get { return Master.Buttons; }
        }

        public string Title { get; set; }
        
        public void SetButtonsCancelarConfirmarSair()
        {
            Master.SetButtonsCancelarConfirmarSair();
        }

        public void SetButtonsCancelarConfirmar()
        {
            Master.SetButtonsCancelarConfirmar();
        }

        public void SetButtonsConfirmarSair()
        {
            Master.SetButtonsConfirmarSair();
        }

        public void SetButtonsSair()
        {
            Master.SetButtonsSair();
        }

        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Unlike the operation masters, this applies to the whole Page rather than one panel,
            // and uses "*" as the label separator instead of "*:".
            if (!IsPostBack)
            {
                Page.SetCamposInativosNoContainer();
                Page.SetLabelSeparatorDoTextBox("*");

                // If no field is marked as the main focus, focus goes to the first active field.
                if (!Page.SetFocusPrincipal())
                {
                    Page.SetFocusNoPrimeiroCampoAtivo();
                }
            }
        }
    }

    /// <summary>
    /// Master for action pages that are not registers. The page supplies the entity and title
    /// through OnFrmLoad, and the master offers only a confirm-and-exit button set.
    /// </summary>
    public class WMOperacao : WMGenericOperacao
    {
        public PButton btnCancelar;
        public PButton btnSair;
        protected ContentPlaceHolder headGenerico;
        protected Ext.Net.BorderLayout layoutOperacao;
        public PPanel pnlPrincipal;
        protected Ext.Net.Toolbar toolbarOperacao;
        protected Ext.Net.BorderLayout layoutContent;
        protected PPanel pnlContent;
        protected ContentPlaceHolder contentPrincipal;
        public PelnoDexEntity EntityInstance { get; set; }
        public string EntityFullName { get; set; }
        public string EntityKeyValuesSerialized { get; set; }
        public string GridPanelId { get; set; }
        public string TabPanelId { get; set; }

        public Ext.Net.ResourceManager ResourceManagerGenerico
        {
            get { return Master.ResourceManagerGenerico; }
        }
        public string Titulo { get; set; }
        public List<PButton> Buttons
        {
            get { return Master.Buttons; }
        }

        public new WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }

        public event FrmOperacaoInitComponentsEventHandler OnFrmInitComponents;
        public event FrmOperacaoLoadEventHandler OnFrmLoad;
        public event EntityDependencesEventHandler OnLoadEntityDependences;
        public event ManualOperationEventHandler OnManualFillForm;
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }


        /// <summary>
        /// Order matters. The query string is read first, because TabPanelId must be set before
        /// SetButtonsConfirmarSair builds the close script. Init-components handlers then run
        /// before the buttons are added, and the load event supplies the entity before the
        /// first-request fill.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                PelnoDex.Web.Arguments.FrmOperacaoInitComponentsEventArgs eventArgs = new PelnoDex.Web.Arguments.FrmOperacaoInitComponentsEventArgs();

                if (Page.Request.QueryString.Count > 0)
               {
                    NameValueCollection queryString = Page.Request.QueryString;
                    TabPanelId = queryString["TabPanel"];
                    // GridPanelId is read from the "ucOperacaoLiberacaoGrid" key, not from
                    // "GridPanel".
                    GridPanelId = queryString["ucOperacaoLiberacaoGrid"];
                }

                LoadPreRequisiteEmpresa();

                if (OnFrmInitComponents != null)
                {
                    OnFrmInitComponents(eventArgs);
                }

                SetButtonsConfirmarSair();               

                if (OnFrmLoad != null)
                {
                    // The handler must set EntityInstance. Its runtime type is read immediately,
                    // and a null instance throws, which the catch below turns into an error
                    // message.
                    PelnoDex.Web.Arguments.FrmOperacaoLoadEventArgs loadEvent = new PelnoDex.Web.Arguments.FrmOperacaoLoadEventArgs();
                    OnFrmLoad(loadEvent);
                    Titulo = loadEvent.Title;
                    EntityInstance = loadEvent.EntityInstance;
                    EntityFullName = loadEvent.EntityInstance.GetType().FullName;
                    EntityKeyValuesSerialized = loadEvent.EntityKeyValuesSerialized;
                }

                // Unlike WMCadastroOperacao, there is no automatic fill from the entity. Only the
                // manual fill and dependency events populate the form.
                if (!IsPostBack)
                {
                    pnlPrincipal.SetLabelSeparatorDoTextBox("*:");
                    pnlPrincipal.SetCamposInativosNoContainer();
                    pnlPrincipal.SetFocusPrincipal();

                    if (OnManualFillForm != null)
                    {
                        PelnoDex.Web.Arguments.ManualOperationEventArgs args = new PelnoDex.Web.Arguments.ManualOperationEventArgs();
                        args.EntityInstance = EntityInstance;
                        args.EntityPrimaryKey = EntityKeyValuesSerialized;
                        OnManualFillForm(args);
                    }

                    if (OnLoadEntityDependences != null)
                    {
                        PelnoDex.Web.Arguments.EntityDependencesEventArgs args = new PelnoDex.Web.Arguments.EntityDependencesEventArgs();
                        args.FatherEntity = EntityInstance;
                        OnLoadEntityDependences(args);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown here, unlike the cadastro master, which
                // passes the whole exception.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Position 1 in the master's list is the exit button after SetButtonsConfirmarSair. Its
        /// click handler is assigned, not appended, so it replaces any earlier script with one that
        /// closes the tab named by TabPanelId.
        /// </summary>
        protected void SetButtonsConfirmarSair()
        {
            Master.SetButtonsConfirmarSair();
            btnSair = Buttons[1];
            btnSair.Listeners.Click.Handler = PelnoDex.Web.Gui.Controls.CadastroUtils.GetCloseTabPanelScript(Page, TabPanelId, true);
            toolbarOperacao.Items.Add(btnSair);
        }
    }
}
