/*
 * Binds a MenuVO edit form: Page_Load subscribes to the master's OnFrmLoad event, whose handler
 * maps each input to a MenuVO property and wires txtPage's lookup window.
 */
using System;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;

namespace PelnoDex.Web.Cadastros.Sistema {
    public partial class FrmCad_MenuPrincipalOperacao : PelnoDex.Web.Gui.Web.Pages.WPCadastroOperacao {
        protected override void Page_Load(object sender, EventArgs e) {
            base.Page_Load(sender, e);

            // Binding waits until the master raises OnFrmLoad; the subscription is made after
            // base.Page_Load returns.
            Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args) {
            // A fresh instance serves only as the target of the property expressions passed to
            // SetDataColumn.
            var entityInstance = new MenuVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            txtNivel.SetDataColumn(() => entityInstance.Nivel);

            txtPage.SetDataColumn(() => entityInstance.Page);
            // Lookup result text is shown in txtPageDescricao, and the lookup window loads
            // FrmCad_Page.aspx.
            txtPage.DefaultTextControl = txtPageDescricao;
            txtPage.ConsultaUrl = "~/Cadastros/Sistema/FrmCad_Page.aspx";
            // Trigger clicks and special keys on txtPage go to the shared lookup handlers in
            // UserControlsExtension.
            txtPage.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtPage.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtPage.WinConsultaBeforeShow += txtPage_WinConsultaBeforeShow;

            chkIsSistema.SetDataColumn(() => entityInstance.IsSistema);
            chkIsMenu.SetDataColumn(() => entityInstance.IsMenu);

            chkIsRestringido.SetDataColumn(()=> entityInstance.IsRestringido);
        }

        private void txtPage_WinConsultaBeforeShow(WinConsultaBeforeShowEventArgs args) {
            // Before the lookup window opens, it is set to not search-only and sized 970 by 600.
            args.IsSearchOnly = false;
            args.Width = 970;
            args.Height = 600;
        }


        public new PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)base.Master; }
        }

    }
}
