/*
 * Edits the stored settings for an automatic promotion-closing service: an on/off switch and a
 * daily check time. On the first request, Page_Load reads the first stored
 * EncerrarPromocaoServicoAutomaticoVO, ticks the checkbox when IsAtivo is set and shows its
 * HoraVerificacao. On confirm, btnConfirmar_Click calls Executar or Parar on the service that
 * VeltatecServiceManager returns, depending on the checkbox. It then copies the switch and the
 * time into the first stored record, or into a new one when none exists, and saves it. The service
 * call always comes before the save.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Entities.Operacao.Servico.Promocao;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Recursos;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Recursos.Contracts;
using PelnoDex.Web.Recursos.EnvioRalbeto;
using PelnoDex.Web.Recursos.Promocao;

namespace PelnoDex.Web.Operacoes.Servicos.Promocao
{
    public class FrmEncerrarPromocaoServicoAutomatico : WPGenerica
    {

        #region Controles

        protected Ext.Net.Viewport Viewport1;
        protected PPanel PPanel2;
        protected Ext.Net.Toolbar Toolbar1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PPanel PPanel1;
        protected PTimeBox txtHoraVerificacao;
        protected PCheckBox chkAtivarEncerramentoPromocao;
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
            // The confirm handler is attached on every request because server event wiring does
            // not survive between requests.
            btnConfirmar.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmar_Click);

            // The instance is used only as the lambda target that binds the time control to
            // HoraVerificacao; its values are never read.
            var entityInstance = new EncerrarPromocaoServicoAutomaticoVO();
            txtHoraVerificacao.SetDataColumn(() => entityInstance.HoraVerificacao);

            // Only the first request loads stored values; on postbacks the controls keep what the
            // user entered, and that is what the click handler saves.
            if (!IsPostBack)
            {
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                btnVoltar.IsBlockScreen = false;

                EncerrarPromocaoServicoAutomaticoVO encerrarPromocaoServicoAutomatico = new EncerrarPromocaoServicoAutomaticoVO();
                encerrarPromocaoServicoAutomatico = EntityUtils.GetAll(encerrarPromocaoServicoAutomatico, ExpressionList.New(() => encerrarPromocaoServicoAutomatico)).FirstOrDefault();
                if (encerrarPromocaoServicoAutomatico != null && encerrarPromocaoServicoAutomatico.IsAtivo)
                {
                    chkAtivarEncerramentoPromocao.Checked = true;
                }

                // With no stored record the time control keeps its markup default, and the
                // checkbox stays unticked.
                if (encerrarPromocaoServicoAutomatico != null)
                    txtHoraVerificacao.SelectedTime = encerrarPromocaoServicoAutomatico.HoraVerificacao;
            }
        }

        private void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                IServicoAutomatico encerrarPromocaoServicoAutomatico = VeltatecServiceManager.Get<EncerrarPromocaoServicoAutomatico>();
                // The checkbox alone decides between Executar and Parar; nothing else on the page
                // affects it.
                if (chkAtivarEncerramentoPromocao.Checked)
                {
                    encerrarPromocaoServicoAutomatico.Executar();
                }
                else
                {
                    encerrarPromocaoServicoAutomatico.Parar();
                }

                EncerrarPromocaoServicoAutomaticoVO encerrarPromocaoServicoAutomaticoServicoVO = new EncerrarPromocaoServicoAutomaticoVO();
                // The first stored record is reloaded here instead of being kept from Page_Load,
                // because the page keeps no server-side state between requests.
                encerrarPromocaoServicoAutomaticoServicoVO = EntityUtils.GetAll(encerrarPromocaoServicoAutomaticoServicoVO, ExpressionList.New(() => encerrarPromocaoServicoAutomaticoServicoVO)).FirstOrDefault();
                if (encerrarPromocaoServicoAutomaticoServicoVO == null)
                {
                    encerrarPromocaoServicoAutomaticoServicoVO = new EncerrarPromocaoServicoAutomaticoVO();
                }
                encerrarPromocaoServicoAutomaticoServicoVO.IsAtivo = chkAtivarEncerramentoPromocao.Checked;
                // The time control's value is converted with ToTime to match the HoraVerificacao
                // property.
                encerrarPromocaoServicoAutomaticoServicoVO.HoraVerificacao = txtHoraVerificacao.GetTime().ToTime();
                EntityUtils.SaveSingleOperation(encerrarPromocaoServicoAutomaticoServicoVO);
            }
            catch (Exception ex)
            {
                // Any failure, including one after Executar or Parar has already run, is shown by
                // message only and not rethrown.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion
    }
}
