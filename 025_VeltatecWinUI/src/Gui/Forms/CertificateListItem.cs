/*
 * Builds a 70-pixel list row for an X509Certificate2 holding one label that fills it with three
 * lines: the subject's simple name, the issuer's simple name, and the NotBefore and NotAfter dates
 * as dd/MM/yyyy.
 */
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Veltatec.Win.UI.Gui.Controls;

namespace Veltatec.Win.UI.Gui.Forms
{
    /// <summary>
    /// Row of a certificate: its subject, issuer and validity.
    /// </summary>
    public class CertificateListItem : UcListItem
    {
        public X509Certificate2 Certificate { get; private set; }

        public static CertificateListItem New(X509Certificate2 certificate)
        {
            var item = new CertificateListItem { Certificate = certificate, Padding = new Padding(8), Height = 70 };
            var lblDados = new Label
            {
                Dock = DockStyle.Fill,
                Text = $"{certificate.GetNameInfo(X509NameType.SimpleName, false)}{System.Environment.NewLine}" +
                       $"Emitido por: {certificate.GetNameInfo(X509NameType.SimpleName, true)}{System.Environment.NewLine}" +
                       $"Válido de {certificate.NotBefore:dd/MM/yyyy} até {certificate.NotAfter:dd/MM/yyyy}"
            };

            // Giving the label its own font stops it from taking the row's font once added; family
            // and size come from the label's current font, style is forced to regular.
            lblDados.Font = new Font(lblDados.Font, FontStyle.Regular);
            item.Controls.Add(lblDados);
            return item;
        }
    }
}
