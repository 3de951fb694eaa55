/*
 * Edit form for one FinanceiroRegistradoraVO under a WMCadastroOperacao master. Page_Load attaches
 * three handlers. Master_OnFrmLoad turns off automatic entity and form filling and binds each
 * control to an entity property. Master_OnManualFillForm copies entity values into the controls.
 * Master_OnManualSaveEntity copies them back, stamps the change time and reports success. The
 * password box never shows the stored value; it shows SenhaCoringa, and a new password is
 * encrypted only when the box text differs from that mask.
 */
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Web;
using System.Web.UI;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroRegistradoraOperacao : WPCadastroOperacao
    {
        #region Fields (1)

        /// <summary>
        /// Fixed mask text written into txtSenha on fill. On save, matching this text means "leave
        /// Senha as it is".
        /// </summary>
        private string SenhaCoringa = "##########"; 

        #endregion

        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        protected PTextBox txtSenha;
        protected Ext.Net.CompositeField CompositeField3;
        protected PEntitySearchField txtEmpresa;
        protected PTextBox txtEmpresaDescricao;
        protected PCheckBox chkIsPDV;
        protected PCheckBox chkAtivo;
        protected PDateBox txtDataAlteracao;

        #region Events

        #region Load

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.Master.OnFrmLoad += Master_OnFrmLoad;
            this.Master.OnManualFillForm += Master_OnManualFillForm;
            this.Master.OnManualSaveEntity += Master_OnManualSaveEntity;
        }

        private void Master_OnManualSaveEntity(Arguments.ManualOperationEventArgs args)
        {
            // Falls back to a new instance when the master supplies none.
            var entityInstance = (FinanceiroRegistradoraVO)args.EntityInstance ?? new FinanceiroRegistradoraVO();
            // txtCodigo and txtDataAlteracao are not read back, so Id keeps the entity's value and
            // DataAlteracao is set below.
            entityInstance.SetEntityValue(txtDescricao);
            entityInstance.SetEntityValue(txtEmpresa);
            entityInstance.SetEntityValue(chkIsPDV);
            entityInstance.SetEntityValue(chkAtivo);

            // If the box still holds the mask, Senha is untouched. Any other text, including an
            // empty box, is passed through EncryptUtils.Encrypt and stored.
            if (txtSenha.Text != this.SenhaCoringa)
            {
                entityInstance.Senha = EncryptUtils.Encrypt(txtSenha.Text);
            }


            // Overwritten on every save with the server's local time.
            entityInstance.DataAlteracao = DateTime.Now;

            // Success is always reported; none of the steps above sets it to false.
            args.IsOperationOk = true;
        }

        private void Master_OnManualFillForm(Arguments.ManualOperationEventArgs args)
        {
            var entityInstance = (FinanceiroRegistradoraVO)args.EntityInstance ?? new FinanceiroRegistradoraVO();

            txtCodigo.SetTextValue(entityInstance);
            txtDescricao.SetTextValue(entityInstance);
            // Always the mask, whatever Senha holds.
            txtSenha.SetValue(this.SenhaCoringa);
            // A record with no Empresa, such as a new one, defaults to the company from
            // GetEmpresaLogada.
            txtEmpresa.SetTextValue(entityInstance.Empresa ?? this.Page.GetEmpresaLogada());
            chkIsPDV.SetCheckValue(entityInstance);
            chkAtivo.SetCheckValue(entityInstance);
            txtDataAlteracao.SetTextValue(entityInstance.DataAlteracao);
        }

        private void Master_OnFrmLoad(Arguments.FrmLoadEventArgs args)
        {
            // Turns off automatic entity and form filling; the two handlers attached in Page_Load
            // copy the values instead.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = false;

            var entityInstance = (FinanceiroRegistradoraVO)args.EntityInstance ?? new FinanceiroRegistradoraVO();

            // SetDataColumn ties each control to the entity property that SetEntityValue and
            // SetTextValue use later.
            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            txtSenha.SetDataColumn(() => entityInstance.Senha);

            txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
            // The company field writes its description into txtEmpresaDescricao and searches with
            // the FrmCad_Empresa page. Its trigger click and special-key events go to shared
            // handlers in UserControlsExtension.
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            chkIsPDV.SetDataColumn(() => entityInstance.IsPDV);
            chkAtivo.SetDataColumn(() => entityInstance.Ativo);
        } 

        #endregion

        #endregion

        public WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }
    }
}
