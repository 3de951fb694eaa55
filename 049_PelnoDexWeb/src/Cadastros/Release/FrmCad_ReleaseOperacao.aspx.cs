/*
 * Runs a form for creating and editing a release and its change-log entries. Page_Load decrypts
 * the release key from the query string into a hidden field, binds the entity search fields and
 * attaches handlers. On first render it either loads that release or leaves the change-log panel
 * disabled until BtnIniciarReleaseClick saves a new release and stores its key. All later handlers
 * rebuild their entities from the hidden release and change-log keys, since nothing else survives
 * between requests. Saving a change log also closes the chosen change request in the same
 * transaction, and btnConfirmar_Click stores an optional .rar or .zip upload before saving and
 * closing.
 */
#region

using System;
using System.IO;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Collections;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Dev;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Desenvolvedor;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Release;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Domain.Enums.Dev;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Toolbar = Ext.Net.Toolbar;

#endregion

namespace PelnoDex.Web.Cadastros.Release
{
    public partial class FrmCad_ReleaseOperacao : WPGenerica
    {
        #region Propriedades

        /// <summary>
        /// Rebuilt from hiddenReleasePrimaryKey by each handler that needs it, because a property
        /// on the page object is not kept from one request to the next.
        /// </summary>
        protected ReleaseVO Release { get; set; }

        #endregion

        #region Eventos de Pagina

        /// <summary>
        /// Runs on every request, DirectEvent postbacks included, so bindings and handlers are set
        /// up each time; only the IsPostBack block is limited to the first render.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The key arrives encrypted and is decrypted into the hidden field that every later
            // handler reads. The upload field is enabled only when an existing release is opened.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                hiddenReleasePrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
                fileUpload.Disabled = false;
            }
            // Any value of Detalhar switches the page to read-only: edit fields and change-log
            // buttons are disabled, the detail button is shown, and Confirmar/Cancelar give way to
            // Voltar, which closes the parent container.
            if (Request.QueryString["Detalhar"] != null)
            {
                txtDescricao.Disabled = true;
                fileUpload.Disabled = true;
                txtObservacoes.Disabled = true;
                btnIncluirChangeLog.Disabled = true;
                btnEditarChangeLog.Disabled = true;
                btnExcluirChangeLog.Disabled = true;
                btnDetalharChangeLog.Visible = true;
                btnConfirmar.Hidden = true;
                btnCancelar.Hidden = true;
                btnVoltar.Hidden = false;
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
            }

            // Handlers are attached outside the IsPostBack check so they are present on the
            // postback that raises them.
            btnIniciar.DirectClick += BtnIniciarReleaseClick;
            // The fresh instances in this method are the targets of the lambdas given to
            // SetDataColumn, ExpressionList and AddPreFilter, which receive expressions naming the
            // bound members.
            ReleaseVO entityInstance = new ReleaseVO();

            ProjetoVO projeto = new ProjetoVO();
            // The project field is bound to the whole ProjetoVO entity. Its text is shown in
            // txtProjetoNome, and the trigger and special-key events open the lookup page set in
            // ConsultaUrl.
            txtProjeto.SetDataColumn(() => projeto);
            txtProjeto.DefaultTextControl = txtProjetoNome;
            txtProjeto.ConsultaUrl = "~/Cadastros/Projeto/FrmCad_Projeto.aspx";

            txtProjeto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProjeto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtId.SetDataColumn(() => entityInstance.Id);
            txtVersao.SetDataColumn(() => entityInstance.Versao);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            txtObservacoes.SetDataColumn(() => entityInstance.Observacoes);

            //Campos de ChangeLog
            ReleaseChangeLogVO chanceLog = new ReleaseChangeLogVO();
            txtChangeLogText.SetDataColumn(() => chanceLog.ChangeLog);

