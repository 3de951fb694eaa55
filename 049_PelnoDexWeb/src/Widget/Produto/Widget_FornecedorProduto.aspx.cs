/*
 * Lists, in a widget grid, supplier invoice items for one product packaging of the logged-in
 * company. Page_Load attaches two callbacks to GridPanel. GridConsultaPrepareGrid sets the entity
 * type, turns paging and row selection off and defines five columns. GridPanel_FillDataCustom
 * supplies the rows. The packaging key arrives encrypted in the PrimaryKey query string. Each
 * matching invoice item is flattened into a WidgetFornecedoresProdutoVC, whose properties are the
 * ones the columns are bound to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.UI.Utils;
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
            // Runs after the base pre-init, so the base page setup is done first, and before
            // Page_Load attaches the grid handlers.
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
            // The handlers are attached again on every request because ASP.NET builds a new page
            // object, with no event subscriptions, for each one.
            GridPanel.PrepareGrid += GridConsultaPrepareGrid;
            GridPanel.FillDataCustom += GridPanel_FillDataCustom;
            // Paging is turned off both here and through HasPagination, so the rows from the
            // custom fill are shown as one list.
            GridPanel.PagingToolbar.Visible = false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// The last purchases of the package (the key comes encrypted in the PrimaryKey query
        /// string): the company's supplier invoice items, newest first, cancelled invoices left out.
        /// </summary>
        private IList<IEntity> GridPanel_FillDataCustom()
        {
            // The VO only turns the decrypted key into an Id for the criteria below; no other
            // field of it is set.
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            produtoEmbalagem.SetPrimaryKey(EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]));
            // Filtering by the logged-in company means the same packaging shows different
            // purchases depending on which company is active.
            var empresa = PageUtils.GetEmpresaLogada(this.Page);

            var item = new NotaFiscalFornecedorItemVO();
            // Only the listed fields are requested, including the launch date and the emitter's
            // name reached through the invoice relation. The criteria keep items of this
            // packaging, from invoices of this company whose state is not Cancelada. The results
            // are ordered by launch date, newest first, and 5 is passed as the final argument.
            var itens = Veltatec.Data.Utils.EntityUtils.GetAll(item, ExpressionList.New(() => item.Quantidade,
                                                                                        () => item.ValorUnitarioLiquido,
                                                                                        () => item.ValorTotalLiquido,
                                                                                        () => item.NotaFiscalFornecedor.DataLancamento,
                                                                                        () => item.NotaFiscalFornecedor.EmitentePessoa.NomeRazao),
                DetachedCriteria.New(() => item.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                                     () => item.NotaFiscalFornecedor.Empresa.Id == empresa.Id,
                                     () => item.NotaFiscalFornecedor.Estado != NotaFiscalFornecedorEstado.Cancelada),
                OrderByDesc.New(() => item.NotaFiscalFornecedor.DataLancamento), 5);

            // Each item is copied into the widget class so the columns bind to flat properties,
            // and the cast to IEntity matches the callback's return type. The null-conditional
            // leaves Fornecedor null for an invoice without an emitter person.
            // NotaFiscalFornecedor itself is read without a check, so it must be loaded for every
            // item.
            return itens.Select(x => (IEntity)new WidgetFornecedoresProdutoVC
            {
                DataLancamento = x.NotaFiscalFornecedor.DataLancamento,
                Quantidade = x.Quantidade,
                Fornecedor = x.NotaFiscalFornecedor.EmitentePessoa?.NomeRazao,
                ValorUnitarioLiquido = x.ValorUnitarioLiquido,
                ValorTotalLiquido = x.ValorTotalLiquido
            }).ToList();
        }

        /// <summary>
        /// Método para preparar grid de consulta
        /// </summary>
        /// <param name="args"></param>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            //configuração da grid de consulta
            var entityInstance = new WidgetFornecedoresProdutoVC();
            // The blank instance gives the grid its entity type and is captured by the column
            // lambdas, which name properties rather than supply values.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // AutoLoad makes the store load when the grid starts, without waiting for a search
            // action.
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Pagination is off to match the hidden toolbar. The following line disables row
            // selection by casting the selection model to WebControl, which throws
            // InvalidCastException if the model is not one.
            args.GridPanel.HasPagination = false;
            ((System.Web.UI.WebControls.WebControl)args.GridPanel.RowSelecionModel).Enabled = false;

            //configura o método renderizar  
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                           () => entityInstance.DataLancamento,
                                           new ColumnMetaData { Fixed = true,Alignment=Alignment.Center, Header = "Data", Width = 100, Renderer = new DateRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                          () => entityInstance.ValorUnitarioLiquido,
                                          new ColumnMetaData { Fixed = true, Width = 80, Alignment = Alignment.Left, Header = "Pr. Un", Renderer = new DecimalFlexRenderer() });


            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Quantidade,
                                   new ColumnMetaData { Fixed = true, Width = 80, Alignment = Alignment.Left, Header = "Qtd", Renderer = new DecimalOrIntegerRenderer() });


            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.ValorTotalLiquido,
                                   new ColumnMetaData { Fixed = true, Width = 100, Alignment = Alignment.Left, Header = "Total", Renderer = new DecimalFlexRenderer() });


            // The supplier column has no renderer, so the name shows as plain text. At 210 it is
            // the widest of the five columns; the others are 100, 80, 80 and 100.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                          () => entityInstance.Fornecedor,
                                          new ColumnMetaData { Fixed = true, Width = 210, Header = "Fornecedor" });



        }
        #endregion
    }
}
