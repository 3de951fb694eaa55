/*
 * Builds a product-packaging query grid inside a user control and sets it up through two events of
 * the embedded query control. On each load the control subscribes its handlers, attaches a hidden
 * field for pre-filters, hides the strip, turns off grid customization and draws a border. When
 * the query control asks for filters, SetupGridFilters registers them against a throwaway
 * CalreLiaConsultaProdutoEmbalagemVC instance. When it asks for the grid, SetupGridColumns sets
 * ordering, paging, selection, the REST endpoint and the columns. Both setup methods are public
 * static and take only the panel or event args, so another grid panel can be given the same
 * layout.
 */
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Domain.Entities.CalreLia;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;

namespace PelnoDex.Web.Gui.UserControls.CalreLia
{
    public partial class UcConsultaProdutosCalreLia : System.Web.UI.UserControl
    {
        /// <summary>
        /// Handlers are attached on every load, postbacks included, because each request builds a
        /// new control instance and subscriptions do not carry over from the previous one.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            this.ucConsultaProdutos.PrepareGridFilters += this.ucConsultaProdutos_PrepareGridFilters;
            this.ucConsultaProdutos.PrepareGrid += this.ucConsultaProdutos_PrepareGrid;
            // The grid panel keeps its pre-filters in the hidden field declared in this control's
            // markup.
            this.ucConsultaProdutos.GridPanel.HiddenPreFilters = this.hiddenUcConsultaProdutosPreFilters;

            this.ucConsultaProdutos.IsHideStrip = true;
            this.ucConsultaProdutos.IsNotCostumizableGrid = true;

            this.ucConsultaProdutos.GridPanel.Border = true;
            this.ucConsultaProdutos.GridPanel.BorderWidth = 1;
        }

        #region ucConsultaEntity events

        /// <summary>
        /// Forwards to the static setup so this control's panel gets the same filters any other
        /// caller would.
        /// </summary>
        private void ucConsultaProdutos_PrepareGridFilters()
        {
            SetupGridFilters(this.ucConsultaProdutos.GridPanel);
        }

        /// <summary>
        /// The entity instance is only a target for the property lambdas, which name the field each
        /// filter works on. InitFilters receives the same instance those lambdas capture.
        /// </summary>
        public static void SetupGridFilters(UcGridPanel gridPanel)
        {
            CalreLiaConsultaProdutoEmbalagemVC entity = new CalreLiaConsultaProdutoEmbalagemVC();
            gridPanel.InitFilters(entity);

            // Filters given only a header use AddFilter's default operator. Embalagem is matched
            // with Equal, so only the exact packaging Id matches. Descrição and EAN use Contains,
            // so typing 789 finds any EAN that holds those digits anywhere.
            gridPanel.AddFilter(() => entity.Produto, header: "Produto");
            gridPanel.AddFilter(() => entity.Id, OperatorEnum.Equal, "Embalagem");
            gridPanel.AddFilter(() => entity.Descricao, OperatorEnum.Contains, "Descrição");
            gridPanel.AddFilter(() => entity.Ean, OperatorEnum.Contains, "EAN");
            gridPanel.AddFilter(() => entity.ProdutoUnidade, header: "Unidade");
            gridPanel.AddFilter(() => entity.RegraTributaria, header: "Regra Trib.");
            gridPanel.AddFilter(() => entity.RegraTributariaModuloCalreLia, header: "Regra Trib. IM.");
            // This is a flag filter rather than a property lookup; the name
            // "FiltroSemRegraCalreLia" is passed explicitly so the endpoint can identify it by that
            // key.
            gridPanel.AddFilter(() => entity.FiltroSemRegraCalreLia, "Sem Regra IM.?", false, null, "FiltroSemRegraCalreLia", false, null, false, null, true);
            // This filters on the nested CalreLia rule Id through the module rule, so a packaging
            // without a module rule cannot match any value here.
            gridPanel.AddFilter(() => entity.RegraTributariaModuloCalreLia.CalreLiaRegraTributaria.Id, header: "Regra CalreLia");
            // These filters follow nested paths through Produto, so they narrow rows by the
            // product's classification rather than by the packaging itself.
            gridPanel.AddFilter(() => entity.Produto.Marca, header: "Marca");
            gridPanel.AddFilter(() => entity.Produto.Grupo, header: "Grupo");
            gridPanel.AddFilter(() => entity.Produto.SubGrupo, header: "SubGrupo");
            gridPanel.AddFilter(() => entity.Produto.Secao, header: "Seção");
            gridPanel.AddFilter(() => entity.Produto.Familia, header: "Família");
            gridPanel.AddFilter(() => entity.Produto.Linha, header: "Linha");
            gridPanel.AddFilter(() => entity.Produto.Modelo, header: "Modelo");
            gridPanel.AddFilter(() => entity.Produto.Cor, header: "Cor");
            gridPanel.AddFilter(() => entity.Produto.NCM, header: "NCM");
            // Both CST filters go through the product's own RegraTributaria. The CST columns in
            // the grid show the CalreLia module rule instead, so a row can match one of these
            // filters while showing a different CST value.
            gridPanel.AddFilter(() => entity.RegraTributaria.CstIcmsSaida, header: "CST ICMS");
            gridPanel.AddFilter(() => entity.RegraTributaria.CstPisSaida, header: "CST PIS/COFINS");
        }

