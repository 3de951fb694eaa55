using System;
using Veltatec.Base.Enums;

namespace PelnoDex.PDV.Forms.Financeiro.Registradora
{
    partial class FrmRegistradoraAbertura
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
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
            this.lblSaldoInicial = new System.Windows.Forms.Label();
            this.txtSaldoInicial = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblRegistradoraDescricao = new System.Windows.Forms.Label();

            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();

            this.ClientSize = new System.Drawing.Size(450, 200);
            this.Name = "FrmRegistradoraAbertura";
            this.Shown += new System.EventHandler(this.FrmRegistradoraAbertura_Shown);

            // pnlMain
            this.pnlMain.Size = new System.Drawing.Size(448, 198);

            // titleBar
            this.titleBar.Size = new System.Drawing.Size(448, 32);

            // pnlContent
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(448, 110);

            // bottomBar
            this.bottomBar.Location = new System.Drawing.Point(0, 142);
            this.bottomBar.Size = new System.Drawing.Size(448, 56);

            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 4;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.Controls.Add(this.lblSaldoInicial, 1, 1);
            this.pnlLayout.Controls.Add(this.txtSaldoInicial, 2, 1);
            this.pnlLayout.Controls.Add(this.lblRegistradoraDescricao, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding((0));
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(428, 90);
            this.pnlLayout.TabIndex = 1;

            // 
            // lblSaldoInicial
            // 
            this.lblSaldoInicial.AutoSize = true;
            this.lblSaldoInicial.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSaldoInicial.Location = new System.Drawing.Point(71, 40);
            this.lblSaldoInicial.Margin = new System.Windows.Forms.Padding((3), (1), (3), (1));
            this.lblSaldoInicial.Name = "lblSaldoInicial";
            this.lblSaldoInicial.Size = new System.Drawing.Size(80, 29);
            this.lblSaldoInicial.TabIndex = 1;
            this.lblSaldoInicial.Text = "Saldo Inicial:";
            this.lblSaldoInicial.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            // 
            // txtSaldoInicial
            // 
            this.txtSaldoInicial.BorderColor = System.Drawing.Color.Silver;
            this.txtSaldoInicial.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSaldoInicial.BorderWidth = 1;
            this.txtSaldoInicial.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtSaldoInicial.ColorError = System.Drawing.Color.FromArgb((int)((byte)(255)), (int)((byte)(198)), (int)((byte)(186)));
            this.txtSaldoInicial.ColorFocused = System.Drawing.Color.FromArgb((int)((byte)(255)), (int)((byte)(250)), (int)((byte)(210)));
            this.txtSaldoInicial.DataType = Veltatec.Base.Enums.DataType.Decimal;
            this.txtSaldoInicial.Decimals = 2;
            this.txtSaldoInicial.IsEnterTab = true;
            this.txtSaldoInicial.IsRequired = false;
            this.txtSaldoInicial.IsSelctAllOnEnter = true;
            this.txtSaldoInicial.Location = new System.Drawing.Point(157, 42);
            this.txtSaldoInicial.Name = "txtSaldoInicial";
            this.txtSaldoInicial.Size = new System.Drawing.Size(200, 25);
            this.txtSaldoInicial.TabIndex = 3;
            this.txtSaldoInicial.Text = @"0,00";
            this.txtSaldoInicial.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtSaldoInicial.TextMaxLength = 0;
            this.txtSaldoInicial.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtSaldoInicial_KeyDown);
            // 
            // lblRegistradoraDescricao
            // 
            this.lblRegistradoraDescricao.AutoSize = true;
            this.pnlLayout.SetColumnSpan(this.lblRegistradoraDescricao, 4);
            this.lblRegistradoraDescricao.Location = new System.Drawing.Point(1, 1);
            this.lblRegistradoraDescricao.Margin = new System.Windows.Forms.Padding((1), (1), (1), 20);
            this.lblRegistradoraDescricao.Name = "lblRegistradoraDescricao";
            this.lblRegistradoraDescricao.Size = new System.Drawing.Size(38, 18);
            this.lblRegistradoraDescricao.TabIndex = 4;
            this.lblRegistradoraDescricao.Text = "INFO";
            // 
            // FrmRegistradoraAbertura
            // 
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
