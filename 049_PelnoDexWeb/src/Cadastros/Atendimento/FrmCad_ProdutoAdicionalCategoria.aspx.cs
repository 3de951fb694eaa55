/*
 * Search page for product add-on categories, with an optional Duplicar action. OnInit adds a
 * Duplicar item to the actions menu only when the user preference for the logged company and user
 * allows it. Clicking the item asks a yes/no confirmation, and menuDuplicar_Click then receives
 * the answer. That method duplicates the category selected in the grid inside one transaction and
 * reloads the grid. Page_Load and the two grid handlers set the edit-page URL, filters, ordering,
 * paging and columns, each built against a fresh ProdutoAdicionalCategoriaVO.
 */
namespace PelnoDex.Web.Cadastros.Atendimento
{
    using PelnoDex.Web.UI.Utils;
using System;
    using System.Linq.Expressions;
    using Business.Cadastros.Produto;
    using Business.Preferencias.Usuario.Cadastro;
    using Domain.Entities.Cadastro.Produto;
    using Veltatec.Data;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Filtering;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Data.Utils;
    using Ext.Net;
    using Gui.Web.Pages;
    using UI.Entity.Controls;
    using UI.Entity.Controls.Grids;
    using UI.Entity.Controls.Grids.Columns;
    using UI.Entity.Controls.Grids.Delegates;
    using UI.Entity.Controls.Grids.Delegates.Arguments;
    using UI.Entity.Controls.Utils;
    using UI.Utils;

    public class FrmCad_ProdutoAdicionalCategoria : WPCadastro
    {
        #region Events

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Verificando se é possível duplicar categoria
            if (PreferenciaUsuarioComandaBusiness.IsDuplicarProdutoAdicionalCategoria(PageUtils.GetEmpresaLogada(Page), this.GetUsuarioLogado()))
            {
                // The Click handler is client script built by ConfirmYesNoConfigure around
                // menuDuplicar_Click, which receives the user's choice as its bool argument.
                var menuDuplicar = new PMenuItem
                                   {
                                       ID = "menuDuplicar",
                                       Text = "Duplicar",
                                       IconCls = "css-class-icon-Duplicar",
                                       Listeners =
                                       {
                                           Click =
                                           {
                                               Handler =
                                                   MessageUtils.ConfirmYesNoConfigure("Atenção",
                                                                                      "Deseja realmente duplicar a categoria.",
                                                                                      menuDuplicar_Click)
                                           }
                                       }
                                   };

                this.Master.CadastroConsulta.AddMenuItemAcoes(menuDuplicar);
            }
        }

        /// <summary>
        /// Exposed to client script as an Ext.NET DirectMethod under this namespace, with a loading
        /// mask shown while the call runs.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Atendimento", ShowMask = true)]
        public void menuDuplicar_Click(bool value)
        {
            // A No answer ends here, before any entity manager or transaction is created.
            if (!value) return;

            // The manager is disposed when the using block ends, whether duplication succeeded or
            // failed.
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    // Uses the first selection model of the consultation grid. A SelectedIndex
                    // below zero, for example -1 when Duplicar is clicked with no row picked,
                    // raises the error that the catch below shows as a notification.
                    var selection = this.Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                    if (selection.SelectedIndex < 0)
                    {
                        throw new Exception("É necessário selecionar uma linha do grid!");
                    }

                    manager.BeginTransaction();

                    // Criar a entityinstance, para pegar somente os campos necessários, sem um Join das outras entidades que não são relevantes.
                    var produtoAdicionalCategoria = new ProdutoAdicionalCategoriaVO();

                    // Loads the selected category by its record keys, reading only Id, Descricao
                    // and IsInativo, and passes that instance on to the duplication call.
                    var produtoAdicionalCategoriaFiltro = EntityUtils.GetEntityByCriteria(manager, produtoAdicionalCategoria,
                        ExpressionList.New(
                            () => produtoAdicionalCategoria.Id,
                            () => produtoAdicionalCategoria.Descricao,
                            () => produtoAdicionalCategoria.IsInativo),
                        Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys(produtoAdicionalCategoria, selection.SelectedRecordID));

                    // Runs on the same manager, so whatever it writes belongs to the transaction
                    // committed next.
                    ProdutoAdicionalBusiness.DuplicarProdutoAdicionalCategoria(manager, produtoAdicionalCategoriaFiltro);

                    // The success notice and the grid reload happen only after the commit, so the
                    // reloaded grid can show the new copy; any exception before this point skips
                    // both.
                    manager.CommitTransaction();
                    ControlUtils.ShowNotification("Categoria Duplicada com Sucesso.");
                    this.Master.CadastroConsulta.ReloadGrid();
                }
                catch (Exception ex)
                {
                    // Every exception, the no-selection one included, becomes an error
                    // notification carrying only its message; nothing is rethrown to the client
                    // call.
                    manager.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex.Message);
                }
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Atendimento/FrmCad_ProdutoAdicionalCategoriaOperacao.aspx";
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            this.Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
            // Null when TabId is absent from the query string.
            TabPanelId = Request.QueryString["TabId"];
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                var produtoAdicionalCategoria = new ProdutoAdicionalCategoriaVO();

                Master.CadastroConsulta.GridPanel.InitFilters(produtoAdicionalCategoria);

                Master.CadastroConsulta.GridPanel.AddFilter(() => produtoAdicionalCategoria.Id, "Código");
                Master.CadastroConsulta.GridPanel.AddFilter(() => produtoAdicionalCategoria.Descricao, "Descrição");

                // Unlike the code and description filters, the Inativa filter on IsInativo is
                // given the value list { false } and a FilterConfig with IsConsiderOnFilterAll
                // set.
                Master.CadastroConsulta.GridPanel.AddFilter(() => produtoAdicionalCategoria.IsInativo, "Inativa", false, new object[] { false }, null, false, new FilterConfig { IsConsiderOnFilterAll = true });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                var produtoAdicionalCategoria = new ProdutoAdicionalCategoriaVO();

                // Sets the title on the outer master page, one level above the consultation
                // master.
                Master.Master.Title = "Consulta de Categorias de Adicionais";

                // Results are sorted by Id and paged 100 rows at a time; only the code and
                // description columns are shown.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => produtoAdicionalCategoria.Id);
                args.GridPanel.SearchConfig.EntityInstance = produtoAdicionalCategoria;
                args.GridPanel.EntityType = produtoAdicionalCategoria.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                // Adicionando colunas.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoAdicionalCategoria.Id, new ColumnMetaData { Header = "Código", Width = 100 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoAdicionalCategoria.Descricao, new ColumnMetaData { Header = "Descrição", Width = 500 });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Typed view of the page's master, used for CadastroConsulta throughout; the cast throws
        /// if the page is placed under a different master type.
        /// </summary>
        public Gui.Master.Pages.WMCadastro Master
        {
            get { return (Gui.Master.Pages.WMCadastro)base.Master; }
        }

        public string TabPanelId { get; set; }

        #endregion
    }
}
