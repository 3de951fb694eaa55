/*
 * Builds and drives a modal window where the user records a withdrawal reason and an observation
 * for an attendance, an attendance item or a service item, either while cancelling it or while
 * justifying an earlier cancellation. A caller opens it with ShowAtendimento, which stores the
 * record key and the operation type in hidden fields, loads the record and prefills any reason
 * already linked to it. Because the control is rebuilt on every request, OnLoad reads the
 * operation type back from the hidden field, and each step reloads the record from the stored key.
 * Confirming does not save at once: it first asks the embedded supervisor-release control to check
 * for required releases. When that control raises LiberacaoAceita, ConfirmarDesistenciaMotivo
 * validates the input, raises the finishing event for the operation type, saves the withdrawal
 * record when a reason was chosen, and closes and clears the window.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.CRM;
using PelnoDex.Business.Preferencias.Usuario.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.CRM;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using System;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using Ext.Net;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.Gui.Controls.Generic;

namespace PelnoDex.Web.Gui.Controls.Operacao.CRM
{
	/// <summary>
	/// Server control that builds all of its widgets in code, so it has no markup of its own.
	/// </summary>
	[System.Web.UI.ToolboxData("<{0}:UcDesistenciaMotivo runat=\"server\" />")]
	public class UcDesistenciaMotivo : CustomUserControl
	{
        #region Controles Staticos
        /// <summary>
        /// Supervisor-release control created in OnInit; confirmation goes through it before
        /// anything is finished or saved.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        /// <summary>
        /// Both values are read from the query string on every load; MenuId is copied onto the
        /// saved withdrawal record when present.
        /// </summary>
        public string TabId { get; set; }
        public string MenuId { get; set; }

        /// <summary>
        /// True for the two whole-attendance types. This decides which record SaveDesistencia and
        /// VerificarLiberacoes load, and which user preference ConfirmarDesistenciaMotivo checks.
        /// </summary>
        public bool IsOperacaoAtendimento
        {
            get
            {
                return TipoOperacao == TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimento ||
                        TipoOperacao == TipoOperacaoDesistenciaMotivoEnum.JustificarAtendimento;
            }
        }

        /// <summary>
        /// The conditional cancellation type is also counted here, so SaveDesistencia treats it as
        /// an ordinary attendance-item operation.
        /// </summary>
        public bool IsOperacaoAtendimentoItem
        {
            get
            {
                return TipoOperacao == TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimentoItem ||
                        TipoOperacao == TipoOperacaoDesistenciaMotivoEnum.JustificarAtendimentoItem ||
                        TipoOperacao == TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimentoItemCondicional;
            }
        }

        /// <summary>
        /// Service-item types have no "reason required" preference check in
        /// ConfirmarDesistenciaMotivo.
        /// </summary>
        public bool IsOperacaoServicoItem
        {
            get
            {
                return TipoOperacao == TipoOperacaoDesistenciaMotivoEnum.CancelamentoServicoItem ||
                        TipoOperacao == TipoOperacaoDesistenciaMotivoEnum.JustificarServicoItem;
            }
        }


        /// <summary>
        /// Filled only by the Load methods from the key in HiddenPrimaryKeys. Every Load method
        /// also sets Atendimento, which SaveDesistencia reads for the company and the salesperson.
        /// </summary>
        public ServicoItemVO ServicoItem { get; set; }
        public AtendimentoVO Atendimento { get; set; }
        public AtendimentoItemVO AtendimentoItem { get; set; }
        /// <summary>
        /// Not kept by itself between requests; OnLoad restores it from HiddenOperacao, which
        /// ShowAtendimento sets.
        /// </summary>
        public TipoOperacaoDesistenciaMotivoEnum TipoOperacao { get; set; }
       
        #region Janela DesistenciaMotivo

        /// <summary>
        /// Created hidden and modal in SetDesistenciaMotivo, and shown only by ShowAtendimento.
        /// </summary>
        public PWindow WindowDesistenciaMotivo { get; set; }
        public PButton BtnConfirmarDesistenciaMotivo { get; set; }
        public PButton BtnCancelarDesistenciaMotivo { get; set; }

        /// <summary>
        /// Reason lookup field; GetEntity on it returns null when no reason is selected, and that
        /// skips the save.
        /// </summary>
        public PEntitySearchField TxtDesistenciaMotivo { get; set; }
        public PTextArea TxtObservacao { get; set; }

        /// <summary>
        /// Carry the record key, an auxiliary key (used only for the conditional case) and the
        /// operation type between requests.
        /// </summary>
        private PHidden HiddenPrimaryKeys { get; set; }
        private PHidden HiddenPrimaryKeysAuxiliar { get; set; }
        private PHidden HiddenOperacao { get; set; }

        /// <summary>
        /// Given to the release control in OnLoad so that it can keep its own keys and grid
        /// pre-filters across requests.
        /// </summary>
        private PHidden HiddenLiberacaoKeys { get; set; }
        private PHidden HiddenLiberacaoPreFilters { get; set; }
        #endregion

        #endregion

        #region Delegates

        /// <summary>
        /// Raised for the four cancellation types after validation and before the save; with no
        /// subscriber, confirming fails with an error and nothing is saved.
        /// </summary>
        public event Action<TipoOperacaoDesistenciaMotivoEnum> FinalizarCancelamentoAtendimento;
        /// <summary>
        /// Raised for the three justification types in the same place. A handler that throws stops
        /// the save and leaves the window open.
        /// </summary>
        public event Action<TipoOperacaoDesistenciaMotivoEnum> FinalizarJustificarAtendimentoCancelado;
        #endregion

        #region EventHandler

        /// <summary>
        /// Builds the window and the release control during Init so that they exist before their
        /// posted values and events are processed later in the request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            SetDesistenciaMotivo();

            // A fixed ID keeps the control's client and server identity stable across postbacks.
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            // The release control calls back into this class to collect the releases it needs and
            // to fill in the release data.
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            
            Controls.Add(OperacaoLiberacaoControl);
        }
		
        /// <summary>
        /// Completes the wiring that needs the hidden fields, which SetDesistenciaMotivo creates in
        /// OnInit, and restores the per-request state.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The only path to ConfirmarDesistenciaMotivo: it runs when the release control
            // reports that its releases were accepted.
            OperacaoLiberacaoControl.LiberacaoAceita += ConfirmarDesistenciaMotivo;
            OperacaoLiberacaoControl.HiddenLiberacaoKey = HiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = HiddenLiberacaoPreFilters;

            TabId = Request.QueryString["TabId"];
            MenuId = Request.QueryString["MenuId"];
            // An empty hidden value leaves TipoOperacao at the enum default. For example, a stored
            // "3" is converted to the integer 3 and mapped to the enum member with that value.
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenOperacao.StatelessValue)))
            {
                TipoOperacao = EnumUtils.GetEnumByValue<TipoOperacaoDesistenciaMotivoEnum>(ConvertibleUtils.ToInteger(FormaterUtils.FormatString(HiddenOperacao.StatelessValue)));
            }
            // Enter in the observation box moves focus to the Confirm button.
            TxtObservacao.SetNextFocusComponent(BtnConfirmarDesistenciaMotivo);
            // The company default reason is applied only on the first request, so later postbacks
            // do not overwrite what the user picked or what LoadForm filled.
            if (!IsPostBack)
            {
                VerificaPadrao();
			}
		}

        #endregion

        #region Carregamento de Entitys
        /// <summary>
        /// Loads only the columns used later: the ids, company, salesperson and the linked
        /// justification id. It does nothing when no key is stored, which leaves Atendimento
        /// unchanged.
        /// </summary>
        private void LoadAtendimento()
        {
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenPrimaryKeys.StatelessValue)))
            {
                var entity = new AtendimentoVO();
                // NewFromKeys builds the filter from the key string kept in the hidden field.
                Atendimento = EntityUtils.GetEntityByCriteria(entity, ExpressionList
                                .New(() => entity.Id,
                                    () => entity.Empresa.Id,
                                    () => entity.Vendedor.Id,
                                    () => entity.JustificativaCancelamento), DetachedCriteria
                                        .NewFromKeys(entity, FormaterUtils.FormatString(HiddenPrimaryKeys.StatelessValue)));
            }
        }

        /// <summary>
        /// Same pattern as LoadAtendimento, but for a service item, reading the attendance's fields
        /// through the item.
        /// </summary>
        private void LoadServicoItem()
        {
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenPrimaryKeys.StatelessValue)))
            {
                var entity = new ServicoItemVO();
                ServicoItem = EntityUtils.GetEntityByCriteria(entity, ExpressionList
                                .New(() => entity.Id,
                                    () => entity.Atendimento.Id,
                                    () => entity.Atendimento.Empresa.Id,
                                    () => entity.Atendimento.Vendedor.Id,
                                    () => entity.JustificativaCancelamento), DetachedCriteria
                                        .NewFromKeys(entity, FormaterUtils.FormatString(HiddenPrimaryKeys.StatelessValue)));
                // Sets the parent attendance so that SaveDesistencia can take the company and
                // salesperson from Atendimento.
                Atendimento = ServicoItem.Atendimento;
            }
        }

        /// <summary>
        /// Also loads the product packaging id and description along with the attendance fields.
        /// </summary>
        private void LoadAtendimentoItem()
        {
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenPrimaryKeys.StatelessValue)))
            {
                var entity = new AtendimentoItemVO();
                AtendimentoItem = EntityUtils.GetEntityByCriteria(entity, ExpressionList
                                .New(() => entity.Id,
                                    () => entity.Atendimento.Id,
                                    () => entity.Atendimento.Empresa.Id,
                                    () => entity.Atendimento.Vendedor.Id,
                                    () => entity.JustificativaCancelamento,
                                    () => entity.ProdutoEmbalagem.Id,
                                    () => entity.ProdutoEmbalagem.Descricao), DetachedCriteria
                                        .NewFromKeys(entity, FormaterUtils.FormatString(HiddenPrimaryKeys.StatelessValue)));
                // Sets the parent attendance, as LoadServicoItem does.
                Atendimento = AtendimentoItem.Atendimento;
            }
        }
        #endregion

        #region Carregamento de Form
        /// <summary>
        /// Prefills the window from an existing withdrawal record, looked up by its id together
        /// with the company so that only a record of that company matches.
        /// </summary>
        private void LoadForm(double? JustificativaCancelamentoId, EmpresaVO empresa)
        {
            var entity = new AtendimentoDesistenciaVO();
            var AtendimentoDesistencia = EntityUtils.GetEntityByCriteria(entity, ExpressionList.New(
                                                                        () => entity.Id,
                                                                        () => entity.AtendimentoDesistenciaMotivo.Id,
                                                                        () => entity.AtendimentoDesistenciaMotivo.Descricao,
                                                                        () => entity.Observacao),
                                                                        DetachedCriteria.New(
                                                                            () => entity.Id == JustificativaCancelamentoId,
                                                                            () => entity.Empresa.Id == empresa.Id));

            // Fills both the code field and its description box from the stored reason, and
            // overwrites any default set by VerificaPadrao.
            TxtDesistenciaMotivo.SearchEntity<AtendimentoDesistenciaMotivoVO>(AtendimentoDesistencia.AtendimentoDesistenciaMotivo);
            TxtObservacao.SetTextValue(AtendimentoDesistencia.Observacao);
        }
        #endregion

        #region Preenche Campos Padroes

        /// <summary>
        /// Preselects the company's default withdrawal reason. Any failure is shown as an
        /// application error instead of breaking the page load.
        /// </summary>
        private void VerificaPadrao()
        {
            try
            {
                #region Desistencia Motivo
                // A null result means the company has no default reason, and the field stays
                // empty.
                var atendimentoDesistenciaMotivoPadrao = PreferenciaEmpresaCRMBusiness.GetAtendimentoDesistenciaMotivoPadrao(this.Page.GetEmpresaLogada(), false);
                if (atendimentoDesistenciaMotivoPadrao != null)
                {
                    TxtDesistenciaMotivo.SearchEntity<AtendimentoDesistenciaMotivoVO>(atendimentoDesistenciaMotivoPadrao);
                }
                #endregion
            }
            catch (Exception exception)
            {
                exception.ShowApplicationError();
            }
        }

        #endregion

        #region Criar Janela de DesistenciaMotivo

        /// <summary>
        /// Builds the whole window: a toolbar with Confirm and Cancel, a form panel with the reason
        /// lookup and the observation, and the hidden state fields. OnLoad and ShowAtendimento read
        /// these properties, so this has to run in OnInit first.
        /// </summary>
        private void SetDesistenciaMotivo()
        {
            // Created hidden; ShowAtendimento is what makes it visible.
            WindowDesistenciaMotivo = new PWindow
            {
                ID = "windowsDesistenciaMotivo",
                Padding = 0,
                Title = "Desistência Motivo",
                Modal = true,
                Hidden = true,
                Maximizable = true,
                Maximized = false,
                Border = true,
                Disabled = false,
                Width = 520,
                Height = 240
            };

            #region ToolBar

            Toolbar toolBar = new Toolbar { ID = "windowsToolBarDesistenciaMotivo" };

            WindowDesistenciaMotivo.TopBar.Add(toolBar);

            BtnConfirmarDesistenciaMotivo = new PButton
            {
                ID = "btnConfirmarDesistenciaMotivo",
                Width = 70,
                Text = " Confirmar",
                IconCls = "css-class-btnConfirmar"
            };
            BtnConfirmarDesistenciaMotivo.DirectClick += btnConfirmarDesistenciaMotivo_Click;

            BtnCancelarDesistenciaMotivo = new PButton()
            {
                ID = "btnCancelarDesistenciaMotivo",
                Width = 70,
                Text = "Cancelar",
                IconCls = "css-class-btnCancelar"
            };
            BtnCancelarDesistenciaMotivo.DirectClick += btnCancelarDesistenciaMotivo_Click;

            toolBar.Items.Add(BtnConfirmarDesistenciaMotivo);
            toolBar.Items.Add(BtnCancelarDesistenciaMotivo);

            #endregion

            PPanel panelFundo = new PPanel
            {
                ID = "panelDesistenciaMotivo",
                Border = false,
                Title = "",
                Layout = "FormLayout",
                Padding = 5,
            };

            #region Default Panel

            // Added to the panel's Defaults so that every child field gets right-aligned labels.
            Parameter par = new Parameter();
            par.Name = "LabelStyle";
            par.Value = "text-align: right;";
            par.Mode = ParameterMode.Value;
            panelFundo.Defaults.Add(par);

            WindowDesistenciaMotivo.ContentControls.Add(panelFundo);
            #endregion

            #region Componentes Form - Desistencia Motivo

            // Places the reason code field and its description box on one labelled row.
            var cpfDesistenciaMotivo = new CompositeField
            {
                ID = "cpfDesistenciaMotivo",
                FieldLabel = "Motivo Desistência",
                LabelSeparator = ":",
                Width = 370
            };
            
            // Receives the description of the selected reason; it is registered as
            // DefaultTextControl below.
            var txtDesistenciaMotivoDescricao = new PTextBox
            {
                ID = "txtDesistenciaMotivoDescricao",
                Width = 265,
                ControleDeDado = DataControl.NotAllowBlankPanel,
            };

            // Integer code field with a search trigger; an empty value is not allowed.
            TxtDesistenciaMotivo = new PEntitySearchField
            {
                ID = "txtDesistenciaMotivo",
                Width = 100,
                TriggerIcon = TriggerIcon.Search,
                TipoDeDado = DataType.Integer,
                ControleDeDado = DataControl.NotAllowBlank,
            };

            // Binds the field to the reason entity type so that SearchEntity and GetEntity work
            // with AtendimentoDesistenciaMotivoVO.
            var atendimentoDesistenciaMotivo = new AtendimentoDesistenciaMotivoVO();
            TxtDesistenciaMotivo.SetDataColumn(() => atendimentoDesistenciaMotivo);
            TxtDesistenciaMotivo.DefaultTextControl = txtDesistenciaMotivoDescricao;
            // Lookup page opened by the shared trigger and special-key handlers wired just below.
            TxtDesistenciaMotivo.ConsultaUrl = "~/Consultas/CRM/FrmConsulta_AtendimentoDesistenciaMotivo.aspx";

            TxtDesistenciaMotivo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            TxtDesistenciaMotivo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            cpfDesistenciaMotivo.Items.Add(TxtDesistenciaMotivo);
            cpfDesistenciaMotivo.Items.Add(txtDesistenciaMotivoDescricao);

            panelFundo.ContentControls.Add(cpfDesistenciaMotivo);

            TxtObservacao = new PTextArea
            {
                ID = "txtObservacao",
                FieldLabel = "Observação",
                Width = 370,
                Height = 100,
                ControleDeDado = DataControl.NotAllowBlank,
            };

            panelFundo.ContentControls.Add(TxtObservacao);
            #endregion

            #region Campos Escondidos
            // The ID text differs from the property name; the field holds the record's primary
            // key, which the Load methods read.
            HiddenPrimaryKeys = new PHidden
            {
                ID = "hiddenTipoOperacao"
            };
            panelFundo.ContentControls.Add(HiddenPrimaryKeys);

            // Used only by the conditional item cancellation; VerificarLiberacoes throws if it is
            // empty in that case.
            HiddenPrimaryKeysAuxiliar = new PHidden
            {
                ID = "hiddenPrimaryKeysAuxiliar"
            };
            panelFundo.ContentControls.Add(HiddenPrimaryKeysAuxiliar);

            // Holds the enum's numeric value, which OnLoad turns back into TipoOperacao on the
            // next request.
            HiddenOperacao = new PHidden
            {
                ID = "hiddenOperacao"
            };
            panelFundo.ContentControls.Add(HiddenOperacao);

            // Storage that OnLoad hands to the release control.
            HiddenLiberacaoKeys = new PHidden { ID = "hiddenLiberacaoKeys" };
            panelFundo.ContentControls.Add(HiddenLiberacaoKeys);

            HiddenLiberacaoPreFilters = new PHidden { ID = "hiddenLiberacaoPreFilters" };
            panelFundo.ContentControls.Add(HiddenLiberacaoPreFilters);

            #endregion

            // Added to this control's own Controls collection, next to the release control added
            // in OnInit.
            Controls.Add(WindowDesistenciaMotivo);
        }

        /// <summary>
        /// Entry point for callers. It stores the key, the operation type and the optional
        /// auxiliary key, loads the matching record, and prefills the form when the record already
        /// has a justification. For example, JustificarAtendimentoItem with an item whose
        /// JustificativaCancelamento is 15 loads withdrawal 15 of that item's company into the
        /// fields.
        /// </summary>
        public void ShowAtendimento(string primary, TipoOperacaoDesistenciaMotivoEnum tipoOperacaoDesistenciaMotivoEnum, string primaryAuxiliar = null)
        {
            HiddenPrimaryKeys.StatelessValue = primary;
            // Written with SetValueCall so that the client-side hidden field gets the value and
            // the next request can read it in OnLoad.
            HiddenOperacao.SetValueCall(EnumUtils.GetValue(tipoOperacaoDesistenciaMotivoEnum));
            // A null auxiliary key leaves the current hidden value as it is.
            if (primaryAuxiliar != null)
                HiddenPrimaryKeysAuxiliar.StatelessValue = primaryAuxiliar;

            // Chosen from the parameter, not from TipoOperacao, which is only restored on the next
            // request.
            if (tipoOperacaoDesistenciaMotivoEnum == TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimento ||
                tipoOperacaoDesistenciaMotivoEnum == TipoOperacaoDesistenciaMotivoEnum.JustificarAtendimento)
            {
                LoadAtendimento();
                if (Atendimento.JustificativaCancelamento != null)
                {
                    LoadForm(Atendimento.JustificativaCancelamento, Atendimento.Empresa);
                }
            }
            else if (tipoOperacaoDesistenciaMotivoEnum == TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimentoItem
            || tipoOperacaoDesistenciaMotivoEnum == TipoOperacaoDesistenciaMotivoEnum.JustificarAtendimentoItem)
            { 
                LoadAtendimentoItem();
                if (AtendimentoItem.JustificativaCancelamento != null)
                {
                    LoadForm(AtendimentoItem.JustificativaCancelamento, AtendimentoItem.Atendimento.Empresa);
                }
            }
            else if (tipoOperacaoDesistenciaMotivoEnum == TipoOperacaoDesistenciaMotivoEnum.CancelamentoServicoItem ||
                tipoOperacaoDesistenciaMotivoEnum == TipoOperacaoDesistenciaMotivoEnum.JustificarServicoItem)
            {
                LoadServicoItem();
                if (ServicoItem.JustificativaCancelamento != null)
                {
                    LoadForm(ServicoItem.JustificativaCancelamento, ServicoItem.Atendimento.Empresa);
                }
            }else if (tipoOperacaoDesistenciaMotivoEnum == TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimentoItemCondicional)
            {
                // The conditional cancellation loads the item but never prefills the form from an
                // existing justification.
                LoadAtendimentoItem();
            }
            // Showing happens in every branch, including types that match no branch and load
            // nothing.
            WindowDesistenciaMotivo.Show();
        }

        #endregion

        #region Controle dos Botoes

        /// <summary>
        /// Confirm does not save here. It resets the release control and starts its check;
        /// ConfirmarDesistenciaMotivo runs only when that control later raises LiberacaoAceita.
        /// </summary>
        private void btnConfirmarDesistenciaMotivo_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Clears releases left over from an earlier attempt before new ones are collected.
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Validates the input, raises the finishing event for the operation type, saves when a
        /// reason was chosen, then closes the window. Any exception is shown to the user, and the
        /// window then stays open and nothing is saved.
        /// </summary>
        private void ConfirmarDesistenciaMotivo()
        {
            try
            {
                // Becomes true only when a reason was selected; the default case of the switch
                // resets it, so unknown types never save.
                bool faltandoConfirmar = false;
                var desistenciaMotivo = TxtDesistenciaMotivo.GetEntity<AtendimentoDesistenciaMotivoVO>();
                var observacao = TxtObservacao.Text;
                if (desistenciaMotivo == null)
                {
                    // The error is raised only when both the reason and the observation are empty
                    // and the user preference requires a reason for this kind of operation. For
                    // example, a CancelamentoAtendimento with an empty reason and an empty
                    // observation fails when IsExigirMotivoDesistenciaAtendimento is true. A
                    // service-item type never fails here.
                    if ((StringUtils.IsEmpty(observacao)
                        && ((PreferenciaUsuarioCRMBusiness.IsExigirMotivoDesistenciaAtendimento(PageUtils.GetEmpresaLogada(Page), this.Page.GetUsuarioLogado()) && IsOperacaoAtendimento) ||
                        (PreferenciaUsuarioCRMBusiness.IsExigirMotivoDesistenciaAtendimentoItem(PageUtils.GetEmpresaLogada(Page), this.Page.GetUsuarioLogado()) && IsOperacaoAtendimentoItem))))
                    {
                        TxtDesistenciaMotivo.Focus();
                        throw new Exception("Selecione um Motivo");
                    }
                }
                else
                {
                    faltandoConfirmar = true;
                }

                // The finishing event is raised before the save. A subscriber that throws stops
                // the save and the closing of the window.
                switch (TipoOperacao)
                {
                    case TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimento:
                    case TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimentoItem:
                    case TipoOperacaoDesistenciaMotivoEnum.CancelamentoServicoItem:
                    case TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimentoItemCondicional:
                        if (FinalizarCancelamentoAtendimento != null)
                            FinalizarCancelamentoAtendimento(TipoOperacao);
                        else
                            throw new Exception("Método de Finalizar Cancelamento Atendimento não definido.");
                        break;
                    case TipoOperacaoDesistenciaMotivoEnum.JustificarAtendimento:
                    case TipoOperacaoDesistenciaMotivoEnum.JustificarAtendimentoItem:
                    case TipoOperacaoDesistenciaMotivoEnum.JustificarServicoItem:
                        if (FinalizarJustificarAtendimentoCancelado != null)
                            FinalizarJustificarAtendimentoCancelado(TipoOperacao);
                        else
                            throw new Exception("Método de Finalizar Justificar Atendimento Cancelado não definido.");
                        break;
                    default:
                        faltandoConfirmar = false;
                        break;
                }
                // With no reason selected, the finishing event still runs and the window still
                // closes, but no withdrawal record is written.
                if (faltandoConfirmar)
                {
                    SaveDesistencia(desistenciaMotivo, observacao);
                }
                // Runs only when nothing above threw, so a failed validation keeps the user's
                // input in the open window.
                CancelarDesistenciaMotivo();
            }
            catch (Exception exception)
            {
                exception.ShowApplicationError();
            }
        }

        /// <summary>
        /// Builds and saves the withdrawal record for the current operation. It reloads the target
        /// record from the hidden key so that the company, salesperson and existing justification
        /// id are current.
        /// </summary>
        private void SaveDesistencia(AtendimentoDesistenciaMotivoVO desistenciaMotivo, string observacao)
        {
            var desistenciaVO = new AtendimentoDesistenciaVO();
            // The conditional item cancellation goes through the attendance-item branch, because
            // IsOperacaoAtendimentoItem includes it.
            if (IsOperacaoAtendimento)
            {
                LoadAtendimento();
                desistenciaVO.Atendimento = Atendimento;
                if (Atendimento.JustificativaCancelamento != null)
                {
                    // When a justification already exists, its id is reused and the entity is
                    // marked loaded, so the save is pointed at that existing record.
                    desistenciaVO.Id = Atendimento.JustificativaCancelamento;
                    desistenciaVO.MakeLoaded();
                }
            }
            else if (IsOperacaoAtendimentoItem)
            {
                LoadAtendimentoItem();
                desistenciaVO.Atendimento = AtendimentoItem.Atendimento;
                desistenciaVO.AtendimentoItem = AtendimentoItem;
                if (AtendimentoItem.JustificativaCancelamento != null)
                {
                    desistenciaVO.Id = AtendimentoItem.JustificativaCancelamento;
                    desistenciaVO.MakeLoaded();
                }
            }
            else if (IsOperacaoServicoItem)
            {
                LoadServicoItem();
                desistenciaVO.Atendimento = ServicoItem.Atendimento;
                desistenciaVO.ServicoItem = ServicoItem;
                if (ServicoItem.JustificativaCancelamento != null)
                {
                    desistenciaVO.Id = ServicoItem.JustificativaCancelamento;
                    desistenciaVO.MakeLoaded();
                }
            }
            // Always set; this method is called only when a reason was selected.
            desistenciaVO.AtendimentoDesistenciaMotivo = desistenciaMotivo;

            // Every branch above sets Atendimento through its Load method, and company and
            // salesperson come from it.
            desistenciaVO.Empresa = Atendimento.Empresa;
            desistenciaVO.Vendedor = Atendimento.Vendedor;
            if (!StringUtils.IsEmpty(MenuId))
            {
                desistenciaVO.MenuId = MenuId;
            }

            if (!StringUtils.IsEmpty(observacao))
                desistenciaVO.Observacao = observacao;
            
            // Both the date and the date-time are taken from the server clock at save time.
            desistenciaVO.Data = DateTime.Now;
            desistenciaVO.DataHora = DateTime.Now;
            desistenciaVO.Usuario = this.Page.GetUsuarioLogado();
            EntityUtils.SaveSingleOperation(desistenciaVO);
        }

        private void btnCancelarDesistenciaMotivo_Click(object sender, DirectEventArgs e)
        {
            CancelarDesistenciaMotivo();
        }

        /// <summary>
        /// Hides the window, empties its fields and resets the key and the operation type. Both
        /// Cancel and a successful confirmation end here.
        /// </summary>
        private void CancelarDesistenciaMotivo()
        {
            WindowDesistenciaMotivo.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(WindowDesistenciaMotivo);

            // Resetting these means a later request cannot act on the previous record until
            // ShowAtendimento sets them again.
            HiddenPrimaryKeys.StatelessValue = "";

            HiddenOperacao.StatelessValue = "";
        }
        #endregion

        #region LiberacaoSupervisor

        /// <summary>
        /// Callback from the release control; it labels every release request raised from this
        /// window.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Motivo Desistência";
        }

        /// <summary>
        /// Callback from the release control that adds the supervisor releases needed before
        /// confirming. Whole-attendance operations need one only when a justification already
        /// exists, which means editing it. The conditional item cancellation always needs one. The
        /// other item types and the service-item types add none here.
        /// </summary>
        protected void VerificarLiberacoes()
        {
            if (IsOperacaoAtendimento)
            {
                LoadAtendimento();
                if (Atendimento.JustificativaCancelamento != null)
                {
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ConfirmarEditarMotivoDesistencia(Atendimento));
                }
            }
            else if (IsOperacaoAtendimentoItem)
            {
                LoadAtendimentoItem();
                // Only the conditional type of the item group needs a release; the other item
                // types just load the item.
                if (TipoOperacao == TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimentoItemCondicional)
                {
                    // The conditional's key must have been passed to ShowAtendimento as
                    // primaryAuxiliar; without it the check fails with an error.
                    if (StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenPrimaryKeysAuxiliar.StatelessValue)))
                    {
                        throw new Exception("Erro ao tentar resgatar o condicional.");
                    }
                    // Only the key is set on this CondicionalVO; no other field is loaded before
                    // it is passed to the release business method.
                    var condicionalVO = new CondicionalVO();
                    ManagedEntityUtils.SetPrimaryKey(condicionalVO, FormaterUtils.FormatString(HiddenPrimaryKeysAuxiliar.StatelessValue));

                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ExcluirAtendimentoItemCondicional(AtendimentoItem, condicionalVO));
                }
            }
        }
        #endregion
    }
}
