/*
 * Lets a user view a project's change requests as draggable portlets in a single portal column,
 * reorder them, save the new priority order, and change a request's state from a context menu.
 * Page_Load wires the server handlers on every request and, on first load, sets the filter
 * defaults and calls InitSolicitacoes. InitSolicitacoes builds one portlet per request and writes
 * a JSON list of SolicitacaoPortletData into hiddenPrioridade. That list's order is the shared
 * state: each portlet's client-side positionLast is its index in the list. solicitacaoPortlet_Drop
 * reorders the list and btnConfirmar_Click persists it. The state menu items store the chosen
 * state, message and key in hidden fields, which ConfirmarAlterarEstadoMenu_DirectClick reads back
 * in a later request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Enums;
using Veltatec.Serialization.Serializers;
using Newtonsoft.Json;
using PelnoDex.Business.Operacoes.Dev;
using PelnoDex.Business.Preferencias.Usuario.Dev;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Dev;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Core;
using Ext.Net;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Web.Operacoes.Dev
{
    public partial class FrmSolicitacaoMudancaPrioridade : WPGenerica
    {
        /// <summary>
        /// Gets or sets the primary key of the project.
        /// </summary>
        public string ProjetoPrimaryKey { get; set; }
        /// <summary>
        /// Gets or sets the id of the tab that hosts the page.
        /// </summary>
        public string TabId { get; set; }
        /// <summary>
        /// Json serializer for SolicitacaoPortletData objects.
        /// </summary>
        public ISerializer JsonSerializer = SerializerFactory.CreateSerializer(SerializationType.Json);
        /// <summary>
        /// Get prioridade list.
        /// </summary>
        /// <returns>The list of results.</returns>
        public List<SolicitacaoPortletData> GetPrioridadeList()
        {
            // The hidden field holds the JSON written by InitSolicitacoes or
            // solicitacaoPortlet_Drop, so the returned list is in display order and item i belongs
            // to the portlet whose positionLast is i.
            var strSolicitacaoPriodades = FormaterUtils.FormatString(hiddenPrioridade.Value);
            return JsonSerializer.Deserialize<List<SolicitacaoPortletData>>(strSolicitacaoPriodades);
        }

        /// <summary>
        /// A local data structure used during processing.
        /// </summary>
        public class SolicitacaoPortletData
        {
            /// <summary>
            /// Gets or sets the primary key used throughout the workflow.
            /// </summary>
            public string PrimaryKey { get; set; }
            /// <summary>
            /// Gets or sets the client id of the portlet panel.
            /// </summary>
            public string PanelId { get; set; }
            /// <summary>
            /// Gets or sets whether the isManipulada flag is enabled.
            /// </summary>
            public bool IsManipulada { get; set; }
        }

        #region Eventos da WebPage

        /// <summary>
        /// Event subscriptions made in code do not persist between requests, so every handler is
        /// attached on each load, postbacks included. Only the first load sets the combos, looks up
        /// the default project and builds the portlets.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                TabId = this.Request.QueryString["TabId"];

                // The client blocks the screen when the drop starts and unblocks it when the
                // server round trip completes, so no second drag can start while the list is being
                // reordered.
                Portal1.DirectEvents.Drop.Event += solicitacaoPortlet_Drop;
                Portal1.Listeners.Drop.Handler = ExtHelper.BlockScreen();
                Portal1.DirectEvents.Drop.Complete = ExtHelper.UnblockScreen();

                // Raw parameters are evaluated as JavaScript on the client. positionLast is the
                // dragged panel's index before the move, read from the property set in
                // AdicionarPortlet and rewritten after each drop. position is the target index
                // reported by the drop event.
                Portal1.DirectEvents.Drop.ExtraParams.Add(new Parameter("positionLast", "Ext.getCmp(e.panel.panelId).positionLast", ParameterMode.Raw));
                Portal1.DirectEvents.Drop.ExtraParams.Add(new Parameter("position", "e.position", ParameterMode.Raw));
                
                btnConfirmar.DirectEvents.Click.Event += btnConfirmar_Click;
                // The confirm dialog's result is sent as the confirmacao parameter.
                // btnConfirmar_Click does nothing unless it equals "true".
                btnConfirmar.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmacao", "confirmar('Deseja realmente alterar a prioridade destas solicitações?')", ParameterMode.Raw));
                btnConfirmar.IsBlockScreen = true;
                btnAtualizar.DirectEvents.Click.Event += btnAtualizar_Click;

                // The menu items must exist on every request so their direct-event handlers can
                // run on postbacks.
                InitMenus();

                //--Inicialização dos componentes do filtro.
                var projeto = new ProjetoVO();
                // The project lookup field is bound to ProjetoVO and shows its description in
                // txtProjetoDescricao. The trigger and special-key events open the project lookup
                // page.
                txtProjeto.SetDataColumn(() => projeto);
                txtProjeto.DefaultTextControl = txtProjetoDescricao;
                txtProjeto.ConsultaUrl = "~/Cadastros/Projeto/FrmCad_Projeto.aspx";

                txtProjeto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProjeto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                if (!IsPostBack)
                {
                    UserControlsExtension.FillFromEnum<SolicitacaoMudancaTipoEnum>(cmbTipo);
                    // The combos default to type Bug and state Autorizada. InitSolicitacoes reads
                    // both values as filters, so they must be set before it runs.
                    cmbTipo.SetValueAndFireSelect(SolicitacaoMudancaTipoEnum.Bug);
                    cmbTipo.Value = SolicitacaoMudancaTipoEnum.Bug;
                    UserControlsExtension.FillFromEnum<SolicitacaoMudancaEstadoEnum>(cmbEstado);
                    cmbEstado.SetValueAndFireSelect(SolicitacaoMudancaEstadoEnum.Autorizada);
                    cmbEstado.Value = SolicitacaoMudancaEstadoEnum.Autorizada;

                    var usuario = PageUtils.GetUsuarioLogado(this.Page);
                    // Applies the user's default project, if one is set, before the portlets are
                    // built. Otherwise the project filter stays empty.
                    var projetoPadrao = PreferenciaUsuarioDeveloperBusiness.GetProjetoPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
                    if (projetoPadrao != null)
                    {
                        txtProjeto.SearchEntity(projetoPadrao);
                    }
                    
                    InitSolicitacoes();

                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                }
            }
            catch (Exception ex)
            {
                // A load failure shows the error and runs the same client script that the back
                // button uses.
                ControlUtils.ShowMessageBox(ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
        }

        /// <summary>
        /// Adds items to portalContextMenu according to the logged user's permission flags. Every
        /// item sends solicitacaoId from this.parentMenu.parentPanel. The contextmenu script in
        /// AdicionarPortlet sets parentPanel to the right-clicked portlet, whose solicitacaoId
        /// holds the request's primary key.
        /// </summary>
        private void InitMenus()
        {
            var usuario = PageUtils.GetUsuarioLogado(this.Page);
            var isEditarSolicitacaoMudanca = PreferenciaUsuarioDeveloperBusiness.IsEditarSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            var isAtenderSolicitacaoMudanca = PreferenciaUsuarioDeveloperBusiness.IsAtenderSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            var isAutorizarSolicitacaoMudanca = PreferenciaUsuarioDeveloperBusiness.IsAutorizarSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            var isTratarTarefa = PreferenciaUsuarioDeveloperBusiness.IsEditarTarefa(PageUtils.GetEmpresaLogada(Page), usuario);

            #region Menus Comuns

            if (isEditarSolicitacaoMudanca)
            {
                var menuEditar = new MenuItem()
                {
                    ID = "menuEditar",
                    Text = "Editar",
                    IconCls = "css-class-btnEditar"
                };
                menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
                menuEditar.DirectEvents.Click.ExtraParams.Add(new Parameter("solicitacaoId", "this.parentMenu.parentPanel.solicitacaoId", ParameterMode.Raw));
                portalContextMenu.Items.Add(menuEditar);
            }

            // Detalhar is added for every user, whatever their permissions.
            var menuDetalhar = new MenuItem()
            {
                ID = "menuDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            menuDetalhar.DirectEvents.Click.ExtraParams.Add(new Parameter("solicitacaoId", "this.parentMenu.parentPanel.solicitacaoId", ParameterMode.Raw));
            portalContextMenu.Items.Add(menuDetalhar);

            
            // Each state item stores its target state in Tag and its success message in
            // CommandName. AlterarEstadoMenu_DirectClick reads both from the sender, so every item
            // wired to that handler must set them.
            if (isAtenderSolicitacaoMudanca)
            {
                var menuPendente = new MenuItem()
                {
                    ID = "menuPendente",
                    Text = "Pendente",
                    IconCls = "css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.Pendente,
                    CommandName = "Solicitação pendente."
                };
                menuPendente.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                menuPendente.DirectEvents.Click.ExtraParams.Add(new Parameter("solicitacaoId", "this.parentMenu.parentPanel.solicitacaoId", ParameterMode.Raw));
                portalContextMenu.Items.Add(menuPendente);
            }

            #endregion

            #region Menu Analista

            if (isAutorizarSolicitacaoMudanca)
            {
                var menuAutorizar = new MenuItem()
                {
                    ID = "menuAutorizar",
                    Text = "Autorizar",
                    IconCls = "css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.Autorizada,
                    CommandName = "Solicitação autorizada."
                };
                menuAutorizar.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                menuAutorizar.DirectEvents.Click.ExtraParams.Add(new Parameter("solicitacaoId", "this.parentMenu.parentPanel.solicitacaoId", ParameterMode.Raw));
                portalContextMenu.Items.Add(menuAutorizar);
            }

            #endregion

            #region Menu Desenvolvedor

            // The developer permission adds four state transitions: EmAnalise, EmDesenvolvimento,
            // Desenvolvida and Rejeitado.
            if (isTratarTarefa)
            {

                var menuAnalisar = new MenuItem()
                {
                    ID = "menuAnalisar",
                    Text = "Analisar",
                    IconCls = "css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.EmAnalise,
                    CommandName = "Solicitação em análise."
                };
                menuAnalisar.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                menuAnalisar.DirectEvents.Click.ExtraParams.Add(new Parameter("solicitacaoId", "this.parentMenu.parentPanel.solicitacaoId", ParameterMode.Raw));
                portalContextMenu.Items.Add(menuAnalisar);

                var menuDesenvolvimento = new MenuItem()
                {
                    ID = "menuDesenvolvimento",
                    Text = "Desenvolvimento",
                    IconCls = "css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.EmDesenvolvimento,
                    CommandName = "Solicitação em desenvolvimento."
                };
                menuDesenvolvimento.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                menuDesenvolvimento.DirectEvents.Click.ExtraParams.Add(new Parameter("solicitacaoId", "this.parentMenu.parentPanel.solicitacaoId", ParameterMode.Raw));
                portalContextMenu.Items.Add(menuDesenvolvimento);

                var menuDesenvolvida = new MenuItem()
                {
                    ID = "menuDesenvolvida",
                    Text = "Desenvolvida",
                    IconCls = "css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.Desenvolvida,
                    CommandName = "Solicitação desenvolvida."
                };
                menuDesenvolvida.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                menuDesenvolvida.DirectEvents.Click.ExtraParams.Add(new Parameter("solicitacaoId", "this.parentMenu.parentPanel.solicitacaoId", ParameterMode.Raw));
                portalContextMenu.Items.Add(menuDesenvolvida);

                var menuRejeitar = new MenuItem()
                {
                    ID = "menuRejeitar",
                    Text = "Rejeitar",
                    IconCls = "css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.Rejeitado,
                    CommandName = "Solicitação rejeitada."
                };
                menuRejeitar.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                menuRejeitar.DirectEvents.Click.ExtraParams.Add(new Parameter("solicitacaoId", "this.parentMenu.parentPanel.solicitacaoId", ParameterMode.Raw));
                portalContextMenu.Items.Add(menuRejeitar);
            }

            #endregion

            #region Menu Revisao

            // The same permission that adds Pendente also adds the send-to-review and cancel
            // transitions.
            if (isAtenderSolicitacaoMudanca)
            {
                var menuEnviadaRevisao = new MenuItem()
                {
                    ID = "menuEnviadaRevisao",
                    Text = "Enviar para Revisão",
                    IconCls = "css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.EnviadaRevisao,
                    CommandName = "Solicitação enviada para revisão."
                };
                menuEnviadaRevisao.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                menuEnviadaRevisao.DirectEvents.Click.ExtraParams.Add(new Parameter("solicitacaoId", "this.parentMenu.parentPanel.solicitacaoId", ParameterMode.Raw));
                portalContextMenu.Items.Add(menuEnviadaRevisao);

                var menuCancelar = new MenuItem()
                {
                    ID = "menuCancelar",
                    Text = "Cancelar",
                    IconCls = "css-class-btnCancelar",
                    Tag = SolicitacaoMudancaEstadoEnum.Cancelado,
                    CommandName = "Solicitação cancelada."
                };
                menuCancelar.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                menuCancelar.DirectEvents.Click.ExtraParams.Add(new Parameter("solicitacaoId", "this.parentMenu.parentPanel.solicitacaoId", ParameterMode.Raw));
                portalContextMenu.Items.Add(menuCancelar);
            }

            #endregion

            #region Menu Anexo

            // The attach permission is read separately. Exibir Arquivos below is added for every
            // user.
            var isAnexarArquivoSolicitacao = PreferenciaUsuarioDeveloperBusiness.IsAnexarArquivoSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);

            if ( isAnexarArquivoSolicitacao)
            {
                var menuAnexar = new MenuItem()
                {
                    ID = "menuAnexar",
                    Text = "Anexar Arquivo",
                    IconCls = "css-class-icon-anexar",
                };
                menuAnexar.DirectEvents.Click.Event += menuAnexar_DirectClick;
                menuAnexar.DirectEvents.Click.ExtraParams.Add(new Parameter("solicitacaoId", "this.parentMenu.parentPanel.solicitacaoId", ParameterMode.Raw));
                portalContextMenu.Items.Add(menuAnexar);
            }

            var menuExibirAnexos = new PMenuItem()
            {
                ID = "menuExibirAnexos",
                Text = "Exibir Arquivos",
                IconCls = "css-class-icon-exibir-anexo",
            };
            menuExibirAnexos.DirectEvents.Click.Event += menuExibirAnexos_DirectClick;
            menuExibirAnexos.DirectEvents.Click.ExtraParams.Add(new Parameter("solicitacaoId", "this.parentMenu.parentPanel.solicitacaoId", ParameterMode.Raw));
            portalContextMenu.Items.Add(menuExibirAnexos);

            #endregion

            #region Window

            // Confirming the state change runs on the server. Cancelling only hides the window on
            // the client.
            btnConfirmarAlterarEstado.DirectEvents.Click.Event += ConfirmarAlterarEstadoMenu_DirectClick;
            btnCancelarAlterarEstado.Listeners.Click.Handler += ExtHelper.Hide(windowAlterarEstado);

            #endregion
        }

        /// <summary>
        /// Loads only the request's Operacao id and its company id by primary key, then opens the
        /// upload page in a tab of the parent container named by TabId.
        /// </summary>
        private void menuAnexar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var solicitacaoMudancaKey = e.ExtraParams["solicitacaoId"];

                var solicitacaoMudanca = new SolicitacaoMudancaVO();
                solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudanca, ExpressionList.New<SolicitacaoMudancaVO>(
                        () => solicitacaoMudanca.Operacao.Id,
                        () => solicitacaoMudanca.Operacao.Empresa.Id
                    ), DetachedCriteria.NewFromKeys(solicitacaoMudanca, solicitacaoMudancaKey));

                // The operation key is encrypted before it goes into the query string.
                var url = String.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}",
                                EncryptUtils.Encrypt(solicitacaoMudanca.Operacao.PrimaryKey));

                ControlUtils.ShowTabCadOperacao("parent." + TabId, null, "Anexar Arquivos", this.Page, url);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Processes the menu exibir anexos direct click event.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The direct click arguments.</param>
        private void menuExibirAnexos_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var solicitacaoMudancaKey = e.ExtraParams["solicitacaoId"];

                var solicitacaoMudanca = new SolicitacaoMudancaVO();
                solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudanca, ExpressionList.New<SolicitacaoMudancaVO>(
                        () => solicitacaoMudanca.Operacao.Id,
                        () => solicitacaoMudanca.Operacao.Empresa.Id
                    ), DetachedCriteria.NewFromKeys(solicitacaoMudanca, solicitacaoMudancaKey));

                // The upload-return page's repository entry supplies its Id for PageId. The tag is
                // an encrypted label built from the request's formatted Id.
                var uploadRetorno = Core.Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];

                var url = String.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}", 
                    EncryptUtils.Encrypt(solicitacaoMudanca.Operacao.PrimaryKey), uploadRetorno.Id,
                    EncryptUtils.Encrypt("solicitação de mudança " + FormaterUtils.FormatInteger(solicitacaoMudanca.Id)));

                ControlUtils.ShowTabCadOperacao("parent." + TabId, null, "Exibir Arquivos", this.Page, url);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        
        /// <summary>
        /// Processes the alterar estado menu direct click event.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The direct click arguments.</param>
        private void AlterarEstadoMenu_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The sender is the menu item that was clicked. Its Tag must hold a
                // SolicitacaoMudancaEstadoEnum, as it does for every item wired here; otherwise
                // the cast throws and the error is shown.
                var estado = (SolicitacaoMudancaEstadoEnum)((Component)sender).Tag;
                var mensagem = ((MenuItem)sender).CommandName;

                // These values go into hidden fields because the window's confirm button posts a
                // separate request. ConfirmarAlterarEstadoMenu_DirectClick reads them back from
                // there.
                hiddenEstado.Value = estado;
                hiddenMensagem.Value = mensagem;
                hiddenPrimaryKey.Value = e.ExtraParams["solicitacaoId"];

                // Clearing the window's fields first keeps the previous observation and forecast
                // from being reused for another request.
                ControlUtils.LimpaTodosOsCamposNoContainer(windowAlterarEstado);
                windowAlterarEstado.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);               
            }
        }

        /// <summary>
        /// Processes the confirmar alterar estado menu direct click event.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The direct click arguments.</param>
        private void ConfirmarAlterarEstadoMenu_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var solicitacaoMudanca = new SolicitacaoMudancaVO();
                // Loads the request named in hiddenPrimaryKey, with the fields needed by the
                // history record, the notification and the save below.
                solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudanca, ExpressionList.New<SolicitacaoMudancaVO>(
                                        () => solicitacaoMudanca.Id,
                                        () => solicitacaoMudanca.IsAtiva,
                                        () => solicitacaoMudanca.Projeto.Id,
                                        () => solicitacaoMudanca.Projeto.Nome,
                                        () => solicitacaoMudanca.PrioridadeOrdem,
                                        () => solicitacaoMudanca.Estado,
                                        () => solicitacaoMudanca.Operacao.Id,
                                        () => solicitacaoMudanca.Operacao.Empresa.Id
                                        ), DetachedCriteria.NewFromKeys(solicitacaoMudanca, FormaterUtils.FormatString(hiddenPrimaryKey.Value)));


                // The state and message come back as strings from the hidden fields set by
                // AlterarEstadoMenu_DirectClick.
                var estado = FormaterUtils.FormatString(hiddenEstado.Value).ToEnum<SolicitacaoMudancaEstadoEnum>();
                var mensagem = FormaterUtils.FormatString(hiddenMensagem.Value);
                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                // Combines the separate date and time fields into one forecast value. The HasValue
                // check below shows it can be empty.
                var dataHoraPrevisao = DateTimeUtils.CreateDateTime(txtDataPrevisao.GetDateTime(), txtHoraPrevisao.GetTime());
                var empresa = PageUtils.GetEmpresaLogada(this.Page);

                // The history entry is written first, with the new state, the observation text and
                // the forecast.
                SolicitacaoMudancaBusiness.SaveHistorico(empresa, solicitacaoMudanca, usuario, estado, txtObservacao.Text, dataHoraPrevisao);

                // Pendente and EmAnalise clear the priority order. The request then leaves the
                // ordered set, and InitSolicitacoes lists it with the requests whose
                // PrioridadeOrdem is null.
                if (estado == SolicitacaoMudancaEstadoEnum.Pendente || estado == SolicitacaoMudancaEstadoEnum.EmAnalise)
                {
                    solicitacaoMudanca.PrioridadeOrdem = null;
                }

                if (dataHoraPrevisao.HasValue)
                {
                    solicitacaoMudanca.DataUltimaPrevisao = dataHoraPrevisao;
                }

                // Only these columns are written by the single-operation save. ObservacaoRelease
                // is added for the two states that set it.
                var expressoes = ExpressionList.NewList<SolicitacaoMudancaVO>(
                        () => solicitacaoMudanca.Estado,
                        () => solicitacaoMudanca.IsModificada,
                        () => solicitacaoMudanca.PrioridadeOrdem,
                        () => solicitacaoMudanca.DataUltimaPrevisao
                    );

                // For Autorizada and Revisada, the observation is also stored as the release note.
                if (estado == SolicitacaoMudancaEstadoEnum.Autorizada || estado == SolicitacaoMudancaEstadoEnum.Revisada)
                {
                    solicitacaoMudanca.ObservacaoRelease = txtObservacao.Text;
                    expressoes.Add(() => solicitacaoMudanca.ObservacaoRelease);
                }

                solicitacaoMudanca.Estado = estado;
                solicitacaoMudanca.IsModificada = true;
                EntityUtils.SaveSingleOperation(solicitacaoMudanca, expressoes.ToArray());

                // The logged user is filled with Nome for the notification. The user variable is
                // replaced by this filled entity.
                usuario = new UsuarioVO();
                usuario = EntityUtils.FillEntity(PageUtils.GetUsuarioLogado(this.Page), ExpressionList.New<UsuarioVO>(
                        () => usuario.Nome
                    ));

                SolicitacaoMudancaBusiness.NotificarUsuariosEstado(usuario, solicitacaoMudanca, (int)EmailTarefaEnum.ImediatoSolicitacaoMudanca);

                // The window is hidden and the portal rebuilt so the portlet titles show the new
                // state before the success message appears.
                windowAlterarEstado.Hide();
                AtualizarPortal();
                ControlUtils.ShowMessageBox(mensagem);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Processes the menu editar direct click event.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The direct click arguments.</param>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Editar and Detalhar open the same operation page and differ only in
                // OperacaoTipo. The tab title uses only the numeric characters of the key.
                var pageSolicitacaoMudanca = Core.Repository.Paginas["~/Operacoes/Dev/FrmSolicitacaoMudancaOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao("parent." + TabId, null, "Solicitação Mudança - " + e.ExtraParams["solicitacaoId"].OnlyNumericChars(), this.Page,
                    String.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}", pageSolicitacaoMudanca.Url, EncryptUtils.Encrypt(e.ExtraParams["solicitacaoId"]), EncryptUtils.Encrypt(((int)OperacaoTipoEnum.Editar).ToInteger().FormatInteger()), TabId));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Processes the menu detalhar direct click event.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The direct click arguments.</param>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var pageSolicitacaoMudanca = Core.Repository.Paginas["~/Operacoes/Dev/FrmSolicitacaoMudancaOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao("parent." + TabId, null, "Solicitação Mudança - " + e.ExtraParams["solicitacaoId"].OnlyNumericChars(), this.Page,
                    String.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}", pageSolicitacaoMudanca.Url, EncryptUtils.Encrypt(e.ExtraParams["solicitacaoId"]), EncryptUtils.Encrypt(((int)OperacaoTipoEnum.Detalhar).ToInteger().FormatInteger()), TabId));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Atualiza portal no portlet.
        /// </summary>
        public void AtualizarPortal()
        {
            try
            {
                // Removes every portlet and rebuilds them from the database, which also rewrites
                // the hidden priority list and discards any unsaved drags.
                PortalColumn1.RemoveAll();
                InitSolicitacoes();
            }
            catch
            {
                throw;
            }
        }

        private void btnAtualizar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                AtualizarPortal();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #endregion

        #region Métodos de suporte
        /// <summary>
        /// Builds the portlets in two passes. The first follows the project's latest saved priority
        /// snapshot. The second adds the requests that have no priority order and are not already
        /// in the snapshot. One running index numbers both passes.
        /// </summary>
        private void InitSolicitacoes()
        {
            var usuario = new UsuarioVO();
            usuario = EntityUtils.GetEntityByCriteria(usuario, ExpressionList.New<UsuarioVO>(() => usuario.Id), DetachedCriteria.New(() => usuario.Id == PageUtils.GetUsuarioLogado(this.Page).Id));

            var projeto = new ProjetoVO();
            // Only the project's Id is needed, for the criteria below.
            projeto = txtProjeto.GetEntity<ProjetoVO>(ExpressionList.New<ProjetoVO>(() => projeto.Id));

            var solicitacaoMudancaAlteracaoPrioridade = new SolicitacaoMudancaAlteracaoPrioridadeVO();
            // Takes the project's newest priority change by Id, descending, limited to one row.
            // With none, the id stays 0 and the snapshot query matches on alteration Id 0.
            solicitacaoMudancaAlteracaoPrioridade = EntityUtils.GetAll(solicitacaoMudancaAlteracaoPrioridade, ExpressionList.New<SolicitacaoMudancaAlteracaoPrioridadeVO>(() => solicitacaoMudancaAlteracaoPrioridade.Id),
                DetachedCriteria.New(() => solicitacaoMudancaAlteracaoPrioridade.Projeto.Id == projeto.Id), OrderByDesc.New(() => solicitacaoMudancaAlteracaoPrioridade.Id), 1).FirstOrDefault();
            double solicitacaoMudancaAlteracaoPrioridadeId = 0;
            if (solicitacaoMudancaAlteracaoPrioridade != null)
            {
                solicitacaoMudancaAlteracaoPrioridadeId = solicitacaoMudancaAlteracaoPrioridade.Id.ToDouble();
            }

            var solicitacaoEstado = cmbEstado.GetValue<SolicitacaoMudancaEstadoEnum>();
            var solicitacaoTipo = cmbTipo.GetValue<SolicitacaoMudancaTipoEnum>();

            var solicitacaoMudancaPrioridadeVO = new SolicitacaoMudancaPrioridadeVO();
            // Snapshot rows are ordered by their new position, then by request Id. They are
            // filtered by alteration, active request, project and type, combined with an Or on the
            // selected state or EmAnalise. ToDictionary keys them by request primary key and
            // throws if one request appears twice.
            var dtSolicitacaoMudancaPrioridade = EntityUtils.GetAll(solicitacaoMudancaPrioridadeVO, OrderByList.NewArray(() => solicitacaoMudancaPrioridadeVO.PrioridadeOrdemNova, () => solicitacaoMudancaPrioridadeVO.Solicitacao.Id), ExpressionList.New<SolicitacaoMudancaPrioridadeVO>(
                () => solicitacaoMudancaPrioridadeVO.Solicitacao.Id,
                () => solicitacaoMudancaPrioridadeVO.Solicitacao.Estado,
                () => solicitacaoMudancaPrioridadeVO.Solicitacao.Prioridade,
                () => solicitacaoMudancaPrioridadeVO.Solicitacao.Observacao
                ), DetachedCriteria.NewAnd(
                    () => solicitacaoMudancaPrioridadeVO.SolicitacaoMudancaAlteracaoPrioridade.Id == solicitacaoMudancaAlteracaoPrioridadeId,
                    () => solicitacaoMudancaPrioridadeVO.Solicitacao.IsAtiva == true,
                    () => solicitacaoMudancaPrioridadeVO.SolicitacaoMudancaAlteracaoPrioridade.Projeto.Id == projeto.Id,
                    () => solicitacaoMudancaPrioridadeVO.Solicitacao.Tipo == solicitacaoTipo)
                .Or(() => solicitacaoMudancaPrioridadeVO.Solicitacao.Estado == solicitacaoEstado, () => solicitacaoMudancaPrioridadeVO.Solicitacao.Estado == SolicitacaoMudancaEstadoEnum.EmAnalise)).ToDictionary(x => x.Solicitacao.PrimaryKey);

            var solicitacaoMudancaVO = new SolicitacaoMudancaVO();
            // Requests with no priority order come newest Id first, under the same type and state
            // filters as the snapshot.
            var dt = EntityUtils.GetAll(solicitacaoMudancaVO, OrderByDescList.NewArray(() => solicitacaoMudancaVO.Id), ExpressionList.New<SolicitacaoMudancaVO>(
                () => solicitacaoMudancaVO.Id,
                () => solicitacaoMudancaVO.Estado,
                () => solicitacaoMudancaVO.Prioridade,
                () => solicitacaoMudancaVO.Observacao
                ), DetachedCriteria.NewAnd(
                    () => solicitacaoMudancaVO.PrioridadeOrdem == null,
                    () => solicitacaoMudancaVO.IsAtiva == true,
                    () => solicitacaoMudancaVO.Projeto.Id == projeto.Id,
                    () => solicitacaoMudancaVO.Tipo == solicitacaoTipo)
                .Or(() => solicitacaoMudancaVO.Estado == solicitacaoEstado, () => solicitacaoMudancaVO.Estado == SolicitacaoMudancaEstadoEnum.EmAnalise));

            var index = 0;
            var solicitacoes = new List<SolicitacaoPortletData>();
            // The index continues across both loops. For example, three snapshot entries get
            // positions 0 to 2, and the first unordered request gets 3.
            foreach (var item in dtSolicitacaoMudancaPrioridade)
            {
                AdicionarPortlet(solicitacoes, item.Value.Solicitacao, ref index);
            }

            foreach (var item in dt)
            {
                // Skips requests already shown from the snapshot so no request gets two portlets.
                if (!dtSolicitacaoMudancaPrioridade.ContainsKey(item.PrimaryKey))
                {
                    AdicionarPortlet(solicitacoes, item, ref index);
                }
            }

            // On a postback the portlets were added after the initial render, so the column must
            // be laid out again.
            if (IsPostBack)
            {
                PortalColumn1.DoLayout();
            }

            // The list is written in the same order the portlets were created, keeping list index
            // and positionLast aligned.
            hiddenPrioridade.StatelessValue = JsonSerializer.Serialize<List<SolicitacaoPortletData>>(solicitacoes);
        }

        /// <summary>
        /// Adiciona portlet to the target list.
        /// </summary>
        /// <param name="solicitacoes">The Solicitações value.</param>
        /// <param name="solicitacaoMudanca">The Solicitação Mudança value.</param>
        /// <param name="index">The index value.</param>
        protected void AdicionarPortlet(List<SolicitacaoPortletData> solicitacoes, SolicitacaoMudancaVO solicitacaoMudanca, ref int index)
        {
            // The portlet ID comes from the request Id. The title shows the Id and the state's
            // description in upper case.
            var portlet = new Portlet()
            {
                ID = "portlet_" + solicitacaoMudanca.Id.FormatInteger(),
                Title = "Solicitação - " + solicitacaoMudanca.Id.FormatInteger() + " - " + solicitacaoMudanca.Estado.Description().ToUpper(),
                Border = true,
                ContextMenuID = portalContextMenu.ID
            };

            var label = new PLabel()
            {
                Text = solicitacaoMudanca.Observacao,
            };

            // Urgente takes precedence, so an urgent request in analysis shows only the
            // exclamation icon.
            if (solicitacaoMudanca.Prioridade == SolicitacaoMudancaPrioridadeEnum.Urgente)
            {
                label.Icon = Icon.Exclamation;
            }
            else if (solicitacaoMudanca.Estado == SolicitacaoMudancaEstadoEnum.EmAnalise)
            {
                label.Icon = Icon.Clock;
            }

            // The portlet joins the column before its client properties are set. positionLast
            // takes the current index and then increments the caller's counter through ref.
            PortalColumn1.Items.Add(portlet);
            portlet.Set("solicitacaoId", solicitacaoMudanca.PrimaryKey);
            portlet.Set("panelId", portlet.ClientID);
            portlet.Set("positionLast", index++);
            portlet.ContentControls.Add(label);

            // On a postback the portlet must be rendered explicitly. Both branches register the
            // same contextmenu script, which stores the clicked portlet as the menu's parentPanel
            // for the menu items to read.
            if (IsPostBack)
            {
                portlet.Render();
                ControlUtils.Call("if (" + portlet.ClientID + " != undefined) { " + portlet.ClientID + @".el.on('contextmenu', function (e, t) {
                    var parentPanel = Ext.getCmp(this.id);
                    var menu = Ext.menu.MenuMgr.get(parentPanel.contextMenuId);
                    menu.parentPanel = parentPanel;
                }); }");
            }
            else
            {
                ControlUtils.Call("if (" + portlet.ClientID + " != undefined) { " + portlet.ClientID + @".el.on('contextmenu', function (e, t) {
                    var parentPanel = Ext.getCmp(this.id);
                    var menu = Ext.menu.MenuMgr.get(parentPanel.contextMenuId);
                    menu.parentPanel = parentPanel;
                }); }");
            }

            // Each entry starts unmanipulated. solicitacaoPortlet_Drop sets IsManipulada on the
            // entries the user drags.
            solicitacoes.Add(new SolicitacaoPortletData()
            {
                PrimaryKey = solicitacaoMudanca.PrimaryKey,
                PanelId = portlet.ClientID,
                IsManipulada = false
            });
        }
        #endregion

        #region Metodos de Comando
        /// <summary>
        /// Saves the order held in the hidden list as a new priority-change record for the project.
        /// All writes happen in one transaction.
        /// </summary>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // If the user cancelled the confirm dialog, the handler returns without a message.
                if (e.ExtraParams["confirmacao"] != "true")
                {
                    return;
                }

                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        // The header record stores the user, the date, the time and the combined
                        // date-time, all taken from DateTime.Now.
                        var solicitacaoMudancaAlteracaoPrioridade = new SolicitacaoMudancaAlteracaoPrioridadeVO();
                        solicitacaoMudancaAlteracaoPrioridade.Usuario = usuario;
                        solicitacaoMudancaAlteracaoPrioridade.Data = DateTime.Now;
                        solicitacaoMudancaAlteracaoPrioridade.Hora = DateTime.Now.TimeOfDay;
                        solicitacaoMudancaAlteracaoPrioridade.DataHora = DateTime.Now;
                        var projeto = new ProjetoVO();
                        // The project comes from the filter field and is filled with Id and Nome
                        // before it is attached to the header.
                        ProjetoPrimaryKey = txtProjeto.GetEntity<ProjetoVO>(ExpressionList.New<ProjetoVO>(() => projeto.Id)).PrimaryKey;
                        projeto.SetPrimaryKey(ProjetoPrimaryKey);
                        projeto = EntityUtils.FillEntity(projeto, ExpressionList.New<ProjetoVO>(() => projeto.Id, () => projeto.Nome));
                        solicitacaoMudancaAlteracaoPrioridade.Projeto = projeto;
                        entityManager.Save(solicitacaoMudancaAlteracaoPrioridade);

                        var solicitacaoMudancaParaEmail = new SolicitacaoMudancaVO();
                        solicitacaoMudancaParaEmail.PrioridadeOrdem = null;
                        // Every request of the project is first set to the null PrioridadeOrdem of
                        // the template entity. Requests missing from the list therefore end with
                        // no order.
                        var updateCommand = UpdateCommand.Update(entityManager, solicitacaoMudancaParaEmail, true).Set(() => solicitacaoMudancaParaEmail.PrioridadeOrdem).Where(DetachedCriteria.New(() => solicitacaoMudancaParaEmail.Projeto.Id == projeto.Id));
                        updateCommand.Execute();

                        var index = 0;
                        // Each listed request gets its list position as its new order. For
                        // example, three entries get 0, 1 and 2, written both to a priority row
                        // linked to the header and to the request itself.
                        var solicitacoes = GetPrioridadeList();
                        foreach (var item in solicitacoes)
                        {
                            var solicitacaoMudanca = new SolicitacaoMudancaVO();
                            solicitacaoMudanca = EntityUtils.GetEntityByCriteria(entityManager, solicitacaoMudanca, ExpressionList.New<SolicitacaoMudancaVO>(
                                () => solicitacaoMudanca.Id,
                                () => solicitacaoMudanca.PrioridadeOrdem
                                ), DetachedCriteria.NewFromKeys(solicitacaoMudanca, item.PrimaryKey));

                            var solicitacaoMudancaPrioridade = new SolicitacaoMudancaPrioridadeVO();
                            solicitacaoMudancaPrioridade.Solicitacao = solicitacaoMudanca;
                            solicitacaoMudancaPrioridade.SolicitacaoMudancaAlteracaoPrioridade = solicitacaoMudancaAlteracaoPrioridade;
                            solicitacaoMudancaPrioridade.PrioridadeOrdemAnterior = solicitacaoMudanca.PrioridadeOrdem;
                            solicitacaoMudancaPrioridade.PrioridadeOrdemNova = index++;
                            // Records whether this request was dragged since the list was built.
                            solicitacaoMudancaPrioridade.IsManipulada = item.IsManipulada;
                            entityManager.Save(solicitacaoMudancaPrioridade);

                            solicitacaoMudanca.PrioridadeOrdem = solicitacaoMudancaPrioridade.PrioridadeOrdemNova;
                            solicitacaoMudanca.IsModificada = true;
                            entityManager.Save(solicitacaoMudanca, ExpressionList.New<SolicitacaoMudancaVO>(() => solicitacaoMudanca.PrioridadeOrdem, () => solicitacaoMudanca.IsModificada));
                        }

                        usuario = new UsuarioVO();
                        usuario = EntityUtils.FillEntity(PageUtils.GetUsuarioLogado(this.Page), ExpressionList.New<UsuarioVO>(
                                () => usuario.Nome
                            ));

                        // The notification uses the same entity manager, so it runs inside the
                        // transaction before the commit.
                        SolicitacaoMudancaBusiness.NotificarUsuariosPrioridade(entityManager, usuario, solicitacaoMudancaAlteracaoPrioridade.Projeto, (int)EmailTarefaEnum.ImediatoSolicitacaoMudanca);

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // Any failure undoes the header, the reset and every row. Rethrowing lets
                        // the outer catch show the error instead of the success message.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                ControlUtils.ShowMessageBox("Prioridades alteradas com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Processes the solicitação portlet drop event.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The drop arguments.</param>
        private void solicitacaoPortlet_Drop(object sender, DirectEventArgs e)
        {
            try
            {
                // Moves the dragged item within the hidden list. For example, with [A,B,C,D] and D
                // dropped from positionLast 3 to position 1, RemoveAt gives [A,B,C] and Insert
                // gives [A,D,B,C]. An out-of-range positionLast throws and its message is shown.
                int position = e.ExtraParams["position"].ToInteger();
                int positionLast = e.ExtraParams["positionLast"].ToInteger();

                var itens = GetPrioridadeList();
                var item = itens[positionLast];
                item.IsManipulada = true;
                itens.RemoveAt(positionLast);
                itens.Insert(position, item);

                // The reordered list replaces the hidden value, so the next drop and
                // btnConfirmar_Click see the new order.
                hiddenPrioridade.Value = JsonSerializer.Serialize<List<SolicitacaoPortletData>>(itens);

                var i = 0;
                // Every panel's positionLast is renumbered 0, 1, 2 and so on, so each panel's
                // value matches its new index for the next drag.
                foreach (var itemJson in itens)
                {
                    ControlUtils.Call(String.Format("{0}.positionLast = {1};", itemJson.PanelId, i++));
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #endregion
    }
}
