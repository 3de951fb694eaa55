using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Web.Administration;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Enum;
using PelnoDex.Update.Database.Config;
using PelnoDex.Update.Database.Forms.Generic;

namespace PelnoDex.Update.Database.Forms.Config
{
    /// <summary>
    /// First configuration of an ERP folder (UpdaterConfig.ERPPath): its database, written to
    /// config.json and the password file there and registered for the data framework, and its
    /// application in the IIS site "Default Web Site".
    /// </summary>
    public class FrmConfigManager : FrmGeneric
    {
        /// <summary>
        /// The encrypted database password that the ERP and FrmPrincipal read beside config.json.
        /// </summary>
        private const string PASSWORD_FILENAME = "9b4de87e1553fc2d783f77fedf0e31eb.egp";

        private TableLayoutPanel pnlLayout;
        private TextBox txtServidor;
        private TextBox txtBancoDados;
        private ComboBox cboTipoBanco;
        private TextBox txtSenha;
        private TextBox txtAplicativo;
        private Button btnConfirmar;
        private Button btnCancelar;

        public FrmConfigManager()
        {
            InitializeComponent();

            cboTipoBanco.DataSource = new[] { DatabaseTypeEnum.MssqlServer, DatabaseTypeEnum.MssqlServer2012, DatabaseTypeEnum.MySql };
            cboTipoBanco.SelectedItem = UpdaterConfig.DataBaseDialect;
            txtServidor.Text = UpdaterConfig.ServerName;
            txtBancoDados.Text = UpdaterConfig.DataBaseName;
            txtAplicativo.Text = UpdaterConfig.ApplicationName;
        }

        private void btnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                UpdaterConfig.ServerName = txtServidor.Text.Trim();
                UpdaterConfig.DataBaseName = txtBancoDados.Text.Trim();
                UpdaterConfig.DataBaseDialect = (DatabaseTypeEnum)cboTipoBanco.SelectedItem;
                UpdaterConfig.ServerPassword = txtSenha.Text;
                UpdaterConfig.ApplicationName = txtAplicativo.Text.Trim();
                if (StringUtils.IsEmpty(UpdaterConfig.ServerName) || StringUtils.IsEmpty(UpdaterConfig.DataBaseName) ||
                    StringUtils.IsEmpty(UpdaterConfig.ApplicationName))
                {
                    ShowWarning("Informe o servidor, o banco de dados e o aplicativo.");
                    return;
                }

                // The database must answer before anything is written; a configuration refused
                // before is replaced by the one typed now.
                if (ConfigurationEnvironment.Configurations.TryGetValue("PelnoDex", out var anterior))
                {
                    ConfigurationEnvironment.Remove(anterior);
                }
                var configuration = EntityManagerHelper.AddConfiguration("PelnoDex", UpdaterConfig.Assembly, UpdaterConfig.ServerName,
                    UpdaterConfig.DataBaseName, UpdaterConfig.DataBaseDialect, UpdaterConfig.DbProviderFactory,
                    UpdaterConfig.ServerUser, UpdaterConfig.ServerPassword);
                using (var em = EntityManagerHelper.CreateEntityManager(configuration))
                {
                    // Opened, not tested: the server's refusal (a wrong password, say) is shown.
                    em.OpenConnection();
                    em.CloseConnection();
                }

                ConfigJson.Create(UpdaterConfig.ERPPath, UpdaterConfig.ServerName, UpdaterConfig.DataBaseName, null, null, UpdaterConfig.DataBaseDialect);
                File.WriteAllText(Path.Combine(UpdaterConfig.ERPPath, PASSWORD_FILENAME), EncryptUtils.Encrypt(UpdaterConfig.ServerPassword));

                // The application of the folder, or a new one named as given, runs in a pool of its name.
                var serverManager = new ServerManager();
                var path = Path.GetFullPath(UpdaterConfig.ERPPath);
                var site = serverManager.Sites["Default Web Site"];
                var application = site.Applications.FirstOrDefault(x => x.VirtualDirectories.Any(y => y.PhysicalPath == path)) ??
                    site.Applications.Add("/" + UpdaterConfig.ApplicationName, path);
                application.ApplicationPoolName = application.ApplicationPoolName ?? UpdaterConfig.ApplicationName;
                if (serverManager.ApplicationPools[application.ApplicationPoolName] == null)
                {
                    serverManager.ApplicationPools.Add(application.ApplicationPoolName);
                }
                UpdaterConfig.ApplicationName = application.Path.Substring(1);
                UpdaterConfig.ApplicationPoolName = application.ApplicationPoolName;
                ConfigureApplicationPool(serverManager, application.ApplicationPoolName);

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The ERP is a .NET 4 web application; the change is saved to IIS.
        /// </summary>
        public static void ConfigureApplicationPool(ServerManager serverManager, string applicationPoolName)
        {
            serverManager.ApplicationPools[applicationPoolName].ManagedRuntimeVersion = "v4.0";
            serverManager.CommitChanges();
        }

        /// <summary>
        /// Runs a command line in the system's shell (cmd.exe on Windows, sh elsewhere, where IIS's
        /// appcmd is not found) and waits for it.
        /// </summary>
        public static void ExecuteTerminalCommand(string command)
        {
            var isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            var startInfo = isWindows
                ? new ProcessStartInfo("cmd.exe", "/c " + command)
                : new ProcessStartInfo("/bin/sh", "-c \"" + command.Replace("\"", "\\\"") + "\"");
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
            }
        }

        private void AddRow(string label, Control control)
        {
            pnlLayout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Right });
            control.Dock = DockStyle.Fill;
            pnlLayout.Controls.Add(control);
        }

        private void InitializeComponent()
        {
            this.pnlLayout = new TableLayoutPanel();
            this.txtServidor = new TextBox { Name = "txtServidor" };
            this.txtBancoDados = new TextBox { Name = "txtBancoDados" };
            this.cboTipoBanco = new ComboBox { Name = "cboTipoBanco", DropDownStyle = ComboBoxStyle.DropDownList };
            this.txtSenha = new TextBox { Name = "txtSenha", UseSystemPasswordChar = true };
            this.txtAplicativo = new TextBox { Name = "txtAplicativo" };
            this.btnConfirmar = new Button { Name = "btnConfirmar", Text = "Confirmar" };
            this.btnCancelar = new Button { Name = "btnCancelar", Text = "Cancelar" };
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout.Dock = DockStyle.Fill;
            this.pnlLayout.Padding = new Padding(10);
            this.AddRow("Servidor:", this.txtServidor);
            this.AddRow("Banco de Dados:", this.txtBancoDados);
            this.AddRow("Tipo de Banco:", this.cboTipoBanco);
            this.AddRow("Senha:", this.txtSenha);
            this.AddRow("Aplicativo (IIS):", this.txtAplicativo);
            this.pnlLayout.Controls.Add(this.btnCancelar);
            this.pnlLayout.Controls.Add(this.btnConfirmar);
            this.btnConfirmar.Anchor = AnchorStyles.Right;
            this.btnConfirmar.Click += new EventHandler(this.btnConfirmar_Click);
            this.btnCancelar.Click += new EventHandler(this.btnCancelar_Click);
            this.ClientSize = new System.Drawing.Size(420, 220);
            this.Controls.Add(this.pnlLayout);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "FrmConfigManager";
            this.Text = "Configuração - ZenteBex";
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
