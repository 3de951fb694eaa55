/*
 * Shows the latest sales of one packaging item in a grid without paging: client code and name,
 * unit price, invoice number and sale date. OnPreInit sets the locking grid view before the page
 * is built. Page_Load wires the grid panel events: PrepareGrid defines the columns, FillDataCustom
 * supplies the rows, and PrepareGridFilters adds a company pre-filter. FillDataCustom decrypts the
 * packaging key from the PrimaryKey query string and queries VendaItemVW for that packaging and
 * the logged-in company, newest sale first. It then maps each item into a
 * WidgetEmbalagemUltimosClientesCompraVC row.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Widget.Produto;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Widget.Produto
{
    public partial class Widget_EmbalagemUltimosClientesCompra : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // This runs in PreInit, before Page_Load wires the grid, so the locking view is
            // already set on the context when the panel is configured.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            this.GridPanel.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.GridConsultaPrepareGrid);
            // The grid takes its rows from this delegate, so the query in GridPanel_FillDataCustom
            // decides what is shown.
            this.GridPanel.FillDataCustom += new Func<System.Collections.Generic.IList<Veltatec.Domain.Contracts.Contracts.IEntity>>(GridPanel_FillDataCustom);
            this.GridPanel.PagingToolbar.Visible = false;
            this.GridPanel.HiddenPreFilters = HiddenPreFilters;
            this.GridPanel.PrepareGridFilters += new Action(this.gridProdutos_PrepareGridFilters);

        }

        private void gridProdutos_PrepareGridFilters()
        {
            WidgetEmbalagemUltimosClientesCompraVC widget = new WidgetEmbalagemUltimosClientesCompraVC();
            // Adds a pre-filter on Empresa; FillDataCustom also filters on the logged company
            // itself.
            GridPanel.AddPreFilter(ExpressionUtils.GetPropertyFromExpression(() => widget.Empresa), PageUtils.GetEmpresaLogada(this.Page).Id, true);
        }

        private List<IEntity> GridPanel_FillDataCustom()
        {
            // The PrimaryKey query parameter is decrypted to a string key for the packaging.
            string Id = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(this.Page);
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            // Only the Id column is loaded, because the packaging is used just for its Id in the
            // sales criteria below.
            produtoEmbalagem = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(produtoEmbalagem, ExpressionList.New(() => produtoEmbalagem.Id),
                                                                                        DetachedCriteria.NewFromKeys(produtoEmbalagem, Id));
            List<WidgetEmbalagemUltimosClientesCompraVC> lstCliente = new List<WidgetEmbalagemUltimosClientesCompraVC>();
            VendaItemVW vendaItem = new VendaItemVW();
            // Fetches only the listed columns. Rows must match the packaging and company, and rows
            // whose client Id is 1 are left out. They are ordered by sale date descending, and 5
            // is passed as the row count.
            var list = Veltatec.Data.Utils.EntityUtils.GetAll(vendaItem, ExpressionList.New(() => vendaItem.Quantidade,
                                                                                          () => vendaItem.Venda.Data,
                                                                                          () => vendaItem.Atendimento.Cliente.Pessoa.NomeRazao,
                                                                                          () => vendaItem.Atendimento.Cliente.Id,
                                                                                          () => vendaItem.Venda.NotaFiscalPropria.Numero,
                                                                                          () => vendaItem.ValorTotalLiquido), DetachedCriteria.New(() => vendaItem.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                                                                                                                                                    () => vendaItem.Venda.Empresa.Id == empresa.Id,
                                                                                                                                                    () => vendaItem.Atendimento.Cliente.Id != 1), OrderByDesc.New(() => vendaItem.Venda.Data), 5);

            foreach (var item in list)
            {
                // Null entries in the result are skipped, so the grid may show fewer rows than
                // were returned.
                if (item != null)
                {
                    // A sale without its own invoice shows "---" instead of a number.
                    string nota = item.Venda.NotaFiscalPropria == null ? "---" : FormaterUtils.FormatString(item.Venda.NotaFiscalPropria.Numero);
                    WidgetEmbalagemUltimosClientesCompraVC itemDoNovoTipo = new WidgetEmbalagemUltimosClientesCompraVC();

                    // Codigo holds the client Id converted to an integer, shown under the first
                    // "Cliente" header.
                    itemDoNovoTipo.Codigo = ConvertibleUtils.ToInteger(item.Atendimento.Cliente.Id);
                    itemDoNovoTipo.Descricao = item.Atendimento.Cliente.Pessoa.NomeRazao;
                    itemDoNovoTipo.Numero = nota;
                    // The unit price comes from the net line total divided by quantity, for
                    // example 150 over 3 units gives 50.
                    itemDoNovoTipo.ValorUnitarioLiquido = ConvertibleUtils.ToDecimal((item.ValorTotalLiquido) / item.Quantidade);
                    itemDoNovoTipo.DataEmissao = item.Venda.Data;
                    lstCliente.Add(itemDoNovoTipo);
                }
            }
            // The rows are copied into a List<IEntity> because the delegate's return type is a
            // list of IEntity and List<T> is not covariant.
            List<IEntity> entityList = new List<IEntity>(lstCliente);
            return entityList;

        }

        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            WidgetEmbalagemUltimosClientesCompraVC widget = new WidgetEmbalagemUltimosClientesCompraVC();
            args.GridPanel.SearchConfig.EntityInstance = widget;
            args.GridPanel.EntityType = widget.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Pagination is off, matching the hidden paging toolbar set in Page_Load.
            args.GridPanel.HasPagination = false;

            // Two columns both use the header "Cliente": this one shows the client Id and the last
            // one shows the name.
            args.GridPanel.SearchConfig.AddColumn(() => widget.Codigo, new ColumnMetaData
            {
                Alignment = Alignment.Right,
                Header = "Cliente",
                Width = 100,
                Renderer = new Web.UI.Rendering.CustomTextRenderer { TextRenderer = new Web.UI.Rendering.IntegerRenderer() }
            });

            // DoubleRenderer formats the decimal unit price.
            args.GridPanel.SearchConfig.AddColumn(() => widget.ValorUnitarioLiquido, new ColumnMetaData
            {
                Alignment = Alignment.Right,
                Header = "Valor Un",
                Width = 100,
                Renderer = new Web.UI.Rendering.CustomTextRenderer { FontSize = 11M, TextRenderer = new Web.UI.Rendering.DoubleRenderer() }
            });

            args.GridPanel.SearchConfig.AddColumn(() => widget.Numero, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Numero",
                Width = 100,
                Renderer = new Web.UI.Rendering.CustomTextRenderer { TextRenderer = new Web.UI.Rendering.TextRenderer() }
            });

            args.GridPanel.SearchConfig.AddColumn(() => widget.DataEmissao, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Emissão",
                Width = 100,
                Renderer = new Web.UI.Rendering.CustomTextRenderer { TextRenderer = new Web.UI.Rendering.DateRenderer() }
            });

            // This column shows the client's NomeRazao copied into Descricao by FillDataCustom.
            args.GridPanel.SearchConfig.AddColumn(() => widget.Descricao, new ColumnMetaData
            {
                Alignment = Alignment.Right,
                Header = "Cliente",
                Width = 200,
                Renderer = new Web.UI.Rendering.CustomTextRenderer { TextRenderer = new Web.UI.Rendering.TextRenderer() }
            });
        }


    }
}
