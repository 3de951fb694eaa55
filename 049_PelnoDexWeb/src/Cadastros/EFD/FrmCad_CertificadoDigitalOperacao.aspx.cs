/*
 * Edit page where the user picks an installed certificate from a combo box, and the page stores
 * that certificate's serial number and HTML-encoded text on a CertificadoDigitalVO. Page_Load
 * subscribes four master-page events. On load, the handler switches the master to manual fill and
 * manual save and fills the combo only on the first request. When the form is filled, the stored
 * serial selects the combo item. Validation rejects an empty choice, and saving looks the
 * certificate up again by that serial and runs Verify before it hands the entity to the entity
 * manager.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace PelnoDex.Web.Cadastros.EFD
{
    public class FrmCad_CertificadoDigitalOperacao : WPGenerica
    {
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected DisplayField DisplayField1;
        protected PelnoDex.Web.UI.Entity.Controls.PComboBox cmbCertificado;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The handlers are attached on every request, postbacks included, because the page and
            // its master are built again for each request.
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnValidateFormFields += Master_OnValidateFormFields;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // With automatic fill turned off in both directions, only Master_OnManualFillForm and
            // Master_OnManualSaveEntity move data between the form and the entity.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            if (!IsPostBack)
            {
                // Lists only the certificates in their validity period; the subject is HTML-encoded
                // because it is shown as combo text.
                foreach (X509Certificate2 cert in SignUtils.CertificateCollection())
                {
                    ListItem listItem = new ListItem()
                    {
                        Text = HttpUtility.HtmlEncode(cert.Subject),
                        Value = cert.SerialNumber
                    };

                    cmbCertificado.Items.Add(listItem);
                }

                cmbCertificado.SelectedIndex = 0;
            }
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            string serialNumber = cmbCertificado.GetValue<string>();

            // The combo value is the serial number, so a certificate removed from the store after
            // the page was loaded ends here with an exception.
            X509Certificate2 certificado = SignUtils.FindCertificateBySerialNumber(serialNumber)
                ?? throw new Exception($"Certificado {serialNumber} inválido ou não instalado.");

            bool isValid;
            // If Verify throws, for example while it builds the chain, the error is treated the
            // same as a failed check.
            try
            {
                isValid = certificado.Verify();
            }
            catch
            {
                isValid = false;
            }
            if (!isValid)
            {
                throw new Exception($"Certificado {serialNumber} inválido.\nVerifique o vencimento e ou as cadeias.");
            }

            CertificadoDigitalVO certificadoDigital = (CertificadoDigitalVO)args.EntityInstance;

            // Cadeia gets the certificate's ToString text, HTML-encoded, and Serial comes from the
            // certificate that was found, not from the combo text.
            certificadoDigital.Cadeia = HttpUtility.HtmlEncode(certificado.ToString());
            certificadoDigital.Serial = certificado.SerialNumber;

            args.EntityManager.Save(certificadoDigital);

            args.IsOperationOk = true;
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            CertificadoDigitalVO certificadoDigital = (CertificadoDigitalVO)args.EntityInstance;

            cmbCertificado.SetTextValue(certificadoDigital.Serial);

            args.IsOperationOk = true;
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            if (StringUtils.IsEmpty(cmbCertificado.GetValue<string>()))
            {
                // The cancellation flag is set before the throw, and the exception message gives
                // the reason.
                args.IsCanceled = true;
                throw new Exception("O certificado não pode ser vazio.");
            }
        }

        public new WMCadastroOperacao Master { get { return (WMCadastroOperacao)base.Master; } }
    }
}
