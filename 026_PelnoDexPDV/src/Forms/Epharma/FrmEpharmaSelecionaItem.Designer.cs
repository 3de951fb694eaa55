namespace PelnoDex.PDV.Forms.Epharma {
    partial class FrmEpharmaSelecionaItem {
        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.ListBox listBoxOptions;
        private System.Windows.Forms.Label lblMsg;

        /// <summary> 
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Método necessário para suporte do Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent() {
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
            this.pnlMain.Size = new System.Drawing.Size(362, 440);
            //             
            // titleBar
            //             
            this.titleBar.Size = new System.Drawing.Size(362, 32);
            //             
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(362, 352);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 384);
            this.bottomBar.Size = new System.Drawing.Size(362, 56);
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
            this.pnlLayout.Size = new System.Drawing.Size(342, 332);
            this.pnlLayout.TabIndex = 2;
            // 
            // listBoxOptions
            // 
            this.listBoxOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxOptions.FormattingEnabled = true;
            this.listBoxOptions.ItemHeight = 27;
            this.listBoxOptions.Location = new System.Drawing.Point(3, 36);
            this.listBoxOptions.Name = "listBoxOptions";
            this.listBoxOptions.Size = new System.Drawing.Size(336, 293);
            this.listBoxOptions.TabIndex = 2;
            this.listBoxOptions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListBoxOptions_KeyDown);
            // 
            // lblMsg
            // 
            this.lblMsg.AutoSize = true;
            this.lblMsg.Location = new System.Drawing.Point(3, 3);
            this.lblMsg.Margin = new System.Windows.Forms.Padding(3);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(47, 27);
            this.lblMsg.TabIndex = 1;
            this.lblMsg.Text = "Msg";
            // 
            // FrmEpharmaSelecionaItem
            // 
            this.ClientSize = new System.Drawing.Size(364, 442);
            this.Name = "FrmEpharmaSelecionaItem";
            this.Shown += new System.EventHandler(this.FrmEpharmaSelecionaPaciente_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
