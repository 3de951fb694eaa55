/*
 * Sets up an unpaged search grid over EventoLoteVW rows through the master page's CadastroConsulta
 * events. Page_Load wires PrepareGridFilters, which filters by ingresso type and limit date. It
 * also wires AfterPrepareGrid, which orders by ascending Id and adds four columns. Unlike sibling
 * listings in this group, the grid is not paged, sorts oldest Id first, and marks three columns
 * Fixed instead of Sortable.
 */
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Operacao.Evento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;

namespace PelnoDex.Web.Consultas.Evento
{
    public class FrmConsulta_EventoLote : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Handlers are attached after the base load and only run if CadastroConsulta raises
            // these events later in the request.
            Master.CadastroConsulta.PrepareGridFilters += PrepareGridFilters;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
            Master.CadastroConsulta.MenuAcoes.Visible = false;
        }

        private void PrepareGridFilters()
        {
            EventoLoteVW entityInstance = new EventoLoteVW();
            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IngressoTipo, "Tipo", true);
            // The Equal filter on DataLimite is registered without the value array that some other
            // date filters pass, so no starting date is supplied here.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.DataLimite, OperatorEnum.Equal, "Data");
        }

        private void AfterPrepareGrid(UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            try
            {
                EventoLoteVW entityInstance = new EventoLoteVW();

                Master.Master.Title = "Consulta de Lotes de Evento";

                // ORDENACAO
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                // The Order line above uses OrderBy rather than OrderByDesc, so the lowest Id
                // comes first.
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                // Pagination is switched off here, while the other listings in this group turn it
                // on.
                args.GridPanel.HasPagination = false;

                // Id, QuantidadeMaxima and DataLimite are marked Fixed; none of the four columns
                // sets Sortable or a Renderer.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Fixed = true, Header = "Código", Width = 100 });
                // The Tipo column reads IngressoTipo.Descricao, while the filter above uses the
                // IngressoTipo entity itself.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IngressoTipo.Descricao, new ColumnMetaData() { Header = "Tipo", Width = 40 });
                // The numeric quantity column is forced to left alignment with
                // Ext.Net.Alignment.Left.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeMaxima, new ColumnMetaData() { Fixed = true, Header = "Qtd. Max.", Width = 150, Alignment = Ext.Net.Alignment.Left });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataLimite, new ColumnMetaData() { Fixed = true, Header = "Data Limite", Width = 150 });
            }
            catch (Exception ex)
            {
                // A failure stops the setup at that point, leaving later columns unadded, and only
                // the exception message is shown.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Hides Page.Master behind a WMCadastro cast, which throws InvalidCastException if the
        /// page uses another master.
        /// </summary>
        public new Gui.Master.Pages.WMCadastro Master
        {
            get { return (Gui.Master.Pages.WMCadastro)base.Master; }
        }
    }
}
