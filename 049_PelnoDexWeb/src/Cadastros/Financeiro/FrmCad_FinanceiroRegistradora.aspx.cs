/*
 * Builds the search grid for FinanceiroRegistradoraVO records and links it to the
 * FrmCad_FinanceiroRegistradoraOperacao edit page. OnPreInit puts the grid panel in locking mode.
 * Page_Load sets the operation URL and then attaches two handlers to the master's
 * CadastroConsulta. PrepareGridFiltersAfterXml declares filters for code, company, description and
 * active state. AfterPrepareGrid sets ordering by Id, paging of 100 rows and four columns, one of
 * which shows the active flag as a coloured bullet. Errors in either handler are passed whole to
 * ControlUtils.ShowNotificationError instead of propagating.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Web;
using System.Web.UI;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroRegistradora : WPCadastro
    {
        #region Properties (1)

        public string TabPanelId { get; set; } 

        #endregion

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Called after base.OnPreInit so locking mode is set on the request context at the
            // earliest page stage.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        #region Events

        #region Load

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The URL is assigned before the handlers are attached. It names the page whose code
            // fills and saves a FinanceiroRegistradoraVO.
            this.Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradoraOperacao.aspx";

            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            this.Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                var entityInstance = new FinanceiroRegistradoraVO();

                this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
                // Unlike the plain filters, this one is given true, an array holding true, the
                // name "RegAtivo", false, and a FilterConfig with IsConsiderOnFilterAll set.
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Ativo, "Ativo?", true, new object[] { true }, "RegAtivo", false, new Veltatec.Data.Framework.Filtering.FilterConfig { IsConsiderOnFilterAll = true });
            }
            catch (Exception ex)
            {
                // The whole exception object is passed here, not just its message as on the forma
                // pagamento search.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                var entityInstance = new FinanceiroRegistradoraVO();

                this.Master.Master.Title = "Consulta de Usuário";
                // The fully qualified OrderBy sorts results by Id.
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                // Pagination is on with a page size of 100.
                args.GridPanel.PageSize = 100;

                // The bullet is built by an inline lambda rather than a static method, and both
                // states draw an icon.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ativo, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
                {
                    Header = "",
                    ConfigLabel = "Ativo Bullet",
                    Fixed = true,
                    Width = 25,
                    Renderer = new DelegateRenderer<bool>(ativo =>
                    {
                        // True gives the green-circle class and false gives the red-circle class.
                        // Each ImageRenderer wraps an EmptyRenderer.
                        if (ativo)
                            return new ImageRenderer { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() };
                        else
                            return new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
                    }),
                    Alignment = Ext.Net.Alignment.Center
                });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Código", Width = 70, Alignment = Ext.Net.Alignment.Left });
                // Bound to Empresa.Id, so the Empresa column shows the related company's Id rather
                // than its name.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Empresa", Width = 100, Alignment = Ext.Net.Alignment.Left });
                // Descricao gets the widest column, 500, and is drawn with TextRenderer.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Descrição", Width = 500, Renderer = new TextRenderer() });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        #endregion

        #endregion

        public WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }
    }
}
