using Veltatec.Win.UI.Gui.Controls;
using Veltatec.Win.UI.Utils;
using Veltatec.Win.UI.Properties;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Forms.Venda;
using System.Windows.Forms;
using System;

namespace PelnoDex.PDV.Gui.UserControls.GridRow
{
    partial class UcGridItemAtendimentoMapa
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
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (disposing && imgComanda?.Image != null)
            {
                try
                {
                    imgComanda.Image.Dispose();
                }
                catch { }
            }

            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary> 
        /// Método necessário para suporte do Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblValor = new System.Windows.Forms.Label();
            this.pnlImgComanda = new System.Windows.Forms.TableLayoutPanel();
            this.imgComanda = new RoundPictureBox();
            this.lblCliente = new System.Windows.Forms.Label();
            this.pnlTop = new System.Windows.Forms.TableLayoutPanel();
            this.lblComanda = new System.Windows.Forms.Label();
            this.imgInfo = new System.Windows.Forms.PictureBox();
            this.pnlLayout.SuspendLayout();
            this.pnlImgComanda.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgComanda)).BeginInit();
            this.pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.lblValor, 0, 3);
            this.pnlLayout.Controls.Add(this.pnlImgComanda, 0, 2);
            this.pnlLayout.Controls.Add(this.lblCliente, 0, 1);
            this.pnlLayout.Controls.Add(this.pnlTop, 0, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(2, 2);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 4;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(96, 92);
            this.pnlLayout.TabIndex = 0;
            this.pnlLayout.TabStop = true;
            // 
            // lblValor
            // 
            this.lblValor.AutoSize = true;
            this.lblValor.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValor.Location = new System.Drawing.Point(1, 78);
            this.lblValor.Margin = new System.Windows.Forms.Padding(1);
            this.lblValor.Name = "lblValor";
            this.lblValor.Size = new System.Drawing.Size(94, 13);
            this.lblValor.TabIndex = 3;
            this.lblValor.Text = "0,00";
            this.lblValor.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // pnlImgComanda
            // 
            this.pnlImgComanda.ColumnCount = 3;
            this.pnlImgComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlImgComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlImgComanda.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlImgComanda.Controls.Add(this.imgComanda, 1, 0);
            this.pnlImgComanda.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlImgComanda.Location = new System.Drawing.Point(0, 30);
            this.pnlImgComanda.Margin = new System.Windows.Forms.Padding(0);
            this.pnlImgComanda.Name = "pnlImgComanda";
            this.pnlImgComanda.RowCount = 1;
            this.pnlImgComanda.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlImgComanda.Size = new System.Drawing.Size(96, 47);
            this.pnlImgComanda.TabIndex = 2;
            // 
            // imgComanda
            // 
            this.imgComanda.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imgComanda.Location = new System.Drawing.Point(24, 0);
            this.imgComanda.Margin = new System.Windows.Forms.Padding(0);
            this.imgComanda.Name = "imgComanda";
            this.imgComanda.Size = new System.Drawing.Size(48, 47);
            this.imgComanda.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgComanda.TabIndex = 2;
            this.imgComanda.TabStop = false;
            this.imgComanda.Rounded = false;
            // 
            // lblCliente
            // 
            this.lblCliente.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblCliente.Location = new System.Drawing.Point(1, 16);
            this.lblCliente.Margin = new System.Windows.Forms.Padding(1);
            this.lblCliente.Name = "lblCliente";
            this.lblCliente.Size = new System.Drawing.Size(94, 13);
            this.lblCliente.TabIndex = 1;
            this.lblCliente.Text = "Cliente";
            this.lblCliente.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlTop
            // 
            this.pnlTop.AutoSize = true;
            this.pnlTop.ColumnCount = 3;
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTop.Controls.Add(this.lblComanda, 0, 0);
            this.pnlTop.Controls.Add(this.imgInfo, 2, 0);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.RowCount = 1;
            this.pnlTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTop.Size = new System.Drawing.Size(96, 15);
            this.pnlTop.TabIndex = 0;
            // 
            // lblComanda
            // 
            this.lblComanda.AutoSize = true;
            this.lblComanda.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblComanda.Location = new System.Drawing.Point(0, 0);
            this.lblComanda.Margin = new System.Windows.Forms.Padding(0);
            this.lblComanda.Name = "lblComanda";
            this.lblComanda.Size = new System.Drawing.Size(25, 15);
            this.lblComanda.TabIndex = 0;
            this.lblComanda.Text = "100";
            // 
            // imgInfo
            // 
            this.imgInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imgInfo.Location = new System.Drawing.Point(78, 0);
            this.imgInfo.Margin = new System.Windows.Forms.Padding(0);
            this.imgInfo.Name = "imgInfo";
            this.imgInfo.Size = new System.Drawing.Size(18, 15);
            this.imgInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgInfo.TabIndex = 1;
            this.imgInfo.TabStop = false;
            this.imgInfo.MouseEnter += new System.EventHandler(this.ImgInfo_MouseEnter);
            // 
            // UcGridItemAtendimentoMapa
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlLayout);
            this.Name = "UcGridItemAtendimentoMapa";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.Size = new System.Drawing.Size(100, 96);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlImgComanda.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgComanda)).EndInit();
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgInfo)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Label lblComanda;
        private System.Windows.Forms.Label lblValor;
        private RoundPictureBox imgComanda;
        private System.Windows.Forms.TableLayoutPanel pnlImgComanda;
        private System.Windows.Forms.TableLayoutPanel pnlTop;
        private System.Windows.Forms.PictureBox imgInfo;
        private System.Windows.Forms.Label lblCliente;
    }
}
