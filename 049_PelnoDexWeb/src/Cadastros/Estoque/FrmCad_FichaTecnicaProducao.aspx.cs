/*
 * Runs the listing page for production technical sheets (FichaTecnicaProducaoVO). It sets up the
 * master page's search grid, its filters and the delete action, and, when a user preference allows
 * it, adds a "Duplicar" action. Duplicating takes two requests. The menu click stores the selected
 * row's key in a hidden field and opens a window with a product search field. The confirm button
 * then calls DuplicarFichaTecnica, which copies the sheet to the chosen product inside one
 * transaction. Deletion is refused while packaging records still point at the sheet, and each
 * action reports through a notification.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Cadastros.Estoque
{
    public partial class FrmCad_FichaTecnicaProducao : Gui.Web.Pages.WPCadastro
    {
        #region Properties

        /// <summary>
        /// Set on every Page_Load from the "TabId" query string value, so it is null when that
        /// parameter is missing.
        /// </summary>
        public String TabPanelId { get; set; }

        #endregion Properties

        #region Events

        /// <summary>
        /// Evento PreInit da pagina.
        /// </summary>
        /// <param name="e">Argumentos do evento.</param>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Called in PreInit, the earliest page stage, after the base class has run and before
            // the page's controls are initialized.
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Evento que é disparado quando a página é inicializada no servidor.
        /// </summary>
        /// <param name="e">Argumentos do evento.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The Duplicar item is created only when the preference for the logged company and
            // user enables it. Because it is a dynamic control, it is rebuilt on every request in
            // OnInit so that its server Click handler can fire on later requests.
            if (PreferenciaUsuarioEstoqueBusiness.IsDuplicarFichaTecnica(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(this.Page)))
            {
                var menuDuplicarFichaTecnica = new UI.Entity.Controls.PMenuItem
                {
                    ID = "menuDuplicarFichaTecnica",
                    Text = "Duplicar",
                    IconCls = "css-class-icon-Duplicar"
                };
                menuDuplicarFichaTecnica.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.MenuDuplicarFichaTecnica_Click);

                this.Master.CadastroConsulta.AddMenuItemAcoes(menuDuplicarFichaTecnica);
            }
        }

        /// <summary>
        /// Evento Click do MenuDuplicarFichaTecnica.
        /// </summary>
        /// <param name="sender">Componente de controle.</param>
        /// <param name="e">Argumentos do controle.</param>
        private void MenuDuplicarFichaTecnica_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Reads the primary selection model of the master's grid. A SelectedIndex below
                // zero means no row is selected, which ends in an error notification instead of
                // opening the window.
                RowSelectionModel sm = this.Master.CadastroConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                if (sm.SelectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                // Keeps the selected record ID in the hidden field, because DuplicarFichaTecnica
                // runs in a later request and reads the source sheet's key from there.
                this.hiddenFichaTecnicaProducaoPrimaryKey.SetValueCall(sm.SelectedRecordID);

                // Clears any product left from an earlier duplication so the window opens empty,
                // with focus in the product field.
                this.txtProduto.Clear();
                this.txtProdutoDescricao.Clear();
                this.txtProduto.Focus();
                this.windowDuplicar.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex, null, 0);
            }
        }

        /// <summary>
        /// Called from the client by the yes/no confirmation bound to btnConfirmarDuplicar; value
        /// is the user's answer, and false returns without doing anything.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Cadastros.Estoque")]
        public void DuplicarFichaTecnica(bool value)
        {
            if (!value)
            {
                return;
            }

            // Every read and write below shares this manager and one transaction. Any exception,
            // including the validation ones thrown here, rolls all of it back and shows only the
            // exception message.
            using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    manager.BeginTransaction();

                    // If no key was stored, there is no source sheet, so the method aborts before
                    // touching data.
                    if (this.hiddenFichaTecnicaProducaoPrimaryKey.StatelessValue == null)
                    {
                        throw new Exception("");
                    }

                    ProdutoVO produtoVO = new ProdutoVO();
                    // Loads only the Id of the product chosen in the search field; null means the
                    // user has not picked a product yet.
                    var produto = this.txtProduto.GetEntity<ProdutoVO>(ExpressionList.New(() => produtoVO.Id));

                    if (produto == null)
                    {
                        this.txtProduto.Focus();
                        throw new Exception("Selecione um Produto");
                    }

                    FichaTecnicaProducaoVO fichaTecnicaProducaoVO = new FichaTecnicaProducaoVO();
                    // Loads the source sheet by the stored key, fetching its Id, Produto.Id and
                    // IsProducaoLote.
                    var entity = EntityUtils.GetEntityByCriteria(manager, fichaTecnicaProducaoVO, ExpressionList.New(
                            () => fichaTecnicaProducaoVO.Id, () => fichaTecnicaProducaoVO.Produto.Id, () => fichaTecnicaProducaoVO.IsProducaoLote),
                            DetachedCriteria.NewFromKeys(fichaTecnicaProducaoVO, this.hiddenFichaTecnicaProducaoPrimaryKey.StatelessValue.FormatString()));

                    // The business layer makes the copy for the chosen product; the returned sheet
                    // already has an Id, which the checks below rely on.
                    var newfichaTecnicaProducao = FichaTecnicaProducaoBusiness.DuplicarFichaTecnicaProducao(manager, entity, produto);

                    var novaFichaId = newfichaTecnicaProducao.Id;
                    // Counts the other sheets, meaning any Id other than the new one, that already
                    // point at the same product. For example, if product 10 already has sheet 5
                    // and the copy received Id 8, the count is 1, the exception below is thrown,
                    // and the copy is rolled back.
                    var existsReg = EntityUtils.Count(manager, newfichaTecnicaProducao, ExpressionList.New(() => newfichaTecnicaProducao.Id),
                        DetachedCriteria.New(() => newfichaTecnicaProducao.Produto.Id == produto.Id, () => newfichaTecnicaProducao.Id != novaFichaId));

                    if (existsReg > 0)
                    {
                        throw new Exception("Já existe uma ficha técnica para este mesmo produto.");
                    }

                    // Reads the new sheet again by its own key, fetching only Produto.Id, to learn
                    // which product it is tied to after the copy.
                    FichaTecnicaProducaoVO fichaTecnicaProducaoAnterior = EntityUtils.GetEntityByCriteria(manager, newfichaTecnicaProducao, ExpressionList.New(
                            () => newfichaTecnicaProducao.Produto.Id),
                            DetachedCriteria.NewFromKeys(newfichaTecnicaProducao, newfichaTecnicaProducao.PrimaryKey));

                    // If the sheet is tied to a product other than the selected one, that
                    // product's link to a sheet is set to null, and only that property is saved.
                    if (fichaTecnicaProducaoAnterior != null && 
                        fichaTecnicaProducaoAnterior.Produto.Id != produto.Id)
                    {
                        var produtoAnterior = fichaTecnicaProducaoAnterior.Produto;
                        produtoAnterior.FichaTecnicaProducao = null;
                        manager.Save(produtoAnterior, () => produtoAnterior.FichaTecnicaProducao);
                    }

                    // Points the chosen product at the new sheet, saving only the
                    // FichaTecnicaProducao property.
                    produto.FichaTecnicaProducao = newfichaTecnicaProducao;
                    manager.Save(produto, () => produto.FichaTecnicaProducao);

                    // The commit comes before the UI updates, so the notification, the closed
                    // window and the reloaded grid all reflect saved data.
                    manager.CommitTransaction();

                    ControlUtils.ShowNotification("Ficha Técnica Duplicada com Sucesso.", (Icon)966);

                    this.txtProduto.Clear();
                    this.txtProdutoDescricao.Clear();
                    this.windowDuplicar.Hide();

                    this.Master.CadastroConsulta.ReloadGrid();
                }
                catch (Exception ex)
                {
                    manager.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex.Message, null, 0);
                }
            }
        }

        /// <summary>
        /// Runs on every request. The master-page event subscriptions and search-field handlers are
        /// attached each time because they do not carry over between requests.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Rows of the grid open the separate operation page for editing.
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = ("~/Cadastros/Estoque/FrmCad_FichaTecnicaProducaoOperacao.aspx");

            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += new Action(this.PrepareGridFiltersAfterXml);
            this.Master.CadastroConsulta.AferPrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.AfterPrepareGrid);
            // The delete menu first asks for confirmation; the yes/no answer is passed to
            // menuExcluir_Click.
            this.Master.CadastroConsulta.MenuExcluir.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir a ficha técnica?",
                this.menuExcluir_Click);
            TabPanelId = Request.QueryString["TabId"];

            ProdutoVO produtoVO = new ProdutoVO();
            // Binds the search field to ProdutoVO and shows the chosen product's description in
            // txtProdutoDescricao. The trigger click and special keys open the FrmCad_Produto page
            // to look up a product.
            this.txtProduto.SetDataColumn(() => produtoVO);
            this.txtProduto.DefaultTextControl = this.txtProdutoDescricao;
            this.txtProduto.ConsultaUrl = "~/Cadastros/Produto/FrmCad_Produto.aspx";
            this.txtProduto.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtProduto.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // Once a product is chosen, focus moves to the confirm button.
            txtProduto.SetNextFocusComponent(this.btnConfirmarDuplicar);

            // The client handlers for the window's two buttons are assigned only on the first
            // request, not on postbacks.
            if (!IsPostBack)
            {
                this.btnConfirmarDuplicar.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente duplicar a ficha técnica?",
                    this.DuplicarFichaTecnica);
                this.btnCancelarDuplicar.Listeners.Click.Handler = UI.Entity.Utils.ExtHelper.Hide(this.windowDuplicar);
            }
        }

        /// <summary>
        /// Called by the delete confirmation; value is the user's answer, and false returns without
        /// changes.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Cadastros.Estoque")]
        public void  menuExcluir_Click(bool value)
        {
            try
            {
                if (!value)
                {
                    return;
                }
                
                FichaTecnicaProducaoVO fichaTecnica = new FichaTecnicaProducaoVO();
                // Gets the selected grid row as an entity holding only Id and Produto.Id; null
                // when nothing is selected.
                fichaTecnica = this.Master.CadastroConsulta.GetSelectedEntity<FichaTecnicaProducaoVO>(ExpressionList.New(() => fichaTecnica.Id, () => fichaTecnica.Produto.Id));

                if (fichaTecnica == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }

                FichaTecnicaProducaoEmbalagemVO fichaTecnicaProduto = new FichaTecnicaProducaoEmbalagemVO();
                // Counts the FichaTecnicaProducaoEmbalagemVO rows that point at this sheet; any
                // nonzero count blocks the deletion.
                var count = EntityUtils.GetCountValue(fichaTecnicaProduto, DetachedCriteria.New(() => fichaTecnicaProduto.FichaTecnicaProducao.Id == fichaTecnica.Id));

                if (count != 0)
                {
                    throw new Exception("Não é possível excluir uma ficha técnica com produtos vinculados.");
                }

                // The product's link is cleared and saved before the sheet is deleted, so the
                // product never points at a deleted sheet. The two writes are made by separate
                // calls, in this order.
                var produto = fichaTecnica.Produto;
                produto.FichaTecnicaProducao = null;
                produto.SaveSingleOperation(() => produto.FichaTecnicaProducao);

                fichaTecnica.DeleteSingleOperation();

                ControlUtils.ShowNotification("Ficha técnica excluída com sucesso.", (Icon)966);
                this.Master.CadastroConsulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex, null, 0);
            }
        }

        /// <summary>
        /// Preparar filtros
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                FichaTecnicaProducaoVO entityInstance = new FichaTecnicaProducaoVO();
                // Registers the filters after the grid's XML definition has loaded: by code, by
                // product and by product description.
                this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id,"Código");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Produto, "Produto");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Produto.Descricao, "Descrição");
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
                var entityInstance = new FichaTecnicaProducaoVO();

                this.Master.Master.Title = "Consulta de Fichas Técnicas";
                // Results are ordered by Id and paged at 100 rows per page.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                // Three columns are shown: the sheet code, the product Id and the product
                // description.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Header = "Código", Width = 100 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Produto.Id, new ColumnMetaData { Header = "Produto", Width = 100 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Produto.Descricao, new ColumnMetaData { Header = "Descrição", Width = 450 });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion Events

        #region Master

        /// <summary>
        /// Typed access to the master page, which exposes CadastroConsulta with the grid, its menus
        /// and its events.
        /// </summary>
        public new Gui.Master.Pages.WMCadastro Master
        {
            get
            {
                return (Gui.Master.Pages.WMCadastro)base.Master;
            }
        }

        #endregion Master
    }
}
