/*
 * Company listing page that configures the search grid of the WMCadastro master. It subscribes two
 * handlers in Page_Load. PrepareGrid sets the edit page URL, the entity type and four sortable
 * columns. PrepareGridFiltersAfterXml initialises filters for EmpresaVO and adds a filter for each
 * of the same four fields. The property paths go through PessoaJuridica.Pessoa, so the CNPJ and
 * names come from the related person record, not from EmpresaVO itself.
 */
using System;
using Veltatec.Business;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Cadastros.Empresa
{
    public partial class FrmCad_Empresa : WPCadastro
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit, before the page's controls are built, so the locking grid view
            // setting is in the Context in time for the grid.
            UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.CadastroConsulta.PrepareGrid += PrepareGrid;

            // Filters are added only after the master's XML-based grid preparation has run, which
            // is why this handler is separate from PrepareGrid.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
        }

        private void PrepareGridFiltersAfterXml()
        {
            var entityInstance = new EmpresaVO();

            // InitFilters must come before the AddFilter calls, since those add to the filter set
            // it prepares for this entity type.
            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
            
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.PessoaJuridica.Pessoa.CpfCnpj, "CNPJ");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.PessoaJuridica.Pessoa.NomeRazao, "Razão");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.PessoaJuridica.Pessoa.ApelidoFantasia, "Fantasia");
        }

        private void PrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new EmpresaVO();

            // Selecting a row leads to this page for insert or edit.
            args.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Empresa/FrmCad_EmpresaOperacao.aspx";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            // Widths are in order 100 for Código, 100 for CNPJ, 250 for Fantasia and 400 for
            // Razão, so names get most of the space.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData {Sortable = true, Header = "Código", Width = 100});
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaJuridica.Pessoa.CpfCnpj, new ColumnMetaData { Sortable = true, Header = "CNPJ", Width = 100 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaJuridica.Pessoa.ApelidoFantasia, new ColumnMetaData { Sortable = true, Header = "Fantasia", Width = 250 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaJuridica.Pessoa.NomeRazao, new ColumnMetaData { Sortable = true, Header = "Razão", Width = 400 });
        }

        public new WMCadastro Master => (WMCadastro)base.Master;        
    }
}
