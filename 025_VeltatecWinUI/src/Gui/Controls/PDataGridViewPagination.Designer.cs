namespace Veltatec.Win.UI.Gui.Controls
{
    partial class PDataGridViewPagination
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDataGridViewPagination));
            this.tableLayoutContent = new System.Windows.Forms.TableLayoutPanel();
            this.plnPaginacao = new System.Windows.Forms.TableLayoutPanel();
            this.lblTotalPaginas = new System.Windows.Forms.Label();
            this.btnVoltarPagina = new System.Windows.Forms.Button();
            this.btnPrimeiraPagina = new System.Windows.Forms.Button();
            this.lblPaginaAtual = new System.Windows.Forms.Label();
            this.btnAvancarPagina = new System.Windows.Forms.Button();
            this.btnUltimaPagina = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lblTotalRegistros = new System.Windows.Forms.Label();
            this.dataGrid = new Veltatec.Util.Lib.Windows.Controls.PDataGridView();
            this.tableLayoutContent.SuspendLayout();
            this.plnPaginacao.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutContent
            // 
            this.tableLayoutContent.ColumnCount = 1;
            this.tableLayoutContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutContent.Controls.Add(this.dataGrid, 0, 0);
            this.tableLayoutContent.Controls.Add(this.plnPaginacao, 0, 1);
            this.tableLayoutContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutContent.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutContent.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutContent.Name = "tableLayoutContent";
            this.tableLayoutContent.RowCount = 2;
            this.tableLayoutContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutContent.Size = new System.Drawing.Size(655, 471);
            this.tableLayoutContent.TabIndex = 2;
            // 
            // plnPaginacao
            // 
            this.plnPaginacao.AutoSize = true;
            this.plnPaginacao.ColumnCount = 9;
            this.plnPaginacao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.plnPaginacao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.plnPaginacao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.plnPaginacao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.plnPaginacao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.plnPaginacao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.plnPaginacao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.plnPaginacao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.plnPaginacao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.plnPaginacao.Controls.Add(this.lblTotalPaginas, 5, 0);
            this.plnPaginacao.Controls.Add(this.btnVoltarPagina, 2, 0);
            this.plnPaginacao.Controls.Add(this.btnPrimeiraPagina, 1, 0);
            this.plnPaginacao.Controls.Add(this.lblPaginaAtual, 3, 0);
            this.plnPaginacao.Controls.Add(this.btnAvancarPagina, 6, 0);
            this.plnPaginacao.Controls.Add(this.btnUltimaPagina, 7, 0);
            this.plnPaginacao.Controls.Add(this.label1, 4, 0);
            this.plnPaginacao.Controls.Add(this.lblTotalRegistros, 8, 0);
            this.plnPaginacao.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.plnPaginacao.Location = new System.Drawing.Point(0, 423);
            this.plnPaginacao.Margin = new System.Windows.Forms.Padding(0);
            this.plnPaginacao.Name = "plnPaginacao";
            this.plnPaginacao.Padding = new System.Windows.Forms.Padding(0, 10, 10, 10);
            this.plnPaginacao.RowCount = 1;
            this.plnPaginacao.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.plnPaginacao.Size = new System.Drawing.Size(655, 48);
            this.plnPaginacao.TabIndex = 1;
            this.plnPaginacao.Paint += new System.Windows.Forms.PaintEventHandler(this.PlnPaginacao_Paint);
            // 
            // lblTotalPaginas
            // 
            this.lblTotalPaginas.AutoSize = true;
            this.lblTotalPaginas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalPaginas.Location = new System.Drawing.Point(448, 11);
            this.lblTotalPaginas.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalPaginas.Name = "lblTotalPaginas";
            this.lblTotalPaginas.Size = new System.Drawing.Size(13, 26);
            this.lblTotalPaginas.TabIndex = 4;
            this.lblTotalPaginas.Text = "1";
            this.lblTotalPaginas.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnVoltarPagina
            // 
            this.btnVoltarPagina.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnVoltarPagina.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(175, 195, 250);
            this.btnVoltarPagina.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnVoltarPagina.Location = new System.Drawing.Point(348, 10);
            this.btnVoltarPagina.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.btnVoltarPagina.Name = "btnVoltarPagina";
            this.btnVoltarPagina.Size = new System.Drawing.Size(60, 28);
            this.btnVoltarPagina.TabIndex = 1;
            this.btnVoltarPagina.TabStop = false;
            this.btnVoltarPagina.Text = "<";
            this.btnVoltarPagina.UseVisualStyleBackColor = true;
            // 
            // btnPrimeiraPagina
            // 
            this.btnPrimeiraPagina.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnPrimeiraPagina.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(175, 195, 250);
            this.btnPrimeiraPagina.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPrimeiraPagina.Location = new System.Drawing.Point(285, 10);
            this.btnPrimeiraPagina.Margin = new System.Windows.Forms.Padding(0);
            this.btnPrimeiraPagina.Name = "btnPrimeiraPagina";
            this.btnPrimeiraPagina.Size = new System.Drawing.Size(60, 28);
            this.btnPrimeiraPagina.TabIndex = 0;
            this.btnPrimeiraPagina.TabStop = false;
            this.btnPrimeiraPagina.Text = "|<";
            this.btnPrimeiraPagina.UseVisualStyleBackColor = true;
            // 
            // lblPaginaAtual
            // 
            this.lblPaginaAtual.AutoSize = true;
            this.lblPaginaAtual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPaginaAtual.Location = new System.Drawing.Point(412, 11);
            this.lblPaginaAtual.Margin = new System.Windows.Forms.Padding(1);
            this.lblPaginaAtual.Name = "lblPaginaAtual";
            this.lblPaginaAtual.Size = new System.Drawing.Size(13, 26);
            this.lblPaginaAtual.TabIndex = 2;
            this.lblPaginaAtual.Text = "1";
            this.lblPaginaAtual.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnAvancarPagina
            // 
            this.btnAvancarPagina.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnAvancarPagina.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(175, 195, 250);
            this.btnAvancarPagina.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAvancarPagina.Location = new System.Drawing.Point(462, 10);
            this.btnAvancarPagina.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.btnAvancarPagina.Name = "btnAvancarPagina";
            this.btnAvancarPagina.Size = new System.Drawing.Size(60, 28);
            this.btnAvancarPagina.TabIndex = 5;
            this.btnAvancarPagina.TabStop = false;
            this.btnAvancarPagina.Text = ">";
            this.btnAvancarPagina.UseVisualStyleBackColor = true;
            // 
            // btnUltimaPagina
            // 
            this.btnUltimaPagina.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnUltimaPagina.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(175, 195, 250);
            this.btnUltimaPagina.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUltimaPagina.Location = new System.Drawing.Point(528, 10);
            this.btnUltimaPagina.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.btnUltimaPagina.Name = "btnUltimaPagina";
            this.btnUltimaPagina.Size = new System.Drawing.Size(60, 28);
            this.btnUltimaPagina.TabIndex = 6;
            this.btnUltimaPagina.TabStop = false;
            this.btnUltimaPagina.Text = ">|";
            this.btnUltimaPagina.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(427, 11);
            this.label1.Margin = new System.Windows.Forms.Padding(1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(19, 26);
            this.label1.TabIndex = 3;
            this.label1.Text = "de";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTotalRegistros
            // 
            this.lblTotalRegistros.AutoSize = true;
            this.lblTotalRegistros.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTotalRegistros.Location = new System.Drawing.Point(592, 11);
            this.lblTotalRegistros.Margin = new System.Windows.Forms.Padding(1);
            this.lblTotalRegistros.Name = "lblTotalRegistros";
            this.lblTotalRegistros.Size = new System.Drawing.Size(52, 26);
            this.lblTotalRegistros.TabIndex = 7;
            this.lblTotalRegistros.Text = "registro(s)";
            this.lblTotalRegistros.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AllowUserToOrderColumns = true;
            this.dataGrid.AlternatingRowsDefaultCellBackColor = System.Drawing.Color.Empty;
            this.dataGrid.BackgroundColor = System.Drawing.Color.White;
            this.dataGrid.ColumnHeadersHeight = 32;
            this.dataGrid.DataSourceType = null;
            this.dataGrid.DefaultCellSelectionBackColor = System.Drawing.SystemColors.Highlight;
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGrid.EnableHeadersVisualStyles = false;
            this.dataGrid.GridColor = System.Drawing.Color.Silver;
            this.dataGrid.ImageCheckAll = ((System.Drawing.Bitmap)(resources.GetObject("dataGrid.ImageCheckAll")));
            this.dataGrid.ImageUncheckAll = ((System.Drawing.Bitmap)(resources.GetObject("dataGrid.ImageUncheckAll")));
            this.dataGrid.Location = new System.Drawing.Point(0, 0);
            this.dataGrid.Margin = new System.Windows.Forms.Padding(0);
            this.dataGrid.MousingOverRowsDefaultCellSelectionBackColor = System.Drawing.Color.Empty;
            this.dataGrid.MultiSelect = false;
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGrid.Size = new System.Drawing.Size(655, 423);
            this.dataGrid.TabIndex = 2;
            // 
            // PDataGridViewPagination
            // 
            this.Controls.Add(this.tableLayoutContent);
            this.Name = "PDataGridViewPagination";
            this.Size = new System.Drawing.Size(655, 471);
            this.tableLayoutContent.ResumeLayout(false);
            this.tableLayoutContent.PerformLayout();
            this.plnPaginacao.ResumeLayout(false);
            this.plnPaginacao.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutContent;
        private System.Windows.Forms.TableLayoutPanel plnPaginacao;
        private System.Windows.Forms.Label lblTotalPaginas;
        private System.Windows.Forms.Button btnVoltarPagina;
        private System.Windows.Forms.Button btnPrimeiraPagina;
        private System.Windows.Forms.Label lblPaginaAtual;
        private System.Windows.Forms.Button btnAvancarPagina;
        private System.Windows.Forms.Button btnUltimaPagina;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblTotalRegistros;
        private Veltatec.Util.Lib.Windows.Controls.PDataGridView dataGrid;
    }
}
