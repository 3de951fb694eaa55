using Veltatec.Util.Lib.Windows.Controls;

namespace PelnoDex.PDV.Forms.Data
{
	partial class FrmDataSyncMonitorConfig
	{
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.TableLayoutPanel pnlLayout;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TableLayoutPanel pnlWebService;
		private PTextBox txtPortaWebServer;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private PTextBox txtIPWebServer;
		private System.Windows.Forms.Button btnTestarServico;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TableLayoutPanel pnlHorarios;
		private System.Windows.Forms.CheckedListBox chkListHorarios;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.pnlWebService = new System.Windows.Forms.TableLayoutPanel();
			this.txtPortaWebServer = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.txtIPWebServer = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.btnTestarServico = new System.Windows.Forms.Button();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.pnlHorarios = new System.Windows.Forms.TableLayoutPanel();
			this.chkListHorarios = new System.Windows.Forms.CheckedListBox();
			pnlMain.SuspendLayout();
			pnlContent.SuspendLayout();
			this.pnlLayout.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.pnlWebService.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.pnlHorarios.SuspendLayout();
			base.SuspendLayout();
			pnlMain.Size = new System.Drawing.Size(476, 343);
			titleBar.Size = new System.Drawing.Size(476, 32);
			pnlContent.Controls.Add(this.pnlLayout);
			pnlContent.Size = new System.Drawing.Size(476, 255);
			bottomBar.Location = new System.Drawing.Point(0, 287);
			bottomBar.Size = new System.Drawing.Size(476, 56);
			this.pnlLayout.ColumnCount = 1;
			this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20f));
			this.pnlLayout.Controls.Add(this.tabControl1, 0, 0);
			this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlLayout.Location = new System.Drawing.Point(10, 10);
			this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
			this.pnlLayout.Name = "pnlLayout";
			this.pnlLayout.RowCount = 1;
			this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
			this.pnlLayout.Size = new System.Drawing.Size(456, 235);
			this.pnlLayout.TabIndex = 0;
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Margin = new System.Windows.Forms.Padding(0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.Padding = new System.Drawing.Point(10, 10);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(456, 235);
			this.tabControl1.TabIndex = 0;
			this.tabPage1.Controls.Add(this.pnlWebService);
			this.tabPage1.Location = new System.Drawing.Point(4, 38);
			this.tabPage1.Margin = new System.Windows.Forms.Padding(0);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(448, 193);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Webservice";
			this.tabPage1.UseVisualStyleBackColor = true;
			this.pnlWebService.ColumnCount = 2;
			this.pnlWebService.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.pnlWebService.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.pnlWebService.Controls.Add(this.txtPortaWebServer, 1, 1);
			this.pnlWebService.Controls.Add(this.label11, 0, 0);
			this.pnlWebService.Controls.Add(this.label12, 0, 1);
			this.pnlWebService.Controls.Add(this.txtIPWebServer, 1, 0);
			this.pnlWebService.Controls.Add(this.btnTestarServico, 1, 2);
			this.pnlWebService.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlWebService.Location = new System.Drawing.Point(0, 0);
			this.pnlWebService.Margin = new System.Windows.Forms.Padding(0);
			this.pnlWebService.Name = "pnlWebService";
			this.pnlWebService.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.pnlWebService.RowCount = 3;
			this.pnlWebService.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlWebService.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlWebService.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.pnlWebService.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
			this.pnlWebService.Size = new System.Drawing.Size(448, 193);
			this.pnlWebService.TabIndex = 7;
			this.txtPortaWebServer.BorderColor = System.Drawing.Color.Silver;
			this.txtPortaWebServer.BorderColorFocused = System.Drawing.Color.Silver;
			this.txtPortaWebServer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtPortaWebServer.BorderWidth = 1;
			this.txtPortaWebServer.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtPortaWebServer.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			this.txtPortaWebServer.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			this.txtPortaWebServer.DataType = Veltatec.Base.Enums.DataType.Integer;
			this.txtPortaWebServer.Decimals = 2;
			this.txtPortaWebServer.IsEnterTab = true;
			this.txtPortaWebServer.IsRequired = false;
			this.txtPortaWebServer.IsSelctAllOnEnter = true;
			this.txtPortaWebServer.Location = new System.Drawing.Point(76, 42);
			this.txtPortaWebServer.Name = "txtPortaWebServer";
			this.txtPortaWebServer.Size = new System.Drawing.Size(145, 23);
			this.txtPortaWebServer.TabIndex = 12;
			this.txtPortaWebServer.TextMaxLength = 0;
			this.label11.AutoSize = true;
			this.label11.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label11.Location = new System.Drawing.Point(3, 10);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(67, 29);
			this.label11.TabIndex = 0;
			this.label11.Text = "IP / Nome:";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.label12.AutoSize = true;
			this.label12.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label12.Location = new System.Drawing.Point(3, 39);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(67, 29);
			this.label12.TabIndex = 1;
			this.label12.Text = "Porta:";
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.txtIPWebServer.BorderColor = System.Drawing.Color.Silver;
			this.txtIPWebServer.BorderColorFocused = System.Drawing.Color.Silver;
			this.txtIPWebServer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtIPWebServer.BorderWidth = 1;
			this.txtIPWebServer.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtIPWebServer.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
			this.txtIPWebServer.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
			this.txtIPWebServer.DataType = Veltatec.Base.Enums.DataType.Text;
			this.txtIPWebServer.Decimals = 2;
			this.txtIPWebServer.IsEnterTab = true;
			this.txtIPWebServer.IsRequired = false;
			this.txtIPWebServer.IsSelctAllOnEnter = true;
			this.txtIPWebServer.Location = new System.Drawing.Point(76, 13);
			this.txtIPWebServer.Name = "txtIPWebServer";
			this.txtIPWebServer.Size = new System.Drawing.Size(145, 23);
			this.txtIPWebServer.TabIndex = 11;
			this.txtIPWebServer.TextMaxLength = 0;
			this.btnTestarServico.BackColor = System.Drawing.Color.White;
			this.btnTestarServico.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
			this.btnTestarServico.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
			this.btnTestarServico.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.btnTestarServico.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(250, 175, 175);
			this.btnTestarServico.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnTestarServico.ForeColor = System.Drawing.Color.Black;
			this.btnTestarServico.Location = new System.Drawing.Point(76, 78);
			this.btnTestarServico.Margin = new System.Windows.Forms.Padding(3, 10, 0, 0);
			this.btnTestarServico.Name = "btnTestarServico";
			this.btnTestarServico.Size = new System.Drawing.Size(180, 36);
			this.btnTestarServico.TabIndex = 13;
			this.btnTestarServico.Text = "Testar Webservice";
			this.btnTestarServico.UseVisualStyleBackColor = false;
			this.btnTestarServico.Click += new System.EventHandler(BtnTestarServico_Click);
			this.tabPage2.Controls.Add(this.pnlHorarios);
			this.tabPage2.Location = new System.Drawing.Point(4, 38);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(10);
			this.tabPage2.Size = new System.Drawing.Size(448, 193);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Horários";
			this.tabPage2.UseVisualStyleBackColor = true;
			this.pnlHorarios.ColumnCount = 1;
			this.pnlHorarios.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.pnlHorarios.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20f));
			this.pnlHorarios.Controls.Add(this.chkListHorarios, 0, 0);
			this.pnlHorarios.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlHorarios.Location = new System.Drawing.Point(10, 10);
			this.pnlHorarios.Margin = new System.Windows.Forms.Padding(0);
			this.pnlHorarios.Name = "pnlHorarios";
			this.pnlHorarios.Padding = new System.Windows.Forms.Padding(1);
			this.pnlHorarios.RowCount = 1;
			this.pnlHorarios.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.pnlHorarios.Size = new System.Drawing.Size(428, 173);
			this.pnlHorarios.TabIndex = 0;
			this.chkListHorarios.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.chkListHorarios.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chkListHorarios.FormattingEnabled = true;
			this.chkListHorarios.Location = new System.Drawing.Point(1, 1);
			this.chkListHorarios.Margin = new System.Windows.Forms.Padding(0);
			this.chkListHorarios.MultiColumn = true;
			this.chkListHorarios.Name = "chkListHorarios";
			this.chkListHorarios.Size = new System.Drawing.Size(426, 171);
			this.chkListHorarios.TabIndex = 0;
			base.ClientSize = new System.Drawing.Size(478, 345);
			base.Name = "FrmDataSyncMonitorConfig";
			this.Shown += new System.EventHandler(FrmDataSyncMonitorConfig_Shown);
			pnlMain.ResumeLayout(false);
			pnlMain.PerformLayout();
			pnlContent.ResumeLayout(false);
			this.pnlLayout.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.pnlWebService.ResumeLayout(false);
			this.pnlWebService.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.pnlHorarios.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		#endregion
	}
}
