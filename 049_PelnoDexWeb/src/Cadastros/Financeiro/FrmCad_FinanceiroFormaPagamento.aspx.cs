/*
 * Sets up the search grid for FinanceiroFormaPagamento records on a page hosted by a WMCadastro
 * master. OnPreInit switches the grid panel to locking view for the request. Page_Load then
 * attaches two handlers to the master's CadastroConsulta. PrepareGridFiltersAfterXml declares the
 * filters, and AfterPrepareGrid sets ordering, entity type, pagination and columns. Two static
 * renderers turn the boolean flags into bullet icons. Both handlers catch every exception and show
 * only its message through ControlUtils.ShowApplicationError, so a setup error is not rethrown.
 */
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Web;
using System.Web.UI;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroFormaPagamento : WPCadastro
    {
        #region Events

        #region Load

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs after base.OnPreInit, in the earliest page stage, so locking mode is set on
            // this request's context before the grid is prepared.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The page and its master are new objects on each request, so attaching the handlers
            // on every load, including postbacks, never stacks duplicate subscriptions.
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            this.Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                // A fresh instance is passed to InitFilters, and each AddFilter expression refers
                // to it. The label string is what the user sees for each filter.
                var entityInstance = new FinanceiroFormaPagamentoVO();
                
                this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.MeioPagamento, "Meio Pagamento");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.RedeCartao, "Rede Cartão");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.QuantidadeParcelas, "Qtd Parcelas");
                // The Inativa filter is added when TipoJanela is absent or holds any value other
                // than "Consulta". For example, ?TipoJanela=Consulta skips it, while no parameter
                // or ?TipoJanela=Cadastro adds it.
                if(Request.QueryString["TipoJanela"] == null || Request.QueryString["TipoJanela"] != "Consulta")
                {
                    // This overload also passes false, an array holding false, the name
                    // "FormAtivo", another false, and a FilterConfig with IsConsiderOnFilterAll
                    // set. It has the same shape as the Ativo filter on the registradora search.
                    this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IsInativo, "Inativa", false, new object[] { false }, "FormAtivo", false, new Veltatec.Data.Framework.Filtering.FilterConfig { IsConsiderOnFilterAll = true });
                }
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IsPedirSenhaSupervisor, "Senha Supervisor");
            }
            catch (Exception ex)
            {
                // Only ex.Message reaches the user; the stack trace and exception type are
                // dropped.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                var entityInstance = new FinanceiroFormaPagamentoVO();

                this.Master.Master.Title = "Consulta de Forma de Pagamento";

                // Results are ordered by Id.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                // The grid receives both the instance and its runtime type, each taken from the
                // same new FinanceiroFormaPagamentoVO.
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;

                // The two fixed bullet columns are 25 wide, have empty headers and are added
                // before the data columns. ConfigLabel is the only text that tells them apart.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsInativo, new ColumnMetaData
                {
                    Header = "",
                    ConfigLabel = "Inativo Bullet",
                    Fixed = true,
                    Width = 25,
                    Renderer = new DelegateRenderer<bool>(InativoBulletRenderer),
                    Alignment = Ext.Net.Alignment.Center
                });
                // This column's bool, IsPedirSenhaSupervisor, is handed to
                // SupervisorBulletRenderer.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsPedirSenhaSupervisor, new ColumnMetaData
                {
                    Header = "",
                    ConfigLabel = "Supervisor Bullet",
                    Fixed = true,
                    Width = 25,
                    Renderer = new DelegateRenderer<bool>(SupervisorBulletRenderer),
                    Alignment = Ext.Net.Alignment.Center
                });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Header = "Código", Width = 100 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData { Header = "Descrição", Width = 300 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.MeioPagamento, new ColumnMetaData { Header = "Meio Pagamento", Width = 200 });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// False returns an EmptyRenderer, so the cell stays blank. True returns an ImageRenderer
        /// with the red-circle CSS class, whose nested Renderer is also empty.
        /// </summary>
        public static Renderer InativoBulletRenderer (bool inativo)
        {
            if (!inativo)
                return new EmptyRenderer();
            else
                return new PelnoDex.Web.UI.Rendering.ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
        }

        /// <summary>
        /// The parameter named inativo receives IsPedirSenhaSupervisor here. False gives an empty
        /// cell and true gives the Atencao icon class, following the same pattern as
        /// InativoBulletRenderer.
        /// </summary>
        public static Renderer SupervisorBulletRenderer(bool inativo)
        {
            if (!inativo)
                return new EmptyRenderer();
            else
                return new PelnoDex.Web.UI.Rendering.ImageRenderer { ImageClass = "css-class-icon-grid-Atencao", Renderer = new EmptyRenderer() };
        } 

        #endregion

        #endregion

        #region Properties (1)

        /// <summary>
        /// Hides Page.Master to give a typed WMCadastro. The cast throws InvalidCastException if
        /// the page runs under a different master.
        /// </summary>
        public WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }

        #endregion
    }
}
