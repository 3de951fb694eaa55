/*
 * Shows a text in large, bold, centred type in a modal dialog that closes with Ok.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Gui.Forms
{
    /// <summary>
    /// A notice in large type (the weight read from the scale), closed with Ok.
    /// </summary>
    public class FrmConfigItem : FrmDialog
    {
        private Label lblAviso;

        public static void MostrarAviso(IWin32Window owner, string aviso)
        {
            using (var frm = new FrmConfigItem())
            {
                // The text goes on the private label before ShowDialog, which blocks until the
                // dialog closes, and the using block then disposes the form.
                frm.lblAviso.Text = aviso;
                frm.ShowDialog(owner);
            }
        }

        public FrmConfigItem()
        {
            InitializeComponent();
            Title = "Aviso";
            BtnOk.Click += (sender, e) => DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lblAviso = new Label();
            this.pnlContent.SuspendLayout();
            this.SuspendLayout();
            this.lblAviso.Dock = DockStyle.Fill;
            this.lblAviso.Font = new Font(FontFamily.GenericSansSerif, 36F, FontStyle.Bold);
            this.lblAviso.TextAlign = ContentAlignment.MiddleCenter;
            this.lblAviso.Name = "lblAviso";
            this.pnlContent.Controls.Add(this.lblAviso);
            this.ClientSize = new Size(420, 220);
            this.Name = "FrmConfigItem";
            this.pnlContent.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
