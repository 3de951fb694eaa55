/*
 * Has no behaviour of its own beyond the WPCadastro base class. Page_Load only forwards to the
 * base handler, and the partial Master property casts the master page to WMCadastro.
 */
using System;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Data.Framework.Data;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using System.Data.Common;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;

namespace PelnoDex.Web.Consultas.PostoCombustivel
{
    public partial class FrmConsulta_FrmPostoCombustivelBomba : WPCadastro
    {
        protected override void Page_Load(Object sender, EventArgs e)
        {
            // The base call is the whole load step. Removing it would skip the shared WPCadastro
            // loading, and this page would have nothing left.
            base.Page_Load(sender, e);
        }
    }
}
