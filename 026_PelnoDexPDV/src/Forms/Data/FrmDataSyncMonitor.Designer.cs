using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Data
{
    partial class FrmDataSyncMonitor
    {
        private IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.chkIsRecebimentoParcial = new System.Windows.Forms.CheckBox();
            this.groupOpcoes = new System.Windows.Forms.GroupBox();
            this.pnlOpcoes = new System.Windows.Forms.FlowLayoutPanel();
            this.chkConfiguracoes = new System.Windows.Forms.CheckBox();
            this.chkProdutos = new System.Windows.Forms.CheckBox();
            this.chkClientes = new System.Windows.Forms.CheckBox();
            this.pnlOperadores = new System.Windows.Forms.TableLayoutPanel();
            this.btnAtualizar = new System.Windows.Forms.Button();
            this.cmbOperadores = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.imgLogoVeltatec = new System.Windows.Forms.PictureBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.configurarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sAirToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.groupOpcoes.SuspendLayout();
            this.pnlOpcoes.SuspendLayout();
            this.pnlOperadores.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogoVeltatec)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(601, 448);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(601, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(601, 360);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 392);
            this.bottomBar.Size = new System.Drawing.Size(601, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.chkIsRecebimentoParcial, 0, 3);
            this.pnlLayout.Controls.Add(this.groupOpcoes, 0, 2);
            this.pnlLayout.Controls.Add(this.pnlOperadores, 0, 1);
            this.pnlLayout.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 4;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(581, 340);
            this.pnlLayout.TabIndex = 0;
            // 
            // chkIsRecebimentoParcial
            // 
            this.chkIsRecebimentoParcial.AutoSize = true;
            this.chkIsRecebimentoParcial.Location = new System.Drawing.Point(3, 317);
            this.chkIsRecebimentoParcial.Name = "chkIsRecebimentoParcial";
            this.chkIsRecebimentoParcial.Size = new System.Drawing.Size(263, 20);
            this.chkIsRecebimentoParcial.TabIndex = 4;
            this.chkIsRecebimentoParcial.Text = "Recebimento parcial (somente alterados)";
            this.chkIsRecebimentoParcial.UseVisualStyleBackColor = true;
            // 
            // groupOpcoes
            // 
            this.groupOpcoes.Controls.Add(this.pnlOpcoes);
            this.groupOpcoes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupOpcoes.Location = new System.Drawing.Point(3, 110);
            this.groupOpcoes.Margin = new System.Windows.Forms.Padding(3, 1, 1, 1);
            this.groupOpcoes.Name = "groupOpcoes";
            this.groupOpcoes.Size = new System.Drawing.Size(577, 203);
            this.groupOpcoes.TabIndex = 2;
            this.groupOpcoes.TabStop = false;
            this.groupOpcoes.Text = "Opções";
            // 
            // pnlOpcoes
            // 
            this.pnlOpcoes.Controls.Add(this.chkConfiguracoes);
            this.pnlOpcoes.Controls.Add(this.chkProdutos);
            this.pnlOpcoes.Controls.Add(this.chkClientes);
            this.pnlOpcoes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlOpcoes.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.pnlOpcoes.Location = new System.Drawing.Point(3, 18);
            this.pnlOpcoes.Margin = new System.Windows.Forms.Padding(0);
            this.pnlOpcoes.Name = "pnlOpcoes";
            this.pnlOpcoes.Padding = new System.Windows.Forms.Padding(10);
            this.pnlOpcoes.Size = new System.Drawing.Size(571, 182);
            this.pnlOpcoes.TabIndex = 3;
            // 
            // chkConfiguracoes
            // 
            this.chkConfiguracoes.AutoSize = true;
            this.chkConfiguracoes.Checked = true;
            this.chkConfiguracoes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkConfiguracoes.Location = new System.Drawing.Point(13, 13);
            this.chkConfiguracoes.Name = "chkConfiguracoes";
            this.chkConfiguracoes.Size = new System.Drawing.Size(108, 20);
            this.chkConfiguracoes.TabIndex = 0;
            this.chkConfiguracoes.Text = "Configurações";
            this.chkConfiguracoes.UseVisualStyleBackColor = true;
            // 
            // chkProdutos
            // 
            this.chkProdutos.AutoSize = true;
            this.chkProdutos.Checked = true;
            this.chkProdutos.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkProdutos.Location = new System.Drawing.Point(13, 39);
            this.chkProdutos.Name = "chkProdutos";
            this.chkProdutos.Size = new System.Drawing.Size(78, 20);
            this.chkProdutos.TabIndex = 1;
            this.chkProdutos.Text = "Produtos";
            this.chkProdutos.UseVisualStyleBackColor = true;
            // 
            // chkClientes
            // 
            this.chkClientes.AutoSize = true;
            this.chkClientes.Checked = true;
            this.chkClientes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkClientes.Location = new System.Drawing.Point(13, 65);
            this.chkClientes.Name = "chkClientes";
            this.chkClientes.Size = new System.Drawing.Size(73, 20);
            this.chkClientes.TabIndex = 2;
            this.chkClientes.Text = "Clientes";
            this.chkClientes.UseVisualStyleBackColor = true;
            // 
            // pnlOperadores
            // 
            this.pnlOperadores.AutoSize = true;
            this.pnlOperadores.ColumnCount = 2;
            this.pnlOperadores.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlOperadores.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlOperadores.Controls.Add(this.btnAtualizar, 1, 0);
            this.pnlOperadores.Controls.Add(this.cmbOperadores, 0, 0);
            this.pnlOperadores.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlOperadores.Location = new System.Drawing.Point(0, 77);
            this.pnlOperadores.Margin = new System.Windows.Forms.Padding(0);
            this.pnlOperadores.Name = "pnlOperadores";
            this.pnlOperadores.RowCount = 1;
            this.pnlOperadores.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlOperadores.Size = new System.Drawing.Size(581, 32);
            this.pnlOperadores.TabIndex = 1;
            // 
            // btnAtualizar
            // 
            this.btnAtualizar.BackColor = System.Drawing.Color.White;
            this.btnAtualizar.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnAtualizar.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnAtualizar.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnAtualizar.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnAtualizar.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnAtualizar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAtualizar.ForeColor = System.Drawing.Color.Black;
            this.btnAtualizar.Location = new System.Drawing.Point(539, 3);
            this.btnAtualizar.Name = "btnAtualizar";
            this.btnAtualizar.Size = new System.Drawing.Size(39, 26);
            this.btnAtualizar.TabIndex = 1;
            this.btnAtualizar.UseVisualStyleBackColor = false;
            this.btnAtualizar.Click += this.BtnAtualizar_Click;
            // 
            // cmbOperadores
            // 
            this.cmbOperadores.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbOperadores.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOperadores.FormattingEnabled = true;
            this.cmbOperadores.Location = new System.Drawing.Point(3, 3);
            this.cmbOperadores.Name = "cmbOperadores";
            this.cmbOperadores.Size = new System.Drawing.Size(530, 24);
            this.cmbOperadores.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Controls.Add(this.imgLogoVeltatec, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblInfo, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0, 0, 0, 20);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(581, 57);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // imgLogoVeltatec
            // 
            this.imgLogoVeltatec.Location = new System.Drawing.Point(0, 0);
            this.imgLogoVeltatec.Margin = new System.Windows.Forms.Padding(0);
            this.imgLogoVeltatec.Name = "imgLogoVeltatec";
            this.imgLogoVeltatec.Size = new System.Drawing.Size(145, 57);
            this.imgLogoVeltatec.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgLogoVeltatec.TabIndex = 4;
            this.imgLogoVeltatec.TabStop = false;
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblInfo.Location = new System.Drawing.Point(155, 19);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(10, 1, 10, 6);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(416, 32);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "Info\r\nVersão";
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Visible = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configurarToolStripMenuItem,
            this.sAirToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(132, 48);
            // 
            // configurarToolStripMenuItem
            // 
            this.configurarToolStripMenuItem.Name = "configurarToolStripMenuItem";
            this.configurarToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.configurarToolStripMenuItem.Text = "Configurar";
            this.configurarToolStripMenuItem.Click += this.ConfigurarToolStripMenuItem_Click;
            // 
            // sAirToolStripMenuItem
            // 
            this.sAirToolStripMenuItem.Name = "sAirToolStripMenuItem";
            this.sAirToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.sAirToolStripMenuItem.Text = "Sair";
            this.sAirToolStripMenuItem.Click += this.SairToolStripMenuItem_Click;
            // 
            // FrmDataSyncMonitor
            // 
            this.ClientSize = new System.Drawing.Size(603, 450);
            this.Name = "FrmDataSyncMonitor";
            this.Shown += this.FrmDataSyncMonitor_Shown;
            this.Controls.SetChildIndex(this.pnlMain, 0);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.groupOpcoes.ResumeLayout(false);
            this.pnlOpcoes.ResumeLayout(false);
            this.pnlOpcoes.PerformLayout();
            this.pnlOperadores.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogoVeltatec)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.PictureBox imgLogoVeltatec;
        private System.Windows.Forms.ComboBox cmbOperadores;
        private System.Windows.Forms.Button btnAtualizar;
        private System.Windows.Forms.GroupBox groupOpcoes;
        private System.Windows.Forms.FlowLayoutPanel pnlOpcoes;
        private System.Windows.Forms.CheckBox chkConfiguracoes;
        private System.Windows.Forms.CheckBox chkProdutos;
        private System.Windows.Forms.CheckBox chkClientes;
        private System.Windows.Forms.TableLayoutPanel pnlOperadores;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem sAirToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configurarToolStripMenuItem;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.CheckBox chkIsRecebimentoParcial;
    }
}
