/*
 * Lists service items (ServicoItemVO) in the shared query grid of the registration master page.
 * OnPreInit puts the grid into locking view for the request. Page_Load attaches a filter handler
 * and a grid setup handler to the master's `CadastroConsulta` and hides its actions menu, so the
 * page lists and filters records but offers no actions. The setup handler sorts by Id descending,
 * turns on pagination, and shows three columns: code, description, and the net total of the
 * related service (Atendimento).
 */
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Web.UI;

namespace PelnoDex.Web.Consultas.Atendimento
{
    public class FrmConsulta_ServicoItem : WPCadastro
    {
        public new WMCadastro Master { get { return (WMCadastro)base.Master; } }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Set during PreInit, before Page_Load and before any grid handler is attached, so the
            // grid is prepared with the locking view already chosen.
            PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.CadastroConsulta.PrepareGridFilters += PrepareGridFilters;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
            // Hiding the actions menu leaves the page read-only from this screen.
            Master.CadastroConsulta.MenuAcoes.Visible = false;
        }
        private void PrepareGridFilters() /// preenche os filtros do Grid
        {
            var entityInstance = new ServicoItemVO();

            // InitFilters receives the same instance that the filter lambdas read from.
            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
            // The Estado filter added below passes two extra arguments so that it starts with no
            // value chosen.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
            // Estado starts with no value chosen.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", true, null);
        }

        private void AfterPrepareGrid(ConsultaEventArgs args) /// pode colocar os filtros extras, order by ou group by dos selecs
        {
            try
            {
                /// DEFINIÇÃO DE VARIÁVEIS
                ServicoItemVO entityInstance = new ServicoItemVO();
                // Sets the title on the master's own master page.
                Master.Master.Title = "Serviço Item";

                /// DEFINIÇÃO DAS PROPRIEDADES DO OBJETO GRIDPANEL
                args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);
                // EntityInstance and EntityType come from the same new VO, so the query and the
                // grid agree on the entity type. The value column further down reaches through
                // Atendimento.ValorTotalLiquido.
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                // Paginated, unlike the fuel pump list, which turns pagination off.
                args.GridPanel.HasPagination = true;

                /// DEFINIÇÃO DAS PROPRIEDADES DO OBJETO GRID

                /// CÓDIGO DO ITEM
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                                                             () => entityInstance.Id,
                                                                             new ColumnMetaData() { Sortable = true, Header = "Código", Width = 70, Renderer = new IntegerRenderer() });
                /// DESCRIÇÃO DO ITEM
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                                                             () => entityInstance.Descricao,
                                                                             new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 300, Renderer = new TextRenderer() });
                /// VALOR DO ATENDIMENTO
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                                                             () => entityInstance.Atendimento.ValorTotalLiquido,
                                                                             new ColumnMetaData() { Sortable = true, Header = "Valor", Width = 120, Renderer = new DoubleRenderer() });
            }
            catch (Exception ex)
            {
                // Any exception during setup, including one from a column definition, is caught
                // here; the setup steps after the failing one do not run.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
