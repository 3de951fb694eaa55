/*
 * Has no behaviour of its own beyond the WPCadastro base class. Page_Load only forwards to the
 * base handler, and the partial Master property casts the master page to WMCadastro.
 */
using System;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Data.Framework.Data;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Controls;
using Ext.Net;
using PelnoDex.Web.UI.Rendering;
using System.Data.Common;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using System.Web;

namespace PelnoDex.Web.Consultas.EFD
{
    public partial class FrmConsulta_EFD_SPEDTabela_4_3_16 : WPCadastro
    {
        protected override void Page_Load(Object sender, EventArgs e)
        {
            // The base call is the whole load step. Removing it would skip the shared WPCadastro
            // loading, and this page would be left with no logic at all.
            base.Page_Load(sender, e);
           
        }
    }
}
