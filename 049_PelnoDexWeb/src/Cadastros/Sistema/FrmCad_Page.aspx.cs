/*
 * Sets up the search grid for page records. Page_Load points the grid's operation link at
 * FrmCad_PageOperacao.aspx and subscribes two handlers on the master's CadastroConsulta: one
 * declares the filters and the other configures the grid. Both handlers build a fresh PageVO that
 * their lambdas name properties on. Each handler catches its own exceptions and shows them as a
 * notification instead of letting them leave the page. The locking grid view is set in PreInit,
 * before any of this runs.
 */
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;

namespace PelnoDex.Web.Cadastros.Sistema
{
    public class FrmCad_Page : WPCadastro
    {
        #region [ Eventos ]
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Runs in PreInit, after the base PreInit and ahead of Page_Load, with the current
            // request context.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Sistema/FrmCad_PageOperacao.aspx";

            // Handlers are attached on every request, since each request creates a new page
            // instance.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        #endregion

        #region [ Métodos Private ]

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                PageVO pageVO = new PageVO();

                this.Master.CadastroConsulta.GridPanel.InitFilters(pageVO, false, false, false);
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => pageVO.Id, "Código");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => pageVO.Descricao, "Título", true);
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => pageVO.IsImpressao, "Impressão?", false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                PageVO pageVO = new PageVO();
                Master.Master.Title = "Consulta de Páginas";

                // Results come sorted by Id and are shown 100 rows to a page.
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => pageVO.Id);
                args.GridPanel.SearchConfig.EntityInstance = pageVO;

                args.GridPanel.EntityType = pageVO.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pageVO.Id, new ColumnMetaData() { Header = "Código", Width = 70, Alignment = Ext.Net.Alignment.Left });

                // The renderer casts each cell value to bool to decide whether to show the green
                // check.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pageVO.IsImpressao, new ColumnMetaData()
                {
                    Header = "Impressão?",
                    ConfigLabel = "Impressão?",
                    Width = 90,
                    Renderer = PelnoDex.Web.UI.Utils.RendererUtils.GreenCheck(x => (bool)x)
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pageVO.Descricao, new ColumnMetaData() { Header = "Título", Width = 250 });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
        #endregion

        #region [ Atributos ]

        /// <summary>
        /// Hides the inherited Master behind a typed cast; if the page sits under another master
        /// type, the first access throws InvalidCastException.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master { get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastro)base.Master; } }

        #endregion
    }
}
