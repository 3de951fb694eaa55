using System;
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.NFe.Monitor
{
    partial class FrmMonitor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMonitor));
            this.pnlMain = new System.Windows.Forms.TableLayoutPanel();
            this.headerBar = new Veltatec.Win.UI.Gui.UserControls.Bars.UcHeaderBar();
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.bottomBar = new Veltatec.Win.UI.Gui.UserControls.Bars.UcConfirmCancelBottomBar();
            this.pnlTop = new System.Windows.Forms.TableLayoutPanel();
            this.imgLogoVeltatec = new System.Windows.Forms.PictureBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.pnlContent = new System.Windows.Forms.Panel();
            this.pnlMain.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogoVeltatec)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.BackColor = System.Drawing.Color.White;
            this.pnlMain.ColumnCount = 1;
            this.pnlMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlMain.Controls.Add(this.headerBar, 0, 0);
            this.pnlMain.Controls.Add(this.pnlLayout, 0, 1);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.RowCount = 2;
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlMain.Size = new System.Drawing.Size(796, 523);
            this.pnlMain.TabIndex = 1;
            this.pnlMain.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlMain_Paint);
            // 
            // headerBar
            // 
            this.headerBar.BackColor = System.Drawing.Color.Black;
            this.headerBar.CloseBox = true;
            this.headerBar.ColorTheme = Veltatec.Win.UI.Enums.ColorThemeEnum.VeltatecMain;
            this.pnlMain.SetColumnSpan(this.headerBar, 3);
            this.headerBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerBar.Location = new System.Drawing.Point(0, 0);
            this.headerBar.Margin = new System.Windows.Forms.Padding(0);
            this.headerBar.MaximizeBox = false;
            this.headerBar.MinimizeBox = true;
            this.headerBar.MoveParentForm = true;
            this.headerBar.Name = "headerBar";
            this.headerBar.Size = new System.Drawing.Size(796, 32);
            this.headerBar.TabIndex = 0;
            this.headerBar.TabStop = false;
            this.headerBar.Tag = "1";
            this.headerBar.Title = "VELTATEC NFe";
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.bottomBar, 0, 2);
            this.pnlLayout.Controls.Add(this.pnlTop, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlContent, 0, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 32);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(10, 0, 10, 10);
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(796, 491);
            this.pnlLayout.TabIndex = 4;
            // 
            // bottomBar
            // 
            this.bottomBar.AutoSize = true;
            this.bottomBar.ButtonPadding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.bottomBar.ColorTheme = Veltatec.Win.UI.Enums.ColorThemeEnum.VeltatecMain;
            this.bottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomBar.Location = new System.Drawing.Point(10, 435);
            this.bottomBar.Margin = new System.Windows.Forms.Padding(0);
            this.bottomBar.Name = "bottomBar";
            this.bottomBar.ShowBorder = false;
            this.bottomBar.Size = new System.Drawing.Size(776, 46);
            this.bottomBar.TabIndex = 3;
            // 
            // pnlTop
            // 
            this.pnlTop.AutoSize = true;
            this.pnlTop.ColumnCount = 2;
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTop.Controls.Add(this.imgLogoVeltatec, 1, 0);
            this.pnlTop.Controls.Add(this.lblStatus, 0, 0);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(10, 0);
            this.pnlTop.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Padding = new System.Windows.Forms.Padding(10, 0, 10, 10);
            this.pnlTop.RowCount = 1;
            this.pnlTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTop.Size = new System.Drawing.Size(776, 38);
            this.pnlTop.TabIndex = 1;
            this.pnlTop.Tag = "1";
            // 
            // imgLogoVeltatec
            // 
            this.imgLogoVeltatec.Image = ((System.Drawing.Image)(resources.GetObject("imgLogoVeltatec.Image")));
            this.imgLogoVeltatec.Location = new System.Drawing.Point(659, 0);
            this.imgLogoVeltatec.Margin = new System.Windows.Forms.Padding(0);
            this.imgLogoVeltatec.Name = "imgLogoVeltatec";
            this.imgLogoVeltatec.Size = new System.Drawing.Size(107, 28);
            this.imgLogoVeltatec.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgLogoVeltatec.TabIndex = 8;
            this.imgLogoVeltatec.TabStop = false;
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblStatus.Font = new System.Drawing.Font("Segoe UI Symbol", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.ForeColor = System.Drawing.Color.White;
            this.lblStatus.Location = new System.Drawing.Point(11, 1);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(1);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(647, 26);
            this.lblStatus.TabIndex = 0;
            this.lblStatus.Text = "Status";
            // 
            // pnlContent
            // 
            this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContent.Location = new System.Drawing.Point(10, 38);
            this.pnlContent.Margin = new System.Windows.Forms.Padding(0);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Padding = new System.Windows.Forms.Padding(10);
            this.pnlContent.Size = new System.Drawing.Size(776, 397);
            this.pnlContent.TabIndex = 4;
            // 
            // FrmMonitor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(796, 523);
            this.Controls.Add(this.pnlMain);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "FrmMonitor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FrmMonitor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMonitor_FormClosing);
            this.Shown += new System.EventHandler(this.FrmMonitor_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgLogoVeltatec)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private TableLayoutPanel pnlTop;
        private PictureBox imgLogoVeltatec;
        private Label lblStatus;
        private Win.UI.Gui.UserControls.Bars.UcHeaderBar headerBar;
        private TableLayoutPanel pnlLayout;
        private Panel pnlContent;
        private Win.UI.Gui.UserControls.Bars.UcConfirmCancelBottomBar bottomBar;
        private TableLayoutPanel pnlMain;
        private Button btnIniciarPararServico;
        private Button btnSair;
        private Panels.UcNFCe pnlNFe;
    }
}
