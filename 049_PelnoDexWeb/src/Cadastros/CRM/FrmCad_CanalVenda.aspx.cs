/*
 * Listing page for CanalVendaVO records. Page_Load sets the grid's operation page URL to the
 * CanalVenda edit form, hooks two grid events of the master and stores the TabId query value. The
 * filter handler offers Id and Descricao filters. The grid handler sets the title, orders by Id,
 * pages 100 rows at a time and shows the two columns. Either handler shows an exception's message
 * as an application error instead of letting it escape.
 */
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;

namespace PelnoDex.Web.Cadastros.CRM
{
    public class FrmCad_CanalVenda : Web.Gui.Web.Pages.WPCadastro
    {

        /// <summary>
        /// Id da aba recebido pela query string
        /// </summary>
        public string TabPanelId { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/CRM/FrmCad_CanalVendaOperacao.aspx";

            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;

            // Null when the query string has no TabId.
            TabPanelId = Request.QueryString["TabId"];
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                var entityInstance = new CanalVendaVO();
                // InitFilters is given the same instance that the filter lambdas below refer to,
                // and it runs before they are added.
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                CanalVendaVO entityInstance = new CanalVendaVO();
                Master.Master.Title = "Consulta de Canais de Venda";
                // A fixed order by Id keeps the row order the same from page to page while
                // paginating.
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Header = "Código", Width = 10 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData { Header = "Descrição", Width = 50 });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

        }

        public new Gui.Master.Pages.WMCadastro Master
        {
            get
            {
                return (Gui.Master.Pages.WMCadastro)Page.Master;
            }
        }
    }
}
