/*
 * List screen for product observations (ProdutoObservacaoVO), built on the WMCadastro master's
 * CadastroConsulta grid. Page_Load points the grid at the observation edit page, hooks the filter
 * and grid-setup events, and stores the TabId query value. The filter handler adds Código and
 * Descrição filters. The grid handler sets title, ordering by Id, 100-row pages and the two
 * columns. Both handlers report exceptions through ShowApplicationError.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Ext.Net;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Arguments;
using System.Linq.Expressions;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Web.Cadastros.Produto.Tabelas
{
    public partial class FrmCad_ProdutoObservacao : WPCadastro
    {
        #region Atributos
        /// <summary>
        /// Holds the TabId query-string value; it is null when the request carries no TabId.
        /// </summary>
        public string TabPanelId
        {
            get;
            set;
        }

        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }
        #endregion

        #region Página
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The grid opens this operation page for records, so the path must stay in step with
            // FrmCad_ProdutoObservacaoOperacao's location.
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoObservacaoOperacao.aspx";

            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;

            TabPanelId = Request.QueryString["TabId"];
        }

        /// <summary>
        /// entityInstance only gives the filter lambdas a typed target.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                ProdutoObservacaoVO entityInstance = new ProdutoObservacaoVO();

                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
                // No operator is passed here, unlike the packaging search, so the grid applies its
                // default matching for Id and Descricao.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
            }
            catch (Exception e)
            {
                // A failure stops filter setup, so filters added before it stay.
                ControlUtils.ShowApplicationError(e.Message);
            }
        }
        private void AfterPrepareGrid(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            try
            {
                ProdutoObservacaoVO entityInstance = new ProdutoObservacaoVO();

                Master.Master.Title = "Produto - Observação";

                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;

                // Pagination is on, and each page holds 100 rows.
                args.GridPanel.PageSize = 100;

                // Only the Código column is marked Fixed.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Fixed = true, Header = "Código", Width = 100 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Header = "Descrição", Width = 100 });
            }
            catch (Exception e)
            {
                ControlUtils.ShowApplicationError(e.Message);
            }
        }
        #endregion
    }
}
