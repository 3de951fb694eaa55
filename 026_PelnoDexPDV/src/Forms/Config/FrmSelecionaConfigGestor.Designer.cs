namespace PelnoDex.PDV.Forms.Config
{
    partial class FrmSelecionaConfigGestor
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.listBoxOptions = new System.Windows.Forms.ListBox();
            this.lblMsg = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            //
            // pnlMain
            //
            this.pnlMain.Size = new System.Drawing.Size(508, 433);
            //
            // pnlContent
            //
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(508, 345);
            //
            // bottomBar
            //
            this.bottomBar.Location = new System.Drawing.Point(0, 377);
            //
            // pnlLayout
            //
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.listBoxOptions, 0, 1);
            this.pnlLayout.Controls.Add(this.lblMsg, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Size = new System.Drawing.Size(488, 325);
            this.pnlLayout.TabIndex = 1;
            //
            // listBoxOptions
            //
            this.listBoxOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxOptions.FormattingEnabled = true;
            this.listBoxOptions.ItemHeight = 26;
            this.listBoxOptions.Location = new System.Drawing.Point(3, 35);
            this.listBoxOptions.Name = "listBoxOptions";
            this.listBoxOptions.Size = new System.Drawing.Size(482, 287);
            this.listBoxOptions.TabIndex = 2;
            this.listBoxOptions.KeyDown += this.ListBoxOptions_KeyDown;
            //
            // lblMsg
            //
            this.lblMsg.AutoSize = true;
            this.lblMsg.Location = new System.Drawing.Point(3, 3);
            this.lblMsg.Margin = new System.Windows.Forms.Padding(3);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(284, 26);
            this.lblMsg.TabIndex = 1;
            this.lblMsg.Text = "Selecione uma configuração";
            //
            // FrmSelecionaConfigGestor
            //
            this.ClientSize = new System.Drawing.Size(510, 435);
            this.Name = "FrmSelecionaConfigGestor";
            this.Shown += new System.EventHandler(this.FrmSelecionaConfigGestor_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.ListBox listBoxOptions;
        private System.Windows.Forms.Label lblMsg;
    }
}
