namespace PelnoDex.PDV.Gui.Panels.GridPanel
{
    partial class UcGridPanelAtendimentoMapaPagination
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private UcGridPanelAtendimentoMapa gridPanelAtendimentoMapa;
        private System.Windows.Forms.TableLayoutPanel pnlBotoes;
        private Veltatec.Util.Lib.Windows.Controls.PButton btnPrimeiraPagina;
        private Veltatec.Util.Lib.Windows.Controls.PButton btnAvancarPagina;
        private Veltatec.Util.Lib.Windows.Controls.PButton btnUltimaPagina;
        private Veltatec.Util.Lib.Windows.Controls.PButton btnVoltarPagina;
        private System.Windows.Forms.Label lblPaginaAtual;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblTotalPaginas;
        private System.Windows.Forms.Label lblTotalRegistros;
        private System.Windows.Forms.Panel leftContent;
        private System.Windows.Forms.Panel rightContent;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.gridPanelAtendimentoMapa = new PelnoDex.PDV.Gui.Panels.GridPanel.UcGridPanelAtendimentoMapa();
            this.pnlBotoes = new System.Windows.Forms.TableLayoutPanel();
            this.btnPrimeiraPagina = new Veltatec.Util.Lib.Windows.Controls.PButton();
            this.btnAvancarPagina = new Veltatec.Util.Lib.Windows.Controls.PButton();
            this.btnUltimaPagina = new Veltatec.Util.Lib.Windows.Controls.PButton();
            this.btnVoltarPagina = new Veltatec.Util.Lib.Windows.Controls.PButton();
            this.lblPaginaAtual = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblTotalPaginas = new System.Windows.Forms.Label();
            this.lblTotalRegistros = new System.Windows.Forms.Label();
            this.leftContent = new System.Windows.Forms.Panel();
            this.rightContent = new System.Windows.Forms.Panel();
            this.pnlLayout.SuspendLayout();
            this.pnlBotoes.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.gridPanelAtendimentoMapa, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlBotoes, 0, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(1, 1);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(568, 341);
            this.pnlLayout.TabIndex = 0;
            // 
            // gridPanelAtendimentoMapa
            // 
            this.gridPanelAtendimentoMapa.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gridPanelAtendimentoMapa.AutoScroll = true;
            this.gridPanelAtendimentoMapa.Location = new System.Drawing.Point(5, 5);
            this.gridPanelAtendimentoMapa.Margin = new System.Windows.Forms.Padding(5);
            this.gridPanelAtendimentoMapa.Name = "gridPanelAtendimentoMapa";
            this.gridPanelAtendimentoMapa.Size = new System.Drawing.Size(558, 280);
            this.gridPanelAtendimentoMapa.TabIndex = 0;
            this.gridPanelAtendimentoMapa.TabStop = true;
            // 
            // pnlBotoes
            // 
            this.pnlBotoes.AutoSize = true;
            this.pnlBotoes.ColumnCount = 10;
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlBotoes.Controls.Add(this.btnPrimeiraPagina, 1, 0);
            this.pnlBotoes.Controls.Add(this.btnAvancarPagina, 6, 0);
            this.pnlBotoes.Controls.Add(this.btnUltimaPagina, 7, 0);
            this.pnlBotoes.Controls.Add(this.btnVoltarPagina, 2, 0);
            this.pnlBotoes.Controls.Add(this.lblPaginaAtual, 3, 0);
            this.pnlBotoes.Controls.Add(this.label1, 4, 0);
            this.pnlBotoes.Controls.Add(this.lblTotalPaginas, 5, 0);
            this.pnlBotoes.Controls.Add(this.lblTotalRegistros, 8, 0);
            this.pnlBotoes.Controls.Add(this.leftContent, 0, 0);
            this.pnlBotoes.Controls.Add(this.rightContent, 9, 0);
            this.pnlBotoes.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBotoes.Location = new System.Drawing.Point(0, 290);
            this.pnlBotoes.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBotoes.Name = "pnlBotoes";
            this.pnlBotoes.Padding = new System.Windows.Forms.Padding(5);
            this.pnlBotoes.RowCount = 1;
            this.pnlBotoes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBotoes.Size = new System.Drawing.Size(568, 51);
            this.pnlBotoes.TabIndex = 1;
            this.pnlBotoes.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlBotoes_Paint);
            // 
            // btnPrimeiraPagina
            // 
            this.btnPrimeiraPagina.BackColor = System.Drawing.Color.White;
            this.btnPrimeiraPagina.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnPrimeiraPagina.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnPrimeiraPagina.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnPrimeiraPagina.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnPrimeiraPagina.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnPrimeiraPagina.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPrimeiraPagina.ForeColor = System.Drawing.Color.Black;
            this.btnPrimeiraPagina.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnPrimeiraPagina.Location = new System.Drawing.Point(145, 5);
            this.btnPrimeiraPagina.Margin = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this.btnPrimeiraPagina.Name = "btnPrimeiraPagina";
            this.btnPrimeiraPagina.Size = new System.Drawing.Size(45, 41);
            this.btnPrimeiraPagina.TabIndex = 1;
            this.btnPrimeiraPagina.TabStop = false;
            this.btnPrimeiraPagina.Text = "|<";
            this.btnPrimeiraPagina.UseVisualStyleBackColor = false;
            // 
            // btnAvancarPagina
            // 
            this.btnAvancarPagina.BackColor = System.Drawing.Color.White;
            this.btnAvancarPagina.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnAvancarPagina.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnAvancarPagina.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnAvancarPagina.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnAvancarPagina.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnAvancarPagina.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAvancarPagina.ForeColor = System.Drawing.Color.Black;
            this.btnAvancarPagina.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAvancarPagina.Location = new System.Drawing.Point(314, 5);
            this.btnAvancarPagina.Margin = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this.btnAvancarPagina.Name = "btnAvancarPagina";
            this.btnAvancarPagina.Size = new System.Drawing.Size(45, 41);
            this.btnAvancarPagina.TabIndex = 6;
            this.btnAvancarPagina.TabStop = false;
            this.btnAvancarPagina.Text = ">";
            this.btnAvancarPagina.UseVisualStyleBackColor = false;
            // 
            // btnUltimaPagina
            // 
            this.btnUltimaPagina.BackColor = System.Drawing.Color.White;
            this.btnUltimaPagina.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnUltimaPagina.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnUltimaPagina.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnUltimaPagina.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnUltimaPagina.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnUltimaPagina.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUltimaPagina.ForeColor = System.Drawing.Color.Black;
            this.btnUltimaPagina.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUltimaPagina.Location = new System.Drawing.Point(364, 5);
            this.btnUltimaPagina.Margin = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this.btnUltimaPagina.Name = "btnUltimaPagina";
            this.btnUltimaPagina.Size = new System.Drawing.Size(45, 41);
            this.btnUltimaPagina.TabIndex = 7;
            this.btnUltimaPagina.TabStop = false;
            this.btnUltimaPagina.Text = ">|";
            this.btnUltimaPagina.UseVisualStyleBackColor = false;
            // 
            // btnVoltarPagina
            // 
            this.btnVoltarPagina.BackColor = System.Drawing.Color.White;
            this.btnVoltarPagina.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnVoltarPagina.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnVoltarPagina.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnVoltarPagina.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnVoltarPagina.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnVoltarPagina.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnVoltarPagina.ForeColor = System.Drawing.Color.Black;
            this.btnVoltarPagina.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnVoltarPagina.Location = new System.Drawing.Point(195, 5);
            this.btnVoltarPagina.Margin = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this.btnVoltarPagina.Name = "btnVoltarPagina";
            this.btnVoltarPagina.Size = new System.Drawing.Size(45, 41);
            this.btnVoltarPagina.TabIndex = 2;
            this.btnVoltarPagina.TabStop = false;
            this.btnVoltarPagina.Text = "<";
            this.btnVoltarPagina.UseVisualStyleBackColor = false;
            // 
            // lblPaginaAtual
            // 
            this.lblPaginaAtual.AutoSize = true;
            this.lblPaginaAtual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPaginaAtual.Location = new System.Drawing.Point(248, 8);
            this.lblPaginaAtual.Margin = new System.Windows.Forms.Padding(3);
            this.lblPaginaAtual.Name = "lblPaginaAtual";
            this.lblPaginaAtual.Size = new System.Drawing.Size(14, 35);
            this.lblPaginaAtual.TabIndex = 3;
            this.lblPaginaAtual.Text = "1";
            this.lblPaginaAtual.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(268, 8);
            this.label1.Margin = new System.Windows.Forms.Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(23, 35);
            this.label1.TabIndex = 4;
            this.label1.Text = "de";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTotalPaginas
            // 
            this.lblTotalPaginas.AutoSize = true;
            this.lblTotalPaginas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalPaginas.Location = new System.Drawing.Point(297, 8);
            this.lblTotalPaginas.Margin = new System.Windows.Forms.Padding(3);
            this.lblTotalPaginas.Name = "lblTotalPaginas";
            this.lblTotalPaginas.Size = new System.Drawing.Size(14, 35);
            this.lblTotalPaginas.TabIndex = 5;
            this.lblTotalPaginas.Text = "1";
            this.lblTotalPaginas.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTotalRegistros
            // 
            this.lblTotalRegistros.AutoSize = true;
            this.lblTotalRegistros.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalRegistros.Location = new System.Drawing.Point(417, 8);
            this.lblTotalRegistros.Margin = new System.Windows.Forms.Padding(3);
            this.lblTotalRegistros.Name = "lblTotalRegistros";
            this.lblTotalRegistros.Size = new System.Drawing.Size(67, 35);
            this.lblTotalRegistros.TabIndex = 8;
            this.lblTotalRegistros.Text = "registro(s)";
            this.lblTotalRegistros.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // leftContent
            // 
            this.leftContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.leftContent.Location = new System.Drawing.Point(5, 5);
            this.leftContent.Margin = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this.leftContent.Name = "leftContent";
            this.leftContent.Size = new System.Drawing.Size(135, 41);
            this.leftContent.TabIndex = 0;
            // 
            // rightContent
            // 
            this.rightContent.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightContent.Location = new System.Drawing.Point(492, 5);
            this.rightContent.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.rightContent.Name = "rightContent";
            this.rightContent.Size = new System.Drawing.Size(71, 41);
            this.rightContent.TabIndex = 9;
            // 
            // UcGridPanelAtendimentoMapaPagination
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pnlLayout);
            this.Name = "UcGridPanelAtendimentoMapaPagination";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(570, 343);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.UcGridPanelAtendimentoMapaPagination_Paint);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlBotoes.ResumeLayout(false);
            this.pnlBotoes.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
