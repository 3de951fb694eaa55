/*
 * Listing page for individual accredited persons that only runs the base page load and exposes the
 * master page typed as WMCadastro.
 */
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.CentralCredito
{
    public partial class FrmCad_CredenciadoPessoaFisica : WPCadastro
    {
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public new WMCadastro Master
        {
            get
            {
                return (WMCadastro)base.Master;
            }
        }
    }
}
