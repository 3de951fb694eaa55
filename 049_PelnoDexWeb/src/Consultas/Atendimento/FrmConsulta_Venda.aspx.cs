/*
 * Lists sales (VendaVO) in the shared query grid of the registration master page. The structure
 * matches the service item query. OnPreInit puts the grid into locking view. Page_Load attaches
 * the filter and grid setup handlers to the master's `CadastroConsulta` and hides the actions
 * menu. The sales grid reaches through related entities: the company, and the customer of the
 * related service with that customer's name, plus the service's net total. Rows are sorted by Id
 * descending and shown in pages.
 */
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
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
    public class FrmConsulta_Venda : WPCadastro
    {
        public new WMCadastro Master { get { return (WMCadastro)base.Master; } }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Runs in PreInit, before Page_Load attaches the grid handlers, so the locking view is
            // in place when the grid is prepared.
            PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.CadastroConsulta.PrepareGridFilters += PrepareGridFilters;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
            // With the actions menu hidden, the page only lists and filters sales.
            Master.CadastroConsulta.MenuAcoes.Visible = false;
        }
        private void PrepareGridFilters() /// preenche os filtros do Grid
        {
            var entityInstance = new VendaVO();

            // InitFilters receives the same instance that the filter lambdas below read from.
            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
            // Empresa is filtered by its Id, while the Cliente filter below takes the whole
            // Cliente entity of the related service and passes false as its third argument.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Empresa.Id, "Empresa");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Cliente, "Cliente", false);
        }

        private void AfterPrepareGrid(ConsultaEventArgs args) /// pode colocar os filtros extras, order by ou group by dos selecs
        {
            try
            {
                /// DEFINIÇÃO DE VARIÁVEIS
                VendaVO entityInstance = new VendaVO();
                // Sets the title on the master's own master page, as the other query pages do.
                Master.Master.Title = "Venda";

                /// DEFINIÇÃO DAS PROPRIEDADES DO OBJETO GRIDPANEL
                args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                // EntityType is taken from the same instance used for the query, so both describe
                // VendaVO.
                args.GridPanel.EntityType = entityInstance.GetType();
                // Paginated. The columns below show sale, company and customer ids, then the
                // customer's NomeRazao and the service's ValorTotalLiquido. The customer columns
                // pass through Atendimento.Cliente and Cliente.Pessoa.
                args.GridPanel.HasPagination = true;

                /// DEFINIÇÃO DAS PROPRIEDADES DO OBJETO GRID

                /// CÓDIGO DA VENDA
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                                                             () => entityInstance.Id,
                                                                             new ColumnMetaData() { Sortable = true, Header = "Venda", Width = 70, Renderer = new IntegerRenderer() });
                /// CÓDIGO DA EMPRESA
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                                                             () => entityInstance.Empresa.Id,
                                                                             new ColumnMetaData() { Sortable = true, Header = "Empresa", Width = 70, Renderer = new IntegerRenderer() });
                /// CÓDIGO DO CLIENTE
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                                                             () => entityInstance.Atendimento.Cliente.Id,
                                                                             new ColumnMetaData() { Sortable = true, Header = "Cliente", Width = 70, Renderer = new IntegerRenderer() });
                /// NOME
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                                                             () => entityInstance.Atendimento.Cliente.Pessoa.NomeRazao,
                                                                             new ColumnMetaData() { Sortable = true, Header = "Nome", Width = 300, Renderer = new TextRenderer() });
                /// VALOR DA VENDA
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                                                             () => entityInstance.Atendimento.ValorTotalLiquido,
                                                                             new ColumnMetaData() { Sortable = true, Header = "Valor", Width = 120, Renderer = new DoubleRenderer() });
            }
            catch (Exception ex)
            {
                // Catches any exception raised during setup, including from the column
                // definitions, and shows its message; the setup steps after the failing one do not
                // run.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
