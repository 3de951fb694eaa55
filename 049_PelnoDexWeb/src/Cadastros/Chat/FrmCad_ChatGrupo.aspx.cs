/*
 * Code-behind for a registration listing page that adds nothing to WPCadastro: it exposes the
 * master page typed as WMCadastro and leaves all loading to the base class.
 */
using System;

using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.Chat
{
    public class FrmCad_ChatGrupo : WPCadastro
    {
        public WMCadastro Master
        {
            get { return (WMCadastro) base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
