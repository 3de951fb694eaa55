using Veltatec.Base.Enums;

namespace PelnoDex.PDV.Forms.Seguranca
{
    partial class FrmAutenticaPessoa
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblLiberacaoRemota = new System.Windows.Forms.Label();
            this.lblInfo = new System.Windows.Forms.Label();
            this.pnlUsuarioESenha = new System.Windows.Forms.TableLayoutPanel();
            this.txtSenha = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtUsuario = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblSenha = new System.Windows.Forms.Label();
            this.lblUsuario = new System.Windows.Forms.Label();
            this.lblInfoExtra = new System.Windows.Forms.Label();
            this.pnlTopo = new System.Windows.Forms.TableLayoutPanel();
            this.pnlLoader = new System.Windows.Forms.Panel();
            this.lblAreaRestrita = new System.Windows.Forms.Label();
            this.lblError = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlUsuarioESenha.SuspendLayout();
            this.pnlTopo.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(381, 444);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(381, 32);
            this.titleBar.Title = "Login";
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(381, 356);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 388);
            this.bottomBar.Size = new System.Drawing.Size(381, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.lblLiberacaoRemota, 0, 2);
            this.pnlLayout.Controls.Add(this.lblInfo, 0, 1);
            this.pnlLayout.Controls.Add(this.pnlUsuarioESenha, 0, 5);
            this.pnlLayout.Controls.Add(this.lblInfoExtra, 0, 3);
            this.pnlLayout.Controls.Add(this.pnlTopo, 0, 0);
            this.pnlLayout.Controls.Add(this.lblError, 0, 4);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 7;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(361, 336);
            this.pnlLayout.TabIndex = 2;
            // 
            // lblLiberacaoRemota
            // 
            this.lblLiberacaoRemota.AutoSize = true;
            this.lblLiberacaoRemota.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblLiberacaoRemota.Location = new System.Drawing.Point(3, 55);
            this.lblLiberacaoRemota.Margin = new System.Windows.Forms.Padding(3, 10, 3, 1);
            this.lblLiberacaoRemota.Name = "lblLiberacaoRemota";
            this.lblLiberacaoRemota.Size = new System.Drawing.Size(155, 18);
            this.lblLiberacaoRemota.TabIndex = 2;
            this.lblLiberacaoRemota.Text = "Liberação Remota (F11)";
            this.lblLiberacaoRemota.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblLiberacaoRemota.Visible = false;
            this.lblLiberacaoRemota.Click += new System.EventHandler(this.LblLiberacaoRemota_Click);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(3, 26);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(3, 1, 0, 1);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(127, 18);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "Informe a senha do";
            // 
            // pnlUsuarioESenha
            // 
            this.pnlUsuarioESenha.AutoSize = true;
            this.pnlUsuarioESenha.ColumnCount = 2;
            this.pnlUsuarioESenha.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlUsuarioESenha.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlUsuarioESenha.Controls.Add(this.txtSenha, 1, 1);
            this.pnlUsuarioESenha.Controls.Add(this.txtUsuario, 1, 0);
            this.pnlUsuarioESenha.Controls.Add(this.lblSenha, 0, 1);
            this.pnlUsuarioESenha.Controls.Add(this.lblUsuario, 0, 0);
            this.pnlUsuarioESenha.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlUsuarioESenha.Location = new System.Drawing.Point(0, 230);
            this.pnlUsuarioESenha.Margin = new System.Windows.Forms.Padding(0);
            this.pnlUsuarioESenha.Name = "pnlUsuarioESenha";
            this.pnlUsuarioESenha.Padding = new System.Windows.Forms.Padding(0, 20, 0, 10);
            this.pnlUsuarioESenha.RowCount = 2;
            this.pnlUsuarioESenha.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlUsuarioESenha.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlUsuarioESenha.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlUsuarioESenha.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlUsuarioESenha.Size = new System.Drawing.Size(361, 92);
            this.pnlUsuarioESenha.TabIndex = 5;
            // 
            // txtSenha
            // 
            this.txtSenha.BorderColor = System.Drawing.Color.Silver;
            this.txtSenha.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSenha.BorderWidth = 1;
            this.txtSenha.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtSenha.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtSenha.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtSenha.DataType = default(DataType);
            this.txtSenha.Decimals = 2;
            this.txtSenha.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSenha.IsEnterTab = true;
            this.txtSenha.IsRequired = false;
            this.txtSenha.IsSelctAllOnEnter = true;
            this.txtSenha.Location = new System.Drawing.Point(67, 54);
            this.txtSenha.Name = "txtSenha";
            this.txtSenha.PasswordChar = '*';
            this.txtSenha.Size = new System.Drawing.Size(291, 25);
            this.txtSenha.TabIndex = 3;
            this.txtSenha.TextMaxLength = 0;
            this.txtSenha.TextChanged += new System.EventHandler(this.TxtSenha_TextChanged);
            this.txtSenha.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtSenha_KeyPress);
            // 
            // txtUsuario
            // 
            this.txtUsuario.BorderColor = System.Drawing.Color.Silver;
            this.txtUsuario.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtUsuario.BorderWidth = 1;
            this.txtUsuario.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtUsuario.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtUsuario.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtUsuario.DataType = default(DataType);
            this.txtUsuario.Decimals = 2;
            this.txtUsuario.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtUsuario.IsEnterTab = true;
            this.txtUsuario.IsRequired = false;
            this.txtUsuario.IsSelctAllOnEnter = true;
            this.txtUsuario.Location = new System.Drawing.Point(67, 23);
            this.txtUsuario.Name = "txtUsuario";
            this.txtUsuario.Size = new System.Drawing.Size(291, 25);
            this.txtUsuario.TabIndex = 1;
            this.txtUsuario.TextMaxLength = 0;
            this.txtUsuario.Visible = false;
            this.txtUsuario.TextChanged += new System.EventHandler(this.TxtSenha_TextChanged);
            // 
            // lblSenha
            // 
            this.lblSenha.AutoSize = true;
            this.lblSenha.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSenha.Location = new System.Drawing.Point(1, 54);
            this.lblSenha.Margin = new System.Windows.Forms.Padding(1, 3, 3, 3);
            this.lblSenha.Name = "lblSenha";
            this.lblSenha.Size = new System.Drawing.Size(60, 25);
            this.lblSenha.TabIndex = 2;
            this.lblSenha.Text = "Senha:";
            this.lblSenha.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblUsuario
            // 
            this.lblUsuario.AutoSize = true;
            this.lblUsuario.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblUsuario.Location = new System.Drawing.Point(1, 23);
            this.lblUsuario.Margin = new System.Windows.Forms.Padding(1, 3, 3, 3);
            this.lblUsuario.Name = "lblUsuario";
            this.lblUsuario.Size = new System.Drawing.Size(60, 25);
            this.lblUsuario.TabIndex = 0;
            this.lblUsuario.Text = "Usuário:";
            this.lblUsuario.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblUsuario.Visible = false;
            // 
            // lblInfoExtra
            // 
            this.lblInfoExtra.AutoSize = true;
            this.lblInfoExtra.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblInfoExtra.Location = new System.Drawing.Point(1, 94);
            this.lblInfoExtra.Margin = new System.Windows.Forms.Padding(1, 20, 1, 20);
            this.lblInfoExtra.Name = "lblInfoExtra";
            this.lblInfoExtra.Padding = new System.Windows.Forms.Padding(5, 10, 5, 10);
            this.lblInfoExtra.Size = new System.Drawing.Size(359, 38);
            this.lblInfoExtra.TabIndex = 3;
            this.lblInfoExtra.Text = "Extra";
            this.lblInfoExtra.Visible = false;
            this.lblInfoExtra.Paint += new System.Windows.Forms.PaintEventHandler(this.LblInfoExtra_Paint);
            // 
            // pnlTopo
            // 
            this.pnlTopo.AutoSize = true;
            this.pnlTopo.ColumnCount = 2;
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTopo.Controls.Add(this.pnlLoader, 1, 0);
            this.pnlTopo.Controls.Add(this.lblAreaRestrita, 0, 0);
            this.pnlTopo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTopo.Location = new System.Drawing.Point(0, 0);
            this.pnlTopo.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTopo.Name = "pnlTopo";
            this.pnlTopo.RowCount = 1;
            this.pnlTopo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTopo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlTopo.Size = new System.Drawing.Size(361, 25);
            this.pnlTopo.TabIndex = 0;
            // 
            // pnlLoader
            // 
            this.pnlLoader.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlLoader.Location = new System.Drawing.Point(336, 0);
            this.pnlLoader.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLoader.Name = "pnlLoader";
            this.pnlLoader.Size = new System.Drawing.Size(25, 25);
            this.pnlLoader.TabIndex = 7;
            // 
            // lblAreaRestrita
            // 
            this.lblAreaRestrita.AutoSize = true;
            this.lblAreaRestrita.Location = new System.Drawing.Point(3, 1);
            this.lblAreaRestrita.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblAreaRestrita.Name = "lblAreaRestrita";
            this.lblAreaRestrita.Size = new System.Drawing.Size(86, 18);
            this.lblAreaRestrita.TabIndex = 0;
            this.lblAreaRestrita.Text = "Área restrita";
            // 
            // lblError
            // 
            this.lblError.AutoSize = true;
            this.lblError.BackColor = System.Drawing.Color.Transparent;
            this.lblError.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblError.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblError.Location = new System.Drawing.Point(1, 172);
            this.lblError.Margin = new System.Windows.Forms.Padding(1, 20, 1, 20);
            this.lblError.Name = "lblError";
            this.lblError.Padding = new System.Windows.Forms.Padding(5, 10, 5, 10);
            this.lblError.Size = new System.Drawing.Size(359, 38);
            this.lblError.TabIndex = 4;
            this.lblError.Text = "Erro";
            this.lblError.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblError.Paint += new System.Windows.Forms.PaintEventHandler(this.LblError_Paint);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // FrmAutenticaPessoa
            // 
            this.ClientSize = new System.Drawing.Size(383, 446);
            this.Name = "FrmAutenticaPessoa";
            this.Title = "Login";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmAutenticaPessoa_FormClosing_Padrao);
            this.Shown += new System.EventHandler(this.FrmAutenticaPessoa_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmAutenticaPessoa_KeyDown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlUsuarioESenha.ResumeLayout(false);
            this.pnlUsuarioESenha.PerformLayout();
            this.pnlTopo.ResumeLayout(false);
            this.pnlTopo.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.TableLayoutPanel pnlUsuarioESenha;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtSenha;
        private System.Windows.Forms.Label lblSenha;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtUsuario;
        private System.Windows.Forms.Label lblUsuario;
        private System.Windows.Forms.Label lblInfoExtra;
        private System.Windows.Forms.Label lblAreaRestrita;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label lblLiberacaoRemota;
        private System.Windows.Forms.TableLayoutPanel pnlTopo;
        private System.Windows.Forms.Panel pnlLoader;
    }
}
