
/*
 * Code-behind for a form that binds its text controls to the properties of a mobile device entity.
 * Page_Load runs the base setup and then subscribes to the master page's OnFrmLoad event. That
 * handler maps each control to an entity property, and sets up the company and user fields as
 * lookups against their own registration pages. The Master property supplies the typed master that
 * the subscription needs.
 */
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Linq.Expressions;
using Ext.Net;
using PelnoDex.Web.Delegates;
using PelnoDex.Domain.Entities.Cadastro.Mobile;

namespace PelnoDex.Web.Cadastros.Mobile
{
    public partial class FrmCad_MobileDispositivoOperacao : Gui.Web.Pages.WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Binding is deferred to the master's OnFrmLoad event rather than done inline.
            Master.OnFrmLoad += Master_OnFrmLoad;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // A new, unpopulated instance exists only so the lambdas below can name its
            // properties.
            var entityInstance = new MobileDispositivoVO();

            this.txtCodigo.SetDataColumn(() => entityInstance.Id);
            this.txtEmpresa.SetDataColumn(() => entityInstance.Empresa);

            // The trigger click and the special-key press on the field go to the same shared
            // lookup handlers.
            txtEmpresa.DefaultTextControl = this.txtEmpresaDescricao;
            this.txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            ((TriggerField)this.txtEmpresa).DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            ((TriggerField)this.txtEmpresa).DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtUsuario.SetDataColumn(() => entityInstance.Usuario);

            txtUsuario.DefaultTextControl = this.txtUsuarioDescricao;
            this.txtUsuario.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
            ((TriggerField)this.txtUsuario).DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            ((TriggerField)this.txtUsuario).DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtModelo.SetDataColumn(() => entityInstance.Modelo);
            this.txtEmei.SetDataColumn(() => entityInstance.Emei);
        }

        /// <summary>
        /// This hides the base Master with a cast, which throws InvalidCastException if the page's
        /// master is not a WMCadastroOperacao.
        /// </summary>
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }
    }
}
