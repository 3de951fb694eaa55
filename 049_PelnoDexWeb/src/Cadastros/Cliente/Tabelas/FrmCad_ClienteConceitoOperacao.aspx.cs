/*
 * Edit form for a client concept. On the master's form-load event, the code box is bound to the
 * entity's Id and the description box to Descricao.
 */
using Ext.Net;
using System;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Cadastros.Cliente.Tabelas
{
	using PelnoDex.Domain.Entities.Cadastro.Cliente;
	
    
    public class FrmCad_ClienteConceitoOperacao : PelnoDex.Web.Gui.Web.Pages.WPCadastroOperacao
    {
        
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Binding is done in the handler, so it runs when the master raises form-load.
            this.Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(this.Master_OnFrmLoad);
        }

        private void Master_OnFrmLoad(PelnoDex.Web.Arguments.FrmLoadEventArgs args)
        {
            var entityInstance = new ClienteConceitoVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);

            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
        }
        
        /// <summary>
        /// The cast throws InvalidCastException if the page sits on another master type.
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
