/*
 * Shows a product packaging's monthly history, read from the WidgetProdutoHistoricoVendasMensalVW
 * view, in a grid without paging. Page_Load subscribes two callbacks. GridConsultaPrepareGrid
 * fixes the view type, a year-then-month descending order and five columns.
 * GridPanelOnPrepareGridFilters restricts the view to the packaging whose encrypted key comes in
 * the PrimaryKey query string. No fill callback is attached, so the grid's rows come from its own
 * load of the view under that prefilter.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Widget.Produto;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Linq.Expressions;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Widget.Produto
{
    public partial class Widget_ProdutoHistoricoVendasMensal : Gui.Web.Pages.WPGenerica
    {
        #region Page
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }
        #endregion

        #region Events

       
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // These subscriptions must be renewed on every request because each request creates a
            // new page instance.
            GridPanel.PrepareGrid += GridConsultaPrepareGrid;
            GridPanel.PrepareGridFilters += GridPanelOnPrepareGridFilters;
            // Passes the designer-declared HiddenPreFilters field to the grid, next to the
            // prefilter added by GridPanelOnPrepareGridFilters.
            GridPanel.HiddenPreFilters = HiddenPreFilters;
            GridPanel.PagingToolbar.Visible = false;
        }
        #endregion


        #region Methods


        private void GridPanelOnPrepareGridFilters()
        {
            // The key is decrypted and then set on a ProdutoEmbalagemVO only to obtain the Id
            // compared below.
            var codigo = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            var empresa = PageUtils.GetEmpresaVWLogada(Page);

            var entityInstance = new WidgetProdutoHistoricoVendasMensalVW();

            var produtosfilter = new ProdutoEmbalagemVO();
            produtosfilter.SetPrimaryKey(codigo);

            // Keeps only rows whose CodigoProdutoEmbalagem matches that Id. Without this call, the
            // grid's query would not be limited to the requested packaging.
            GridPanel.AddPreFilter(() => entityInstance.CodigoProdutoEmbalagem, produtosfilter.Id , true);
        }

        /// <summary>
        /// Método de preparação da Grid de Consulta
        /// </summary>
        /// <param name="args"></param>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            //Instancia a view e configura a grid 
            var entityInstance = new WidgetProdutoHistoricoVendasMensalVW();
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            // The descending order on year, then month, puts the newest month on top. For example,
            // year 3 month 2 precedes year 3 month 1, which precedes year 2 month 12.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(
                () => entityInstance.Ano,
                () => entityInstance.Mes
            );



            // Both period columns use IntegerRenderer at width 60. The average unit value and
            // total columns are 185 wide, and quantity is 80.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Ano,
                                   new ColumnMetaData { Fixed = true,Alignment=Alignment.Left, Header = "Ano", Width = 60, Renderer = new IntegerRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Mes,
                                   new ColumnMetaData { Fixed = true, Alignment = Alignment.Left, Width=60, Header = "Mês", Renderer = new IntegerRenderer() });
          

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.ValorUnitarioMedio,
                                   new ColumnMetaData { Fixed = true, Width=185,Alignment = Alignment.Left, Header = "Vlr. Unit. Médio", Renderer = new DecimalFlexRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                          () => entityInstance.Quantidade,
                                          new ColumnMetaData { Fixed = true, Width = 80, Alignment = Alignment.Left, Header = "Qtd", Renderer = new DecimalOrIntegerRenderer() });


            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.ValorTotalLiquido,
                                   new ColumnMetaData { Fixed = true, Width = 185, Alignment = Alignment.Left, Header = "Total", Renderer = new DecimalFlexRenderer() });

        }

       
        #endregion

      
    }
}
