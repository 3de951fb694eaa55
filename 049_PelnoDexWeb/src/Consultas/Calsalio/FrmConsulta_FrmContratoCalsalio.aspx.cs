/*
 * Has no behaviour of its own beyond the WPCadastro base class. Its load step only forwards to the
 * base handler, and the partial Master property casts the page's master to WMCadastro.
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

namespace PelnoDex.Web.Consultas.Calsalio
{
    public partial class FrmConsulta_FrmContratoCalsalio : WPCadastro
    {
        protected override void Page_Load(Object sender, EventArgs e)
        {
            // The base call keeps the shared WPCadastro load logic running. Nothing is added after
            // it, so the page's content and events come from the base class and master page.
            base.Page_Load(sender, e);

        }
    }
}
