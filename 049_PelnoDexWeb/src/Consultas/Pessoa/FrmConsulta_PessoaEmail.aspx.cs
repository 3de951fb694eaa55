/*
 * Sets up a searchable, paged list of person records (PessoaVW) that includes each person's
 * e-mail, using the shared consultation control on the WMCadastro master page. OnPreInit runs
 * first and calls SetLockingGridView with the request context. Page_Load then subscribes the two
 * handlers. The master raises these later: PrepareGridFiltersAfterXml registers the search
 * filters, and AfterPrepareGrid sets ordering, paging and the columns. Both handlers catch any
 * exception and show it as a notification, so a failure leaves the grid partly configured instead
 * of stopping the page.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.SqlCommand;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Consultas.Pessoa
{
    public partial class FrmConsulta_PessoaEmail : WPCadastro
    {
        public new WMCadastro Master { get { return (WMCadastro)base.Master; } }

        /// <summary>
        /// PreInit comes before control initialisation in the ASP.NET lifecycle, so this call takes
        /// effect before the master's grid panel is built.
        /// </summary>
        protected override void OnPreInit(EventArgs e){
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, EventArgs e){
            base.Page_Load(sender, e);

            Master.CadastroConsulta.HasOperacoes = false;
            // A new page object is created for each request, so the subscriptions are repeated on
            // every load, postbacks included.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        void PrepareGridFiltersAfterXml(){
            try {
                // The instance only roots the property lambdas passed to the filter calls. The
                // same instance is given to InitFilters and to every AddFilter.
                PessoaVW entityInstance = new PessoaVW();

                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.NomeRazao, "Nome/Razão", true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CpfCnpj, "CPF/CNPJ", true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.RgIe, "RG/IE", true);
                // Unlike the four filters above, this one passes an explicit value array holding
                // false, the key "Inativo" and a FilterConfig with IsConsiderOnFilterAll set, plus
                // a trailing 0.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Inativo, "Inativo", false, new object[] { false }, "Inativo", false, new Veltatec.Data.Framework.Filtering.FilterConfig() { IsConsiderOnFilterAll = true }, false, 0);
            } catch (Exception ex) {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                PessoaVW entityInstance = new PessoaVW();

                // Master.Master reaches the outer master page, and the title is set there.
                Master.Master.Title = "Consulta de Pessoa (PF)";

                // Ordering by Id gives the 100-row pages a fixed sequence.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                // This narrow fixed column has no header and cannot be sorted. RedCross receives
                // each Inativo value cast to bool.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Inativo, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = RendererUtils.RedCross(x => (bool)x) });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Header = "Código", Width = 75, Alignment = Alignment.Left, Renderer = new IntegerRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NomeRazao, new ColumnMetaData() { Header = "Nome/Razão", Width = 200, Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ApelidoFantasia, new ColumnMetaData() { Header = "Apelido/Fantasia", Width = 200, Renderer = new TextRenderer() });
                // The lambda goes through the related Email object, so the column shows the nested
                // Email.Email value.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Email.Email, new ColumnMetaData() { Header = "E-mail", Width = 300, Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CpfCnpj, new ColumnMetaData() { Header = "Cpf/Cnpj", Width = 120, Renderer = new CpfCnpjRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.RgIe, new ColumnMetaData() { Header = "RG/IE", Width = 100, Renderer = new TextRenderer() });
            } catch (Exception ex) {
                ControlUtils.ShowNotificationError(ex);
            }
        }
    }
}
