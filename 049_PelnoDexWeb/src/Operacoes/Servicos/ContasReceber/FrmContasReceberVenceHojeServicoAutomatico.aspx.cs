/*
 * Edits one stored configuration record for an automatic service that has a master switch, two
 * channel switches (email and Ralbeto), a check time, email subject and HTML body, a Ralbeto
 * message and a company. On the first request, Page_Load reads the first stored
 * ContasReceberVenceHojeServicoAutomaticoVO and copies its values into the controls. On confirm,
 * btnConfirmar_Click first calls Executar or Parar on the service that VeltatecServiceManager
 * returns. It then reloads the first record, or creates one if none exists, copies every control
 * value into it and saves it. The controls carry all state between the two steps; the class keeps
 * no fields of its own.
 */
using System;
using System.Linq;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Operacao.Servico.ContasReceber;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.Recursos;
using PelnoDex.Web.Recursos.Contracts;
using PelnoDex.Web.Recursos.ContasReceber;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Operacoes.Servicos.ContasReceber
{
    public class FrmContasReceberVenceHojeServicoAutomatico : WPGenerica
    {
        #region Controles

        protected Ext.Net.BorderLayout BorderLayout1;
        protected PPanel pnlEmpresaPreferencias;
        protected Ext.Net.BorderLayout BorderLayout11;
        protected PPanel PPanel1;
        protected Ext.Net.Toolbar Toolbar1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected Ext.Net.ColumnLayout ColumnLayout1;
        protected PPanel PPanel2;
        protected Ext.Net.CompositeField CompositeField1;
        protected PEntitySearchField txtEmpresa;
        protected PTextBox txtEmpresaDescricao;
        protected PPanel PPanel3;
        protected PCheckBox chkAtivarContasReceberVenceHoje;
        protected PPanel PPanel4;
        protected PTimeBox txtHoraVerificacao;
        protected PTabPanel tabCredenciado;
        protected PPanel PPanel6;
        protected PCheckBox chkAtivarContasReceberVenceHojeEmail;
        protected PTextArea txtAssunto;
        protected PHtmlEditor htmlCorpo;
        protected PPanel pnlRalbetoEmpresa;
        protected PCheckBox chkAtivarContasReceberVenceHojeRalbeto;
        protected PTextArea txtMensagemRalbeto;
        #endregion

        #region Propriedades
         
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        /// <summary>
        /// This text is placed inside single quotes in the client-side script built in Page_Load,
        /// so it must not contain a single quote or the script will not parse.
        /// </summary>
        public const string htmlModeMessage = "Desative o modo de edição de HTML no editor de corpo do E-mail para confirmar";

        
        #endregion

        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // The handler is attached on every request, postbacks included, because server event
            // wiring is not kept between requests; without it the confirm click would never reach
            // btnConfirmar_Click.
            btnConfirmar.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmar_Click);

            // This instance only serves as the target of the lambdas passed to SetDataColumn,
            // which bind the lookup and time controls to the Empresa and HoraVerificacao
            // properties; none of its values are read.
            var entityInstance = new ContasReceberVenceHojeServicoAutomaticoVO();
            txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            // Trigger clicks and special keys on the company lookup go to the shared handlers in
            // UserControlsExtension, which work with the ConsultaUrl and description control set
            // just above.
            txtEmpresa.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtEmpresa.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtHoraVerificacao.SetDataColumn(() => entityInstance.HoraVerificacao);

            // Loading stays inside the first-request branch because on postbacks the controls
            // already hold what the user typed, and Page_Load runs before the click handler, so
            // reloading here would overwrite those edits before they are saved.
            if (!IsPostBack)
            {
                // This client script runs before the direct request is sent: when
                // validateHtmleditorMode returns true it shows the alert, unblocks the screen,
                // re-enables the button and returns false, which cancels the request so nothing
                // reaches the server.
                btnConfirmar.DirectEvents.Click.Before += @"
                var isHtmlMode = validateHtmleditorMode();
                    if (isHtmlMode) {
                        alert('" + htmlModeMessage + @"');
                        unblockScreen();
                        " + btnConfirmar.ClientID + @".enable();
                        return false;
                    }
                ";
                // The back button only runs client script that destroys the parent container, so
                // screen blocking is turned off for it.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                btnVoltar.IsBlockScreen = false;
                                
                ContasReceberVenceHojeServicoAutomaticoVO contasReceberVenceHojeServicoAutomatico = new ContasReceberVenceHojeServicoAutomaticoVO();
                // The expression list asks for the company's NomeRazao path to be loaded along
                // with the record, so the lookup can show a description; if several records exist,
                // only the first is shown, and with none the controls keep their markup defaults.
                contasReceberVenceHojeServicoAutomatico = EntityUtils.GetAll(contasReceberVenceHojeServicoAutomatico, 
                                                                                ExpressionList.New(
                                                                                    () => contasReceberVenceHojeServicoAutomatico,
                                                                                    () => contasReceberVenceHojeServicoAutomatico.Empresa.PessoaJuridica.Pessoa.NomeRazao)
                                                                            ).FirstOrDefault();
                if (contasReceberVenceHojeServicoAutomatico != null && contasReceberVenceHojeServicoAutomatico.IsAtivo)
                {
                    chkAtivarContasReceberVenceHoje.Checked = true;
                }

                if (contasReceberVenceHojeServicoAutomatico != null && contasReceberVenceHojeServicoAutomatico.IsAtivoEmail)
                {
                    chkAtivarContasReceberVenceHojeEmail.Checked = true;
                }

                if (contasReceberVenceHojeServicoAutomatico != null && contasReceberVenceHojeServicoAutomatico.IsAtivoRalbeto)
                {
                    chkAtivarContasReceberVenceHojeRalbeto.Checked = true;
                }

                // The text fields, time and company are filled only when a record exists; the
                // three checkboxes above are each set independently from their own flag.
                if (contasReceberVenceHojeServicoAutomatico != null)
                {
                    txtHoraVerificacao.SelectedTime = contasReceberVenceHojeServicoAutomatico.HoraVerificacao;
                    htmlCorpo.Text = contasReceberVenceHojeServicoAutomatico.Corpo;                    
                    txtAssunto.SetTextValue(contasReceberVenceHojeServicoAutomatico.Assunto);
                    txtMensagemRalbeto.SetTextValue(contasReceberVenceHojeServicoAutomatico.MensagemRalbeto);
                    txtEmpresa.SetTextValue(contasReceberVenceHojeServicoAutomatico.Empresa);
                }
            }
        }

        private void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {

                IServicoAutomatico contasReceberVenceHojeServicoAutomatico = VeltatecServiceManager.Get<ContasReceberVenceHojeServicoAutomatico>();
                // The service runs only when the master switch and at least one channel are on.
                // Master on, email off, Ralbeto on gives Executar; master on with both channels
                // off gives Parar; master off with email on also gives Parar.
                if (chkAtivarContasReceberVenceHoje.Checked && (chkAtivarContasReceberVenceHojeEmail.Checked || chkAtivarContasReceberVenceHojeRalbeto.Checked))
                {
                    // The service call happens before the save, so if the save below throws, the
                    // service has already been run or stopped while the stored record keeps its
                    // old values.
                    contasReceberVenceHojeServicoAutomatico.Executar();
                }
                else
                {
                    contasReceberVenceHojeServicoAutomatico.Parar();
                }

                ContasReceberVenceHojeServicoAutomaticoVO contasReceberVenceHojeServicoAutomaticoVO = new ContasReceberVenceHojeServicoAutomaticoVO();
                // The first stored record is reused so the save updates it instead of adding a
                // second one; this query does not ask for the company path, because the company is
                // replaced from the lookup below anyway.
                contasReceberVenceHojeServicoAutomaticoVO = EntityUtils.GetAll(contasReceberVenceHojeServicoAutomaticoVO, ExpressionList.New(() => contasReceberVenceHojeServicoAutomaticoVO)).FirstOrDefault();
                if (contasReceberVenceHojeServicoAutomaticoVO == null)
                {
                    contasReceberVenceHojeServicoAutomaticoVO = new ContasReceberVenceHojeServicoAutomaticoVO();
                }
                contasReceberVenceHojeServicoAutomaticoVO.IsAtivo = chkAtivarContasReceberVenceHoje.Checked;
                contasReceberVenceHojeServicoAutomaticoVO.IsAtivoEmail = chkAtivarContasReceberVenceHojeEmail.Checked;
                contasReceberVenceHojeServicoAutomaticoVO.IsAtivoRalbeto = chkAtivarContasReceberVenceHojeRalbeto.Checked;
                // The time control's value is converted with ToTime so it matches the type of
                // HoraVerificacao.
                contasReceberVenceHojeServicoAutomaticoVO.HoraVerificacao = txtHoraVerificacao.GetTime().ToTime();
                contasReceberVenceHojeServicoAutomaticoVO.Corpo = htmlCorpo.Text;
                contasReceberVenceHojeServicoAutomaticoVO.Assunto = txtAssunto.Text;
                contasReceberVenceHojeServicoAutomaticoVO.MensagemRalbeto = txtMensagemRalbeto.Text;
                // The company entity comes from the lookup control.
                contasReceberVenceHojeServicoAutomaticoVO.Empresa = txtEmpresa.GetEntity<PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO>();
                EntityUtils.SaveSingleOperation(contasReceberVenceHojeServicoAutomaticoVO);
            }
            catch (Exception ex)
            {
                // Any exception, from the service call or from the save, is caught here and only
                // its message is shown; it is not rethrown.
                ControlUtils.ShowApplicationError(ex.Message);
            }   
        }
        #endregion
    }
}
