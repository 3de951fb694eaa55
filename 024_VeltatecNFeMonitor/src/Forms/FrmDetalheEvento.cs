/*
 * Modal dialog that shows either a read-only text message or an example spreadsheet image; each is
 * opened and disposed by a static helper.
 */
using System.Drawing;
using System.Windows.Forms;
using Veltatec.NFe.Monitor.Gui.Forms;
using Veltatec.NFe.Monitor.Properties;

namespace Veltatec.NFe.Monitor.Forms
{
    public partial class FrmDetalheEvento : FrmDialog
    {
        public FrmDetalheEvento()
        {
            InitializeComponent();
            
            Title = "Detalhe";

            txtHistorico.Focus();
        }

        public FrmDetalheEvento(string msg) : this()
        {
            txtHistorico.Text = msg;
        }

        public static void DetalharEvento(IWin32Window owner, string msg)
        {
            // The using block disposes the dialog once ShowDialog returns, since a form shown
            // modally is not disposed when it closes.
            using (FrmDetalheEvento frmDetalheEvento = new FrmDetalheEvento(msg))
            {
                frmDetalheEvento.ShowDialog(owner);
            }
        }

        public static void MostrarAjudaPlanilha(IWin32Window owner)
        {
            using (FrmDetalheEvento frmDetalheEvento = new FrmDetalheEvento())
            {
                var pbxAjuda = new PictureBox
                {
                    Image = Resources.ExemploPlanilhaExcelSefaz,
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Dock = DockStyle.Fill
                };

                // Removes the text box so the image fills the content panel on its own.
                frmDetalheEvento.pnlContent.Controls.Clear();
                frmDetalheEvento.pnlContent.Controls.Add(pbxAjuda);
                frmDetalheEvento.Title = "Ajuda";
                // Sized to the owner's client area so the image shows large; owner must be a Form,
                // otherwise the cast throws.
                frmDetalheEvento.Size = ((Form)owner).ClientSize;

                frmDetalheEvento.ShowDialog(owner);
            }
        }
    }
}
