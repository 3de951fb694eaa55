/*
 * Local form base that derives from the shared UI library's generic form and adds nothing of its
 * own.
 */
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace Veltatec.Bombas.Monitor.Gui.Forms
{
    public class FrmGenerico : Veltatec.Win.UI.Gui.Forms.FrmGenerico
    {
        public FrmGenerico()
            : base()
        {
        }
    }
}
