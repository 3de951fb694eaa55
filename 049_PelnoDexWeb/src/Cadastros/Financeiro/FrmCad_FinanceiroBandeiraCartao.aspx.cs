/*
 * Lists card brand records (FinanceiroBandeiraCartaoVO) in a search grid and links it to the brand
 * edit page. Page_Load wires the grid control in manual configuration: it hands over the outer
 * master, attaches consulta_PrepareGridFilters to PrepareGridFilters and ConsultaFrmLoad to
 * PrepareGrid, and stores the edit page URL. The control later calls these handlers to register
 * the three filters and to define an unpaged grid sorted by descending Id. Only the wiring in
 * Page_Load is guarded by try/catch.
 */
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public partial class FrmCad_FinanceiroBandeiraCartao : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // The control receives the master page's own outer master.
                this.Master.CadastroConsulta.Master = this.Master.Master;
                this.Master.CadastroConsulta.IsManualConfig = true;
                this.Master.CadastroConsulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.ConsultaFrmLoad);
                // This line holds two statements. The first attaches the filter handler; the
                // second stores in the search config the URL of
                // FrmCad_FinanceiroBandeiraCartaoOperacao, the edit page.
                this.Master.CadastroConsulta.PrepareGridFilters += new Action(this.consulta_PrepareGridFilters); this.Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Financeiro/FrmCad_FinanceiroBandeiraCartaoOperacao.aspx";
            }
            catch (Exception ex)
            {
                // Only the message is shown and the exception is not rethrown. Any handlers
                // attached before the failure stay attached.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// There is no try/catch here, so an exception while adding filters propagates to whatever
        /// raised PrepareGridFilters.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            FinanceiroBandeiraCartaoVO entityInstance = new FinanceiroBandeiraCartaoVO();
            this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true, null, null, false, null, false, null, false, null);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição", true, null, null, false, null, false, null, false, null);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ChaveTEF, "Chave TEF", true, null, null, false, null, false, null, false, null);
        }

        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            FinanceiroBandeiraCartaoVO entityInstance = new FinanceiroBandeiraCartaoVO();
            // The title goes on SearchConfig, not on the master page as the SPED and cheque
            // situation grids do.
            args.GridPanel.SearchConfig.Title = "Bandeira de Cartão";

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // Pagination is off and no PageSize is set.
            args.GridPanel.HasPagination = false;

            // OrderByDesc, so the highest Id comes first.
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderByDesc.NewList(() => entityInstance.Id);

            // All three columns are Sortable, with widths 15, 40 and 20. Only the two text columns
            // set TextRenderer; Id uses the default.
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Id,
                new ColumnMetaData { Sortable = true, Header = "Código", Width = 15 });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Descricao,
                new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 40, Renderer = new TextRenderer() });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.ChaveTEF,
                new ColumnMetaData { Sortable = true, Header = "Chave TEF", Width = 20, Renderer = new TextRenderer() });
        }

        /// <summary>
        /// Hides Page.Master behind a typed view. The cast throws InvalidCastException if the page
        /// runs under a master that is not a WMCadastro.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }
    }
}
