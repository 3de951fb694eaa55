/*
 * Sets up the search grid page for "tipo entrada diversa" stock records, hosted on a WMCadastro
 * master. OnPreInit turns on the locking grid view for the request. Page_Load points the grid at
 * its edit page and subscribes two handlers to the master's CadastroConsulta events.
 * PrepareGridFiltersAfterXml builds the search filters, and AfterPrepareGrid sets the title, sort
 * order, entity type, pagination and columns. Each handler creates its own empty
 * TipoEntradaDiversaEstoqueVO, used only so the lambdas can name its properties.
 */
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Cadastros.Estoque
{
    public partial class FrmCad_TipoEntradaDiversaEstoque : WPCadastro
    {
        #region Public

        /// <summary>
        /// Hides the base Master property with a typed one, so the rest of the page can reach
        /// CadastroConsulta directly. The cast throws InvalidCastException if the page is given a
        /// master that is not a WMCadastro.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }

        #endregion

        #region Life Cycle

        protected override void OnPreInit(System.EventArgs e)
        {
            base.OnPreInit(e);
            // Runs on every request, after the base pre-init has finished.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);
            // Grid rows open this page for insert and edit, so the path must stay in step with the
            // FrmCad_TipoEntradaDiversaEstoqueOperacao page.
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Estoque/FrmCad_TipoEntradaDiversaEstoqueOperacao.aspx";
            // A new page and master are built for each request, so these subscriptions are made
            // once per request and do not pile up across postbacks.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        #endregion

        #region Events

        /// <summary>
        /// InitFilters receives the same instance whose properties the following AddFilter lambdas
        /// name, and the second argument is the label shown to the user. The RegraTributaria filter
        /// points at the whole related entity, not at its Id.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            var entityInstance = new TipoEntradaDiversaEstoqueVO();

            this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
            Master
                .CadastroConsulta
                .GridPanel
                .AddFilter(() => entityInstance.Id, "Código");

            Master
                .CadastroConsulta
                .GridPanel
                .AddFilter(() => entityInstance.Descricao, "Descrição");

            Master
                .CadastroConsulta
                .GridPanel
                .AddFilter(() => entityInstance.RegraTributaria, "Regra Tributária");

            Master
                .CadastroConsulta
                .GridPanel
                .AddFilter(() => entityInstance.IsSupervisionado, "Supervisor?");
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new TipoEntradaDiversaEstoqueVO();

            // Master.Master reaches the master of WMCadastro itself, which is where the title is
            // set.
            Master.Master.Title = "Tipo Entrada Diversa Estoque";

            // Sorts by descending Id, so a record with Id 12 is listed above one with Id 5.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.HasPagination = true;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Width = 100 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 300, Renderer = new TextRenderer() });
            // The related RegraTributaria is shown as two columns, one for its Id and one for its
            // Descricao, by navigating the entity inside the lambda.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.RegraTributaria.Id, new ColumnMetaData() { Sortable = true, Header = "Código Regra Tributária", Width = 150, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.RegraTributaria.Descricao, new ColumnMetaData() { Sortable = true, Header = "Regra Tributária", Width = 300, Renderer = new TextRenderer() });
            // The boolean IsSupervisionado is shown as a green check through GreenCheck, whose
            // predicate unboxes the cell value to bool.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsSupervisionado, new ColumnMetaData() { Sortable = true, Header = "Supervisor", Width = 80, Renderer = RendererUtils.GreenCheck(x => (bool)x) });

        }

        #endregion
    }
}
