/*
 * Page built on the shared WPCadastro base that adds nothing to the base load and exposes its
 * master page typed as WMCadastro.
 */
using System;

namespace PelnoDex.Web.Cadastros.Tabelas
{    
	public partial class FrmCad_Bairro : Gui.Web.Pages.WPCadastro
	{        
        public new Gui.Master.Pages.WMCadastro Master
        {
            get { return (Gui.Master.Pages.WMCadastro)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
            
		}
	}
}
