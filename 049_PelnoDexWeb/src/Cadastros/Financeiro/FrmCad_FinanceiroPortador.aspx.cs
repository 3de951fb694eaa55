/*
 * Lists portadores on the shared query screen. Page_Load points the grid's operation URL at the
 * portador edit page and subscribes two handlers to the master's CadastroConsulta. The first
 * builds the filters by Id and Descricao, and the second sets the title, Id ordering, entity type,
 * 100-row pagination and two columns.
 */
using System;
using System.Web.UI.WebControls;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroPortador : WPCadastro
    {
        /// <summary>
        /// Hides the base Master with a cast to WMCadastro; a master page of another type makes
        /// this cast throw InvalidCastException.
        /// </summary>
        public new WMCadastro Master { get { return (WMCadastro)base.Master; } }
        public string TabPanelId { get; set; }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            
            // Runs after base.Page_Load, so the operation URL and both handlers are in place
            // before CadastroConsulta raises its grid events.
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Financeiro/FrmCad_FinanceiroPortadorOperacao.aspx";
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        /// <summary>
        /// Filter errors are shown as a notification built from the exception, not rethrown.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                var entityInstance = new FinanceiroPortadorVO();
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// A fresh FinanceiroPortadorVO serves only as the target of the ordering and column
        /// expressions.
        /// </summary>
        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new FinanceiroPortadorVO();

            Master.Master.Title = "Cadastro de Portadores";
            
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.HasPagination = true;
            // With pagination on, each page holds 100 rows.
            args.GridPanel.PageSize = 100;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Id,
                                   new ColumnMetaData() {Header = "Código", Width = 100, Alignment = Ext.Net.Alignment.Left});
            // Descricao gets a 400-wide TextRenderer column next to the 100-wide, left-aligned
            // Código column.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Descricao,
                                   new ColumnMetaData() { Header = "Descrição", Width = 400, Renderer = new TextRenderer()});
        }
    }
}
