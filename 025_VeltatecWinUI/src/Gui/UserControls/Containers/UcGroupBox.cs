/*
 * Lays out a header label above a filling content panel in a one-column table. The two rows are
 * auto-sized for the header and 100% for the content. BorderColor paints the header background,
 * and BackColor paints the content panel. The 1-pixel control padding leaves a strip where the
 * base class draws its 2-pixel frame in the same color.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui.UserControls.Containers
{
    public class UcGroupBox : UContainer
    {
        private Color borderColor;
        private Color backColor;

        private TableLayoutPanel pnlMain;
        private Label lblHeader;
        /// <summary>
        /// Internal so UcPanelDesigner can turn this panel into a design surface.
        /// </summary>
        internal Panel pnlContent;

        /// <summary>
        /// This property hides Control.BackColor rather than overriding it, so it only takes effect
        /// when set through a UcGroupBox-typed reference. Setting it through Control or UserControl
        /// changes the outer control instead.
        /// </summary>
        public Color BackColor
        {
            get { return backColor; }
            set { SetBackColor(value); }
        }

        /// <summary>
        /// The base constructor assigns Color.Black here before InitializeComponent has run. At
        /// that point lblHeader is still null, so only the field is stored, and the designer code
        /// then sets the header to black as well.
        /// </summary>
        public override Color BorderColor
        {
            get { return borderColor; }
            set { SetBorderColor(value); }
        }

        /// <summary>
        /// Reads and writes the header label's text directly, so the title is whatever the label
        /// currently shows.
        /// </summary>
        public override string Title
        {
            get { return lblHeader.Text; }
            set { lblHeader.Text = value; }
        }

        [Category("Appearance")]
        public override Label HeaderLabel { get { return lblHeader; } }

        [
        Category("Appearance"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public override Panel ContentPanel { get { return pnlContent; } }

        private IContainer components = null;

        public UcGroupBox()
            => InitializeComponent();

        private void SetBorderColor(Color value)
        {
            borderColor = value;
            if (lblHeader != null)
            {
                lblHeader.BackColor = value;
            }
        }

        private void SetBackColor(Color value)
        {
            backColor = value;
            if (pnlContent != null)
            {
                pnlContent.BackColor = value;
            }
        }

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
            this.pnlMain = new TableLayoutPanel();
            this.lblHeader = new Label();
            this.pnlContent = new System.Windows.Forms.Panel();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.ColumnCount = 1;
            this.pnlMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0F));
            this.pnlMain.Controls.Add(this.lblHeader, 0, 0);
            this.pnlMain.Controls.Add(this.pnlContent, 0, 1);
            this.pnlMain.Dock = DockStyle.Fill;
            this.pnlMain.Location = new Point(1, 1);
            this.pnlMain.Margin = new Padding(0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.RowCount = 2;
            this.pnlMain.RowStyles.Add(new RowStyle());
            this.pnlMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlMain.Size = new Size(210, 102);
            this.pnlMain.TabIndex = 0;
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.BackColor = Color.Black;
            this.lblHeader.Dock = DockStyle.Fill;
            this.lblHeader.ForeColor = Color.White;
            this.lblHeader.Location = new Point(0, 0);
            this.lblHeader.Margin = new Padding(0);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Padding = new Padding(3);
            this.lblHeader.Size = new Size(210, 19);
            this.lblHeader.TabIndex = 0;
            this.lblHeader.Text = "Header";
            this.lblHeader.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlContent
            // 
            this.pnlContent.Dock = DockStyle.Fill;
            this.pnlContent.Location = new Point(0, 19);
            this.pnlContent.Margin = new Padding(0);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new Size(210, 83);
            this.pnlContent.TabIndex = 1;
            // 
            // UcGroupBox
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pnlMain);
            this.Name = "UcGroupBox";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new Size(212, 104);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
