/*
 * Startup dialog of the point-of-sale: a modal form that loads the database and global
 * preferences, lists the terminal's fiscal setup as status lines, then logs an operator in and
 * runs a chain of blocking checks before handing over to the main window. CarregarConfig shows it
 * and reports success only when LiberarAmbiente has set DialogResult.OK. The Shown handler calls
 * CarregarConfigInicial, which enables the buttons and starts a five-second automatic login; any
 * button click clears the shared podeAguardarFecharTela flag to stop it. Logging in leads to
 * CarregarConfigFinal, where each check can stop the flow and leave the form open.
 * RequerAutenticacaoTerceiro grades overdue items into no prompt, supervisor authentication or
 * VELTATEC super user authentication.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.SchemaXML.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Gui.UserControls.Bars;
using Veltatec.Win.UI.Properties;
using Veltatec.Win.UI.Theme;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Sistema;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Database;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Sistema;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Exceptions;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Operacoes.NotaFiscalPropria;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Config
{
    /// <summary>
    /// Runs inside the generic base form, which supplies RunTask, ShowWarning, ShowError,
    /// GravarLogTask, NewLine and AddNewActionKey used throughout.
    /// </summary>
    public class FrmLoadConfig : FrmGenerico
    {
        #region Variáveis
        /// <summary>
        /// Third argument passed to RunTask for every task after the database load, which passes
        /// 0.5 instead.
        /// </summary>
        private const double opacity = .01;
        /// <summary>
        /// Designer caption of btnEntrar, captured once in the constructor. It is the base text for
        /// the countdown ("Entrar 5...") and for the retry caption, and it restores the button
        /// after either.
        /// </summary>
        private readonly string btnEntrarText;
        /// <summary>
        /// Chooses which login dialog BtnEntrar_Click opens: OperadorVendedor gets the
        /// operator-and-seller login, and every other value gets the plain operator login.
        /// </summary>
        private readonly PessoaEnum pessoa;
        /// <summary>
        /// Start-up mode. Any value other than Padrao switches the environment to non-fiscal in the
        /// Shown handler. GourmetAtendimentoExpress and ConsultaPreco also skip the fiscal and
        /// register checks in CarregarConfigFinal.
        /// </summary>
        private readonly ParametroEntrada parametroEntrada;
        /// <summary>
        /// Password tried silently in ConsultaPreco mode before any login dialog is shown; may be
        /// null.
        /// </summary>
        private readonly string senhaConsultaPreco;
        private ListBox listStatus;
        private FlowLayoutPanel pnlButtons;
        private Button btnConfigurar;
        private Button btnSair;
        private Button btnEntrar;
        private PictureBox imgLogoVeltatec;
        private Button btnEntrarIntervencao;
        private TableLayoutPanel pnlMain;
        private Label lblVersao;
        private UcHeaderBar titleBar;
        private Panel pnlStatus;
        private TableLayoutPanel pnlLayout;
        private Label lblFantasia;
        /// <summary>
        /// Shared flag between the countdown task and the button handlers. IniciarEntradaAutomatica
        /// sets it to true, CancelarEntradaAutomatica clears it, and the countdown only clicks
        /// Entrar if it is still true when the delay ends.
        /// </summary>
        private bool podeAguardarFecharTela = true;
        private IContainer components = null;
        #endregion

        #region Métodos Estáticos
        /// <summary>
        /// Shows the dialog modally and disposes it afterwards. The result is true only when the
        /// whole start-up chain reached LiberarAmbiente. Closing, Esc, Sair or a failure in the
        /// Shown handler all return false.
        /// </summary>
        public static bool CarregarConfig(PessoaEnum pessoa, ParametroEntrada parametroEntrada, string senhaConsultaPreco = null)
        {
            using (var form = new FrmLoadConfig(pessoa, parametroEntrada, senhaConsultaPreco))
            {
                var dialog = form.ShowDialog();
                return dialog == DialogResult.OK;
            }
        }
        #endregion

        #region Construtores

        /// <summary>
        /// Parameterless constructor that builds the controls. btnEntrarText must be read after
        /// InitializeComponent, because the designer is what sets the "Entrar" caption.
        /// </summary>
        public FrmLoadConfig()
        {
            InitializeComponent();

            InitComponentes();

            btnEntrarText = btnEntrar.Text;
        }

        /// <summary>
        /// At this point InitComponentes has set MaximumSize to the designer size. Shrinking to
        /// MinimumSize (450x200) makes the form open small while the database loads. The Shown
        /// handler then grows it back to MaximumSize.
        /// </summary>
        public FrmLoadConfig(PessoaEnum pessoa, ParametroEntrada parametroEntrada, string senhaConsultaPreco) : this()
        {
            this.pessoa = pessoa;
            this.parametroEntrada = parametroEntrada;
            this.senhaConsultaPreco = senhaConsultaPreco;
            Size = MinimumSize;
        }
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// Applies runtime settings on top of the designer. It fixes the maximum size to the
        /// current designer size and routes the title bar close button to the Sair handler. It also
        /// switches the status list from SelectionMode.None to One, so clicking a line can show its
        /// full text, and binds F12 to Entrar and Esc to Sair.
        /// </summary>
        public void InitComponentes()
        {
            CenterForm = false;
            MinimumSize = new Size(450, 200);
            MaximumSize = Size;

            FontSizeHelper.SetContentFontSize(pnlMain, FontStyle.Regular);

            pnlLayout.BackColor = Color.White;

            titleBar.Title = string.Empty;
            titleBar.CloseClick += BtnSair_Click;

            FontSizeHelper.SetTitleFontSize(lblFantasia, FontStyle.Bold);
            FontSizeHelper.SetBoldFontSize(listStatus, FontStyle.Regular);
            listStatus.SelectionMode = SelectionMode.One;

            FontSizeHelper.SetFooterFontSize(lblVersao, FontStyle.Bold);
            lblVersao.ForeColor = Color.White;

            imgLogoVeltatec.Visible = true;

            AddNewActionKey(btnEntrar, Keys.F12, true);
            AddNewActionKey(btnSair, Keys.Escape, true);
        }
        #endregion

        #region Eventos

        /// <summary>
        /// First-show sequence. The main panel is hidden while the database starts, preferences
        /// load and the fiscal/non-fiscal flag is set. After that the form is resized, centred,
        /// themed and labelled, and the panel is shown again. Only then does CarregarConfigInicial
        /// run. Any exception here is reported and closes the form, so CarregarConfig returns
        /// false.
        /// </summary>
        private void FrmLoadConfig_Shown(object sender, EventArgs e)
        {
            try
            {
                MostrarFormLoading();

                RunTask("Carregando banco de dados", () =>
                {
                    DatabaseHelper.StartDatabase(ShowMessage);
                    PreferencesHelper.LoadGlobalPreferences();
                    // Must be set before CarregarConfigInicial and FantasiaInfo run, because both
                    // branch on IsNaoFiscal.
                    AppConfig.Ambiente.IsNaoFiscal = parametroEntrada != ParametroEntrada.Padrao;
                }, 0.5);

                Size = MaximumSize;
                CenterToScreen();

                AplicarTema();
                MostrarFantasia();
                MostrarVersao();

                OcultarFormLoading();

                CarregarConfigInicial();
            }
            catch (Exception ex)
            {
                ShowError(MethodBase.GetCurrentMethod(), ExceptionUtils.GetMessages(ex));
                Close();
            }
        }

        /// <summary>
        /// Handles Esc typed while the form has focus, in addition to the Escape action key bound
        /// to btnSair.
        /// </summary>
        private void FrmLoadConfig_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar != 27)  //KeyChar = '\x001b' = Esc
                {
                    return;
                }

                e.Handled = true;   //Não deixar continuar o evento para evitar efeito sonoro do Windows
                Sair();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Draws a 2-pixel silver rule under the company name label.
        /// </summary>
        private void LblFantasia_Paint(object sender, PaintEventArgs e)
        {
            var control = (Control)sender;
            control.DrawBottonLine(e.Graphics, Color.Silver, 2f);
        }

        /// <summary>
        /// Stops the countdown, then requires super user authentication before opening the global
        /// settings. If the user confirms the settings, the theme is reapplied and the initial
        /// configuration is reloaded, so the status list reflects the new series, environment and
        /// certificate.
        /// </summary>
        private void BtnConfigurar_Click(object sender, EventArgs e)
        {
            try
            {
                CancelarEntradaAutomatica();

                if (!FrmAutenticaPessoa.AutenticarSuperUsuario(this, "Configurações"))
                {
                    return;
                }

                if (!FrmGlobalConfig.Configurar(this))
                {
                    return;
                }

                AplicarTema();
                CarregarConfigInicial();
            }
            catch (Exception ex)
            {
                ShowError(MethodBase.GetCurrentMethod(), ExceptionUtils.GetMessages(ex));
            }
        }

        /// <summary>
        /// Entry point for login, from a click, from F12 or from the countdown. When the button is
        /// in retry state, the click reloads the initial configuration instead of logging in.
        /// Otherwise it authenticates and then runs CarregarConfigFinal.
        /// </summary>
        private void BtnEntrar_Click(object sender, EventArgs e)
        {
            try
            {
                CancelarEntradaAutomatica();

                // The Tag holds a TipoOperacaoConfirmar value set by LimparTextoInicialBotaoEntrar
                // or PreencherTextoRetentativaBotaoEntrar.
                if (TryValidarRetentativa(sender))
                {
                    CarregarConfigInicial();
                    return;
                }

                var entrar = false;

                // In price-lookup mode the stored password is tried first. When it finds no
                // operator, the flow falls through to the normal login dialog below.
                if (parametroEntrada == ParametroEntrada.ConsultaPreco)
                {
                    var operador = VendedorBusiness.GetOperadorAutenticado(senhaConsultaPreco);

                    if (operador != null)
                    {
                        //Atualiza dados do ambiente
                        AppConfig.Ambiente.CarregarAmbiente(operador, operador.Vendedor, false);

                        entrar = true;
                    }
                }

                if (!entrar)
                {
                    if (pessoa == PessoaEnum.OperadorVendedor)
                    {
                        entrar = FrmAutenticaPessoa.AutenticarOperadorVendedor(this, "Login");
                    }
                    else
                    {
                        entrar = FrmAutenticaPessoa.AutenticarOperador(this, "Login");
                    }
                }

                if (!entrar)
                {
                    return;
                }

                CarregarConfigFinal();
            }
            catch (Exception ex)
            {
                //Ativa botão Sair e Configurar para permitir configuração antes de nova tentativa
                AtivarBotoesSairConfigurar();

                ShowError(MethodBase.GetCurrentMethod(), ExceptionUtils.GetMessages(ex));
            }
        }

        private void BtnSair_Click(object sender, EventArgs e)
        {
            try
            {
                Sair();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Intervention entry: super user authentication replaces the operator login, then the same
        /// final checks as Entrar run.
        /// </summary>
        private void BtnEntrarIntervencao_Click(object sender, EventArgs e)
        {
            try
            {
                CancelarEntradaAutomatica();

                if (!FrmAutenticaPessoa.AutenticarSuperUsuarioIntervencao(this, "Intervenção"))
                {
                    return;
                }

                CarregarConfigFinal();
            }
            catch (Exception ex)
            {
                //Ativa botão Sair e Configurar para permitir configuração antes de nova tentativa
                AtivarBotoesSairConfigurar();

                ShowError(MethodBase.GetCurrentMethod(), ExceptionUtils.GetMessages(ex));
            }
        }

        /// <summary>
        /// Shows the clicked status line in a message box, which is useful when a failure message
        /// is longer than the list width. The countdown is cancelled only when the line has text.
        /// </summary>
        private void ListStatus_Click(object sender, EventArgs e)
        {
            try
            {
                var msg = listStatus.SelectedItem.FormatString();

                if (msg.IsEmpty())
                {
                    return;
                }

                CancelarEntradaAutomatica();

                ShowInformation(msg);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
        #endregion

        #region Métodos Privados
        /// <summary>
        /// Resets the Entrar caption and state, disables all buttons and clears the status list,
        /// then reads the fiscal setup inside a task. The outcome decides the buttons. On success
        /// all buttons are enabled and the countdown starts. On an invalid configuration only Sair
        /// and Configurar work. On a cancel or TEF error Entrar becomes a retry button.
        /// </summary>
        private void CarregarConfigInicial()
        {
            LimparTextoInicialBotaoEntrar();
            DesativarBotoes();
            LimparStatus();

            try
            {
                try
                {
                    RunTask("Carregando configurações", () =>
                    {
                        // Clears any inoperative mode left from a previous attempt, for example
                        // after Configurar triggers a reload.
                        AppConfig.Ambiente.IsModoInoperante = false;
                        AppConfig.Ambiente.ModoInoperanteMotivo = string.Empty;

                        MostrarFantasia();

                        AcbrEcfHelper.VerificarNumeroSerieEComandoAbrirGaveta();
                        AcbrTefHelper.InitializarAtivar(this, ShowMessage, ShowWarning);

                        if (AppConfig.Ambiente.IsNaoFiscal)
                        {
                            AdicionarStatus("Modo NFC-e (-n)");
                        }
                        else
                        {
                            // The series must parse as a positive integer: "0", "-1", "abc" or an
                            // empty value throw here. The catch below turns that into a status
                            // message and moves focus to Configurar.
                            if (!int.TryParse(AppConfig.Nfce.Serie, out var serie) || serie <= 0)
                            {
                                throw new InvalidOperationException("Série " + AppConfig.Nfce.Serie + " inválida.");
                            }

                            var ambiente = EnumUtils.Description(EnumUtils.GetEnumByValue<TipoAmbiente>(AppConfig.Nfce.AmbienteNFe));

                            AdicionarStatus("Modo NFC-e");
                            AdicionarStatus(string.Format("Série: {0}", serie));
                            AdicionarStatus("Ambiente: " + ambiente);

                            // Loads the digital certificate. The first argument is false while a
                            // debugger is attached. Its issuer name becomes the last status line.
                            var certificado = NFeHelper.GetCertificadoDigital(!Debugger.IsAttached, true);
                            AdicionarStatus("Certificado: " + certificado.IssuerName.Name);
                        }
                    }, opacity);
                }
                finally
                {
                    // Sair and Configurar are re-enabled whatever happened. Entrar and Intervenção
                    // stay disabled unless a catch branch or the success path below enables them.
                    AtivarBotoesSairConfigurar();
                }
            }
            catch (InvalidOperationException ex)
            {
                MostrarFalha(ex.Message);
                btnConfigurar.Focus();
                return;
            }
            catch (OperationCanceledException)
            {
                PreencherTextoRetentativaBotaoEntrar();
                btnEntrar.Enabled = true;
                btnEntrar.Focus();
                return;
            }
            catch (TefException ex)
            {
                MostrarFalha(ex.Message);
                PreencherTextoRetentativaBotaoEntrar();
                btnEntrar.Enabled = true;
                btnEntrar.Focus();
                return;
            }
            catch (Exception ex)
            {
                MostrarFalha(ex.Message);
                btnConfigurar.Focus();
                return;
            }

            AtivarBotoes();
            IniciarEntradaAutomatica();
            btnEntrar.Focus();
        }

        /// <summary>
        /// Post-login gate. The checks run in a fixed order: database dialect, service connectivity
        /// and date, license, local date, unsent data, pending NFC-e, open register, certificate,
        /// NFC-e number update, extra information. Any check that returns false or throws stops
        /// here with the form still open and focus on a relevant button. Only when all pass does
        /// LiberarAmbiente start the main window.
        /// </summary>
        private void CarregarConfigFinal()
        {
            // The lambda returns bool, so this uses the generic TryRunTask. A thrown exception is
            // shown as a warning and counts as false.
            if (!TryRunTask("Checando dialeto de banco de dados", () =>
            {
                try
                {
                    if (DatabaseDialect.IsValidDialect(out var mensagem))
                    {
                        return true;
                    }

                    // An invalid dialect can only be overridden by the VELTATEC super user.
                    return RequerAutenticacaoVeltatec(mensagem, MessageExtraIcon.Warning);
                }
                catch (Exception ex)
                {
                    GravarLogTask(ex, SistemaLogTipoEnum.Exception);
                    throw NewInvalidOperationException2("Falha ao checar dialeto de banco de dados", ex);
                }
            }))
            {
                btnSair.Focus();
                return;
            }

            // A wrong server date blocks login. Being offline does not, because
            // TentarChecarServico reports dataValida true in that case.
            var (isOnline, isDataValida) = TentarChecarServico();

            if (!isDataValida)
            {
                btnEntrar.Focus();
                return;
            }

            // isLiberacaoChecada comes from the license call's own online result, not from the
            // service check, and is passed on to LiberarAmbiente.
            var (isLiberacaoChecada, isBloqueado) = TentarChecarLicenca(isOnline);

            if (isBloqueado)
            {
                btnEntrar.Focus();
                return;
            }

            // Blocks login when the local date is earlier than the last date the system recorded,
            // which is how a clock set backwards is caught.
            if (!TryRunTask("Checando data do " + ObterNomeAmigavelPessoa(), () =>
            {
                var ultimaData = SistemaHelper.GetUltimaData();
                var dataAtual = DateTime.Now.Date;

                if (ultimaData <= dataAtual)
                {
                    return true;
                }

                var msg = new StringBuilder();

                msg.AppendFormat("Data do {0} está inválida.{1}", ObterNomeAmigavelPessoa(), NewLine(2));
                msg.AppendFormat("Última Data Válida: {0}.{1}", ultimaData.FormatDate(), NewLine(1));
                msg.AppendFormat("Data Atual do {0}: {1}.", ObterNomeAmigavelPessoa(), dataAtual.FormatDate());

                ShowWarning(MethodBase.GetCurrentMethod(), msg.ToString());

                return false;
            }))
            {
                btnEntrar.Focus();
                return;
            }

            // Runs only when there is unsent data and a failure log with a message. Tolerance 0
            // and limit 2 mean any such failure prompts. Example: failure on the 10th, so the lock
            // date is the 12th at midnight. On the 11th a supervisor can clear it. From the 12th
            // on, only the VELTATEC user can.
            if (!TryRunTask("Checando dados não enviados para o Sistema Gestor", () =>
            {
                try
                {
                    if (!DataSyncHelper.ContemDadosParaEnviar(out var dataFalha))
                    {
                        return true;
                    }

                    var logDeFalha = LogBusiness.GetLogEnvioDadosMotivoFalha();

                    if (string.IsNullOrEmpty(logDeFalha?.Mensagem))
                    {
                        return true;
                    }

                    // When the sync helper gives no failure time, the current time is used, so the
                    // pending count is 0 days.
                    var dataHoraFalha = dataFalha ?? DateTime.Now;

                    var (requer, autenticacao, requerSenhaVeltatec, dias, dataBloqueio) = RequerAutenticacaoTerceiro(dataHoraFalha, DateTime.Now, 0, 2);

                    if (!requer)
                    {
                        return true;
                    }

                    var msg = new StringBuilder();

                    msg.AppendFormat("{0}.{1}", "Falha ao enviar dados para o Sistema Gestor", NewLine(2));
                    msg.AppendFormat("Data/Hora Falha: {0}.{1}", FormaterUtils.FormatDateTime(dataHoraFalha), NewLine(2));
                    msg.AppendFormat("Qtde Dia(s) Pendente(s): {0}.{1}", dias, NewLine(2));
                    msg.AppendFormat("{0}{1}", MontarMsgSolicitarAutenticacaoPessoa(autenticacao), NewLine(2));

                    // requerSenhaVeltatec always has a value here, because requer is true.
                    if (!requerSenhaVeltatec.Value)
                    {
                        msg.AppendFormat("Caso não seja feita a correção, o {0} será bloqueado no dia {1}.{2}", ObterNomeAmigavelPessoa(), FormaterUtils.FormatDate(dataBloqueio), NewLine(2));
                    }

                    msg.AppendFormat("Falha: {0}", NewLine(1));
                    msg.AppendLine(ObterMotivoFalhaEnvioDados(logDeFalha));

                    GravarLogTask(MethodBase.GetCurrentMethod(), "Falha ao enviar dados para o Sistema Gestor", SistemaLogTipoEnum.Exception);

                    // ExibirPergunta returns true when the user did not press OK, so cancelling
                    // the message stops login.
                    if (ExibirPergunta(msg.ToString(), "Envio de Dados", requerSenhaVeltatec.Value ? MessageBoxIcon.Error : MessageBoxIcon.Warning))
                    {
                        return false;
                    }

                    var autenticado = RequerAutenticacaoTerceiroOuVeltatec(requerSenhaVeltatec.Value, "Falha ao enviar dados para o Sistema Gestor", requerSenhaVeltatec.Value ? MessageExtraIcon.Error : MessageExtraIcon.Warning);

                    if (autenticado)
                    {
                        // After a successful override the failure logs are deleted. The next start
                        // then passes this check until a new send failure is logged.
                        LogBusiness.ApagarLogs(SistemaLogTipoEnum.FalhaEnvioDados);
                    }

                    return autenticado;
                }
                catch (Exception ex)
                {
                    GravarLogTask(ex, SistemaLogTipoEnum.Exception);
                    throw NewInvalidOperationException2("Falha ao checar dados não enviados para o Sistema Gestor", ex);
                }
            }))
            {
                btnEntrar.Focus();
                return;
            }

            // GourmetAtendimentoExpress and ConsultaPreco skip the NFC-e, register and certificate
            // checks and the NFC-e number update.
            var permiteChecagens = TypeUtils.IsNotIn(parametroEntrada, new[] { ParametroEntrada.GourmetAtendimentoExpress, ParametroEntrada.ConsultaPreco });

            // Needs the service to be online and a valid NFC-e series. The check uses the pending
            // item with the most days.
            if (isOnline & permiteChecagens && !TryRunTask("Checando NFC-es pendentes no Sistema Gestor", () =>
            {
                if (!IsNFCeAutorizada())
                {
                    return true;
                }

                var nfesPendentes = NFeHelper.GetNFesPendentes();

                if (nfesPendentes == null || nfesPendentes.Count == 0)
                {
                    return true;
                }

                var nfeMaisAntiga = nfesPendentes.OrderByDescending(x => x.TotalDias).FirstOrDefault();

                if (nfeMaisAntiga == null)
                {
                    return true;
                }

                var emissao = nfeMaisAntiga.Emissao.Value;
                var dataAtual = nfeMaisAntiga.DataAtual.Value;
                DateTime? dataBloqueioForcado = null;
                // A positive setting forces a lock before month end. Example: with 3 and a current
                // date in a 30-day month, the 1st of next month minus 3 days is the 28th. In
                // December the month wraps to January of the next year.
                var diasBloqueio = AppConfig.Nfce.QtdeDiasBloqueioAntesEncerrarMes;

                if (diasBloqueio > 0)
                {
                    var mes = dataAtual.Month == 12 ? 1 : dataAtual.Month + 1;
                    var ano = dataAtual.Month == 12 ? dataAtual.Year + 1 : dataAtual.Year;
                    dataBloqueioForcado = new DateTime(ano, mes, 1).AddDays(-diasBloqueio);
                }

                // Tolerance 5 and limit 11 days from the oldest emission. If the forced month-end
                // lock date is still ahead, RequerAutenticacaoTerceiro returns no prompt whatever
                // the age.
                var (requer, autenticacao, requerSenhaVeltatec, _, dataBloqueio) = RequerAutenticacaoTerceiro(emissao, dataAtual, 5, 11, dataBloqueioForcado);

                // Below the threshold the pending notes are only reported, filtered to the
                // configured series. If that series has none, nothing is shown.
                if (!requer)
                {
                    var info = MontarMsgPendenciasPorSerie(AppConfig.Nfce.Serie, nfesPendentes);

                    if (info.Length > 0)
                    {
                        this.InvokeIfRequired<FrmLoadConfig, DialogResult>(form => PMessageBox.Show(form, info.ToString(), "Pendências Fiscais", MessageBoxButtons.OK, MessageBoxIcon.Exclamation));
                    }

                    return true;
                }

                // With null as the series, all series are listed in the blocking message, not only
                // the configured one.
                var msg = MontarMsgPendenciasPorSerie(null, nfesPendentes);

                msg.AppendFormat("{0}{1}", MontarMsgSolicitarAutenticacaoPessoa(autenticacao), NewLine(1));

                if (!requerSenhaVeltatec.Value)
                {
                    msg.AppendFormat("{2}Caso não seja(m) protocolada(s) no Sistema Gestor, o {0} será bloqueado no dia {1}.", ObterNomeAmigavelPessoa(), FormaterUtils.FormatDate(dataBloqueio), NewLine(1));
                }

                msg.AppendFormat("{1}* Emissão Ref.: {0}.", emissao.FormatDate(), NewLine(2));

                GravarLogTask(MethodBase.GetCurrentMethod(), "Notas Fiscais pendentes no Sistema Gestor", SistemaLogTipoEnum.Exception);

                if (ExibirPergunta(msg.ToString(), "Pendências Fiscais", requerSenhaVeltatec.Value ? MessageBoxIcon.Error : MessageBoxIcon.Warning))
                {
                    return false;
                }

                return RequerAutenticacaoTerceiroOuVeltatec(requerSenhaVeltatec.Value, "Notas Fiscais pendentes no Sistema Gestor", requerSenhaVeltatec.Value ? MessageExtraIcon.Error : MessageExtraIcon.Warning);
            }))
            {
                btnEntrar.Focus();
                return;
            }

            // Open register not closed: tolerance 3 and limit 6 days from the opening time.
            // Example: opened on the 1st, no prompt until the 4th, supervisor on the 5th and 6th,
            // VELTATEC user from the 7th.
            if (permiteChecagens && !TryRunTask("Checando abertura de registradora pendente de encerramento", () =>
            {
                try
                {
                    if (!RegistradoraHelper.ContemAberturaNaoEncerrada(out var abertura))
                    {
                        return true;
                    }

                    var dataHoraAbertura = abertura.DataHoraAbertura;

                    var (requer, autenticacao, requerSenhaVeltatec, dias, dataBloqueio) = RequerAutenticacaoTerceiro(dataHoraAbertura, DateTime.Now, 3, 6);

                    if (!requer)
                    {
                        return true;
                    }

                    var msg = new StringBuilder();

                    msg.AppendFormat("{0}.{1}", "Encerramento pendente de Registradora", NewLine(2));
                    // Code and name helpers fall back to placeholder text when the operator or
                    // register record is missing.
                    msg.AppendFormat("Operador: {0} ({1}).{2}", ObterCodigoOperador(abertura), ObterNomeOperador(abertura), NewLine(1));
                    msg.AppendFormat("Registradora: {0} ({1}).{2}", ObterCodigoRegistradora(abertura), ObterNomeRegistradora(abertura), NewLine(1));
                    msg.AppendFormat("Data/Hora Abertura: {0}.{1}", FormaterUtils.FormatDateTime(dataHoraAbertura), NewLine(1));
                    msg.AppendFormat("Qtde Dia(s) Pendente(s): {0}.{1}", dias, NewLine(2));
                    msg.AppendFormat("{0}{1}", MontarMsgSolicitarAutenticacaoPessoa(autenticacao), NewLine(1));

                    if (!requerSenhaVeltatec.Value)
                    {
                        msg.AppendFormat("{2}Caso não seja feito o encerramento, o {0} será bloqueado no dia {1}.", ObterNomeAmigavelPessoa(), FormaterUtils.FormatDate(dataBloqueio), NewLine(1));
                    }

                    GravarLogTask(MethodBase.GetCurrentMethod(), "Encerramento pendente de Registradora", SistemaLogTipoEnum.Exception);

                    if (ExibirPergunta(msg.ToString(), "Registradora", MessageBoxIcon.Exclamation))
                    {
                        return false;
                    }

                    return RequerAutenticacaoTerceiroOuVeltatec(requerSenhaVeltatec.Value, "Encerramento pendente de Registradora", MessageExtraIcon.Warning);
                }
                catch (Exception ex)
                {
                    GravarLogTask(ex, SistemaLogTipoEnum.Exception);
                    throw NewInvalidOperationException2("Falha ao checar registradora pendente de encerramento", ex);
                }
            }))
            {
                btnEntrar.Focus();
                return;
            }

            // Skipped in intervention or inoperative mode and when no certificate is configured.
            // dias is the whole-day gap between the expiry date and today.
            if (permiteChecagens && !TryRunTask("Checando validade do certificado digital", () =>
            {
                if (!IsRequiredCertificadoDigital())
                {
                    return true;
                }

                try
                {
                    var certificado = NFeHelper.GetCertificadoDigital(false, false);
                    var dataExpiracao = Convert.ToDateTime(certificado.GetExpirationDateString(), Thread.CurrentThread.CurrentCulture);
                    var dataAtual = DateTime.Now.Date;
                    var dias = dataExpiracao.Date.Subtract(dataAtual).TotalDays;

                    // Grading by dias: below 0 (expired) needs supervisor authentication with an
                    // error icon, and 0 to 10 needs supervisor authentication with a warning. From
                    // 11 to 30 only a warning is shown. Above 30 nothing is shown. Example: expiry
                    // in 7 days needs a supervisor, in 20 days only a warning.
                    if (dias <= 30)
                    {
                        var msg = "O certificado ";

                        if (dias < 0)
                        {
                            msg += "está expirado desde o dia " + FormaterUtils.FormatDate(dataExpiracao, "dd/MM/yyyy HH:mm");
                        }
                        else if (dias == 0)
                        {
                            msg += "expira hoje (" + FormaterUtils.FormatDate(dataExpiracao, "dd/MM/yyyy HH:mm") + ")";
                        }
                        else
                        {
                            msg += string.Format("expira em {0} {1} ({2})", dias, dias > 1 ? "dias" : "dia", FormaterUtils.FormatDate(dataExpiracao, "dd/MM/yyyy HH:mm"));
                        }

                        if (dias < 0)
                        {
                            return RequerAutenticacaoTerceiro(msg, MessageExtraIcon.Error);
                        }

                        if (dias <= 10)
                        {
                            return RequerAutenticacaoTerceiro(msg, MessageExtraIcon.Warning);
                        }

                        ShowWarning(MethodBase.GetCurrentMethod(), msg);
                    }

                    return true;
                }
                catch (InvalidOperationException ex)
                {
                    if (AppConfig.Ambiente.IsNaoFiscal)
                    {
                        return RequerAutenticacaoTerceiro(ex.Message, MessageExtraIcon.Error);
                    }

                    throw NewInvalidOperationException2("Falha ao checar validade do certificado digital", ex);
                }
                catch (Exception ex)
                {
                    GravarLogTask(ex, SistemaLogTipoEnum.Exception);
                    throw NewInvalidOperationException2("Falha ao checar validade do certificado digital", ex);
                }
            }))
            {
                btnConfigurar.Focus();
                return;
            }

            // Same online, mode and series conditions as the pending NFC-e check. This is a plain
            // RunTask, so a failure propagates to the calling button handler.
            if (isOnline & permiteChecagens && IsNFCeAutorizada())
            {
                RunTask("Atualizando último número da NFC-e", () =>
                {
                    NFeHelper.AtualizarUltimoNumeroNFCe(this);
                }, opacity);
            }

            // CarregarInformacoesExtras is void, so the Action overload is used.
            if (!TryRunTask("Carregando informações extras", CarregarInformacoesExtras))
            {
                btnEntrar.Focus();
                return;
            }

            LiberarAmbiente(isLiberacaoChecada);
        }

        /// <summary>
        /// Counts down 5, 4, 3, 2, 1 on a background task. Each second the button caption is
        /// updated through the captured UI synchronization context. When the loop ends, the
        /// continuation restores the caption and clicks Entrar unless the flag was cleared
        /// meanwhile. The flag is checked before each tick and again in the continuation, so a
        /// click at any moment cancels the automatic login.
        /// </summary>
        private void IniciarEntradaAutomatica()
        {
            // Captured on the calling thread so that PostCallback can marshal caption changes back
            // to it from the delayed loop.
            var context = SynchronizationContext.Current;
            podeAguardarFecharTela = true;

            TaskUtils.RunContinueWith(async () =>
            {
                try
                {
                    var contador = 5;

                    do
                    {
                        if (!podeAguardarFecharTela)
                        {
                            return;
                        }

                        // Copies the counter so the posted callback shows this tick's value, not a
                        // later one.
                        var segundos = contador;
                        PdvControlExtension.PostCallback(btnEntrar, btn => btn.Text = string.Format("{0} {1}...", btnEntrarText, segundos), context);

                        await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);
                        contador--;
                    }
                    while (contador > 0);
                }
                catch (Exception ex)
                {
                    GravarLogTask(ex, SistemaLogTipoEnum.Exception);
                }
            }, () =>
            {
                try
                {
                    btnEntrar.Text = btnEntrarText;

                    if (!podeAguardarFecharTela)
                    {
                        return;
                    }

                    BtnEntrar_Click(btnEntrar, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    GravarLogTask(ex, SistemaLogTipoEnum.Exception);
                }
            });
        }

        /// <summary>
        /// Clears the shared flag. Every button handler and the status click call this first, so
        /// user action always wins over the countdown.
        /// </summary>
        private void CancelarEntradaAutomatica()
        {
            podeAguardarFecharTela = false;
        }

        /// <summary>
        /// Cancels the countdown before closing, so the pending continuation does not click Entrar
        /// on a form that is closing.
        /// </summary>
        private void Sair()
        {
            CancelarEntradaAutomatica();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Reapplied after Configurar, because the configured theme may have changed.
        /// </summary>
        private void AplicarTema()
        {
            btnEntrar.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnConfirmar);
            btnSair.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnSair);
            btnConfigurar.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnConfigurar);
            btnEntrarIntervencao.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnLocked);

            VeltatecColorThemeHelper.AplicarTema(this, AppConfig.Sistema.Tema);

            borderColor = VeltatecColorThemeEnviroment.Tema.ContentBorderColor;
            BackColor = VeltatecColorThemeEnviroment.Tema.MainColor;
            lblFantasia.ForeColor = VeltatecColorThemeEnviroment.Tema.MainColor;

            Invalidate();
        }

        private void MostrarVersao()
        {
            lblVersao.BeginInvokeIfRequired(label => label.Text = VersionInfo());
        }

        private void MostrarFantasia()
        {
            lblFantasia.BeginInvokeIfRequired(label => label.Text = FantasiaInfo());
        }

        private void MostrarStatusCarregando(string msg)
        {
            AdicionarStatus(msg + "...");
        }

        /// <summary>
        /// Adds a line and scrolls so the newest one stays visible. Example: a 200-pixel client
        /// area with 20-pixel items shows 10 lines, so with 15 items TopIndex becomes 15 - 10 + 1 =
        /// 6. The list height is then set to fit every item.
        /// </summary>
        private void AdicionarStatus(string msg)
        {
            listStatus.BeginInvokeIfRequired(pList =>
            {
                pList.Items.Add(msg);

                var itensVisiveis = pList.ClientSize.Height / pList.ItemHeight;
                pList.TopIndex = Math.Max(pList.Items.Count - itensVisiveis + 1, 0);

                if (pList.Items.Count > 0)
                {
                    pList.Height = pList.ItemHeight * pList.Items.Count;
                }
            });
        }

        private void LimparStatus()
        {
            listStatus.BeginInvokeIfRequired(list => list.Items.Clear());
        }

        /// <summary>
        /// Single switch for the four buttons. AtivarBotoesSairConfigurar re-enables only two of
        /// them after failures.
        /// </summary>
        private void AtivarDesativarBotoes(bool b)
        {
            btnEntrar.Enabled = b;
            btnSair.Enabled = b;
            btnConfigurar.Enabled = b;
            btnEntrarIntervencao.Enabled = b;
        }

        private void AtivarBotoes()
        {
            AtivarDesativarBotoes(true);
        }

        private void DesativarBotoes()
        {
            AtivarDesativarBotoes(false);
        }

        private void AtivarBotoesSairConfigurar()
        {
            btnSair.Enabled = true;
            btnConfigurar.Enabled = true;
        }

        /// <summary>
        /// Decides whether an overdue item (failed data send, pending NFC-e, open register) blocks
        /// login. Returns requer=false, meaning no prompt, when a forced lock date is still in the
        /// future or the item is within its tolerance. Otherwise a supervisor can clear it, and
        /// once the lock date has been reached only the VELTATEC super user can.
        /// </summary>
        private static (bool requer, string autenticacao, bool? requerSenhaVeltatec, double? dias, DateTime? dataBloqueio) RequerAutenticacaoTerceiro(DateTime dataHora, DateTime dataHoraAtual, int toleranciaDias, int maxDias, DateTime? dataBloqueioForcado = null)
        {
            // A forced lock date still in the future suppresses the prompt completely, even if the
            // item is past its normal tolerance.
            if (dataBloqueioForcado.HasValue && dataBloqueioForcado.Value > dataHoraAtual)
            {
                return (false, null, null, null, null);
            }

            // Counts calendar days and ignores the time of day. An item from 23:59 yesterday
            // counts as 1 day.
            var dias = (dataHoraAtual.Date - dataHora.Date).TotalDays;

            // A tolerance of 0 disables this shortcut, so every pending item needs authentication.
            if (toleranciaDias > 0 && dias <= toleranciaDias)
            {
                return (false, null, null, null, null);
            }

            var autenticacao = "de um supervisor";
            var requerSenhaVeltatec = false;
            var isFimDeSemana = CollectionUtils.In(dataHoraAtual.DayOfWeek, new[] { DayOfWeek.Saturday, DayOfWeek.Sunday });
            var dataBloqueio = dataBloqueioForcado ?? dataHora.Date.AddDays(maxDias);

            // At the weekend, a lock due within two days is moved to the following Monday. On
            // Saturday a lock on Saturday (0 days) or Sunday (1 day) moves to Monday. On Sunday a
            // lock on Sunday (0 days) moves to Monday.
            if (isFimDeSemana)
            {
                var diasParaBloqueio = Convert.ToInt32((dataBloqueio.Date - dataHoraAtual.Date).TotalDays);

                if (diasParaBloqueio <= 2)
                {
                    if (dataHoraAtual.DayOfWeek == DayOfWeek.Saturday)
                    {
                        dataBloqueio = AdiarDataBloqueio(dataBloqueio, 2 - diasParaBloqueio);
                    }
                    else if (dataHoraAtual.DayOfWeek == DayOfWeek.Sunday)
                    {
                        dataBloqueio = AdiarDataBloqueio(dataBloqueio, 1 - diasParaBloqueio);
                    }
                }
            }

            // dataBloqueio is a midnight value compared with the current date and time. Once the
            // lock day has started, the item needs the VELTATEC user.
            if (dataBloqueio <= dataHoraAtual)
            {
                autenticacao = "do usuário VELTATEC";
                requerSenhaVeltatec = true;
            }

            return (true, autenticacao, requerSenhaVeltatec, dias, dataBloqueio);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. A four-row main table holds the title bar, logo, content and version.
        /// The content table holds the company name, status list and right-to-left button row with
        /// Sair, Entrar, Configurar and Intervenção. The Shown, KeyPress, Click and Paint handlers
        /// are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlMain = new System.Windows.Forms.TableLayoutPanel();
            this.lblVersao = new System.Windows.Forms.Label();
            this.titleBar = new Veltatec.Win.UI.Gui.UserControls.Bars.UcHeaderBar();
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnSair = new System.Windows.Forms.Button();
            this.btnEntrar = new System.Windows.Forms.Button();
            this.btnConfigurar = new System.Windows.Forms.Button();
            this.btnEntrarIntervencao = new System.Windows.Forms.Button();
            this.pnlStatus = new System.Windows.Forms.Panel();
            this.listStatus = new System.Windows.Forms.ListBox();
            this.lblFantasia = new System.Windows.Forms.Label();
            this.imgLogoVeltatec = new System.Windows.Forms.PictureBox();
            this.pnlMain.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.pnlStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogoVeltatec)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.ColumnCount = 1;
            this.pnlMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlMain.Controls.Add(this.lblVersao, 0, 3);
            this.pnlMain.Controls.Add(this.titleBar, 0, 0);
            this.pnlMain.Controls.Add(this.pnlLayout, 0, 2);
            this.pnlMain.Controls.Add(this.imgLogoVeltatec, 0, 1);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(1, 1);
            this.pnlMain.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.RowCount = 4;
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.Size = new System.Drawing.Size(699, 618);
            this.pnlMain.TabIndex = 0;
            // 
            // lblVersao
            // 
            this.lblVersao.AutoSize = true;
            this.lblVersao.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblVersao.Location = new System.Drawing.Point(20, 585);
            this.lblVersao.Margin = new System.Windows.Forms.Padding(20, 1, 20, 20);
            this.lblVersao.Name = "lblVersao";
            this.lblVersao.Size = new System.Drawing.Size(659, 13);
            this.lblVersao.TabIndex = 2;
            this.lblVersao.Text = "Info - Versão";
            this.lblVersao.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // titleBar
            // 
            this.titleBar.BackColor = System.Drawing.Color.Black;
            this.titleBar.CloseBox = true;
            this.titleBar.ColorTheme = Veltatec.Win.UI.Enums.ColorThemeEnum.Black;
            this.titleBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.titleBar.Location = new System.Drawing.Point(0, 0);
            this.titleBar.Margin = new System.Windows.Forms.Padding(0);
            this.titleBar.MaximizeBox = false;
            this.titleBar.MinimizeBox = false;
            this.titleBar.MoveParentForm = true;
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(699, 32);
            this.titleBar.TabIndex = 0;
            this.titleBar.Tag = "1";
            this.titleBar.Title = "Configurações";
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.pnlButtons, 0, 3);
            this.pnlLayout.Controls.Add(this.pnlStatus, 0, 2);
            this.pnlLayout.Controls.Add(this.lblFantasia, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(20, 102);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(20);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(20);
            this.pnlLayout.RowCount = 4;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(659, 462);
            this.pnlLayout.TabIndex = 1;
            // 
            // pnlButtons
            // 
            this.pnlButtons.AutoSize = true;
            this.pnlButtons.Controls.Add(this.btnSair);
            this.pnlButtons.Controls.Add(this.btnEntrar);
            this.pnlButtons.Controls.Add(this.btnConfigurar);
            this.pnlButtons.Controls.Add(this.btnEntrarIntervencao);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.pnlButtons.Location = new System.Drawing.Point(21, 403);
            this.pnlButtons.Margin = new System.Windows.Forms.Padding(1);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Padding = new System.Windows.Forms.Padding(1);
            this.pnlButtons.Size = new System.Drawing.Size(617, 38);
            this.pnlButtons.TabIndex = 3;
            // 
            // btnSair
            // 
            this.btnSair.BackColor = System.Drawing.Color.White;
            this.btnSair.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnSair.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnSair.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnSair.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnSair.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSair.ForeColor = System.Drawing.Color.Black;
            this.btnSair.Location = new System.Drawing.Point(493, 1);
            this.btnSair.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnSair.Name = "btnSair";
            this.btnSair.Size = new System.Drawing.Size(122, 36);
            this.btnSair.TabIndex = 3;
            this.btnSair.Text = "Sair";
            this.btnSair.UseVisualStyleBackColor = false;
            this.btnSair.Click += new System.EventHandler(this.BtnSair_Click);
            // 
            // btnEntrar
            // 
            this.btnEntrar.BackColor = System.Drawing.Color.White;
            this.btnEntrar.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnEntrar.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnEntrar.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnEntrar.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnEntrar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnEntrar.ForeColor = System.Drawing.Color.Black;
            this.btnEntrar.Location = new System.Drawing.Point(366, 1);
            this.btnEntrar.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnEntrar.Name = "btnEntrar";
            this.btnEntrar.Size = new System.Drawing.Size(122, 36);
            this.btnEntrar.TabIndex = 2;
            this.btnEntrar.Text = "Entrar";
            this.btnEntrar.UseVisualStyleBackColor = false;
            this.btnEntrar.Click += new System.EventHandler(this.BtnEntrar_Click);
            // 
            // btnConfigurar
            // 
            this.btnConfigurar.BackColor = System.Drawing.Color.White;
            this.btnConfigurar.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnConfigurar.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnConfigurar.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnConfigurar.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnConfigurar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConfigurar.ForeColor = System.Drawing.Color.Black;
            this.btnConfigurar.Location = new System.Drawing.Point(239, 1);
            this.btnConfigurar.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnConfigurar.Name = "btnConfigurar";
            this.btnConfigurar.Size = new System.Drawing.Size(122, 36);
            this.btnConfigurar.TabIndex = 1;
            this.btnConfigurar.Text = "Configurar";
            this.btnConfigurar.UseVisualStyleBackColor = false;
            this.btnConfigurar.Click += new System.EventHandler(this.BtnConfigurar_Click);
            // 
            // btnEntrarIntervencao
            // 
            this.btnEntrarIntervencao.BackColor = System.Drawing.Color.White;
            this.btnEntrarIntervencao.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnEntrarIntervencao.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnEntrarIntervencao.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnEntrarIntervencao.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnEntrarIntervencao.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnEntrarIntervencao.ForeColor = System.Drawing.Color.Black;
            this.btnEntrarIntervencao.Location = new System.Drawing.Point(104, 1);
            this.btnEntrarIntervencao.Margin = new System.Windows.Forms.Padding(0);
            this.btnEntrarIntervencao.Name = "btnEntrarIntervencao";
            this.btnEntrarIntervencao.Size = new System.Drawing.Size(130, 36);
            this.btnEntrarIntervencao.TabIndex = 0;
            this.btnEntrarIntervencao.Text = "Intervenção";
            this.btnEntrarIntervencao.UseVisualStyleBackColor = false;
            this.btnEntrarIntervencao.Click += new System.EventHandler(this.BtnEntrarIntervencao_Click);
            // 
            // pnlStatus
            // 
            this.pnlStatus.Controls.Add(this.listStatus);
            this.pnlStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlStatus.Location = new System.Drawing.Point(21, 55);
            this.pnlStatus.Margin = new System.Windows.Forms.Padding(1, 10, 1, 10);
            this.pnlStatus.Name = "pnlStatus";
            this.pnlStatus.Padding = new System.Windows.Forms.Padding(1, 5, 1, 5);
            this.pnlStatus.Size = new System.Drawing.Size(617, 337);
            this.pnlStatus.TabIndex = 1;
            // 
            // listStatus
            // 
            this.listStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listStatus.Location = new System.Drawing.Point(1, 5);
            this.listStatus.Margin = new System.Windows.Forms.Padding(0);
            this.listStatus.Name = "listStatus";
            this.listStatus.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.listStatus.Size = new System.Drawing.Size(615, 327);
            this.listStatus.TabIndex = 2;
            this.listStatus.TabStop = false;
            this.listStatus.Click += new System.EventHandler(this.ListStatus_Click);
            // 
            // lblFantasia
            // 
            this.lblFantasia.AutoSize = true;
            this.lblFantasia.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblFantasia.Location = new System.Drawing.Point(21, 21);
            this.lblFantasia.Margin = new System.Windows.Forms.Padding(1);
            this.lblFantasia.Name = "lblFantasia";
            this.lblFantasia.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.lblFantasia.Size = new System.Drawing.Size(617, 23);
            this.lblFantasia.TabIndex = 0;
            this.lblFantasia.Text = "Empresa";
            this.lblFantasia.Paint += new System.Windows.Forms.PaintEventHandler(this.LblFantasia_Paint);
            // 
            // imgLogoVeltatec
            // 
            this.imgLogoVeltatec.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imgLogoVeltatec.Image = global::PelnoDex.PDV.Properties.Resources.ImgLogoPDV;
            this.imgLogoVeltatec.Location = new System.Drawing.Point(0, 32);
            this.imgLogoVeltatec.Margin = new System.Windows.Forms.Padding(0);
            this.imgLogoVeltatec.Name = "imgLogoVeltatec";
            this.imgLogoVeltatec.Size = new System.Drawing.Size(699, 50);
            this.imgLogoVeltatec.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgLogoVeltatec.TabIndex = 3;
            this.imgLogoVeltatec.TabStop = false;
            // 
            // FrmLoadConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(701, 620);
            this.Controls.Add(this.pnlMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmLoadConfig";
            this.ShowInTaskbar = true;
            this.Text = "VELTATEC-PDV";
            this.Shown += new System.EventHandler(this.FrmLoadConfig_Shown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FrmLoadConfig_KeyPress);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlButtons.ResumeLayout(false);
            this.pnlStatus.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgLogoVeltatec)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Update forces an immediate repaint, so hiding or showing the panel is visible before the
        /// blocking database load starts.
        /// </summary>
        private void ExibirPainelPrincipal(bool b)
        {
            pnlMain.Visible = b;
            Update();
        }

        private void MostrarFormLoading()
        {
            ExibirPainelPrincipal(false);
        }

        private void OcultarFormLoading()
        {
            ExibirPainelPrincipal(true);
        }

        /// <summary>
        /// Throws if the sender is not a Button. It reads the state that CarregarConfigInicial
        /// writes into btnEntrar.Tag.
        /// </summary>
        private static bool TryValidarRetentativa(object sender)
        {
            var operacao = (TipoOperacaoConfirmar)((Button)sender).Tag;
            return operacao == TipoOperacaoConfirmar.Retentar;
        }

        private void LimparTextoInicialBotaoEntrar()
        {
            btnEntrar.Text = btnEntrarText;
            btnEntrar.Tag = TipoOperacaoConfirmar.Entrar;
        }

        /// <summary>
        /// Relies on the captured caption containing "Entrar". If it does not, the text stays the
        /// same while the Tag still switches to retry.
        /// </summary>
        private void PreencherTextoRetentativaBotaoEntrar()
        {
            btnEntrar.Text = btnEntrarText.Replace("Entrar", "Retentar");
            btnEntrar.Tag = TipoOperacaoConfirmar.Retentar;
        }

        private void MostrarFalha(string msg)
        {
            LimparStatus();
            AdicionarStatus(msg);
        }

        internal static string ObterNomeAmigavelPessoa()
        {
            return SistemaUtils.GetFriendlyName();
        }

        /// <summary>
        /// True in intervention mode or inoperative mode. Both skip the certificate check and the
        /// extra information load.
        /// </summary>
        internal static bool IsModoInoperanteIntervencao()
        {
            return AppConfig.Ambiente.IsModoIntervencao || AppConfig.Ambiente.IsModoInoperante;
        }

        internal static bool IsRequiredCertificadoDigital()
        {
            return !IsModoInoperanteIntervencao() && !string.IsNullOrEmpty(AppConfig.Nfce.CertificadoDigital);
        }

        internal static string MontarMsgSolicitarAutenticacaoPessoa(string pPessoa)
        {
            return "Será necessário autenticação " + pPessoa + " para continuar.";
        }

        /// <summary>
        /// Wraps the inner exception and repeats its message after a colon and two line breaks, so
        /// the warning shown by TryRunTask includes the cause.
        /// </summary>
        internal static Exception NewInvalidOperationException2(string msg, Exception innerException)
        {
            msg += ":" + NewLine(2) + innerException.Message;
            return new InvalidOperationException(msg, innerException);
        }

        /// <summary>
        /// Opens supervisor authentication on the form's thread, because the check lambdas call it
        /// from inside RunTask. It returns whether authentication succeeded.
        /// </summary>
        private bool RequerAutenticacaoTerceiro(string pMsg, MessageExtraIcon pExtraIcon)
        {
            return this.InvokeIfRequired<FrmLoadConfig, bool>((form) => FrmAutenticaPessoa.AutenticarSupervisor(form, "Login", pMsg, pExtraIcon, false));
        }

        private bool RequerAutenticacaoVeltatec(string pExtra, MessageExtraIcon pExtraIcon)
        {
            return this.InvokeIfRequired<FrmLoadConfig, bool>((form) => FrmAutenticaPessoa.AutenticarSuperUsuario(form, "Login", pExtra, pExtraIcon, false));
        }

        /// <summary>
        /// The result is inverted: true means the user dismissed the message without OK, and
        /// callers treat that as stop.
        /// </summary>
        private bool ExibirPergunta(string pMessage, string pTitle, MessageBoxIcon pMessageBoxIcon)
        {
            return this.InvokeIfRequired<FrmLoadConfig, bool>((form) => !(PMessageBox.Show(form, pMessage, pTitle, MessageBoxButtons.OKCancel, pMessageBoxIcon) == DialogResult.OK));
        }

        /// <summary>
        /// Chooses the VELTATEC super user prompt when the lock date has passed, otherwise the
        /// supervisor prompt.
        /// </summary>
        private bool RequerAutenticacaoTerceiroOuVeltatec(bool pRequerSenhaVeltatec, string pMessage, MessageExtraIcon pExtraIcon)
        {
            return pRequerSenhaVeltatec ? RequerAutenticacaoVeltatec(pMessage, pExtraIcon) : RequerAutenticacaoTerceiro(pMessage, pExtraIcon);
        }

        internal static bool IsNFCeAutorizada()
        {
            return NFeHelper.ContemSerieNFCeValida();
        }

        private static string ObterCodigoOperador(FinanceiroRegistradoraAberturaVO abertura)
        {
            var vo = abertura.Operador;
            // When the Operador reference is null, the id is read through GetFieldValue, so the
            // code can still be shown next to the placeholder name.
            return Convert.ToString(vo != null ? vo.Id : abertura.GetFieldValue<FinanceiroRegistradoraAberturaVO, double>(entity => entity.Operador.Id));
        }

        private static string ObterNomeOperador(FinanceiroRegistradoraAberturaVO abertura)
        {
            return abertura.Operador?.DefaultText ?? "Operador Inválido - Verifique o cadastro no Sistema Gestor";
        }

        private static string ObterCodigoRegistradora(FinanceiroRegistradoraAberturaVO abertura)
        {
            var vo = abertura.Registradora;
            return Convert.ToString(vo != null ? vo.Id : abertura.GetFieldValue<FinanceiroRegistradoraAberturaVO, double>(entity => entity.Registradora.Id));
        }

        private static string ObterNomeRegistradora(FinanceiroRegistradoraAberturaVO abertura)
        {
            return abertura.Registradora?.DefaultText ?? "Registradora Inválida - Verifique o cadastro no Sistema Gestor";
        }

        /// <summary>
        /// Trims the log message and caps it at 400 characters plus "...". Example: a
        /// 1,000-character message becomes 403 characters.
        /// </summary>
        private static string ObterMotivoFalhaEnvioDados(SistemaLogVO logDeFalha)
        {
            var msg = logDeFalha.Mensagem.Trim();

            if (msg.Length > 400)
            {
                msg = msg.Substring(0, 400) + "...";
            }

            return msg;
        }

        /// <summary>
        /// Returns online from the service check. dataValida is false only when the service
        /// answered with a parsable date ("yyyy-MM-ddTHH:mm:sszzz") whose date part differs from
        /// the local date. An unparsable date or an offline service counts as valid.
        /// </summary>
        private (bool online, bool dataValida) TentarChecarServico()
        {
            var (isOnline, errorMessage, dataHora) = RunTask<(bool, string, string)>("Checando conectividade com o Sistema Gestor", WebServiceUtils.ChecarServicoAsync, opacity);

            if (!isOnline)
            {
                ShowWarning(MethodBase.GetCurrentMethod(), "Falha ao checar conectividade com o Sistema Gestor:" + NewLine(2) + errorMessage);
            }
            else
            {
                //Validar se a data do pessoa que está usando é a mesma do Webservice
                var webServiceUltimaData = ConvertibleUtils.ToTryDateTime(dataHora, "yyyy-MM-ddTHH:mm:sszzz");

                if (webServiceUltimaData.HasValue)
                {
                    var webServiceData = webServiceUltimaData.Value.Date;
                    var sistemaData = DateTime.Now.Date;

                    if (webServiceData != sistemaData)
                    {
                        var msg = new StringBuilder();

                        msg.AppendFormat("Data do {0} incompatível com a data do Webservice.{1}", ObterNomeAmigavelPessoa(), NewLine(2));
                        msg.AppendFormat("Data Atual do Webservice: {0}.{1}", webServiceData.FormatDate(), NewLine(1));
                        msg.AppendFormat("Data Atual do {0}: {1}.", ObterNomeAmigavelPessoa(), sistemaData.FormatDate());

                        ShowWarning(MethodBase.GetCurrentMethod(), msg.ToString());

                        return (isOnline, false);
                    }
                }
            }
            return (isOnline, true);
        }

        private (bool online, bool licLocked) TentarChecarLicenca(bool pIsOnline)
        {
            // 1) Atualiza sempre a informação
            // 2) Qualquer bloqueio impede entrada no sistema
            var (isOnline, isLocked, message, errorMessage) = RunTask<(bool, bool, string, string)>("Checando licença no Sistema Gestor", SistemaHelper.ChecarLiberacao, opacity);

            // A locked license blocks entry. The caller stops on isLocked whether or not the
            // service was reachable.
            if (isLocked)
            {
                ShowWarning(MethodBase.GetCurrentMethod(), "Licença de uso do " + ObterNomeAmigavelPessoa() + ":" + NewLine(2) + message);
            }

            //Se o webservice está ok
            if (pIsOnline && !isOnline)
            {
                ShowWarning(MethodBase.GetCurrentMethod(), "Falha ao checar licença no Sistema Gestor:" + NewLine(2) + errorMessage);
            }

            return (isOnline, isLocked);
        }

        /// <summary>
        /// An empty or null series lists every entry, otherwise only that series. An empty builder
        /// is returned when nothing matches, and callers test Length before showing it.
        /// </summary>
        private static StringBuilder MontarMsgPendenciasPorSerie(string pSerie, IList<NFePendenteDtoResult> nfesPendentesTodas)
        {
            var sb = new StringBuilder();
            IList<NFePendenteDtoResult> nfesPendentes = nfesPendentesTodas;

            if (!string.IsNullOrEmpty(pSerie))
            {
                nfesPendentes = nfesPendentesTodas.Where(x => x.Serie == pSerie).ToList();
            }

            if (nfesPendentes == null || nfesPendentes.Count == 0)
            {
                return sb;
            }

            sb.AppendFormat("{0}.{1}", "Notas Fiscais pendentes no Sistema Gestor", NewLine(2));

            foreach (var nfe in nfesPendentes)
            {
                sb.AppendFormat("Modelo: {0} - Série: {1}.{2}", nfe.Modelo, nfe.Serie, NewLine(1));
                sb.AppendFormat("Qtde Nota(s) Pendente(s): {0}.{1}", nfe.QuantidadeNotas, NewLine(1));
                sb.AppendFormat("Qtde Dia(s) Pendente(s): {0}.{1}", nfe.TotalDias, NewLine(2));
            }

            return sb;
        }

        /// <summary>
        /// Does nothing in intervention or inoperative mode. Otherwise it sets price decimals (3
        /// with fuel dispensing enabled, else 2), deletes XSD files from the working directory and
        /// schedules data download. A scheduling failure is only logged. Any other failure is
        /// logged and rethrown wrapped.
        /// </summary>
        internal static void CarregarInformacoesExtras()
        {
            try
            {
                if (IsModoInoperanteIntervencao())
                {
                    return;
                }

                //Por enquanto só está usando 3 casas
                if (AppConfig.Abastecimento.IsHabilita)
                {
                    AppConfig.Ambiente.CasasDecimaisPrecoUnitario = 3;
                }
                else
                {
                    AppConfig.Ambiente.CasasDecimaisPrecoUnitario = 2;
                }

                XsdUtils.ExcluirXSDs(Directory.GetCurrentDirectory());

                try
                {
                    if (AppConfig.Sistema.HasHorarioAgendamentoRecebimentoDados)
                    {
                        DataSyncHelper.GerarAgendamentoRecebimentoDados();
                    }
                }
                catch (Exception ex)
                {
                    GravarLogTask(ex, SistemaLogTipoEnum.Exception);
                }
            }
            catch (Exception ex)
            {
                GravarLogTask(ex, SistemaLogTipoEnum.Exception);
                throw NewInvalidOperationException2("Falha ao carregar informações extras", ex);
            }
        }

        /// <summary>
        /// Last step of the login flow. It shows the loading status, disables every button and
        /// starts the main window. Only after that returns does it set OK and close, so an
        /// exception from IniciarFrmMain leaves the form open. The finally block still restores the
        /// cursor.
        /// </summary>
        private void LiberarAmbiente(bool pIsLiberacaoSistemaChecada)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                LimparStatus();
                MostrarStatusCarregando("Carregando ambiente");

                //Deixa tudo desativado até terminar de abrir a tela principal
                DesativarBotoes();

                Update(); //Força atualização da tela, principalmente show status, enable botão

                PDV.Sistema.Global.IniciarFrmMain(pIsLiberacaoSistemaChecada);

                DialogResult = DialogResult.OK;
                Close();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs an action as a task with a status caption. Any exception is shown as a warning and
        /// turned into false, so callers need only a bool check.
        /// </summary>
        private bool TryRunTask(string pMsg, Action pAct)
        {
            try
            {
                RunTask(pMsg, pAct, opacity);
                return true;
            }
            catch (Exception ex)
            {
                ShowWarning(ex);
                return false;
            }
        }

        /// <summary>
        /// Generic form: on an exception it warns and returns default(T), which is false for the
        /// bool checks in CarregarConfigFinal.
        /// </summary>
        private T TryRunTask<T>(string pMsg, Func<T> pFunc)
        {
            T result;

            try
            {
                result = RunTask(pMsg, pFunc, opacity);
            }
            catch (Exception ex)
            {
                result = default;
                ShowWarning(ex);
            }

            return result;
        }

        /// <summary>
        /// Friendly name and version of the executing assembly, or an empty string if reading them
        /// fails.
        /// </summary>
        internal static string VersionInfo()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                return assembly.GetFriendlyName() + " " + assembly.GetVersion(true);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// In non-fiscal mode this shows the trade name, or "Empresa Padrão" when it is empty. In
        /// fiscal mode it shows the assembly name followed by the trade name in brackets when one
        /// is set. Any exception falls back to "Empresa Padrão".
        /// </summary>
        internal static string FantasiaInfo()
        {
            try
            {
                var fantasia = string.IsNullOrEmpty(AppConfig.Empresa.Fantasia) ? null : AppConfig.Empresa.Fantasia;

                if (AppConfig.Ambiente.IsNaoFiscal)
                {
                    return fantasia ?? "Empresa Padrão";
                }

                var assembly = Assembly.GetExecutingAssembly();

                if (string.IsNullOrEmpty(fantasia))
                {
                    return assembly.GetFriendlyName();
                }

                return assembly.GetFriendlyName() + " [" + fantasia + "]";
            }
            catch
            {
                return "Empresa Padrão";
            }
        }

        /// <summary>
        /// Moves the lock date by pDias days. A negative value moves it earlier.
        /// </summary>
        private static DateTime AdiarDataBloqueio(DateTime dataBloqueio, int pDias)
        {
            return dataBloqueio.AddDays(pDias);
        }
        #endregion

        #region Tipos
        /// <summary>
        /// State kept in btnEntrar.Tag: Entrar runs the login, Retentar reloads the initial
        /// configuration.
        /// </summary>
        private enum TipoOperacaoConfirmar
        {
            Entrar = 0,
            Retentar = 1,
        }
        #endregion
    }
}
