/*
 * Sets up the search grid for AtendimentoSituacaoVO records. Page_Load points the grid at the
 * operation page used to add or edit a record, hooks two handlers onto events of the master's
 * CadastroConsulta, and reads the TabId query value. PrepareGridFiltersAfterXml registers the
 * filter fields. AfterPrepareGrid fixes the sort order, entity type, pagination, five columns and
 * the extra fields to load. Both handlers catch every exception and show its message instead of
 * letting it escape.
 */
namespace PelnoDex.Web.Cadastros.CRM
{
    using Veltatec.Data.Framework.SqlCommand;
    using PelnoDex.Domain.Entities.Cadastro.Atendimento;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Rendering;
    using System;

    public partial class FrmCad_AtendimentoSituacao : WPCadastro
    {
        /// <summary>
        /// Filled in Page_Load from the "TabId" query parameter. It is null when the request
        /// carries no such parameter.
        /// </summary>
        public string TabPanelId
        {
            get;
            set;
        }

        /// <summary>
        /// Runs in the PreInit stage, after the base class, so the locking grid setting is applied
        /// before Page_Load wires the grid handlers.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(base.Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            this.Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/CRM/FrmCad_AtendimentoSituacaoOperacao.aspx";
            // These subscriptions only connect the handlers. The master raises the events, so the
            // filter and column setup below run when CadastroConsulta fires them, not here.
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            this.Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;

            this.TabPanelId = this.Request.QueryString["TabId"];
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                AtendimentoSituacaoVO entity = new AtendimentoSituacaoVO();
                // InitFilters receives the same instance that the lambdas below capture, so each
                // AddFilter expression names a property of the entity the filters were initialised
                // with.
                this.Master.CadastroConsulta.GridPanel.InitFilters(entity);
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entity.Id, "Código");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entity.Descricao, "Descrição");
                this.Master.CadastroConsulta.GridPanel.AddFilter(()=>entity.IsTransformarVenda, "Transf. em Venda");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entity.IsInativo, "Inativo?");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Metodo quem dispara o evento de montar o grid.
        /// </summary>
        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                AtendimentoSituacaoVO entity = new AtendimentoSituacaoVO();
                this.Master.Master.Title = "Consulta de Pontos de Venda";
                // Results are ordered by Id. The fresh instance only supplies the property
                // expressions; its values are not used as data.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entity.Id);
                args.GridPanel.SearchConfig.EntityInstance = entity;
                args.GridPanel.EntityType = entity.GetType();
                args.GridPanel.HasPagination = true;
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Id, new ColumnMetaData() { Header = "Código", Width = 100 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Descricao, new ColumnMetaData() { Header = "Descrição", Width = 300 });
                // The cell value is unboxed as bool. True selects the first renderer (green
                // circle) and false selects the second (red circle), so a record with
                // IsTransformarVenda = true shows green.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.IsTransformarVenda,
                    new ColumnMetaData()
                    {
                        Sortable = false,
                        Header = "Transformar Venda",
                        Width = 120,
                        Fixed = true,
                        Renderer =
                            new ConditionalRenderer(
                                new ImageRenderer { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() },
                                new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() },
                                x => (bool)x
                            )
                    }
                );
                // The column is headed "Ativo" but bound to IsInativo, so the predicate negates
                // the value. For IsInativo = false, !false gives true and the cell shows green;
                // for IsInativo = true it shows red.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.IsInativo,
                    new ColumnMetaData()
                    {
                        Sortable = false,
                        Header = "Ativo",
                        Width = 50,
                        Fixed = true,
                        Renderer =
                            new ConditionalRenderer(
                                new ImageRenderer { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() },
                                new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() },
                                x => !(bool)x
                            )
                    }
                );

                // The expression selects the entity itself rather than one of its properties, and
                // SituacaoRenderer draws the cell for this column.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity,
                    new ColumnMetaData()
                    {
                        Sortable = false,
                        Header = "Situação",
                        Width = 150,
                        Fixed = true,
                        Renderer = new SituacaoRenderer()
                    }
                );

                //Algumas informações que estão na tela.
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entity.Descricao);
                // CorHex and CorFontHex are requested with each row even though no column is bound
                // to them.
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entity.CorHex);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entity.CorFontHex);

            }
            catch (Exception ex)
            {
                // Any failure while building the columns is shown to the user through
                // ShowApplicationError and is not rethrown.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Hides Page.Master with a typed view. The cast throws InvalidCastException if the page
        /// runs under a master that is not a WMCadastro.
        /// </summary>
        public new WMCadastro Master
        {
            get
            {
                return (WMCadastro)base.Master;
            }
        }
    }
}
