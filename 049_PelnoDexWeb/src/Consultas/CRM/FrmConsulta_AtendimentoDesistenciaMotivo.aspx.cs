/*
 * Sets up a paged search grid over AtendimentoDesistenciaMotivoVO records by handling two events
 * of the master page's CadastroConsulta control. Page_Load attaches the handlers.
 * PrepareGridFilters registers Id and Descricao filters. AfterPrepareGrid sets the window title,
 * the ordering, the entity type and the two columns. Every step goes through the typed Master
 * property, so the page only works under a WMCadastro master.
 */
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;

namespace PelnoDex.Web.Consultas.CRM
{
    public class FrmConsulta_AtendimentoDesistenciaMotivo : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The handlers are attached after base.Page_Load, so they take effect only if
            // CadastroConsulta raises these events later in the same request.
            Master.CadastroConsulta.PrepareGridFilters += PrepareGridFilters;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
            Master.CadastroConsulta.MenuAcoes.Visible = false;
        }

        private void PrepareGridFilters()
        {
            AtendimentoDesistenciaMotivoVO entityInstance = new AtendimentoDesistenciaMotivoVO();
            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

            // The extra true argument is passed for the Id filter alone; Descricao uses the
            // shorter overload.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
        }

        private void AfterPrepareGrid(UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            try
            {
                AtendimentoDesistenciaMotivoVO entityInstance = new AtendimentoDesistenciaMotivoVO();

                Master.Master.Title = "Motivos de Desistência de Atendimento";

                // ORDENACAO
                args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);
                // Order is set on the line above to descending Id, so the highest codes are listed
                // first; this same blank instance then serves as the search entity and supplies
                // the grid's EntityType.
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;


                // Both columns are sortable, and Descricao gets ten times the width given to
                // Código (100 against 10).
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Width = 10, Renderer = new IntegerRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 100, Renderer = new TextRenderer() });
            }
            catch (Exception ex)
            {
                // A failure anywhere in the try block leaves every later setting and column
                // unapplied, and the user sees only the exception message.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The new keyword hides Page.Master; the cast throws InvalidCastException when the page
        /// runs under any master that is not a WMCadastro.
        /// </summary>
        public new Gui.Master.Pages.WMCadastro Master
        {
            get { return (Gui.Master.Pages.WMCadastro)base.Master; }
        }
    }
}
