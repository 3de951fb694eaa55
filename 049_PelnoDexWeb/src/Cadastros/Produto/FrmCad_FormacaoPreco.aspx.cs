/*
 * Serves the price-formation listing screen: a query grid of price-formation records, each
 * identified by a price table id plus a product packaging id. Page load and init hook the grid's
 * setup events and build its action menu. The click handlers read the selected row's key pair and
 * either delete the record or open the operation or history page in a new tab. PrepareGridFilters
 * and PrepareGrid run when the grid asks for them, defining the filters, columns, sort order and
 * paging. All handlers share GridConsulta and go through the typed Master property.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Linq.Expressions;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Cadastros.Produto
{
    public partial class FrmCad_FormacaoPreco : WPCadastro
    {
        /// <summary>
        /// Runs the base page load first, then points the grid at the outer master page (the master
        /// of this page's master) and subscribes the two preparation callbacks that define filters
        /// and columns.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            //Eventos do grid principal da tela
            GridConsulta.Master = (System.Web.UI.MasterPage)this.Master.Master;
            GridConsulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(GridConsultaPrepareGrid);
            GridConsulta.PrepareGridFilters += new Action(GridConsultaPrepareGridFilters);
            // Passes the page's hidden pre-filter control to the grid panel, so any pre-filters it
            // holds reach the grid's queries.
            GridConsulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
        }

        /// <summary>
        /// Builds the grid's action menu during init, after the base init, so the menu items and
        /// their direct-event handlers exist before postbacks are processed.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The logged-in user is read here only to check the history preference further down.
            var usuario = PageUtils.GetUsuarioLogado(this.Page);

            PMenuItem menuIncluir = new PMenuItem();
            menuIncluir.ID = "menuIncluir";
            menuIncluir.Text = "Incluir";
            menuIncluir.IconCls = "css-class-btnIncluir";
            menuIncluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuIncluir_Click);
            GridConsulta.AddMenuItemAcoes(menuIncluir);

            PMenuItem menuEditar = new PMenuItem();
            menuEditar.ID = "menuEditar";
            menuEditar.Text = "Editar";
            menuEditar.IconCls = "css-class-btnEditar";
            menuEditar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEditar_Click);
            GridConsulta.AddMenuItemAcoes(menuEditar);

            PMenuItem menuDetalhar = new PMenuItem();
            menuDetalhar.ID = "menuDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDetalhar_Click);
            GridConsulta.AddMenuItemAcoes(menuDetalhar);

            PMenuItem menuExcluir = new PMenuItem();
            menuExcluir.ID = "menuExcluir";
            menuExcluir.Text = "Excluir";
            menuExcluir.IconCls = "css-class-btnExcluir";
            menuExcluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuExcluir_Click);
            // The client asks the user to confirm before the delete event is posted, so the server
            // handler only runs on a confirmed click.
            menuExcluir.DirectEvents.Click.Confirmation.ConfirmRequest = true;
            menuExcluir.DirectEvents.Click.Confirmation.Title = "Confirmação";
            menuExcluir.DirectEvents.Click.Confirmation.Message = "Deseja realmente excluir esta formação de preço?";
            GridConsulta.AddMenuItemAcoes(menuExcluir);

            //Menu Histórico
            bool HistoricoFormacaoPreco = PreferenciaUsuarioEstoqueBusiness.IsDetalharHistoricoFormacaoPreco(PageUtils.GetEmpresaLogada(Page), usuario);
            // The history action is added only when the user's stock preference for the logged
            // company enables it, so menuHistorico_Click is only reachable in that case.
            if (HistoricoFormacaoPreco)
            {
                PMenuItem menuHistorico = new PMenuItem();
                menuHistorico.ID = "menuHistorico";
                menuHistorico.Text = "Histórico";
                menuHistorico.IconCls = "css-class-icon-clock";
                menuHistorico.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuHistorico_Click);
                GridConsulta.AddMenuItemAcoes(menuHistorico);
            }
        }
        
        /// <summary>
        /// Deletes the selected record. Zero or several selected rows produce a warning and no
        /// change. Any exception from selection, delete or reload is shown to the user instead of
        /// propagating.
        /// </summary>
        private void menuExcluir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (GridConsulta.GetSelectedCount != 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                //Obtem uma row para deletar
                var entityInstance = new FormacaoPrecoVO();
                // Only the two key properties are requested from the selected row, which is enough
                // to identify the record for the delete.
                var entity = GridConsulta.GetSelectedEntity<FormacaoPrecoVO>(ExpressionList.New(() => entityInstance.TabelaPreco.Id, () => entityInstance.ProdutoEmbalagem.Id));
                EntityUtils.DeleteSingleOperation(entity);

                // Reloads the grid so the deleted row disappears from the list.
                GridConsulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Opens the operation page in include mode. No selection is needed, and unlike edit and
        /// detail the tab id is the fixed text "inclusao".
        /// </summary>
        private void menuIncluir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The operation mode travels as the integer value of the enum, formatted as a
                // string.
                QueryStringArray queryStrings = QueryStringArray.New(QueryString.New("OperacaoTipo", FormaterUtils.FormatInteger(OperacaoTipoEnum.Incluir)));
                String url = queryStrings.Url("~/Cadastros/Produto/FrmCad_FormacaoPrecoOperacao.aspx", false);
                ControlUtils.ShowTabCadOperacao(this.GridConsulta.TabPanel.ClientID, "inclusao", "Incluir", Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Opens the operation page in edit mode for exactly one selected row, passing the record's
        /// primary key encrypted in the query string.
        /// </summary>
        private void menuEditar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (GridConsulta.GetSelectedCount != 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
            
                var entityInstance = new FormacaoPrecoVO();
                var entity = GridConsulta.GetSelectedEntity<FormacaoPrecoVO>(ExpressionList.New(() => entityInstance.TabelaPreco.Id, () => entityInstance.ProdutoEmbalagem.Id));

                QueryStringArray queryStrings = QueryStringArray.New(
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(entity.PrimaryKey)),
                    QueryString.New("OperacaoTipo", FormaterUtils.FormatInteger(OperacaoTipoEnum.Editar))
                );
                String url = queryStrings.Url("~/Cadastros/Produto/FrmCad_FormacaoPrecoOperacao.aspx", false);
                // The tab id appends the primary key, so each record gets its own id. The title
                // shows both ids, e.g. table 3 and packaging 1502 give "Editar - 3 - 1502".
                ControlUtils.ShowTabCadOperacao(this.GridConsulta.TabPanel.ClientID, "editar" + entity.PrimaryKey, string.Format("Editar - {0:0} - {1:0}", entity.TabelaPreco.Id, entity.ProdutoEmbalagem.Id), Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Same flow as editing, but it sends the detail mode and uses "detalhar" as the tab id
        /// prefix, so the operation page opens read-only for the chosen record.
        /// </summary>
        private void menuDetalhar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (GridConsulta.GetSelectedCount != 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                
                var entityInstance = new FormacaoPrecoVO();
                var entity = GridConsulta.GetSelectedEntity<FormacaoPrecoVO>(ExpressionList.New(() => entityInstance.TabelaPreco.Id, () => entityInstance.ProdutoEmbalagem.Id));

                QueryStringArray queryStrings = QueryStringArray.New(
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(entity.PrimaryKey)),
                    QueryString.New("OperacaoTipo", FormaterUtils.FormatInteger(OperacaoTipoEnum.Detalhar))
                );
                String url = queryStrings.Url("~/Cadastros/Produto/FrmCad_FormacaoPrecoOperacao.aspx", false);
                // Example title for table 3 and packaging 1502: "Detalhar - 3 - 1502".
                ControlUtils.ShowTabCadOperacao(this.GridConsulta.TabPanel.ClientID, "detalhar" + entity.PrimaryKey, string.Format("Detalhar - {0:0} - {1:0}", entity.TabelaPreco.Id, entity.ProdutoEmbalagem.Id), Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Opens the history page for exactly one selected row. The page is looked up in the
        /// repository by its virtual path rather than built from a literal URL.
        /// </summary>
        private void menuHistorico_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (GridConsulta.GetSelectedCount != 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // Buscando pelo grid
                var entityInstance = new FormacaoPrecoVO();
                var entity = GridConsulta.GetSelectedEntity<FormacaoPrecoVO>(ExpressionList.New(() => entityInstance.TabelaPreco.Id, () => entityInstance.ProdutoEmbalagem.Id, () => entityInstance.ProdutoEmbalagem.Descricao));

                // Throws if the history page path is not registered in Core.Repository.Paginas.
                // The catch below then shows the message.
                PageVO page = Core.Repository.Paginas[@"~/Cadastros/Produto/FrmCad_FormacaoPrecoHistorico.aspx"];
                QueryStringArray queryStrings = QueryStringArray.New(
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(entity.PrimaryKey)),
                    QueryString.New(QUERY_STRING_PAGE_ID, FormaterUtils.FormatInteger(page.Id))
                );
                // The URL comes from the registered page, and its id is sent under
                // QUERY_STRING_PAGE_ID next to the encrypted key.
                String url = queryStrings.Url(page.Url, false);
                // The tab title carries only the packaging id, e.g. "Histórico - 1502", while the
                // tab id uses the full primary key.
                ControlUtils.ShowTabCadOperacao(this.GridConsulta.TabPanel.ClientID, "historico" + entity.PrimaryKey, string.Format("Histórico - {0:0}", entity.ProdutoEmbalagem.Id), Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Declares the grid's filters against a fresh entity instance. The property paths in the
        /// lambdas tell the grid which field each filter targets.
        /// </summary>
        private void GridConsultaPrepareGridFilters()
        {
            var entityInstance = new FormacaoPrecoVO();
            this.GridConsulta.GridPanel.InitFilters(entityInstance, false, false, false);

            // Price table and product are entity references, added without an explicit operator.
            // The packaging id uses equality, while product description and EAN match by Contains,
            // so partial text finds rows.
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.TabelaPreco, "Tabela", true);

            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Id, OperatorEnum.Equal, "Embalagem", true);
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto, "Produto", true);
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Descricao, OperatorEnum.Contains, "Descrição", true);
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Ean, OperatorEnum.Contains, "EAN", true);

            // Product classification fields (brand, group, subgroup, section, family, line) go in
            // through AddFilterExtra rather than AddFilter.
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Marca, "Marca");
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Grupo, "Grupo");
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.SubGrupo, "SubGrupo");
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Secao, "Seção");
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Familia, "Família");
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Linha, "Linha");
        }
        /// <summary>
        /// Defines the query grid: sort order, paging, the visible columns with header, width and
        /// renderer, and the entity type the grid loads.
        /// </summary>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new FormacaoPrecoVO();
            // Sorts by packaging id in descending order, so higher packaging ids are listed first.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.ProdutoEmbalagem.Id);
            args.GridPanel.HasPagination = true;
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TabelaPreco.Id, new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Header = "Tabela", Width = 10, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Id, new ColumnMetaData { Header = "Produto", Width = 10, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Header = "Embalagem", Width = 10, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Ean, new ColumnMetaData { Header = "EAN", Width = 12 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData { Header = "Descrição", Width = 45 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData { Header = "Unidade", Width = 10 });
            // The price pattern always shows two decimals and up to eight more when present: 12.5
            // renders as 12.50 and 12.123456 keeps all six digits.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoVenda, new ColumnMetaData { Header = "Preço", Width = 10, Renderer = new DecimalFlexRenderer("###,###,###,###,##0.00########"), Alignment = Ext.Net.Alignment.Left });

            // Both descriptions are added as extra expressions besides the columns; the product
            // description has no column of its own.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Descricao);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.Descricao);

            // The search config gets the same instance the column and filter lambdas were built
            // on, and the grid panel gets its runtime type.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
        }

        /// <summary>
        /// Acessa e retorna a master da tela.
        /// </summary>
        /// <returns>Master da tela.</returns>
        public new WMGenericBase Master
        {
            // Casts the base master page to WMGenericBase. A master page of any other type makes
            // this getter, and so Page_Load, throw InvalidCastException.
            get
            {
                return (WMGenericBase)base.Master;
            }
        }
    }
}
