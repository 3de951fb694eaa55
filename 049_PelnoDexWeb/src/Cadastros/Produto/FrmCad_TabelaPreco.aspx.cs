/*
 * Code-behind for the price table screen with no behaviour of its own: loading is left to the
 * WPCadastro base, and the master page is exposed as WMCadastro.
 */
using Veltatec.Base.Utils;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using System;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using System.Linq.Expressions;
using PelnoDex.Web.UI.Entity.Extensions;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Cadastros.Produto
{
    public class FrmCad_TabelaPreco : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        /// <summary>
        /// Hides Page.Master with a cast; under any other master type this throws
        /// InvalidCastException.
        /// </summary>
        public new WMCadastro Master => (WMCadastro)base.Master;
    }
}
