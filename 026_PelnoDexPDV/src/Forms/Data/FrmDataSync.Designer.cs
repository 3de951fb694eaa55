using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;

namespace PelnoDex.PDV.Forms.Data
{
    partial class FrmDataSync
    {
        #region Variables

        private IContainer components = null;

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.btnRecebimentoTotal = new Veltatec.Util.Lib.Windows.Controls.PButton();
            this.btnRecebimentoParcial = new Veltatec.Util.Lib.Windows.Controls.PButton();
            this.btnEnvio = new Veltatec.Util.Lib.Windows.Controls.PButton();
            pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            pnlMain.Size = new System.Drawing.Size(727, 310);
            // 
            // titleBar
            // 
            titleBar.Size = new System.Drawing.Size(727, 32);
            // 
            // bottomBar
            // 
            bottomBar.Location = new System.Drawing.Point(0, 254);
            bottomBar.Size = new System.Drawing.Size(727, 56);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(727, 222);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 5;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.Controls.Add(this.btnRecebimentoTotal, 1, 1);
            this.pnlLayout.Controls.Add(this.btnRecebimentoParcial, 2, 1);
            this.pnlLayout.Controls.Add(this.btnEnvio, 3, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0, 20, 0, 20);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(10);
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.Size = new System.Drawing.Size(707, 202);
            this.pnlLayout.TabIndex = 2;
            // 
            // btnRecebimentoTotal
            // 
            this.btnRecebimentoTotal.BackColor = System.Drawing.Color.White;
            this.btnRecebimentoTotal.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnRecebimentoTotal.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnRecebimentoTotal.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnRecebimentoTotal.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(250, 175, 175);
            this.btnRecebimentoTotal.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRecebimentoTotal.ForeColor = System.Drawing.Color.Black;
            this.btnRecebimentoTotal.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRecebimentoTotal.Location = new System.Drawing.Point(70, 67);
            this.btnRecebimentoTotal.Margin = new System.Windows.Forms.Padding(1);
            this.btnRecebimentoTotal.Name = "btnRecebimentoTotal";
            this.btnRecebimentoTotal.Size = new System.Drawing.Size(185, 68);
            this.btnRecebimentoTotal.TabIndex = 0;
            this.btnRecebimentoTotal.Text = "Recebimento Total";
            this.btnRecebimentoTotal.UseVisualStyleBackColor = false;
            this.btnRecebimentoTotal.Click += new System.EventHandler(this.BtnRecebimentoTotal_Click);
            // 
            // btnRecebimentoParcial
            // 
            this.btnRecebimentoParcial.BackColor = System.Drawing.Color.White;
            this.btnRecebimentoParcial.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnRecebimentoParcial.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnRecebimentoParcial.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnRecebimentoParcial.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(250, 175, 175);
            this.btnRecebimentoParcial.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRecebimentoParcial.ForeColor = System.Drawing.Color.Black;
            this.btnRecebimentoParcial.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRecebimentoParcial.Location = new System.Drawing.Point(261, 67);
            this.btnRecebimentoParcial.Margin = new System.Windows.Forms.Padding(5, 1, 5, 1);
            this.btnRecebimentoParcial.Name = "btnRecebimentoParcial";
            this.btnRecebimentoParcial.Size = new System.Drawing.Size(185, 68);
            this.btnRecebimentoParcial.TabIndex = 1;
            this.btnRecebimentoParcial.Text = "Recebimento Parcial";
            this.btnRecebimentoParcial.UseVisualStyleBackColor = false;
            this.btnRecebimentoParcial.Click += new System.EventHandler(this.BtnRecebimentoParcial_Click);
            // 
            // btnEnvio
            // 
            this.btnEnvio.BackColor = System.Drawing.Color.White;
            this.btnEnvio.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnEnvio.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnEnvio.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnEnvio.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(250, 175, 175);
            this.btnEnvio.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnEnvio.ForeColor = System.Drawing.Color.Black;
            this.btnEnvio.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnEnvio.Location = new System.Drawing.Point(452, 67);
            this.btnEnvio.Margin = new System.Windows.Forms.Padding(1);
            this.btnEnvio.Name = "btnEnvio";
            this.btnEnvio.Size = new System.Drawing.Size(185, 68);
            this.btnEnvio.TabIndex = 2;
            this.btnEnvio.Text = "Envio";
            this.btnEnvio.UseVisualStyleBackColor = false;
            this.btnEnvio.Click += new System.EventHandler(this.BtnEnvio_Click);
            // 
            // FrmDataSync
            // 
            this.ClientSize = new System.Drawing.Size(729, 312);
            this.Name = "FrmDataSync";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmDataSync_FormClosing);
            this.Shown += new System.EventHandler(this.FrmDataSync_Shown);
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
