/*
 * Sets up a paged, sortable and filterable grid of EfdCestVO records on the CadastroConsulta
 * control of the WMCadastro master. Before init, the locking grid view is switched on through
 * UcGridPanel with the current HttpContext. On each load, two handlers are subscribed to the
 * master control. AfterPrepareGrid sets the title, default order, entity type, paging and the
 * three columns. PrepareGridFiltersAfterXml adds filters on the same three properties: Id,
 * Descricao and NCMs. Each handler builds its own EfdCestVO for the property lambdas to point at.
 * Any exception inside either one is reported with ControlUtils.ShowApplicationError instead of
 * escaping.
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
using Veltatec.Data.Framework.Enum;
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
    public partial class FrmConsulta_EFD_CEST : WPCadastro
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // By the ASP.NET page lifecycle this runs after the base PreInit step and before any
            // Init or Load handler of the page. Whatever it changes is therefore in place before
            // the grid is prepared.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Both subscriptions are made on every load. Without them neither handler below is
            // ever called, and the grid gets none of the title, columns or filters set here.
            this.Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
        }
       
        /// <summary>
        /// Filter setup for the three grid properties. If any step throws, the filters after it are
        /// not added, and the error message is shown instead.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                EfdCestVO entityInstance = new EfdCestVO();

                // InitFilters receives the same instance the AddFilter lambdas read, and it is
                // called before any of them.
                this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

                this.Master.CadastroConsulta.GridPanel.AddFilter(() =>
                    entityInstance.Id, "Código"
                );

                this.Master.CadastroConsulta.GridPanel.AddFilter(() =>
                    entityInstance.Descricao, "Descrição"
                );

                // Only this filter names an operator, OperatorEnum.Like. The Id and Descricao
                // filters use whatever operator the AddFilter overload without one applies.
                this.Master.CadastroConsulta.GridPanel.AddFilter(() =>
                    entityInstance.NCMs, OperatorEnum.Like,header: "NCMs"
                );

            }
            catch (Exception ex)
            {
                // Only ex.Message is passed on, so the exception type and stack are not shown to
                // the user.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                EfdCestVO entityInstance = new EfdCestVO();

                // Two master levels are walked here: this.Master is the WMCadastro, and its own
                // Master receives the title.
                this.Master.Master.Title = "Consulta de CESTs";

                // Results are ordered by the Id property unless the user sorts a column, since all
                // three columns are sortable.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);

                args.GridPanel.SearchConfig.EntityInstance = entityInstance;

                args.GridPanel.EntityType = entityInstance.GetType();

                // With pagination on and PageSize 100, a search returning 250 records is split
                // into pages of 100, 100 and 50.
                args.GridPanel.HasPagination = true;

                args.GridPanel.PageSize = 100;

                // Columns appear in the order they are added: Código at width 100, Descrição at
                // 450 and NCMs at 150.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData()
                {
                    Sortable =true,
                    Header = "Código",
                    Width = 100,
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData()
                {
                    Sortable = true,
                    Header = "Descrição",
                    Width = 450,
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NCMs, new ColumnMetaData()
                {
                    Sortable = true,
                    Header = "NCMs",
                    Width = 150,

                });

            }
            catch (Exception ex)
            {
                // As in the filter handler, a failure here stops the remaining column setup, and
                // only the message is shown.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
