/*
 * Page for product family records that adds no behavior of its own: its list screen comes entirely
 * from WPCadastro and the WMCadastro master, and it only exposes that master typed.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using Ext.Net;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Arguments;
using System.Linq.Expressions;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Web.Cadastros.Produto.Tabelas
{
    public partial class FrmCad_ProdutoFamilia : WPCadastro
    {
        #region Atributos

        /// <summary>
        /// Casts base.Master, so a page run under a master of another type throws
        /// InvalidCastException on access.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }
        #endregion

        #region Página
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
        #endregion
    }
}
