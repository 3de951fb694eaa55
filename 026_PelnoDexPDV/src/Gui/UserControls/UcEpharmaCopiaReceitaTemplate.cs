/*
 * Builds a row control that holds a file name and a remove button, for stacking in a container.
 * Make sets top docking and grow-and-shrink auto-sizing, so rows pile up at their natural height.
 * The remove button only forwards the row itself to RemoverClick, and the caller takes the row out
 * of its container.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PelnoDex.PDV.Gui.UserControls
{
    /// <summary>
    /// One row per prescription copy attached to an e-Pharma authorisation: the file's name and a
    /// button that removes the row.
    /// </summary>
    public class UcEpharmaCopiaReceitaTemplate : UserControl
    {
        private IContainer components = null;
        private TableLayoutPanel pnlLayout;
        private Label lblArquivo;
        private Button btnRemover;

        public static UcEpharmaCopiaReceitaTemplate Make(FileInfo fileInfo)
        {
            return new UcEpharmaCopiaReceitaTemplate(fileInfo)
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Margin = new Padding(0)
            };
        }

        public FileInfo FileInfo { get; private set; }

        /// <summary>
        /// When the action is null, Remover does nothing. The handler receives the row, so one
        /// delegate can serve every row.
        /// </summary>
        public Action<UcEpharmaCopiaReceitaTemplate> RemoverClick { get; set; }

        public UcEpharmaCopiaReceitaTemplate()
        {
            InitializeComponent();
        }

        public UcEpharmaCopiaReceitaTemplate(FileInfo fileInfo)
            : this()
        {
            // Only the file name is shown; the full FileInfo stays on the row for the caller to
            // read.
            FileInfo = fileInfo;
            lblArquivo.Text = fileInfo.Name;
        }

        private void BtnRemover_Click(object sender, EventArgs e)
        {
            RemoverClick?.Invoke(this);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes components only when called from Dispose with disposing true; the child
            // controls are released by base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlLayout = new TableLayoutPanel();
            this.lblArquivo = new Label();
            this.btnRemover = new Button();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.AutoSize = true;
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90F));
            this.pnlLayout.Controls.Add(this.lblArquivo, 0, 0);
            this.pnlLayout.Controls.Add(this.btnRemover, 1, 0);
            this.pnlLayout.Dock = DockStyle.Top;
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 1;
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.Size = new Size(425, 29);
            // 
            // lblArquivo
            // 
            this.lblArquivo.AutoSize = true;
            this.lblArquivo.Anchor = AnchorStyles.Left;
            this.lblArquivo.Name = "lblArquivo";
            this.lblArquivo.Text = "Arquivo";
            // 
            // btnRemover
            // 
            this.btnRemover.Dock = DockStyle.Fill;
            this.btnRemover.Name = "btnRemover";
            this.btnRemover.Text = "Remover";
            this.btnRemover.UseVisualStyleBackColor = true;
            this.btnRemover.Click += new EventHandler(this.BtnRemover_Click);
            // 
            // UcEpharmaCopiaReceitaTemplate
            // 
            this.Controls.Add(this.pnlLayout);
            this.Name = "UcEpharmaCopiaReceitaTemplate";
            this.Size = new Size(425, 29);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
