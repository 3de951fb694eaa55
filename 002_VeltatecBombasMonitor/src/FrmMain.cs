/*
 * Main window of a fuel-dispensing monitor. It builds an integrator from `Preferences.Tecnologia`,
 * then polls it for fuel readings on a background worker and forwards the integrator's events to
 * the Abast and Log tabs. On startup, `FrmMain_Shown` calls `CriarTecnologiaAsync`, whose worker
 * keeps calling `CriarTecnlogia` until one call gets through. If the integrator is communicating,
 * the completion handler then starts the polling worker through
 * `IniciarPararServico(TipoServico.Abast)`. A single start/stop button carries the state in its
 * `Text` ("Iniciar", "Cancelar", "Parar", "Parando..."), and the click handler branches on that
 * text. Closing the window while polling hides it to the tray icon instead of exiting.
 */
using Veltatec.Base.Utils;
using Veltatec.Bombas.Monitor.Args;
using Veltatec.Bombas.Monitor.Config;
using Veltatec.Bombas.Monitor.Forms;
using Veltatec.Bombas.Monitor.Helpers;
using Veltatec.Bombas.Monitor.Integrator;
using Veltatec.Bombas.Monitor.Integrator.TecnologiaIntegrator;
using Veltatec.Bombas.Monitor.UserControls;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Enums;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.UserControls.Bars;
using Veltatec.Win.UI.Gui.UserControls.Containers;
using Veltatec.Win.UI.Theme;
using Veltatec.Win.UI.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Veltatec.Bombas.Monitor
{
	public class FrmMain : Form
	{
		private const string TITLE = "Veltatec Abast - Monitor";
		/// <summary>
		/// Set only by the tray menu's Sair just before `Close`, so `FrmMain_FormClosing` takes its
		/// closing branch.
		/// </summary>
		private bool podeFechar;
		/// <summary>
		/// Null until the first `CriarTecnlogia` call, which assigns a new integrator on each
		/// connection attempt. Both workers and the UI thread use this same field.
		/// </summary>
		private ITecnologia tecnologia;
		private Icon icone;
		private Button btnParaIniciarServico;
		private Button btnAbast;
		private UcAbastecimento ucAbastecimento;
		private UcBicoConsulta ucBicoConsulta;
		private UcFrentistaConsulta ucFrentistaConsulta;
		private UcAbastecimentoConsulta ucAbastecimentoConsulta;
		private UcLog ucLog;
		/// <summary>
		/// Polling worker, created once in `InitComponents` and reused for every start.
		/// </summary>
		private BackgroundWorker backgroundWorker;
		/// <summary>
		/// Null until the first `CriarTecnologiaAsync`, which creates a fresh worker on each call;
		/// that is why the closing and configuration checks use `?.`.
		/// </summary>
		private BackgroundWorker backgroundWorkerTecnologia;
		private TableLayoutPanel pnlMain;
		private TableLayoutPanel pnlTop;
		private PictureBox imgLogoVeltatec;
		private UcTabControl tabControl;
		private UcConfirmCancelBottomBar bottomBar;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem configurarToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem abrirToolStripMenuItem;
		private ToolStripMenuItem sAirToolStripMenuItem;
		private NotifyIcon notifyIcon1;
		private UcHeaderBar headerBar;
		private TableLayoutPanel pnlLayout;
		private Label lblStatus;
		private IContainer components = null;

		public FrmMain()
		{
			InitializeComponent();
			InitComponents();
		}

		/// <summary>
		/// Runs after `InitializeComponent` because it reconfigures the designer controls. It
		/// overrides some designer values, such as the tab header height (41 becomes 35), the
		/// border width, the title and the icon.
		/// </summary>
		private void InitComponents()
		{
			VeltatecColorThemeHelper.AplicarTema(this);
			var tema = VeltatecColorThemeEnviroment.Tema;

			Text = headerBar.Title = $"{TITLE} {AssemblyUtils.GetVersion(Assembly.GetExecutingAssembly(), true)}";
			notifyIcon1.Text = TITLE;
			notifyIcon1.BalloonTipTitle = TITLE;
			notifyIcon1.BalloonTipText = "Executando em segundo plano";
			SetStatus("Parado");

			// The bottom bar's confirm button becomes the start/stop button. Its text is read back
			// by `BtnParaIniciarServico_Click`, so these labels are part of the control logic, not
			// just display.
			btnParaIniciarServico = bottomBar.GetBtnConfirmar();
			btnParaIniciarServico.Text = "Iniciar";
			btnParaIniciarServico.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnIniciar);
			btnParaIniciarServico.Click += BtnParaIniciarServico_Click;
			btnParaIniciarServico.ApplyColorSubstitution();

			var btnSair = bottomBar.GetBtnCancelar();
			btnSair.Text = "Sair";
			btnSair.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnSair);
			btnSair.Click += BtnSair_Click;
			btnSair.ApplyColorSubstitution();

			pnlMain.BackColor = tema.MainColor;

			ucLog = new UcLog(this);
			ucAbastecimento = new UcAbastecimento(this);
			ucBicoConsulta = new UcBicoConsulta(this);
			ucFrentistaConsulta = new UcFrentistaConsulta(this);
			ucAbastecimentoConsulta = new UcAbastecimentoConsulta(this);

			tabControl.Font = new Font(Font, FontStyle.Regular);
			tabControl.BorderWidth = 0;
			tabControl.HeaderHeight = 35;
			tabControl.Padding = new Padding(10, 10, 10, 0);
			tabControl.HeaderBarBackColor = tema.HeaderBarBackColor;
			tabControl.HeaderColor = tema.TabHeaderColor;
			tabControl.AddTab(ucAbastecimento, "Abast");
			tabControl.AddTab(ucBicoConsulta, "Bicos");
			tabControl.AddTab(ucFrentistaConsulta, "Frentistas");
			tabControl.AddTab(ucAbastecimentoConsulta, "Abastecimentos");
			tabControl.AddTab(ucLog, "Log");
			tabControl.TabIndexChange += TabControlSelectTabIndex;
			tabControl.LogoContent.Visible = false;
			// Kept so `FrmMain_Shown` can select the Abast tab with `PerformClick`.
			btnAbast = tabControl.GetButtonBarByTab(ucAbastecimento);

			bottomBar.Font = new Font(Font.Name, 9.75f, FontStyle.Regular);
			bottomBar.BackColor = tabControl.BackColor;

			backgroundWorker = new BackgroundWorker
			{
				WorkerSupportsCancellation = true
			};
			backgroundWorker.DoWork += BackgroundWorkerDoWork;
			backgroundWorker.RunWorkerCompleted += BackgroundWorkerRunBackgroundWorkerCompleted;
			icone = ControlUtils.ExtractAssociatedIcon(typeof(FrmMain));
			Icon = icone;
			notifyIcon1.Icon = icone;
		}

		/// <summary>
		/// The button is relabelled "Cancelar" so a click during the attempt routes to
		/// cancellation. Any existing connection is closed first, and a new worker is built with
		/// its own handlers for every attempt.
		/// </summary>
		private void CriarTecnologiaAsync()
		{
			SetStatus("Conectando");

			btnParaIniciarServico.Text = "Cancelar";
			btnParaIniciarServico.Enabled = true;
			btnParaIniciarServico.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnCancelar);
			btnParaIniciarServico.ApplyColorSubstitution();

			tecnologia?.FecharConexao();

			backgroundWorkerTecnologia = new BackgroundWorker
			{
				WorkerSupportsCancellation = true
			};
			backgroundWorkerTecnologia.DoWork += BackgroundWorkerTecnologia_DoWork;
			backgroundWorkerTecnologia.RunWorkerCompleted += BackgroundWorkerTecnologia_RunWorkerCompleted;
			backgroundWorkerTecnologia.RunWorkerAsync();
		}

		/// <summary>
		/// Retries `CriarTecnlogia` with no delay while it throws `InvalidOperationException`,
		/// stopping on the first call that returns or when cancellation is requested. Any other
		/// exception leaves through the outer catch. The result is the `IsComunicando` flag or an
		/// exception. For example, a cancel after two failed attempts leaves the second failure in
		/// `lastException`, so that exception becomes the result. A cancel before the first attempt
		/// gives `false`.
		/// </summary>
		private void BackgroundWorkerTecnologia_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				var w = (BackgroundWorker)sender;
				Exception lastException = null;
				var conectado = false;

				while (!w.CancellationPending)
				{
					try
					{
						conectado = CriarTecnlogia();
						lastException = null;
						break;
					}
					catch (InvalidOperationException erro)
					{
						lastException = erro;
					}
				}

				if (lastException != null)
				{
					e.Result = lastException;
				}
				else
				{
					e.Result = conectado;
				}
			}
			catch (Exception erro)
			{
				e.Result = erro;
			}
		}

		/// <summary>
		/// A `true` result starts polling. A `false` result returns the button to idle. An
		/// exception lands in the catch, where the worker no longer reports busy, so
		/// `IniciarPararServico(ConexaoBanco)` takes its idle branch before the message is shown.
		/// </summary>
		private void BackgroundWorkerTecnologia_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				if (e.Result is Exception resultException)
				{
					throw resultException;
				}

				if ((bool)e.Result)
				{
					IniciarPararServico(TipoServico.Abast);
				}
				else
				{
					SetStatus("Parado");
					btnParaIniciarServico.Enabled = true;
					btnParaIniciarServico.Text = "Iniciar";
					btnParaIniciarServico.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnIniciar);
					btnParaIniciarServico.ApplyColorSubstitution();
				}
			}
			catch (Exception erro)
			{
				IniciarPararServico(TipoServico.ConexaoBanco);
				ControlUtils.ShowError(this, erro.Message);
			}
		}

		private void FrmMain_Shown(object sender, EventArgs e)
		{
			try
			{
				// `Update` paints the form before the tab switch and the connection attempt begin.
				Update();
				btnAbast.PerformClick();
				CriarTecnologiaAsync();
			}
			catch (Exception erro)
			{
				ControlUtils.ShowError(this, erro.Message);
			}
		}

		/// <summary>
		/// If the chosen worker is running, this requests cancellation and disables the button;
		/// that worker's completion handler (or the failed-connection path) re-enables it.
		/// Otherwise `ConexaoBanco` shows the idle state and `Abast` starts polling with the button
		/// labelled "Parar". Callers reach the `ConexaoBanco` branch only after
		/// `CriarTecnologiaAsync` has created `backgroundWorkerTecnologia`.
		/// </summary>
		private void IniciarPararServico(TipoServico tipoServico)
		{
			if (tipoServico == TipoServico.ConexaoBanco)
			{
				if (backgroundWorkerTecnologia.IsBusy)
				{
					backgroundWorkerTecnologia.CancelAsync();
					btnParaIniciarServico.Enabled = false;
					btnParaIniciarServico.Text = "Parando...";
				}
				else
				{
					SetStatus("Parado");
					btnParaIniciarServico.Enabled = true;
					btnParaIniciarServico.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnIniciar);
					btnParaIniciarServico.Text = "Iniciar";
					btnParaIniciarServico.ApplyColorSubstitution();
				}
			}
			else
			{
				if (backgroundWorker.IsBusy)
				{
					backgroundWorker.CancelAsync();
					btnParaIniciarServico.Enabled = false;
					btnParaIniciarServico.Text = "Parando...";
				}
				else
				{
					SetStatus("Rodando");
					btnParaIniciarServico.Enabled = true;
					btnParaIniciarServico.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnCancelar);
					btnParaIniciarServico.Text = "Parar";
					btnParaIniciarServico.ApplyColorSubstitution();
					backgroundWorker.RunWorkerAsync();
				}
			}
		}

		/// <summary>
		/// Opens the connection if the integrator is not communicating. If it still is not, the
		/// method returns with a null result, which the completion handler treats as a normal stop.
		/// </summary>
		private void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				if (!tecnologia.IsComunicando)
				{
					tecnologia.AbrirConexao();

					if (!tecnologia.IsComunicando)
					{
						return;
					}
				}

				var w = (BackgroundWorker)sender;

				try
				{
					// Cancellation is checked only between iterations, so a stop takes up to about
					// one second plus one `LerAbastecimento` call. While `IsStopped`, the loop
					// only sleeps.
					while (!w.CancellationPending)
					{
						if (tecnologia.IsStopped)
						{
							System.Threading.Thread.Sleep(1000);
						}
						else
						{
							tecnologia.LerAbastecimento();
							System.Threading.Thread.Sleep(1000);
						}
					}

					e.Result = true;
				}
				catch (InvalidOperationException)
				{
				}
				catch (Exception erro)
				{
					e.Result = erro;
				}
			}
			catch (Exception erro)
			{
				e.Result = erro;
			}
		}

		/// <summary>
		/// The connection is always closed and the button reset to "Iniciar" before any stored
		/// exception is rethrown. An `InvalidOperationException` result appears in a dialog; any
		/// other exception goes only to the Log tab.
		/// </summary>
		private void BackgroundWorkerRunBackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				tecnologia?.FecharConexao();
				SetStatus("Parado");
				btnParaIniciarServico.Enabled = true;
				btnParaIniciarServico.Text = "Iniciar";
				btnParaIniciarServico.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnIniciar);
				btnParaIniciarServico.ApplyColorSubstitution();

				if (e.Result is Exception resultException)
				{
					throw resultException;
				}
			}
			catch (InvalidOperationException erro)
			{
				ControlUtils.ShowError(this, erro.Message);
			}
			catch (Exception erro)
			{
				ucLog.Add(erro.Message);
			}
		}

		/// <summary>
		/// Dispatch on the lowercased button text. "cancelar" while connecting cancels the attempt.
		/// Any text other than "parar" with no integrator yet starts a connection. "iniciar" checks
		/// the integrator database, then starts polling. "parar" reaches
		/// `IniciarPararServico(Abast)`, which cancels the running worker. A "cancelar" click after
		/// that worker has finished falls through to the later branches.
		/// </summary>
		private void BtnParaIniciarServico_Click(object sender, EventArgs e)
		{
			try
			{
				var button = (Button)sender;
				var value = button.Text.ToLower();

				if (value.Equals("cancelar") && backgroundWorkerTecnologia.IsBusy)
				{
					IniciarPararServico(TipoServico.ConexaoBanco);
				}
				else if (!value.Equals("parar") && tecnologia == null)
				{
					CriarTecnologiaAsync();
				}
				else
				{
					if (value.Equals("iniciar"))
					{
						try
						{
							Cursor = Cursors.WaitCursor;
							SetStatus("Checando Banco de Dados");
							DatabaseHelper.CheckIntegratorDb();
						}
						catch
						{
							// If the database check throws, the code reconnects instead of
							// starting polling; `return` skips the start, while `finally` still
							// restores the cursor.
							CriarTecnologiaAsync();
							return;
						}
						finally
						{
							Cursor = Cursors.Default;
						}
					}

					IniciarPararServico(TipoServico.Abast);
				}
			}
			catch (Exception erro)
			{
				ControlUtils.ShowError(this, erro.Message);
			}
		}

		private void BtnSair_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Closing is refused while a connection attempt runs. When polling is idle, or
		/// `podeFechar` is set, the connection is closed and the form closes. Otherwise the form
		/// hides to the tray and polling keeps running.
		/// </summary>
		private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				if (backgroundWorkerTecnologia?.IsBusy ?? false)
				{
					e.Cancel = true;
				}
				else if (!backgroundWorker.IsBusy || podeFechar)
				{
					tecnologia?.FecharConexao();
				}
				else
				{
					e.Cancel = true;
					Hide();
					notifyIcon1.ShowBalloonTip(1);
				}
			}
			catch (Exception erro)
			{
				ControlUtils.ShowError(this, erro.Message);
			}
		}

		private void PnlMain_Paint(object sender, PaintEventArgs e)
		{
			((Control)sender).DrawRectangle(
				e.Graphics,
				VeltatecColorThemeEnviroment.Tema.HeaderBarBackColor,
				8);
		}

		/// <summary>
		/// The sender is the tab's content control. Each query tab reloads from the current
		/// integrator every time it is selected, and that integrator is null before the first
		/// connection attempt.
		/// </summary>
		private void TabControlSelectTabIndex(object sender, EventArgs e)
		{
			try
			{
				var control = (Control)sender;

				VeltatecColorThemeHelper.AplicarTema(control);

				if (control is UcBicoConsulta consulta1)
				{
					consulta1.CarregarBicos(tecnologia);
				}
				else if (control is UcFrentistaConsulta consulta2)
				{
					consulta2.CarregarFrentistas(tecnologia);
				}
				else if (control is UcAbastecimentoConsulta consulta3)
				{
					consulta3.CarregarAbastecimentos(tecnologia);
				}
			}
			catch (Exception erro)
			{
				ControlUtils.ShowError(this, erro.Message);
			}
		}

		private void ConfigurarToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Configuration is blocked while reading or connecting. After a saved change, the
				// app reconnects with the new preferences.
				if ((backgroundWorker?.IsBusy ?? false) || (backgroundWorkerTecnologia?.IsBusy ?? false))
				{
					Show();
					ControlUtils.ShowWarning(this, "É necessário parar o serviço.");
				}
				else
				{
					// The main window stays hidden while the configuration dialog is open and is
					// shown again whatever the dialog returns.
					Hide();

					if (FrmConfig.Configurar(this))
					{
						CriarTecnologiaAsync();
					}
					
					Show();
				}
			}
			catch (Exception erro)
			{
				ControlUtils.ShowError(this, erro.Message);
			}
		}

		private void AbrirToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				Show();
				WindowState = FormWindowState.Normal;
			}
			catch (Exception erro)
			{
				ControlUtils.ShowError(this, erro.Message);
			}
		}

		private void SairToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Only the polling worker is checked here; a running connection attempt is handled
				// by `FrmMain_FormClosing`.
				if (backgroundWorker?.IsBusy ?? false)
				{
					Show();
					ControlUtils.ShowWarning(this, "É necessário parar o serviço.");
				}
				else
				{
					podeFechar = true;
					Close();
				}
			}
			catch (Exception erro)
			{
				ControlUtils.ShowError(this, erro.Message);
			}
		}

		/// <summary>
		/// `Update` repaints the label at once, so the text shows even when the UI thread blocks
		/// right after, as during the database check.
		/// </summary>
		private void SetStatus(string status)
		{
			lblStatus.Text = "Status: " + status;
			lblStatus.Update();
		}

		/// <summary>
		/// Runs on the connection worker's thread. It creates the integrator for the configured
		/// technology, subscribes its three events and opens the connection. Exceptions are not
		/// caught here; they reach the retry loop in `BackgroundWorkerTecnologia_DoWork`.
		/// </summary>
		private bool CriarTecnlogia()
		{
			tecnologia = TecnologiaFactory.CreateIntegrator(this, Preferences.Tecnologia);
			tecnologia.RespostaAbastecimentoInit += TecnologiaRespostaAbastecimentoInit;
			tecnologia.RespostaAbastecimentoFinally += TecnologiaRespostaAbastecimentoFinally;
			tecnologia.RespostaComandoError += TecnologiaRespostaComandoError;
			tecnologia.AbrirConexao();
			return tecnologia.IsComunicando;
		}

		private void TecnologiaRespostaAbastecimentoInit(object sender, EventArgs e)
		{
			ucAbastecimento.IniciarProcessoEvento();
		}

		private void TecnologiaRespostaAbastecimentoFinally(object sender, LeituraAbastecimentoEventArgs e)
		{
			ucAbastecimento.FinalizarProcessoEvento(e);
		}

		/// <summary>
		/// A command error is logged and also ends the fueling process shown in the Abast tab.
		/// </summary>
		private void TecnologiaRespostaComandoError(object sender, ErroRespostaComandoEventArgs e)
		{
			ucLog.Add(e);
			ucAbastecimento.FinalizarProcessoEventoComErro();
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
		/// Builds the layout: a header bar, then a status row with the logo, the tab control and
		/// the bottom bar. It also builds the tray icon with its Configurar/Abrir/Sair menu and
		/// wires the `Shown` and `FormClosing` handlers that drive the startup and closing flow.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(FrmMain));
			pnlMain = new TableLayoutPanel();
			headerBar = new UcHeaderBar();
			pnlLayout = new TableLayoutPanel();
			pnlTop = new TableLayoutPanel();
			imgLogoVeltatec = new PictureBox();
			lblStatus = new Label();
			tabControl = new UcTabControl();
			bottomBar = new UcConfirmCancelBottomBar();
			contextMenuStrip1 = new ContextMenuStrip(components);
			configurarToolStripMenuItem = new ToolStripMenuItem();
			toolStripMenuItem1 = new ToolStripSeparator();
			abrirToolStripMenuItem = new ToolStripMenuItem();
			sAirToolStripMenuItem = new ToolStripMenuItem();
			notifyIcon1 = new NotifyIcon(components);
			pnlMain.SuspendLayout();
			pnlLayout.SuspendLayout();
			pnlTop.SuspendLayout();
			((ISupportInitialize)imgLogoVeltatec).BeginInit();
			contextMenuStrip1.SuspendLayout();
			SuspendLayout();

			pnlMain.BackColor = Color.White;
			pnlMain.ColumnCount = 1;
			pnlMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			pnlMain.Controls.Add(headerBar, 0, 0);
			pnlMain.Controls.Add(pnlLayout, 0, 1);
			pnlMain.Dock = DockStyle.Fill;
			pnlMain.Location = new Point(0, 0);
			pnlMain.Margin = new Padding(0);
			pnlMain.Name = "pnlMain";
			pnlMain.RowCount = 2;
			pnlMain.RowStyles.Add(new RowStyle());
			pnlMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			pnlMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
			pnlMain.Size = new Size(800, 585);
			pnlMain.TabIndex = 0;
			pnlMain.Paint += PnlMain_Paint;

			headerBar.BackColor = Color.Black;
			headerBar.CloseBox = true;
			headerBar.ColorTheme = ColorThemeEnum.Default;
			pnlMain.SetColumnSpan(headerBar, 3);
			headerBar.Dock = DockStyle.Top;
			headerBar.Location = new Point(0, 0);
			headerBar.Margin = new Padding(0);
			headerBar.MaximizeBox = false;
			headerBar.MinimizeBox = true;
			headerBar.MoveParentForm = true;
			headerBar.Name = "headerBar";
			headerBar.Size = new Size(800, 32);
			headerBar.TabIndex = 3;
			headerBar.TabStop = false;
			headerBar.Tag = "1";
			headerBar.Title = "Veltatec Abast";

			pnlLayout.ColumnCount = 1;
			pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			pnlLayout.Controls.Add(pnlTop, 0, 0);
			pnlLayout.Controls.Add(tabControl, 0, 1);
			pnlLayout.Controls.Add(bottomBar, 0, 2);
			pnlLayout.Dock = DockStyle.Fill;
			pnlLayout.Location = new Point(0, 32);
			pnlLayout.Margin = new Padding(0);
			pnlLayout.Name = "pnlLayout";
			pnlLayout.Padding = new Padding(10, 0, 10, 10);
			pnlLayout.RowCount = 3;
			pnlLayout.RowStyles.Add(new RowStyle());
			pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			pnlLayout.RowStyles.Add(new RowStyle());
			pnlLayout.Size = new Size(800, 553);
			pnlLayout.TabIndex = 4;

			pnlTop.AutoSize = true;
			pnlTop.ColumnCount = 2;
			pnlTop.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			pnlTop.ColumnStyles.Add(new ColumnStyle());
			pnlTop.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
			pnlTop.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
			pnlTop.Controls.Add(imgLogoVeltatec, 1, 0);
			pnlTop.Controls.Add(lblStatus, 0, 0);
			pnlTop.Dock = DockStyle.Top;
			pnlTop.Location = new Point(10, 0);
			pnlTop.Margin = new Padding(0);
			pnlTop.Name = "pnlTop";
			pnlTop.Padding = new Padding(10, 0, 10, 10);
			pnlTop.RowCount = 1;
			pnlTop.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			pnlTop.Size = new Size(780, 38);
			pnlTop.TabIndex = 0;
			pnlTop.Tag = "1";

			imgLogoVeltatec.Image = (Image)resources.GetObject("imgLogoVeltatec.Image");
			imgLogoVeltatec.Location = new Point(663, 0);
			imgLogoVeltatec.Margin = new Padding(0);
			imgLogoVeltatec.Name = "imgLogoVeltatec";
			imgLogoVeltatec.Size = new Size(107, 28);
			imgLogoVeltatec.SizeMode = PictureBoxSizeMode.Zoom;
			imgLogoVeltatec.TabIndex = 8;
			imgLogoVeltatec.TabStop = false;

			lblStatus.AutoSize = true;
			lblStatus.Dock = DockStyle.Fill;
			lblStatus.Font = new Font("Ubuntu", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			lblStatus.ForeColor = Color.White;
			lblStatus.Location = new Point(11, 1);
			lblStatus.Margin = new Padding(1);
			lblStatus.Name = "lblStatus";
			lblStatus.Size = new Size(651, 26);
			lblStatus.TabIndex = 9;

			tabControl.BorderWidth = 2;
			tabControl.Dock = DockStyle.Fill;
			tabControl.HeaderBarBackColor = Color.Transparent;
			tabControl.HeaderColor = Color.DimGray;
			tabControl.HeaderForeColor = Color.Black;
			tabControl.HeaderHeight = 41;
			tabControl.HeaderPadding = new Padding(10, 0, 10, 0);
			tabControl.Location = new Point(10, 38);
			tabControl.Margin = new Padding(0);
			tabControl.Name = "tabControl";
			tabControl.Size = new Size(780, 449);
			tabControl.TabIndex = 1;

			bottomBar.ButtonPadding = new Padding(0, 10, 0, 0);
			bottomBar.ColorTheme = ColorThemeEnum.Default;
			bottomBar.Dock = DockStyle.Bottom;
			bottomBar.Location = new Point(10, 487);
			bottomBar.Margin = new Padding(0);
			bottomBar.Name = "bottomBar";
			bottomBar.Padding = new Padding(0, 0, 10, 10);
			bottomBar.ShowBorder = false;
			bottomBar.Size = new Size(780, 56);
			bottomBar.TabIndex = 2;

			contextMenuStrip1.Items.AddRange(new ToolStripItem[]
			{
				configurarToolStripMenuItem,
				toolStripMenuItem1,
				abrirToolStripMenuItem,
				sAirToolStripMenuItem
			});
			contextMenuStrip1.Name = "contextMenuStrip1";
			contextMenuStrip1.Size = new Size(132, 76);

			configurarToolStripMenuItem.Name = "configurarToolStripMenuItem";
			configurarToolStripMenuItem.Size = new Size(131, 22);
			configurarToolStripMenuItem.Text = "Configurar";
			configurarToolStripMenuItem.Click += ConfigurarToolStripMenuItem_Click;

			toolStripMenuItem1.Name = "toolStripMenuItem1";
			toolStripMenuItem1.Size = new Size(128, 6);

			abrirToolStripMenuItem.Name = "abrirToolStripMenuItem";
			abrirToolStripMenuItem.Size = new Size(131, 22);
			abrirToolStripMenuItem.Text = "Abrir";
			abrirToolStripMenuItem.Click += AbrirToolStripMenuItem_Click;

			sAirToolStripMenuItem.Name = "sAirToolStripMenuItem";
			sAirToolStripMenuItem.Size = new Size(131, 22);
			sAirToolStripMenuItem.Text = "Sair";
			sAirToolStripMenuItem.Click += SairToolStripMenuItem_Click;

			notifyIcon1.BalloonTipIcon = ToolTipIcon.Info;
			notifyIcon1.ContextMenuStrip = contextMenuStrip1;
			notifyIcon1.Visible = true;

			AutoScaleDimensions = new SizeF(6f, 16f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(800, 585);
			Controls.Add(pnlMain);
			Font = new Font("Ubuntu", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			FormBorderStyle = FormBorderStyle.None;
			Icon = (Icon)resources.GetObject("$this.Icon");
			MaximizeBox = false;
			Name = "FrmMain";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "FrmMain";
			FormClosing += FrmMain_FormClosing;
			Shown += FrmMain_Shown;
			pnlMain.ResumeLayout(false);
			pnlLayout.ResumeLayout(false);
			pnlLayout.PerformLayout();
			pnlTop.ResumeLayout(false);
			pnlTop.PerformLayout();
			((ISupportInitialize)imgLogoVeltatec).EndInit();
			contextMenuStrip1.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Selects which worker `IniciarPararServico` acts on: the connection attempt or the
		/// polling loop.
		/// </summary>
		private enum TipoServico
		{
			ConexaoBanco,
			Abast
		}
	}
}
