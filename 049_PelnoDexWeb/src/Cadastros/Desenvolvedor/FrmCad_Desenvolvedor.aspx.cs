/*
 * Code-behind for the developer listing page, which adds nothing beyond the base WPCadastro page
 * load and a typed view of its master page.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Cadastro.Desenvolvedor;

namespace PelnoDex.Web.Cadastros.Desenvolvedor
{
    public partial class FrmCad_Desenvolvedor : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
        /// <summary>
        /// Hides the inherited Master with a cast to WMCadastro; the cast throws
        /// InvalidCastException if the page runs under any other master type.
        /// </summary>
        public new WMCadastro Master => (WMCadastro)base.Master;
    }
}
