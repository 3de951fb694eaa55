/*
 * Code-behind for a registration page that adds nothing to WPCadastro: Page_Load calls the base,
 * and Master exposes the master page cast to WMCadastro.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using System;
using System.Web;
using System.Web.UI;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroMeioPagamento : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }
    }
}
