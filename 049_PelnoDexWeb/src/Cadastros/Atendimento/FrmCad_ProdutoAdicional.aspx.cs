/*
 * Sets up the search grid page for ProdutoAdicionalVO records. OnPreInit switches the grid panel
 * to its locking view before the normal page setup runs. Page_Load sets the operation page URL and
 * attaches two handlers to the consultation control. PrepareGridFiltersAfterXml registers four
 * filters, with the inactive flag carrying extra settings. AfterPrepareGrid sets the title,
 * ascending order by Id, pages of 100 rows and two columns.
 */
using System;
using System.Web;
using System.Web.UI;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Web.Arguments;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Enums.Veiculo;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Domain.Enums;
using PelnoDex.Web.UI.Validation;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using System.Linq.Expressions;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using Ext.Net;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Enums.Pessoa;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public class FrmCad_ProdutoAdicional : WPCadastro
    {

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Called in OnPreInit, the earliest stage, so it takes effect before Page_Load
            // configures the grid.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Atendimento/FrmCad_ProdutoAdicionalOperacao.aspx";
            // Both handlers are attached again on every request, because event subscriptions do
            // not survive between requests.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += this.PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;

        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                var entityInstance = new ProdutoAdicionalVO();

                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagemBase.Descricao, "Embalagem");
                // IsInativo is the only filter with extra settings: a one-element value array
                // holding false, and a FilterConfig with IsConsiderOnFilterAll set to true.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IsInativo, "Inativo", false, new object[] { false }, null, false, new FilterConfig() { IsConsiderOnFilterAll = true });

            }
            catch (Exception ex)
            {
                // Errors are shown to the user, and any filters after the failing line are not
                // registered.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                var entityInstance = new ProdutoAdicionalVO();

                // Master.Master is the outer master page, so the browser title is set there.
                Master.Master.Title = "Consulta de Adicionais de Produtos";

                // Ascending by Id, the reverse of the order on the entregador search page.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                // With pagination on, 100 rows per page.
                args.GridPanel.PageSize = 100;

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Header = "Código", Width = 100 }, null);
                // The column binds to the whole entity and displays its DefaultText through the
                // Entity contract cast. ExpressionOrder makes sorting use Descricao instead of
                // that display text.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData() { Header = "Descrição", Width = 500, ExpressionOrder = () => entityInstance.Descricao, Renderer = new DelegateTextRenderer((obj) => { var result = (ProdutoAdicionalVO)obj; return ((Veltatec.Domain.Contracts.Contracts.Entity)result).DefaultText; }) }, null);

                // These expressions are fetched in addition to the columns; they are the same
                // paths as the description and packaging filters.
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Descricao);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagemBase.Descricao);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        /// <summary>
        /// Throws InvalidCastException if the page runs under a master that is not WMCadastro.
        /// </summary>
        public new WMCadastro Master { get { return (WMCadastro)base.Master; } }

    }
}
