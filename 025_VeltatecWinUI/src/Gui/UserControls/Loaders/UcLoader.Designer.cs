using System;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Win.UI.Extensions;

namespace Veltatec.Win.UI.Gui.UserControls.Loaders
{
    public class UcLoader : Loader
    {
        private System.ComponentModel.IContainer components = null;




        private TableLayoutPanel pnlLoader;
        private PictureBox imgLoader;
        private TableLayoutPanel pnlLabels;
        private Label lblMsg1;
        private Label lblMsg2;

        #region " INITIALIZE COMPONENT "
        public UcLoader()
        {


            //Chamada necessária ao designer.
            InitializeComponent();

            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            //Add any initialization after the InitializeComponent() call.
            this.SetLblTitle(this.lblMsg1);
            this.SetLblMessage(this.lblMsg2);

            this.imgLoader.Image =  Veltatec.Win.UI.Properties.Resources.ImgLoader;
            this.imgLoader.BackColor = Color.Transparent;
            this.pnlLoader.BackColor = Color.White;
            this.pnlLoader.AutoSize = this.pnlLabels.AutoSize = true;
            this.pnlLoader.AutoSizeMode = this.pnlLabels.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.lblMsg1.Font = new Font(this.Font.Name, 9.75f, FontStyle.Bold);
            this.lblMsg1.Text = "Aguarde";
        }

        public override void Title(String title)
        {
            this.SetVisible();

            base.Title(title);
        }
        public override void ShowMessage(String msg)
        {
            this.SetVisible();

            base.ShowMessage(msg);
        }

        private void SetVisible()
        {
            this.pnlLoader.BeginInvokeIfRequired(p => p.Visible = true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            this.pnlLoader = new System.Windows.Forms.TableLayoutPanel();
            this.imgLoader = new System.Windows.Forms.PictureBox();
            this.pnlLabels = new System.Windows.Forms.TableLayoutPanel();
            this.lblMsg1 = new System.Windows.Forms.Label();
            this.lblMsg2 = new System.Windows.Forms.Label();
            this.pnlLoader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLoader)).BeginInit();
            this.pnlLabels.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLoader
            // 
            this.pnlLoader.AutoSize = true;
            this.pnlLoader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlLoader.ColumnCount = 2;
            this.pnlLoader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.pnlLoader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLoader.Controls.Add(this.imgLoader, 0, 0);
            this.pnlLoader.Controls.Add(this.pnlLabels, 1, 0);
            this.pnlLoader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLoader.Location = new System.Drawing.Point(0, 0);
            this.pnlLoader.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLoader.Name = "pnlLoader";
            this.pnlLoader.Padding = new System.Windows.Forms.Padding(1);
            this.pnlLoader.RowCount = 1;
            this.pnlLoader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLoader.Size = new System.Drawing.Size(400, 70);
            this.pnlLoader.TabIndex = 0;
            // 
            // imgLoader
            // 
            this.imgLoader.BackColor = System.Drawing.SystemColors.Control;
            this.imgLoader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imgLoader.Location = new System.Drawing.Point(1, 1);
            this.imgLoader.Margin = new System.Windows.Forms.Padding(0);
            this.imgLoader.Name = "imgLoader";
            this.imgLoader.Size = new System.Drawing.Size(54, 68);
            this.imgLoader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgLoader.TabIndex = 0;
            this.imgLoader.TabStop = false;
            // 
            // pnlLabels
            // 
            this.pnlLabels.ColumnCount = 1;
            this.pnlLabels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLabels.Controls.Add(this.lblMsg1, 0, 0);
            this.pnlLabels.Controls.Add(this.lblMsg2, 0, 1);
            this.pnlLabels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLabels.Location = new System.Drawing.Point(55, 1);
            this.pnlLabels.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLabels.Name = "pnlLabels";
            this.pnlLabels.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.pnlLabels.RowCount = 2;
            this.pnlLabels.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLabels.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLabels.Size = new System.Drawing.Size(344, 68);
            this.pnlLabels.TabIndex = 1;
            // 
            // lblMsg1
            // 
            this.lblMsg1.AutoSize = true;
            this.lblMsg1.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblMsg1.Location = new System.Drawing.Point(1, 1);
            this.lblMsg1.Margin = new System.Windows.Forms.Padding(1);
            this.lblMsg1.Name = "lblMsg1";
            this.lblMsg1.Size = new System.Drawing.Size(40, 32);
            this.lblMsg1.TabIndex = 0;
            this.lblMsg1.Text = "Msg1";
            this.lblMsg1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lblMsg2
            // 
            this.lblMsg2.AutoSize = true;
            this.lblMsg2.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblMsg2.Location = new System.Drawing.Point(1, 35);
            this.lblMsg2.Margin = new System.Windows.Forms.Padding(1);
            this.lblMsg2.Name = "lblMsg2";
            this.lblMsg2.Size = new System.Drawing.Size(40, 32);
            this.lblMsg2.TabIndex = 1;
            this.lblMsg2.Text = "Msg2";
            // 
            // UcLoader
            // 
            this.Controls.Add(this.pnlLoader);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "UcLoader";
            this.Size = new System.Drawing.Size(400, 70);
            this.pnlLoader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgLoader)).EndInit();
            this.pnlLabels.ResumeLayout(false);
            this.pnlLabels.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }



        #endregion

    }
}
