/*
 * Listing page for cost center groups that adds nothing to WPCadastro. The cost center edit page
 * uses it as the lookup URL for its group field.
 */
using System;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public partial class FrmCad_FinanceiroCentroCustoGrupo : WPCadastro
    {
        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public new WMCadastro Master => (WMCadastro)base.Master;

        #endregion
        #region Delegates


        #endregion
        #region Metodos


        #endregion
    }
}
