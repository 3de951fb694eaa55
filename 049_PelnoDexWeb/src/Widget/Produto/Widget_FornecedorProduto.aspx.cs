using System;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Widget.Produto;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Widget.Produto
{
    public partial class Widget_FornecedorProduto : Gui.Web.Pages.WPGenerica
    {
        #region Page
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // The locking grid view must be set in PreInit, before the grid control is created.
            UcGridPanel.SetLockingGridView(Context);
        }
        #endregion

        #region Events

        /// <summary>
        /// Event Load
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            GridPanel.PrepareGrid += GridConsultaPrepareGrid;
            // FillDataCustom is attached instead of a product pre-filter, so which rows load is
            // decided by the GridPanel_FillDataCustom handler.
            GridPanel.FillDataCustom += GridPanel_FillDataCustom;
            // The grid is built without pagination, so the paging toolbar would have nothing to
            // page.
            GridPanel.PagingToolbar.Visible = false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Método para preparar grid de consulta
        /// </summary>
        /// <param name="args"></param>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            //configuração da grid de consulta
            var entityInstance = new WidgetFornecedoresProdutoVC();
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            // All recent purchases load in one request; no paging is applied.
            args.GridPanel.HasPagination = false;
            ((System.Web.UI.WebControls.WebControl)args.GridPanel.RowSelecionModel).Enabled = false;

            //configura o método renderizar  
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                           () => entityInstance.DataLancamento,
                                           new ColumnMetaData { Fixed = true,Alignment=Alignment.Center, Header = "Data", Width = 100, Renderer = new DateRenderer() });

            // Shows the net unit price of each purchase, unlike the monthly pages that show a
            // monthly average.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                          () => entityInstance.ValorUnitarioLiquido,
                                          new ColumnMetaData { Fixed = true, Width = 80, Alignment = Alignment.Left, Header = "Pr. Un", Renderer = new DecimalFlexRenderer() });


            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Quantidade,
                                   new ColumnMetaData { Fixed = true, Width = 80, Alignment = Alignment.Left, Header = "Qtd", Renderer = new DecimalOrIntegerRenderer() });


            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.ValorTotalLiquido,
                                   new ColumnMetaData { Fixed = true, Width = 100, Alignment = Alignment.Left, Header = "Total", Renderer = new DecimalFlexRenderer() });


            // The supplier column uses the default renderer and alignment since it holds plain
            // text.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                          () => entityInstance.Fornecedor,
                                          new ColumnMetaData { Fixed = true, Width = 210, Header = "Fornecedor" });



        }
        #endregion
    }
}
