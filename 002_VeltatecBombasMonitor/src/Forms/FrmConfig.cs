using System;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Bombas.Monitor.Config;
using Veltatec.Bombas.Monitor.Enums;
using Veltatec.Integrator.Lib.Enums;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Bombas.Monitor.Forms
{
    /// <summary>
    /// The connection settings: the management system and its database, the controller technology
    /// and how it is reached. Saved to the executable's config file through Preferences.
    /// </summary>
    public class FrmConfig : Form
    {
        private readonly TableLayoutPanel pnlCampos;
        private readonly ComboBox cboAplicacao;
        private readonly TextBox txtServidor;
        private readonly TextBox txtBanco;
        private readonly TextBox txtUsuario;
        private readonly TextBox txtSenha;
        private readonly NumericUpDown txtEmpresa;
        private readonly ComboBox cboTecnologia;
        private readonly TextBox txtPortaSerial;
        private readonly TextBox txtSocket;
        private readonly NumericUpDown txtPortaSocket;
        private readonly TextBox txtEZTechServer;
        private readonly NumericUpDown txtEZTechCallPort;
        private readonly NumericUpDown txtEZTechEventsPort;
        private readonly CheckBox chkUsaIdentFid;
        private readonly CheckBox chkCalculaVolume;

        public FrmConfig()
        {
            Text = "Configurar";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            pnlCampos = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(10) };
            cboAplicacao = Campo("Sistema gestor", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            cboAplicacao.Items.AddRange(Enum.GetValues(typeof(ApplicationType)).Cast<object>().ToArray());
            txtServidor = Campo("Servidor do banco", new TextBox());
            txtBanco = Campo("Banco de dados", new TextBox());
            txtUsuario = Campo("Usuário", new TextBox());
            txtSenha = Campo("Senha", new TextBox { UseSystemPasswordChar = true });
            txtEmpresa = Campo("Empresa", new NumericUpDown { Maximum = int.MaxValue });
            cboTecnologia = Campo("Automação", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            cboTecnologia.Items.AddRange(Enum.GetValues(typeof(TipoTecnologiaEnum)).Cast<object>().ToArray());
            txtPortaSerial = Campo("Porta serial", new TextBox());
            txtSocket = Campo("Host TCP", new TextBox());
            txtPortaSocket = Campo("Porta TCP", new NumericUpDown { Maximum = 65535 });
            txtEZTechServer = Campo("Servidor EZTech", new TextBox());
            txtEZTechCallPort = Campo("Porta de chamadas EZTech", new NumericUpDown { Maximum = short.MaxValue });
            txtEZTechEventsPort = Campo("Porta de eventos EZTech", new NumericUpDown { Maximum = short.MaxValue });
            chkUsaIdentFid = Campo("Companytec", new CheckBox { Text = "Usa identificação de frentista (FID)", AutoSize = true });
            chkCalculaVolume = Campo("", new CheckBox { Text = "Calcula volume pelo total e preço", AutoSize = true });

            var btnGravar = new Button { Text = "Gravar", DialogResult = DialogResult.OK };
            var btnCancelar = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel };
            var pnlBotoes = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            pnlBotoes.Controls.AddRange(new Control[] { btnCancelar, btnGravar });
            pnlCampos.Controls.Add(pnlBotoes);
            pnlCampos.SetColumnSpan(pnlBotoes, 2);
            Controls.Add(pnlCampos);
            AcceptButton = btnGravar;
            CancelButton = btnCancelar;
            FormClosing += FrmConfig_FormClosing;
        }

        /// <summary>
        /// Returns true when the settings were saved.
        /// </summary>
        public static bool Configurar(IWin32Window owner)
        {
            using (var frm = new FrmConfig())
            {
                frm.Carregar();
                return frm.ShowDialog(owner) == DialogResult.OK;
            }
        }

        private T Campo<T>(string titulo, T controle) where T : Control
        {
            pnlCampos.Controls.Add(new Label { Text = titulo, AutoSize = true, Anchor = AnchorStyles.Left });
            controle.Width = 220;
            pnlCampos.Controls.Add(controle);
            return controle;
        }

        private void Carregar()
        {
            cboAplicacao.SelectedItem = Preferences.Aplicacao;
            txtServidor.Text = Preferences.ServerName;
            txtBanco.Text = Preferences.DataBaseName;
            txtUsuario.Text = Preferences.DataBaseUser;
            txtSenha.Text = Preferences.DataBasePassword;
            txtEmpresa.Value = Preferences.Empresa;
            cboTecnologia.SelectedItem = Preferences.Tecnologia;
            txtPortaSerial.Text = Preferences.PortaSerial;
            txtSocket.Text = Preferences.SocketTCP;
            txtPortaSocket.Value = Preferences.PortaSocketTCP;
            txtEZTechServer.Text = Preferences.EZTechServer;
            txtEZTechCallPort.Value = Preferences.EZTechCallPort;
            txtEZTechEventsPort.Value = Preferences.EZTechEventsPort;
            chkUsaIdentFid.Checked = Preferences.CompanytecUsaIdentFid;
            chkCalculaVolume.Checked = Preferences.CompanytecCalculaVolume;
        }

        private void Gravar()
        {
            Preferences.Aplicacao = (ApplicationType)cboAplicacao.SelectedItem;
            Preferences.ServerName = txtServidor.Text;
            Preferences.DataBaseName = txtBanco.Text;
            Preferences.DataBaseUser = txtUsuario.Text;
            Preferences.DataBasePassword = txtSenha.Text;
            Preferences.Empresa = (int)txtEmpresa.Value;
            Preferences.Tecnologia = (TipoTecnologiaEnum)cboTecnologia.SelectedItem;
            Preferences.PortaSerial = txtPortaSerial.Text;
            Preferences.SocketTCP = txtSocket.Text;
            Preferences.PortaSocketTCP = (int)txtPortaSocket.Value;
            Preferences.EZTechServer = txtEZTechServer.Text;
            Preferences.EZTechCallPort = (int)txtEZTechCallPort.Value;
            Preferences.EZTechEventsPort = (int)txtEZTechEventsPort.Value;
            Preferences.CompanytecUsaIdentFid = chkUsaIdentFid.Checked;
            Preferences.CompanytecCalculaVolume = chkCalculaVolume.Checked;
        }

        /// <summary>
        /// A failed save keeps the form open with the error shown.
        /// </summary>
        private void FrmConfig_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                return;

            try
            {
                Gravar();
            }
            catch (Exception erro)
            {
                ControlUtils.ShowError(this, erro.Message);
                e.Cancel = true;
            }
        }
    }
}
