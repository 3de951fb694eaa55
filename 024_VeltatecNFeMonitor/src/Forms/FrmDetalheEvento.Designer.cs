namespace Veltatec.NFe.Monitor.Forms
{
    partial class FrmDetalheEvento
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
            this.txtHistorico = new System.Windows.Forms.TextBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(571, 385);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(571, 32);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 329);
            this.bottomBar.Size = new System.Drawing.Size(571, 46);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.txtHistorico);
            this.pnlContent.Padding = new System.Windows.Forms.Padding(10);
            this.pnlContent.Size = new System.Drawing.Size(571, 297);
            // 
            // txtHistorico
            // 
            this.txtHistorico.BackColor = System.Drawing.Color.White;
            this.txtHistorico.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtHistorico.Location = new System.Drawing.Point(10, 10);
            this.txtHistorico.Multiline = true;
            this.txtHistorico.Name = "txtHistorico";
            this.txtHistorico.ReadOnly = true;
            this.txtHistorico.Size = new System.Drawing.Size(551, 277);
            this.txtHistorico.TabIndex = 0;
            // 
            // FrmDetalheEvento
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(573, 387);
            this.Name = "FrmDetalheEvento";
            this.Text = "Detalhe do evento";
            this.pnlMain.ResumeLayout(false);
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TextBox txtHistorico;
    }
}
