/*
 * Builds a preferences form whose fields come from parameter records, fills it with saved or
 * default values, and writes the edited values back for one or more target entities. OnInit builds
 * an empty border layout with a panel and toolbar. OnLoad builds the fields and buttons only when
 * the request has a query string. The host page supplies parameters, criteria, config records and
 * target ids through the events below. The ID of each field is built from its parameter Id, and
 * componentList keeps the fields in build order; LoadPreferencias and confirmar_Click use both to
 * map fields back to parameters.
 */
using Veltatec.Base;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using SqlCommand = Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Enums;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Business.Preferencias;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Empresa;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Controls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Sistema;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PelnoDex.Web.Gui.Controls.Sistema
{
    [System.Web.UI.ToolboxData("<{0}:UcPreferencias runat=\"server\" />")]
    public class UcPreferencias : CustomUserControl
    {
        #region PROPRIEDADES [PUBLIC]

        /// <summary>
        /// Holds one input per parameter, in display order. For entity lookups it holds the search
        /// field, not the composite shown on the panel. LoadControls fills it, and LoadPreferencias
        /// and confirmar_Click read it.
        /// </summary>
        private List<Component> componentList;

        /// <summary>
        /// Maps a parameter Id to the value shown in its field. LoadPreferencias puts saved config
        /// values here first and defaults after them.
        /// </summary>
        private Dictionary<double?, object> parametersValuesDictionary;

        public BorderLayout BorderLayout { get; set; }
        public PPanel PanelPrincipal { get; set; }
        public Toolbar ToolbarPrincipal { get; set; }

        private PButton btnConfirmar { get; set; }
        private PButton btnCancelar { get; set; }
        private PButton btnVoltar { get; set; }

        /// <summary>
        /// Set once LoadControls has built the fields, so further calls do nothing.
        /// </summary>
        public bool IsControlsLoaded { get; set; }
        /// <summary>
        /// Not read from the query string here. LoadPreferencias passes it to the criteria handler,
        /// and the log helpers use it to look up the menu of a log record.
        /// </summary>
        public int MenuId { get; set; }
        public int PageId { get; set; }
        public bool HideButtonCancelar { get; set; }
        public bool ShowButtonVoltar { get; set; }
        /// <summary>
        /// Caption of the confirm button; "Confirmar" is used when this is null.
        /// </summary>
        public string ConfirmarText { get; set; }
        /// <summary>
        /// Disparado a cada tipo de contole, que pode ser um campo de data, texto, checkbox, ou um campo de consulta
        /// </summary>
        public string ChangeListener { get; set; }

        #endregion

        #region EVENTOS [PUBLIC]

        /// <summary>
        /// Evento que pode ser usado pelo desenvolvedor para configurar seus botões SALVAR e SALVAR E NOVO (ou quaisquer outros se desejar)
        /// </summary>
        public event ConfigureButtonsEventHandler BeforeConfigureButtons;
        public event ConfigureButtonsEventHandler AfterConfigureButtons;
        /// <summary>
        /// These handlers are called with no null check when they are used, so a host must attach
        /// each one its path needs. GetParametroConfigEntity must return null when no config exists
        /// for an entity and parameter, which makes confirmar_Click create one.
        /// </summary>
        public event Func<IDictionary> GetParametrosDictionary;
        public event Func<PelnoDexEntity> GetParametroNewEntity;
        public event Func<double, PelnoDexEntity> GetParametroEntity;
        public event Func<PelnoDexEntity> GetParametroConfigNewEntity;
        public event Func<double, double, PelnoDexEntity> GetParametroConfigEntity;

        /// <summary>
        /// Evento que pode ser usado pelo desenvolvedor de adicionar suas jndições de criterios
        /// OBS: obrigatório
        /// </summary>
        public event CriteriaEventHandler GetParametroCriteria;
        public event Func<double, DetachedCriteria> GetParametroSaveCriteria;

        /// <summary>
        /// Receives the built field list before the controls are marked loaded, so the host can
        /// adjust fields.
        /// </summary>
        public event Action<List<Component>> AfterSetComponents;

        public event Func<IList<PelnoDexEntity>> GetParametroConfigList;
        public event Func<PelnoDexEntity, double, PelnoDexEntity> GetParametroConfigEntityFilled;

        public event CriteriaEventHandler GetParametroConfigCriteria;
        public event Func<double, double, DetachedCriteria> GetParametroConfigSaveCriteria;

        /// <summary>
        /// Returns the ids of the entities that receive the preferences; confirmar_Click saves
        /// every field once per id.
        /// </summary>
        public event Func<double[]> GetEntityIds;

        #endregion

        #region PROTEGIDO

        protected override void OnInit(EventArgs e)
        {
            // Runs the base init first, then adds the layout so it is in the control tree before
            // load.
            base.OnInit(e);

            SetLayoutControls();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // With no query string, no fields or buttons are built on this request.
            if (this.Page.Request.QueryString.Count > 0)
            {
                var queryString = this.Page.Request.QueryString;

                // MenuId is only checked for presence and is not parsed into the MenuId property.
                if (queryString["MenuId"] == null)
                {
                    throw new Exception("Menu não é válido.");
                }

                // Convert.ToInt32 turns a missing PageId into 0.
                this.PageId = Convert.ToInt32(queryString["PageId"]);

                // Fields must exist before ConfigureButtons, because the confirm handler later
                // reads componentList.
                this.LoadControls();
                this.ConfigureButtons();
            }
        }
        #endregion

        #region MÉTODOS [PRIVATE]
        /// <summary>
        /// Configura os controles para o layout da página
        /// </summary>
        private void SetLayoutControls()
        {
            this.BorderLayout = new BorderLayout();
            this.BorderLayout.ID = "layout";

            // Sets only the east region's margins; the panel goes in the center region.
            this.BorderLayout.East.MarginsSummary = "5 5 5 5";

            this.PanelPrincipal = new PPanel();
            this.PanelPrincipal.ID = "pnlPrincipal";
            this.PanelPrincipal.Border = true;
            this.PanelPrincipal.Title = "Informações";
            this.PanelPrincipal.Layout = "FormLayout";
            this.PanelPrincipal.Padding = 5;
            this.PanelPrincipal.BodyStyle = "background-color: transparent;";
            this.PanelPrincipal.AutoScroll = true;

            // LabelStyle is a default for every item added to the panel, so all field labels get
            // the same 380px width.
            this.PanelPrincipal.Defaults.Add(new Parameter()
            {
                Name = "LabelStyle",
                Value = "width:380px;",
                Mode = ParameterMode.Value
            });

            this.ToolbarPrincipal = new Toolbar();
            this.ToolbarPrincipal.ID = "toolbar";
            // The toolbar sits in the panel's top bar, and ConfigureButtons and its events add
            // items to it later.
            this.PanelPrincipal.TopBar.Add(ToolbarPrincipal);

            this.BorderLayout.Center.Items.Add(PanelPrincipal);

            this.Controls.Add(this.BorderLayout);
        }

        public void LoadControls()
        {
            // Prevents the fields from being built twice when both OnLoad and LoadPreferencias
            // call this.
            if (IsControlsLoaded)
                return;

            parametersValuesDictionary = new Dictionary<double?, object>();
            CriteriaEventArgs parametroCriteriaEventArgs = new CriteriaEventArgs();
            // Called without a null check, so a handler must be attached; its Criteria filters the
            // parameters that are loaded. Unlike LoadPreferencias, MenuId is not set on the
            // arguments here.
            GetParametroCriteria(parametroCriteriaEventArgs);


            var parametroEntity = (IParametroVO) GetParametroNewEntity();
            // Sorted by OrdemExibicao and then Id, so the field order follows display order with
            // Id as the tiebreaker. Only the listed columns are loaded, so DefaultValue is not
            // loaded here.
            var parametroList = parametroEntity.GetAll<IParametroVO>(
                SqlCommand.OrderByList.NewArray(() => parametroEntity.OrdemExibicao, () => parametroEntity.Id),
                ExpressionList.New(
                    () => parametroEntity.Id,
                    () => parametroEntity.TypeCode,
                    () => parametroEntity.DecimalPrecision,
                    () => parametroEntity.Menu.Id,
                    () => parametroEntity.Descricao,
                    () => parametroEntity.EntityFullName,
                    () => parametroEntity.OrdemExibicao,
                    () => parametroEntity.Key,
                    () => parametroEntity.IsHideCharacters
                ),
                parametroCriteriaEventArgs.Criteria
            );

            componentList = new List<Component>();
            foreach (IParametroVO parametroVO in parametroList)
            {
                var typecode = parametroVO.TypeCode;

                // TypeCode picks the input: Boolean is a checkbox, Object is an entity lookup,
                // Empty is an enum combo box, DateTime is a date box, and any other code is a text
                // box typed by GetDataTypeFromTypeCode.
                switch (typecode)
                {
                    case TypeCode.Boolean:
                        PCheckBox pCheckBox = new PCheckBox();
                        pCheckBox.ID = FormaterUtils.FormatInteger(parametroVO.Id);
                        pCheckBox.FieldLabel = parametroVO.Descricao;
                        pCheckBox.Width = 400;
                        pCheckBox.IgnoreBlurInitValue = false;

                        componentList.Add(pCheckBox);
                        PanelPrincipal.Items.Add(pCheckBox);

                        // ChangeListener is a format string; {0} becomes the panel's client ID,
                        // and the script is added to the check handler. An empty ChangeListener
                        // adds nothing.
                        pCheckBox.Listeners.Check.Handler += StringUtils.IsEmpty(ChangeListener) ? "" : string.Format(ChangeListener, PanelPrincipal.ClientID);
                        break;
                    case TypeCode.Object:
                        // EntityFullName holds the entity type name in encrypted form, and it is
                        // decrypted before the entity is created.
                        var foreingEntity = EntityUtils.InitializeEntity<PelnoDexEntity>(EncryptUtils.Decrypt(parametroVO.EntityFullName));

                        var fieldsComps = new CompositeField()
                        {
                            Width = 328,
                            LabelSeparator = ":"
                        };

                        // The read-only box shows the chosen entity's text. Its ID ends in
                        // "DefaultTextControl" so it cannot clash with the search field, whose ID
                        // is the bare parameter Id.
                        var defaultTextbox = new PTextBox
                        {
                            ControleDeDado = DataControl.ReadOnly,
                            Disabled = true,
                            Width = 223,
                            ID = FormaterUtils.FormatInteger(parametroVO.Id) + "DefaultTextControl"
                        };

                        var pEntitySearchField1 = new PEntitySearchField()
                        {
                            TipoDeDado = DataType.Numerico,
                            TriggerIcon = TriggerIcon.Search,
                            Width = 100,
                            ID = FormaterUtils.FormatInteger(parametroVO.Id),
                            DefaultTextControl = defaultTextbox
                        };

                        Type entityType = foreingEntity.GetType();

                        // The lookup page is found by the MD5 of the entity type's full name, and
                        // its Url becomes the search URL.
                        var pagina = Repository.PaginasByEntityMd5[EncryptUtils.EncryptMd5(entityType.FullName)];
                        pEntitySearchField1.ConsultaUrl = pagina.Url;

                        // When the page names a separate EntityTypeConsulta, the search uses that
                        // type instead of the parameter's entity type.
                        if (pagina.EntityTypeConsulta != null)
                        {
                            foreingEntity = EntityUtils.InitializeEntity<PelnoDexEntity>(pagina.EntityTypeConsulta);
                            entityType = foreingEntity.GetType();
                        }

                        pEntitySearchField1.EntityType = entityType;
                        pEntitySearchField1.EntityFullName = entityType.FullName;
                        pEntitySearchField1.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                        pEntitySearchField1.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                        fieldsComps.FieldLabel = parametroVO.Descricao;
                        fieldsComps.Items.Add(pEntitySearchField1);
                        fieldsComps.Items.Add(defaultTextbox);
                        
                        // Only the search field goes into componentList, because it carries the
                        // parameter ID and the key value; the composite with both boxes goes on
                        // the panel.
                        componentList.Add(pEntitySearchField1);
                        PanelPrincipal.Items.Add(fieldsComps);

                        var changeCall = StringUtils.IsEmpty(ChangeListener) ? "" : string.Format(ChangeListener, PanelPrincipal.ClientID);
                        // A client script makes afterClearEntity run the change listener, so
                        // clearing the lookup also reports a change. The function body is empty
                        // when ChangeListener is empty.
                        ControlUtils.Call(pEntitySearchField1.ClientID + ".afterClearEntity = function () {" + changeCall + "}");

                        break;
                    case TypeCode.Empty:
                        var comboBox = new PComboBox();
                        comboBox.ID = FormaterUtils.FormatInteger(parametroVO.Id);
                        comboBox.FieldLabel = parametroVO.Descricao;
                        comboBox.Width = 200;
                        comboBox.Editable = false;

                        // The combo box items come from the enum type whose name is decrypted from
                        // EntityFullName; LoadPreferencias uses the same type to show the saved
                        // value.
                        UserControlsExtension.FillFromEnum(comboBox, Type.GetType(EncryptUtils.Decrypt(parametroVO.EntityFullName)));

                        componentList.Add(comboBox);
                        PanelPrincipal.Items.Add(comboBox);

                        comboBox.Listeners.Change.Handler += StringUtils.IsEmpty(ChangeListener) ? "" : string.Format(ChangeListener, PanelPrincipal.ClientID);
                        break;
                    case TypeCode.DateTime:
                        var dataCampo = new PDateBox();
                        dataCampo.ID = FormaterUtils.FormatInteger(parametroVO.Id);
                        dataCampo.FieldLabel = parametroVO.Descricao;
                        dataCampo.Width = 100;

                        componentList.Add(dataCampo);
                        PanelPrincipal.Items.Add(dataCampo);

                        dataCampo.Listeners.Change.Handler += StringUtils.IsEmpty(ChangeListener) ? "" : string.Format(ChangeListener, PanelPrincipal.ClientID);
                        break;

                    default:
                        var txtFieldText = new PTextBox();
                        txtFieldText.ID = FormaterUtils.FormatInteger(parametroVO.Id);
                        txtFieldText.FieldLabel = parametroVO.Descricao;
                        txtFieldText.ControleDeDado = DataControl.Normal;
                        // For example, a parameter of type Decimal gets a NumericDecimalBox text
                        // box, and its CasasDecimais comes from DecimalPrecision.
                        txtFieldText.TipoDeDado = GetDataTypeFromTypeCode(parametroVO.TypeCode);
                        txtFieldText.CasasDecimais = parametroVO.DecimalPrecision;
                        txtFieldText.Width = 250;

                        if (parametroVO.IsHideCharacters)
                        {
                            // A password input hides the characters of parameters marked
                            // IsHideCharacters.
                            txtFieldText.InputType = InputType.Password;
                        }

                        componentList.Add(txtFieldText);
                        PanelPrincipal.Items.Add(txtFieldText);

                        txtFieldText.Listeners.Change.Handler += StringUtils.IsEmpty(ChangeListener) ? "" : string.Format(ChangeListener, PanelPrincipal.ClientID);
                        break;
                }
            }

            if (AfterSetComponents != null)
            {
                AfterSetComponents(componentList);
            }

            IsControlsLoaded = true;
        }

        /// <summary>
        /// Carrega os valores das preferências nos controles
        /// </summary>
        public void LoadPreferencias()
        {
            // Values can only be put into fields that exist, so the fields are built here if
            // OnLoad did not build them.
            if (!IsControlsLoaded)
            {
                LoadControls();
            }

            parametersValuesDictionary = new Dictionary<double?, object>();
            CriteriaEventArgs parametroCriteriaEventArgs = new CriteriaEventArgs();
            parametroCriteriaEventArgs.MenuId = this.MenuId;
            // Unlike LoadControls, this passes MenuId to the criteria handler.
            GetParametroCriteria(parametroCriteriaEventArgs);


            IDictionary parametrosDictionary = GetParametrosDictionary();
            IList<PelnoDexEntity> parametroConfigList = GetParametroConfigList();
            // Saved config values are added first, and only the first value per parameter is kept.
            foreach (IParametroConfigVO parametroConfigVO in parametroConfigList)
            {
                if (!parametersValuesDictionary.ContainsKey(parametroConfigVO.Parametro.Id))
                    parametersValuesDictionary.Add(parametroConfigVO.Parametro.Id, parametroConfigVO.Value);
            }
            // Defaults fill only the parameters with no saved value. For example, if parameter 5
            // was saved as "10" and parameters 5 and 6 have defaults "0" and "1", the result is
            // 5→"10" and 6→"1".
            foreach (IParametroVO parametroVO in parametrosDictionary.Values)
            {
                if (!parametersValuesDictionary.ContainsKey(parametroVO.Id))
                    parametersValuesDictionary.Add(parametroVO.Id, parametroVO.DefaultValue);
            }

            foreach (Component c in componentList)
            {
                // The control ID is turned back into the parameter Id. The dictionary indexer
                // throws KeyNotFoundException if neither source had an entry for that parameter.
                double parametroId = ConvertibleUtils.ToDouble(c.ID);

                var txt = c as PTextBox;
                if (txt != null)
                {
                    txt.SetTextValue(parametersValuesDictionary[parametroId], false);
                    continue;
                }

                var dt = c as PDateBox;
                if (dt != null)
                {
                    // Dates are stored as "yyyy-MM-dd" text, the same format confirmar_Click
                    // writes. A null value clears the date box.
                    dt
                        .SetTextValue(
                            parametersValuesDictionary[parametroId] != null
                                ? (DateTime?)ConvertibleUtils.ToDateTime(FormaterUtils.FormatString(parametersValuesDictionary[parametroId]), "yyyy-MM-dd")
                                : null
                        );
                    continue;
                }

                var ck = c as PCheckBox;
                if (ck != null)
                {
                    ck.SetValue(ConvertibleUtils.ToBoolean(parametersValuesDictionary[parametroId]));
                    continue;
                }

                var f = c as PEntitySearchField;
                if (f != null)
                {
                    // The stored value is the entity key, and the field searches for the entity so
                    // it can show it.
                    f.SearchEntity<PelnoDexEntity>(FormaterUtils.FormatString(parametersValuesDictionary[parametroId]));
                    continue;
                }

                var cb = c as PComboBox;
                if (cb != null)
                {
                    var parametroVO = (IParametroVO)parametrosDictionary[parametroId];
                    // The stored value is read as an integer and turned into a member of the
                    // decrypted enum type; the parameter is read from parametrosDictionary to get
                    // that type.
                    cb.SetTextValue(EnumUtils.GetEnumByValue(ConvertibleUtils.ToInteger(parametersValuesDictionary[parametroId]), Type.GetType(EncryptUtils.Decrypt(parametroVO.EntityFullName))));
                    continue;
                }
            }
        }

        private void ConfigureButtons()
        {
            // Buttons added by this handler come before Confirmar on the toolbar, and
            // AfterConfigureButtons adds after the default buttons.
            this.BeforeConfigureButtons?.Invoke(new ConfigureButtonsEventArgs() { Toolbar = ToolbarPrincipal });

            this.btnConfirmar = new PButton();
            btnConfirmar.Width = 70;
            btnConfirmar.ID = "btnConfirmar";
            btnConfirmar.Text = ConfirmarText ?? "Confirmar";
            btnConfirmar.IconCls = "css-class-btnConfirmar";
            // A click first asks a yes/no question; the answer is sent to the btnConfirmar_Click
            // direct method.
            btnConfirmar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmar", "Deseja realmente confirmar as preferências?", btnConfirmar_Click, ClientID, MessageBox.Icon.QUESTION);
            ToolbarPrincipal.Items.Add(btnConfirmar);

            // Voltar takes the place of Cancelar, so HideButtonCancelar matters only when
            // ShowButtonVoltar is false.
            if (ShowButtonVoltar)
            {
                this.btnVoltar = new PButton();
                btnVoltar.Width = 70;
                btnVoltar.ID = "btnVoltar";
                btnVoltar.Text = "Voltar";
                btnVoltar.IconCls = "css-class-btnVoltar";
                // The close handler is set only on the first request.
                if (!this.IsPostBack)
                {
                    btnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl();
                }
                ToolbarPrincipal.Items.Add(btnVoltar);
            }
            else if (!HideButtonCancelar)
            {
                this.btnCancelar = new PButton();
                btnCancelar.Width = 70;
                btnCancelar.ID = "btnCancelar";
                btnCancelar.Text = "Cancelar";
                btnCancelar.IconCls = "css-class-btnCancelar";
                if (!this.IsPostBack)
                {
                    btnCancelar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl();
                }
                ToolbarPrincipal.Items.Add(btnCancelar);
            }

            this.AfterConfigureButtons?.Invoke(new ConfigureButtonsEventArgs() { Toolbar = ToolbarPrincipal });
        }
        #endregion

        #region DIRECTMETHODS

        [DirectMethod(Namespace = "PelnoDex.Web.Gui.Controls.Sistema", ShowMask = true)]
        public void btnConfirmar_Click(bool value)
        {
            // The answer to the confirm dialog arrives as value; false returns without saving.
            if (value == false)
                return;

            this.confirmar_Click(true);
        }
        #endregion

        #region MÉTODOS [PUBLICOS]
        public void confirmar_Click(bool showNotification)
        {
            try
            {
                // A null array throws here, and the outer catch shows the message. An empty array
                // stops with an error notification before any database work.
                double[] entityIds = GetEntityIds();
                if (entityIds.Length == 0)
                {
                    ControlUtils.ShowNotificationError("Nenhum usuário selecionado para a operação.");
                    return;
                }


                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        // Config and log records for all target entities are only gathered inside
                        // the loops. They are saved after it, so one failure rolls back the whole
                        // batch.
                        em.BeginTransaction();
                        List<PelnoDexEntity> parametroConfigList = new List<PelnoDexEntity>();
                        List<PelnoDexEntity> parametroLogList = new List<PelnoDexEntity>();

                        foreach (var entityId in entityIds)
                        {
                            ParametroPreferenciaJsonCollection parametroAntLog = new ParametroPreferenciaJsonCollection();
                            ParametroPreferenciaJsonCollection parametroLog = new ParametroPreferenciaJsonCollection();

                            foreach (Component c in componentList)
                            {
                                double parametroId = ConvertibleUtils.ToDouble(c.ID);

                                // Each target entity and parameter pair reuses an existing config
                                // record when the handler finds one. Otherwise a new record is
                                // created, linked to the parameter, and filled for the entity by
                                // the host.
                                PelnoDexEntity parametroConfigVO = (PelnoDexEntity)GetParametroConfigEntity(entityId, parametroId);

                                if (parametroConfigVO == null)
                                {
                                    parametroConfigVO = (PelnoDexEntity)GetParametroConfigNewEntity();
                                    ((IParametroConfigVO)parametroConfigVO).Parametro = (IParametroVO)GetParametroEntity(parametroId);
                                    GetParametroConfigEntityFilled(parametroConfigVO, entityId);
                                }

                                var p = (IParametroConfigVO)parametroConfigVO;

                                // The previous value is recorded under the parameter's Key before
                                // the field value replaces it, so the log holds both before and
                                // after values.
                                parametroAntLog.Add(p.Parametro.Key, new ParametroPreferencia(p.Value, p.Parametro.Descricao));

                                if (c is PTextBox)
                                {
                                    // Text is formatted with the CultureUtils.EN_US culture and
                                    // the parameter's DecimalPrecision, and trailing spaces are
                                    // trimmed.
                                    p.Value = FormaterUtils.Format(((PTextBox)c).Text, p.Parametro.TypeCode, CultureUtils.EN_US, p.Parametro.DecimalPrecision, false).TrimEnd();
                                }
                                else if (c is PDateBox)
                                {
                                    // Written as "yyyy-MM-dd", the format LoadPreferencias parses.
                                    p.Value = FormaterUtils.FormatDate(ConvertibleUtils.ToDateTime(((PDateBox)c).GetDateTime()), "yyyy-MM-dd");
                                }
                                else if (c is PCheckBox)
                                {
                                    p.Value = FormaterUtils.FormatBoolean(((PCheckBox)c).Checked);
                                }
                                else if (c is PEntitySearchField)
                                {
                                    PEntitySearchField c1 = (PEntitySearchField)c;
                                    // The lookup saves the entity key (TextFullKey), which
                                    // LoadPreferencias passes to SearchEntity.
                                    p.Value = (string)c1.TextFullKey;
                                }
                                else if (c is PComboBox)
                                {
                                    p.Value = ((PComboBox)c).SelectedItem.Value;
                                }

                                IParametroConfigVO parametroConfig = (IParametroConfigVO)parametroConfigVO;
                                parametroLog.Add(parametroConfig.Parametro.Key, new ParametroPreferencia(parametroConfig.Value, parametroConfig.Parametro.Descricao));

                                // Each target entity adds one record per field. For example, 2
                                // entity ids and 3 fields give 6 records to save.
                                parametroConfigList.Add((PelnoDexEntity)parametroConfigVO);
                            }

                            // The runtime type of a new parameter entity decides the log kind:
                            // company or user. Any other type writes no log.
                            var newEntity = this.GetParametroNewEntity();
                            if (newEntity.GetType() == typeof(EmpresaParametroVO))
                            {
                                AdicionarEmpresaLog(em, entityId, ref parametroLogList, parametroAntLog, parametroLog);
                            }

                            if (newEntity.GetType() == typeof(UsuarioParametroVO))
                            {
                                AdicionarUsuarioLog(em, entityId, ref parametroLogList, parametroAntLog, parametroLog);
                            }
                        }

                        foreach (PelnoDexEntity parametroConfigVO in parametroConfigList)
                        {
                            em.Save(parametroConfigVO);
                        }

                        foreach (PelnoDexEntity parametroConfigVO in parametroLogList)
                        {
                            em.Save(parametroConfigVO);
                        }

                        // Commits only after every config and log record is saved; the catch below
                        // rolls back the whole batch.
                        em.CommitTransaction();

                        if (showNotification)
                        {
                            ControlUtils.ShowNotification("Preferências editadas com sucesso!", icon: Icon.Accept);
                        }
                    }
                    catch (Exception ex)
                    {
                        em.RollbackTransaction();
                        ControlUtils.ShowNotificationError(ex.Message);
                    }
                }

                // Runs after the entity manager is disposed, whether the transaction committed or
                // rolled back, because the inner catch does not rethrow.
                PreferenciaBusiness.InitUsuarioParametroConfig();
                PreferenciaBusiness.InitEmpresaParametroConfig();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Adiciona registro para log de alteração
        /// </summary>
        public void AdicionarEmpresaLog(Veltatec.Data.Framework.Manager.IEntityManager em, double empresaId, ref List<PelnoDexEntity> parametroLogList, ParametroPreferenciaJsonCollection parametroAntLog, ParametroPreferenciaJsonCollection parametroLog)
        {
            try
            {
                // Builds one company log record with the new and previous values as JSON. A
                // failure here shows an error and leaves that log out, but the caller's
                // transaction goes on.
                ISerializer serializer = SerializerFactory.CreateSerializer(SerializationType.Json);
                var entity = new EmpresaParametroLogVO();
                EmpresaVO em2 = new EmpresaVO();
                // Only the Id column is loaded; a reference is enough for the log record to point
                // at the company.
                var empresaVO = em.GetEntityByCriteria(em2, ExpressionList.New(() => em2.Id), DetachedCriteria.New(() => em2.Id == empresaId));
                MenuVO menuVO = new MenuVO();
                // MenuId is the property set by the host, because the query string value is never
                // stored.
                var menu = em.GetEntityByCriteria(menuVO, ExpressionList.New(() => menuVO.Id), DetachedCriteria.New(() => menuVO.Id == MenuId));
                entity.UsuarioAlteracao = this.Page.GetUsuarioLogado();
                entity.Empresa = empresaVO;
                entity.Menu = menu;
                // DateTime.Now is the server's local time.
                entity.DataHoraAlteracao = DateTime.Now;
                entity.AlteracaoJson = ((ISerializer<string>)serializer).Serialize(parametroLog);
                entity.AnteriorJson = ((ISerializer<string>)serializer).Serialize(parametroAntLog);


                parametroLogList.Add(entity);
            }
            catch (Exception ex)
            {

                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Adiciona registro para log de alteração
        /// </summary>
        public void AdicionarUsuarioLog(Veltatec.Data.Framework.Manager.IEntityManager em, double usuarioId, ref List<PelnoDexEntity> parametroLogList, ParametroPreferenciaJsonCollection parametroAntLog, ParametroPreferenciaJsonCollection parametroLog)
        {
            try
            {
                // Same steps as AdicionarEmpresaLog, but the log record points at a user. A
                // failure shows an error and leaves the log out without stopping the save.
                ISerializer serializer = SerializerFactory.CreateSerializer(SerializationType.Json);
                var entity = new UsuarioParametroLogVO();
                UsuarioVO em2 = new UsuarioVO();
                var usuarioVO = em.GetEntityByCriteria(em2, ExpressionList.New(() => em2.Id), DetachedCriteria.New(() => em2.Id == usuarioId));
                MenuVO menuVO = new MenuVO();
                var menu = em.GetEntityByCriteria(menuVO, ExpressionList.New(() => menuVO.Id), DetachedCriteria.New(() => menuVO.Id == MenuId));
                entity.UsuarioAlteracao = this.Page.GetUsuarioLogado();
                entity.Usuario = usuarioVO;
                entity.Menu = menu;
                entity.DataHoraAlteracao = DateTime.Now;
                entity.AlteracaoJson = ((ISerializer<string>)serializer).Serialize(parametroLog);
                entity.AnteriorJson = ((ISerializer<string>)serializer).Serialize(parametroAntLog);


                parametroLogList.Add(entity);
            }
            catch (Exception ex)
            {

                ControlUtils.ShowNotificationError(ex);
            }
        }
        #endregion

        #region METODOS[PRIVATE STATIC]
        private static DataType GetDataTypeFromTypeCode(TypeCode typeCode)
        {
            // Maps the runtime TypeCode to the text box's data type. For example, Int64 gives
            // Numerico, Single gives NumericBox, Char gives Caractere, and unlisted codes such as
            // Object give Normal.
            switch (typeCode)
            {
                case TypeCode.Single:
                case TypeCode.Double:
                    return DataType.NumericBox;
                case TypeCode.Decimal:
                    return DataType.NumericDecimalBox;
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return DataType.Numerico;
                case TypeCode.String:
                    return DataType.Normal;
                case TypeCode.DateTime:
                    return DataType.Data;
                case TypeCode.Boolean:
                    return DataType.Boolean;
                case TypeCode.Char:
                    return DataType.Caractere;
                default:
                    return DataType.Normal;
            }
        }
        #endregion
    }
}
