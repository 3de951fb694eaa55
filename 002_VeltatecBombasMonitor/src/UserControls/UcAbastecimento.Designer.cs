namespace Veltatec.Bombas.Monitor.UserControls
{
    partial class UcAbastecimento
    {
        /// <summary> 
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Designer de Componentes

        /// <summary> 
        /// Método necessário para suporte ao Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UcAbastecimento));
            this.pnlMain = new System.Windows.Forms.TableLayoutPanel();
            this.pnlTopo = new System.Windows.Forms.TableLayoutPanel();
            this.imgLoader = new System.Windows.Forms.PictureBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.pnlAbastecimento = new System.Windows.Forms.FlowLayoutPanel();
            this.pnlMain.SuspendLayout();
            this.pnlTopo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLoader)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.ColumnCount = 1;
            this.pnlMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlMain.Controls.Add(this.pnlTopo, 0, 0);
            this.pnlMain.Controls.Add(this.pnlAbastecimento, 0, 1);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Margin = new System.Windows.Forms.Padding(1);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.RowCount = 2;
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.pnlMain.Size = new System.Drawing.Size(861, 432);
            this.pnlMain.TabIndex = 1;
            // 
            // pnlTopo
            // 
            this.pnlTopo.AutoSize = true;
            this.pnlTopo.ColumnCount = 2;
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTopo.Controls.Add(this.imgLoader, 1, 0);
            this.pnlTopo.Controls.Add(this.lblStatus, 0, 0);
            this.pnlTopo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTopo.Location = new System.Drawing.Point(1, 1);
            this.pnlTopo.Margin = new System.Windows.Forms.Padding(1);
            this.pnlTopo.MinimumSize = new System.Drawing.Size(0, 33);
            this.pnlTopo.Name = "pnlTopo";
            this.pnlTopo.RowCount = 1;
            this.pnlTopo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTopo.Size = new System.Drawing.Size(859, 33);
            this.pnlTopo.TabIndex = 0;
            // 
            // imgLoader
            // 
            this.imgLoader.Dock = System.Windows.Forms.DockStyle.Right;
            this.imgLoader.Image = ((System.Drawing.Image)(resources.GetObject("imgLoader.Image")));
            this.imgLoader.Location = new System.Drawing.Point(803, 0);
            this.imgLoader.Margin = new System.Windows.Forms.Padding(0);
            this.imgLoader.Name = "imgLoader";
            this.imgLoader.Size = new System.Drawing.Size(56, 33);
            this.imgLoader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgLoader.TabIndex = 6;
            this.imgLoader.TabStop = false;
            this.imgLoader.Visible = false;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblStatus.Font = new System.Drawing.Font("Ubuntu", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(4, 1);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(4, 1, 4, 1);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(202, 31);
            this.lblStatus.TabIndex = 5;
            this.lblStatus.Text = "(Log de eventos - Abast)";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlAbastecimento
            // 
            this.pnlAbastecimento.BackColor = System.Drawing.Color.White;
            this.pnlAbastecimento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAbastecimento.Location = new System.Drawing.Point(1, 47);
            this.pnlAbastecimento.Margin = new System.Windows.Forms.Padding(1, 12, 1, 1);
            this.pnlAbastecimento.Name = "pnlAbastecimento";
            this.pnlAbastecimento.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.pnlAbastecimento.Size = new System.Drawing.Size(859, 384);
            this.pnlAbastecimento.TabIndex = 1;
            this.pnlAbastecimento.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlAbastecimento_Paint);
            // 
            // UcAbastecimento
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pnlMain);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "UcAbastecimento";
            this.Size = new System.Drawing.Size(861, 432);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlTopo.ResumeLayout(false);
            this.pnlTopo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLoader)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlMain;
        private System.Windows.Forms.TableLayoutPanel pnlTopo;
        private System.Windows.Forms.PictureBox imgLoader;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.FlowLayoutPanel pnlAbastecimento;
    }
}
