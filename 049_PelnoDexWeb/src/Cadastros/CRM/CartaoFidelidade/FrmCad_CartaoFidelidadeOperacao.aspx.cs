/*
 * Edit form for a CartaoFidelidadeVO record that works through events of its WMCadastroOperacao
 * master. Each Page_Load subscribes two handlers. The form-load handler binds the code, client,
 * number, due-day and active fields to entity properties through SetDataColumn lambdas. The
 * validation handler checks that the due day lies between 1 and 31.
 */
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;

namespace PelnoDex.Web.Cadastros.CRM.CartaoFidelidade
{
    public partial class FrmCad_CartaoFidelidadeOperacao : PelnoDex.Web.Gui.Web.Pages.WPCadastroOperacao
    {
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master
        {
            get
            {
                return (PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)Page.Master;
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.Master.OnFrmLoad += Master_OnFrmLoad;
            this.Master.OnValidateFormFields += Master_OnValidateFormFields;
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            // Rejects values such as 0 or 32 and sets IsCanceled on the master's validation
            // arguments, with a message giving the accepted range.
            if (this.txtDiaVencimento.GetIntegerValue() < 1 || this.txtDiaVencimento.GetIntegerValue() > 31)
            {
                ControlUtils.ShowNotificationError("O dia do vencimento do cartão deve estar entre 1 e 31.");
                args.IsCanceled = true;
            }
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            var entityInstance = new CartaoFidelidadeVO();
            this.txtCodigo.SetDataColumn(() => entityInstance.Id);

            this.txtCliente.SetDataColumn(() => entityInstance.Cliente);
            // The client search field writes its description into txtClienteDescricao and opens
            // the client query page. The shared extension handlers serve both the trigger click
            // and special keys.
            this.txtCliente.DefaultTextControl = txtClienteDescricao;
            this.txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
            txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtNumero.SetDataColumn(() => entityInstance.Numero);

            this.txtDiaVencimento.SetDataColumn(() => entityInstance.DiaVencimento);

            this.ckbAtivo.SetDataColumn(() => entityInstance.Ativo);

        }
    }
}
