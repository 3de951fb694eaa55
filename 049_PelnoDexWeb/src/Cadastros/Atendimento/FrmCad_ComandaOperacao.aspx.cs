/*
 * Edit form for a single comanda. When the master raises OnFrmLoad, each control is bound to a
 * ComandaVO property: code, company, description, blocked flag and number. The company field is
 * set up as a lookup that opens the company registration page and shows the chosen company's
 * description in a companion text box.
 */
using System;
using System.Web;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System.Linq.Expressions;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Utils;
    using PelnoDex.Web.UI.Utils;

    public partial class FrmCad_ComandaOperacao : Gui.Web.Pages.WPCadastroOperacao
    {


        public new PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // Generated - ATENÇÃO, não apague esta linha. [Inicio]
            base.Page_Load(sender, e);
            // The binding is deferred to the master's OnFrmLoad event rather than done here.
            Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
            // Generated - ATENÇÃO, não apague esta linha. [Fim]
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // The instance only supplies the property expressions given to SetDataColumn, and
            // nothing here reads or saves it.
            ComandaVO entityInstance = new ComandaVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
            // The lookup's text is shown in txtEmpresaDescricao. The trigger click and special-key
            // events both open the page set in ConsultaUrl.
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            txtEmpresa.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEmpresa.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            chkBloquearComanda.SetDataColumn(() => entityInstance.IsBloqueado);
            txtNumero.SetDataColumn(() => entityInstance.Numero);
        }
    }
}
