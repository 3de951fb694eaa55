/*
 * Lets the user set up a WhatsApp API instance for the logged-in company. On first load the
 * document, name and instance id are read from the stored settings. The create button sends those
 * values to the API hub helper, puts the returned id in the field and saves it with the name. The
 * QR button asks for the instance's QR code and shows it in an image panel.
 */
using System;
using Ext.Net;
using PelnoDex.Business.Cadastros.WhatsApp;
using PelnoDex.Web.Helpers;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Gui.UserControls.Utilidades
{
    public partial class UcWhatsAppApi : System.Web.UI.UserControl
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Back closes the control by destroying its parent container on the client.
            btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

            btnCreateInstance.DirectEvents.Click.Event += BtnCreateInstance_Click;
            btnGerarQrCode.DirectEvents.Click.Event += BtnGerarQrCode_Click;
        }

        protected void Page_Load(object sender, EventArgs e)
        {


            if (!IsPostBack)
            {
                // Fields are filled only on first load so values typed by the user are not
                // overwritten on postbacks. The QR panel starts hidden.
                var (cpfCnpj, nome, ide) = GetWhatsAppApi();
                txtCnpj.Text = cpfCnpj;
                txtNome.Text = nome;
                txtIde.Text = ide;
                pnlBarCode.Hidden = true;

            }
        }

        private void BtnCreateInstance_Click(object sender, DirectEventArgs e)
		{
			try
			{
				// The name is required; an empty field stops the action and is reported by the
				// helper.
				if (ControlUtils.IsCampoObrigatorio(txtNome))
				{
					return;
				}

				var id = this.txtCnpj.Text;
                var nome = this.txtNome.Text;
                var ide = this.txtIde.Text;

                // The id returned by the service replaces the typed one, and that returned value
                // is what gets saved.
                ide = TaskUtils.Run(async () => await VeltatecApiHubDevHelper.CreateInstance(id, nome, ide));
                this.txtIde.Text = ide;
				SaveWhatsAppApi(nome, ide);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex);
			}
		}

		private void BtnGerarQrCode_Click(object sender, DirectEventArgs e)
		{
			try
			{
				// The instance id is required to ask for the QR code.
				if (ControlUtils.IsCampoObrigatorio(txtIde))
				{
					return;
				}

                var cpfCnpj = this.txtCnpj.Text;
                var ide = this.txtIde.Text;

                var barCode = TaskUtils.Run(async () => await VeltatecApiHubDevHelper.QrCodInstance(cpfCnpj, ide));
				ExtHelper.SetSrc(imgBarCode, barCode);
                // The image is set from the returned value, and an empty result hides the panel
                // again.
                pnlBarCode.Hidden = barCode?.Length <= 0;
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex);
			}
		}

        /// <summary>
        /// The stored settings are looked up for the company logged into the page, and
        /// SaveWhatsAppApi writes to that same company.
        /// </summary>
        private (string cpfCnpj, string nome, string apiId) GetWhatsAppApi()
        {
            return WhatsAppBusiness.GetWhatsAppApi(PageUtils.GetEmpresaLogada(Page));
        }

        private void SaveWhatsAppApi(string nome, string ide)
        {
            WhatsAppBusiness.SaveWhatsAppApi(PageUtils.GetEmpresaLogada(Page), nome, ide);
        }
    }
}
