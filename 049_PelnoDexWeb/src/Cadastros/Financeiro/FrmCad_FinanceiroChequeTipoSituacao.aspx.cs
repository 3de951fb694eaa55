/*
 * Search page for cheque situation types (ChequeTipoSituacaoVO). Page_Load attaches two handlers
 * to the master's CadastroConsulta without setting IsManualConfig or an edit URL. The control
 * calls the first handler to add the Código, Descrição and Classificação filters, and the second
 * to set the title, ascending order, pages of 100 rows and three columns. Each handler catches its
 * own exceptions and shows the message as an application error. A failure therefore leaves the
 * grid partly configured instead of aborting the request.
 */
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public partial class FrmCad_FinanceiroChequeTipoSituacao : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Unlike the two handlers, this wiring has no try/catch, so an exception here reaches
            // the page.
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += new Action(this.PrepareGridFiltersAfterXml);
            this.Master.CadastroConsulta.AferPrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.AfterPrepareGrid);
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                ChequeTipoSituacaoVO entityInstance = new ChequeTipoSituacaoVO();

                this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true, null, null, false, null, false, null, false, null);
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição", true, null, null, false, null, false, null, false, null);
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Classificacao, "Classificação", true, null, null, false, null, false, null, false, null);
            }
            catch (Exception ex)
            {
                // Filters added before the failing call stay registered.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                ChequeTipoSituacaoVO entityInstance = new ChequeTipoSituacaoVO();
                // The title is set on the outer master page rather than on SearchConfig.Title.
                this.Master.Master.Title = "Consulta de Cheque Situação";

                // OrderBy gives ascending Id order.
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);

                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                // With pagination on, rows come in pages of 100.
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                // These columns set no Sortable, Fixed or Renderer, so each keeps the
                // ColumnMetaData defaults. The widths are 20, 50 and 50.
                ControlUtils.AddColumn(
                    args.GridPanel.SearchConfig,
                    () => entityInstance.Id,
                    new ColumnMetaData { Header = "Código", Width = 20 });

                ControlUtils.AddColumn(
                    args.GridPanel.SearchConfig,
                    () => entityInstance.Descricao,
                    new ColumnMetaData { Header = "Descrição", Width = 50 });

                ControlUtils.AddColumn(
                    args.GridPanel.SearchConfig,
                    () => entityInstance.Classificacao,
                    new ColumnMetaData { Header = "Classificação", Width = 50 });
            }
            catch (Exception ex)
            {
                // Settings applied before the failing line, such as the title or order, stay in
                // effect.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the page runs under a master that is not a
        /// WMCadastro.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }
    }
}
