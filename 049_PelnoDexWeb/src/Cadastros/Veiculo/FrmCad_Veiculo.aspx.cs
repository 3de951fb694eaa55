/*
 * Vehicle search page that puts the master page's shared listing control into manual configuration
 * and supplies its grid and filters through two handlers. Page_Load wires the handlers and sets
 * the edit page that the grid opens. Any exception during that setup is shown as an application
 * error instead of escaping the page load. ConsultaFrmLoad defines the title, columns and order,
 * and consulta_PrepareGridFilters adds the searchable fields.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Veiculo;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Cadastros.Veiculo
{
    /// <summary>
    /// Classe de cadastro de veiculo
    /// </summary>
    public partial class FrmCad_Veiculo : WPCadastro
    {
        #region Construtor
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The listing control receives the master of this page's master page.
                this.Master.CadastroConsulta.Master = this.Master.Master;
                // Manual configuration is switched on together with the two handlers that describe
                // the grid and its filters.
                this.Master.CadastroConsulta.IsManualConfig = true;
                this.Master.CadastroConsulta.PrepareGrid += this.ConsultaFrmLoad;
                this.Master.CadastroConsulta.PrepareGridFilters += this.consulta_PrepareGridFilters;
                // Path of the vehicle edit page that the grid opens.
                this.Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Veiculo/FrmCad_VeiculoOperacao.aspx";
            }
            catch (System.Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region Propriedade

        public new WMCadastro Master
        {
            get
            {
                return (WMCadastro)base.Master;
            }
        }
        #endregion

        #region Métodos Privados
        /// <summary>
        /// Code, brand, model and Renavam become filters. The fresh VeiculoVO only lets the lambdas
        /// name its properties.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            VeiculoVO entityInstance = new VeiculoVO();
            this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Marca, "Marca", true);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Modelo, "Modelo", true);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Renavam, "Renavam", true);
        }

        /// <summary>
        /// Columns appear in the order they are added: code, brand, Renavam, model, color, plate.
        /// Code has width 15 and the others 40, and every column except code uses a text renderer.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            VeiculoVO entityInstance = new VeiculoVO();
            args.GridPanel.SearchConfig.Title = "Veículo";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // Paging is turned off for this grid.
            args.GridPanel.HasPagination = false;
            // Sorted by Id descending, so the highest code is listed first.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 15 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Marca, new ColumnMetaData { Sortable = true, Header = "Marca", Width = 40, Renderer = new UI.Rendering.TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Renavam, new ColumnMetaData { Sortable = true, Header = "Renavam", Width = 40, Renderer = new UI.Rendering.TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Modelo, new ColumnMetaData { Sortable = true, Header = "Modelo", Width = 40, Renderer = new UI.Rendering.TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cor, new ColumnMetaData { Sortable = true, Header = "Cor", Width = 40, Renderer = new UI.Rendering.TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Placa, new ColumnMetaData { Sortable = true, Header = "Placa", Width = 40, Renderer = new UI.Rendering.TextRenderer() });
        }
        #endregion
    }
}
