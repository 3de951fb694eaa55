/*
 * Search page for client segments that adds nothing to the base register page: Page_Load only
 * calls the base, and Master exposes the master page as WMCadastro.
 */
using Ext.Net;
using System;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using Veltatec.Data.Framework.SqlCommand;

namespace PelnoDex.Web.Cadastros.Cliente.Tabelas
{
	using PelnoDex.Domain.Entities.Cadastro.Cliente;
	
    
    public class FrmCad_ClienteSegmento : PelnoDex.Web.Gui.Web.Pages.WPCadastro
    {

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the master is of another type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master
        {
            get
            {
                return ((PelnoDex.Web.Gui.Master.Pages.WMCadastro)(base.Master));
            }
        }
    }
}
