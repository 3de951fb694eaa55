using Veltatec.Win.UI.Gui.Controls;

namespace Veltatec.Win.UI.Gui.Forms
{
    /// <summary>
    /// List of the certificates FrmSelecionaCertificado offers.
    /// </summary>
    public class ContentListCertificate : UcContentListPanel
    {
        public CertificateListItem SelectedItem => GetSelectedItem<CertificateListItem>();
    }
}
