/*
 * Page class deriving from WPCadastro that adds no setup of its own: Page_Load just runs the base
 * page load, and Master hands back the page's master already cast to WMCadastro.
 */
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;

namespace PelnoDex.Web.Cadastros.CRM.CartaoFidelidade
{
    public class FrmCad_CartaoFidelidade : PelnoDex.Web.Gui.Web.Pages.WPCadastro
    {

         
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            
        }

       

        /// <summary>
        /// Hides the inherited Master with a typed cast, which throws InvalidCastException if the
        /// page runs under a master of another type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master
        {
            get
            {
                return (PelnoDex.Web.Gui.Master.Pages.WMCadastro)Page.Master;
            }
        }
    }
}
