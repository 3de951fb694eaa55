/*
 * Edits the stored settings for an automatic email service: an on/off switch and a delay. On the
 * first request, Page_Load reads the first stored EmailServicoAutomaticoVO and fills the checkbox
 * and the delay box, using 10 when no record exists. On confirm, btnConfirmar_Click calls Executar
 * when the box is checked and Parar otherwise. It then writes IsAtivo and Delay into the first
 * stored record, or into a new one when none exists, and saves it.
 */
using System;
using System.Linq;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Operacao.Email;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.Recursos.Contracts;
using PelnoDex.Web.Recursos;
using PelnoDex.Web.Recursos.EnvioEmail;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Operacoes.Servicos.Email
{
    public class FrmEnvioEmailAutomatico : WPGenerica
    {

        #region Controles

        protected Ext.Net.Viewport Viewport1;
        protected PPanel PPanel2;
        protected Ext.Net.Toolbar Toolbar1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PPanel PPanel1;
        protected PCheckBox chkAtivarEnvioEmail;
        protected PTextBox txtDelay;
        #endregion

        #region Propriedades
         
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
        #endregion

        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // This runs on every request so the confirm click is routed to btnConfirmar_Click on
            // postbacks too.
            btnConfirmar.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmar_Click);

            // Values are loaded only on the first request so posted edits are not overwritten
            // before the click handler reads them.
            if (!IsPostBack)
            {
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                btnVoltar.IsBlockScreen = false;

                EmailServicoAutomaticoVO emailServicoAutomatico = new EmailServicoAutomaticoVO();
                emailServicoAutomatico = EntityUtils.GetAll(emailServicoAutomatico, ExpressionList.New(() => emailServicoAutomatico)).FirstOrDefault();
                if (emailServicoAutomatico != null && emailServicoAutomatico.IsAtivo)
                {
                    chkAtivarEnvioEmail.Checked = true;
                }
                // The delay falls back to 10 only when no record exists; a stored record's Delay
                // is shown as it is, zero included.
                txtDelay.SetTextValue(emailServicoAutomatico != null ? emailServicoAutomatico.Delay : 10);
            }
        }

        private void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {

                IServicoAutomatico emailServicoAutomatico = VeltatecServiceManager.Get<EmailServicoAutomatico>();
                // Unlike the receivables page, only one checkbox decides whether Executar or Parar
                // is called.
                if (chkAtivarEnvioEmail.Checked)
                {
                    emailServicoAutomatico.Executar();
                }
                else
                {
                    emailServicoAutomatico.Parar();
                }

                 EmailServicoAutomaticoVO emailServicoAutomaticoVO = new EmailServicoAutomaticoVO();
                 // The first existing record is reused so the save updates it rather than adding
                 // another row; a new instance is created only when the table is empty.
                 emailServicoAutomaticoVO = EntityUtils.GetAll(emailServicoAutomaticoVO, ExpressionList.New(() => emailServicoAutomaticoVO)).FirstOrDefault();
                if (emailServicoAutomaticoVO == null)
                {
                    emailServicoAutomaticoVO = new EmailServicoAutomaticoVO();
                }
                emailServicoAutomaticoVO.IsAtivo = chkAtivarEnvioEmail.Checked;
                emailServicoAutomaticoVO.Delay = txtDelay.GetIntegerValue();
                EntityUtils.SaveSingleOperation(emailServicoAutomaticoVO);
            }
            catch (Exception ex)
            {
                // Errors from the service call or the save are reported by message only and not
                // rethrown.
                ControlUtils.ShowApplicationError(ex.Message);
            }   
        }
        #endregion
    }
}
