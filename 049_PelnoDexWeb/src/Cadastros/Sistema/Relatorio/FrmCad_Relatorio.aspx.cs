/*
 * Sets up the search grid for report records. Page_Load links the grid to
 * FrmCad_RelatorioOperacao.aspx and subscribes a filter handler and a grid handler on the master's
 * CadastroConsulta. The filter handler offers code, title and the customized flag. The grid
 * handler orders by Id, pages 100 rows at a time and adds five columns, two of which are read
 * through the report's Menu relation. Each handler turns its exceptions into an error
 * notification.
 */
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;

namespace PelnoDex.Web.Cadastros.Sistema.Relatorio
{
    public class FrmCad_Relatorio : WPCadastro
    {
        #region [ Eventos ]
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Called in PreInit, after the base PreInit, with the current request context.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Sistema/Relatorio/FrmCad_RelatorioOperacao.aspx";

            // Attached again on each request, because every request builds a new page object.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        #endregion

        #region [ Métodos Private ]

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                // A new RelatorioVO is passed to InitFilters, and each AddFilter lambda names one
                // of its properties.
                RelatorioVO relatorioVO = new RelatorioVO();

                this.Master.CadastroConsulta.GridPanel.InitFilters(relatorioVO, false, false, false);
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => relatorioVO.Id, "Código");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => relatorioVO.Titulo, "Título", true);
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => relatorioVO.IsPersonalizado, "Personalizado?");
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
                RelatorioVO relatorioVO = new RelatorioVO();
                Master.Master.Title = "Consulta de Usuário";

                // Define a entidade principal da Grid.
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => relatorioVO.Id);
                // The grid reads rows as RelatorioVO, both through this instance and through the
                // EntityType set next.
                args.GridPanel.SearchConfig.EntityInstance = relatorioVO;

                args.GridPanel.EntityType = relatorioVO.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                // The header is empty and the width is 25, so ConfigLabel is the only label this
                // column gets; each cell value is cast to bool for the green check.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => relatorioVO.IsPersonalizado, new ColumnMetaData()
                {
                    Header = "",
                    ConfigLabel = "Personalizado?",
                    Fixed = true,
                    Width = 25,
                    Renderer = PelnoDex.Web.UI.Utils.RendererUtils.GreenCheck(x => (bool)x),
                    Alignment = Ext.Net.Alignment.Right
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => relatorioVO.Id, new ColumnMetaData() { Header = "Código", Width = 70, Alignment = Ext.Net.Alignment.Left });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => relatorioVO.Titulo, new ColumnMetaData() { Header = "Título", Width = 300, Renderer = new TextRenderer() });
                // These two columns follow the Menu relation, reading Nivel and Descricao from the
                // report's linked menu.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => relatorioVO.Menu.Nivel, new ColumnMetaData() { Header = "Descrição", Width = 200, Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => relatorioVO.Menu.Descricao, new ColumnMetaData() { Header = "Menu Desc.", Width = 200, Renderer = new TextRenderer() });

            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
        #endregion

        #region [ Atributos ]

        /// <summary>
        /// Typed Master; the cast fails with InvalidCastException if the page's master is not
        /// WMCadastro.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master { get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastro)base.Master; } }

        #endregion
    }
}