        /// <summary>
        /// Any exception from column setup is caught and shown as an application error message
        /// instead of being passed up. Filter setup has no such handler.
        /// </summary>
        private void ucConsultaProdutos_PrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                SetupGridColumns(args);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Every setting goes on the panel carried by the event args, and all column lambdas point
        /// at one fresh entity instance.
        /// </summary>
        public static void SetupGridColumns(ConsultaEventArgs gridArgs)
        {
            CalreLiaConsultaProdutoEmbalagemVC entity = new CalreLiaConsultaProdutoEmbalagemVC();
            // Rows are ordered by packaging Id.
            gridArgs.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entity.Id);
            gridArgs.GridPanel.SearchConfig.EntityInstance = entity;
            // EntityInstance and EntityType come from the same instance, so the panel treats its
            // rows as CalreLiaConsultaProdutoEmbalagemVC.
            gridArgs.GridPanel.EntityType = entity.GetType();
            // With AutoLoad off, the store does not fetch when the grid is first rendered. Rows
            // appear only after a search is run.
            gridArgs.GridPanel.StorePrimary.AutoLoad = false;
            gridArgs.GridPanel.HasPagination = true;
            // Results are paged 100 at a time. For example, 250 matches fill three pages of 100,
            // 100 and 50.
            gridArgs.GridPanel.PageSize = 100;
            gridArgs.GridPanel.SetMultiSelection();
            gridArgs.GridPanel.SearchConfig.UseClientSideRenderer = true;
            // Rows are fetched from this relative REST route and rendered on the client instead of
            // the server.
            gridArgs.GridPanel.SearchConfig.RestUrl = "api/CalreLiaSaneamento/ConsultaProdutoEmbalagens";

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Embalagem",
                Width = 90
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.Produto.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Produto",
                Width = 60
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.Ean, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Ean",
                Width = 110
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.Descricao, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Descrição",
                Width = 300
            });

            // The column shows the unit's Sigla, while the matching filter works on the whole
            // ProdutoUnidade reference.
            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.ProdutoUnidade.Sigla, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "UN",
                Width = 40
            });

            // Regra is the product's own rule Id. Regra IM. and CalreLia show the module rule and
            // the CalreLia rule reached through it.
            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributaria.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Regra",
                Width = 50
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Regra IM.",
                Width = 70
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.CalreLiaRegraTributaria.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "CalreLia",
                Width = 70
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.Produto.NCM.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "NCM",
                Width = 70
            });

            // ExTipi uses TextRenderer, so its value is shown as plain text.
            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.Produto.ExTipi, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Width = 40,
                Header = "EX",
                Renderer = new TextRenderer()
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.Produto.Cest.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Width = 70,
                Header = "CEST"
            },null);

            // Only the CalreLia module columns are marked sortable.
            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.CstIcmsSaida.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = true,
                Header = "CST ICMS",
                Width = 70
            });

            // The rate columns read the module rule suggested by CalreLia, not the product's own
            // RegraTributaria.
            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.AliquotaIcmsSaida, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = true,
                Header = "ICMS(%)",
                Width = 80,
                Renderer = new DoubleRenderer()
            });

            // Each rate column uses DoubleRenderer, while each CST column shows the code's Id with
            // no renderer.
            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.AliquotaReducaoIcmsSaida, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = true,
                Header = "Red ICMS(%)",
                Width = 80,
                Renderer = new DoubleRenderer()
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.AliquotaIcmsStSaida, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = true,
                Header = "ICMS ST(%)",
                Width = 80,
                Renderer = new DoubleRenderer()
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.MvaSaida, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = true,
                Header = "MVA(%)",
                Width = 60,
                Renderer = new DoubleRenderer()
            });

            // PIS, COFINS and IPI each follow the same pattern as ICMS: a CST column, then its
            // rate column, both read from the module rule.
            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.CstPisSaida.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = true,
                Header = "CST PIS",
                Width = 80
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.AliquotaPisSaida, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = true,
                Header = "PIS(%)",
                Width = 70,
                Renderer = new DoubleRenderer()
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.CstCofinsSaida.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = true,
                Header = "CST COFINS",
                Width = 80
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.AliquotaCofinsSaida, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = true,
                Header = "COFINS(%)",
                Width = 70,
                Renderer = new DoubleRenderer()
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.CstIpiSaida.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = true,
                Header = "CST IPI",
                Width = 80
            });

            gridArgs.GridPanel.SearchConfig.AddColumn(() => entity.RegraTributariaModuloCalreLia.AliquotaIpiSaida, new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = true,
                Header = "IPI(%)",
                Width = 70,
                Renderer = new DoubleRenderer()
            });
        }

        #endregion

    }
}
