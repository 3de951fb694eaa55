namespace PelnoDex.Update.Database.Forms.Updates
{
    partial class FrmUpdateDatabase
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnAtualizarCompleto = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnPararAtualizacao = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.btnVerificarBanco = new System.Windows.Forms.Button();
            this.tabPanel = new System.Windows.Forms.TabControl();
            this.tabPagePrincipal = new System.Windows.Forms.TabPage();
            this.chkRefazerForeignKeys = new System.Windows.Forms.CheckBox();
            this.chkEstoque = new System.Windows.Forms.CheckBox();
            this.chkViews = new System.Windows.Forms.CheckBox();
            this.chkAtualizarPaginasParametros = new System.Windows.Forms.CheckBox();
            this.chkGenerateDataBulk = new System.Windows.Forms.CheckBox();
            this.lblQtdPendencias = new System.Windows.Forms.Label();
            this.btnAtualizarBanco = new System.Windows.Forms.Button();
            this.gridAnalise = new Veltatec.Win.UI.Gui.Controls.SimpleGridView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.listViewError = new System.Windows.Forms.ListView();
            this.btnVizualizarComandos = new System.Windows.Forms.Button();
            this.btnExecutarProximo = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblApplicationName = new System.Windows.Forms.Label();
            this.tabPanel.SuspendLayout();
            this.tabPagePrincipal.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridAnalise)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnAtualizarCompleto
            // 
            this.btnAtualizarCompleto.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAtualizarCompleto.Location = new System.Drawing.Point(200, 466);
            this.btnAtualizarCompleto.Name = "btnAtualizarCompleto";
            this.btnAtualizarCompleto.Size = new System.Drawing.Size(123, 53);
            this.btnAtualizarCompleto.TabIndex = 1;
            this.btnAtualizarCompleto.Text = "Atualizar Banco Completo";
            this.btnAtualizarCompleto.UseVisualStyleBackColor = true;
            this.btnAtualizarCompleto.Click += new System.EventHandler(this.btnAtualizarCompleto_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.BackColor = System.Drawing.Color.SteelBlue;
            this.lblStatus.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.ForeColor = System.Drawing.Color.Snow;
            this.lblStatus.Location = new System.Drawing.Point(4, 9);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(1019, 24);
            this.lblStatus.TabIndex = 2;
            this.lblStatus.Text = "ATUALIZAÇÃO DO BANCO DE DADOS";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnPararAtualizacao
            // 
            this.btnPararAtualizacao.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnPararAtualizacao.Enabled = false;
            this.btnPararAtualizacao.Location = new System.Drawing.Point(329, 466);
            this.btnPararAtualizacao.Name = "btnPararAtualizacao";
            this.btnPararAtualizacao.Size = new System.Drawing.Size(91, 53);
            this.btnPararAtualizacao.TabIndex = 4;
            this.btnPararAtualizacao.Text = "Parar Atualização Completa";
            this.btnPararAtualizacao.UseVisualStyleBackColor = true;
            this.btnPararAtualizacao.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnFechar
            // 
            this.btnFechar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFechar.Location = new System.Drawing.Point(927, 465);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(81, 53);
            this.btnFechar.TabIndex = 8;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnContinuar_Click);
            // 
            // btnVerificarBanco
            // 
            this.btnVerificarBanco.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnVerificarBanco.Location = new System.Drawing.Point(6, 466);
            this.btnVerificarBanco.Name = "btnVerificarBanco";
            this.btnVerificarBanco.Size = new System.Drawing.Size(91, 53);
            this.btnVerificarBanco.TabIndex = 11;
            this.btnVerificarBanco.Text = "Verificar Banco de Dados";
            this.btnVerificarBanco.UseVisualStyleBackColor = true;
            this.btnVerificarBanco.Click += new System.EventHandler(this.btnVerificarBanco_Click);
            // 
            // tabPanel
            // 
            this.tabPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabPanel.Controls.Add(this.tabPagePrincipal);
            this.tabPanel.Controls.Add(this.tabPage2);
            this.tabPanel.Location = new System.Drawing.Point(4, 53);
            this.tabPanel.Multiline = true;
            this.tabPanel.Name = "tabPanel";
            this.tabPanel.SelectedIndex = 0;
            this.tabPanel.Size = new System.Drawing.Size(1019, 550);
            this.tabPanel.TabIndex = 13;
            // 
            // tabPagePrincipal
            // 
            this.tabPagePrincipal.Controls.Add(this.chkRefazerForeignKeys);
            this.tabPagePrincipal.Controls.Add(this.chkEstoque);
            this.tabPagePrincipal.Controls.Add(this.chkViews);
            this.tabPagePrincipal.Controls.Add(this.chkAtualizarPaginasParametros);
            this.tabPagePrincipal.Controls.Add(this.chkGenerateDataBulk);
            this.tabPagePrincipal.Controls.Add(this.lblQtdPendencias);
            this.tabPagePrincipal.Controls.Add(this.btnAtualizarBanco);
            this.tabPagePrincipal.Controls.Add(this.gridAnalise);
            this.tabPagePrincipal.Controls.Add(this.btnVerificarBanco);
            this.tabPagePrincipal.Controls.Add(this.btnFechar);
            this.tabPagePrincipal.Controls.Add(this.btnPararAtualizacao);
            this.tabPagePrincipal.Controls.Add(this.btnAtualizarCompleto);
            this.tabPagePrincipal.Location = new System.Drawing.Point(4, 22);
            this.tabPagePrincipal.Name = "tabPagePrincipal";
            this.tabPagePrincipal.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagePrincipal.Size = new System.Drawing.Size(1011, 524);
            this.tabPagePrincipal.TabIndex = 0;
            this.tabPagePrincipal.Text = "Atualização";
            this.tabPagePrincipal.UseVisualStyleBackColor = true;
            // 
            // chkRefazerForeignKeys
            // 
            this.chkRefazerForeignKeys.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkRefazerForeignKeys.AutoSize = true;
            this.chkRefazerForeignKeys.Location = new System.Drawing.Point(565, 485);
            this.chkRefazerForeignKeys.Name = "chkRefazerForeignKeys";
            this.chkRefazerForeignKeys.Size = new System.Drawing.Size(127, 17);
            this.chkRefazerForeignKeys.TabIndex = 22;
            this.chkRefazerForeignKeys.Text = "Refazer Foreign Keys";
            this.chkRefazerForeignKeys.UseVisualStyleBackColor = true;
            // 
            // chkEstoque
            // 
            this.chkEstoque.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkEstoque.AutoSize = true;
            this.chkEstoque.Location = new System.Drawing.Point(426, 502);
            this.chkEstoque.Name = "chkEstoque";
            this.chkEstoque.Size = new System.Drawing.Size(108, 17);
            this.chkEstoque.TabIndex = 21;
            this.chkEstoque.Text = "Atualizar Estoque";
            this.chkEstoque.UseVisualStyleBackColor = true;
            // 
            // chkViews
            // 
            this.chkViews.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkViews.AutoSize = true;
            this.chkViews.Checked = true;
            this.chkViews.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkViews.Location = new System.Drawing.Point(426, 466);
            this.chkViews.Name = "chkViews";
            this.chkViews.Size = new System.Drawing.Size(54, 17);
            this.chkViews.TabIndex = 20;
            this.chkViews.Text = "Views";
            this.chkViews.UseVisualStyleBackColor = true;
            // 
            // chkAtualizarPaginasParametros
            // 
            this.chkAtualizarPaginasParametros.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkAtualizarPaginasParametros.AutoSize = true;
            this.chkAtualizarPaginasParametros.Checked = true;
            this.chkAtualizarPaginasParametros.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAtualizarPaginasParametros.Location = new System.Drawing.Point(426, 484);
            this.chkAtualizarPaginasParametros.Name = "chkAtualizarPaginasParametros";
            this.chkAtualizarPaginasParametros.Size = new System.Drawing.Size(138, 17);
            this.chkAtualizarPaginasParametros.TabIndex = 19;
            this.chkAtualizarPaginasParametros.Text = "Parâmetros e Relatórios";
            this.chkAtualizarPaginasParametros.UseVisualStyleBackColor = true;
            // 
            // chkGenerateDataBulk
            // 
            this.chkGenerateDataBulk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkGenerateDataBulk.AutoSize = true;
            this.chkGenerateDataBulk.Location = new System.Drawing.Point(565, 466);
            this.chkGenerateDataBulk.Name = "chkGenerateDataBulk";
            this.chkGenerateDataBulk.Size = new System.Drawing.Size(234, 17);
            this.chkGenerateDataBulk.TabIndex = 18;
            this.chkGenerateDataBulk.Text = "Gerar Dados Extras (NCM, CEST, CFOP, ...)";
            this.chkGenerateDataBulk.UseVisualStyleBackColor = true;
            // 
            // lblQtdPendencias
            // 
            this.lblQtdPendencias.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblQtdPendencias.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblQtdPendencias.Location = new System.Drawing.Point(682, 502);
            this.lblQtdPendencias.Name = "lblQtdPendencias";
            this.lblQtdPendencias.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.lblQtdPendencias.Size = new System.Drawing.Size(239, 15);
            this.lblQtdPendencias.TabIndex = 17;
            this.lblQtdPendencias.Text = "Pendências: 0 / 0";
            this.lblQtdPendencias.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnAtualizarBanco
            // 
            this.btnAtualizarBanco.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAtualizarBanco.Enabled = false;
            this.btnAtualizarBanco.Location = new System.Drawing.Point(103, 466);
            this.btnAtualizarBanco.Name = "btnAtualizarBanco";
            this.btnAtualizarBanco.Size = new System.Drawing.Size(91, 53);
            this.btnAtualizarBanco.TabIndex = 13;
            this.btnAtualizarBanco.Text = "Atualizar Banco de Dados";
            this.btnAtualizarBanco.UseVisualStyleBackColor = true;
            this.btnAtualizarBanco.Click += new System.EventHandler(this.btnAtualizarBanco_Click);
            // 
            // gridAnalise
            // 
            this.gridAnalise.AllowUserToAddRows = false;
            this.gridAnalise.AllowUserToDeleteRows = false;
            this.gridAnalise.AllowUserToResizeRows = false;
            this.gridAnalise.AlternatingRowsDefaultCellBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(235)))), ((int)(((byte)(247)))));
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(235)))), ((int)(((byte)(247)))));
            this.gridAnalise.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.gridAnalise.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gridAnalise.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.gridAnalise.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.gridAnalise.ColumnHeadersHeight = 20;
            this.gridAnalise.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.gridAnalise.DefaultCellSelectionBackColor = System.Drawing.SystemColors.Highlight;
            this.gridAnalise.Location = new System.Drawing.Point(6, 6);
            this.gridAnalise.MultiSelect = false;
            this.gridAnalise.Name = "gridAnalise";
            this.gridAnalise.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.gridAnalise.RowHeadersVisible = false;
            this.gridAnalise.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.gridAnalise.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridAnalise.Size = new System.Drawing.Size(1001, 453);
            this.gridAnalise.TabIndex = 10;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.listViewError);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(1011, 524);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Log / Erros";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // listViewError
            // 
            this.listViewError.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewError.FullRowSelect = true;
            this.listViewError.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewError.HideSelection = false;
            this.listViewError.Location = new System.Drawing.Point(8, 8);
            this.listViewError.Name = "listViewError";
            this.listViewError.Size = new System.Drawing.Size(995, 510);
            this.listViewError.TabIndex = 7;
            this.listViewError.UseCompatibleStateImageBehavior = false;
            this.listViewError.View = System.Windows.Forms.View.Details;
            // 
            // btnVizualizarComandos
            // 
            this.btnVizualizarComandos.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnVizualizarComandos.Location = new System.Drawing.Point(896, 51);
            this.btnVizualizarComandos.Name = "btnVizualizarComandos";
            this.btnVizualizarComandos.Size = new System.Drawing.Size(127, 23);
            this.btnVizualizarComandos.TabIndex = 16;
            this.btnVizualizarComandos.Text = "Vizualizar Comandos";
            this.btnVizualizarComandos.UseVisualStyleBackColor = true;
            this.btnVizualizarComandos.Visible = false;
            this.btnVizualizarComandos.Click += new System.EventHandler(this.btnVizualizarComandos_Click);
            // 
            // btnExecutarProximo
            // 
            this.btnExecutarProximo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExecutarProximo.Location = new System.Drawing.Point(777, 51);
            this.btnExecutarProximo.Name = "btnExecutarProximo";
            this.btnExecutarProximo.Size = new System.Drawing.Size(113, 23);
            this.btnExecutarProximo.TabIndex = 15;
            this.btnExecutarProximo.Text = "Executar Proximo";
            this.btnExecutarProximo.UseVisualStyleBackColor = true;
            this.btnExecutarProximo.Visible = false;
            this.btnExecutarProximo.Click += new System.EventHandler(this.btnExecutarProximo_Click);
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(4, 33);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(1019, 14);
            this.progressBar.TabIndex = 14;
            // 
            // lblApplicationName
            // 
            this.lblApplicationName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblApplicationName.BackColor = System.Drawing.Color.SlateBlue;
            this.lblApplicationName.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblApplicationName.ForeColor = System.Drawing.Color.Snow;
            this.lblApplicationName.Location = new System.Drawing.Point(301, 48);
            this.lblApplicationName.Name = "lblApplicationName";
            this.lblApplicationName.Size = new System.Drawing.Size(424, 24);
            this.lblApplicationName.TabIndex = 17;
            this.lblApplicationName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblApplicationName.Visible = false;
            // 
            // FrmUpdateDatabase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(1027, 606);
            this.Controls.Add(this.lblApplicationName);
            this.Controls.Add(this.btnVizualizarComandos);
            this.Controls.Add(this.btnExecutarProximo);
            this.Controls.Add(this.tabPanel);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.progressBar);
            this.IsEscClose = false;
            this.MinimumSize = new System.Drawing.Size(1043, 645);
            this.Name = "FrmUpdateDatabase";
            this.Text = "Atualizar Banco de Dados";
            this.tabPanel.ResumeLayout(false);
            this.tabPagePrincipal.ResumeLayout(false);
            this.tabPagePrincipal.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridAnalise)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnAtualizarCompleto;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnPararAtualizacao;
        private System.Windows.Forms.Button btnFechar;
        private Veltatec.Win.UI.Gui.Controls.SimpleGridView gridAnalise;
        private System.Windows.Forms.Button btnVerificarBanco;
        private System.Windows.Forms.TabControl tabPanel;
        private System.Windows.Forms.TabPage tabPagePrincipal;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.ListView listViewError;
        private System.Windows.Forms.Button btnAtualizarBanco;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button btnExecutarProximo;
        private System.Windows.Forms.Button btnVizualizarComandos;
        private System.Windows.Forms.Label lblQtdPendencias;
        private System.Windows.Forms.CheckBox chkGenerateDataBulk;
        private System.Windows.Forms.CheckBox chkAtualizarPaginasParametros;
        private System.Windows.Forms.CheckBox chkViews;
        private System.Windows.Forms.CheckBox chkEstoque;
        private System.Windows.Forms.CheckBox chkRefazerForeignKeys;
        private System.Windows.Forms.Label lblApplicationName;
    }
}
