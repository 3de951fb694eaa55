/*
 * Edits the stored settings for an automatic Ralbeto sending service: an on/off switch and a
 * delay. On the first request, Page_Load reads the first stored RalbetoServicoAutomaticoVO, ticks
 * the checkbox when IsAtivo is set and shows its Delay, or 10 when no record exists. On confirm,
 * btnConfirmar_Click calls Executar or Parar on the service that VeltatecServiceManager returns.
 * It then stores IsAtivo and Delay on the first record, or on a new one when the table is empty,
 * and saves it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Operacao.Ralbeto;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.Recursos;
using PelnoDex.Web.Recursos.Contracts;
using PelnoDex.Web.Recursos.EnvioRalbeto;

namespace PelnoDex.Web.Operacoes.Servicos.Ralbeto
{
    public class FrmEnvioRalbetoAutomatico : WPGenerica
    {

        #region Controles

        protected Ext.Net.Viewport Viewport1;
        protected PPanel PPanel2;
        protected Ext.Net.Toolbar Toolbar1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PPanel PPanel1;
        protected PCheckBox chkAtivarEnvioRalbeto;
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
            // The handler is attached on every request so postback clicks reach
            // btnConfirmar_Click.
            btnConfirmar.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmar_Click);

            // Stored values are loaded only on the first request; on postbacks, reloading would
            // overwrite the user's edits before the click handler saves them.
            if (!IsPostBack)
            {
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                btnVoltar.IsBlockScreen = false;

                RalbetoServicoAutomaticoVO ralbetoServicoAutomatico = new RalbetoServicoAutomaticoVO();
                ralbetoServicoAutomatico = EntityUtils.GetAll(ralbetoServicoAutomatico, ExpressionList.New(() => ralbetoServicoAutomatico)).FirstOrDefault();
                if (ralbetoServicoAutomatico != null && ralbetoServicoAutomatico.IsAtivo)
                {
                    chkAtivarEnvioRalbeto.Checked = true;
                }
                // The default of 10 applies only when there is no stored record; an existing
                // record's Delay is shown unchanged.
                txtDelay.SetTextValue(ralbetoServicoAutomatico != null ? ralbetoServicoAutomatico.Delay : 10);
            }
        }

        private void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {

                IServicoAutomatico ralbetoServicoAutomatico = VeltatecServiceManager.Get<RalbetoServicoAutomatico>();
                // Executar runs when the box is checked and Parar otherwise, before anything is
                // saved.
                if (chkAtivarEnvioRalbeto.Checked)
                {
                    ralbetoServicoAutomatico.Executar();
                }
                else
                {
                    ralbetoServicoAutomatico.Parar();
                }

                RalbetoServicoAutomaticoVO ralbetoServicoAutomaticoVO = new RalbetoServicoAutomaticoVO();
                // The first existing record is reused so the save updates it; a fresh instance is
                // created below only when none exists.
                ralbetoServicoAutomaticoVO = EntityUtils.GetAll(ralbetoServicoAutomaticoVO, ExpressionList.New(() => ralbetoServicoAutomaticoVO)).FirstOrDefault();
                if (ralbetoServicoAutomaticoVO == null)
                {
                    ralbetoServicoAutomaticoVO = new RalbetoServicoAutomaticoVO();
                }
                ralbetoServicoAutomaticoVO.IsAtivo = chkAtivarEnvioRalbeto.Checked;
                // The delay is read as an integer from the text box.
                ralbetoServicoAutomaticoVO.Delay = txtDelay.GetIntegerValue();

                EntityUtils.SaveSingleOperation(ralbetoServicoAutomaticoVO);
                
            }
            catch (Exception ex)
            {
                // Exceptions from the service call or the save end here and are shown to the user
                // by message only.
                ControlUtils.ShowApplicationError(ex.Message);
            }   
        }
        #endregion
    }
}
