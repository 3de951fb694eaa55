/*
 * Sets up the search grid page for "tipo saida diversa" stock records, with the same flow as the
 * entry-type grid. OnPreInit turns on the locking grid view. Page_Load sets the edit page URL and
 * subscribes the filter and grid handlers to the master's CadastroConsulta events. The grid panel
 * and search configuration are held in locals so they are not looked up again and again. As
 * before, a fresh TipoSaidaDiversaEstoqueVO in each handler exists only so the lambdas can name
 * its properties.
 */
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Cadastros.Estoque
{
    public class FrmCad_TipoSaidaDiversaEstoque : WPCadastro
    {
        #region Public

        /// <summary>
        /// Typed view of the page's master. The cast throws if the master is not a WMCadastro.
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
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);
            // Grid rows open this operation page for insert and edit.
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Estoque/FrmCad_TipoSaidaDiversaEstoqueOperacao.aspx";
            // Subscribed again on each request because the page and master objects are recreated
            // every time.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        #endregion

        #region Events

        private void PrepareGridFiltersAfterXml()
        {
            var entityInstance = new TipoSaidaDiversaEstoqueVO();
            // The same GridPanel instance takes the InitFilters call and all the AddFilter calls.
            var gridPanel = Master.CadastroConsulta.GridPanel;

            gridPanel.InitFilters(entityInstance);
            gridPanel.AddFilter(() => entityInstance.Id, "Código");
            gridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
            // Filters on the whole related RegraTributaria entity rather than on its Id.
            gridPanel.AddFilter(() => entityInstance.RegraTributaria, "Regra Tributária");
            gridPanel.AddFilter(() => entityInstance.IsSupervisionado, "Requer Supervisor");
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new TipoSaidaDiversaEstoqueVO();
            var searchConfig = args.GridPanel.SearchConfig;

            // The title is set on the master of WMCadastro, one level up.
            Master.Master.Title = "Tipo Saida Diversa Estoque";

            // Highest Id comes first; for example, Id 30 is listed before Id 7.
            searchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);
            searchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.HasPagination = true;

            ControlUtils.AddColumn(searchConfig, () => entityInstance.Id,
                new ColumnMetaData() { Sortable = true, Header = "Código", Width = 100 });
            ControlUtils.AddColumn(searchConfig, () => entityInstance.Descricao,
                new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 300, Renderer = new TextRenderer() });
            // The related rule is split into two columns, its Id and its Descricao, both reached
            // through the navigation property.
            ControlUtils.AddColumn(searchConfig, () => entityInstance.RegraTributaria.Id,
                new ColumnMetaData() { Sortable = true, Header = "Código Regra Tributária", Width = 150, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(searchConfig, () => entityInstance.RegraTributaria.Descricao,
                new ColumnMetaData() { Sortable = true, Header = "Regra Tributária", Width = 300, Renderer = new TextRenderer() });
            // GreenCheck draws a check mark for a true value, and its lambda unboxes the cell
            // value to bool.
            ControlUtils.AddColumn(searchConfig, () => entityInstance.IsSupervisionado,
                new ColumnMetaData() { Sortable = true, Header = "Supervisor", Width = 80, Renderer = RendererUtils.GreenCheck(value => (bool)value) });
        }

        #endregion
    }
}
