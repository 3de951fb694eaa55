/*
 * Shows a product packaging's monthly history, read from the ProdutoHistoricoNfFornecedorMensalVW
 * view, in an unpaged grid. Page_Load wires two grid callbacks. GridConsultaPrepareGrid sets the
 * view type, a descending year-then-month order and five columns. GridPanelOnPrepareGridFilters
 * adds a prefilter on the packaging code taken from the encrypted PrimaryKey query string. No
 * custom fill callback is attached, so the rows are whatever the grid loads from the view under
 * that prefilter.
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
    public partial class Widget_ProdutoHistoricoNfFornecedorMensal : Gui.Web.Pages.WPGenerica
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

            // The subscriptions are made on every request, since each request gets a new page
            // object.
            GridPanel.PrepareGrid += GridConsultaPrepareGrid;
            GridPanel.PrepareGridFilters += GridPanelOnPrepareGridFilters;
            // Gives the grid the page's HiddenPreFilters field, declared in the designer part, to
            // go with the prefilters added in GridPanelOnPrepareGridFilters.
            GridPanel.HiddenPreFilters = HiddenPreFilters;
            GridPanel.PagingToolbar.Visible = false;
        }
        #endregion


        #region Methods


        private void GridPanelOnPrepareGridFilters()
        {
            // The decrypted key is loaded into a ProdutoEmbalagemVO below only so that its Id can
            // be read back for the filter.
            var codigo = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            var empresa = PageUtils.GetEmpresaVWLogada(Page);

            var entityInstance = new ProdutoHistoricoNfFornecedorMensalVW();

            var produtosfilter = new ProdutoEmbalagemVO();
            produtosfilter.SetPrimaryKey(codigo);

            // Limits the view to rows whose CodigoProdutoEmbalagem equals that Id. Without it, the
            // query would not be narrowed to the requested packaging.
            GridPanel.AddPreFilter(() => entityInstance.CodigoProdutoEmbalagem, produtosfilter.Id , true);
        }

        /// <summary>
        /// Método de preparação da Grid de Consulta
        /// </summary>
        /// <param name="args"></param>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            //Instancia a view e configura a grid 
            var entityInstance = new ProdutoHistoricoNfFornecedorMensalVW();
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            // Year and month both sort descending, so the latest month comes first. For example,
            // year 2 month 1 is listed before year 1 month 12, and within a year month 12 precedes
            // month 11.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(
                () => entityInstance.Ano,
                () => entityInstance.Mes
            );



            // Year and month share IntegerRenderer and width 60. The average unit value and the
            // total are 185 wide, and quantity is 80.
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
