namespace PelnoDex.PDV.Forms.Consultas.Produto
{
    partial class FrmProdutoSelcionaItemList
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmProdutoSelcionaItemList));
            this.dataGrid = new Veltatec.Util.Lib.Windows.Controls.PDataGridView();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(640, 426);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(640, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.dataGrid);
            this.pnlContent.Size = new System.Drawing.Size(640, 338);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 370);
            this.bottomBar.Size = new System.Drawing.Size(640, 56);
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AllowUserToOrderColumns = true;
            this.dataGrid.AllowUserToResizeRows = false;
            this.dataGrid.AlternatingRowsDefaultCellBackColor = System.Drawing.Color.Empty;
            this.dataGrid.BackgroundColor = System.Drawing.Color.White;
            this.dataGrid.ColumnHeadersHeight = 30;
            this.dataGrid.DataSourceType = null;
            this.dataGrid.DefaultCellSelectionBackColor = System.Drawing.SystemColors.Highlight;
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGrid.EnableHeadersVisualStyles = false;
            this.dataGrid.GridColor = System.Drawing.Color.Silver;
            this.dataGrid.ImageCheckAll = ((System.Drawing.Bitmap)(resources.GetObject("dataGrid.ImageCheckAll")));
            this.dataGrid.ImageUncheckAll = ((System.Drawing.Bitmap)(resources.GetObject("dataGrid.ImageUncheckAll")));
            this.dataGrid.Location = new System.Drawing.Point(10, 10);
            this.dataGrid.Margin = new System.Windows.Forms.Padding(0);
            this.dataGrid.MousingOverRowsDefaultCellSelectionBackColor = System.Drawing.Color.Empty;
            this.dataGrid.MultiSelect = false;
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.RowTemplate.Height = 30;
            this.dataGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGrid.Size = new System.Drawing.Size(620, 318);
            this.dataGrid.TabIndex = 4;
            this.dataGrid.TabStop = false;
            // 
            // FrmProdutoSelcionaItemList
            // 
            this.ClientSize = new System.Drawing.Size(642, 428);
            this.Name = "FrmProdutoSelcionaItemList";
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Veltatec.Util.Lib.Windows.Controls.PDataGridView dataGrid;
    }
}
