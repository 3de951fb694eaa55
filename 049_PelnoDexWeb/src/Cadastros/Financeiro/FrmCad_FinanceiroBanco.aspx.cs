/*
 * Listing page for bank records that runs the WPCadastro load logic first and then hides the
 * include menu item on its master.
 */
using System;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.Financeiro
{

    public partial class FrmCad_FinanceiroBanco : WPCadastro
    {
        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Set after the base call, so this value overrides whatever visibility the base load
            // gives the menu item.
            Master.CadastroConsulta.MenuIncluir.Visible = false;
        }

        public new WMCadastro Master => (WMCadastro)base.Master;

        #endregion
        #region Delegates


        #endregion
        #region Metodos


        #endregion
    }
}
