/*
 * Code-behind for the fuel tank listing page. Page load only runs the WPCadastro base load, and
 * Master is cast to WMCadastro.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;

using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;

namespace PelnoDex.Web.Cadastros.PostoCombustivel
{
    public partial class FrmCad_PostoCombustivelTanque : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }

    }
}
