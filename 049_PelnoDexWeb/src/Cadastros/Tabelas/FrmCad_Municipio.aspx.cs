/*
 * Page built on the WPCadastro base. After the base load it hides two entries of the master's
 * CadastroConsulta menu.
 */
using System;
using System.Web.UI;

namespace PelnoDex.Web.Cadastros.Tabelas
{    
	public partial class FrmCad_Municipio : Gui.Web.Pages.WPCadastro
	{        
        public new Gui.Master.Pages.WMCadastro Master
        {
            get { return (Gui.Master.Pages.WMCadastro)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Hiding MenuIncluir and MenuEditar removes the insert and edit entries, while every
            // other entry is left as the base set it.
            Master.CadastroConsulta.MenuIncluir.Visible = false;
            Master.CadastroConsulta.MenuEditar.Visible = false;
        }
	}
}
