/*
 * Edit form for a monthly sales goal. When the master raises OnFrmLoad, it binds company,
 * description, month, year and value controls to MetaMensalVendaVO. Before saving, the master's
 * OnValidateFormFields event runs a check that accepts only months 1 to 12.
 */
using System;
using System.Web;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System.Linq.Expressions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Arguments;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_MetaMensalOperacao : PelnoDex.Web.Gui.Web.Pages.WPCadastroOperacao
    {
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // Generated - ATENÇÃO, não apague esta linha. [Inicio]
            base.Page_Load(sender, e);
            Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
            // Both handlers are attached on every load, so the master can raise the validation
            // event during the same request as the save.
            Master.OnValidateFormFields += new PelnoDex.Web.Delegates.ValidateFormFieldsEventHandler(Master_OnValidateFormFields);
            // Generated - ATENÇÃO, não apague esta linha. [Fim]
        }

        /// <summary>
        /// The thrown error is caught here, shown to the user and cancels the save, so an invalid
        /// month is not stored.
        /// </summary>
        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            try
            {
                // The month is read from the text box as an integer, and the range check then runs
                // on that integer.
                int mes = this.txtMes.GetIntegerValue();

                // Only the twelve listed values pass. Zero, negative numbers and 13 or above all
                // raise "Mês inválido.", for example a typed 13.
                if (!Veltatec.Base.Utils.CollectionUtils.In(mes, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12))
                {
                    throw new Exception("Mês inválido.");
                }
            }
            catch (Exception e)
            {
                ControlUtils.ShowApplicationError(e.Message);
                args.IsCanceled = true;
            }
            
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // The instance only supplies the property expressions passed to SetDataColumn. The
            // company lookup is wired the same way as on the comanda form.
            MetaMensalVendaVO entityInstance = new MetaMensalVendaVO();

            txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            txtEmpresa.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEmpresa.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            txtMes.SetDataColumn(() => entityInstance.Mes);
            txtAno.SetDataColumn(() => entityInstance.Ano);
            txtValor.SetDataColumn(() => entityInstance.Valor);
        }
    }
}
