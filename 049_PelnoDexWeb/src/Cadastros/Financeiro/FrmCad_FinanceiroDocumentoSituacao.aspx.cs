/*
 * Code-behind for a registration page whose work is done by the WPCadastro base class: Page_Load
 * only forwards to the base, and Master returns the hosting master page cast to WMCadastro.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroDocumentoSituacao : WPCadastro
    {
        #region Events

        #region Load

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        } 

        #endregion

        #endregion

        public WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }
    }
}
