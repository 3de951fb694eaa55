/*
 * Page that only runs the WPCadastro base load and exposes its master page typed as WMCadastro,
 * adding no behaviour of its own.
 */
using System;

using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.CentralCredito
{
    public partial class FrmCad_CredenciadoPessoaJuridica : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public new WMCadastro Master => (WMCadastro)base.Master;
    }
}
