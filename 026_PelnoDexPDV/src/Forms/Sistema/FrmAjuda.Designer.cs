namespace PelnoDex.PDV.Forms.Sistema
{
    partial class FrmAjuda
    {
        #region Variáveis a nível Designer

        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel pnlayout;
        private System.Windows.Forms.TableLayoutPanel pnlTopo;
        private System.Windows.Forms.PictureBox imgLogoVeltatec;
        private System.Windows.Forms.Label lblVersao;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabComandosFuncoes;
        private System.Windows.Forms.Label lblComandosFuncoesInfo;
        private System.Windows.Forms.TabPage tabComandosLetras;
        private System.Windows.Forms.Label lblComandosAtalhosInfo;
        private System.Windows.Forms.TabPage tabCodigos;
        private System.Windows.Forms.Label lblCodigosInfo;
        private System.Windows.Forms.TabPage tabPageCredenciais;
        private System.Windows.Forms.Label lblCredenciaisInfo;
        private System.Windows.Forms.Label lblEmpresaFantasia;

        #endregion

        #region Métodos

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

        #region InitializeComponent

        /// <summary>
        /// Método necessário para suporte do Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlTopo = new System.Windows.Forms.TableLayoutPanel();
            this.imgLogoVeltatec = new System.Windows.Forms.PictureBox();
            this.lblVersao = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabComandosFuncoes = new System.Windows.Forms.TabPage();
            this.lblComandosFuncoesInfo = new System.Windows.Forms.Label();
            this.tabComandosLetras = new System.Windows.Forms.TabPage();
            this.lblComandosAtalhosInfo = new System.Windows.Forms.Label();
            this.tabCodigos = new System.Windows.Forms.TabPage();
            this.lblCodigosInfo = new System.Windows.Forms.Label();
            this.tabPageCredenciais = new System.Windows.Forms.TabPage();
            this.lblCredenciaisInfo = new System.Windows.Forms.Label();
            this.lblEmpresaFantasia = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlayout.SuspendLayout();
            this.pnlTopo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogoVeltatec)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabComandosFuncoes.SuspendLayout();
            this.tabComandosLetras.SuspendLayout();
            this.tabCodigos.SuspendLayout();
            this.tabPageCredenciais.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(549, 579);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(549, 32);
            // 
            // bottomBar
            // 
            this.bottomBar.BackColor = System.Drawing.Color.White;
            this.bottomBar.Location = new System.Drawing.Point(0, 523);
            this.bottomBar.ShowBorder = false;
            this.bottomBar.Size = new System.Drawing.Size(549, 56);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlayout);
            this.pnlContent.Size = new System.Drawing.Size(549, 491);
            // 
            // pnlayout
            // 
            this.pnlayout.ColumnCount = 1;
            this.pnlayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlayout.Controls.Add(this.pnlTopo, 0, 0);
            this.pnlayout.Controls.Add(this.tabControl1, 0, 2);
            this.pnlayout.Controls.Add(this.lblEmpresaFantasia, 0, 1);
            this.pnlayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlayout.Location = new System.Drawing.Point(10, 10);
            this.pnlayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlayout.Name = "pnlayout";
            this.pnlayout.RowCount = 3;
            this.pnlayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.pnlayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlayout.Size = new System.Drawing.Size(529, 471);
            this.pnlayout.TabIndex = 1;
            // 
            // pnlTopo
            // 
            this.pnlTopo.AutoSize = true;
            this.pnlTopo.ColumnCount = 2;
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTopo.Controls.Add(this.imgLogoVeltatec, 0, 0);
            this.pnlTopo.Controls.Add(this.lblVersao, 1, 0);
            this.pnlTopo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTopo.Location = new System.Drawing.Point(0, 0);
            this.pnlTopo.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTopo.Name = "pnlTopo";
            this.pnlTopo.RowCount = 1;
            this.pnlTopo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTopo.Size = new System.Drawing.Size(529, 57);
            this.pnlTopo.TabIndex = 0;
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
            // lblVersao
            // 
            this.lblVersao.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblVersao.Location = new System.Drawing.Point(155, 16);
            this.lblVersao.Margin = new System.Windows.Forms.Padding(10, 1, 3, 7);
            this.lblVersao.Name = "lblVersao";
            this.lblVersao.Size = new System.Drawing.Size(371, 34);
            this.lblVersao.TabIndex = 0;
            this.lblVersao.Text = "Info\r\nVersão";
            this.lblVersao.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabComandosFuncoes);
            this.tabControl1.Controls.Add(this.tabComandosLetras);
            this.tabControl1.Controls.Add(this.tabCodigos);
            this.tabControl1.Controls.Add(this.tabPageCredenciais);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.HotTrack = true;
            this.tabControl1.Location = new System.Drawing.Point(1, 84);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(1);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Padding = new System.Drawing.Point(10, 10);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(527, 386);
            this.tabControl1.TabIndex = 3;
            // 
            // tabComandosFuncoes
            // 
            this.tabComandosFuncoes.Controls.Add(this.lblComandosFuncoesInfo);
            this.tabComandosFuncoes.Location = new System.Drawing.Point(4, 38);
            this.tabComandosFuncoes.Margin = new System.Windows.Forms.Padding(0);
            this.tabComandosFuncoes.Name = "tabComandosFuncoes";
            this.tabComandosFuncoes.Padding = new System.Windows.Forms.Padding(5);
            this.tabComandosFuncoes.Size = new System.Drawing.Size(519, 344);
            this.tabComandosFuncoes.TabIndex = 0;
            this.tabComandosFuncoes.Text = "Funções";
            this.tabComandosFuncoes.UseVisualStyleBackColor = true;
            // 
            // lblComandosFuncoesInfo
            // 
            this.lblComandosFuncoesInfo.AutoSize = true;
            this.lblComandosFuncoesInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblComandosFuncoesInfo.Location = new System.Drawing.Point(5, 5);
            this.lblComandosFuncoesInfo.Name = "lblComandosFuncoesInfo";
            this.lblComandosFuncoesInfo.Size = new System.Drawing.Size(30, 15);
            this.lblComandosFuncoesInfo.TabIndex = 0;
            this.lblComandosFuncoesInfo.Text = "Info";
            // 
            // tabComandosLetras
            // 
            this.tabComandosLetras.Controls.Add(this.lblComandosAtalhosInfo);
            this.tabComandosLetras.Location = new System.Drawing.Point(4, 38);
            this.tabComandosLetras.Margin = new System.Windows.Forms.Padding(0);
            this.tabComandosLetras.Name = "tabComandosLetras";
            this.tabComandosLetras.Padding = new System.Windows.Forms.Padding(5);
            this.tabComandosLetras.Size = new System.Drawing.Size(519, 344);
            this.tabComandosLetras.TabIndex = 2;
            this.tabComandosLetras.Text = "Letras";
            this.tabComandosLetras.UseVisualStyleBackColor = true;
            // 
            // lblComandosAtalhosInfo
            // 
            this.lblComandosAtalhosInfo.AutoSize = true;
            this.lblComandosAtalhosInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblComandosAtalhosInfo.Location = new System.Drawing.Point(5, 5);
            this.lblComandosAtalhosInfo.Name = "lblComandosAtalhosInfo";
            this.lblComandosAtalhosInfo.Size = new System.Drawing.Size(30, 15);
            this.lblComandosAtalhosInfo.TabIndex = 1;
            this.lblComandosAtalhosInfo.Text = "Info";
            // 
            // tabCodigos
            // 
            this.tabCodigos.Controls.Add(this.lblCodigosInfo);
            this.tabCodigos.Location = new System.Drawing.Point(4, 38);
            this.tabCodigos.Margin = new System.Windows.Forms.Padding(0);
            this.tabCodigos.Name = "tabCodigos";
            this.tabCodigos.Padding = new System.Windows.Forms.Padding(5);
            this.tabCodigos.Size = new System.Drawing.Size(519, 344);
            this.tabCodigos.TabIndex = 1;
            this.tabCodigos.Text = "Códigos";
            this.tabCodigos.UseVisualStyleBackColor = true;
            // 
            // lblCodigosInfo
            // 
            this.lblCodigosInfo.AutoSize = true;
            this.lblCodigosInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblCodigosInfo.Location = new System.Drawing.Point(5, 5);
            this.lblCodigosInfo.Name = "lblCodigosInfo";
            this.lblCodigosInfo.Size = new System.Drawing.Size(30, 15);
            this.lblCodigosInfo.TabIndex = 1;
            this.lblCodigosInfo.Text = "Info";
            // 
            // tabPageCredenciais
            // 
            this.tabPageCredenciais.Controls.Add(this.lblCredenciaisInfo);
            this.tabPageCredenciais.Location = new System.Drawing.Point(4, 38);
            this.tabPageCredenciais.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageCredenciais.Name = "tabPageCredenciais";
            this.tabPageCredenciais.Padding = new System.Windows.Forms.Padding(5);
            this.tabPageCredenciais.Size = new System.Drawing.Size(519, 344);
            this.tabPageCredenciais.TabIndex = 3;
            this.tabPageCredenciais.Text = "Credenciais Supervisor";
            this.tabPageCredenciais.UseVisualStyleBackColor = true;
            // 
            // lblCredenciaisInfo
            // 
            this.lblCredenciaisInfo.AutoSize = true;
            this.lblCredenciaisInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblCredenciaisInfo.Location = new System.Drawing.Point(5, 5);
            this.lblCredenciaisInfo.Name = "lblCredenciaisInfo";
            this.lblCredenciaisInfo.Size = new System.Drawing.Size(30, 15);
            this.lblCredenciaisInfo.TabIndex = 2;
            this.lblCredenciaisInfo.Text = "Info";
            // 
            // lblEmpresaFantasia
            // 
            this.lblEmpresaFantasia.AutoSize = true;
            this.lblEmpresaFantasia.Location = new System.Drawing.Point(1, 58);
            this.lblEmpresaFantasia.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
            this.lblEmpresaFantasia.Name = "lblEmpresaFantasia";
            this.lblEmpresaFantasia.Size = new System.Drawing.Size(56, 15);
            this.lblEmpresaFantasia.TabIndex = 4;
            this.lblEmpresaFantasia.Text = "Fantasia";
            // 
            // FrmAjuda
            // 
            this.ClientSize = new System.Drawing.Size(551, 581);
            this.Name = "FrmAjuda";
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlayout.ResumeLayout(false);
            this.pnlayout.PerformLayout();
            this.pnlTopo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgLogoVeltatec)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabComandosFuncoes.ResumeLayout(false);
            this.tabComandosFuncoes.PerformLayout();
            this.tabComandosLetras.ResumeLayout(false);
            this.tabComandosLetras.PerformLayout();
            this.tabCodigos.ResumeLayout(false);
            this.tabCodigos.PerformLayout();
            this.tabPageCredenciais.ResumeLayout(false);
            this.tabPageCredenciais.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
