/*
 * Sets up the search grid page for EntregadorVO records by attaching handlers to the consultation
 * control of the master page on every load. When the master raises PrepareGridFilters,
 * consulta_PrepareGridFilters registers four filters. When it raises PrepareGrid, ConsultaFrmLoad
 * sets the title, entity type, descending order by Id, no pagination and five columns. Opening or
 * creating a record is sent to FrmCad_EntregadorOperacao.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Enums.Veiculo;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Data.Framework.SqlCommand;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public class FrmCad_Entregador : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The consultation control gets the outer master (the master of WMCadastro), not
                // WMCadastro itself, so two master levels are involved.
                Master.CadastroConsulta.Master = (System.Web.UI.MasterPage)Master.Master;
                Master.CadastroConsulta.IsManualConfig = true;
                // Page_Load runs on every request, including postbacks, so the handlers are
                // attached again each time before the control can raise its events.
                Master.CadastroConsulta.PrepareGrid += new ConsultaEventHandler(this.ConsultaFrmLoad);
                Master.CadastroConsulta.PrepareGridFilters += new Action(consulta_PrepareGridFilters);
                Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = $"~/Cadastros/Atendimento/FrmCad_EntregadorOperacao.aspx";
            }
            catch (Exception ex)
            {
                // Any failure while wiring is shown as an application error instead of
                // propagating, and the steps after the failing line are skipped.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void consulta_PrepareGridFilters()
        {
            // A blank instance used only so the lambdas below can name its properties; the same
            // instance is passed to InitFilters and to every AddFilter.
            var entityInstance = new EntregadorVO();

            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
            // Filters on the PessoaFisica reference as a whole, unlike the Nome grid column, which
            // reaches through to Pessoa.NomeRazao.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.PessoaFisica, "Pessoa");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Cnh, "CNH");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CategoriaCnh, "Categoria");
        }

        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new EntregadorVO();

            args.GridPanel.SearchConfig.Title = "Entregador";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            // With pagination off, the whole result set comes back as one page.
            args.GridPanel.HasPagination = false;

            // Descending by Id, so the highest codes are listed first.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Sortable = true, Header = "Código", Width = 15 }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaFisica.Pessoa.NomeRazao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Sortable = true, Header = "Nome", Width = 40, Renderer = new TextRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cnh, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Sortable = true, Header = "CNH", Width = 20, Renderer = new TextRenderer() }, null);
            // The renderer follows the property type: DateRenderer for the validity date,
            // EnumRenderer for the CNH category below, TextRenderer for strings.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValidadeCnh, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Sortable = true, Header = "Validade", Width = 20, Renderer = new DateRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CategoriaCnh, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Sortable = true, Header = "Categoria CNH", Width = 20, Renderer = new EnumRenderer() }, null);
        }

        /// <summary>
        /// Hides the base Master with a cast, which throws InvalidCastException if the page runs
        /// under a master that is not WMCadastro.
        /// </summary>
        public new WMCadastro Master { get { return (WMCadastro)base.Master; } }
    }
}
