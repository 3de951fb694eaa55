namespace PelnoDex.PDV.Forms.Venda
{
    partial class FrmIdentificaEntregador
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmIdentificaEntregador));
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlEntregador = new System.Windows.Forms.TableLayoutPanel();
            this.lblEntregador = new System.Windows.Forms.Label();
            this.txtEntregadorDescricao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtEntregador = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlEntregador.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(610, 167);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(610, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(610, 79);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 111);
            this.bottomBar.Size = new System.Drawing.Size(610, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.pnlEntregador, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(590, 59);
            this.pnlLayout.TabIndex = 1;
            // 
            // pnlEntregador
            // 
            this.pnlEntregador.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pnlEntregador.AutoSize = true;
            this.pnlEntregador.ColumnCount = 3;
            this.pnlEntregador.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlEntregador.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlEntregador.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlEntregador.Controls.Add(this.lblEntregador, 0, 0);
            this.pnlEntregador.Controls.Add(this.txtEntregadorDescricao, 2, 0);
            this.pnlEntregador.Controls.Add(this.txtEntregador, 1, 0);
            this.pnlEntregador.Location = new System.Drawing.Point(0, 10);
            this.pnlEntregador.Margin = new System.Windows.Forms.Padding(0);
            this.pnlEntregador.Name = "pnlEntregador";
            this.pnlEntregador.RowCount = 1;
            this.pnlEntregador.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlEntregador.Size = new System.Drawing.Size(590, 28);
            this.pnlEntregador.TabIndex = 18;
            // 
            // lblEntregador
            // 
            this.lblEntregador.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblEntregador.AutoSize = true;
            this.lblEntregador.Location = new System.Drawing.Point(3, 1);
            this.lblEntregador.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblEntregador.Name = "lblEntregador";
            this.lblEntregador.Size = new System.Drawing.Size(80, 26);
            this.lblEntregador.TabIndex = 0;
            this.lblEntregador.Text = "Entregador:";
            this.lblEntregador.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtEntregadorDescricao
            // 
            this.txtEntregadorDescricao.BorderColor = System.Drawing.Color.Silver;
            this.txtEntregadorDescricao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtEntregadorDescricao.BorderWidth = 1;
            this.txtEntregadorDescricao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtEntregadorDescricao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtEntregadorDescricao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtEntregadorDescricao.DataType = Veltatec.Base.Enums.DataType.Text;
            this.txtEntregadorDescricao.Decimals = 2;
            this.txtEntregadorDescricao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtEntregadorDescricao.Enabled = false;
            this.txtEntregadorDescricao.IsEnterTab = true;
            this.txtEntregadorDescricao.IsRequired = false;
            this.txtEntregadorDescricao.IsSelctAllOnEnter = true;
            this.txtEntregadorDescricao.Location = new System.Drawing.Point(238, 3);
            this.txtEntregadorDescricao.Name = "txtEntregadorDescricao";
            this.txtEntregadorDescricao.Size = new System.Drawing.Size(349, 22);
            this.txtEntregadorDescricao.TabIndex = 1;
            this.txtEntregadorDescricao.TextMaxLength = 0;
            // 
            // txtEntregador
            // 
            this.txtEntregador.BorderColor = System.Drawing.Color.Silver;
            this.txtEntregador.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtEntregador.BorderWidth = 1;
            this.txtEntregador.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtEntregador.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtEntregador.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtEntregador.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtEntregador.Decimals = 2;
            this.txtEntregador.DefaultTextControl = null;
            this.txtEntregador.EntityType = null;
            this.txtEntregador.Expressions = null;
            this.txtEntregador.FormSearchType = null;
            this.txtEntregador.IsEnterTab = false;
            this.txtEntregador.IsRequired = false;
            this.txtEntregador.IsSelctAllOnEnter = true;
            this.txtEntregador.Location = new System.Drawing.Point(89, 3);
            this.txtEntregador.Name = "txtEntregador";
            this.txtEntregador.ShowTriggerButton = true;
            this.txtEntregador.Size = new System.Drawing.Size(143, 22);
            this.txtEntregador.TabIndex = 0;
            this.txtEntregador.TextMaxLength = 0;
            this.txtEntregador.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtEntregador.TriggerImage")));
            // 
            // FrmIdentificaEntregador
            // 
            this.ClientSize = new System.Drawing.Size(612, 169);
            this.Name = "FrmIdentificaEntregador";
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlEntregador.ResumeLayout(false);
            this.pnlEntregador.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
