/*
 * Edit form for a single comanda location. When the master raises its form-load event, each text
 * box is bound to one property of the entity, and the company field is set up as a search field
 * backed by the company register page.
 */
using Ext.Net;
using System;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Web.Cadastros.Atendimento
{
	using PelnoDex.Domain.Entities.Cadastro.Atendimento;
	
    
    public class FrmCad_LocalizacaoComandaOperacao : PelnoDex.Web.Gui.Web.Pages.WPCadastroOperacao
    {
        
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        
        protected Ext.Net.CompositeField CompositeField1;
        
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;
        
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;
        
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumero;
        
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Binding waits for the master's form-load event instead of running here.
            this.Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(this.Master_OnFrmLoad);
        }

        private void Master_OnFrmLoad(PelnoDex.Web.Arguments.FrmLoadEventArgs args)
        {
            var entityInstance = new LocalizacaoComandaVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);

            txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
            // The chosen company's description shows in txtEmpresaDescricao. Trigger clicks and
            // special keys go to the shared consultation handlers, with FrmCad_Empresa.aspx as the
            // search page.
            txtEmpresa.DefaultTextControl = this.txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtDescricao.SetDataColumn(() => entityInstance.Descricao);

            txtNumero.SetDataColumn(() => entityInstance.Numero);
        }
        
        /// <summary>
        /// The cast throws InvalidCastException if the page sits on a master of another type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master
        {
            get
            {
                return ((PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)(base.Master));
            }
        }
    }
}
