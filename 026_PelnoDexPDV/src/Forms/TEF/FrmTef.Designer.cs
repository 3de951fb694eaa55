namespace PelnoDex.PDV.Forms.TEF
{
    partial class FrmTef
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

        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlDisplay = new System.Windows.Forms.TableLayoutPanel();
            this.lblMensagemCliente = new System.Windows.Forms.Label();
            this.lblMensagemOperador = new System.Windows.Forms.Label();
            this.lblMensagemClienteInfo = new System.Windows.Forms.Label();
            this.lblMensagemOperadorInfo = new System.Windows.Forms.Label();
            this.pnlLoader = new System.Windows.Forms.Panel();
            this.pnlLayout.SuspendLayout();
            this.pnlDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Controls.Add(this.pnlDisplay, 0, 1);
            this.pnlLayout.Controls.Add(this.pnlLoader, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(1, 1);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(5);
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Size = new System.Drawing.Size(246, 180);
            this.pnlLayout.TabIndex = 1;
            // 
            // pnlDisplay
            // 
            this.pnlDisplay.AutoSize = true;
            this.pnlDisplay.ColumnCount = 1;
            this.pnlDisplay.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDisplay.Controls.Add(this.lblMensagemCliente, 0, 3);
            this.pnlDisplay.Controls.Add(this.lblMensagemOperador, 0, 1);
            this.pnlDisplay.Controls.Add(this.lblMensagemClienteInfo, 0, 2);
            this.pnlDisplay.Controls.Add(this.lblMensagemOperadorInfo, 0, 0);
            this.pnlDisplay.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlDisplay.Location = new System.Drawing.Point(6, 54);
            this.pnlDisplay.Margin = new System.Windows.Forms.Padding(1);
            this.pnlDisplay.Name = "pnlDisplay";
            this.pnlDisplay.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.pnlDisplay.RowCount = 4;
            this.pnlDisplay.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDisplay.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDisplay.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDisplay.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDisplay.Size = new System.Drawing.Size(234, 106);
            this.pnlDisplay.TabIndex = 3;
            this.pnlDisplay.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlDisplay_Paint);
            // 
            // lblMensagemCliente
            // 
            this.lblMensagemCliente.AutoSize = true;
            this.lblMensagemCliente.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMensagemCliente.Location = new System.Drawing.Point(3, 83);
            this.lblMensagemCliente.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
            this.lblMensagemCliente.Name = "lblMensagemCliente";
            this.lblMensagemCliente.Size = new System.Drawing.Size(228, 13);
            this.lblMensagemCliente.TabIndex = 3;
            this.lblMensagemCliente.Text = "lblMensagemCliente";
            this.lblMensagemCliente.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblMensagemOperador
            // 
            this.lblMensagemOperador.AutoSize = true;
            this.lblMensagemOperador.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMensagemOperador.Location = new System.Drawing.Point(3, 35);
            this.lblMensagemOperador.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
            this.lblMensagemOperador.Name = "lblMensagemOperador";
            this.lblMensagemOperador.Size = new System.Drawing.Size(228, 13);
            this.lblMensagemOperador.TabIndex = 2;
            this.lblMensagemOperador.Text = "lblMensagemOperador";
            this.lblMensagemOperador.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblMensagemClienteInfo
            // 
            this.lblMensagemClienteInfo.AutoSize = true;
            this.lblMensagemClienteInfo.Location = new System.Drawing.Point(3, 59);
            this.lblMensagemClienteInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblMensagemClienteInfo.Name = "lblMensagemClienteInfo";
            this.lblMensagemClienteInfo.Size = new System.Drawing.Size(101, 13);
            this.lblMensagemClienteInfo.TabIndex = 1;
            this.lblMensagemClienteInfo.Text = "Mensagem Cliente";
            // 
            // lblMensagemOperadorInfo
            // 
            this.lblMensagemOperadorInfo.AutoSize = true;
            this.lblMensagemOperadorInfo.Location = new System.Drawing.Point(3, 11);
            this.lblMensagemOperadorInfo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblMensagemOperadorInfo.Name = "lblMensagemOperadorInfo";
            this.lblMensagemOperadorInfo.Size = new System.Drawing.Size(112, 13);
            this.lblMensagemOperadorInfo.TabIndex = 0;
            this.lblMensagemOperadorInfo.Text = "Mensagem Operador";
            // 
            // pnlLoader
            // 
            this.pnlLoader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLoader.Location = new System.Drawing.Point(6, 6);
            this.pnlLoader.Margin = new System.Windows.Forms.Padding(1);
            this.pnlLoader.Name = "pnlLoader";
            this.pnlLoader.Size = new System.Drawing.Size(234, 46);
            this.pnlLoader.TabIndex = 0;
            // 
            // FrmTef
            // 
            this.ClientSize = new System.Drawing.Size(248, 182);
            this.Controls.Add(this.pnlLayout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmTef";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmTef_FormClosing);
            this.Shown += new System.EventHandler(this.FrmTef_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmTef_KeyDown);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlDisplay.ResumeLayout(false);
            this.pnlDisplay.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Panel pnlLoader;
        private System.Windows.Forms.TableLayoutPanel pnlDisplay;
        private System.Windows.Forms.Label lblMensagemCliente;
        private System.Windows.Forms.Label lblMensagemClienteInfo;
        private System.Windows.Forms.Label lblMensagemOperador;
        private System.Windows.Forms.Label lblMensagemOperadorInfo;
    }
}
