/*
 * Opens the PDV certificate picker modally and returns the chosen certificate; the constructor
 * applies the default icon and the configured font family to the form and its main panel.
 */
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Utils;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;

namespace PelnoDex.PDV.Gui.Forms
{
    class FrmSelecionaCertificado : Veltatec.Win.UI.Gui.Forms.FrmSelecionaCertificado
    {
        public static bool SelecionarDeColecao(IWin32Window owner, out X509Certificate2 certificate)
        {
            certificate = null;

            using (var frm = new FrmSelecionaCertificado())
            {
                // Any result other than OK returns false with certificate left null; after OK, the
                // result is true only if the form exposed a non-null Certificate.
                if (!(frm.ShowDialog(owner) == DialogResult.OK))
                    return false;

                certificate = frm.Certificate;
            }

            return certificate != null;
        }

        [Browsable(false)]
        private string AppFoneName
        {
            get { return AppConfig.Preferences.FontName; }
        }

        public FrmSelecionaCertificado() : base(false, true)
        {
            Icon = SistemaUtils.GetDefaultIcon();
            Font = new Font(AppFoneName, Font.Size);
            pnlMain.Font = new Font(AppFoneName, pnlMain.Font.Size);
        }
    }
}
