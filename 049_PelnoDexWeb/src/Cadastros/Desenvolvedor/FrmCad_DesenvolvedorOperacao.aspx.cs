/*
 * Edit form for a developer record that binds the Id, Nome and Usuario text fields to
 * DesenvolvedorVO properties once the operation master raises OnFrmLoad. The Usuario field works
 * as a lookup.
 */
using System;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Desenvolvedor;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.Desenvolvedor
{
    public partial class FrmCad_DesenvolvedorOperacao : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The binding is deferred to the master's OnFrmLoad event rather than done here.
            Master.OnFrmLoad += Master_OnFrmLoad;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // This instance is only used to name properties in the lambdas below, and no data is
            // read from it.
            var entityInstance = new DesenvolvedorVO();

            txtId.SetDataColumn(() => entityInstance.Id);
            txtNome.SetDataColumn(() => entityInstance.Nome);
            txtUsuario.SetDataColumn(() => entityInstance.Usuario);

            // The lookup shows its description in txtUsuarioDescricao, searches through the user
            // registration page, and opens that search both on a trigger click and on a special
            // key through the shared extension handlers.
            txtUsuario.DefaultTextControl = txtUsuarioDescricao;
            txtUsuario.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
            txtUsuario.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtUsuario.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;
    }
}
