using System;

using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.CentralCredito
{
    public partial class FrmCad_MedicoPessoaFisica : WPCadastro
    {
        /// <summary>
        /// The physician listing page relies entirely on WPCadastro; any page-specific behaviour
        /// belongs in the operation page.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        /// <summary>
        /// Typed access to the registration master, hiding the base property.
        /// </summary>
        public new WMCadastro Master => (WMCadastro)base.Master;
    }
}
