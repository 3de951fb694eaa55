/*
 * Sets up the payment-method grid on the shared query screen. PageLoadLogic subscribes two
 * handlers to the master's CadastroConsulta: one builds the filter list after the XML step, and
 * the other sets the title, ordering, entity type, pagination and columns. Each handler creates
 * its own FinanceiroFormaPagamentoVO, used only as the target of the property expressions. Any
 * exception in either handler is caught and shown through ControlUtils.ShowApplicationError, so it
 * does not escape.
 */
using System;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Consultas;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Delegates;
using Renderer = PelnoDex.Web.UI.Rendering.Renderer;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class ConsultaPadrao_FinanceiroFormaPagamento : ConsultaCadastroPadrao
    {
        public ConsultaPadrao_FinanceiroFormaPagamento(WPCadastro page, WMCadastro master) : base(page, master)  
        {
            
        }

        /// <summary>
        /// Nothing is configured here directly; the grid is shaped later, when CadastroConsulta
        /// raises these two events.
        /// </summary>
        public override void PageLoadLogic()
        {
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        /// <summary>
        /// InitFilters is called with the entity before any AddFilter, and each filter names a
        /// property by expression with its on-screen label.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                var entityInstance = new FinanceiroFormaPagamentoVO();
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.MeioPagamento, "Meio Pagamento");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.RedeCartao, "Rede Cartão");

                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.QuantidadeParcelas, "Qtd Parcelas");

                // The Inativa filter on IsInativo is added unless TipoJanela equals "Consulta"; a
                // missing parameter (null) also adds it. It is flagged with IsConsiderOnFilterAll
                // = true, and its value list holds false.
                if (Page.Request.QueryString["TipoJanela"] == null ||
                    Page.Request.QueryString["TipoJanela"] != "Consulta")
                    Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IsInativo, "Inativa", false, new object[] { false }, "FormAtivo", false,
                                                                new FilterConfig() { IsConsiderOnFilterAll = true });
            }
            catch (Exception e)
            {
                ControlUtils.ShowApplicationError(e.Message);
            }
        }

        /// <summary>
        /// Runs after the grid is prepared and fills its SearchConfig: ordering, entity instance
        /// and type, pagination, then the columns in display order.
        /// </summary>
        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                var entityInstance = new FinanceiroFormaPagamentoVO();

                Master.Master.Title = "Consulta de Forma de Pagamento";
                // Results are sorted by Id.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);

                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;

                // The first column is a fixed, headerless, 25-wide centered bullet whose cell
                // content comes from InativoBulletRenderer applied to IsInativo.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                       () => entityInstance.IsInativo,
                                       new ColumnMetaData()
                                       {
                                           Header = "",
                                           ConfigLabel = "Inativo Bullet",
                                           Fixed = true,
                                           Width = 25,
                                           Renderer = new DelegateRenderer<bool>(InativoBulletRenderer),
                                           Alignment = Alignment.Center
                                       });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                       () => entityInstance.Id,
                                       new ColumnMetaData() {Header = "Código", Width = 20});

                ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                       () => entityInstance.Descricao,
                                       new ColumnMetaData()
                                       {
                                           Header = "Descrição",
                                           Width = 40,
                                       });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                       () => entityInstance.MeioPagamento,
                                       new ColumnMetaData()
                                       {
                                           Header = "Meio Pagamento",
                                           Width = 40,
                                       });
            }
            catch (Exception e)
            {
                ControlUtils.ShowApplicationError(e.Message);
            }
        }

        /// <summary>
        /// Maps the IsInativo value of a row to a cell renderer. For example, false gives an
        /// EmptyRenderer (blank cell), and true gives an ImageRenderer with the
        /// css-class-icon-RedCircle class and an empty inner renderer.
        /// </summary>
        public static Renderer InativoBulletRenderer(bool inativo)
        {
            if (!inativo) return new EmptyRenderer();

            return new ImageRenderer() {ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer()};
        }
    }
}
