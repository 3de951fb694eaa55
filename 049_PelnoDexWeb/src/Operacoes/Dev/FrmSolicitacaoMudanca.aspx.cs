/*
 * Serves a grid of change requests (SolicitacaoMudancaVO) whose action menu depends on the logged
 * user's developer preferences, and limits the rows to projects the user belongs to. OnInit builds
 * the menu on every request and wires the confirm and cancel buttons of two modal windows.
 * Page_Load hooks the grid's setup, filter and criteria events. A state change takes two steps: a
 * state menu item stores its target state and message in hidden fields and opens
 * windowAlterarEstado, then the confirm button reloads the selected row, checks permission again,
 * records history, saves the chosen fields and queues notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Business.Operacoes.Dev;
using PelnoDex.Business.Preferencias.Usuario.Dev;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Dev;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Core;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Dev {
    /// <summary>
    /// Frm Solicitacao Mudanca Frm.
    /// </summary>
    public partial class FrmSolicitacaoMudanca :WPGenerica {

        /// <summary>
        /// Builds the action menu on every request, so each item and its server click handler exist
        /// again when a click posts back. Items are added in code order, and an item whose
        /// permission is false is never created.
        /// </summary>
        protected override void OnInit(EventArgs e) {

            base.OnInit(e);

            // The logged user is read once and reused for every permission query below, each of
            // which also takes the logged company.
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

            //Verifica se o usuário tem permissão para incluir solicitação de mudança
            bool permissaoIncluirSolicitacaoMudanca = PreferenciaUsuarioDeveloperBusiness.IsIncluirSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            // These flags only decide which menu items exist. Each confirm handler checks the
            // matching permission again before it writes anything, so hiding an item is not the
            // only guard.
            bool permissaoEditarSolicitacaoMudanca = PreferenciaUsuarioDeveloperBusiness.IsEditarSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            bool permissaoAtenderSolicitacaoMudanca = PreferenciaUsuarioDeveloperBusiness.IsAtenderSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            bool permissaoAutorizarSolicitacaoMudanca = PreferenciaUsuarioDeveloperBusiness.IsAutorizarSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            bool permissaoEditarTarefa = PreferenciaUsuarioDeveloperBusiness.IsEditarTarefa(PageUtils.GetEmpresaLogada(Page), usuario);


            // Incluir opens a new tab and needs no selected row.
            if (permissaoIncluirSolicitacaoMudanca) {
                var menuIncluir = new MenuItem() {
                    ID = "menuIncluir",
                    Text = "Incluir",
                    IconCls="css-class-btnIncluir",
                };
                menuIncluir.DirectEvents.Click.Event += menuIncluir_DirectClick;
                consulta.AddMenuItemAcoes(menuIncluir);
            }
            if (permissaoEditarSolicitacaoMudanca) {
                var menuEditar = new MenuItem() {
                    ID = "menuEditar",
                    Text = "Editar",
                    IconCls="css-class-btnEditar",
                };
                menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
                consulta.AddMenuItemAcoes(menuEditar);
            }

            // Detalhar is added for every user who reaches this page, with no permission check.
            var menuDetalhar = new MenuItem() {
                ID = "menuDetalhar",
                Text = "Detalhar",
                IconCls="css-class-btnDetalhar",
            };
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(menuDetalhar);

            // The atender permission controls this block and also the two later blocks. The same
            // flag is tested three times so the menu keeps this order of items.
            if (permissaoAtenderSolicitacaoMudanca) {
                // Every state item follows the same pattern. Tag holds the target state that
                // AlterarEstadoMenu_DirectClick casts back to the enum, and CommandName holds the
                // message it copies into hiddenMensagem. A new state item needs both values, or
                // the cast in the handler fails.
                var menuPendente = new MenuItem() {
                    ID = "menuPendente",
                    Text = "Pendente",
                    IconCls="css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.Pendente,
                    CommandName = "Solicitação pendente."
                };
                menuPendente.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuPendente);
            }

            // Autorizada is the only state guarded by the authorize permission, matching the
            // Autorizada case in IsEstadoPermitido.
            if (permissaoAutorizarSolicitacaoMudanca) {

                var menuAutorizar = new MenuItem() {
                    ID = "menuAutorizar",
                    Text = "Autorizar",
                    IconCls = "css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.Autorizada,
                    CommandName = "Solicitação autorizada."
                };
                menuAutorizar.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuAutorizar);
                
            }

            // The edit-task permission opens the analysis and development states and Rejeitado.
            // IsEstadoPermitido groups these four states under the same permission.
            if (permissaoEditarTarefa) {

                var menuAnalisar = new MenuItem() {
                    ID = "menuAnalisar",
                    Text = "Analisar",
                    IconCls="css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.EmAnalise,
                    CommandName = "Solicitação em análise."
                };
                menuAnalisar.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuAnalisar);

                var menuDesenvolvimento = new MenuItem() {
                    ID = "menuDesenvolvimento",
                    Text = "Desenvolvimento",
                    IconCls="css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.EmDesenvolvimento,
                    CommandName = "Solicitação em desenvolvimento."
                };
                menuDesenvolvimento.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuDesenvolvimento);

                var menuDesenvolvida = new MenuItem() {
                    ID = "menuDesenvolvida",
                    Text = "Desenvolvida",
                    IconCls = "css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.Desenvolvida,
                    CommandName = "Solicitação desenvolvida."
                };
                menuDesenvolvida.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuDesenvolvida);

                var menuRejeitar = new MenuItem() {
                    ID = "menuRejeitar",
                    Text = "Rejeitar",
                    IconCls = "css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.Rejeitado,
                    CommandName = "Solicitação rejeitada."
                };
                menuRejeitar.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuRejeitar);
            }

            // The review and failure states belong to the atender permission, the same group
            // IsEstadoPermitido checks for them.
            if (permissaoAtenderSolicitacaoMudanca) {
                var menuEnviadaRevisao = new MenuItem() {
                    ID = "menuEnviadaRevisao",
                    Text = "Enviar para Revisão",
                    IconCls="css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.EnviadaRevisao,
                    CommandName = "Solicitação enviada para revisão."
                };
                menuEnviadaRevisao.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuEnviadaRevisao);

                var menuRevisar = new MenuItem() {
                    ID = "menuRevisar",
                    Text = "Revisar",
                    IconCls="css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.EmRevisao,
                    CommandName = "Solicitação em revisão."
                };
                menuRevisar.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuRevisar);

                var menuRevisada = new MenuItem() {
                    ID = "menuRevisada",
                    Text = "Revisada",
                    IconCls = "css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.Revisada,
                    CommandName = "Solicitação revisada."
                };
                menuRevisada.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuRevisada);

                var menuFalha = new MenuItem() {
                    ID = "menuFalha",
                    Text = "Falha",
                    IconCls = "css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.Falha,
                    CommandName = "Solicitação falhou."
                };
                menuFalha.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuFalha);
            }

            // Cancel and the two conclude states go through the state-change window. Finalizar and
            // Prioridade have their own handlers and carry no Tag.
            if (permissaoAtenderSolicitacaoMudanca) {

                var menuCancelada = new MenuItem() {
                    ID = "menuCancelar",
                    Text = "Cancelar",
                    IconCls = "css-class-btnCancelar",
                    Tag = SolicitacaoMudancaEstadoEnum.Cancelado,
                    CommandName = "Solicitação cancelada."
                };
                menuCancelada.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuCancelada);

                var menuConcluirObs = new MenuItem() {
                    ID = "menuConcluirObs",
                    Text = "Concluir com Observação",
                    IconCls="css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.ConcluidaObservacao,
                    CommandName = "Solicitação concluída com observação."
                };
                menuConcluirObs.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuConcluirObs);


                var menuConcluir = new MenuItem() {
                    ID = "menuConcluir",
                    Text = "Concluir",
                    IconCls="css-class-btnEditar",
                    Tag = SolicitacaoMudancaEstadoEnum.Concluido,
                    CommandName = "Solicitação concluída."
                };
                menuConcluir.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuConcluir);


                // Finalizar does not change Estado. It opens windowFinalizar, and
                // ConfirmarFinalizar_DirectClick marks the request inactive.
                var menuFinalizar = new MenuItem() {
                    ID = "menuFinalizar",
                    Text = "Finalizar",
                    IconCls="css-class-btnEditar",
                };
                menuFinalizar.DirectEvents.Click.Event += menuFinalizar_DirectClick;
                consulta.AddMenuItemAcoes(menuFinalizar);

                // Prioridade opens a separate page in the parent tab container, using the TabId
                // read in Page_Load.
                var menuMudarPrioridade = new MenuItem() {
                    ID = "menuPrioridade",
                    Text = "Prioridade",
                    IconCls="css-class-btnEditar",
                };
                menuMudarPrioridade.DirectEvents.Click.Event += menuPrioridade_DirectClick;
                consulta.AddMenuItemAcoes(menuMudarPrioridade);
            }

            // The attach permission is queried inline, unlike the flags above.
            if (PreferenciaUsuarioDeveloperBusiness.IsAnexarArquivoSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario)) {

                MenuItem menuAnexar = new MenuItem() {
                    ID = "menuAnexar",
                    Text = "Anexar Arquivo",
                    IconCls = "css-class-icon-anexar",
                };
                menuAnexar.DirectEvents.Click.Event += menuAnexar_DirectClick;
                consulta.AddMenuItemAcoes(menuAnexar);
            }

            // Viewing attachments uses PMenuItem and is always added, so any user can list files
            // even without permission to attach.
            PMenuItem menuAnexos = new PMenuItem()
            {
                ID = "menuExibirAnexos",
                Text = "Exibir Arquivos",
                IconCls = "css-class-icon-exibir-anexo",
            };
            menuAnexos.DirectEvents.Click.Event += menuExibirAnexos_DirectClick;
            consulta.AddMenuItemAcoes(menuAnexos);

            // The confirm buttons post to the server through DirectEvents. The cancel buttons only
            // add a client-side hide handler, so cancelling makes no server call and discards what
            // was typed.
            btnConfirmarAlterarEstado.DirectEvents.Click.Event += ConfirmarAlterarEstadoMenu_DirectClick;
            btnCancelarAlterarEstado.Listeners.Click.Handler += ExtHelper.Hide(this.windowAlterarEstado);

            btnConfirmarFinalizar.DirectEvents.Click.Event += ConfirmarFinalizar_DirectClick;
            btnCancelarFinalizar.Listeners.Click.Handler += ExtHelper.Hide(this.windowFinalizar);
        }

        /// <summary>
        /// Opens a tab listing the files attached to the selected request's Operacao.
        /// </summary>
        private void menuExibirAnexos_DirectClick(object sender, DirectEventArgs e) {

            try {

                RowSelectionModel rowSelections = this.consulta.GridPanel.RowSelecionModel;

                // This handler checks SelectedRows.Count, while most others check SelectedIndex <
                // 0. Both stop the click when no row is selected.
                if (rowSelections.SelectedRows.Count < 1) {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The new instance gives the expression list and the key criteria a typed target.
                // The variable is then replaced by the entity loaded for the grid's selected key,
                // with only Operacao filled.
                var solicitacaoMudanca = new SolicitacaoMudancaVO();
                solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudanca, ExpressionList.New(
                    () => solicitacaoMudanca.Operacao
                ), DetachedCriteria.NewFromKeys(solicitacaoMudanca, this.consulta.GetSelectedId));

                // The upload-return page is looked up in the page repository only to pass its Id
                // as PageId.
                var pageAnexo = Core.Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];

                // The operation key and the tag text are encrypted before they go into the query
                // string. The tag is the literal "solicitação de mudança " followed by the
                // formatted request Id; for Id 15 the text encrypted is that phrase ending in the
                // formatted 15.
                string operacaoURL = string.Format(
                    "~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}",
                    EncryptUtils.Encrypt(solicitacaoMudanca.Operacao.PrimaryKey),
                    pageAnexo.Id,
                    EncryptUtils.Encrypt("solicitação de mudança " + FormaterUtils.FormatInteger(solicitacaoMudanca.Id)));

                // The final true argument is passed on to ShowTabCadOperacao along with the
                // consulta tab panel's client id, the tab title, this page and the URL.
                ControlUtils.ShowTabCadOperacao(
                    this.consulta.TabPanel.ClientID,
                    null,
                    "Exibir Arquivos",
                    this.Page,
                    operacaoURL,
                    true);

            } catch (Exception ex) {
                // Errors show only the exception message as an application error. The state-change
                // handlers pass the whole exception to ShowMessageBox instead.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the upload page for the selected request's Operacao. Unlike the file list, the URL
        /// carries only the encrypted operation key, with no PageId or tag.
        /// </summary>
        private void menuAnexar_DirectClick(object sender, DirectEventArgs e) {

            try {

                RowSelectionModel rowSelections = this.consulta.GridPanel.RowSelecionModel;

                if (rowSelections.SelectedRows.Count < 1) {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var solicitacaoMudanca = new SolicitacaoMudancaVO();
                solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudanca, ExpressionList.New(
                    () => solicitacaoMudanca.Operacao
                ), DetachedCriteria.NewFromKeys(solicitacaoMudanca, this.consulta.GetSelectedId));



                string operacaoURL = string.Format(
                    "~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}",
                    EncryptUtils.Encrypt(solicitacaoMudanca.Operacao.PrimaryKey));

                ControlUtils.ShowTabCadOperacao(
                    this.consulta.TabPanel.ClientID,
                    null,
                    "Anexar Docs e Imagens",
                    this.Page, 
                    operacaoURL,
                    true);

            } catch (Exception ex) {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// First step of a state change. Nothing is saved here; the target state and message go
        /// into hidden fields that ConfirmarAlterarEstadoMenu_DirectClick reads when the window is
        /// confirmed.
        /// </summary>
        private void AlterarEstadoMenu_DirectClick(object sender, DirectEventArgs e) {

            try {
                RowSelectionModel rowSelections = this.consulta.GridPanel.RowSelecionModel;

                // SelectedIndex is negative when no row is selected. The selection is checked
                // again on confirm, because it can change while the window is open.
                if (rowSelections.SelectedIndex < 0) {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                // Valid only for items created with a SolicitacaoMudancaEstadoEnum Tag. An item
                // without one would fail this cast and reach the catch below.
                var estado = (SolicitacaoMudancaEstadoEnum) ((MenuItem) sender).Tag;
                var mensagem = ((MenuItem)sender).CommandName;

                // The hidden fields are the only state shared between this click and the confirm
                // click. The value written here comes back as a string and is converted back to
                // the enum on confirm.
                hiddenEstado.Value = estado;
                hiddenMensagem.Value = mensagem;

                // Fields are cleared before the window is shown, so observation and forecast
                // values from an earlier change do not carry into this one.
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowAlterarEstado);
                this.windowAlterarEstado.Show();

            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Second step of a state change. It reloads the row, checks permission for the requested
        /// state, records history, saves only the listed fields, notifies users and refreshes the
        /// grid. Any exception stops the remaining steps and is shown as a message.
        /// </summary>
        private void ConfirmarAlterarEstadoMenu_DirectClick(object sender, DirectEventArgs e) {

            try {
                RowSelectionModel rowSelections = this.consulta.GridPanel.RowSelecionModel;

                if (rowSelections.SelectedIndex < 0) {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var solicitacaoMudanca = new SolicitacaoMudancaVO();
                // PrioridadeOrdem and DataUltimaPrevisao are loaded because they are written back
                // below. The loaded value is saved again when these handlers do not change it.
                // Projeto, Operacao and the flags are loaded for the history and notification
                // calls.
                solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudanca, ExpressionList.New(
                    () => solicitacaoMudanca.Id,
                    () => solicitacaoMudanca.IsAtiva,
                    () => solicitacaoMudanca.Projeto.Id,
                    () => solicitacaoMudanca.Projeto.Nome,
                    () => solicitacaoMudanca.PrioridadeOrdem,
                    () => solicitacaoMudanca.Estado,
                    () => solicitacaoMudanca.Operacao.Id,
                    () => solicitacaoMudanca.Operacao.Empresa.Id,
                    () => solicitacaoMudanca.DataUltimaPrevisao
                ), DetachedCriteria.NewFromKeys(solicitacaoMudanca, this.consulta.GetSelectedId));
                // The hidden value is formatted to a string and parsed back to the enum set by the
                // clicked menu item.
                var estado = ConvertibleUtils.ToEnum<SolicitacaoMudancaEstadoEnum>(FormaterUtils.FormatString(this.hiddenEstado.Value));
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                // The state is checked again on the server with IsEstadoPermitido, so the value
                // the hidden field returns cannot apply a state the user's preferences do not
                // allow.
                if (!IsEstadoPermitido(usuario, estado)) {
                    ControlUtils.ShowMessageBox("Usuário sem permissão para alterar a solicitação para este estado.");
                    return;
                }

                // Date and time from the window are combined into a nullable value. It is left
                // without a value when no forecast was entered, as the HasValue check below
                // assumes.
                var dataHoraPrevisao = DateTimeUtils.CreateDateTime(this.txtDataPrevisao.GetDateTime(), this.txtHoraPrevisao.GetTime());

                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);
                // History is saved before Estado is assigned, so the entity passed here still
                // holds the state loaded from the database, while the new state is passed
                // separately.
                SolicitacaoMudancaBusiness.SaveHistorico(empresaLogada, solicitacaoMudanca, usuario, estado, this.txtObservacao.Text, dataHoraPrevisao);
                // Moving to Pendente or Falha clears the priority order. Because PrioridadeOrdem
                // is in the saved fields, null is written, and the request loses its place in the
                // priority list.
                if(estado == SolicitacaoMudancaEstadoEnum.Pendente || estado == SolicitacaoMudancaEstadoEnum.Falha) {
                    solicitacaoMudanca.PrioridadeOrdem = null;
                }
                // A forecast replaces DataUltimaPrevisao only when one was entered. Otherwise the
                // loaded value is saved unchanged.
                if (dataHoraPrevisao.HasValue) {
                    solicitacaoMudanca.DataUltimaPrevisao = dataHoraPrevisao;
                }
                // Only these properties are written. Other loaded properties, such as IsAtiva,
                // keep their stored values.
                List<Expression<Func<object>>> campos = ExpressionList.NewList(
                    () => solicitacaoMudanca.Estado,
                    () => solicitacaoMudanca.IsModificada,
                    () => solicitacaoMudanca.PrioridadeOrdem,
                    () => solicitacaoMudanca.DataUltimaPrevisao
                );
                // Concluding, with or without observation, also copies the window's observation
                // text into ObservacaoRelease and adds that field to the save. Other states leave
                // ObservacaoRelease untouched.
                if (estado == SolicitacaoMudancaEstadoEnum.Concluido || estado == SolicitacaoMudancaEstadoEnum.ConcluidaObservacao) {
                    solicitacaoMudanca.ObservacaoRelease = this.txtObservacao.Text;
                    campos.Add(() => solicitacaoMudanca.ObservacaoRelease);
                }
                // Estado and IsModificada are assigned after the history call and just before the
                // save that includes them.
                solicitacaoMudanca.Estado = estado;
                solicitacaoMudanca.IsModificada = true;

                // The field list is turned into an array and only those properties are saved, in
                // one operation.
                EntityUtils.SaveSingleOperation(solicitacaoMudanca, campos.ToArray());

                //Rotina para enviar o e-mail para os usuários do projeto
                usuario = new UsuarioVO();
                // The variable is reused. The new instance only gives the expression a target,
                // then the logged user is filled with Nome for NotificarUsuariosEstado, which runs
                // next with the saved request and the numeric argument 357.
                usuario = EntityUtils.FillEntity(PageUtils.GetUsuarioLogado(this.Page), ExpressionList.New(
                    () => usuario.Nome
                ));

                //Enfileira email
                SolicitacaoMudancaBusiness.NotificarUsuariosEstado(usuario, solicitacaoMudanca, 357);

                // The window is hidden and the grid reloaded only after the save and the
                // notification call return. A failure leaves the window open with its values.
                this.windowAlterarEstado.Hide();
                this.consulta.ReloadGrid();
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Maps a target state to the preference that allows it, using the same grouping that
        /// decides which menu items OnInit creates. Each call queries the preference for the logged
        /// company.
        /// </summary>
        private bool IsEstadoPermitido(UsuarioVO usuario, SolicitacaoMudancaEstadoEnum estado) {

            switch (estado) {
                // Only authorizing uses the authorize permission.
                case SolicitacaoMudancaEstadoEnum.Autorizada:
                    return PreferenciaUsuarioDeveloperBusiness.IsAutorizarSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
                // Analysis, development, developed and rejected states need the edit-task
                // permission.
                case SolicitacaoMudancaEstadoEnum.EmAnalise:
                case SolicitacaoMudancaEstadoEnum.EmDesenvolvimento:
                case SolicitacaoMudancaEstadoEnum.Desenvolvida:
                case SolicitacaoMudancaEstadoEnum.Rejeitado:
                    return PreferenciaUsuarioDeveloperBusiness.IsEditarTarefa(PageUtils.GetEmpresaLogada(Page), usuario);
                // Pending, review, failure, cancel and conclude states need the atender
                // permission.
                case SolicitacaoMudancaEstadoEnum.Pendente:
                case SolicitacaoMudancaEstadoEnum.EnviadaRevisao:
                case SolicitacaoMudancaEstadoEnum.EmRevisao:
                case SolicitacaoMudancaEstadoEnum.Revisada:
                case SolicitacaoMudancaEstadoEnum.Falha:
                case SolicitacaoMudancaEstadoEnum.Cancelado:
                case SolicitacaoMudancaEstadoEnum.ConcluidaObservacao:
                case SolicitacaoMudancaEstadoEnum.Concluido:
                    return PreferenciaUsuarioDeveloperBusiness.IsAtenderSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
                // Any other value, including one parsed from an unexpected hidden field, is
                // refused.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only clears and opens windowFinalizar. The selection and permission are checked when the
        /// window is confirmed.
        /// </summary>
        private void menuFinalizar_DirectClick(object sender, DirectEventArgs e) {

            try {

                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowFinalizar);
                this.windowFinalizar.Show();
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Marks the selected request as finalized and inactive, records a history entry that keeps
        /// the current Estado, and notifies the project's users.
        /// </summary>
        private void ConfirmarFinalizar_DirectClick(object sender, DirectEventArgs e) {

            try {
                RowSelectionModel rowSelections = this.consulta.GridPanel.RowSelecionModel;
                if (rowSelections.SelectedIndex < 0) {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // Estado is loaded so the history entry keeps the request's current state. Projeto
                // is loaded for the notification.
                var solicitacaoMudanca = new SolicitacaoMudancaVO();
                solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudanca, ExpressionList.New(
                    () => solicitacaoMudanca.Id,
                    () => solicitacaoMudanca.Estado,
                    () => solicitacaoMudanca.Projeto.Id,
                    () => solicitacaoMudanca.Projeto.Nome
                ), DetachedCriteria.NewFromKeys(solicitacaoMudanca, this.consulta.GetSelectedId));
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                // The same atender permission that creates the Finalizar menu item is checked
                // again here, before anything is saved.
                if (!PreferenciaUsuarioDeveloperBusiness.IsAtenderSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario)) {
                    ControlUtils.ShowMessageBox("Usuário sem permissão para finalizar a solicitação.");
                    return;
                }

                // DateTime.Now is read separately for the date, the time of day and the combined
                // value. All three are saved as finalization fields.
                solicitacaoMudanca.UsuarioFinalizacao = usuario;
                solicitacaoMudanca.DataFinalizacao = DateTime.Now;
                solicitacaoMudanca.HoraFinalizacao = DateTime.Now.TimeOfDay;
                solicitacaoMudanca.DataHoraFinalizacao = DateTime.Now;
                solicitacaoMudanca.IsAtiva = false;
                solicitacaoMudanca.IsModificada = true;
                
                // Only the finalization fields, IsAtiva and IsModificada are written. Estado is
                // not changed by finalizing.
                EntityUtils.SaveSingleOperation(solicitacaoMudanca,
                    () => solicitacaoMudanca.UsuarioFinalizacao,
                    () => solicitacaoMudanca.DataFinalizacao,
                    () => solicitacaoMudanca.HoraFinalizacao,
                    () => solicitacaoMudanca.DataHoraFinalizacao,
                    () => solicitacaoMudanca.IsAtiva,
                    () => solicitacaoMudanca.IsModificada);

                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);
                // The history text is the prefix plus the observation, trimmed. An empty
                // observation gives "Finalizada." instead of leaving a trailing space.
                SolicitacaoMudancaBusiness.SaveHistorico(empresaLogada, solicitacaoMudanca, usuario, solicitacaoMudanca.Estado,
                    string.Format("Finalizada. {0}", this.txtObservacaoFinalizar.Text).Trim());


                //Rotina para enviar o e-mail para todos usuários do projeto
                usuario = new UsuarioVO();
                // The logged user is reloaded with Nome so the notification text can name them.
                usuario = EntityUtils.FillEntity(PageUtils.GetUsuarioLogado(this.Page), ExpressionList.New(
                    () => usuario.Nome
                ));

                // The message uses the request Id with format "0" and the current time as
                // dd/MM/yyyy HH:mm. For Id 42 it reads "Solicitação [42] finalizada pelo usuário
                // [name] em" followed by the date and time. Every project user is addressed
                // through DesenvolvimentoBusiness, not the state-specific notifier.
                DesenvolvimentoBusiness.NotificarUsuarios(usuario, solicitacaoMudanca.Projeto,
                    357,
                    string.Format("Solicitação [{0:0}] finalizada pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}.",
                        solicitacaoMudanca.Id, usuario.Nome, DateTime.Now)
                );


                // The window closes, the grid reloads and a confirmation appears. With the Ativa
                // filter set to true, the now inactive row is no longer listed after the reload.
                this.windowFinalizar.Hide();
                this.consulta.ReloadGrid();
                ControlUtils.ShowMessageBox("Solicitação finalizada.");
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex);
            }

        }
        
        /// <summary>
        /// Opens the build page from the page repository in a new tab of the consulta panel, using
        /// the page's stored Url unchanged.
        /// </summary>
        protected void menuBuild_DirectClick(object sender, DirectEventArgs e) {

            try {
                var pageBuild = Core.Repository.Paginas["~/Operacoes/Dev/FrmBuildOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(
                    this.consulta.TabPanel.ClientID, 
                    null, 
                    "Build", 
                    this.Page, 
                    string.Format("{0}", pageBuild.Url), 
                    true);

            } catch (Exception ex) {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the priority page in the parent tab container named by TabId and passes the same
        /// TabId in its query string.
        /// </summary>
        protected void menuPrioridade_DirectClick(object sender, DirectEventArgs e) {

            try {
                var prioridadePage = Core.Repository.Paginas["~/Operacoes/Dev/FrmSolicitacaoMudancaPrioridade.aspx"];

                // The "parent." prefix targets the container that holds this page, not this page's
                // own consulta tab panel.
                ControlUtils.ShowTabCadOperacao("parent." + this.TabId,
                    null,
                    "Solicitações - Prioridade",
                    this.Page,
                    string.Format("{0}?TabId={1}", prioridadePage.Url, this.TabId),
                    true);

            } catch (Exception ex) {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Filled from the query string on each Page_Load and read by menuPrioridade_DirectClick.
        /// </summary>
        private string TabId { get; set; }

        /// <summary>
        /// Opens the inclusion page in a new tab. No row or entity is needed.
        /// </summary>
        protected void menuIncluir_DirectClick(object sender, DirectEventArgs e) {

            try {
                var pageSM = Core.Repository.Paginas["~/Operacoes/Dev/FrmSolicitacaoMudancaIncluir.aspx"];

                ControlUtils.ShowTabCadOperacao(
                    this.consulta.TabPanel.ClientID, 
                    null, 
                    "Incluir Solicitação Mudança", 
                    this.Page, 
                    string.Format("{0}", pageSM.Url), 
                    true);

            } catch (Exception ex) {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the request form in edit mode. It uses the same page and URL shape as Detalhar;
        /// only the encrypted OperacaoTipo differs.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e) {

            try {

                RowSelectionModel rowSelections = this.consulta.GridPanel.RowSelecionModel;

                if (rowSelections.SelectedIndex < 0) {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The same operation page serves both editing and detailing, and the mode is
                // chosen by OperacaoTipo.
                var pageSM = Core.Repository.Paginas["~/Operacoes/Dev/FrmSolicitacaoMudancaOperacao.aspx"];

                // The tab title keeps only the digit characters of the selected key. The key and
                // the integer value of the enum are encrypted, and this panel's client id is
                // passed as TabId so the opened page can refer back to it.
                ControlUtils.ShowTabCadOperacao(
                    this.consulta.TabPanel.ClientID, 
                    null, 
                    "Solicitação Mudança - " + StringUtils.OnlyNumericChars(this.consulta.GetSelectedId), 
                    this.Page, 
                    string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}", pageSM.Url,
                        EncryptUtils.Encrypt(this.consulta.GetSelectedId),
                        EncryptUtils.Encrypt(FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(Gui.Enumeradores.OperacaoTipoEnum.Editar))),
                        this.consulta.TabPanel.ClientID),
                    true);

            } catch (Exception ex) {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the request form read-only, passing the Detalhar value of OperacaoTipo.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e) {

            try {

                RowSelectionModel rowSelections = this.consulta.GridPanel.RowSelecionModel;

                if (rowSelections.SelectedIndex < 0) {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var pageSM = Core.Repository.Paginas["~/Operacoes/Dev/FrmSolicitacaoMudancaOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(
                    this.consulta.TabPanel.ClientID, 
                    null,
                    "Solicitação Mudança - " + StringUtils.OnlyNumericChars(this.consulta.GetSelectedId), 
                    this.Page, 
                    string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}", pageSM.Url,
                        EncryptUtils.Encrypt(this.consulta.GetSelectedId),
                        EncryptUtils.Encrypt(FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(Gui.Enumeradores.OperacaoTipoEnum.Detalhar))),
                        this.consulta.TabPanel.ClientID),
                    true);

            } catch (Exception ex) {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs after the base load and wires the grid events, so PrepareGrid, PrepareGridFilters
        /// and AlterCriteria handlers are attached before the grid uses them.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e) {

            base.Page_Load(sender, e);
            
            try {

                // Stays null when the query string has no TabId.
                TabId = this.Request.QueryString["TabId"];

                // The grid gets the master page's own master, not the WMGenericDefault returned by
                // the Master property.
                this.consulta.Master = this.Master.Master;
                // PrepareGrid runs ConsultaFrmLoad, which sets the title, entity, order and
                // columns.
                this.consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.ConsultaFrmLoad);

                this.consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                this.consulta.GridPanel.AlterCriteria += consulta_AlterCriteria;

                // Each grid page holds at most 100 rows.
                this.consulta.GridPanel.SetPageLimit(100);

            } catch (Exception ex) {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Narrows every grid query to requests whose Projeto is one of the projects linked to the
        /// logged user in ProjetoUsuarioVO, using the entity manager the grid supplies.
        /// </summary>
        private void consulta_AlterCriteria(IEntityManager em, DetachedCriteria detachedCriteria, PaginationConfig paginationConfig) {

            UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

            var entity = new SolicitacaoMudancaVO();

            ProjetoUsuarioVO projeto = new ProjetoUsuarioVO();

            // Only the project Id of each link row for this user is loaded.
            var projetosUsuario = em.GetAllList(projeto, ExpressionList.New(
                () => projeto.Projeto.Id
            ), DetachedCriteria.New(
                () => projeto.Usuario.Id == usuario.Id
            ));

            // Matches are OR-ed: a request passes if its project equals any of the user's
            // projects.
            var condicoes = Restrictions.Disjunction();

            // Adds one equality term per link row. A project linked twice only adds a repeated
            // term.
            foreach (var item in projetosUsuario) {
                condicoes.Add(() => entity.Projeto.Id == item.Projeto.Id);
            }
            
            // The disjunction is added to the grid's criteria, so it applies together with the
            // filters chosen on screen.
            detachedCriteria.Add(condicoes);
        }

        /// <summary>
        /// Sets up the filter panel, prefilling the project filter with the user's default project
        /// and the Ativa filter with true.
        /// </summary>
        private void consulta_PrepareGridFilters() {

            var entityInstance = new SolicitacaoMudancaVO();

            consulta.GridPanel.InitFilters(entityInstance);
            
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

            object[] valuesProjeto = null;

            // When the user has no default project, valuesProjeto stays null and the project
            // filter starts empty.
            ProjetoVO projetoPadrao = PreferenciaUsuarioDeveloperBusiness.GetProjetoPadrao(PageUtils.GetEmpresaLogada(Page), usuario);

            if (projetoPadrao != null)
                valuesProjeto = new object[] { projetoPadrao };

            //Aba filtro padrão
            consulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
            // The default project is passed as the filter's initial values, wrapped in an array.
            consulta.GridPanel.AddFilter(() => entityInstance.Projeto, "Projeto", true, valuesProjeto, "Projeto");
            consulta.GridPanel.AddFilter(() => entityInstance.PreSolicitacao, "Pré-Solicitação", false);
            consulta.GridPanel.AddFilter(() => entityInstance.Observacao, "Observação", true);
            consulta.GridPanel.AddFilter(() => entityInstance.Estado, OperatorEnum.Igual, "Estado", false);
            // The Ativa filter uses the equality operator and starts at true, so inactive or
            // finalized requests appear only after the filter is changed.
            consulta.GridPanel.AddFilter(() => entityInstance.IsAtiva, OperatorEnum.Igual, "Ativa", false, new object[] { true });

            consulta.GridPanel.AddFilter(() => entityInstance.UsuarioSolicitacao, "Solicitante", false);
            // Date uses the between operator on DataHoraSolicitacao, with no initial values.
            consulta.GridPanel.AddFilter(() => entityInstance.DataHoraSolicitacao, OperatorEnum.Entre, "Data", false, null, "Data");

        }

        /// <summary>
        /// Handles PrepareGrid: sets the search title and entity, turns on auto-load, orders rows
        /// and defines the columns.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args) {

            var entityInstance = new SolicitacaoMudancaVO();

            args.GridPanel.SearchConfig.Title = "Solicitação de Mudança";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Descending Id puts the highest Id, the newest request, first.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

            // A narrow unsortable icon column: ConditionalRenderer shows the camera image when
            // PrimeiroAnexo is not null and renders nothing otherwise.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(
                    new ImageRenderer() {
                        ImageClass = "css-class-icon-Camera",
                        Renderer = new EmptyRenderer()
                    },
                    new EmptyRenderer(),
                    x => x != null)
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Sortable = true, Header = "Código", Width = 10, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Projeto.Nome, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Sortable = true, Header = "Projeto", Width = 10 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Tipo, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Sortable = true, Header = "Tipo", Width = 10, Renderer = new EnumRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Prioridade, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Sortable = true, Header = "Prioridade", Width = 10, Renderer = new EnumRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Sortable = true, Header = "Estado", Width = 10, Renderer = new EnumRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.UsuarioSolicitacao.Nome, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Sortable = true, Header = "Solicitante", Width = 30 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataHoraSolicitacao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Width = 15, Header = "D/H Solicitado", Renderer = new DateTimeRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataUltimaPrevisao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Width = 15, Header = "D/H Previsão", Renderer = new DateTimeRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Observacao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Width = 50, Header="Observação" });

            // The page title comes from the search title set above, so changing one changes both.
            Master.Title = args.GridPanel.SearchConfig.Title;

        }

        /// <summary>
        /// Hides the base Master with a version cast to WMGenericDefault. The cast throws if the
        /// page uses a master of another type.
        /// </summary>
        public new WMGenericDefault Master {
            get {
                return (WMGenericDefault)(base.Master);
            }
        }
    }
}
