namespace PelnoDex.PDV.Forms.Financeiro.Registradora
{
    partial class FrmRegistradoraImpressaoMenuTipo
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
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // FrmRegistradoraImpressaoMenuTipo
            // 
            this.ClientSize = new System.Drawing.Size(398, 338);
            this.Name = "FrmRegistradoraImpressaoMenuTipo";
            this.Shown += new System.EventHandler(this.FrmRegistradoraImpressaoMenuTipo_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
