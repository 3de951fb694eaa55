/*
 * A page with no behaviour of its own: it runs the base load and exposes its master page typed as
 * WMCadastro.
 */
using System;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroOperadoraCartao : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public new WMCadastro Master
        {
            get { return (WMCadastro)((System.Web.UI.Page)this).Master; }
        }
    }
}