            SolicitacaoMudancaVO solicitacaoMudanca = new SolicitacaoMudancaVO();
            txtSolicitacaoMudanca.SetDataColumn(() => solicitacaoMudanca);
            // Names ObservacaoRelease, the member that txtSolicitacaoMudanca_SearchComplete reads
            // when copying the request's note into the change-log text.
            txtSolicitacaoMudanca.ExpressionList = ExpressionList.New(() => solicitacaoMudanca.ObservacaoRelease);
            txtSolicitacaoMudanca.DefaultTextControl = txtSolicitacaoMudancaDescricao;
            txtSolicitacaoMudanca.ConsultaUrl = "~/Cadastros/Desenvolvedor/FrmCad_Desenvolvedor.aspx";

            txtSolicitacaoMudanca.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtSolicitacaoMudanca.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // The lookup offers only change requests in the Ativa state.
            txtSolicitacaoMudanca.AddPreFilter(() => solicitacaoMudanca.Estado, SolicitacaoMudancaEstadoEnum.Ativa);
            // When a search picks a request, the handler copies its ObservacaoRelease into
            // txtChangeLogText as the starting text of the entry.
            txtSolicitacaoMudanca.AddSearchComplete(solicitacaoMudanca, txtSolicitacaoMudanca_SearchComplete);

            //Campos de Build
            BuildVO build = new BuildVO();
            txtBuild.SetDataColumn(() => build);
            // The build lookup lists Versao as its member. After a selection, focus moves to
            // btnConfirmarBuild through NextComponentFocus.
            txtBuild.ExpressionList = ExpressionList.New(() => build.Versao);
            txtBuild.DefaultTextControl = txtBuildDescricao;
            txtBuild.ConsultaUrl = "~/Operacoes/Dev/FrmBuild.aspx";

            // Events
            // PITFALL: Nao eh necessário passar novamente o evento de consulta e cancelar consulta pois ao renderizar a tela
            // o proprio PAJÉ.NET ja faz isso.

            txtBuild.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtBuild.NextComponentFocus = btnConfirmarBuild;

            // Change log
            gridChange.PrepareGrid += gridChange_FrmLoad;
            // PrepareGrid sets the grid's columns and options, while PrepareGridFilters adds the
            // release-id filter so only the current release's change logs are listed.
            gridChange.HiddenPreFilters = gridChangeLogsHiddenPreFilters;
            gridChange.PrepareGridFilters += gridChanges_PrepareGridFilters;
            btnIncluirChangeLog.DirectClick += btnIncluirChange_Click;
            btnEditarChangeLog.DirectEvents.Click.Event += btnEditarChange_Click;
            btnConfirmarChangeLog.DirectClick += btnConfirmarChangeLog_Click;
            btnCancelarChangeLog.DirectClick += btnCancelarChangeLog_Click;
            btnExcluirChangeLog.DirectClick += menuExcluirChange_Click;
            // In Raw mode the expression confirmaExclusao('<grid client id>') is evaluated in the
            // browser and its result is sent as the confirmaExclusao parameter.
            // menuExcluirChange_Click deletes only if that result converts to true.
            btnExcluirChangeLog.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmaExclusao", "confirmaExclusao('" + gridChange.ClientID + "')", ParameterMode.Raw));
            btnVoltarChange.DirectClick += btnCancelarChangeLog_Click;
            btnDetalharChangeLog.DirectClick += menuDetalharChange_Click;
            btnAdicionarBuild.DirectClick += btnAdicionarBuild_Click;
            btnConfirmarBuild.DirectClick += btnConfirmarBuild_Click;
            btnCancelarBuild.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
        
