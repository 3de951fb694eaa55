using Veltatec.Util.Lib.Windows.Controls;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
	partial class FrmVendaOpcaoReenvio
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
			this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
			this.pnlPeriodo = new System.Windows.Forms.TableLayoutPanel();
			this.txtDataFinal = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.lblDataInicial = new System.Windows.Forms.Label();
			this.lblDataFinal = new System.Windows.Forms.Label();
			this.txtDataInicial = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pnlOpcoes = new System.Windows.Forms.FlowLayoutPanel();
			this.radioSelecaoManual = new System.Windows.Forms.RadioButton();
			this.radioSelecaoPorPeriodo = new System.Windows.Forms.RadioButton();
			this.pnlMain.SuspendLayout();
			this.pnlContent.SuspendLayout();
			this.pnlLayout.SuspendLayout();
			this.pnlPeriodo.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.pnlOpcoes.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlMain
			// 
			this.pnlMain.Size = new System.Drawing.Size(491, 238);
			// 
			// titleBar
			// 
			this.titleBar.Size = new System.Drawing.Size(491, 32);
			// 
			// pnlContent
			// 
			this.pnlContent.Controls.Add(this.pnlLayout);
			this.pnlContent.Size = new System.Drawing.Size(491, 150);
			// 
			// bottomBar
			// 
			this.bottomBar.Location = new System.Drawing.Point(0, 182);
			this.bottomBar.Size = new System.Drawing.Size(491, 56);
			// 
			// pnlLayout
			// 
			this.pnlLayout.ColumnCount = 1;
			this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlLayout.Controls.Add(this.pnlPeriodo, 0, 1);
			this.pnlLayout.Controls.Add(this.groupBox1, 0, 0);
			this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlLayout.Location = new System.Drawing.Point(10, 10);
			this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
			this.pnlLayout.Name = "pnlLayout";
			this.pnlLayout.RowCount = 3;
			this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlLayout.Size = new System.Drawing.Size(471, 130);
			this.pnlLayout.TabIndex = 0;
			// 
			// pnlPeriodo
			// 
			this.pnlPeriodo.AutoSize = true;
			this.pnlPeriodo.ColumnCount = 2;
			this.pnlPeriodo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.pnlPeriodo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlPeriodo.Controls.Add(this.txtDataFinal, 1, 1);
			this.pnlPeriodo.Controls.Add(this.lblDataInicial, 0, 0);
			this.pnlPeriodo.Controls.Add(this.lblDataFinal, 0, 1);
			this.pnlPeriodo.Controls.Add(this.txtDataInicial, 1, 0);
			this.pnlPeriodo.Location = new System.Drawing.Point(0, 70);
			this.pnlPeriodo.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.pnlPeriodo.Name = "pnlPeriodo";
			this.pnlPeriodo.RowCount = 2;
			this.pnlPeriodo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPeriodo.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlPeriodo.Size = new System.Drawing.Size(206, 44);
			this.pnlPeriodo.TabIndex = 7;
			// 
			// txtDataFinal
			// 
			this.txtDataFinal.BorderColor = System.Drawing.Color.Silver;
			this.txtDataFinal.BorderColorFocused = System.Drawing.Color.Silver;
			this.txtDataFinal.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtDataFinal.BorderWidth = 1;
			this.txtDataFinal.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtDataFinal.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtDataFinal.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtDataFinal.DataType = Veltatec.Base.Enums.DataType.Date;
			this.txtDataFinal.Decimals = 2;
			this.txtDataFinal.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
			this.txtDataFinal.IsEnterTab = true;
			this.txtDataFinal.IsRequired = false;
			this.txtDataFinal.IsSelctAllOnEnter = true;
			this.txtDataFinal.Location = new System.Drawing.Point(83, 25);
			this.txtDataFinal.Mask = "00/00/0000";
			this.txtDataFinal.Name = "txtDataFinal";
			this.txtDataFinal.Size = new System.Drawing.Size(120, 16);
			this.txtDataFinal.TabIndex = 5;
			this.txtDataFinal.TextMaxLength = 0;
			// 
			// lblDataInicial
			// 
			this.lblDataInicial.AutoSize = true;
			this.lblDataInicial.Location = new System.Drawing.Point(3, 3);
			this.lblDataInicial.Margin = new System.Windows.Forms.Padding(3);
			this.lblDataInicial.Name = "lblDataInicial";
			this.lblDataInicial.Size = new System.Drawing.Size(74, 15);
			this.lblDataInicial.TabIndex = 2;
			this.lblDataInicial.Text = "Data Inicial:";
			this.lblDataInicial.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblDataFinal
			// 
			this.lblDataFinal.AutoSize = true;
			this.lblDataFinal.Location = new System.Drawing.Point(3, 25);
			this.lblDataFinal.Margin = new System.Windows.Forms.Padding(3);
			this.lblDataFinal.Name = "lblDataFinal";
			this.lblDataFinal.Size = new System.Drawing.Size(67, 15);
			this.lblDataFinal.TabIndex = 3;
			this.lblDataFinal.Text = "Data Final:";
			this.lblDataFinal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtDataInicial
			// 
			this.txtDataInicial.BorderColor = System.Drawing.Color.Silver;
			this.txtDataInicial.BorderColorFocused = System.Drawing.Color.Silver;
			this.txtDataInicial.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtDataInicial.BorderWidth = 1;
			this.txtDataInicial.ColorEnabled = System.Drawing.SystemColors.Window;
			this.txtDataInicial.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
			this.txtDataInicial.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
			this.txtDataInicial.DataType = Veltatec.Base.Enums.DataType.Date;
			this.txtDataInicial.Decimals = 2;
			this.txtDataInicial.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
			this.txtDataInicial.IsEnterTab = true;
			this.txtDataInicial.IsRequired = false;
			this.txtDataInicial.IsSelctAllOnEnter = true;
			this.txtDataInicial.Location = new System.Drawing.Point(83, 3);
			this.txtDataInicial.Mask = "00/00/0000";
			this.txtDataInicial.Name = "txtDataInicial";
			this.txtDataInicial.Size = new System.Drawing.Size(120, 16);
			this.txtDataInicial.TabIndex = 4;
			this.txtDataInicial.TextMaxLength = 0;
			// 
			// groupBox1
			// 
			this.groupBox1.AutoSize = true;
			this.groupBox1.Controls.Add(this.pnlOpcoes);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Location = new System.Drawing.Point(3, 10);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(465, 47);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Seleção";
			// 
			// pnlOpcoes
			// 
			this.pnlOpcoes.AutoSize = true;
			this.pnlOpcoes.Controls.Add(this.radioSelecaoManual);
			this.pnlOpcoes.Controls.Add(this.radioSelecaoPorPeriodo);
			this.pnlOpcoes.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlOpcoes.Location = new System.Drawing.Point(3, 19);
			this.pnlOpcoes.Margin = new System.Windows.Forms.Padding(0);
			this.pnlOpcoes.Name = "pnlOpcoes";
			this.pnlOpcoes.Size = new System.Drawing.Size(459, 25);
			this.pnlOpcoes.TabIndex = 0;
			// 
			// radioSelecaoManual
			// 
			this.radioSelecaoManual.AutoSize = true;
			this.radioSelecaoManual.Checked = true;
			this.radioSelecaoManual.Location = new System.Drawing.Point(3, 3);
			this.radioSelecaoManual.Name = "radioSelecaoManual";
			this.radioSelecaoManual.Size = new System.Drawing.Size(116, 19);
			this.radioSelecaoManual.TabIndex = 0;
			this.radioSelecaoManual.TabStop = true;
			this.radioSelecaoManual.Text = "Seleção Manual";
			this.radioSelecaoManual.UseVisualStyleBackColor = true;
			this.radioSelecaoManual.CheckedChanged += new System.EventHandler(this.RadioSelecao_CheckedChanged);
			// 
			// radioSelecaoPorPeriodo
			// 
			this.radioSelecaoPorPeriodo.AutoSize = true;
			this.radioSelecaoPorPeriodo.Location = new System.Drawing.Point(125, 3);
			this.radioSelecaoPorPeriodo.Name = "radioSelecaoPorPeriodo";
			this.radioSelecaoPorPeriodo.Size = new System.Drawing.Size(138, 19);
			this.radioSelecaoPorPeriodo.TabIndex = 1;
			this.radioSelecaoPorPeriodo.Text = "Seleção por Período";
			this.radioSelecaoPorPeriodo.UseVisualStyleBackColor = true;
			this.radioSelecaoPorPeriodo.CheckedChanged += new System.EventHandler(this.RadioSelecao_CheckedChanged);
			// 
			// FrmVendaOpcaoReenvio
			// 
			this.ClientSize = new System.Drawing.Size(493, 240);
			this.Name = "FrmVendaOpcaoReenvio";
			this.pnlMain.ResumeLayout(false);
			this.pnlMain.PerformLayout();
			this.pnlContent.ResumeLayout(false);
			this.pnlLayout.ResumeLayout(false);
			this.pnlLayout.PerformLayout();
			this.pnlPeriodo.ResumeLayout(false);
			this.pnlPeriodo.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.pnlOpcoes.ResumeLayout(false);
			this.pnlOpcoes.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
