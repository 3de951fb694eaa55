using Veltatec.Util.Lib.Windows.Controls;

namespace PelnoDex.PDV.Forms.Consultas.Venda
{
	partial class FrmDetalhaItemComDesconto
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDetalhaItemComDesconto));
			dataGrid = new PDataGridView();
			pnlMain.SuspendLayout();
			pnlContent.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(dataGrid)).BeginInit();
			SuspendLayout();
			// 
			// pnlMain
			// 
			pnlMain.Size = new System.Drawing.Size(494, 364);
			// 
			// titleBar
			// 
			titleBar.Size = new System.Drawing.Size(494, 32);
			// 
			// bottomBar
			// 
			bottomBar.Location = new System.Drawing.Point(0, 308);
			bottomBar.Size = new System.Drawing.Size(494, 56);
			// 
			// pnlContent
			// 
			pnlContent.Controls.Add(dataGrid);
			pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
			pnlContent.Padding = new System.Windows.Forms.Padding(10);
			pnlContent.Size = new System.Drawing.Size(494, 276);
			// 
			// dataGrid
			// 
			dataGrid.AllowUserToAddRows = false;
			dataGrid.AllowUserToDeleteRows = false;
			dataGrid.AllowUserToOrderColumns = true;
			dataGrid.AllowUserToResizeRows = false;
			dataGrid.AlternatingRowsDefaultCellBackColor = System.Drawing.Color.Empty;
			dataGrid.BackgroundColor = System.Drawing.Color.White;
			dataGrid.ColumnHeadersHeight = 30;
			dataGrid.DataSourceType = null;
			dataGrid.DefaultCellSelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			dataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			dataGrid.EnableHeadersVisualStyles = false;
			dataGrid.GridColor = System.Drawing.Color.Silver;
			dataGrid.ImageCheckAll = (System.Drawing.Bitmap)resources.GetObject("dataGrid.ImageCheckAll");
			dataGrid.ImageUncheckAll = (System.Drawing.Bitmap)resources.GetObject("dataGrid.ImageUncheckAll");
			dataGrid.Location = new System.Drawing.Point(10, 10);
			dataGrid.Margin = new System.Windows.Forms.Padding(0);
			dataGrid.MousingOverRowsDefaultCellSelectionBackColor = System.Drawing.Color.Empty;
			dataGrid.MultiSelect = false;
			dataGrid.Name = "dataGrid";
			dataGrid.RowHeadersVisible = false;
			dataGrid.RowTemplate.Height = 30;
			dataGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			dataGrid.Size = new System.Drawing.Size(474, 256);
			dataGrid.TabIndex = 4;
			dataGrid.TabStop = false;
			// 
			// FrmDetalhaItemComDesconto
			// 
			ClientSize = new System.Drawing.Size(496, 366);
			Name = "FrmDetalhaItemComDesconto";
			Shown += new System.EventHandler(FrmDetalhaItemComDesconto_Shown);
			pnlMain.ResumeLayout(false);
			pnlMain.PerformLayout();
			pnlContent.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(dataGrid)).EndInit();
			ResumeLayout(false);
		}
	}
}