            // First render only. Cancel closes the parent container, and when the include click
            // completes, focus goes to the change-log text.
            if(!IsPostBack)
            {
                this.btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                this.btnIncluirChangeLog.DirectEvents.Click.Complete = ExtHelper.SetFocus(this.txtChangeLogText);

                // A non-empty decrypted key means edit mode: the release and its grid are loaded.
                // Otherwise the change-log panel stays disabled until a release is started.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenReleasePrimaryKey.StatelessValue)))
                {
                    LoadRelease(FormaterUtils.FormatString(hiddenReleasePrimaryKey.StatelessValue));
                }
                else
                {
                    EnablePanels(false);
                }
            }
        }
        #endregion

        #region Build

        /// <summary>
        /// Fields are cleared before the build window is shown, so values from an earlier opening
        /// do not carry over.
        /// </summary>
        private void btnAdicionarBuild_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowBuild);
                this.windowBuild.Show();
            }
            catch(Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }

        #endregion

        #region Solicitacao Mudanca

        /// <summary>
        /// The cast fails with InvalidCastException if the search returns another entity type, and
        /// that message is shown in a message box.
        /// </summary>
        private void txtSolicitacaoMudanca_SearchComplete(IEntity entity)
        {
            try
            {
                SolicitacaoMudancaVO solicitacao = (SolicitacaoMudancaVO) entity;
                this.txtChangeLogText.Text = solicitacao.ObservacaoRelease;
            }
            catch (Exception exception )
            {
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }

        #endregion

        #region Eventos dos Change Logs

        /// <summary>
        /// Read-only view of the selected row. It loads the row the same way btnEditarChange_Click
        /// does, then disables the inputs and swaps Confirmar/Cancelar for Voltar. A SelectedIndex
        /// below zero means no row is selected.
        /// </summary>
        private void menuDetalharChange_Click(object sender, DirectEventArgs e)
        {
            RowSelectionModel sm = this.gridChange.RowSelecionModel;
            if (sm.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                windowChange.Hide();
                return;
            }
            ReleaseChangeLogVO changeLog = new ReleaseChangeLogVO();
            // The row is loaded by the grid's record id. The developer is then filled with null
            // instead of a key, as the other FillEntity calls in this page do after SetPrimaryKey,
            // so the entity's own key decides what is read.
            changeLog = EntityUtils.FillEntity(changeLog, sm.SelectedRecordID);
            this.hiddenChangeLogPrimaryKey.StatelessValue = changeLog.PrimaryKey;
            changeLog.Desenvolvedor = EntityUtils.FillEntity(changeLog.Desenvolvedor, null);

            this.txtChangeLogText.SetTextValue(changeLog.ChangeLog);
            // The lookup is filled with the change request already linked to this entry.
            this.txtSolicitacaoMudanca.SearchEntity(changeLog.SolicitacaoMudanca);

            this.txtChangeLogText.Disabled = true;
            this.txtSolicitacaoMudanca.Disabled = true;
            this.btnConfirmarChangeLog.Hidden = true;
            this.btnCancelarChangeLog.Hidden = true;
            this.btnVoltarChange.Hidden = false;
            windowChange.Show();
            ExtHelper.SetFocus(txtChangeLogText);
        }

        /// <summary>
        /// Clearing the hidden change-log key marks the next confirm as a new entry, which then
        /// gets a fresh DataInclusao instead of keeping a stored one.
        /// </summary>
        private void btnIncluirChange_Click(object sender, DirectEventArgs e)
        {
            ControlUtils.LimpaTodosOsCamposNoContainer(windowChange);
            this.hiddenChangeLogPrimaryKey.StatelessValue = "";
            windowChange.Show();
        }

        /// <summary>
        /// Creates the release. ValidarRelease throws on a missing project, version or description,
        /// and the outer catch shows that message. The save and the user notification run in one
        /// transaction that is committed only after both succeed.
        /// </summary>
        private void BtnIniciarReleaseClick(object sender, DirectEventArgs e)
        {
            try
            {
                ProjetoVO projeto;
                if (ValidarRelease(out projeto))
                {
                    ReleaseVO release = new ReleaseVO();
                    release.Descricao = txtDescricao.Text;
                    release.Projeto = projeto;
                    release.Observacoes = txtObservacoes.Text;
                    release.Versao = txtVersao.Text;
                    release.DataInclusao = DateTime.Now;

                    using (IEntityManager dbManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            dbManager.BeginTransaction();
                            dbManager.Save(release);
                            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                            // The notification text holds the version and the current server time
                            // as day/month/year hours:minutes; for version 2.1 it reads "Release
                            // 2.1 lançada em" followed by that timestamp.
                            DesenvolvimentoBusiness.NotificarUsuarios(dbManager, usuario, projeto, TipoNoticiaEnum.Release,
                                                                      "Release " + release.Versao + " lançada em " + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + ".");

                            dbManager.CommitTransaction();
                            // Only after the commit is the saved release's key kept in the hidden
                            // field, which later handlers read, together with the project id. If
                            // an exception occurs earlier, the hidden key stays empty and the
                            // panel stays disabled.
                            hiddenReleasePrimaryKey.StatelessValue = release.PrimaryKey;
                            hiddenProjeto.StatelessValue = release.Projeto.Id;
                            // Project and version are locked, description and observations stay
                            // editable, and the change-log panel opens.
                            DisablePrimaryControls();
                            fileUpload.Disabled = false;
                            txtId.SetTextValue(release.Id);
                            EnablePanels(true);
                        }
                        catch (Exception exception)
                        {
                            ControlUtils.ShowMessageBox(exception.Message);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }

        //ChangeLog Clicks

        public void btnEditarChange_Click(object sender, DirectEventArgs e)
        {
            // Loads the selected row into the window and stores its key in the hidden field.
            // btnConfirmarChangeLog_Click then reuses that key and keeps the record's original
            // inclusion date.
            RowSelectionModel sm = this.gridChange.RowSelecionModel;
            if (sm.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                windowChange.Hide();
                return;
            }
            ReleaseChangeLogVO changeLog = new ReleaseChangeLogVO();
            changeLog = EntityUtils.FillEntity(changeLog, sm.SelectedRecordID);
            this.hiddenChangeLogPrimaryKey.StatelessValue = changeLog.PrimaryKey;
            changeLog.Desenvolvedor = EntityUtils.FillEntity(changeLog.Desenvolvedor, null);

            this.txtChangeLogText.SetTextValue(changeLog.ChangeLog);
            this.txtSolicitacaoMudanca.SearchEntity(changeLog.SolicitacaoMudanca);

            windowChange.Show();

            ExtHelper.SetFocus(txtChangeLogText);
        }

        /// <summary>
        /// Convert.ToBoolean parses "true"/"false" without regard to case and throws
        /// FormatException on other text. That exception, like the error from no selection, reaches
        /// the outer catch and is shown as an application error.
        /// </summary>
        protected void menuExcluirChange_Click(object sender, DirectEventArgs e)
        {
            try
            {
                bool confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);

                if (!confirmaExclusao)
                {
                    return;
                }

                using (IEntityManager gm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        gm.BeginTransaction();

                        // The selection is read inside the transaction. With no selection, the
                        // thrown error is caught by the inner catch, which rolls back and rethrows
                        // to the outer handler.
                        ReleaseChangeLogVO changeLog = this.gridChange.GetSelectedEntity<ReleaseChangeLogVO>();
                        if (changeLog == null)
                        {
                            throw new Exception("Selecione Uma Alteração.");
                        }

                        gm.Delete(changeLog);
                        gm.CommitTransaction();
                    }

                    catch 
                    {
                        gm.RollbackTransaction();
                        throw;
                    }
                }

                // Runs only after a commit. The selection is cleared and the grid reloaded so the
                // removed row disappears and no stale row stays selected.
                this.gridChange.RowSelecionModel.ClearSelections();
                this.gridChange.Reload();

                ControlUtils.ShowMessageBox("Alteração cancelada com sucesso.");

            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Returns true or throws; it never returns false. Checks run in the order project,
        /// version, description, and the message of the first missing item is thrown. The out
        /// parameter is assigned before any check, so callers see the project even on failure.
        /// </summary>
        public bool ValidarRelease(out ProjetoVO projeto)
        {
            projeto = this.txtProjeto.GetEntity<ProjetoVO>();
            if (projeto == null)
            {
                throw new Exception("Selecione um projeto para a Release.");
            }
            if (StringUtils.IsEmpty(this.txtVersao.Text))
            {
                throw new Exception("Insira a Versão do Projeto.");
            }
            if (StringUtils.IsEmpty(this.txtDescricao.Text))
            {
                throw new Exception("Insira a Descrição.");
            }


            return true;
        }

        /// <summary>
        /// Saves a change-log entry for the release held in the hidden key. The request and text
        /// are checked before a transaction opens. The entry and the closing of its change request
        /// are then saved together, and any failure rolls back and shows as a notification.
        /// </summary>
        private void btnConfirmarChangeLog_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.Release = new ReleaseVO();
                this.Release.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenReleasePrimaryKey.StatelessValue));
                this.Release = EntityUtils.FillEntity(this.Release, null);

                SolicitacaoMudancaVO solicitacao = new SolicitacaoMudancaVO();
                // The request is taken from the lookup with its Id listed in the expression list.
                // A null result means nothing was selected.
                solicitacao = txtSolicitacaoMudanca.GetEntity<SolicitacaoMudancaVO>(ExpressionList.New(() => solicitacao.Id));
                if (solicitacao == null)
                {
                    txtSolicitacaoMudanca.Focus();
                    throw new Exception("É necessário selecionar uma solicitação.");
                }

                if (StringUtils.IsEmpty(txtChangeLogText.Text))
                {
                    txtChangeLogText.Focus();
                    throw new Exception("O campo Mudança não pode ser vazio.");
                }

                UsuarioVO user = PageUtils.GetUsuarioLogado(Page);

                using (IEntityManager gm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        gm.BeginTransaction();
                        ReleaseChangeLogVO changeLog = new ReleaseChangeLogVO();
                        changeLog.ChangeLog = txtChangeLogText.Text;
                        changeLog.Release = this.Release;
                        changeLog.SolicitacaoMudanca = solicitacao;
                        changeLog.DataAlteracao = DateTime.Now;

                        // A non-empty hidden key means an edit. The key is applied, the stored
                        // record is read through FillEntity, and its DataInclusao is copied onto
                        // the entry being saved. Both paths set DataAlteracao to now.
                        if (!StringUtils.IsEmpty(FormaterUtils.FormatString((this.hiddenChangeLogPrimaryKey.StatelessValue))))
                        {
                            changeLog.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenChangeLogPrimaryKey.StatelessValue));
                            changeLog.MakeLoaded();
                            ReleaseChangeLogVO backup = EntityUtils.FillEntity(changeLog, null);
                            changeLog.DataInclusao = backup.DataInclusao;

                        }
                        else
                        {
                            // A new entry gets the current time as its inclusion date.
                            changeLog.DataInclusao = DateTime.Now;
                        }

                        gm.Save(changeLog);
                        
                        // Closes the change request: it records the finalizing user, date, time of
                        // day and combined timestamp, sets IsAtiva false and IsModificada true,
                        // and stores the change-log text as its release note. Save receives only
                        // these members.
                        solicitacao.UsuarioFinalizacao = user;
                        solicitacao.DataFinalizacao = DateTime.Now;
                        solicitacao.HoraFinalizacao = DateTime.Now.TimeOfDay;
                        solicitacao.DataHoraFinalizacao = DateTime.Now;
                        solicitacao.IsAtiva = false;
                        solicitacao.IsModificada = true;
                        solicitacao.ObservacaoRelease = txtChangeLogText.Text;
                        gm.Save(solicitacao, () => solicitacao.UsuarioFinalizacao, 
                                             () => solicitacao.DataFinalizacao, 
                                             () => solicitacao.HoraFinalizacao,
                                             () => solicitacao.DataHoraFinalizacao,
                                             () => solicitacao.IsAtiva, 
                                             () => solicitacao.IsModificada,
                                             () => solicitacao.ObservacaoRelease
                                             );

                        gm.CommitTransaction();

                        // The grid is reloaded and the window hidden only after the commit, so a
                        // failed save leaves the window open with the user's input.
                        this.gridChange.Reload();
                        this.windowChange.Hide();

                    }

                    catch
                    {
                        gm.RollbackTransaction();
                        throw;
                    }
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }

        }

        /// <summary>
        /// Serves both Cancelar and Voltar: the window is hidden and its fields cleared.
        /// </summary>
        private void btnCancelarChangeLog_Click(object sender, DirectEventArgs e)
        {
            windowChange.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(windowChange);
        }

        /// <summary>
        /// Loads the release for the given key and writes the loaded key and project id back to the
        /// hidden fields. The project is filled in full before being handed to the lookup, the
        /// primary fields are locked, and the grid is reloaded, which applies the release-id filter
        /// from gridChanges_PrepareGridFilters.
        /// </summary>
        private void LoadRelease(string primaryKey)
        {
            this.Release = new ReleaseVO();
            this.Release = EntityUtils.FillEntity(this.Release, primaryKey);
            hiddenReleasePrimaryKey.StatelessValue = this.Release.PrimaryKey;
            hiddenProjeto.StatelessValue = this.Release.Projeto.Id;

            //Preenche os TextControls.
            txtId.SetTextValue(this.Release.Id);
            txtProjeto.SearchEntity(EntityUtils.FillEntity(this.Release.Projeto, null));
            txtDescricao.SetTextValue(this.Release.Descricao);
            txtObservacoes.SetTextValue(this.Release.Observacoes);
            txtVersao.SetTextValue(this.Release.Versao);

            DisablePrimaryControls();
            gridChange.Reload();
        }

        /// <summary>
        /// true enables the change-log panel; false disables it.
        /// </summary>
        public void EnablePanels(bool value)
        {
            this.pnlChangeLogs.Disabled = !value;
        }

        /// <summary>
        /// Sets the controls for a release that already exists: start button, project and version
        /// are locked, while description, observations and the confirm button are enabled. The
        /// upload stays disabled in detail mode.
        /// </summary>
        private void DisablePrimaryControls()
        {
            btnIniciar.Disabled = true;
            txtProjeto.Disabled = true;
            txtDescricao.Disabled = false;
            txtObservacoes.Disabled = false;
            txtVersao.Disabled = true;
            fileUpload.Disabled = Request.QueryString["Detalhar"] != null;
            btnConfirmar.Disabled = false;
        }

        /// <summary>
        /// Adds no filter when the hidden key is empty. Otherwise it compares each change log's
        /// Release.Id with the Id of a ReleaseVO that carries only the hidden key and is not
        /// loaded. It also replaces the Release property with that instance.
        /// </summary>
        private void gridChanges_PrepareGridFilters()
        {
            ReleaseChangeLogVO entityInstance = new ReleaseChangeLogVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenReleasePrimaryKey.StatelessValue)))
            {
                this.Release = new ReleaseVO();
                this.Release.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenReleasePrimaryKey.StatelessValue));
                gridChange.AddPreFilter(() => entityInstance.Release.Id, this.Release.Id);
            }
        }

        /// <summary>
        /// Finishes the release. It requires a started release and a description, creates
        /// ~/Release/ if absent, reloads the release with its project, applies the edited text,
        /// stores an optional upload, then saves and closes the page.
        /// </summary>
        public void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenReleasePrimaryKey.StatelessValue)))
                {
                    throw new Exception("Release não adicionada.");
                }

                if (StringUtils.IsEmpty(this.txtDescricao.Text))
                {
                    throw new Exception("Campo Descrição Vazio.");
                }

                if (!Directory.Exists(Server.MapPath("~/Release/")))
                {
                    Directory.CreateDirectory(Server.MapPath("~/Release/"));
                }

                this.Release = new ReleaseVO();
                this.Release.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenReleasePrimaryKey.StatelessValue));
                this.Release = EntityUtils.FillEntity(this.Release, null);

                this.Release.Projeto = EntityUtils.FillEntity(this.Release.Projeto, null);
                this.Release.Descricao = this.txtDescricao.Text;
                this.Release.Observacoes = this.txtObservacoes.Text;

                if (this.fileUpload.HasFile)
                {
                    string extencao = "";
                    // EndsWith here is case-sensitive: "pacote.zip" gets ".zip", but "pacote.ZIP"
                    // or any other ending throws the invalid-type error before anything is
                    // written.
                    if (this.fileUpload.PostedFile.FileName.EndsWith("rar"))
                    {
                        extencao = ".rar";
                    }

                    else if (this.fileUpload.PostedFile.FileName.EndsWith("zip"))
                    {
                        extencao = ".zip";
                    }
                    else
                    {
                        throw new Exception("Tipo de Arquivo Inválido (Permitidos .rar e .zip)");
                    }
                    // The file name comes from the project name, not the uploaded name. For a
                    // project named Portal, a zip upload is saved as ~/Release/Portal.zip, and
                    // SaveAs replaces an earlier file of the same name.
                    string nomeArquivo = this.Release.Projeto.Nome + extencao;
                    string pastaRelease = Path.GetFullPath(Server.MapPath("~/Release/"));
                    string caminhoArquivo = Path.GetFullPath(Path.Combine(pastaRelease, nomeArquivo));
                    // Both paths are normalized by GetFullPath. If the project name holds segments
                    // that resolve outside the release folder, the combined path no longer starts
                    // with the folder path and the upload is rejected.
                    if (!caminhoArquivo.StartsWith(pastaRelease, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new Exception("Nome de arquivo inválido.");
                    }
                    this.fileUpload.PostedFile.SaveAs(caminhoArquivo);
                    ControlUtils.ShowMessageBox("Arquivo Enviado Com Sucesso");
                    UsuarioVO user = PageUtils.GetUsuarioLogado(Page);

                    // This notification is sent only when a file was uploaded. It uses the
                    // overload without an entity manager, so it is not part of any transaction
                    // with the save below.
                    DesenvolvimentoBusiness.NotificarUsuarios(user, Release.Projeto, TipoNoticiaEnum.Release,
                                                                      "Release " + Release.Versao + " modificada em " + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + ".");

                }

                // Description and observations are saved even when no file was sent. After that,
                // the parent container is closed.
                this.Release.SaveSingleOperation();
                ControlUtils.ShowMessageBox("Release concluída com sucesso.");
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #endregion

        #region Grid FrmLoad

        /// <summary>
        /// Configures the change-log grid. AutoLoad is off, so rows appear only after Reload from
        /// LoadRelease, a confirmed entry or a delete. There is no paging or footer toolbar, rows
        /// are ordered by Id, and four unsortable columns are added.
        /// </summary>
        private void gridChange_FrmLoad(ConsultaEventArgs args)
        {
            ReleaseChangeLogVO entityInstance = new ReleaseChangeLogVO();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.SolicitacaoMudanca.Id,
                                   new ColumnMetaData
                                   {
                                       Fixed = true,
                                       Sortable = false,
                                       Header = "Solicitação",
                                       Width = 150,
                                       Renderer = new IntegerRenderer(null)
                                   });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ChangeLog,
                                   new ColumnMetaData
                                   {
                                       Sortable = false,
                                       Header = "Alterações",
                                       Width = 15,
                                       Renderer = new TextRenderer()
                                   });
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataInclusao, 
                                    new ColumnMetaData 
                                    { 
                                        Fixed = true, 
                                        Sortable = false, 
                                        Header = "Data Inclusão", 
                                        Width = 120, 
                                        Renderer = new DateTimeRenderer(null) 
                                    });
           
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataAlteracao, 
                                    new ColumnMetaData 
                                    { 
                                        Fixed = true, 
                                        Sortable = false, 
                                        Header = "Data Alterção", 
                                        Width = 120 ,
                                        Renderer = new DateTimeRenderer(null)
                                    });
        }
    

        #endregion

        #region Propriedades

        /// <summary>
        /// Narrows base.Master to WMGenericBase; if the page runs under another master type, the
        /// cast throws InvalidCastException.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        #endregion
    }
}
