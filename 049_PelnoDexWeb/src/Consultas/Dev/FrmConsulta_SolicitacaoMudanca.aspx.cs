/*
 * Configures a paged search grid for SolicitacaoMudancaVO records using the CadastroConsulta
 * events of the master page. Page_Load wires PrepareGridFilters and AfterPrepareGrid. The filters
 * cover project, state, requester and request date. The grid gets six columns sorted by descending
 * Id. Unlike a pre-request, the requester and timestamp are direct properties, UsuarioSolicitacao
 * and DataHoraSolicitacao, rather than values nested under an operation object.
 */
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;

namespace PelnoDex.Web.Consultas.Dev
{
    public class FrmConsulta_SolicitacaoMudanca : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Attached after base.Page_Load; without these subscriptions the grid would get
            // neither filters nor columns from this page.
            Master.CadastroConsulta.PrepareGridFilters += PrepareGridFilters;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
            Master.CadastroConsulta.MenuAcoes.Visible = false;
        }

        private void PrepareGridFilters()
        {
            SolicitacaoMudancaVO entityInstance = new SolicitacaoMudancaVO();
            // The blank instance passed to InitFilters is the one whose properties the following
            // AddFilter lambdas point at.
            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Projeto, "Projeto", true);
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado");
            // Filtering is on the UsuarioSolicitacao entity, while the displayed column below
            // reads its Nome.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.UsuarioSolicitacao, "Solicitante");
            // Equal on DataHoraSolicitacao is given DateTime.Now.Date, so a request stamped at,
            // say, 14:30 today differs from the midnight value being compared.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.DataHoraSolicitacao, Veltatec.Data.Framework.Enum.OperatorEnum.Equal, "Data", false, new object[] { DateTime.Now.Date }, "Data");
        }

        private void AfterPrepareGrid(UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            try
            {
                SolicitacaoMudancaVO entityInstance = new SolicitacaoMudancaVO();

                Master.Master.Title = "Solicitação de Mudança";

                // ORDENACAO
                args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);
                // The Order line above uses OrderByDesc on Id, putting the newest requests first;
                // this instance and its type then bind the grid to SolicitacaoMudancaVO.
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Width = 10, Renderer = new IntegerRenderer() });
                // The column follows Projeto to its Nome, so it shows the project name rather than
                // the project entity.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Projeto.Nome, new ColumnMetaData() { Sortable = true, Header = "Projeto", Width = 10 });
                // EnumRenderer turns the Estado enum into its display form.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData() { Sortable = true, Header = "Estado", Width = 10, Renderer = new EnumRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.UsuarioSolicitacao.Nome, new ColumnMetaData() { Sortable = true, Header = "Solicitante", Width = 30 });
                // DateTimeRenderer formats the full request timestamp; this column and Observacao
                // are not marked Sortable.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataHoraSolicitacao, new ColumnMetaData() { Width = 15, Header = "D/H Solicitado", Renderer = new DateTimeRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Observacao, new ColumnMetaData() { Width = 50, Header = "Observação" });
            }
            catch (Exception ex)
            {
                // Any exception aborts the remaining setup, so columns after the failing line are
                // missing, and only the message is shown.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Casts the base master to WMCadastro; under another master type every use throws
        /// InvalidCastException.
        /// </summary>
        public new Gui.Master.Pages.WMCadastro Master
        {
            get { return (Gui.Master.Pages.WMCadastro)base.Master; }
        }
    }
}
