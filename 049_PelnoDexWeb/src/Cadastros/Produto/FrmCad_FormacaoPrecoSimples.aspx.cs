/*
 * Code-behind for a price-formation page that adds no behaviour of its own: both overrides only
 * call the base page, and Master is exposed as WMCadastro.
 */
namespace PelnoDex.Web.Cadastros.Produto
{
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using System;

    public partial class FrmCad_FormacaoPrecoSimples : WPCadastro
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
        public WMCadastro Master => (WMCadastro)base.Master;
    }
}
