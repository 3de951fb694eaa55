/*
 * Runs the monitor window, where a user picks one operator or all of them and schedules a data
 * load for that choice. The operator list is fetched when the form is shown, when the refresh
 * button is clicked and after a confirmed configuration. The list kept in operadores fills the
 * combo box and is searched again when sending. Both long operations go through RunTask, and each
 * handler sends exceptions to ShowError.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Forms.Data
{
    public partial class FrmDataSyncMonitor : FrmDialogConfirm
    {
        private const string TITLE = "VELTATEC PDV - Monitor";

        private Button btnEnviar;
        private Button btnFechar;

        /// <summary>
        /// Holds the list from the last load, in server order; the combo box entries are built from
        /// it and matched back to it by name.
        /// </summary>
        private System.Collections.Generic.IList<Operador> operadores;

        public FrmDataSyncMonitor()
        {
            InitializeComponent();
            IniComponent();
        }

        private void IniComponent()
        {
            ShowInTaskbar = true;

            createDefaultActionsKeys = false;

            Text = TITLE;
            Title = TITLE;

            var assembly = System.Reflection.Assembly.GetExecutingAssembly();

            var version = AssemblyUtils.GetVersion(assembly, true);

            var builder = new StringBuilder();

            builder.AppendFormat("[Aplicativo de Monitoramento de Cargas de PDVs]{0}", NewLine(1));
            builder.AppendFormat("[Versão: {0}]", version);

            lblInfo.Text = builder.ToString();

            notifyIcon1.Text = TITLE;
            notifyIcon1.BalloonTipTitle = TITLE;
            notifyIcon1.BalloonTipText = "Executando em segundo plano";
            // The tray icon and the window share the same default icon.
            notifyIcon1.Icon = Icon = SistemaUtils.GetDefaultIcon();

            FontSizeHelper.SetBoldFontSize(pnlLayout, FontStyle.Regular);
            FontSizeHelper.SetBoldFontSize(pnlOperadores, FontStyle.Bold);
            FontSizeHelper.SetBoldFontSize(groupOpcoes, FontStyle.Bold);
            FontSizeHelper.SetBoldFontSize(pnlOpcoes, FontStyle.Regular);

            btnAtualizar.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnAtualizar);

            // The base dialog's confirm and cancel buttons are reused as Enviar and Fechar. Only
            // Enviar gets an extra click handler here.
            btnEnviar = BtnConfirmar;
            btnEnviar.Text = "Enviar";
            btnEnviar.Click += BtnEnviar_Click;

            btnFechar = BtnCancelar;
            btnFechar.Text = "Fechar";
            btnFechar.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnSair);

            imgLogoVeltatec.Image = Veltatec.Win.UI.Properties.Resources.ImgLogoCalsalio1FundoBranco;

            Veltatec.Win.UI.Theme.VeltatecColorThemeEnviroment.SetTema(AppConfig.Sistema.Tema);
        }

        private void CarregarOperadores()
        {
            // The field is reset before loading, so a failed load leaves it null instead of
            // holding a stale list.
            operadores = null;

            cmbOperadores.Items.Clear();

            operadores = RunTask("Carregando operadores", GetOperadoresAsync);

            if (operadores is null || operadores.Count == 0)
            {
                ShowWarning(nameof(CarregarOperadores), "Não há operadores de caixa cadastrados no Sistema Gestor.");
                return;
            }

            if (operadores.Count > 1)
            {
                cmbOperadores.Items.Add("Todos");
            }

            foreach (var operador in operadores)
            {
                cmbOperadores.Items.Add(operador.Nome);
            }

            // Index 0 always exists at this point, because an empty result returned earlier.
            cmbOperadores.SelectedIndex = 0;
        }

        private void FrmDataSyncMonitor_Shown(object sender, EventArgs e)
        {
            try
            {
                CarregarOperadores();
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }

        private void BtnAtualizar_Click(object sender, EventArgs e)
        {
            try
            {
                CarregarOperadores();
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }

        private void BtnEnviar_Click(object sender, EventArgs e)
        {
            try
            {            
                // The partial-receive box is not counted here, because it only changes how the
                // chosen data is received.
                if (!chkConfiguracoes.Checked && !chkProdutos.Checked && !chkClientes.Checked)
                {
                    ShowWarning("É necessário selecionar pelo menos uma opção.");
                    return;
                }

                var cargas = new System.Collections.Generic.List<OperadorCarga>();

                if (cmbOperadores.SelectedItem.Equals("Todos"))
                {
                    foreach (var operador in operadores)
                    {
                        cargas.Add(ObterConfiguracoesCarga(operador.Id));
                    }
                }
                else
                {
                    // The name is matched without regard to case, and Find takes the first
                    // operator that matches. If nothing matches, no request is added.
                    var operador = operadores.ToList().Find(t => t.Nome.ToUpper().Equals(((string)cmbOperadores.SelectedItem).ToUpper()));

                    if (operador is not null)
                    {
                        cargas.Add(ObterConfiguracoesCarga(operador.Id));
                    }
                }

                // Nothing is sent when no operator was resolved, and no message is shown.
                if (cargas.Count == 0) return;

                // The send runs through the blocking helper. The handler rethrows SyncDataError
                // reports, and any exception skips the toast and reaches the catch below.
                RunTask("Gerando carga", async () =>
                {
                    var send = new SendData();
                    send.SyncDataError += (senderSend, eSend) => { throw eSend.Error; };

                    await send.GerarCargaOperadorAsync(cargas);
                });

                Veltatec.Win.UI.Gui.Forms.Toast.ShowInfo(this, "Carga agendada com sucesso.", 5000, 10, 10);
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }

        private void SairToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ConfigurarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The operator list is reloaded only when the configuration dialog returns true.
                if (FrmDataSyncMonitorConfig.ConfigurarEnvio())
                {
                    CarregarOperadores();
                }
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }

        private void RunTask(string msg, Func<System.Threading.Tasks.Task> function)
        {
            Veltatec.Win.UI.Helpers.BackgroundWorkerHelper.RunTask(this, msg, function, 0.01);
        }

        /// <summary>
        /// Gives the result of the awaited function back to the caller, so CarregarOperadores can
        /// assign the list directly.
        /// </summary>
        private T RunTask<T>(string msg, Func<System.Threading.Tasks.Task<T>> function)
        {
            return Veltatec.Win.UI.Helpers.BackgroundWorkerHelper.RunTask(this, msg, function, 0.01);
        }
    }
}
