/*
 * Edits one backup-service configuration record: an active flag, a set of folders with one default
 * folder, and a set of times, each marked for upload or not. On first load the record is found or
 * created, and its primary key goes into a hidden field. The handlers that read or change the
 * record reload it through that key with LoadBackupServicoAutomatico. Folders and times are kept
 * as JSON text on the record, so each change deserializes, edits, reserializes and saves inside a
 * transaction, then reloads the grid. The grids build their rows from that JSON, and confirming
 * the form starts or stops the service and saves the flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.Servicos.Backup;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Backup;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Recursos;
using PelnoDex.Web.Recursos.Contracts;
using PelnoDex.Web.Recursos.Backup;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Servicos.Backup
{
    public partial class FrmBackupServico : WPGenerica
    {
        /// <summary>
        /// Filled from the "TabId" query string on every load. btnBackupUpload_DirectClick prefixes
        /// it with "top." to name the tab panel where the upload configuration tab opens.
        /// </summary>
        public string TabPanelId { get; set; }

        /// <summary>
        /// The event and grid wiring runs on every request, postbacks included, because handlers
        /// attached in code are not kept between requests. Without it, the DirectEvents would find
        /// no server handler.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            TabPanelId = Request.QueryString["TabId"];
            //Eventos principais
            btnConfirmar.DirectEvents.Click.Event += btnConfirmar_Click;
            gridHorarios.PrepareGrid += gridHorarios_FrmLoad;
            gridHorarios.FillDataCustom += gridHorarios_FillDataCustom;
            gridHorarios.HiddenPreFilters = gridHorariosHiddenPreFilters;

            //Eventos de Horário
            btnConfirmarHorario.DirectClick += btnConfirmarHorario_Click;
            // Cancel only hides the window through a client-side listener. No server round trip
            // happens and the typed values stay until the next open clears them.
            btnCancelarHorario.Listeners.Click.Handler += ExtHelper.Hide(windowHorario);
            btnIncluirHorario.DirectEvents.Click.Event += btnIncluirHorario_Click;
            btnEditarHorario.DirectEvents.Click.Event += btnEditarHorario_Click;
            // Deletion goes through a yes/no confirmation that calls the public DirectMethod
            // btnExcluirHorario_Click. The answer reaches it as its bool argument, which is why
            // that method is public and takes a bool instead of event arguments.
            btnExcluirHorario.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir esse Horário?", btnExcluirHorario_Click, null, Ext.Net.MessageBox.Icon.QUESTION);

            //Eventos de Pasta
            btnConfirmarPasta.DirectClick += btnConfirmarPasta_Click;
            btnCancelarPasta.Listeners.Click.Handler += ExtHelper.Hide(windowPasta);
            btnIncluirPasta.DirectEvents.Click.Event += btnIncluirPasta_Click;
            btnExcluirPasta.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir essa Pasta?", btnExcluirPasta_Click, null, Ext.Net.MessageBox.Icon.QUESTION);
            btnMarcarPadrao.DirectEvents.Click.Event += btnMarcarPadrao_Click;
            btnBackupUpload.DirectEvents.Click.Event += btnBackupUpload_DirectClick;

            //Bind de campos obrigatórios

            BackupServicoAutomaticoVO entityInstance = new BackupServicoAutomaticoVO();
            // The instance exists only so the lambda can name the IsAtivo column for the checkbox
            // binding. It is never saved.
            chkAtivarBackup.SetDataColumn(() => entityInstance.IsAtivo);

            //Bind nos chamados ENTER para focar no botão certo
            txtPasta.NextComponentFocus = btnConfirmarPasta;
            txtHorario.NextComponentFocus = btnConfirmarHorario;
            gridPastas.PrepareGrid += gridPastas_FrmLoad;
            gridPastas.FillDataCustom += gridPastas_FillDataCustom;
            gridPastas.HiddenPreFilters = gridPastasHiddenPreFilters;

            // The record lookup or creation and the Back button setup run on the first render
            // only. Later postbacks depend on hiddenBackupServicoAutomaticoPrimaryKey still
            // holding the key written by CriarBackupServicoAutomatico.
            if (!IsPostBack)
            {
                var backup = CriarBackupServicoAutomatico();
                // Trata retorno e ação do botão voltar
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                btnVoltar.IsBlockScreen = false;

                // Seta checado a caixa de ativo.
                if (backup != null && backup.IsAtivo)
                {
                    chkAtivarBackup.Checked = true;
                }
            }
        }

        /// <summary>
        /// Opens FrmUploadServico as a tab inside the panel named by TabPanelId. It passes this
        /// page's panel client ID as TabId and the current MenuId. For example, with ClientID "p1"
        /// and MenuId 7 the query becomes "?&amp;TabId=p1&amp;MenuId=7" after the page URL.
        /// </summary>
        protected void btnBackupUpload_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var page = Repository.Paginas["~/Operacoes/Servicos/Backup/FrmUploadServico.aspx"];
                // A failure in the lookup or in opening the tab is shown as an application error
                // instead of propagating.
                ControlUtils.ShowTabCadOperacao("top." + TabPanelId, "Configurar Upload", "Configurar Upload", Page, String.Format("{0}?&TabId={1}&MenuId={2}", page.Url, pnlBackupServicoAutomatico.ClientID, MenuId), true);
            }
            catch (Exception erro)
            {
                ControlUtils.ShowApplicationError(erro.Message);
            }
        }


        /// <summary>
        /// Cria o serviço de backup automático caso não exista
        /// </summary>
        private BackupServicoAutomaticoVO CriarBackupServicoAutomatico()
        {
            // Only the first record returned is used, so the page always works on a single
            // configuration row no matter how many exist.
            BackupServicoAutomaticoVO backupServico = new BackupServicoAutomaticoVO();
            BackupServicoAutomaticoVO backupServicoList = EntityUtils.GetAll(backupServico, BackupBusiness.BackupServicoAutomaticoExpressionList, 1).FirstOrDefault();
            if (backupServicoList != null)
            {
                this.hiddenBackupServicoAutomaticoPrimaryKey.StatelessValue = backupServicoList.PrimaryKey;
            }
            else
            {
                // When no record exists, one is created as inactive and stamped with the current
                // user and time. It is saved in its own operation, outside any transaction. The
                // key is read after the save so the hidden field gets the key of the stored row.
                UsuarioVO usuario = Page.GetUsuarioLogado();
                backupServicoList = new BackupServicoAutomaticoVO();
                backupServicoList.IsAtivo = false;
                backupServicoList.UsuarioAlteracao = usuario;
                backupServicoList.DataAlteracao = DateTime.Now;
                EntityUtils.SaveSingleOperation(backupServicoList);
                this.hiddenBackupServicoAutomaticoPrimaryKey.StatelessValue = backupServicoList.PrimaryKey;
            }
            return backupServicoList;
        }

        /// <summary>
        /// Carrega o serviço de backup automático do banco.
        /// </summary>
        /// <returns>Retorna um objeto BackupServicoAutomaticoVO.</returns>
        private BackupServicoAutomaticoVO LoadBackupServicoAutomatico()
        {
            try
            {
                // The key comes from the hidden field on each call, so every caller gets a fresh
                // copy of the stored record rather than a shared object. Any failure, including an
                // empty or stale key, reaches callers only as the generic message.
                string PrimaryKey = hiddenBackupServicoAutomaticoPrimaryKey.StatelessValue.FormatString();
                var BackupServicoAutomaticoVO = new BackupServicoAutomaticoVO();
                BackupServicoAutomaticoVO = EntityUtils.FillEntity(BackupServicoAutomaticoVO, PrimaryKey, BackupBusiness.BackupServicoAutomaticoExpressionList);
                this.hiddenBackupServicoAutomaticoPrimaryKey.StatelessValue = BackupServicoAutomaticoVO.PrimaryKey;
                return BackupServicoAutomaticoVO;
            }
            catch (Exception)
            {
                throw new Exception("Erro ao carregar o Serviço de Backup Automático.");
            }
        }

        /// <summary>
        /// Confirma o botão de salvar configurações.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            // The transaction opens before the record is loaded, and only the save of the active
            // flag runs inside it.
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    var backup = LoadBackupServicoAutomatico();

                    // The default-folder check comes first. Without a default folder, the service
                    // is neither started nor stopped and nothing is saved. A default is set when
                    // the first folder is added and cleared when the last folder is deleted.
                    if (StringUtils.IsEmpty(backup.PastaPadrao))
                    {
                        throw new Exception("É necessário possuir uma pasta padrão antes de salvar as alterações do serviço de backup.");
                    }

                    // The service is started or stopped before the record is saved. A rollback in
                    // the catch below affects only the database write, not the service call
                    // already made.
                    IServicoAutomatico servicoBackup = VeltatecServiceManager.Get<BackupServicoAutomatico>();
                    if (chkAtivarBackup.Checked)
                    {
                        servicoBackup.Executar();
                    }
                    else
                    {
                        servicoBackup.Parar();
                    }

                    UsuarioVO usuario = Page.GetUsuarioLogado();
                    backup.IsAtivo = chkAtivarBackup.Checked;
                    backup.UsuarioAlteracao = usuario;
                    backup.DataAlteracao = DateTime.Now;
                    em.Save(backup);
                    em.CommitTransaction();
                }
                catch (Exception erro)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowApplicationError(erro.Message);
                }
            }
        }

        #region Eventos e métodos para Pastas

        /// <summary>
        /// Busca as pastas existentes e caso não existam cria uma coleção nova.
        /// </summary>
        /// <returns>Retorna as pastas existentes em um HashSet<string></returns>
        private HashSet<string> GetPastasExistentes()
        {
            try
            {
                var backup = LoadBackupServicoAutomatico();

                // A null Pasta becomes an empty string before deserializing. A null result becomes
                // an empty set, so callers never get null. The default string comparer is
                // case-sensitive, which is why AdicionarPasta uppercases paths before they are
                // stored or compared.
                return Ext.Net.JSON.Deserialize<HashSet<string>>(backup.Pasta ?? "") ?? new HashSet<string>();
            }
            catch (Exception erro)
            {
                throw new Exception(String.Format("Erro ao recuperar a(s) Pasta(s). Erro: {0}", erro.Message));
            }
        }

        /// <summary>
        /// Verifica se a pasta existe e se há permissão de acesso.
        /// </summary>
        private void ValidarPasta(string pastaNova)
        {
            try
            {
                // The existence check runs before the permission check. Focus moves to txtPasta
                // before each throw so the user lands back on the field. The method returns
                // normally only when both checks pass.
                if (!Directory.Exists(pastaNova))
                {
                    txtPasta.Focus();
                    throw new Exception("Pasta não encontrada, verifique o caminho até a pasta.");
                }

                if (BackupUtils.ChecarPermissao(pastaNova))
                {
                    return;
                }

                txtPasta.Focus();
                throw new Exception("Acesso negado na pasta, verifique as permissões.");
            }
            catch (Exception erro)
            {
                // Callers receive only the message text of the original exception, wrapped in a
                // new exception.
                throw new Exception(erro.Message);
            }
        }

        /// <summary>
        /// Adiciona uma nova Pasta a coleção.
        /// </summary>
        private void AdicionarPasta()
        {
            try
            {
                // Uppercasing makes "c:\dados" and "C:\DADOS" the same entry. Trailing backslashes
                // are then reduced to exactly one. For example, "d:\bkp\\" becomes "D:\BKP\\",
                // then "D:\BKP" after TrimEnd, then "D:\BKP\".
                string pastaNova = txtPasta.Text.ToUpper();

                if (StringUtils.IsEmpty(pastaNova))
                {
                    txtPasta.Focus();
                    throw new Exception("É necessário informar uma pasta.");
                }

                pastaNova = pastaNova.TrimEnd('\\');
                if (!pastaNova.Substring(pastaNova.Length - 1).Equals("\\"))
                {
                    pastaNova += "\\";
                }

                // The path is validated before any transaction opens, so a missing or inaccessible
                // folder never starts one.
                ValidarPasta(pastaNova);
                var backup = LoadBackupServicoAutomatico();

                using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                        // Duplicates are checked against the stored set after normalization. The
                        // first folder added becomes the default. For example, on an empty set,
                        // adding "D:\BKP\" sets PastaPadrao to "D:\BKP\" and Pasta to a JSON array
                        // holding that one path.
                        var lst = GetPastasExistentes();

                        if (lst.Contains(pastaNova))
                        {
                            throw new Exception("Essa pasta já esta cadastrada.");
                        }

                        if (!lst.Any())
                        {
                            backup.PastaPadrao = pastaNova;
                        }

                        lst.Add(pastaNova);

                        UsuarioVO usuario = Page.GetUsuarioLogado();
                        DateTime now = DateTime.Now;
                        backup.UsuarioAlteracao = usuario;
                        backup.DataAlteracao = now;

                        backup.Pasta = Ext.Net.JSON.Serialize(lst);

                        // Salva
                        em.Save(backup);
                        em.CommitTransaction();

                        // The grid reloads only after the commit succeeds, so it shows the saved
                        // state.
                        gridPastas.Reload();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception erro)
            {
                // Every error from validation or saving ends here as an application error dialog
                // and is not rethrown to btnConfirmarPasta_Click.
                ControlUtils.ShowApplicationError(erro.Message);
            }
        }

        /// <summary>
        /// Trata o botão de confirmar para adicionar uma pasta.
        /// </summary>
        private void btnConfirmarPasta_Click(object sender, DirectEventArgs e)
        {
            try
            {
                AdicionarPasta();
                windowPasta.Hide();
                // The fields are cleared after hiding so the next open starts empty.
                // btnIncluirPasta_Click clears them again before showing.
                ControlUtils.LimpaTodosOsCamposNoContainer(windowPasta);
            }
            catch (Exception erro)
            {
                ControlUtils.ShowMessageBox(erro.Message);
            }
        }

        /// <summary>
        /// Botão para abrir a janela de nova Pasta.
        /// </summary>
        private void btnIncluirPasta_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(windowPasta);
                windowPasta.Show();
            }
            catch (Exception erro)
            {
                ControlUtils.ShowMessageBox(erro.Message);
            }
        }

        /// <summary>
        /// Exclui uma Pasta.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Servicos.Backup", ShowMask = true)]
        public void btnExcluirPasta_Click(bool result)
        {
            try
            {
                // A false result means the user answered no, so nothing changes.
                if (!result) return;

                // A SelectedIndex below zero means no row is selected.
                if (gridPastas.RowSelecionModel.SelectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                        var pastasGet = GetPastasExistentes();
                        // The selected row's RecordID, with every "|" removed, is taken as the
                        // folder text. This is the same string stored in the set. Removing a path
                        // that is not in the set leaves it unchanged and raises no error.
                        var enderecoString = gridPastas.RowSelecionModel.SelectedRow.RecordID.Replace("|", "");
                        pastasGet.Remove(enderecoString);

                        var backup = LoadBackupServicoAutomatico();
                        backup.Pasta = Ext.Net.JSON.Serialize(pastasGet);
                        // The default moves to the first remaining folder when the deleted
                        // folder was the default. If the list becomes empty, PastaPadrao is
                        // cleared, so the check in btnConfirmar_Click fails.
                        if (backup.PastaPadrao.Equals(enderecoString))
                        {
                            backup.PastaPadrao = pastasGet.FirstOrDefault();
                        }
                        backup.UsuarioAlteracao = Page.GetUsuarioLogado();
                        backup.DataAlteracao = DateTime.Now;
                        em.Save(backup);
                        em.CommitTransaction();
                    }
                    catch (Exception)
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
                // The reload, selection clear and success message run after the using block, so
                // any failure inside skips them and goes straight to the message box.
                gridPastas.Reload();
                gridPastas.RowSelecionModel.ClearSelections();
                ControlUtils.ShowMessageBox("Pasta excluída com sucesso.");
            }
            catch (Exception erro)
            {
                ControlUtils.ShowMessageBox(erro.Message);
            }
        }

        /// <summary>
        /// Trata o botão para marcar a pasta como padrão.
        /// </summary>
        private void btnMarcarPadrao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Any selected row can be made the default. Since the rows come from the stored
                // set, the default stays one of the listed folders.
                if (gridPastas.RowSelecionModel.SelectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                        // The folder text is taken from RecordID in the same way as in
                        // btnExcluirPasta_Click. It must match the stored string exactly for the
                        // grid to show the check mark.
                        var pastaSelecionada = gridPastas.RowSelecionModel.SelectedRow.RecordID.Replace("|", "");

                        BackupServicoAutomaticoVO backup = LoadBackupServicoAutomatico();
                        backup.UsuarioAlteracao = Page.GetUsuarioLogado();
                        backup.DataAlteracao = DateTime.Now;
                        backup.PastaPadrao = pastaSelecionada;
                        em.Save(backup);
                        em.CommitTransaction();
                        gridPastas.Reload();
                    }
                    catch (Exception)
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception erro)
            {
                ControlUtils.ShowMessageBox(erro.Message);
            }
        }

        /// <summary>
        /// Preenche as Pastas do Backup baseado no objeto serializado
        /// </summary>
        private List<IEntity> gridPastas_FillDataCustom()
        {
            // The record is read once here for PastaPadrao and again inside GetPastasExistentes
            // for the folder set. Each folder becomes one row, and PastaPadrao is true only for an
            // exact string match with the stored default.
            try
            {
                var lstHorario = new List<PastaBackupVC>();
                var pastaBackup = LoadBackupServicoAutomatico();

                var lst = GetPastasExistentes();
                foreach (var pasta in lst)
                {
                    PastaBackupVC pastaAdicionar = new PastaBackupVC();
                    pastaAdicionar.Pasta = pasta;
                    if (pasta.Equals(pastaBackup.PastaPadrao))
                    {
                        pastaAdicionar.PastaPadrao = true;
                    }
                    lstHorario.Add(pastaAdicionar);
                }
                return new List<IEntity>(lstHorario);
            }
            catch (Exception erro)
            {
                // On any error the dialog is shown and an empty list is returned, so the grid
                // renders empty instead of failing its load.
                ControlUtils.ShowApplicationError(String.Format("Erro ao recuperar a(s) Pasta(s). Erro: {0}", erro.Message));
                return new List<IEntity>(new List<PastaBackupVC>());
            }
        }

        /// <summary>
        /// Configura o grid para iniciar vazio.
        /// </summary>
        private void gridPastas_FrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            // The grid uses PastaBackupVC rows supplied by gridPastas_FillDataCustom. It loads
            // automatically without pagination. Sorting is off, so rows appear in the order the
            // folder set enumerates them.
            var entityInstance = new PastaBackupVC();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;

            // The Pasta column shows the normalized, uppercased path with its trailing backslash.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pasta,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Pasta",
                    Width = 100,
                    Alignment = Ext.Net.Alignment.Left,
                    Renderer = new TextRenderer()
                });

            //Coluna para marcar as pastas que são Padrão
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PastaPadrao,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Pasta Padrão",
                    Fixed = true,
                    Width = 100,
                    Renderer = RendererUtils.GreenCheck(x => (bool)x),
                });
        }
        #endregion

        #region Eventos e métodos para Horários

        /// <summary>
        /// Busca os horários existentes e caso não existam cria uma coleção nova.
        /// </summary>
        /// <returns>Retorna os horários existentes em um Dictionary<string, bool></returns>
        private Dictionary<string, bool> GetHorariosExistentes()
        {
            try
            {
                var backup = LoadBackupServicoAutomatico();

                // Each key is a time text in "hh:mm" form and each value says whether that run
                // also uploads. Null JSON becomes an empty dictionary in the same way as the
                // folder set.
                return Ext.Net.JSON.Deserialize<Dictionary<string, bool>>(backup.Horario ?? "") ?? new Dictionary<string, bool>();
            }
            catch (Exception erro)
            {
                throw new Exception(String.Format("Erro ao recuperar o(s) Horário(s). Erro: {0}", erro.Message));
            }
        }

        /// <summary>
        /// Adiciona uma nova Horário a coleção.
        /// </summary>
        private void AdicionarHorario(string operacao)
        {
            try
            {
                // The edit marker is cleared first, before any validation. After this call,
                // whether it succeeds or fails, the next confirm counts as an inclusion unless
                // Editar is clicked again.
                hiddenHorarioOperacao.SetValueCall(null);
                //Pega o horário e armazena.
                string horarioNovo = txtHorario.GetTime().FormatTime("hh\\:mm");

                if (StringUtils.IsEmpty(horarioNovo))
                {
                    txtHorario.Focus();
                    throw new Exception("É necessário informar um horário.");
                }
                var backup = LoadBackupServicoAutomatico();

                using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                        var lst = GetHorariosExistentes();

                        // An inclusion rejects a time that is already present. An edit removes the
                        // selected row's key and then adds the new one. Editing "08:00" to "08:00"
                        // therefore only changes the upload flag. Editing it to a time held by
                        // another row makes Dictionary.Add throw, so the transaction rolls back
                        // and the error is shown.
                        if (operacao == "Incluir")
                        {
                            if (lst.Keys.Contains(horarioNovo))
                            {
                                throw new Exception("Esse horário já esta cadastrado.");
                            }
                        }
                        else
                        {
                            lst.Remove(gridHorarios.RowSelecionModel.SelectedRow.RecordID.Replace("|", ""));
                        }

                        lst.Add(horarioNovo, chkIsRealizarUpload.Checked);


                        UsuarioVO usuario = Page.GetUsuarioLogado();
                        DateTime now = DateTime.Now;
                        backup.UsuarioAlteracao = usuario;
                        backup.DataAlteracao = now;

                        backup.Horario = Ext.Net.JSON.Serialize(lst);

                        // Salva
                        em.Save(backup);
                        em.CommitTransaction();

                        // The grid reloads only after a successful commit.
                        gridHorarios.Reload();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception erro)
            {
                // Errors are shown here and not rethrown, so btnConfirmarHorario_Click continues
                // past this call.
                ControlUtils.ShowApplicationError(erro.Message);
            }
        }

        /// <summary>
        /// Botão para abrir a janela de novo Horário.
        /// </summary>
        private void btnIncluirHorario_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(windowHorario);
                windowHorario.Show();
            }
            catch (Exception erro)
            {
                ControlUtils.ShowMessageBox(erro.Message);
            }
        }

        /// <summary>
        /// Botão para abrir a janela de edição do Horário.
        /// </summary>
        private void btnEditarHorario_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Marks the next confirm as an edit. AdicionarHorario clears the marker when it
                // runs.
                hiddenHorarioOperacao.SetValueCall("Editar");
                if (gridHorarios.RowSelecionModel.SelectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }
                // The stripped RecordID is the stored time key. It fills the time field so the
                // user edits the existing value.
                var work = gridHorarios.RowSelecionModel.SelectedRow.RecordID.Replace("|", "");
                txtHorario.Text = work;
                var lst = GetHorariosExistentes();
                // The upload checkbox is cleared first and then set from the stored value of
                // the selected schedule.
                chkIsRealizarUpload.Checked = false;
                foreach (var item in lst)
                {
                    if (item.Key == work)
                    {
                        if (item.Value)
                        {
                            chkIsRealizarUpload.Checked = true;
                        }
                    }
                }
                windowHorario.Show();
            }
            catch (Exception erro)
            {
                ControlUtils.ShowApplicationError(erro.Message);
            }
        }

        /// <summary>
        /// Exclui uma Horário.
        /// </summary>
        /// <param name="result">Resultado da MessageBox de confirmação</param>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Servicos.Backup", ShowMask = true)]
        public void btnExcluirHorario_Click(bool result)
        {
            // Same flow as folder deletion: confirmation result, selection check, JSON update in a
            // transaction, then reload and message outside the using block.
            try
            {
                if (!result) return;

                if (gridHorarios.RowSelecionModel.SelectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                        var lst = GetHorariosExistentes();
                        var work = gridHorarios.RowSelecionModel.SelectedRow.RecordID.Replace("|", "");
                        // Removing a time that is not present leaves the dictionary unchanged
                        // without an error.
                        lst.Remove(work);

                        var backup = LoadBackupServicoAutomatico();
                        backup.Horario = Ext.Net.JSON.Serialize(lst);
                        backup.UsuarioAlteracao = Page.GetUsuarioLogado();
                        backup.DataAlteracao = DateTime.Now;
                        em.Save(backup);
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
                gridHorarios.Reload();
                gridHorarios.RowSelecionModel.ClearSelections();
                ControlUtils.ShowMessageBox("Horário excluído com sucesso.");
            }
            catch (Exception erro)
            {
                ControlUtils.ShowMessageBox(erro.Message);
            }
        }

        /// <summary>
        /// Trata o botão de confirmar para adicionar uma Horário.
        /// </summary>
        private void btnConfirmarHorario_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // A non-empty marker, set only by btnEditarHorario_Click, selects the edit path.
                // Otherwise the time is included as new.
                if (!string.IsNullOrEmpty(hiddenHorarioOperacao.StatelessValue.ToString()))
                {
                    AdicionarHorario("Editar");
                }
                else
                {
                    AdicionarHorario("Incluir");
                }
                windowHorario.Hide();
                ControlUtils.LimpaTodosOsCamposNoContainer(windowHorario);
            }
            catch (Exception erro)
            {
                ControlUtils.ShowMessageBox(erro.Message);
            }
        }

        /// <summary>
        /// Preenche as Horários do Backup baseado no objeto serializado
        /// </summary>
        private List<IEntity> gridHorarios_FillDataCustom()
        {
            // Each dictionary entry becomes one row: the key as Horario and the value as
            // IsRealizarUpload. On error the message is shown and an empty list keeps the grid
            // loadable.
            try
            {
                var lstHorario = new List<HorarioBackupVC>();
                var lst = GetHorariosExistentes();
                foreach (var horario in lst)
                {
                    HorarioBackupVC horarioAdicionar = new HorarioBackupVC();
                    horarioAdicionar.Horario = horario.Key;
                    horarioAdicionar.IsRealizarUpload = horario.Value;
                    lstHorario.Add(horarioAdicionar);
                }
                return new List<IEntity>(lstHorario);
            }
            catch (Exception erro)
            {
                ControlUtils.ShowApplicationError(erro.Message);
                return new List<IEntity>(new List<HorarioBackupVC>());
            }
        }

        /// <summary>
        /// Configura o grid para iniciar vazio.
        /// </summary>
        private void gridHorarios_FrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            // The grid uses HorarioBackupVC rows without pagination and loads them automatically.
            var entityInstance = new HorarioBackupVC();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            // Ordering is requested by Horario. Because keys are zero-padded "hh:mm", text order
            // equals time order: "08:00" sorts before "14:30".
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Horario);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Horario,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Horário",
                    Width = 100,
                    Alignment = Ext.Net.Alignment.Left,
                    Renderer = new TextRenderer()
                });

            // The upload flag is drawn as a green check from the bool value of each row.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsRealizarUpload,
               new ColumnMetaData
               {
                   Sortable = false,
                   Header = "Realizar Upload?",
                   Fixed = true,
                   Width = 150,
                   Renderer = RendererUtils.GreenCheck(x => (bool)x),
               });
        }
        #endregion
    }
}
