/*
 * Shows a loading image next to a message label, centred across the control by two 50% columns
 * around two auto-sized columns. Only the message label is registered with the Loader base, so
 * ShowMessage updates it and Title has no label to change.
 */
using System.Windows.Forms;
using Veltatec.Win.UI.Gui.UserControls.Loaders;

namespace Veltatec.Win.UI.Gui.UserControls.Loaders
{
    public class CenterSingleLoader : Loader
    {

        public CenterSingleLoader()
        {
            InitializeComponent();
            // Allows a transparent BackColor on this control, to go with the loader image's
            // transparent background.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            // Without this, the base class's ShowMessage would have no label to write to.
            SetLblMessage(lblMessage);
            imgLoader.Image = Properties.Resources.ImgLoader;
            imgLoader.BackColor = System.Drawing.Color.Transparent;
        }

        #region Gerado pelo designer

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel pnlLoader;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.PictureBox imgLoader;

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
            pnlLoader = new System.Windows.Forms.TableLayoutPanel();
            lblMessage = new System.Windows.Forms.Label();
            imgLoader = new System.Windows.Forms.PictureBox();
            pnlLoader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)imgLoader).BeginInit();
            SuspendLayout();
            // 
            // pnlLoader
            // 
            pnlLoader.AutoSize = true;
            pnlLoader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            pnlLoader.ColumnCount = 4;
            pnlLoader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            pnlLoader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnlLoader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnlLoader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            pnlLoader.Controls.Add(lblMessage, 2, 0);
            pnlLoader.Controls.Add(imgLoader, 1, 0);
            pnlLoader.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlLoader.Location = new System.Drawing.Point(0, 0);
            pnlLoader.Margin = new System.Windows.Forms.Padding(0);
            pnlLoader.Name = "pnlLoader";
            pnlLoader.RowCount = 1;
            pnlLoader.RowStyles.Add(new System.Windows.Forms.RowStyle());
            pnlLoader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            pnlLoader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            pnlLoader.Size = new System.Drawing.Size(380, 36);
            pnlLoader.TabIndex = 21;
            // 
            // lblMessage
            // 
            lblMessage.AutoSize = true;
            lblMessage.Dock = System.Windows.Forms.DockStyle.Left;
            lblMessage.Location = new System.Drawing.Point(181, 1);
            lblMessage.Margin = new System.Windows.Forms.Padding(1);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new System.Drawing.Size(59, 34);
            lblMessage.TabIndex = 0;
            lblMessage.Text = "Aguarde";
            lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // imgLoader
            // 
            imgLoader.BackColor = System.Drawing.SystemColors.Control;
            imgLoader.Dock = System.Windows.Forms.DockStyle.Left;
            imgLoader.Location = new System.Drawing.Point(139, 0);
            imgLoader.Margin = new System.Windows.Forms.Padding(0);
            imgLoader.Name = "imgLoader";
            imgLoader.Size = new System.Drawing.Size(41, 36);
            imgLoader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            imgLoader.TabIndex = 2;
            imgLoader.TabStop = false;
            // 
            // CenterSingleLoader
            // 
            Controls.Add(pnlLoader);
            Margin = new System.Windows.Forms.Padding(0);
            Name = "CenterSingleLoader";
            Size = new System.Drawing.Size(380, 36);
            pnlLoader.ResumeLayout(false);
            pnlLoader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)imgLoader).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
