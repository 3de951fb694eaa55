using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui.UserControls.Loaders
{
    public class LeftSingleLoader : Loader
    {
        private System.ComponentModel.IContainer components = null;



        private TableLayoutPanel pnlLoader;
        private Label lblMessage;
        private PictureBox imgLoader;

        #region " INITIALIZE COMPONENT "
        public LeftSingleLoader()
        {


            //Chamada necessária ao designer.
            InitializeComponent();

            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            //Add any initialization after the InitializeComponent() call.
            this.SetLblMessage(this.lblMessage);

            this.imgLoader.Image = Veltatec.Win.UI.Properties.Resources.ImgLoader;
            this.imgLoader.BackColor = Color.Transparent;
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
            this.lblMessage = new System.Windows.Forms.Label();
            this.imgLoader = new System.Windows.Forms.PictureBox();
            this.pnlLoader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLoader)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlLoader
            // 
            this.pnlLoader.AutoSize = true;
            this.pnlLoader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlLoader.ColumnCount = 2;
            this.pnlLoader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLoader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLoader.Controls.Add(this.lblMessage, 1, 0);
            this.pnlLoader.Controls.Add(this.imgLoader, 0, 0);
            this.pnlLoader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLoader.Location = new System.Drawing.Point(0, 0);
            this.pnlLoader.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLoader.Name = "pnlLoader";
            this.pnlLoader.RowCount = 1;
            this.pnlLoader.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLoader.Size = new System.Drawing.Size(380, 36);
            this.pnlLoader.TabIndex = 0;
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblMessage.Location = new System.Drawing.Point(42, 1);
            this.lblMessage.Margin = new System.Windows.Forms.Padding(1);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(59, 34);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "Aguarde";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // imgLoader
            // 
            this.imgLoader.BackColor = System.Drawing.SystemColors.Control;
            this.imgLoader.Dock = System.Windows.Forms.DockStyle.Left;
            this.imgLoader.Location = new System.Drawing.Point(0, 0);
            this.imgLoader.Margin = new System.Windows.Forms.Padding(0);
            this.imgLoader.Name = "imgLoader";
            this.imgLoader.Size = new System.Drawing.Size(41, 36);
            this.imgLoader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgLoader.TabIndex = 2;
            this.imgLoader.TabStop = false;
            // 
            // LeftSingleLoader
            // 
            this.Controls.Add(this.pnlLoader);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "LeftSingleLoader";
            this.Size = new System.Drawing.Size(380, 36);
            this.pnlLoader.ResumeLayout(false);
            this.pnlLoader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLoader)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }



        #endregion

    }
}
