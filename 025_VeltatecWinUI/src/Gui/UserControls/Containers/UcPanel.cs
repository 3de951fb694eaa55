using Veltatec.Win.UI.Extensions;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui.UserControls.Containers
{
    /// <summary>
    /// Shows a header label above a filling content panel on a white background. A 2-pixel bottom
    /// line in BorderColor is drawn under the inner table when ShowBorder is true. BorderSize
    /// always reads 0, so the base class draws no rectangle and the bottom line is the only border.
    /// The header text is grey instead of the designer's black.
    /// </summary>
    public class UcPanel : UContainer
    {
        private TableLayoutPanel pnlMain;
        private Label lblHeader;
        internal Panel pnlContent;

        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        public bool ApplyTheme { get; set; }

        public bool ShowBorder { get; set; }

        public override string Title
        {
            get { return lblHeader.Text; }
            set { lblHeader.Text = value; }
        }

        public ContentAlignment TitleAlign
        {
            get { return lblHeader.TextAlign; }
            set { lblHeader.TextAlign = value; }
        }

        /// <summary>
        /// Passes the value to the inner table and the content panel as well, so all three levels
        /// grow or shrink together rather than only the outer control.
        /// </summary>
        public override bool AutoSize
        {
            get => base.AutoSize;
            set
            {
                base.AutoSize = value;
                this.pnlMain.AutoSize = value;
                this.pnlContent.AutoSize = value;
            }
        }

        [Category("Appearance")]
        public override Label HeaderLabel { get { return lblHeader; } }

        [
        Category("Appearance"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public override Panel ContentPanel { get { return pnlContent; } }

        private IContainer components = null;

        public UcPanel()
        {
            InitializeComponent();
            // BorderColor is not overridden here, so this sets the base auto-property that
            // PnlMain_Paint reads for the bottom line.
            BorderColor = Color.Silver;
            BackColor = Color.White;
            ApplyTheme = true;
            ShowBorder = true;
            // Runs after InitializeComponent so it replaces the designer's black header text with
            // grey.
            lblHeader.ForeColor = Color.FromArgb(124, 124, 124);
        }

        /// <summary>
        /// Wired to pnlMain.Paint, so sender is the inner table. The line is drawn along that
        /// table's bottom edge through the DrawBottonLine extension and is repainted whenever the
        /// table repaints.
        /// </summary>
        private void PnlMain_Paint(object sender, PaintEventArgs e)
        {
            if (ShowBorder)
            {
                var pnl = sender as Control;
                pnl.DrawBottonLine(e.Graphics, this.BorderColor, 2f);
            }
        }

        /// <summary>
        /// Only the getter is overridden. The base constructor's assignment of 2 still goes to the
        /// base setter, but every read returns 0, so UContainer.OnPaint never draws its rectangle.
        /// </summary>
        public override int BorderSize { get => 0; }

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
            this.pnlMain.Location = new Point(0, 0);
            this.pnlMain.Margin = new Padding(0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Padding = new Padding(1);
            this.pnlMain.RowCount = 2;
            this.pnlMain.RowStyles.Add(new RowStyle());
            this.pnlMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlMain.Size = new Size(296, 148);
            this.pnlMain.TabIndex = 1;
            this.pnlMain.Paint += new PaintEventHandler(this.PnlMain_Paint);
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Dock = DockStyle.Top;
            this.lblHeader.FlatStyle = FlatStyle.System;
            this.lblHeader.ForeColor = Color.Black;
            this.lblHeader.Location = new Point(6, 1);
            this.lblHeader.Margin = new Padding(5, 0, 5, 0);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new Size(284, 13);
            this.lblHeader.TabIndex = 0;
            this.lblHeader.Text = "Title";
            this.lblHeader.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlContent
            // 
            this.pnlContent.Dock = DockStyle.Fill;
            this.pnlContent.Location = new Point(6, 19);
            this.pnlContent.Margin = new Padding(5);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new Size(284, 123);
            this.pnlContent.TabIndex = 1;
            // 
            // UcPanel
            // 
            this.Controls.Add(this.pnlMain);
            this.Name = "UcPanel";
            this.Size = new Size(296, 148);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
