/*
 * A WPCadastro page that adds nothing to the base Page_Load and exposes its master page typed as
 * WMCadastro.
 */
using PelnoDex.Web.Gui.Web.Pages;
using System;

namespace PelnoDex.Web.Consultas.EFD
{
    public class FrmConsulta_EFD_SPEDTabela_4_3_10 : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public new Gui.Master.Pages.WMCadastro Master
        {
            get { return (Gui.Master.Pages.WMCadastro)base.Master; }
        }
    }
}
