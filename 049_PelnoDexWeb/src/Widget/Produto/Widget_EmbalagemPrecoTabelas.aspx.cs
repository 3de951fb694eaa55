/*
 * Lists a packaging's prices in each price table as a grid. Page_Load wires two grid callbacks.
 * The first sets FormacaoPrecoVO as the entity and adds columns for the table, cost price and sale
 * price. The second runs only when the page is not posting back, and narrows the rows to the
 * packaging whose encrypted key is in the PrimaryKey query string. Paging is switched off on the
 * toolbar and in the grid settings, and the grid is disabled, so every matching row shows at once
 * for viewing.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Widget.Produto;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Data.SqlBuilder.Query;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Web.Widget.Produto
{
    public partial class Widget_EmbalagemPrecoTabelas : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // The subscriptions are made on every load, postbacks included, because event handlers
            // attached to controls do not persist between requests.
            GridPanel.PrepareGrid += new ConsultaEventHandler(GridConsultaPrepareGrid);
            GridPanel.PrepareGridFiltersNotPostBack += new System.Action(GridConsulta_PrepareGridFiltersNotPostBack);
            // Hands the page's hidden field to the grid together with the pre-filter that is added
            // in GridConsulta_PrepareGridFiltersNotPostBack.
            GridPanel.HiddenPreFilters = HiddenPreFilters;
            GridPanel.PagingToolbar.Visible = false;
        }
        private void GridConsulta_PrepareGridFiltersNotPostBack()
        {
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            string embalagem = Veltatec.Base.Utils.EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            // Fetches only the Id of the packaging that matches the decrypted key. That id becomes
            // the filter value for FormacaoPrecoVO.ProdutoEmbalagem.Id.
            produtoEmbalagem = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(produtoEmbalagem, ExpressionList.New(() => produtoEmbalagem.Id), DetachedCriteria.NewFromKeys<ProdutoEmbalagemVO>(produtoEmbalagem, embalagem));
            var instance = new FormacaoPrecoVO();

            // Here instance carries no data. It only gives the expression a target, so the filter
            // can name the ProdutoEmbalagem.Id property path.
            GridPanel.AddPreFilter(() => instance.ProdutoEmbalagem.Id, produtoEmbalagem.Id, true);
        }
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            // This empty instance sets the grid's entity type. It also serves as the target of the
            // column expressions below, which name the properties each column binds to.
            var instance = new FormacaoPrecoVO();

            args.GridPanel.SearchConfig.EntityInstance = instance;
            args.GridPanel.EntityType = instance.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.Disabled = true;

            // TabelaPreco.Id is shown as an integer. The two price columns use DoubleRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.TabelaPreco.Id,
                new ColumnMetaData { Alignment = Ext.Net.Alignment.Center, Header = "Tabela", Width = 30, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.PrecoCusto,
                new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Header = "Pr. Custo", Width = 50, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.PrecoVenda,
                new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Header = "Preço", Width = 50, Renderer = new DoubleRenderer() });

        }
    }
}
