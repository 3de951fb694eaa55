/*
 * Registration page for individual people that adds nothing to WPCadastro's load handling and
 * exposes its master as WMCadastro.
 */
using PelnoDex.Web.Gui.Web.Pages;
using System;

namespace PelnoDex.Web.Cadastros.Pessoa
{
    public class FrmCad_PessoaFisica : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastro)base.Master; }
        }
    }
}
