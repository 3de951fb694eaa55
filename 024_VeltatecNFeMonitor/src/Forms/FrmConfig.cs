/*
 * A modal settings dialog edits the database connection, the managing-system choice, a
 * Windows-service flag and a list of per-company settings, then writes them through ConfigJson.
 * Configurar hands the dialog the Empresas list and ends the process once the dialog closes. The
 * Empresas tab pages through that list with one set of fields. empresaAtualIndex picks the item,
 * PreencherPnlEmpresa copies it into the controls, and AtualizarEmpresaAtual validates the
 * controls and copies them back. Navigation, insert and confirm each call AtualizarEmpresaAtual
 * first. On confirm, credentials are encrypted, the JSON is saved, and cmd.exe commands remove the
 * service and, if requested, reinstall it.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Integrator.Lib.Enums;
using Veltatec.NFe.Impressao.Enums;
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Gui.Forms;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Gui;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Veltatec.NFe.Monitor.Forms
{
    public class FrmConfig : FrmDialogConfirm
    {
        /// <summary>
        /// Position in Empresas of the company shown on the Empresas tab. It stays 0 while the list
        /// is empty, and AtualizarEmpresaAtual then adds the first item at that position.
        /// </summary>
        private int empresaAtualIndex = 0;

        /// <summary>
        /// Holds the control/label pairs registered in InitComponents. Its ValidarControles gates
        /// every save of the panel.
        /// </summary>
        private readonly ControleObrigatorioBuilder controleObrigatorioBuilder = new ControleObrigatorioBuilder();

        private IList<Empresa> Empresas { get; set; }

        /// <summary>
        /// A null list counts as empty, so the navigation and fill code can test the count without
        /// checking for null.
        /// </summary>
        private int EmpresasCount => Empresas?.Count ?? 0;

        public static void Configurar()
        {
            using (FrmConfig frmConfig = new FrmConfig())
            {
                frmConfig.Empresas = Preferences.Empresas;
                frmConfig.ShowDialog();
                // The process exits once the dialog closes, whether it was confirmed, cancelled or
                // failed.
                Environment.Exit(0);
            }
        }

        public FrmConfig()
        {
            InitializeComponent();
            // InitComponents uses the designer-created controls, so it must run after
            // InitializeComponent.
            InitComponents();
        }

        private void InitComponents()
        {
            ActiveControl = txtServidorBancoDados;

            ShowInTaskbar = true;

            this.Title = "Configurações";

            // The four navigation buttons are built here rather than in the designer. They start
            // disabled, except "+", until HabilitarDesabilitarNavegacao sets them from the list
            // position.
            btnIncluir = new PButton() { Text = "+" };
            btnIncluir.Click += BtnIncluir_Click;
            bottomBar.AddButton(btnIncluir);
            btnIncluir.Width = 58;

            btnExcluir = new PButton() { Text = "-", Enabled = false };
            btnExcluir.Click += BtnExcluir_Click;
            bottomBar.AddButton(btnExcluir);
            btnExcluir.Width = 58;

            btnVoltar = new PButton() { Text = "<", Enabled = false };
            btnVoltar.Click += BtnVoltar_Click;
            bottomBar.AddButton(btnVoltar);
            btnVoltar.Width = 58;

            btnAvancar = new PButton() { Text = ">", Enabled = false };
            btnAvancar.Click += BtnAvancar_Click;
            bottomBar.AddButton(btnAvancar);
            btnAvancar.Width = 58;

            bottomBar.AddSeparator(30);

            this.BtnConfirmar.Click += BtnConfirmar_Click;

            cmbSistemaGestor.Items.Clear();
            // Only the PelnoDex and Safe values are offered. Each item wraps the enum value so
            // GetSelectedItem can map the selection back.
            foreach (ApplicationType app in EnumUtils.GetValues<ApplicationType>().Where(app => app.In(ApplicationType.PelnoDex, ApplicationType.Safe)))
            {
                cmbSistemaGestor.Items.Add(new DefaultDataSource(app));
            }

            cmbModeloPapelDanfe.Items.Clear();
            foreach (ModeloPapelDanfeNfce modelo in EnumUtils.GetValues<ModeloPapelDanfeNfce>())
            {
                cmbModeloPapelDanfe.Items.Add(new DefaultDataSource(modelo));
            }

            cmbImpressoraDanfe.Items.Clear();
            // Printers go in as plain strings, not DefaultDataSource. The combo is not a
            // DropDownList, so a typed name is also accepted, because PopularEmpresa reads its
            // Text.
            foreach (string impressora in PrinterSettings.InstalledPrinters)
            {
                cmbImpressoraDanfe.Items.Add(impressora);
            }

            // Three required controls are on the Principal tab and two are on the Empresas tab. A
            // failure on either tab blocks confirm and navigation.
            controleObrigatorioBuilder
                .Add(txtServidorBancoDados, lblServidorBancoDados)
                .Add(txtUsuarioBancoDados, lblUsuarioBancoDados)
                .Add(txtSenhaBancoDados, lblSenhaBancoDados)
                .Add(txtEmpresa, lblEmpresa)
                .Add(txtBancoDados, lblBancoDados);
        }


        #region Eventos

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // The panel is written into the current Empresa before anything else. If a
                // required control is empty, nothing is changed and the form stays open.
                if (!AtualizarEmpresaAtual())
                    return;

                ConfigJson json = ConfigJson.GetInstance();
                // This reads the Empresas of the ConfigJson instance. A null Ativa counts as
                // inactive here, although PreencherPnlEmpresa displays a null Ativa as checked.
                if (!json.Empresas.Any(emp => emp.Ativa.GetValueOrDefault()))
                {
                    ShowWarning("É necessário conter pelo menos uma empresa ativa.");

                    return;
                }
                json.ServidorBancoDados = txtServidorBancoDados.Text;
                // User and password are stored encrypted, and PreencherPnlPrincipal decrypts them.
                // The server name is stored as plain text.
                json.UsuarioBancoDados = EncryptUtils.Encrypt(txtUsuarioBancoDados.Text);
                json.SenhaBancoDados = EncryptUtils.Encrypt(txtSenhaBancoDados.Text);
                // With nothing selected, this yields the text of default(ApplicationType) rather
                // than null, because the enum is not nullable.
                json.SistemaGestor = GetSelectedItemAsString<ApplicationType>(cmbSistemaGestor);
                json.Servico = chkServico.Checked;

                // The file is saved before the service commands run. If they throw, the settings
                // are already written, the error is shown, and the form stays open.
                ConfigJson.SaveConfigJson(json);

                ExecCmdServico();

                ShowInformation("Configurações gravadas com sucesso.");
                Close();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnAvancar_Click(object sender, EventArgs e)
        {
            try
            {
                Avancar();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnVoltar_Click(object sender, EventArgs e)
        {
            try
            {
                Voltar();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnIncluir_Click(object sender, EventArgs e)
        {
            try
            {
                Incluir();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnExcluir_Click(object sender, EventArgs e)
        {
            try
            {
                // The message shows the panel's current text, which may hold edits that were never
                // saved, because Excluir discards them.
                if (!Win.UI.Gui.CustomMessageBox.PMessageBox.Confirm(this, $"Deseja excluir a empresa '{txtEmpresa.Text}' ({txtBancoDados.Text}) selecionada?", "Atenção", MessageBoxIcon.Question))
                    return;

                Excluir();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion


        #region Preenchimentos

        private void PreencherPnlPrincipal()
        {
            ConfigJson config = ConfigJson.GetInstance();
            txtServidorBancoDados.Text = config.ServidorBancoDados;
            txtUsuarioBancoDados.Text = EncryptUtils.Decrypt(config.UsuarioBancoDados);
            txtSenhaBancoDados.Text = EncryptUtils.Decrypt(config.SenhaBancoDados);
            // The stored enum name is turned into its description. Setting Text on a DropDownList
            // combo selects the item whose ToString, the description, matches.
            cmbSistemaGestor.Text = EnumUtils.GetEnumByNameAsDescription<ApplicationType>(config.SistemaGestor);
            chkServico.Checked = config.Servico.GetValueOrDefault();
        }

        private void PreencherPnlEmpresa()
        {
            // With no companies, the fields keep whatever they already hold.
            if (EmpresasCount == 0)
                return;

            Empresa empresa = Empresas[empresaAtualIndex];

            txtEmpresa.Text = Convert.ToString(empresa.EmpresaId);
            txtBancoDados.Text = empresa.BancoDados;
            txtCertificadoDigital.Text = empresa.CertificadoDigital;
            txtSenhaCertificadoDigital.Text = empresa.CertificadoDigitalPin;
            // The stored paper model is resolved through EmpresaExtension.GetModeloPapelDanfe and
            // shown by its description, matching the ToString of the DefaultDataSource items.
            cmbModeloPapelDanfe.Text = EnumUtils.Description(EmpresaExtension.GetModeloPapelDanfe(empresa));
            cmbImpressoraDanfe.Text = empresa.ImpressoraDanfe;
            txtLinhasEntreCupons.Text = Convert.ToString(empresa.LinhasEntreCupons);
            chkImprimirDpl.Checked = empresa.ImprimirDPL;
            chkImprimirControleEntrega.Checked = empresa.ImprimirControleEntrega;
            chkImprimirCupomFPopular.Checked = empresa.ImprimirCupomFPopular;
            txtErpPath.Text = empresa.ERPPath;
            txtUsuarioReceptorMensagens.Text = empresa.UsuarioReceptorMensagens;
            chkGravarNFeLog.Checked = empresa.GravarNFeLog;
            chkRequerResponsavelTecnico.Checked = empresa.RequerResponsavelTecnico;
            chkAtiva.Checked = empresa.Ativa.GetValueOrDefault(true);
        }


        /// <summary>
        /// Returns false, and leaves the Empresa untouched, when a required field is empty. When
        /// Empresas is empty, the panel is stored as its first item.
        /// </summary>
        private bool AtualizarEmpresaAtual()
        {
            if (!controleObrigatorioBuilder.ValidarControles())
                return false;

            if (EmpresasCount == 0)
                Empresas.Add(new Empresa());

            PopularEmpresa(Empresas[empresaAtualIndex]);
            return true;
        }

        private void PopularEmpresa(Empresa empresa)
        {
            empresa.EmpresaId = txtEmpresa.GetValue<int?>();
            empresa.BancoDados = txtBancoDados.Text;
            empresa.CertificadoDigital = txtCertificadoDigital.Text;
            empresa.CertificadoDigitalPin = txtSenhaCertificadoDigital.Text;
            // Read through the nullable enum, so no selection stores null instead of a default
            // model name.
            empresa.ModeloPapelDanfe = GetSelectedItemAsString<ModeloPapelDanfeNfce?>(cmbModeloPapelDanfe);
            empresa.ImpressoraDanfe = cmbImpressoraDanfe.Text;
            empresa.LinhasEntreCupons = txtLinhasEntreCupons.GetValue<int?>();
            empresa.ImprimirDPL = chkImprimirDpl.Checked;
            empresa.ImprimirControleEntrega = chkImprimirControleEntrega.Checked;
            empresa.ImprimirCupomFPopular = chkImprimirCupomFPopular.Checked;
            empresa.ERPPath = txtErpPath.Text;
            empresa.UsuarioReceptorMensagens = txtUsuarioReceptorMensagens.Text;
            empresa.GravarNFeLog = chkGravarNFeLog.Checked;
            empresa.RequerResponsavelTecnico = chkRequerResponsavelTecnico.Checked;
            empresa.Ativa = chkAtiva.Checked;
        }

        #endregion

        #region Navegação

        /// <summary>
        /// Saves the panel, then moves one step forward. It is reached only while btnAvancar is
        /// enabled, that is while index &lt; count - 1: with 3 companies at index 1, it moves to 2
        /// and shows the third.
        /// </summary>
        private void Avancar()
        {
            if (!AtualizarEmpresaAtual())
                return;

            if (empresaAtualIndex < EmpresasCount && EmpresasCount > 1)
            {
                empresaAtualIndex++;
                PreencherPnlEmpresa();
            }

            this.HabilitarDesabilitarNavegacao();
            txtEmpresa.Focus();
        }

        private void Voltar()
        {
            if (!AtualizarEmpresaAtual())
                return;

            // It is reached only while btnVoltar is enabled (index > 0): with 3 companies at index
            // 2, it moves to 1.
            if (empresaAtualIndex <= EmpresasCount - 1)
            {
                empresaAtualIndex--;
                PreencherPnlEmpresa();
            }

            this.HabilitarDesabilitarNavegacao();
            txtEmpresa.Focus();
        }

        private void Incluir()
        {
            if (!AtualizarEmpresaAtual())
                return;

            // The new company copies every panel value from the current one (certificate, printer,
            // flags), except the id and database, which are cleared.
            Empresa empresa = new Empresa();
            PopularEmpresa(empresa);
            empresa.EmpresaId = null;
            empresa.BancoDados = string.Empty;
            empresaAtualIndex++;
            // Inserted right after the current company: with 2 companies at index 0, the new one
            // becomes index 1 and the old second moves to 2. Its empty id and database fields are
            // registered as required, so the next save is refused until they are filled.
            Empresas.Insert(empresaAtualIndex, empresa);

            PreencherPnlEmpresa();
            this.HabilitarDesabilitarNavegacao();
            txtEmpresa.Focus();
        }

        private void Excluir()
        {
            // No AtualizarEmpresaAtual here, so unsaved edits to the removed company are lost.
            Empresa empresa = Empresas[empresaAtualIndex];
            Empresas.Remove(empresa);

            // Steps back when not at the start. Deleting index 2 of 3 leaves 2 companies and shows
            // index 1. Deleting index 1 of 3 shows index 0. Deleting index 0 shows the former
            // second company at index 0.
            if (empresaAtualIndex > 0 && empresaAtualIndex <= EmpresasCount)
            {
                empresaAtualIndex--;
            }

            this.PreencherPnlEmpresa();
            this.HabilitarDesabilitarNavegacao();
            txtEmpresa.Focus();
        }

        private void HabilitarDesabilitarNavegacao()
        {
            // Botão voltar - Habilita somente se atual for maior que o inicio
            btnVoltar.Enabled = empresaAtualIndex > 0;

            // Botão avançar - Habilita somente se atual for maior ou igual ao inicio, e menor que o final
            btnAvancar.Enabled = empresaAtualIndex >= 0 && empresaAtualIndex < (EmpresasCount - 1);

            // Deletion needs at least two companies, so the button never empties the list. With
            // one company, only "+" is usable.
            btnExcluir.Enabled = empresaAtualIndex >= 0 && EmpresasCount > 1;
        }

        #endregion

        /// <summary>
        /// Always stops and uninstalls the service named after this assembly. It reinstalls and
        /// starts it only when chkServico is checked: 2 commands when unchecked, 4 when checked.
        /// The executable path is quoted to allow spaces.
        /// </summary>
        private IList<string> LoadCmdServico()
        {
            List<string> commands = new List<string>();

            Assembly assembly = Assembly.GetExecutingAssembly();
            string fileName = assembly.Location;
            string assemblyName = assembly.GetName().Name;

            commands.Add($"NET STOP {assemblyName}");
            commands.Add($"\"{fileName}\" uninstall");

            if (chkServico.Checked)
            {
                commands.Add($"\"{fileName}\" install");

                commands.Add($"NET START {assemblyName}");
            }

            return commands;
        }

        private void ExecCmdServico()
        {
            // Commands run one after another, each waiting for exit, so stop, uninstall, install
            // and start keep their order. Exit codes are not read, so a failing command, such as
            // stopping a service that is not installed, does not stop the rest.
            IList<string> commands = this.LoadCmdServico();

            foreach (var command in commands)
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = "cmd.exe";
                    process.StartInfo.Arguments = "/c " + command;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true; // Redirecionar a saída padrão
                    process.StartInfo.RedirectStandardError = true; // Redirecionar a saída de erro
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                    // Configurar os manipuladores de evento assíncronos
                    process.OutputDataReceived += (sender, e) => { if (e.Data != null) { Console.WriteLine(e.Data); } };
                    // A null Data marks the end of the stream. Other lines are echoed to the
                    // console.
                    process.ErrorDataReceived += (sender, e) => { if (e.Data != null) { Console.WriteLine(e.Data); } };

                    process.Start();

                    // Iniciar a leitura assíncrona
                    process.BeginOutputReadLine();
                    // Both redirected streams are read asynchronously before WaitForExit, so the
                    // child process cannot stall on a full output pipe.
                    process.BeginErrorReadLine();

                    // Aguardar a conclusão do processo
                    process.WaitForExit();
                }
            }
        }

        /// <summary>
        /// The Principal tab is selected first, so the navigation buttons start hidden.
        /// Tab_Selected shows them again only on the Empresas tab.
        /// </summary>
        private void FrmConfig_Shown(object sender, EventArgs e)
        {
            try
            {
                btnIncluir.Visible = false;
                btnExcluir.Visible = false;
                btnAvancar.Visible = false;
                btnVoltar.Visible = false;

                PreencherPnlPrincipal();
                PreencherPnlEmpresa();

                HabilitarDesabilitarNavegacao();

            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        /// <summary>
        /// Only valid for combos filled with DefaultDataSource items (paper model and managing
        /// system). Index holds the value taken from enumType.GetValue() and is mapped back with
        /// EnumUtils.GetEnumByValue. No selection returns default(T).
        /// </summary>
        private T GetSelectedItem<T>(ComboBox combo)
        {
            if (combo.SelectedItem == null) return default(T);

            int index = ((DefaultDataSource)combo.SelectedItem).Index;

            return EnumUtils.GetEnumByValue<T>(index);
        }

        /// <summary>
        /// A null result appears only for a nullable T. A plain enum T always yields a name.
        /// </summary>
        private string GetSelectedItemAsString<T>(ComboBox combo)
        {
            T item = GetSelectedItem<T>(combo);

            return item == null ? null : item.ToString();
        }

        private void Tab_Selected(object sender, TabControlEventArgs e)
        {

            // Index 1 is the Empresas tab. The four navigation buttons are shown only there.
            btnIncluir.Visible = e.TabPageIndex == 1;
            btnExcluir.Visible = e.TabPageIndex == 1;
            btnAvancar.Visible = e.TabPageIndex == 1;
            btnVoltar.Visible = e.TabPageIndex == 1;
        }

        /// <summary>
        /// A combo item pairing an enum value with its description. The ComboBox displays ToString,
        /// so the user sees the description.
        /// </summary>
        private sealed class DefaultDataSource
        {
            public int Index { get; set; }
            public string Description { get; set; }

            public DefaultDataSource(int index, string description)
            {
                this.Index = index;
                this.Description = description;
            }

            public DefaultDataSource(int index, Enum enumType) : this(index, enumType.Description())
            {
            }

            public DefaultDataSource(Enum enumType) : this(enumType.GetValue(), enumType)
            {
            }

            public override string ToString()
            {
                return this.Description ?? base.ToString();
            }
        }

        #region Designer Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;

        private PButton btnAvancar;
        private PButton btnVoltar;
        private PButton btnIncluir;
        private PButton btnExcluir;
        private TabControl tab;
        private TabPage tabPagePrincipal;
        private TabPage tabPageEmpresa;
        private TableLayoutPanel pnlLayoutPrincipal;
        private Label lblServidorBancoDados;
        private PTextBox txtServidorBancoDados;
        private PTextBox txtUsuarioBancoDados;
        private Label lblUsuarioBancoDados;
        private Label lblSenhaBancoDados;
        private PTextBox txtSenhaBancoDados;
        private TableLayoutPanel pnlLayoutEmpresa;
        private PTextBox txtEmpresa;
        private Label lblEmpresa;
        private PTextBox txtBancoDados;
        private Label lblBancoDados;
        private PTextBox txtCertificadoDigital;
        private Label lblCertificadoDigital;
        private Label lblSenhaCertificadoDigital;
        private PTextBox txtSenhaCertificadoDigital;
        private Label label4;
        private ComboBox cmbModeloPapelDanfe;
        private PTextBox txtLinhasEntreCupons;
        private Label lbltLinhasEntreCupons;
        private CheckBox chkImprimirDpl;
        private CheckBox chkImprimirControleEntrega;
        private CheckBox chkImprimirCupomFPopular;
        private CheckBox chkGravarNFeLog;
        private CheckBox chkRequerResponsavelTecnico;
        private PTextBox txtErpPath;
        private Label lblErpPath;
        private Label lblImpressoraDanfe;
        private ComboBox cmbImpressoraDanfe;
        private Label lblUsuarioReceptorMensagens;
        private PTextBox txtUsuarioReceptorMensagens;
        private Label label1;
        private ComboBox cmbSistemaGestor;
        private CheckBox chkServico;
        private CheckBox chkAtiva;

        /// <summary>
        /// Builds the Principal and Empresas tabs and their field grids. Tab_Selected and
        /// FrmConfig_Shown are wired here, not in InitComponents.
        /// </summary>
        private void InitializeComponent()
        {
            this.tab = new TabControl();
            this.tabPagePrincipal = new TabPage();
            this.pnlLayoutPrincipal = new TableLayoutPanel();
            this.cmbSistemaGestor = new ComboBox();
            this.label1 = new Label();
            this.txtSenhaBancoDados = new PTextBox();
            this.txtUsuarioBancoDados = new PTextBox();
            this.lblUsuarioBancoDados = new Label();
            this.txtServidorBancoDados = new PTextBox();
            this.lblServidorBancoDados = new Label();
            this.lblSenhaBancoDados = new Label();
            this.chkServico = new CheckBox();
            this.tabPageEmpresa = new TabPage();
            this.pnlLayoutEmpresa = new TableLayoutPanel();
            this.txtUsuarioReceptorMensagens = new PTextBox();
            this.lblUsuarioReceptorMensagens = new Label();
            this.cmbImpressoraDanfe = new ComboBox();
            this.lblImpressoraDanfe = new Label();
            this.txtErpPath = new PTextBox();
            this.lblErpPath = new Label();
            this.txtLinhasEntreCupons = new PTextBox();
            this.lbltLinhasEntreCupons = new Label();
            this.label4 = new Label();
            this.txtSenhaCertificadoDigital = new PTextBox();
            this.lblSenhaCertificadoDigital = new Label();
            this.txtCertificadoDigital = new PTextBox();
            this.lblCertificadoDigital = new Label();
            this.txtBancoDados = new PTextBox();
            this.lblBancoDados = new Label();
            this.txtEmpresa = new PTextBox();
            this.lblEmpresa = new Label();
            this.cmbModeloPapelDanfe = new ComboBox();
            this.chkImprimirDpl = new CheckBox();
            this.chkImprimirControleEntrega = new CheckBox();
            this.chkImprimirCupomFPopular = new CheckBox();
            this.chkGravarNFeLog = new CheckBox();
            this.chkRequerResponsavelTecnico = new CheckBox();
            this.chkAtiva = new CheckBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.tab.SuspendLayout();
            this.tabPagePrincipal.SuspendLayout();
            this.pnlLayoutPrincipal.SuspendLayout();
            this.tabPageEmpresa.SuspendLayout();
            this.pnlLayoutEmpresa.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new Size(646, 612);
            // 
            // titleBar
            // 
            this.titleBar.Size = new Size(646, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.tab);
            this.pnlContent.Size = new Size(646, 524);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new Point(0, 556);
            this.bottomBar.Size = new Size(646, 56);
            // 
            // tab
            // 
            this.tab.Controls.Add(this.tabPagePrincipal);
            this.tab.Controls.Add(this.tabPageEmpresa);
            this.tab.Dock = DockStyle.Fill;
            this.tab.Location = new Point(10, 10);
            this.tab.Margin = new Padding(0);
            this.tab.Name = "tab";
            this.tab.SelectedIndex = 0;
            this.tab.Size = new Size(626, 504);
            this.tab.TabIndex = 0;
            this.tab.Selected += new TabControlEventHandler(this.Tab_Selected);
            // 
            // tabPagePrincipal
            // 
            this.tabPagePrincipal.Controls.Add(this.pnlLayoutPrincipal);
            this.tabPagePrincipal.Location = new Point(4, 26);
            this.tabPagePrincipal.Name = "tabPagePrincipal";
            this.tabPagePrincipal.Size = new Size(618, 537);
            this.tabPagePrincipal.TabIndex = 0;
            this.tabPagePrincipal.Text = "Principal";
            this.tabPagePrincipal.UseVisualStyleBackColor = true;
            // 
            // pnlLayoutPrincipal
            // 
            this.pnlLayoutPrincipal.ColumnCount = 2;
            this.pnlLayoutPrincipal.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayoutPrincipal.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayoutPrincipal.Controls.Add(this.cmbSistemaGestor, 1, 3);
            this.pnlLayoutPrincipal.Controls.Add(this.label1, 0, 3);
            this.pnlLayoutPrincipal.Controls.Add(this.txtSenhaBancoDados, 1, 2);
            this.pnlLayoutPrincipal.Controls.Add(this.txtUsuarioBancoDados, 1, 1);
            this.pnlLayoutPrincipal.Controls.Add(this.lblUsuarioBancoDados, 0, 1);
            this.pnlLayoutPrincipal.Controls.Add(this.txtServidorBancoDados, 1, 0);
            this.pnlLayoutPrincipal.Controls.Add(this.lblServidorBancoDados, 0, 0);
            this.pnlLayoutPrincipal.Controls.Add(this.lblSenhaBancoDados, 0, 2);
            this.pnlLayoutPrincipal.Controls.Add(this.chkServico, 1, 4);
            this.pnlLayoutPrincipal.Dock = DockStyle.Fill;
            this.pnlLayoutPrincipal.Location = new Point(0, 0);
            this.pnlLayoutPrincipal.Margin = new Padding(0);
            this.pnlLayoutPrincipal.Name = "pnlLayoutPrincipal";
            this.pnlLayoutPrincipal.Padding = new Padding(10);
            this.pnlLayoutPrincipal.RowCount = 6;
            this.pnlLayoutPrincipal.RowStyles.Add(new RowStyle());
            this.pnlLayoutPrincipal.RowStyles.Add(new RowStyle());
            this.pnlLayoutPrincipal.RowStyles.Add(new RowStyle());
            this.pnlLayoutPrincipal.RowStyles.Add(new RowStyle());
            this.pnlLayoutPrincipal.RowStyles.Add(new RowStyle());
            this.pnlLayoutPrincipal.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlLayoutPrincipal.Size = new Size(618, 537);
            this.pnlLayoutPrincipal.TabIndex = 0;
            // 
            // cmbSistemaGestor
            // 
            this.cmbSistemaGestor.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSistemaGestor.FormattingEnabled = true;
            this.cmbSistemaGestor.Location = new Point(123, 97);
            this.cmbSistemaGestor.Name = "cmbSistemaGestor";
            this.cmbSistemaGestor.Size = new Size(218, 25);
            this.cmbSistemaGestor.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = DockStyle.Fill;
            this.label1.Location = new Point(13, 95);
            this.label1.Margin = new Padding(3, 1, 3, 1);
            this.label1.Name = "label1";
            this.label1.Size = new Size(104, 29);
            this.label1.TabIndex = 3;
            this.label1.Text = "Sistema Gestor:";
            this.label1.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtSenhaBancoDados
            // 
            this.txtSenhaBancoDados.BorderColor = Color.Silver;
            this.txtSenhaBancoDados.BorderColorFocused = Color.Silver;
            this.txtSenhaBancoDados.BorderStyle = BorderStyle.FixedSingle;
            this.txtSenhaBancoDados.BorderWidth = 1;
            this.txtSenhaBancoDados.ColorEnabled = SystemColors.Window;
            this.txtSenhaBancoDados.ColorError = Color.FromArgb(255, 198, 186);
            this.txtSenhaBancoDados.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtSenhaBancoDados.DataType = DataType.String;
            this.txtSenhaBancoDados.Decimals = 2;
            this.txtSenhaBancoDados.IsEnterTab = true;
            this.txtSenhaBancoDados.IsRequired = false;
            this.txtSenhaBancoDados.IsSelctAllOnEnter = true;
            this.txtSenhaBancoDados.Location = new Point(123, 69);
            this.txtSenhaBancoDados.Name = "txtSenhaBancoDados";
            this.txtSenhaBancoDados.PasswordChar = '*';
            this.txtSenhaBancoDados.Size = new Size(218, 22);
            this.txtSenhaBancoDados.TabIndex = 6;
            this.txtSenhaBancoDados.TextMaxLength = 0;
            // 
            // txtUsuarioBancoDados
            // 
            this.txtUsuarioBancoDados.BorderColor = Color.Silver;
            this.txtUsuarioBancoDados.BorderColorFocused = Color.Silver;
            this.txtUsuarioBancoDados.BorderStyle = BorderStyle.FixedSingle;
            this.txtUsuarioBancoDados.BorderWidth = 1;
            this.txtUsuarioBancoDados.ColorEnabled = SystemColors.Window;
            this.txtUsuarioBancoDados.ColorError = Color.FromArgb(255, 198, 186);
            this.txtUsuarioBancoDados.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtUsuarioBancoDados.DataType = DataType.String;
            this.txtUsuarioBancoDados.Decimals = 2;
            this.txtUsuarioBancoDados.IsEnterTab = true;
            this.txtUsuarioBancoDados.IsRequired = false;
            this.txtUsuarioBancoDados.IsSelctAllOnEnter = true;
            this.txtUsuarioBancoDados.Location = new Point(123, 41);
            this.txtUsuarioBancoDados.Name = "txtUsuarioBancoDados";
            this.txtUsuarioBancoDados.Size = new Size(218, 22);
            this.txtUsuarioBancoDados.TabIndex = 5;
            this.txtUsuarioBancoDados.TextMaxLength = 0;
            // 
            // lblUsuarioBancoDados
            // 
            this.lblUsuarioBancoDados.AutoSize = true;
            this.lblUsuarioBancoDados.Dock = DockStyle.Fill;
            this.lblUsuarioBancoDados.Location = new Point(13, 39);
            this.lblUsuarioBancoDados.Margin = new Padding(3, 1, 3, 1);
            this.lblUsuarioBancoDados.Name = "lblUsuarioBancoDados";
            this.lblUsuarioBancoDados.Size = new Size(104, 26);
            this.lblUsuarioBancoDados.TabIndex = 1;
            this.lblUsuarioBancoDados.Text = "Usuário:";
            this.lblUsuarioBancoDados.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtServidorBancoDados
            // 
            this.txtServidorBancoDados.BorderColor = Color.Silver;
            this.txtServidorBancoDados.BorderColorFocused = Color.Silver;
            this.txtServidorBancoDados.BorderStyle = BorderStyle.FixedSingle;
            this.txtServidorBancoDados.BorderWidth = 1;
            this.txtServidorBancoDados.ColorEnabled = SystemColors.Window;
            this.txtServidorBancoDados.ColorError = Color.FromArgb(255, 198, 186);
            this.txtServidorBancoDados.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtServidorBancoDados.DataType = DataType.String;
            this.txtServidorBancoDados.Decimals = 2;
            this.txtServidorBancoDados.IsEnterTab = true;
            this.txtServidorBancoDados.IsRequired = false;
            this.txtServidorBancoDados.IsSelctAllOnEnter = true;
            this.txtServidorBancoDados.Location = new Point(123, 13);
            this.txtServidorBancoDados.Name = "txtServidorBancoDados";
            this.txtServidorBancoDados.Size = new Size(218, 22);
            this.txtServidorBancoDados.TabIndex = 4;
            this.txtServidorBancoDados.TextMaxLength = 0;
            // 
            // lblServidorBancoDados
            // 
            this.lblServidorBancoDados.AutoSize = true;
            this.lblServidorBancoDados.Dock = DockStyle.Fill;
            this.lblServidorBancoDados.Location = new Point(13, 11);
            this.lblServidorBancoDados.Margin = new Padding(3, 1, 3, 1);
            this.lblServidorBancoDados.Name = "lblServidorBancoDados";
            this.lblServidorBancoDados.Size = new Size(104, 26);
            this.lblServidorBancoDados.TabIndex = 0;
            this.lblServidorBancoDados.Text = "Servidor:";
            this.lblServidorBancoDados.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lblSenhaBancoDados
            // 
            this.lblSenhaBancoDados.AutoSize = true;
            this.lblSenhaBancoDados.Dock = DockStyle.Fill;
            this.lblSenhaBancoDados.Location = new Point(13, 67);
            this.lblSenhaBancoDados.Margin = new Padding(3, 1, 3, 1);
            this.lblSenhaBancoDados.Name = "lblSenhaBancoDados";
            this.lblSenhaBancoDados.Size = new Size(104, 26);
            this.lblSenhaBancoDados.TabIndex = 2;
            this.lblSenhaBancoDados.Text = "Senha:";
            this.lblSenhaBancoDados.TextAlign = ContentAlignment.MiddleRight;
            // 
            // chkServico
            // 
            this.chkServico.AutoSize = true;
            this.chkServico.Location = new Point(123, 128);
            this.chkServico.Name = "chkServico";
            this.chkServico.Size = new Size(72, 21);
            this.chkServico.TabIndex = 25;
            this.chkServico.Text = "Serviço";
            this.chkServico.UseVisualStyleBackColor = true;
            // 
            // tabPageEmpresa
            // 
            this.tabPageEmpresa.Controls.Add(this.pnlLayoutEmpresa);
            this.tabPageEmpresa.Location = new Point(4, 26);
            this.tabPageEmpresa.Name = "tabPageEmpresa";
            this.tabPageEmpresa.Padding = new Padding(3);
            this.tabPageEmpresa.Size = new Size(618, 474);
            this.tabPageEmpresa.TabIndex = 1;
            this.tabPageEmpresa.Text = "Empresas";
            this.tabPageEmpresa.UseVisualStyleBackColor = true;
            // 
            // pnlLayoutEmpresa
            // 
            this.pnlLayoutEmpresa.ColumnCount = 2;
            this.pnlLayoutEmpresa.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayoutEmpresa.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayoutEmpresa.Controls.Add(this.txtUsuarioReceptorMensagens, 1, 8);
            this.pnlLayoutEmpresa.Controls.Add(this.lblUsuarioReceptorMensagens, 0, 8);
            this.pnlLayoutEmpresa.Controls.Add(this.cmbImpressoraDanfe, 1, 5);
            this.pnlLayoutEmpresa.Controls.Add(this.lblImpressoraDanfe, 0, 5);
            this.pnlLayoutEmpresa.Controls.Add(this.txtErpPath, 1, 7);
            this.pnlLayoutEmpresa.Controls.Add(this.lblErpPath, 0, 7);
            this.pnlLayoutEmpresa.Controls.Add(this.txtLinhasEntreCupons, 1, 6);
            this.pnlLayoutEmpresa.Controls.Add(this.lbltLinhasEntreCupons, 0, 6);
            this.pnlLayoutEmpresa.Controls.Add(this.label4, 0, 4);
            this.pnlLayoutEmpresa.Controls.Add(this.txtSenhaCertificadoDigital, 1, 3);
            this.pnlLayoutEmpresa.Controls.Add(this.lblSenhaCertificadoDigital, 0, 3);
            this.pnlLayoutEmpresa.Controls.Add(this.txtCertificadoDigital, 1, 2);
            this.pnlLayoutEmpresa.Controls.Add(this.lblCertificadoDigital, 0, 2);
            this.pnlLayoutEmpresa.Controls.Add(this.txtBancoDados, 1, 1);
            this.pnlLayoutEmpresa.Controls.Add(this.lblBancoDados, 0, 1);
            this.pnlLayoutEmpresa.Controls.Add(this.txtEmpresa, 1, 0);
            this.pnlLayoutEmpresa.Controls.Add(this.lblEmpresa, 0, 0);
            this.pnlLayoutEmpresa.Controls.Add(this.cmbModeloPapelDanfe, 1, 4);
            this.pnlLayoutEmpresa.Controls.Add(this.chkImprimirDpl, 1, 9);
            this.pnlLayoutEmpresa.Controls.Add(this.chkImprimirControleEntrega, 1, 10);
            this.pnlLayoutEmpresa.Controls.Add(this.chkImprimirCupomFPopular, 1, 11);
            this.pnlLayoutEmpresa.Controls.Add(this.chkGravarNFeLog, 1, 12);
            this.pnlLayoutEmpresa.Controls.Add(this.chkRequerResponsavelTecnico, 1, 13);
            this.pnlLayoutEmpresa.Controls.Add(this.chkAtiva, 1, 14);
            this.pnlLayoutEmpresa.Dock = DockStyle.Fill;
            this.pnlLayoutEmpresa.Location = new Point(3, 3);
            this.pnlLayoutEmpresa.Margin = new Padding(0);
            this.pnlLayoutEmpresa.Name = "pnlLayoutEmpresa";
            this.pnlLayoutEmpresa.Padding = new Padding(10);
            this.pnlLayoutEmpresa.RowCount = 16;
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle());
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlLayoutEmpresa.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.pnlLayoutEmpresa.Size = new Size(612, 468);
            this.pnlLayoutEmpresa.TabIndex = 0;
            // 
            // txtUsuarioReceptorMensagens
            // 
            this.txtUsuarioReceptorMensagens.BorderColor = Color.Silver;
            this.txtUsuarioReceptorMensagens.BorderColorFocused = Color.Silver;
            this.txtUsuarioReceptorMensagens.BorderStyle = BorderStyle.FixedSingle;
            this.txtUsuarioReceptorMensagens.BorderWidth = 1;
            this.txtUsuarioReceptorMensagens.ColorEnabled = SystemColors.Window;
            this.txtUsuarioReceptorMensagens.ColorError = Color.FromArgb(255, 198, 186);
            this.txtUsuarioReceptorMensagens.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtUsuarioReceptorMensagens.DataType = DataType.String;
            this.txtUsuarioReceptorMensagens.Decimals = 2;
            this.txtUsuarioReceptorMensagens.IsEnterTab = true;
            this.txtUsuarioReceptorMensagens.IsRequired = false;
            this.txtUsuarioReceptorMensagens.IsSelctAllOnEnter = true;
            this.txtUsuarioReceptorMensagens.Location = new Point(207, 243);
            this.txtUsuarioReceptorMensagens.Name = "txtUsuarioReceptorMensagens";
            this.txtUsuarioReceptorMensagens.Size = new Size(218, 22);
            this.txtUsuarioReceptorMensagens.TabIndex = 19;
            this.txtUsuarioReceptorMensagens.TextMaxLength = 0;
            // 
            // lblUsuarioReceptorMensagens
            // 
            this.lblUsuarioReceptorMensagens.AutoSize = true;
            this.lblUsuarioReceptorMensagens.Dock = DockStyle.Fill;
            this.lblUsuarioReceptorMensagens.Location = new Point(13, 241);
            this.lblUsuarioReceptorMensagens.Margin = new Padding(3, 1, 3, 1);
            this.lblUsuarioReceptorMensagens.Name = "lblUsuarioReceptorMensagens";
            this.lblUsuarioReceptorMensagens.Size = new Size(188, 26);
            this.lblUsuarioReceptorMensagens.TabIndex = 9;
            this.lblUsuarioReceptorMensagens.Text = "Usuário Receptor Mensagens:";
            this.lblUsuarioReceptorMensagens.TextAlign = ContentAlignment.MiddleRight;
            // 
            // cmbImpressoraDanfe
            // 
            this.cmbImpressoraDanfe.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cmbImpressoraDanfe.FormattingEnabled = true;
            this.cmbImpressoraDanfe.Location = new Point(207, 156);
            this.cmbImpressoraDanfe.Name = "cmbImpressoraDanfe";
            this.cmbImpressoraDanfe.Size = new Size(392, 25);
            this.cmbImpressoraDanfe.TabIndex = 15;
            // 
            // lblImpressoraDanfe
            // 
            this.lblImpressoraDanfe.AutoSize = true;
            this.lblImpressoraDanfe.Dock = DockStyle.Fill;
            this.lblImpressoraDanfe.Location = new Point(13, 154);
            this.lblImpressoraDanfe.Margin = new Padding(3, 1, 3, 1);
            this.lblImpressoraDanfe.Name = "lblImpressoraDanfe";
            this.lblImpressoraDanfe.Size = new Size(188, 29);
            this.lblImpressoraDanfe.TabIndex = 5;
            this.lblImpressoraDanfe.Text = "Impressora DANFE:";
            this.lblImpressoraDanfe.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtErpPath
            // 
            this.txtErpPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtErpPath.BorderColor = Color.Silver;
            this.txtErpPath.BorderColorFocused = Color.Silver;
            this.txtErpPath.BorderStyle = BorderStyle.FixedSingle;
            this.txtErpPath.BorderWidth = 1;
            this.txtErpPath.ColorEnabled = SystemColors.Window;
            this.txtErpPath.ColorError = Color.FromArgb(255, 198, 186);
            this.txtErpPath.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtErpPath.DataType = DataType.String;
            this.txtErpPath.Decimals = 2;
            this.txtErpPath.IsEnterTab = true;
            this.txtErpPath.IsRequired = false;
            this.txtErpPath.IsSelctAllOnEnter = true;
            this.txtErpPath.Location = new Point(207, 215);
            this.txtErpPath.Name = "txtErpPath";
            this.txtErpPath.Size = new Size(392, 22);
            this.txtErpPath.TabIndex = 18;
            this.txtErpPath.TextMaxLength = 0;
            // 
            // lblErpPath
            // 
            this.lblErpPath.AutoSize = true;
            this.lblErpPath.Dock = DockStyle.Fill;
            this.lblErpPath.Location = new Point(13, 213);
            this.lblErpPath.Margin = new Padding(3, 1, 3, 1);
            this.lblErpPath.Name = "lblErpPath";
            this.lblErpPath.Size = new Size(188, 26);
            this.lblErpPath.TabIndex = 8;
            this.lblErpPath.Text = "Diretório ERP:";
            this.lblErpPath.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtLinhasEntreCupons
            // 
            this.txtLinhasEntreCupons.BorderColor = Color.Silver;
            this.txtLinhasEntreCupons.BorderColorFocused = Color.Silver;
            this.txtLinhasEntreCupons.BorderStyle = BorderStyle.FixedSingle;
            this.txtLinhasEntreCupons.BorderWidth = 1;
            this.txtLinhasEntreCupons.ColorEnabled = SystemColors.Window;
            this.txtLinhasEntreCupons.ColorError = Color.FromArgb(255, 198, 186);
            this.txtLinhasEntreCupons.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtLinhasEntreCupons.DataType = DataType.Integer;
            this.txtLinhasEntreCupons.Decimals = 2;
            this.txtLinhasEntreCupons.IsEnterTab = true;
            this.txtLinhasEntreCupons.IsRequired = false;
            this.txtLinhasEntreCupons.IsSelctAllOnEnter = true;
            this.txtLinhasEntreCupons.Location = new Point(207, 187);
            this.txtLinhasEntreCupons.Name = "txtLinhasEntreCupons";
            this.txtLinhasEntreCupons.Size = new Size(130, 22);
            this.txtLinhasEntreCupons.TabIndex = 17;
            this.txtLinhasEntreCupons.TextMaxLength = 0;
            // 
            // lbltLinhasEntreCupons
            // 
            this.lbltLinhasEntreCupons.AutoSize = true;
            this.lbltLinhasEntreCupons.Dock = DockStyle.Fill;
            this.lbltLinhasEntreCupons.Location = new Point(13, 185);
            this.lbltLinhasEntreCupons.Margin = new Padding(3, 1, 3, 1);
            this.lbltLinhasEntreCupons.Name = "lbltLinhasEntreCupons";
            this.lbltLinhasEntreCupons.Size = new Size(188, 26);
            this.lbltLinhasEntreCupons.TabIndex = 7;
            this.lbltLinhasEntreCupons.Text = "Linhas entre Cupons:";
            this.lbltLinhasEntreCupons.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = DockStyle.Fill;
            this.label4.Location = new Point(13, 123);
            this.label4.Margin = new Padding(3, 1, 3, 1);
            this.label4.Name = "label4";
            this.label4.Size = new Size(188, 29);
            this.label4.TabIndex = 4;
            this.label4.Text = "Modelo Papel DANFE:";
            this.label4.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtSenhaCertificadoDigital
            // 
            this.txtSenhaCertificadoDigital.BorderColor = Color.Silver;
            this.txtSenhaCertificadoDigital.BorderColorFocused = Color.Silver;
            this.txtSenhaCertificadoDigital.BorderStyle = BorderStyle.FixedSingle;
            this.txtSenhaCertificadoDigital.BorderWidth = 1;
            this.txtSenhaCertificadoDigital.ColorEnabled = SystemColors.Window;
            this.txtSenhaCertificadoDigital.ColorError = Color.FromArgb(255, 198, 186);
            this.txtSenhaCertificadoDigital.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtSenhaCertificadoDigital.DataType = DataType.String;
            this.txtSenhaCertificadoDigital.Decimals = 2;
            this.txtSenhaCertificadoDigital.IsEnterTab = true;
            this.txtSenhaCertificadoDigital.IsRequired = false;
            this.txtSenhaCertificadoDigital.IsSelctAllOnEnter = true;
            this.txtSenhaCertificadoDigital.Location = new Point(207, 97);
            this.txtSenhaCertificadoDigital.Name = "txtSenhaCertificadoDigital";
            this.txtSenhaCertificadoDigital.PasswordChar = '*';
            this.txtSenhaCertificadoDigital.Size = new Size(218, 22);
            this.txtSenhaCertificadoDigital.TabIndex = 13;
            this.txtSenhaCertificadoDigital.TextMaxLength = 0;
            // 
            // lblSenhaCertificadoDigital
            // 
            this.lblSenhaCertificadoDigital.AutoSize = true;
            this.lblSenhaCertificadoDigital.Dock = DockStyle.Fill;
            this.lblSenhaCertificadoDigital.Location = new Point(13, 95);
            this.lblSenhaCertificadoDigital.Margin = new Padding(3, 1, 3, 1);
            this.lblSenhaCertificadoDigital.Name = "lblSenhaCertificadoDigital";
            this.lblSenhaCertificadoDigital.Size = new Size(188, 26);
            this.lblSenhaCertificadoDigital.TabIndex = 3;
            this.lblSenhaCertificadoDigital.Text = "Senda Certificado Digital:";
            this.lblSenhaCertificadoDigital.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtCertificadoDigital
            // 
            this.txtCertificadoDigital.BorderColor = Color.Silver;
            this.txtCertificadoDigital.BorderColorFocused = Color.Silver;
            this.txtCertificadoDigital.BorderStyle = BorderStyle.FixedSingle;
            this.txtCertificadoDigital.BorderWidth = 1;
            this.txtCertificadoDigital.ColorEnabled = SystemColors.Window;
            this.txtCertificadoDigital.ColorError = Color.FromArgb(255, 198, 186);
            this.txtCertificadoDigital.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtCertificadoDigital.DataType = DataType.String;
            this.txtCertificadoDigital.Decimals = 2;
            this.txtCertificadoDigital.IsEnterTab = true;
            this.txtCertificadoDigital.IsRequired = false;
            this.txtCertificadoDigital.IsSelctAllOnEnter = true;
            this.txtCertificadoDigital.Location = new Point(207, 69);
            this.txtCertificadoDigital.Name = "txtCertificadoDigital";
            this.txtCertificadoDigital.Size = new Size(218, 22);
            this.txtCertificadoDigital.TabIndex = 12;
            this.txtCertificadoDigital.TextMaxLength = 0;
            // 
            // lblCertificadoDigital
            // 
            this.lblCertificadoDigital.AutoSize = true;
            this.lblCertificadoDigital.Dock = DockStyle.Fill;
            this.lblCertificadoDigital.Location = new Point(13, 67);
            this.lblCertificadoDigital.Margin = new Padding(3, 1, 3, 1);
            this.lblCertificadoDigital.Name = "lblCertificadoDigital";
            this.lblCertificadoDigital.Size = new Size(188, 26);
            this.lblCertificadoDigital.TabIndex = 2;
            this.lblCertificadoDigital.Text = "Certificado Digital (Arquivo):";
            this.lblCertificadoDigital.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtBancoDados
            // 
            this.txtBancoDados.BorderColor = Color.Silver;
            this.txtBancoDados.BorderColorFocused = Color.Silver;
            this.txtBancoDados.BorderStyle = BorderStyle.FixedSingle;
            this.txtBancoDados.BorderWidth = 1;
            this.txtBancoDados.ColorEnabled = SystemColors.Window;
            this.txtBancoDados.ColorError = Color.FromArgb(255, 198, 186);
            this.txtBancoDados.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtBancoDados.DataType = DataType.String;
            this.txtBancoDados.Decimals = 2;
            this.txtBancoDados.IsEnterTab = true;
            this.txtBancoDados.IsRequired = false;
            this.txtBancoDados.IsSelctAllOnEnter = true;
            this.txtBancoDados.Location = new Point(207, 41);
            this.txtBancoDados.Name = "txtBancoDados";
            this.txtBancoDados.Size = new Size(218, 22);
            this.txtBancoDados.TabIndex = 11;
            this.txtBancoDados.TextMaxLength = 0;
            // 
            // lblBancoDados
            // 
            this.lblBancoDados.AutoSize = true;
            this.lblBancoDados.Dock = DockStyle.Fill;
            this.lblBancoDados.Location = new Point(13, 39);
            this.lblBancoDados.Margin = new Padding(3, 1, 3, 1);
            this.lblBancoDados.Name = "lblBancoDados";
            this.lblBancoDados.Size = new Size(188, 26);
            this.lblBancoDados.TabIndex = 1;
            this.lblBancoDados.Text = "Banco de Dados:";
            this.lblBancoDados.TextAlign = ContentAlignment.MiddleRight;
            // 
            // txtEmpresa
            // 
            this.txtEmpresa.BorderColor = Color.Silver;
            this.txtEmpresa.BorderColorFocused = Color.Silver;
            this.txtEmpresa.BorderStyle = BorderStyle.FixedSingle;
            this.txtEmpresa.BorderWidth = 1;
            this.txtEmpresa.ColorEnabled = SystemColors.Window;
            this.txtEmpresa.ColorError = Color.FromArgb(255, 198, 186);
            this.txtEmpresa.ColorFocused = Color.FromArgb(255, 250, 210);
            this.txtEmpresa.DataType = DataType.Integer;
            this.txtEmpresa.Decimals = 2;
            this.txtEmpresa.IsEnterTab = true;
            this.txtEmpresa.IsRequired = false;
            this.txtEmpresa.IsSelctAllOnEnter = true;
            this.txtEmpresa.Location = new Point(207, 13);
            this.txtEmpresa.Name = "txtEmpresa";
            this.txtEmpresa.Size = new Size(130, 22);
            this.txtEmpresa.TabIndex = 10;
            this.txtEmpresa.TextMaxLength = 0;
            // 
            // lblEmpresa
            // 
            this.lblEmpresa.AutoSize = true;
            this.lblEmpresa.Dock = DockStyle.Fill;
            this.lblEmpresa.Location = new Point(13, 11);
            this.lblEmpresa.Margin = new Padding(3, 1, 3, 1);
            this.lblEmpresa.Name = "lblEmpresa";
            this.lblEmpresa.Size = new Size(188, 26);
            this.lblEmpresa.TabIndex = 0;
            this.lblEmpresa.Text = "Empresa:";
            this.lblEmpresa.TextAlign = ContentAlignment.MiddleRight;
            // 
            // cmbModeloPapelDanfe
            // 
            this.cmbModeloPapelDanfe.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbModeloPapelDanfe.FormattingEnabled = true;
            this.cmbModeloPapelDanfe.Location = new Point(207, 125);
            this.cmbModeloPapelDanfe.Name = "cmbModeloPapelDanfe";
            this.cmbModeloPapelDanfe.Size = new Size(218, 25);
            this.cmbModeloPapelDanfe.TabIndex = 14;
            // 
            // chkImprimirDpl
            // 
            this.chkImprimirDpl.AutoSize = true;
            this.chkImprimirDpl.Location = new Point(207, 271);
            this.chkImprimirDpl.Name = "chkImprimirDpl";
            this.chkImprimirDpl.Size = new Size(144, 21);
            this.chkImprimirDpl.TabIndex = 20;
            this.chkImprimirDpl.Text = "Imprimir DPL Venda";
            this.chkImprimirDpl.UseVisualStyleBackColor = true;
            // 
            // chkImprimirControleEntrega
            // 
            this.chkImprimirControleEntrega.AutoSize = true;
            this.chkImprimirControleEntrega.Location = new Point(207, 298);
            this.chkImprimirControleEntrega.Name = "chkImprimirControleEntrega";
            this.chkImprimirControleEntrega.Size = new Size(226, 21);
            this.chkImprimirControleEntrega.TabIndex = 21;
            this.chkImprimirControleEntrega.Text = "Imprimir Controle Entrega Venda";
            this.chkImprimirControleEntrega.UseVisualStyleBackColor = true;
            // 
            // chkImprimirCupomFPopular
            // 
            this.chkImprimirCupomFPopular.AutoSize = true;
            this.chkImprimirCupomFPopular.Location = new Point(207, 325);
            this.chkImprimirCupomFPopular.Name = "chkImprimirCupomFPopular";
            this.chkImprimirCupomFPopular.Size = new Size(269, 21);
            this.chkImprimirCupomFPopular.TabIndex = 22;
            this.chkImprimirCupomFPopular.Text = "Imprimir Cupom Farmácia Popular Venda";
            this.chkImprimirCupomFPopular.UseVisualStyleBackColor = true;
            // 
            // chkGravarNFeLog
            // 
            this.chkGravarNFeLog.AutoSize = true;
            this.chkGravarNFeLog.Location = new Point(207, 352);
            this.chkGravarNFeLog.Name = "chkGravarNFeLog";
            this.chkGravarNFeLog.Size = new Size(125, 21);
            this.chkGravarNFeLog.TabIndex = 23;
            this.chkGravarNFeLog.Text = "Gravar Log NF-e";
            this.chkGravarNFeLog.UseVisualStyleBackColor = true;
            // 
            // chkRequerResponsavelTecnico
            // 
            this.chkRequerResponsavelTecnico.AutoSize = true;
            this.chkRequerResponsavelTecnico.Location = new Point(207, 379);
            this.chkRequerResponsavelTecnico.Name = "chkRequerResponsavelTecnico";
            this.chkRequerResponsavelTecnico.Size = new Size(200, 21);
            this.chkRequerResponsavelTecnico.TabIndex = 24;
            this.chkRequerResponsavelTecnico.Text = "Requer Responsável Técnico";
            this.chkRequerResponsavelTecnico.UseVisualStyleBackColor = true;
            // 
            // chkAtiva
            // 
            this.chkAtiva.AutoSize = true;
            this.chkAtiva.Location = new Point(207, 406);
            this.chkAtiva.Name = "chkAtiva";
            this.chkAtiva.Size = new Size(59, 21);
            this.chkAtiva.TabIndex = 25;
            this.chkAtiva.Text = "Ativa";
            this.chkAtiva.UseVisualStyleBackColor = true;
            // 
            // FrmConfig
            // 
            this.ClientSize = new Size(648, 614);
            this.Name = "FrmConfig";
            this.Shown += new EventHandler(this.FrmConfig_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.tab.ResumeLayout(false);
            this.tabPagePrincipal.ResumeLayout(false);
            this.pnlLayoutPrincipal.ResumeLayout(false);
            this.pnlLayoutPrincipal.PerformLayout();
            this.tabPageEmpresa.ResumeLayout(false);
            this.pnlLayoutEmpresa.ResumeLayout(false);
            this.pnlLayoutEmpresa.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
