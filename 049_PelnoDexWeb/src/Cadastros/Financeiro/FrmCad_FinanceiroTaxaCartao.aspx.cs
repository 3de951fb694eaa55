/*
 * Search page for card fee records (FinanceiroTaxaCartaoVO), wired the same way as the card brand
 * page. Page_Load hands the outer master to CadastroConsulta, switches it to manual configuration,
 * attaches consulta_PrepareGridFilters and ConsultaFrmLoad, and sets the edit page URL. The
 * control then calls the filter handler to register six filters and ConsultaFrmLoad to define an
 * unpaged grid ordered by descending Id with six sortable columns. Only the wiring in Page_Load is
 * guarded; an exception in either handler is not caught in this class.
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
    public partial class FrmCad_FinanceiroTaxaCartao : WPCadastro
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
                this.Master.CadastroConsulta.PrepareGridFilters += new Action(this.consulta_PrepareGridFilters);
                // The operation link of the grid opens FrmCad_FinanceiroTaxaCartaoOperacao.aspx.
                this.Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Financeiro/FrmCad_FinanceiroTaxaCartaoOperacao.aspx";
            }
            catch (Exception ex)
            {
                // Only the message is shown and nothing is rethrown. Settings and handlers applied
                // before the failure remain.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void consulta_PrepareGridFilters()
        {
            // This empty instance only supplies properties for the lambdas; none of its values are
            // read.
            FinanceiroTaxaCartaoVO entityInstance = new FinanceiroTaxaCartaoVO();
            this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
            // All six filters pass true as the third argument, unlike the UF filter on the SPED
            // page. The remaining arguments keep null/false.
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true, null, null, false, null, false, null, false, null);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, null, false, null, false, null, false, null);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Bandeira, "Bandeira", true, null, null, false, null, false, null, false, null);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.FormaPagamento, "Forma Pag.", true, null, null, false, null, false, null, false, null);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Rede, "Rede", true, null, null, false, null, false, null, false, null);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Taxa, "Taxa", true, null, null, false, null, false, null, false, null);
        }

        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            FinanceiroTaxaCartaoVO entityInstance = new FinanceiroTaxaCartaoVO();
            // The title goes on SearchConfig, not on the master page.
            args.GridPanel.SearchConfig.Title = "Taxa de Cartão";

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // Pagination is off and no PageSize is set.
            args.GridPanel.HasPagination = false;

            // OrderByDesc, so the highest Id comes first.
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderByDesc.NewList(() => entityInstance.Id);

            // The six column widths add up to 135 (15 + 40 + 20 × 4). Every column is Sortable,
            // and all but Id set TextRenderer.
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Id,
                new ColumnMetaData { Sortable = true, Header = "Código", Width = 15 });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Empresa,
                new ColumnMetaData { Sortable = true, Header = "Empresa", Width = 40, Renderer = new TextRenderer() });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Bandeira,
                new ColumnMetaData { Sortable = true, Header = "Bandeira", Width = 20, Renderer = new TextRenderer() });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.FormaPagamento,
                new ColumnMetaData { Sortable = true, Header = "Forma de Pagamento", Width = 20, Renderer = new TextRenderer() });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Rede,
                new ColumnMetaData { Sortable = true, Header = "Rede", Width = 20, Renderer = new TextRenderer() });

            // Taxa is also rendered through TextRenderer, like the descriptive columns.
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Taxa,
                new ColumnMetaData { Sortable = true, Header = "Taxa", Width = 20, Renderer = new TextRenderer() });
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
