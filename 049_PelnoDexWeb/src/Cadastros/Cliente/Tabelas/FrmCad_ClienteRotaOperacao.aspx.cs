/*
 * Edit form for a client route. On the master's form-load event, the code, description and
 * commission boxes are bound to the entity's Id, Descricao and PercentualComissao.
 */
using Ext.Net;
using System;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Cadastros.Cliente.Tabelas
{
	using PelnoDex.Domain.Entities.Cadastro.Cliente;
	
    
    public class FrmCad_ClienteRotaOperacao : PelnoDex.Web.Gui.Web.Pages.WPCadastroOperacao
    {
        
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissao;
        
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Binding is done in the handler, so it runs when the master raises form-load.
            this.Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(this.Master_OnFrmLoad);
        }

        private void Master_OnFrmLoad(PelnoDex.Web.Arguments.FrmLoadEventArgs args)
        {
            var entityInstance = new ClienteRotaVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);

            txtDescricao.SetDataColumn(() => entityInstance.Descricao);

            // PercentualComissao is the only bound field beyond code and description.
            txtComissao.SetDataColumn(() => entityInstance.PercentualComissao);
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
