using System;
using PelnoDex.Web.UI.Entity.Controls.Filters;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Domain.Contracts.Enums;
using Veltatec.Data.Framework.Data;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Contracts.Interface.Entity.Cadastro;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Core.Env;
using PelnoDex.Web.UI.Entity.Controls.Windows;
using PelnoDex.Web.UI.Entity.Controls.Grids.Commands.Enums;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Controls.Wizard;
using PelnoDex.Web.UI.Entity.Controls.Menu;
using PelnoDex.Web.UI.Params;
using PelnoDex.Web.UI.Entity.Controls.Buttons;
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Core.Params.Keys.Web.Geral;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Tabs;
using Veltatec.Base.Config;
using Veltatec.Base.Utils.XMLManager;
using PelnoDex.Core.Params.Keys.Domain.Entities.Cadastro;
using PelnoDex.Core.Help;
using PelnoDex.Web.UI.Entity.Controls.Form;
using PelnoDex.Web.Gui.Controls.Assistentes.Cadastro.Regionalizacao.Bairro;
using PelnoDex.WebUtils.FileUpload;
using PelnoDex.Web.UI.Rendering.Templates;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Controls;
using Ext.Net;
using PelnoDex.Web.UI.Rendering;
using System.Data.Common;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Web.UI.Entity.Controls.Utils.WebForm;
using PelnoDex.Web.UI.Entity.Controls.Grids.Renderer;
using System.Web;
using PelnoDex.Web.UI.Rendering.Templates.Enums;

namespace PelnoDex.Web.Consultas.EFD
{
    public partial class FrmConsulta_EFD_SPEDTabela_4_3_14 : WPCadastro
    {
        /// <summary>
        /// This page adds nothing of its own. The grid and filters come entirely from the
        /// WPCadastro base and the WMCadastro master.
        /// </summary>
        protected override void Page_Load(Object sender, EventArgs e)
        {
            // The base load has to run first, because it sets up the master controls that any
            // later code on this page would use.
            base.Page_Load(sender, e);
           
        }
    }
}
