/*
 * Shows pre-change requests ("PreSolicitacaoMudanca") in a consulta grid limited to the projects
 * the logged user is linked to, with an actions menu whose items depend on that user's developer
 * preferences. OnInit builds the menu on every request, and Page_Load hooks the grid's preparation
 * events: ConsultaFrmLoad sets columns and order, consulta_PrepareGridFilters sets the filters,
 * and consulta_AlterCriteria adds the project restriction. Most actions read the selected row and
 * open another page in a tab of the grid's TabPanel, passing encrypted query parameters. A state
 * change takes two requests: a menu click stores the target state in hiddenEstado and opens
 * windowAlterarEstado, then the confirm button re-checks permission, saves history, updates the
 * request, notifies and reloads the grid.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Dev;
using PelnoDex.Business.Preferencias.Usuario.Dev;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Dev;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.Web.Operacoes.Dev
{
    public partial class FrmPreSolicitacaoMudanca : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Holds the TabId query string value read in Page_Load; null when the parameter is absent.
        /// </summary>
        public string TabId { get; set; }

        /// <summary>
        /// Menu items are created and their DirectEvent handlers attached here on every request,
        /// because a dynamically added control must exist again on the postback for its server-side
        /// click to reach the handler.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The four permission flags are read once to build the menu;
            // ConfirmarAlterarEstadoMenu_DirectClick reads the Atender and Autorizar flags again
            // before saving.
            var usuario = PageUtils.GetUsuarioLogado(Page);
            var isIncluir = PreferenciaUsuarioDeveloperBusiness.IsIncluirSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            var isEditar = PreferenciaUsuarioDeveloperBusiness.IsEditarSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            var isAtender = PreferenciaUsuarioDeveloperBusiness.IsAtenderSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            var isAutorizar = PreferenciaUsuarioDeveloperBusiness.IsAutorizarSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);

            if (isIncluir)
            {
                var menuItem = new Ext.Net.MenuItem();
                menuItem.ID = "menuIncluir";
                menuItem.Text = "Incluir";
                menuItem.IconCls = "css-class-btnIncluir";
                menuItem.DirectEvents.Click.Event += menuIncluir_DirectClick;
                consulta.AddMenuItemAcoes(menuItem);
            }

            if (isEditar)
            {
                var menuEditar = new Ext.Net.MenuItem();
                menuEditar.ID = "menuEditar";
                menuEditar.Text = "Editar";
                menuEditar.IconCls = "css-class-btnEditar";
                menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
                consulta.AddMenuItemAcoes(menuEditar);
            }

            // Detalhar, like Exibir Arquivos further down, is added for every user with no
            // permission check.
            var menuDetalhar = new Ext.Net.MenuItem();
            menuDetalhar.ID = "menuDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(menuDetalhar);

            if (isAtender)
            {
                var menuPendente = new Ext.Net.MenuItem();
                menuPendente.ID = "menuPendente";
                menuPendente.Text = "Pendente";
                menuPendente.IconCls = "css-class-btnEditar";
                // Each state item carries its target state in Tag and a message in CommandName;
                // all of them share AlterarEstadoMenu_DirectClick, which reads both back from the
                // sender.
                menuPendente.Tag = PreSolicitacaoMudancaEstadoEnum.Pendente;
                menuPendente.CommandName = "Solicitação pendente.";
                menuPendente.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuPendente);
            }

            // Autorizar and Rejeitar are gated by the Autorizar permission, while Pendente,
            // Cancelar and both Concluir items are gated by Atender.
            if (isAutorizar)
            {
                var menuAutorizar = new Ext.Net.MenuItem();
                menuAutorizar.ID = "menuAutorizar";
                menuAutorizar.Text = "Autorizar";
                menuAutorizar.IconCls = "css-class-btnEditar";
                menuAutorizar.Tag = PreSolicitacaoMudancaEstadoEnum.Autorizada;
                menuAutorizar.CommandName = "Solicitação autorizada.";
                menuAutorizar.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuAutorizar);

                var menuRejeitar = new Ext.Net.MenuItem();
                menuRejeitar.ID = "menuRejeitar";
                menuRejeitar.Text = "Rejeitar";
                menuRejeitar.IconCls = "css-class-btnEditar";
                menuRejeitar.Tag = PreSolicitacaoMudancaEstadoEnum.Rejeitado;
                menuRejeitar.CommandName = "Solicitação rejeitada.";
                menuRejeitar.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuRejeitar);
            }

            if (isAtender)
            {
                var menuCancelar = new Ext.Net.MenuItem();
                menuCancelar.ID = "menuCancelar";
                menuCancelar.Text = "Cancelar";
                menuCancelar.IconCls = "css-class-btnCancelar";
                menuCancelar.Tag = PreSolicitacaoMudancaEstadoEnum.Cancelado;
                menuCancelar.CommandName = "Solicitação cancelada.";
                menuCancelar.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuCancelar);

                var menuConcluirObs = new Ext.Net.MenuItem();
                menuConcluirObs.ID = "menuConcluirObs";
                menuConcluirObs.Text = "Concluir com Observação";
                menuConcluirObs.IconCls = "css-class-btnEditar";
                menuConcluirObs.Tag = PreSolicitacaoMudancaEstadoEnum.ConcluidaObservacao;
                menuConcluirObs.CommandName = "Solicitação concluída com observação.";
                menuConcluirObs.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuConcluirObs);

                var menuConcluir = new Ext.Net.MenuItem();
                menuConcluir.ID = "menuConcluir";
                menuConcluir.Text = "Concluir";
                menuConcluir.IconCls = "css-class-btnEditar";
                menuConcluir.Tag = PreSolicitacaoMudancaEstadoEnum.Concluido;
                menuConcluir.CommandName = "Solicitação concluída.";
                menuConcluir.DirectEvents.Click.Event += AlterarEstadoMenu_DirectClick;
                consulta.AddMenuItemAcoes(menuConcluir);
            }

            // Anexar Arquivo depends on its own preference, read separately from the four flags
            // above.
            var isAnexarArq = PreferenciaUsuarioDeveloperBusiness.IsAnexarArquivoSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
            if (isAnexarArq)
            {
                var menuAnexar = new Ext.Net.MenuItem();
                menuAnexar.ID = "menuAnexar";
                menuAnexar.Text = "Anexar Arquivo";
                menuAnexar.IconCls = "css-class-icon-anexar";
                menuAnexar.DirectEvents.Click.Event += menuAnexar_DirectClick;
                consulta.AddMenuItemAcoes(menuAnexar);

            }

            // Built as a PMenuItem, unlike the other items, which are Ext.Net.MenuItem.
            var menuExibirAnexos = new PMenuItem();
            menuExibirAnexos.ID = "menuExibirAnexos";
            menuExibirAnexos.Text = "Exibir Arquivos";
            menuExibirAnexos.IconCls = "css-class-icon-exibir-anexo";
            menuExibirAnexos.DirectEvents.Click.Event += menuExibirAnexos_DirectClick;
            consulta.AddMenuItemAcoes(menuExibirAnexos);

            // Confirm runs on the server; cancel appends the script returned by ExtHelper.Hide to
            // the button's client-side click handler, so closing the window needs no server round
            // trip.
            btnConfirmarAlterarEstado.DirectEvents.Click.Event += ConfirmarAlterarEstadoMenu_DirectClick;
            btnCancelarAlterarEstado.Listeners.Click.Handler += ExtHelper.Hide(this.windowAlterarEstado);
        }

        /// <summary>
        /// Opens FrmUploadRetorno.aspx in a new tab for the selected request's operation, passing
        /// the page Id from Repository.Paginas and an encrypted tag made of the text "solicitação
        /// de mudança" plus the request Id formatted by FormaterUtils.FormatInteger.
        /// </summary>
        private void menuExibirAnexos_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var sm = consulta.GridPanel.RowSelecionModel;
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // Only the Operacao property is requested; the operation's primary key becomes the
                // encrypted cOperacao parameter.
                var entity = new PreSolicitacaoMudancaVO();
                entity = EntityUtils.GetEntityByCriteria(entity,
                    ExpressionList.New(() => entity.Operacao),
                    DetachedCriteria.NewFromKeys(entity, consulta.GetSelectedId));

                var page = Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];
                var url = string.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}",
                    EncryptUtils.Encrypt(entity.Operacao.PrimaryKey), page.Id, EncryptUtils.Encrypt("solicitação de mudança " + FormaterUtils.FormatInteger(entity.Id)));
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Exibir Arquivos", Page, url);
            }
            catch (Exception ex)
            {
                // Errors are shown through ShowApplicationError with the exception message rather
                // than escaping the DirectEvent.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Same row lookup as menuExibirAnexos_DirectClick, but it opens FrmUpload.aspx with only
        /// the encrypted operation key, so files are attached to the operation linked to the
        /// request.
        /// </summary>
        private void menuAnexar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var sm = consulta.GridPanel.RowSelecionModel;
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var entity = new PreSolicitacaoMudancaVO();
                entity = EntityUtils.GetEntityByCriteria(entity,
                    ExpressionList.New(() => entity.Operacao),
                    DetachedCriteria.NewFromKeys(entity, consulta.GetSelectedId));

                var url = string.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}",
                    EncryptUtils.Encrypt(entity.Operacao.PrimaryKey));
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Anexar Docs e Imagens", Page, url);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// First step of a state change: validates the selection, copies the target state and
        /// message from the clicked item into the hidden fields, clears the window's inputs and
        /// shows it. Nothing is saved here.
        /// </summary>
        private void AlterarEstadoMenu_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var sm = consulta.GridPanel.RowSelecionModel;
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The cast works because OnInit set Tag to a PreSolicitacaoMudancaEstadoEnum on
                // every item wired to this handler; an item with another Tag would throw here and
                // land in the catch.
                var estado = (PreSolicitacaoMudancaEstadoEnum)((Ext.Net.MenuItem)sender).Tag;
                var mensagem = ((Ext.Net.MenuItem)sender).CommandName;

                // The hidden fields carry the choice into the separate confirm request, where the
                // sender is the confirm button and not the menu item.
                hiddenEstado.Value = estado;
                hiddenMensagem.Value = mensagem;


                // Clearing before showing keeps the date, time and observation typed for an
                // earlier change from being saved with this one.
                ControlUtils.LimpaTodosOsCamposNoContainer(windowAlterarEstado);
                windowAlterarEstado.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Second step of a state change, triggered by btnConfirmarAlterarEstado. The row selected
        /// at confirmation time is the one changed, and the target state is read back from
        /// hiddenEstado.
        /// </summary>
        private void ConfirmarAlterarEstadoMenu_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var sm = consulta.GridPanel.RowSelecionModel;
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                //buscar solicitação
                var entity = new PreSolicitacaoMudancaVO();
                // Fetches only the listed properties of the selected request; these feed the
                // active check, the history entry, the update and the notification below.
                entity = EntityUtils.GetEntityByCriteria(entity,
                    ExpressionList.New(
                        () => entity.Id,
                        () => entity.IsAtiva,
                        () => entity.Projeto.Id,
                        () => entity.Projeto.Nome,
                        () => entity.Estado,
                        () => entity.Operacao.Id,
                        () => entity.Operacao.Empresa.Id),
                    DetachedCriteria.NewFromKeys(entity, consulta.GetSelectedId));

                // Inactive requests are refused before any permission check or write.
                if (!entity.IsAtiva)
                {
                    ControlUtils.ShowMessageBox("Esta solicitação não está mais ativa.");
                    return;
                }

                // The hidden value comes back as text, so it is formatted to a string and
                // converted to the enum before the permission switch.
                var estado = ConvertibleUtils.ToEnum<PreSolicitacaoMudancaEstadoEnum>(
                    FormaterUtils.FormatString(hiddenEstado.Value));

                var usuario = PageUtils.GetUsuarioLogado(Page);

                // Permission is checked against the state being saved: Pendente, Cancelado,
                // ConcluidaObservacao and Concluido need the Atender preference, Autorizada and
                // Rejeitado need Autorizar, and any other value is refused. Preferences are read
                // afresh here, not taken from the menus built in OnInit.
                bool isPermitido;
                switch (estado)
                {
                    case PreSolicitacaoMudancaEstadoEnum.Pendente:
                    case PreSolicitacaoMudancaEstadoEnum.Cancelado:
                    case PreSolicitacaoMudancaEstadoEnum.ConcluidaObservacao:
                    case PreSolicitacaoMudancaEstadoEnum.Concluido:
                        isPermitido = PreferenciaUsuarioDeveloperBusiness.IsAtenderSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
                        break;
                    case PreSolicitacaoMudancaEstadoEnum.Autorizada:
                    case PreSolicitacaoMudancaEstadoEnum.Rejeitado:
                        isPermitido = PreferenciaUsuarioDeveloperBusiness.IsAutorizarSolicitacaoMudanca(PageUtils.GetEmpresaLogada(Page), usuario);
                        break;
                    default:
                        isPermitido = false;
                        break;
                }

                if (!isPermitido)
                {
                    ControlUtils.ShowMessageBox("Usuário sem permissão para alterar a solicitação para este estado.");
                    return;
                }

                // Combines the date box and time box into one nullable value; when it has no
                // value, the history call receives null and DataUltimaPrevisao is not assigned.
                var dataPrevisao = DateTimeUtils.CreateDateTime(txtDataPrevisao.GetDateTime(), txtHoraPrevisao.GetTime());
                var empresa = PageUtils.GetEmpresaLogada(Page);
                // History is written before entity.Estado is assigned, so entity still holds the
                // state loaded from the database during this call.
                PreSolicitacaoMudancaBusiness.SaveHistorico(
                    empresa,
                    entity,
                    usuario,
                    estado,
                    txtObservacao.Text,
                    dataPrevisao);

                if (dataPrevisao.HasValue)
                {
                    entity.DataUltimaPrevisao = dataPrevisao.Value;
                }

                // SaveSingleOperation is given only Estado and DataUltimaPrevisao as the
                // properties to save.
                var listPropriedades = ExpressionList.NewList(() => entity.Estado, () => entity.DataUltimaPrevisao);
                entity.Estado = estado;
                EntityUtils.SaveSingleOperation(entity, listPropriedades.ToArray());

                //notificação
                usuario = new UsuarioVO();
                // A fresh UsuarioVO filled with just the Nome of the logged user replaces usuario
                // for the notification; the permission checks above used the earlier instance.
                usuario = EntityUtils.FillEntity<UsuarioVO>(PageUtils.GetUsuarioLogado(Page),
                    ExpressionList.New(() => usuario.Nome));
                // Notification runs after the save, so entity already carries the new Estado when
                // passed here.
                PreSolicitacaoMudancaBusiness.NotificarUsuariosEstado(usuario, entity, 357);
                //notificação

                windowAlterarEstado.Hide();
                // Hide and reload run only when every step above succeeded; on an exception the
                // window stays open and the message box shows the error.
                consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Opens FrmPreSolicitacaoMudancaOperacao.aspx in a tab with no PrimaryKey or OperacaoTipo,
        /// unlike Editar and Detalhar, and needs no grid selection.
        /// </summary>
        protected void menuIncluir_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var page = Repository.Paginas["~/Operacoes/Dev/FrmPreSolicitacaoMudancaOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Incluir Pré-Solicitação", Page,
                    string.Format("{0}", page.Url));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the same page as menuDetalhar_DirectClick with the selected key and
        /// OperacaoTipo.Editar, each encrypted, plus the grid's TabPanel client ID as TabId. The
        /// tab title keeps only the digit characters of the selected key.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var sm = consulta.GridPanel.RowSelecionModel;
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var page = Repository.Paginas["~/Operacoes/Dev/FrmPreSolicitacaoMudancaOperacao.aspx"];
                // OperacaoTipo is sent as the enum's integer value, formatted as text and then
                // encrypted.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Pré-Solicitação - " + StringUtils.OnlyNumericChars(consulta.GetSelectedId), Page,
                    string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}",
                    page.Url,
                    EncryptUtils.Encrypt(consulta.GetSelectedId),
                    EncryptUtils.Encrypt(
                        FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(OperacaoTipoEnum.Editar))),
                        consulta.TabPanel.ClientID));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Identical to menuEditar_DirectClick except that OperacaoTipo is Detalhar; the two differ
        /// only in that parameter.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var sm = consulta.GridPanel.RowSelecionModel;
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var page = Repository.Paginas["~/Operacoes/Dev/FrmPreSolicitacaoMudancaOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Pré-Solicitação - " + StringUtils.OnlyNumericChars(consulta.GetSelectedId), Page,
                    string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}",
                    page.Url,
                    EncryptUtils.Encrypt(consulta.GetSelectedId),
                    EncryptUtils.Encrypt(FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(OperacaoTipoEnum.Detalhar))),
                    consulta.TabPanel.ClientID));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Grid handlers are attached on every request, because event subscriptions live on the
        /// control instances created for that request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                TabId = Request.QueryString["TabId"];
                // The grid gets the outer master page, the master of WMGenericDefault, not the one
                // this page uses directly.
                consulta.Master = this.Master.Master;
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                consulta.GridPanel.AlterCriteria += consulta_AlterCriteria;
                // Sets the grid page size to 100 rows.
                consulta.GridPanel.SetPageLimit(100);
            }
            catch(Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Adds a disjunction over the projects linked to the logged user to the grid's criteria,
        /// so only requests of those projects are listed. For a user linked to projects 3 and 7,
        /// the criteria gets Projeto.Id == 3 OR Projeto.Id == 7.
        /// </summary>
        private void consulta_AlterCriteria(
          Veltatec.Data.Framework.Manager.IEntityManager em,
          DetachedCriteria detachedCriteria,
          PelnoDex.Web.UI.Entity.Controls.Grids.PaginationConfig paginationConfig)
        {
            try
            {
                var usuario = PageUtils.GetUsuarioLogado(Page);

                var preSolicitacao = new PreSolicitacaoMudancaVO();

                var userProject = new ProjetoUsuarioVO();
                // Loads only the Projeto.Id of each ProjetoUsuarioVO row whose Usuario.Id is the
                // logged user's.
                var usuarioProjetoLst = em.GetAllList(userProject, ExpressionList.New(() => userProject.Projeto.Id),
                    DetachedCriteria.New(() => userProject.Usuario.Id == usuario.Id));

                var disjunction = Restrictions.Disjunction();
                foreach (var item in usuarioProjetoLst)
                {
                    // One equality per linked project; the lambda captures the loop variable,
                    // which C# makes a fresh variable per foreach iteration, so each term keeps
                    // its own project Id.
                    disjunction.Add(() => preSolicitacao.Projeto.Id == item.Projeto.Id);
                }

                detachedCriteria.Add(disjunction);
            }
            catch
            {
                // The bare throw keeps the original stack trace, so errors here reach the grid's
                // caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// Defines the grid's filter fields. The Projeto filter is preset with the user's default
        /// project from the developer preferences, and the Ativa filter is preset to true.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            var entityInstance = new PreSolicitacaoMudancaVO();
            consulta.GridPanel.InitFilters(entityInstance, false,
                false, false);

            var usuario = PageUtils.GetUsuarioLogado(Page);

            object[] value = null;
            var projetoPadrao = PreferenciaUsuarioDeveloperBusiness.GetProjetoPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
            // Without a default project, value stays null and the Projeto filter gets no preset.
            if (projetoPadrao != null)
            {
                value = new object[] { projetoPadrao };
            }

            consulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
            consulta.GridPanel.AddFilter(() => entityInstance.Projeto, "Projeto", true, value, "Projeto");
            consulta.GridPanel.AddFilter(() => entityInstance.Observacao, "Observação");
            // Estado and Ativa use OperatorEnum.Equal; Data uses OperatorEnum.Between over the
            // operation date.
            consulta.GridPanel.AddFilter(() => entityInstance.Estado, OperatorEnum.Equal, "Estado");
            consulta.GridPanel.AddFilter(() => entityInstance.IsAtiva, OperatorEnum.Equal, "Ativa", false, new object[] { true });
            consulta.GridPanel.AddFilter(() => entityInstance.Operacao.Usuario, "Solicitante", false);
            consulta.GridPanel.AddFilter(() => entityInstance.Operacao.Data, OperatorEnum.Between, "Data", false,
                null, "Data");
        }

        /// <summary>
        /// Sets the grid title, entity instance, auto load, order and columns; the title set here
        /// is copied to the master page at the end.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            PreSolicitacaoMudancaVO entityInstance = new PreSolicitacaoMudancaVO();

            args.GridPanel.SearchConfig.Title = "Pré-Solicitação";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Orders by Estado descending, then by Id descending within the same state; rows with
            // Id 4, 12 and 9 in one state list as 12, 9, 4.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(OrderByDesc.New(() => entityInstance.Estado), OrderByDesc.New(() => entityInstance.Id));

            // Fixed column of width 25 with no header: shows the camera icon when PrimeiroAnexo is
            // not null and nothing otherwise.
            ControlUtils.AddColumn(
                    args.GridPanel.SearchConfig,
                    expression: () => entityInstance.PrimeiroAnexo,
                    columnMetaData: new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "",
                        Fixed = true,
                        Width = 25,
                        Renderer = new ConditionalRenderer(new ImageRenderer
                        {
                            ImageClass = "css-class-icon-Camera",
                            Renderer = new EmptyRenderer(),
                        },
                        new EmptyRenderer(),
                            (x => x != null))
                    });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                expression: () => entityInstance.Id,
                columnMetaData: new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Código",
                    Width = 10,
                    Renderer = new IntegerRenderer()
                }
            );

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                expression: () => entityInstance.Projeto.Nome,
                columnMetaData: new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Projeto",
                    Width = 10,
                    Renderer = new IntegerRenderer()
                }
            );

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                expression: () => entityInstance.Estado,
                columnMetaData: new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Estado",
                    Width = 10,
                    Renderer = new EnumRenderer()
                }
            );

            // Solicitante and Observação columns use no explicit renderer.
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                expression: () => entityInstance.Operacao.Usuario.Nome,
                columnMetaData: new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Solicitante",
                    Width = 30,
                }
            );

            // D/H Solicitado comes from the linked operation's date, and D/H Previsão from
            // DataUltimaPrevisao, which the state change writes; both use DateTimeRenderer.
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                expression: () => entityInstance.Operacao.Data,
                columnMetaData: new ColumnMetaData
                {
                    Width = 15,
                    Header = "D/H Solicitado",
                    Renderer = new DateTimeRenderer()
                }
            );

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                expression: () => entityInstance.DataUltimaPrevisao,
                columnMetaData: new ColumnMetaData
                {
                    Width = 15,
                    Header = "D/H Previsão",
                    Renderer = new DateTimeRenderer()
                }
            );

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                expression: () => entityInstance.Observacao,
                columnMetaData: new ColumnMetaData
                {
                    Width = 50,
                    Header = "Observação",
                }
            );
                       
            // Runs after the columns are set, so the master page title matches SearchConfig.Title.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Hides Page.Master with a typed version; the cast throws InvalidCastException if the page
        /// runs under a master page of another type.
        /// </summary>
        public new WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault) base.Master;
            }
        }
    }
}
