/*
 * Edit form for FinanceiroTesourariaVO records that only declares bindings in OnFrmLoad and leaves
 * filling and saving to the master. The bindings cover the code, the description, the active flag
 * and an Empresa search field.
 */
using System;

using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroTesourariaOperacao : WPCadastroOperacao
    {
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected Ext.Net.CompositeField CompositeField3;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;

        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkAtivo;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Subscribed on every request, because each request builds a new page instance.
            Master.OnFrmLoad += Master_OnFrmLoad;
        }

        void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            FinanceiroTesourariaVO entityInstance = new FinanceiroTesourariaVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);

            // Bound to the whole Empresa object rather than its Id.
            txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
            // The chosen company's text is shown in txtEmpresaDescricao.
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            // The shared trigger-click and special-key handlers open the list at ConsultaUrl so a
            // company can be picked.
            txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtDescricao.SetDataColumn(() => entityInstance.Descricao);

            chkAtivo.SetDataColumn(() => entityInstance.Ativo);
        }

        /// <summary>
        /// Typed access to the master. The cast throws InvalidCastException under any other master
        /// type.
        /// </summary>
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)((System.Web.UI.Page)this).Master; }
        }
    }
}
