/*
 * Gives the operator three ways to synchronise data: a full receive, a partial receive, and a
 * send, each started by a button or the numeric keypad keys 1 to 3. Each run goes through
 * BackgroundWorkerHelper.RunTask, and the sync objects' progress events are turned into status
 * text through taskAtual. The two static ReceberDados overloads open the same dialog modally and
 * start a receive for an operator load or a schedule from the Shown event; that receive closes the
 * form when it ends. While the dialog is open, the static SendData.PordeEnviar flag is held false,
 * and it is set back to true when the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Properties;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Args;
using PelnoDex.PDV.Business.Cadastros.Sistema;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using PelnoDex.PDV.Sistema;
using Veltatec.Util.Lib.Windows.Controls;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Forms.Data
{
    public partial class FrmDataSync : FrmDialog
    {
        #region Designer

        /// <summary>
        /// InitializeComponent creates these and places the three buttons in columns 1 to 3 of the
        /// middle row of pnlLayout, so the 50% outer columns and rows keep them centred.
        /// </summary>
        private TableLayoutPanel pnlLayout;
        private PButton btnRecebimentoTotal;
        private PButton btnRecebimentoParcial;
        private PButton btnEnvio;

        #endregion

        #region Properties

        /// <summary>
        /// Read from Global on each access; it is the owner window for the modal dialog and is used
        /// to leave inoperative mode before a receive.
        /// </summary>
        [Browsable(false)]
        private static FrmMain FrmMain => Global.FrmMain;

        #endregion

        #region Constructor

        /// <summary>
        /// Shows the dialog modally and starts the on-demand receive for the given load as soon as
        /// it appears. FrmDataSync_Shown was subscribed in the constructor, before this handler, so
        /// PordeEnviar is already false when the receive starts.
        /// </summary>
        public static void ReceberDados(OperadorCarga carga)
        {
            using (var frm = new FrmDataSync())
            {
                frm.Shown += (sender, e) =>
                {
                    // The sender is the dialog itself, so the handler works on the instance that
                    // raised Shown.
                    var sender2 = (FrmDataSync)sender;
                    try
                    {
                        sender2.Title = EnumUtils.Description(MenuDataSyncItemEnum.RecebimentoPorDemanda);

                        sender2.ReceberDadosPorDemanda(carga);
                    }
                    catch (Exception ex)
                    {
                        // Closing here means the modal dialog does not stay open when the title or
                        // the receive call throws.
                        sender2.AnalisarExcecao(ex);
                        sender2.Close();
                    }
                };

                // ShowDialog blocks until the receive closes the form; the using block then
                // disposes it.
                frm.ShowDialog(FrmMain);
            }
        }

        /// <summary>
        /// Same flow as the load overload, but only the schedule id is passed in, and the schedule
        /// is fetched again inside the background task.
        /// </summary>
        public static void ReceberDados(double agendamentoId)
        {
            using (var frm = new FrmDataSync())
            {
                frm.Shown += (sender, e) =>
                {
                    var sender2 = (FrmDataSync)sender;
                    try
                    {
                        sender2.Title = EnumUtils.Description(MenuDataSyncItemEnum.RecebimentoPorHorarioAgendado);

                        sender2.ReceberDadosPorAgendadamento(agendamentoId);
                    }
                    catch (Exception ex)
                    {
                        sender2.AnalisarExcecao(ex);
                        sender2.Close();
                    }
                };

                frm.ShowDialog(FrmMain);
            }
        }

        public FrmDataSync()
        {
            InitializeComponent();

            #region Implementacao Manual

            // Must run after InitializeComponent because it configures the buttons that
            // InitializeComponent creates.
            IniComponent();

            #endregion
        }

        #endregion

        #region IniComponent

        /// <summary>
        /// Tags each button with its menu item, sets an icon, and binds NumPad1 to NumPad3 in
        /// button order; any failure is handed to AnalisarExcecao and does not stop the
        /// constructor.
        /// </summary>
        private void IniComponent()
        {
            try
            {
                Title = "Sincronia de Dados";

                btnRecebimentoTotal.Tag = MenuDataSyncItemEnum.RecebimentoTotal;
                btnRecebimentoTotal.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnDownload);
                AddNewActionKey(btnRecebimentoTotal, Keys.NumPad1, true);

                btnRecebimentoParcial.Tag = MenuDataSyncItemEnum.RecebimentoParcial;
                btnRecebimentoParcial.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnDownload);
                AddNewActionKey(btnRecebimentoParcial, Keys.NumPad2, true);

                btnEnvio.Tag = MenuDataSyncItemEnum.Envio;
                btnEnvio.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnUpload);
                // Sending is unavailable in intervention mode; receiving stays enabled.
                btnEnvio.Enabled = !AppConfig.Ambiente.IsModoIntervencao;
                AddNewActionKey(btnEnvio, Keys.NumPad3, true);

                // Gives the full-receive button the initial focus.
                ActiveControl = btnRecebimentoTotal;
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #endregion

        #region Recebimento de Dados Task

        /// <summary>
        /// Receives only the entity groups the load asks for; the partial flag applies to products
        /// and clients but not to configurations. Whether the task succeeds, fails or has no load,
        /// the finally block sets DialogResult to OK and closes the form.
        /// </summary>
        private void ReceberDadosPorDemanda(OperadorCarga carga)
        {
            try
            {
                // With a null load nothing is logged or received, but the form still closes with
                // OK.
                if (carga == null)
                    return;

                RunTask("Recebendo dados", () =>
                {
                    // Starts as an unstarted stopwatch so the closing log can read Elapsed, which
                    // is zero then, even when a failure comes before StartNew.
                    var sw = new Stopwatch();
                    try
                    {
                        GravarLogOperadorTask("Recebimento de dados por demanda iniciado");

                        var sync = new ReceiveData();
                        sync.ReceiveDataStarted += OnReceiveDataInit;
                        sync.SaveDataInit += OnReceiveSaveDataInit;
                        sync.SaveDataFinally += OnReceiveSaveDataFinally;
                        sync.SyncDataError += OnSyncDataError;

                        try
                        {
                            sw = Stopwatch.StartNew();

                            // Each flag is checked on its own, so a load with all three flags
                            // false only confirms the load and logs a zero-length run.
                            if (carga.IsReceberConfiguracoes)
                                sync.ReceberEntidadesConfiguracoes();
                            if (carga.IsReceberProdutos)
                                sync.ReceberEntidadesProdutos(carga.IsRecebimentoParcial);
                            if (carga.IsReceberClientes)
                                sync.ReceberClientes(carga.IsRecebimentoParcial);
                        }
                        finally
                        {
                            try
                            {
                                // Runs after the receive steps even when one of them throws. A
                                // confirmation failure is only logged here, so any receive
                                // exception keeps propagating.
                                sync.ConfirmarRecebimentoCargaOperador();
                            }
                            catch (Exception ex)
                            {
                                FrmDataSync.GravarLogErroPropagar(ex, "Falha ao confirmar recebimento de dados por demanda");
                            }
                            finally
                            {
                                sw.Stop();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the failure and rethrows it, so the failure leaves the task body
                        // and RunTask does not treat the run as a success.
                        FrmDataSync.GravarLogErroPropagar(ex, "Falha ao receber dados por demanda");

                        throw;
                    }
                    finally
                    {
                        GravarLogOperadorTask("Recebimento de dados por demanda finalizado (" + sw.Elapsed.FormatTime() + ")");
                    }
                });
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
            finally
            {
                // Set even after a failure, because the dialog has no other use in this mode.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Scheduled receive. It uses the schedule's three flags, and products and clients are
        /// always received without the partial argument. The schedule is always concretised with
        /// the logged-in user's name, and failures are logged as handled errors, not as propagated
        /// ones.
        /// </summary>
        private void ReceberDadosPorAgendadamento(double agendamentoId)
        {
            try
            {
                RunTask("Recebendo dados", () =>
                {
                    var sw = new Stopwatch();
                    try
                    {
                        // O agendamento precisa ser recuperado novamente aqui, pois esta dentro de outra thread, em caso de pesquisar em outra thread, não funciona.
                        var agendamento = RecebimentoDadosAgendamentoBusiness.GetAgendamentoRecebimentoDadosById(agendamentoId);

                        // Returning here still runs the finally block, so a "finalizado" entry
                        // with zero elapsed time is written although no "iniciado" entry was.
                        if (agendamento == null)
                            return;

                        GravarLogOperadorTask("Recebimento de dados agendado iniciado");

                        var sync = new ReceiveData();
                        sync.ReceiveDataStarted += OnReceiveDataInit;
                        sync.SaveDataInit += OnReceiveSaveDataInit;
                        sync.SaveDataFinally += OnReceiveSaveDataFinally;
                        sync.SyncDataError += OnSyncDataError;

                        try
                        {
                            sw = Stopwatch.StartNew();

                            if (agendamento.IsReceberConfiguracoes)
                                sync.ReceberEntidadesConfiguracoes();
                            if (agendamento.IsReceberProdutos)
                                sync.ReceberEntidadesProdutos();
                            if (agendamento.IsReceberClientes)
                                sync.ReceberClientes();
                        }
                        finally
                        {
                            try
                            {
                                // Runs in a finally block, so the schedule is marked as done even
                                // when a receive step failed. A failure in this call is logged and
                                // does not replace the original exception.
                                RecebimentoDadosAgendamentoBusiness.ConcretizarAgendamentoRecebimentoDados(agendamento, AppConfig.Ambiente.UsuarioLogadoNome);
                            }
                            catch (Exception ex)
                            {
                                FrmDataSync.GravarLogErroTratado(ex, "Falha ao concretizar agendamento de recebimento de dados");
                            }
                            finally
                            {
                                sw.Stop();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        FrmDataSync.GravarLogErroTratado(ex, "Falha ao receber dados agendado");

                        throw;
                    }
                    finally
                    {
                        GravarLogOperadorTask("Recebimento de dados agendado finalizado (" + sw.Elapsed.FormatTime() + ")");
                    }
                });
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
            finally
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        #endregion

        #region Buttons Events

        /// <summary>
        /// If PodeReceberDados refuses, nothing runs. Otherwise the receive runs in the background,
        /// and its elapsed time feeds the success toast. An exception skips the toast and goes to
        /// AnalisarExcecao.
        /// </summary>
        private void BtnRecebimentoTotal_Click(object sender, EventArgs e)
        {
            try
            {
                if (!PodeReceberDados())
                    return;

                var timeSpan = RunTask(
                    "Recebimento de dados",
                    () => ReceberDados(MenuDataSyncItemEnum.RecebimentoTotal));

                MostrarRecimentoEfetuadoComSucesso(timeSpan);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Same flow as the full receive, but it passes RecebimentoParcial so
        /// ReceiveData.ReceberTudo gets true.
        /// </summary>
        private void BtnRecebimentoParcial_Click(object sender, EventArgs e)
        {
            try
            {
                if (!PodeReceberDados())
                    return;

                var timeSpan = RunTask(
                    "Recebimento de dados",
                    () => ReceberDados(MenuDataSyncItemEnum.RecebimentoParcial));

                MostrarRecimentoEfetuadoComSucesso(timeSpan);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void MostrarRecimentoEfetuadoComSucesso(TimeSpan timeSpan)
        {
            ToastHelper.ShowToastSucess(this, $"Recebimento de dados efetuado com sucesso ({timeSpan.FormatTime()}).");
        }

        /// <summary>
        /// Send counterpart of the receive buttons: a guard check, a background run that returns
        /// the elapsed time, then a toast.
        /// </summary>
        private void BtnEnvio_Click(object sender, EventArgs e)
        {
            try
            {
                if (!PodeEnviarDados())
                    return;

                var timeSpan = RunTask("Enviando de dados", EnviarDados);

                MostrarEnvioEfetuadoComSucesso(timeSpan);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void MostrarEnvioEfetuadoComSucesso(TimeSpan timeSpan)
        {
            ToastHelper.ShowToastSucess(this, $"Envio de dados efetuado com sucesso ({timeSpan.FormatTime()}).");
        }

        #endregion

        #region Recebimento / Envio de Dados

        /// <summary>
        /// Only RecebimentoParcial sets the partial flag; any other item, Envio included, gives a
        /// full receive. The returned time covers only ReceberTudo, not the release check.
        /// </summary>
        private TimeSpan ReceberDados(MenuDataSyncItemEnum item)
        {
            var isRecebimentoParcial = item == MenuDataSyncItemEnum.RecebimentoParcial;

            var sw = new Stopwatch();
            try
            {
                GravarLogOperadorTask($"Recebimento de dados iniciado");

                var receiveData = new ReceiveData();
                receiveData.ReceiveDataStarted += OnReceiveDataInit;
                receiveData.SaveDataInit += OnReceiveSaveDataInit;
                receiveData.SaveDataFinally += OnReceiveSaveDataFinally;
                receiveData.SyncDataError += OnSyncDataError;

                // In inoperative mode the system release is checked first. If that check throws,
                // the mode stays active and nothing is received. Otherwise the main form leaves
                // the mode before the data arrives.
                if (AppConfig.Ambiente.IsModoInoperante)
                {
                    receiveData.ChecarValidarLiberacaoSistema();

                    FrmMain.DesativarModoInoperante();
                }

                try
                {
                    sw = Stopwatch.StartNew();

                    receiveData.ReceberTudo(isRecebimentoParcial);
                }
                finally
                {
                    sw.Stop();
                }

                return sw.Elapsed;
            }
            catch (Exception ex)
            {
                // Receive failures are logged as propagated errors and then rethrown, so the click
                // handler shows them and skips the success toast.
                GravarLogTask(ex, "Falha ao receber dados", SistemaLogTipoEnum.ErroPropagar);
                throw;
            }
            finally
            {
                GravarLogOperadorTask($"Recebimento de dados finalizado ({sw.Elapsed.FormatTime()})");
            }
        }

        /// <summary>
        /// Mirrors ReceberDados for sending, except there is no inoperative-mode step and failures
        /// are logged as errors to report.
        /// </summary>
        private TimeSpan EnviarDados()
        {
            var sw = new Stopwatch();
            try
            {
                GravarLogOperadorTask($"Envio de dados iniciado");

                var sync = new SendData();
                sync.SendDataStarted += OnSendDataStarted;
                sync.SendingData += OnSendingData;
                sync.SendDataCompleted += OnSendDataCompleted;
                sync.SyncDataError += OnSyncDataError;

                try
                {
                    sw = Stopwatch.StartNew();

                    sync.EnviarTudo();
                }
                finally
                {
                    sw.Stop();
                }

                return sw.Elapsed;
            }
            catch (Exception ex)
            {
                GravarLogTask(ex, "Falha ao enviar dados", SistemaLogTipoEnum.ErroReportar);
                throw;
            }
            finally
            {
                GravarLogOperadorTask($"Envio de dados finalizado ({sw.Elapsed.FormatTime()})");
            }
        }
        #endregion

        #region Recebimento / Envio de Dados Events

        /// <summary>
        /// taskAtual is passed by ref to BackgroundWorkerHelper.RunTask. These handlers push status
        /// text through it, and the null-conditional call means no message is shown while it is
        /// unset.
        /// </summary>
        private void OnReceiveDataInit(object sender, SyncDataEventArgs e)
        {
            taskAtual?.Invoke($"Recebendo dados ({e.EntityDescription})");
        }

        private void OnReceiveSaveDataInit(object sender, SyncDataEventArgs e)
        {
            taskAtual?.Invoke($"Processando dados ({e.EntityDescription})");
        }

        private void OnReceiveSaveDataFinally(object sender, ReceiveDataSaveEventArgs e)
        {
            // Example: a description of "Produtos" with a TotalCount of 120 shows "Recebimento
            // (Produtos) efetuado com sucesso. 120 registro(s) afetados(s)".
            taskAtual?.Invoke($"Recebimento ({e.EntityDescription}) efetuado com sucesso. {e.TotalCount} registro(s) afetados(s)");
        }

        /// <summary>
        /// Shared by receive and send. It turns the reported error into an exception thrown from
        /// inside the sync object's event call, so the failure reaches the task's catch blocks and
        /// is not only reported.
        /// </summary>
        private void OnSyncDataError(object sender, SyncDataErrorEventArgs e)
        {
            throw e.Error;
        }

        private void OnSendDataStarted(object sender, SyncDataEventArgs e)
        {
            taskAtual?.Invoke($"Enviando dados ({e.EntityDescription})");
        }

        /// <summary>
        /// The ID is shown only when one is given. For example, a description of "Vendas" with an
        /// id of "42" gives "Enviando dados (Vendas) - ID: 42", while a null or empty id drops the
        /// suffix.
        /// </summary>
        private void OnSendingData(object sender, SyncDataEventArgs e)
        {
            string debugMessage;
            if (string.IsNullOrEmpty(e.EntityId))
                debugMessage = $"Enviando dados ({e.EntityDescription})";
            else
                debugMessage = $"Enviando dados ({e.EntityDescription}) - ID: {e.EntityId}";

            taskAtual?.Invoke(debugMessage);
        }

        private void OnSendDataCompleted(object sender, SyncDataCompletedEventArgs e)
        {
            taskAtual?.Invoke($"Envio ({e.EntityDescription}) efetuado com sucesso. {e.TotalCount} registro(s) afetados(s)");
        }

        #endregion

        #region Events

        /// <summary>
        /// OK simply closes the dialog; it starts no sync.
        /// </summary>
        protected override void BtnOk_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Escape closes the dialog, which also runs FrmDataSync_FormClosing and restores
        /// PordeEnviar.
        /// </summary>
        public override void OnFormKeyPress(object sender, KeyPressEventArgs e)
        {
            ControlUtils.CloseFormWhenEscapeKeyPress(this, e);
        }

        private void FrmDataSync_Shown(object sender, EventArgs e)
        {
            // The flag is static, so it affects every SendData user in the process while this
            // dialog is open.
            SendData.PordeEnviar = false;
        }

        private void FrmDataSync_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close path, including the forced Close calls after automatic receives,
            // so the flag is set back to true when the dialog closes.
            SendData.PordeEnviar = true;
        }

        #endregion

        #region Background Task

        /// <summary>
        /// Passes taskAtual by ref so the helper can set the status callback that the progress
        /// handlers above use.
        /// </summary>
        private void RunTask(string msg, Action action)
            => BackgroundWorkerHelper.RunTask(this, msg, action, ref taskAtual);

        /// <summary>
        /// Generic form used by the buttons; it returns the value of the function, here the elapsed
        /// time.
        /// </summary>
        private T RunTask<T>(string msg, Func<T> function)
            => BackgroundWorkerHelper.RunTask(this, msg, function, ref taskAtual);

        #endregion

        #region Log

        /// <summary>
        /// Static so it can be called from the background task lambdas; it records the error with
        /// the propagated-error log type.
        /// </summary>
        internal static void GravarLogErroPropagar(Exception ex, string msg)
        {
            GravarLogTask(ex, msg, SistemaLogTipoEnum.ErroPropagar);
        }

        /// <summary>
        /// Same as GravarLogErroPropagar but uses the handled-error log type, which the scheduled
        /// receive uses for its failures.
        /// </summary>
        internal static void GravarLogErroTratado(Exception ex, string msg)
        {
            GravarLogTask(ex, msg, SistemaLogTipoEnum.ErroTratado);
        }

        #endregion
    }
}
