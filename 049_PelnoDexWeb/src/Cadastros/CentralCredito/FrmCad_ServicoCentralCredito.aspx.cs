using System;

using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.CentralCredito
{
    public partial class FrmCad_ServicoCentralCredito : WPCadastro
    {
        /// <summary>
        /// The listing page adds nothing of its own to the base registration page; all behaviour
        /// comes from WPCadastro and the WMCadastro master.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        /// <summary>
        /// Hides the inherited Master so handlers get the typed master without casting each time.
        /// </summary>
        public new WMCadastro Master => (WMCadastro)base.Master;
    }
}
