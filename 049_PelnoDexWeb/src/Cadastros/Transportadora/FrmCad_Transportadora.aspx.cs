/*
 * Code-behind for the carrier listing page. Page load only runs the WPCadastro base load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.Arguments;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Web.Cadastros.Transportadora
{
    public partial class FrmCad_Transportadora : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        /// <summary>
        /// Hides the inherited Master so callers get it already cast to WMCadastro.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }

    }
}
