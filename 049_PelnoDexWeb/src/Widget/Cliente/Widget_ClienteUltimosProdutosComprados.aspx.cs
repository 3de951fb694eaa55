/*
 * Shows a small grid of the items most recently sold to one client by the logged-in company.
 * Page_Load runs on every request. It hooks the grid's PrepareGrid, FillDataCustom and
 * PrepareGridFilters events, hides the paging toolbar and hands the grid a hidden field for its
 * pre-filters. GridConsultaPrepareGrid declares VwWidgetClienteUltimasComprasVC as the entity and
 * defines four columns. GridPanel_FillDataCustom supplies the rows itself: it resolves the
 * encrypted client key to an Id, queries sale items newest first and copies each one into a
 * VwWidgetClienteUltimasComprasVC.
 */
using System;
using System.Collections.Generic;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data.Framework;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Widget.Cliente;
using PelnoDex.Domain.Entities.Operacao.Atendimento;

namespace PelnoDex.Web.Widget.Cliente
{
    public partial class Widget_ClienteUltimosProdutosComprados : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Both handlers are attached on every load, before the grid raises its events, so the
            // grid can call back into this page for its layout and rows.
            this.GridPanel.PrepareGrid += new ConsultaEventHandler(this.GridConsultaPrepareGrid);
            this.GridPanel.FillDataCustom += GridPanel_FillDataCustom;

            this.GridPanel.PagingToolbar.Visible = false;

            // The pre-filter added in gridProdutos_PrepareGridFilters is kept in this hidden
            // field.
            this.GridPanel.HiddenPreFilters = this.widGetGridPanelHiddenField;
            this.GridPanel.PrepareGridFilters += new Action(this.gridProdutos_PrepareGridFilters);
        }

        private void gridProdutos_PrepareGridFilters()
        {
            VwWidgetClienteUltimasComprasVC entityInstance = new VwWidgetClienteUltimasComprasVC();
            // Adds a pre-filter on the Empresa property set to the logged-in company's Id.
            this.GridPanel.AddPreFilter(() => entityInstance.Empresa, PageUtils.GetEmpresaLogada(this.Page).Id, true);
        }

        private List<IEntity> GridPanel_FillDataCustom()
        {
            // The client key comes encrypted in the query string; it is decrypted on each fill.
            string PrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);

            //carrega entidades
            List<VwWidgetClienteUltimasComprasVC> lstUltimosProdutos = new List<VwWidgetClienteUltimasComprasVC>();

            EmpresaVO EmpresaLogada = PageUtils.GetEmpresaLogada(this.Page);

            ClienteVW objCliente = new ClienteVW();

            // Loads only the Id of the client view; that Id is the value compared in the sale-item
            // criteria.
            objCliente = EntityUtils.GetEntityByCriteria<ClienteVW>(objCliente,
                                                       ExpressionList.New(() => objCliente.Id),
                                                       DetachedCriteria.NewFromKeys<ClienteVW>(objCliente, PrimaryKey));

            VendaItemVW vendaItem = new VendaItemVW();

            // Asks for five fields of each sale item, limited to items whose service record
            // belongs to this client and whose sale belongs to the logged-in company. The items
            // are sorted by sale date descending, and 5 is passed as the final argument.
            var lstVendaItemVW = EntityUtils.GetAll(vendaItem,
                                                            ExpressionList.New(() => vendaItem.ProdutoEmbalagem.Id,
                                                            () => vendaItem.ProdutoEmbalagem.Produto.Descricao,
                                                            () => vendaItem.ProdutoEmbalagem.Ean,
                                                            () => vendaItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                                                            () => vendaItem.PrecoVenda
                                                            ),
                                                            DetachedCriteria.New(() => vendaItem.Atendimento.Cliente.Id == objCliente.Id,
                                                                                    () => vendaItem.Venda.Empresa.Id == EmpresaLogada.Id),
                                                                                    Veltatec.Data.Framework.SqlCommand.OrderByDesc.New(() => vendaItem.Venda.Data), 5);

            foreach (VendaItemVW item in lstVendaItemVW)
            {
                VwWidgetClienteUltimasComprasVC produtos = new VwWidgetClienteUltimasComprasVC();

                // The packaging Id goes into Produto, which is the value the "Cód. Produto" column
                // displays.
                produtos.Produto = item.ProdutoEmbalagem.Id;
                produtos.Ean = item.ProdutoEmbalagem.Ean;
                produtos.PrecoVenda = item.PrecoVenda;
                produtos.Descricao = item.ProdutoEmbalagem.Produto.Descricao;

                lstUltimosProdutos.Add(produtos);
            }

            // The grid's custom fill expects IEntity items, so the typed list is copied into a
            // List<IEntity>.
            List<IEntity> lstEntities = new List<IEntity>(lstUltimosProdutos);

            return lstEntities;
        }

        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            // instancia a entidade e atribui ao listador
            VwWidgetClienteUltimasComprasVC entityInstance = new VwWidgetClienteUltimasComprasVC();

            // The entity instance and its runtime type tell the grid which class the columns below
            // refer to.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            // With AutoLoad the store requests data as soon as the grid renders, which triggers
            // FillDataCustom.
            args.GridPanel.StorePrimary.AutoLoad = true;

            //esconde barra de navegação
            args.GridPanel.HasPagination = false;

            // The grid is disabled, so it only displays the rows.
            args.GridPanel.Disabled = true;

            // preenche as colunas que irão aparecer no grid
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Produto,
                           new ColumnMetaData
                           {
                               Alignment = Ext.Net.Alignment.Center,
                               Header = "Cód. Produto",
                               Width = 40,
                               Renderer = new CustomTextRenderer { FontSize = 11, TextRenderer = new IntegerRenderer() }
                           });

            // Each AddColumn call binds a property of entityInstance to a column and sets its
            // header, alignment and renderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Descricao,
                new ColumnMetaData
                {
                    Alignment = Ext.Net.Alignment.Center,
                    Header = "Descrição",
                    Renderer = new CustomTextRenderer { TextRenderer = new TextRenderer() }
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Ean,
                new ColumnMetaData
                {
                    Alignment = Ext.Net.Alignment.Left,
                    Header = "Ean",
                    Renderer = new CustomTextRenderer { TextRenderer = new TextRenderer() }
                });


            // PrecoVenda is shown with a DoubleRenderer, while the code column above uses an
            // IntegerRenderer at font size 11.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.PrecoVenda,
                new ColumnMetaData
                {
                    Alignment = Ext.Net.Alignment.Left,
                    Header = "Preço Venda",
                    Renderer = new CustomTextRenderer { TextRenderer = new DoubleRenderer() }
                });

        }
    }
}
