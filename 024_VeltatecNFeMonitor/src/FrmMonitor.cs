/*
 * Runs the monitor window, which starts a background service, wires its integrator's events and
 * reflects progress in the content panel, the status label and the bottom-bar buttons. Monitorar
 * shows the form modally; the constructor builds the UI; Shown calls Start unless preferences say
 * the program runs as a service. Start creates the Servico on a worker task, and its OnStart event
 * hands over the integrator, whose events ConfigureIntegrator routes to the handlers below.
 * ChangeStatus events relabel the Start/Stop button, and both that button and form closing check
 * the integrator's IsParando and IsRodando flags before acting.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Monitor.Args;
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Delegates;
using Veltatec.NFe.Monitor.Enums;
using Veltatec.NFe.Monitor.Integrator;
using Veltatec.NFe.Monitor.Panels;
using Veltatec.Win.UI.Enums;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.Forms;
using Veltatec.Win.UI.Gui.Forms.Contracts;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Theme;
using Veltatec.Win.UI.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Veltatec.Win.UI.Properties;

namespace Veltatec.NFe.Monitor
{
    public partial class FrmMonitor : Form, IFrmGenerico
    {
        /// <summary>
        /// Shows the monitor as a modal dialog and disposes the form once ShowDialog returns.
        /// </summary>
        public static void Monitorar()
        {
            using (var frm = new FrmMonitor())
            {
                frm.ShowDialog();
            }
        }


        /// <summary>
        /// Read from the shared environment on every access rather than cached, so colors come from
        /// whatever theme is current at that moment.
        /// </summary>
        [Browsable(false)]
        private VeltatecColorTheme Tema => VeltatecColorThemeEnviroment.Tema;


        private const string APP_NAME = "Veltatec NF-e Monitor";
        /// <summary>
        /// Assigned only inside Start's worker task, so it stays null until that runs; every other
        /// use goes through the null-conditional operator for that reason.
        /// </summary>
        private Servico servico;

        public Queue<Toast> ToastQueue { get; } = new Queue<Toast>();

        public FrmMonitor()
        {
            InitializeComponent();
            InitComponents();
        }

        /// <summary>
        /// Runs after InitializeComponent and overrides the designer's font, title and icon, then
        /// repurposes the bottom bar's confirm and cancel buttons as Start/Stop and Exit.
        /// </summary>
        private void InitComponents()
        {
            // Keeps the designer's size and style and changes only the family.
            Font = new Font("Ubuntu", Font.Size, Font.Style);

            // The form text and the header title get the same string: the application name
            // followed by the executing assembly's version.
            Text = headerBar.Title = $"{APP_NAME} {AssemblyUtils.GetVersion(Assembly.GetExecutingAssembly(), true)}";
            Icon = ControlUtils.ExtractAssociatedIcon(typeof(FrmMonitor));

            VeltatecColorThemeHelper.AplicarTema(this);
            MostrarStatus("Parado");

            btnIniciarPararServico = bottomBar.GetBtnConfirmar();
            btnIniciarPararServico.Text = "Iniciar";
            // Enabled again only when ChangeStatus reports Stopped or Running, or when Start's
            // continuation sees a cancelled or faulted start.
            btnIniciarPararServico.Enabled = false;
            btnIniciarPararServico.SetImage(Resources.ImgBtnIniciar);
            btnIniciarPararServico.Click += BtnIniciarParaServico_Click;
            ControlUtils.ApplyColorSubstitution(btnIniciarPararServico);

            btnSair = bottomBar.GetBtnCancelar();
            btnSair.Text = "Sair";
            btnSair.SetImage(Resources.ImgBtnSair);
            btnSair.Click += BtnSair_Click;
            ControlUtils.ApplyColorSubstitution(btnSair);

            pnlMain.BackColor = Tema.MainColor;
            // Kept in a field because the integrator handlers write to this panel; they use ?. so
            // events arriving before this assignment do nothing.
            pnlNFe = new UcNFCe(this) { Dock = DockStyle.Fill };
            pnlContent.Controls.Add(pnlNFe);

            pnlContent.BackColor = Tema.TabBackColor;

            bottomBar.Font = new Font(Font.Name, 9.75F, FontStyle.Regular);
        }

        /// <summary>
        /// Goes through InvokeIfRequired so the integrator's handlers can call it whatever thread
        /// raises their events; Update repaints at once. For example "Parado" shows as "Status:
        /// Parado".
        /// </summary>
        private void MostrarStatus(string msg)
        {
            lblStatus.InvokeIfRequired(label =>
            {
                label.Text = "Status: " + msg;
                label.Update();
            });
        }

        /// <summary>
        /// Update paints the form before startup work begins. In service mode the warning is shown
        /// and Start is never called, so the Start button stays disabled.
        /// </summary>
        private void FrmMonitor_Shown(object sender, EventArgs e)
        {
            try
            {
                Update();
                if (Preferences.IsServico)
                {
                    PMessageBox.ShowWarning(this, "Veltatec NF-e Monitor está configurado para rodar como serviço.");
                    return;
                }
                Start();
            }
            catch (Exception ex)
            {
                PMessageBox.ShowError(this, ex);
            }
        }

        /// <summary>
        /// OnStart is subscribed before servico.Start is called so the handler is attached by the
        /// time the service raises it. The continuation re-enables the button only when the start
        /// is cancelled or faults; after a successful start the button state comes from
        /// ChangeStatus.
        /// </summary>
        private void Start()
        {
            TaskUtils.RunContinueWith(
                () =>
                {
                    servico = new Servico();
                    servico.OnStart += Servico_OnStart;
                    return servico.Start();
                },
                tcs =>
                {
                    if (tcs.IsCanceled)
                    {
                        btnIniciarPararServico.Enabled = true;
                    }
                    else
                    if (tcs.IsFaulted)
                    {
                        btnIniciarPararServico.Enabled = true;
                        PMessageBox.ShowError("Falha ao iniciar o Veltatec NF-e Monitor");
                    }
                });
        }

        private void Servico_OnStart(object sender, ServicoStartEventArgs e)
        {
            ConfigureIntegrator(e.Integrator);
        }

        /// <summary>
        /// Attaches the Init, Error and Sucess handlers for each of the five operations plus
        /// ChangeStatus; nothing here detaches them.
        /// </summary>
        private void ConfigureIntegrator(IIntegrator integrator)
        {
            integrator.GerarNFeInit += Integrator_GerarNFeInit;
            integrator.GerarNFeError += Integrator_GerarNFeError;
            integrator.GerarNFeSucess += Integrator_GerarNFeSucess;

            integrator.AutorizarNFeInit += Integrator_AutorizarNFeInit;
            integrator.AutorizarNFeError += Integrator_AutorizarNFeError;
            integrator.AutorizarNFeSucess += Integrator_AutorizarNFeSucess;

            integrator.CancelarNFeInit += Integrator_CancelarNFeInit;
            integrator.CancelarNFeError += Integrator_CancelarNFeError;
            integrator.CancelarNFeSucess += Integrator_CancelarNFeSucess;

            integrator.InutilizarNFeInit += Integrator_InutilizarNFeInit;
            integrator.InutilizarNFeError += Integrator_InutilizarNFeError;
            integrator.InutilizarNFeSucess += Integrator_InutilizarNFeSucess;

            integrator.ImprimirDanfeNFeInit += Integrator_ImprimirDanfeNFeInit;
            integrator.ImprimirDanfeNFeError += Integrator_ImprimirDanfeNFeError;
            integrator.ImprimirDanfeNFeSucess += Integrator_ImprimirDanfeNFeSucess;

            integrator.ChangeStatus += Integrator_ChangeStatus;
        }

        /// <summary>
        /// Each Init handler shows an in-progress message in the panel; the Error and Sucess
        /// handlers call FinalizarProcessoEvento to hide it and record a result item.
        /// </summary>
        private void Integrator_GerarNFeInit(GerarNFeEventArgs e)
        {
            pnlNFe?.ShowStatus("Gerando XML da NF-e modelo " + e.Modelo + " série " + e.Serie + " número " + e.Numero + " " + GetEmpresaInfo(e) + "...");
        }

        private void Integrator_GerarNFeError(GerarNFeEventArgs e)
        {
            FinalizarProcessoEvento(e);
        }

        /// <summary>
        /// Unlike the other success handlers, this one only hides the status and records no result
        /// item.
        /// </summary>
        private void Integrator_GerarNFeSucess(GerarNFeEventArgs e)
        {
            HideStatus();
        }

        private void Integrator_AutorizarNFeInit(AutorizarNFeEventArgs e)
        {
            pnlNFe?.ShowStatus("Autorizando NF-e modelo " + e.Modelo + " série " + e.Serie + " número " + e.Numero + " na SEFAZ " + GetEmpresaInfo(e) + "...");
        }

        private void Integrator_AutorizarNFeError(AutorizarNFeEventArgs e)
        {
            FinalizarProcessoEvento(e);
        }

        private void Integrator_AutorizarNFeSucess(AutorizarNFeEventArgs e)
        {
            FinalizarProcessoEvento(e);
        }

        private void Integrator_CancelarNFeInit(CancelarNFeEventArgs e)
        {
            pnlNFe?.ShowStatus("Cancelando NF-e modelo " + e.Modelo + " série " + e.Serie + " número " + e.Numero + " na SEFAZ " + GetEmpresaInfo(e) + "...");
        }

        private void Integrator_CancelarNFeError(CancelarNFeEventArgs e)
        {
            FinalizarProcessoEvento(e);
        }

        private void Integrator_CancelarNFeSucess(CancelarNFeEventArgs e)
        {
            FinalizarProcessoEvento(e);
        }

        private void Integrator_InutilizarNFeInit(InutilizarNFeEventArgs e)
        {
            pnlNFe?.ShowStatus("Inutilizando NF-e modelo " + e.Modelo + " série " + e.Serie + " número " + e.Numero + " na SEFAZ " + GetEmpresaInfo(e) + " ...");
        }

        private void Integrator_InutilizarNFeError(InutilizarNFeEventArgs e)
        {
            FinalizarProcessoEvento(e);
        }

        private void Integrator_InutilizarNFeSucess(InutilizarNFeEventArgs e)
        {
            FinalizarProcessoEvento(e);
        }

        private void Integrator_ImprimirDanfeNFeInit(ImprimirDanfeNFeEventArgs e)
        {
            pnlNFe?.ShowStatus("Reimprimindo DANFE da NF-e modelo " + e.Modelo + " série " + e.Serie + " número " + e.Numero + " " + GetEmpresaInfo(e) + "...");
        }

        private void Integrator_ImprimirDanfeNFeError(ImprimirDanfeNFeEventArgs e)
        {
            FinalizarProcessoEvento(e);
        }

        private void Integrator_ImprimirDanfeNFeSucess(ImprimirDanfeNFeEventArgs e)
        {
            FinalizarProcessoEvento(e);
        }

        /// <summary>
        /// Starting and Stopping disable both buttons and show "Aguarde..." with the image left
        /// unchanged (null image). Stopped offers "Iniciar" and Running offers "Parar", and both
        /// re-enable Exit. Any other value only updates the label. For example Running shows
        /// "Status: " plus its description, and the button reads "Parar".
        /// </summary>
        private void Integrator_ChangeStatus(IntegratorStatus status)
        {
            switch (status)
            {
                case IntegratorStatus.Starting:
                case IntegratorStatus.Stopping:
                    MostrarStatus(status.Description() + "...");
                    fc("Aguarde...", false, null);
                    fd(false);
                    break;

                case IntegratorStatus.Stopped:
                    MostrarStatus(status.Description());
                    fc("Iniciar", true, Resources.ImgBtnIniciar);
                    fd(true);
                    break;

                case IntegratorStatus.Running:
                    MostrarStatus(status.Description());
                    fc("Parar", true, Resources.ImgBtnCancelar);
                    fd(true);
                    break;

                default:
                    MostrarStatus(status.Description());
                    break;
            }
        }

        /// <summary>
        /// The other operations' event args are passed here too, so they convert implicitly to
        /// GerarNFeEventArgs. For example Database "db1" and EmpresaId 3 give "(db1 - Empresa: 3)".
        /// </summary>
        private string GetEmpresaInfo(GerarNFeEventArgs e)
        {
            return $"({e.Database} - Empresa: {e.EmpresaId})";
        }

        private void HideStatus()
        {
            pnlNFe?.HideStatus();
        }

        /// <summary>
        /// Hides the in-progress message and hands the panel an item holding the note's model,
        /// series, number, cStat, xMotivo and company text.
        /// </summary>
        private void FinalizarProcessoEvento(GerarNFeEventArgs e)
        {
            pnlNFe?.HideStatus(UcNFCeItem.New(e.Modelo, e.Serie, e.Numero, e.cStat, e.xMotivo, GetEmpresaInfo(e)));
        }

        /// <summary>
        /// Runs servico.Start through TaskUtils on the current scheduler. IniciarPararTaskCompleted
        /// reports any fault, and the button labels change through ChangeStatus events.
        /// </summary>
        private void IniciarServico()
        {
            TaskUtils.RunContinueWith(
                () =>
                {
                    servico?.Start();
                    return Task.CompletedTask;
                },
                IniciarPararTaskCompleted,
                TaskScheduler.Current);
        }

        /// <summary>
        /// Same pattern as IniciarServico, calling servico.Stop.
        /// </summary>
        private void PararServico()
        {
            TaskUtils.RunContinueWith(
                () =>
                {
                    servico?.Stop();
                    return Task.CompletedTask;
                },
                IniciarPararTaskCompleted,
                TaskScheduler.Current);
        }

        /// <summary>
        /// Does nothing until the integrator exists or while it is stopping; otherwise a running
        /// integrator is stopped and a stopped one started.
        /// </summary>
        private void IniciarPararServico()
        {
            if (servico?.Integrator == null)
            {
                return;
            }
            else
            if (servico.Integrator.IsParando)
            {
                return;
            }
            else
            if (servico.Integrator.IsRodando)
            {
                PararServico();
            }
            else
            {
                IniciarServico();
            }
        }

        /// <summary>
        /// Only faults are reported; a successful or cancelled task shows nothing.
        /// </summary>
        private void IniciarPararTaskCompleted(TaskCompletionResult result)
        {
            if (result.IsFaulted)
            {
                PMessageBox.ShowError(result.Exception);
            }
        }

        /// <summary>
        /// Sets the Start/Stop button's text and enabled state on the UI thread. A null image keeps
        /// the current one; a new image gets the color substitution again.
        /// </summary>
        private void fc(string text, bool enabled, Bitmap image)
        {
            btnIniciarPararServico.InvokeIfRequired(btn =>
            {
                btn.Text = text;
                btn.Enabled = enabled;

                if (image != null)
                {
                    btn.SetImage(image);
                    ControlUtils.ApplyColorSubstitution(btn);
                }

                btn.Update();
            });
        }

        /// <summary>
        /// Enables or disables the Exit button on the UI thread, so it cannot be clicked while the
        /// service is starting or stopping.
        /// </summary>
        private void fd(bool enabled)
        {
            btnSair.InvokeIfRequired(btn =>
            {
                btn.Enabled = enabled;
                btn.Update();
            });
        }

        private void BtnIniciarParaServico_Click(object sender, EventArgs e)
        {
            try
            {
                IniciarPararServico();
            }
            catch (Exception ex)
            {
                PMessageBox.ShowError(ex);
            }
        }

        private void BtnSair_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// With no integrator the form closes. While stopping, closing is cancelled silently; while
        /// running, it is cancelled with a warning toast, where 5000 is passed alongside the
        /// offsets 10, 10. Any exception also cancels the close.
        /// </summary>
        private void FrmMonitor_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (servico?.Integrator == null)
                {
                    return;
                }
                else
                if (servico.Integrator.IsParando)
                {
                    e.Cancel = true;
                    return;
                }
                else
                if (servico.Integrator.IsRodando)
                {
                    e.Cancel = true;
                    Toast.ShowWarning(this, "É necessário parar o serviço.", 5000, 10, 10);
                }
            }
            catch
            {
                e.Cancel = true;
            }
        }


        /// <summary>
        /// Draws a rectangle on the main panel in the theme's header-bar color, with the value 8F
        /// passed to DrawRectangle.
        /// </summary>
        private void PnlMain_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Tema.HeaderBarBackColor, 8F);
        }
    }
}
