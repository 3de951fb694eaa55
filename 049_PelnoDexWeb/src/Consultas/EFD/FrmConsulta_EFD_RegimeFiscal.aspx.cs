/*
 * Declares a WPCadastro page whose Page_Load only calls the base load, plus a Master property cast
 * to WMCadastro.
 */
using PelnoDex.Web.Gui.Web.Pages;
using System;

namespace PelnoDex.Web.Consultas.EFD
{
    public class FrmConsulta_EFD_RegimeFiscal : WPCadastro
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
