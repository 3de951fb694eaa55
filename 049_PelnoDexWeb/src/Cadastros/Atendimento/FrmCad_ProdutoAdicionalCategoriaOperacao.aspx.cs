/*
 * Runs the edit form for a product add-on category inside a WMCadastroOperacao master page.
 * Page_Load hooks this page's callbacks into the master, which drives loading, filling and saving
 * the category; its item list is saved through the embedded item user control on the master's
 * entity manager. The import window copies the items of another chosen category into the category
 * being edited, all in one transaction. A second grid lists the product packagings linked to this
 * category: the add button links one, and the grid's "excluir" command unlinks one by clearing its
 * category reference. The ProdutoAdicionalCategoria field caches the loaded category, so later
 * lookups in the same request reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Restaurante;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Contracts;
using System.Web.UI;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public class FrmCad_ProdutoAdicionalCategoriaOperacao : WPGenerica
    {
        /// <summary>
        /// Hides the base Master with a typed view; the explicit cast throws InvalidCastException
        /// if the page runs under a master of another type.
        /// </summary>
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao) base.Master; }
        }

        /// <summary>
        /// Built in code rather than markup, then placed in the toolbar of the item grid inside the
        /// add-on user control.
        /// </summary>
        private PButton btnImportar;

        /// <summary>
        /// Command name attached to the grid's delete icon and matched in the switch of
        /// gridProdutos_Command.
        /// </summary>
        public const string COMMAND_EXCLUIR = "excluir";

        /// <summary>
        /// Filled on first use by GetProdutoAdicionalCategoria; once IsLoaded is true, later calls
        /// return this instance without querying, whatever key they pass.
        /// </summary>
        private ProdutoAdicionalCategoriaVO ProdutoAdicionalCategoria;

        protected PPanel pnlCategoria;
        protected TabPanel tabPanel;
        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        protected PCheckBox chkIsInativo;
        protected PHidden gridProdutosHiddenPreFilters;
        protected PPanel pnlAdicionais;
        protected PWindow windowImportar;
        protected PButton btnConfirmarImportar;
        protected PButton btnCancelarImportar;
        protected CompositeField cpfAdicionalCategoria;
        protected PEntitySearchField txtProdutoAdicionalCategoria;
        protected PTextBox txtProdutoAdicionalCategoriaDescricao;
        protected UcCadProdutoAdicionalCategoriaItem cadProdutoAdicionalCategoriaItem;
        protected PPanel pnlProdutos;
        protected PPanel PPanel1;
        protected CompositeField compositeField2;
        protected PEntitySearchField txtProdutoEmbalagem;
        protected PTextBox txtProdutoEmbalagemDescricao;
        protected PSmallButton btnAdicionarEmbalagem;
        protected ToolTip btnAdicionarEmbalagemToolTip;
        protected UcGridPanel gridProdutos;

        /// <summary>
        /// Adds the import button during init, before Page_Load, which disables it outside edit
        /// mode.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.btnImportar = new PButton();
            this.btnImportar.ID = "btnImportar";
            this.btnImportar.Text = "Importar";
            this.btnImportar.Flat = true;
            this.btnImportar.IconCls = "css-class-icon-importar";
            btnImportar.DirectEvents.Click.Event += btnImportar_click;
            this.cadProdutoAdicionalCategoriaItem.EntityDependenciesGrid.EntityGridUnpersistent.ToolBarItems.Add(this.btnImportar);

        }

        /// <summary>
        /// Only opens the import window; any error is shown as a notification instead of
        /// propagating.
        /// </summary>
        public void btnImportar_click(object sender, EventArgs e)
        {
            try
            {
                windowImportar.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);

            }
        }

        /// <summary>
        /// Invoked from the client by the yes/no dialog set up in Page_Load; value carries the
        /// answer, and a "no" returns without doing anything.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Cadastros.Atendimento")]
        public void btnConfirmarImportar_click(bool value)
        {
            if (!value)
            {
                return;
            }

            try
            {
                ProdutoAdicionalCategoriaVO produtoAdicionalCategoria = new ProdutoAdicionalCategoriaVO();

                // Only the Id of the chosen source category is read; null means nothing was
                // selected, so focus moves back to the field and the thrown message ends up in the
                // error notification below.
                ProdutoAdicionalCategoriaVO produtoAdicionalCategoriaOrigem = this.txtProdutoAdicionalCategoria.GetEntity<ProdutoAdicionalCategoriaVO>(ExpressionList.New(() => produtoAdicionalCategoria.Id));
                if (produtoAdicionalCategoriaOrigem == null)
                {
                    this.txtProdutoAdicionalCategoria.SetFocus();
                    throw new Exception("Selecione uma categoria");
                }

                this.ImportarProdutoAdicionalCategoria(produtoAdicionalCategoriaOrigem);

                // On success the search fields are cleared and the window closed, and the item
                // grid is reloaded so the imported items become visible.
                ControlUtils.ShowNotification("Adicionais importadas com sucesso.");
                this.txtProdutoAdicionalCategoria.Clear();
                this.txtProdutoAdicionalCategoriaDescricao.Clear();
                this.txtProdutoAdicionalCategoria.Focus();
                this.windowImportar.Hide();
                this.cadProdutoAdicionalCategoriaItem.EntityDependenciesGrid.EntityGridUnpersistent.GridPanel.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Copies the items of the given source category into the category being edited, inside one
        /// transaction; any failure rolls back and is rethrown for the caller to display.
        /// </summary>
        private void ImportarProdutoAdicionalCategoria(ProdutoAdicionalCategoriaVO produtoAdicionalCategoria)
        {
            using (IEntityManager entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();

                    // The destination key comes from the encrypted EntityKeyValues query string;
                    // without it the import cannot know which category to fill.
                    if (this.Request.QueryString["EntityKeyValues"] == null)
                    {
                        throw new Exception("Erro ao identificar a chave da categoria");
                    }
                    string entityKeyValues = EncryptUtils.Decrypt(Request.QueryString["EntityKeyValues"]);

                    // May return the instance already cached in the ProdutoAdicionalCategoria
                    // field rather than reading it through this transaction's manager.
                    ProdutoAdicionalCategoriaVO produtoAdicionalCategoriaDestino = (ProdutoAdicionalCategoriaVO)this.GetProdutoAdicionalCategoria(entityManager, entityKeyValues);

                    ProdutoAdicionalBusiness.ImportarProdutoAdicionalCategoriaItem(entityManager, produtoAdicionalCategoriaOrigem: produtoAdicionalCategoria, produtoAdicionalCategoriaDestino: produtoAdicionalCategoriaDestino);

                    entityManager.CommitTransaction();
                }
                catch
                {
                    entityManager.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs on every request, postbacks included, because handler subscriptions made on one
        /// request are not kept for the next.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {

            base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;

            Master.OnValidateFormFields += Master_OnValidateFormFields;

            Master.OnManualFillForm += Master_OnManualFillForm;

            Master.OnManualSaveEntity += Master_OnManualSaveEntity;

            Master.OnSaveEntityDependences += this.Master_SaveEntityDependences;

            // These two are assigned as single delegates, while the other master hooks are added
            // with +=.
            Master.GetCustomEntity = this.Master_GetCustomEntity;

            Master.OnManterCadastroAberto = this.Master_OnManterCadastroAbertoNaInclusao;

            this.cadProdutoAdicionalCategoriaItem.Master = Master;

            this.cadProdutoAdicionalCategoriaItem.EntityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += this.GetFatherEntityCustom;

            ProdutoAdicionalCategoriaVO produtoAdicionalCategoria = new ProdutoAdicionalCategoriaVO();
            // Sets up the source-category search: the whole entity is the bound value, its
            // description goes to the side text box, the trigger or special key opens the lookup
            // page, and focus then moves to the confirm button.
            this.txtProdutoAdicionalCategoria.SetDataColumn(() => produtoAdicionalCategoria);
            this.txtProdutoAdicionalCategoria.DefaultTextControl = this.txtProdutoAdicionalCategoriaDescricao;
            this.txtProdutoAdicionalCategoria.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_ProdutoAdicionalCategoria.aspx";
            this.txtProdutoAdicionalCategoria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoAdicionalCategoria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtProdutoAdicionalCategoria.SetNextFocusComponent(btnConfirmarImportar);

            // Import is available only in edit mode, because the destination key exists only for
            // an already saved category.
            if (!(this.Master.OperacaoTipoEnum == OperacaoTipoEnum.Editar))
            {
                this.btnImportar.Disabled = true;
            }

            // First request only. In insert mode there is no key yet, so the product and add-on
            // panels stay disabled; otherwise the packaging grid is loaded explicitly, since its
            // store has AutoLoad turned off.
            if (!Page.IsPostBack)
            {
                if (Master.OperacaoTipoEnum == OperacaoTipoEnum.Incluir)
                {
                    this.pnlProdutos.Disabled = true;
                    this.pnlAdicionais.Disabled = true;
                }
                else
                {
                    gridProdutos.Reload();
                }

                // An encrypted ActivePanel value that decrypts to "adicionalItens" opens the page
                // on the add-ons tab.
                if (Request.QueryString["ActivePanel"] != null)
                {
                    if (EncryptUtils.Decrypt(Request.QueryString["ActivePanel"]) == "adicionalItens")
                    {
                        tabPanel.SetActiveTab(pnlAdicionais);
                    }
                }

                // The confirm button first asks yes/no and sends the answer to
                // btnConfirmarImportar_click; cancel just hides the window on the client.
                btnConfirmarImportar.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente importar a categoria?", this.btnConfirmarImportar_click);
                btnCancelarImportar.Listeners.Click.Handler = ExtHelper.Hide(windowImportar);

            }
        }

        /// <summary>
        /// Called by the master after a save; in insert mode it shows the new Id, switches to edit
        /// mode, enables the dependent panels and returns true to keep the form open. In any other
        /// mode it returns false.
        /// </summary>
        private bool Master_OnManterCadastroAbertoNaInclusao(IEntity entity)
        {
            if (this.Master.OperacaoTipoEnum == OperacaoTipoEnum.Incluir)
            {
                this.txtCodigo.SetTextValue(((ProdutoAdicionalCategoriaVO)entity).Id);

                this.Master.OperacaoTipoEnum = OperacaoTipoEnum.Editar;

                this.pnlProdutos.Disabled = false;
                this.pnlAdicionais.Disabled = false;
                this.tabPanel.SetActiveTab(pnlAdicionais);

                ControlUtils.ShowMessageBox(String.Format("Categoria cadastrada com sucesso, continue o cadastro vinculando os produtos a esta categoria de adicionais."));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens its own entity manager, disposed on return; the category handed back carries only
        /// the columns loaded by GetProdutoAdicionalCategoria.
        /// </summary>
        private IEntity GetFatherEntityCustom(string primaryKey)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return this.GetProdutoAdicionalCategoria(em, primaryKey);
            }
        }

        /// <summary>
        /// Same lookup as GetFatherEntityCustom, used by the master to get the entity being edited.
        /// </summary>
        private PelnoDexEntity Master_GetCustomEntity(string primaryKey)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return this.GetProdutoAdicionalCategoria(em, primaryKey);
            }
        }

        /// <summary>
        /// Loads the category for primaryKey on the first call and caches it in the field; when the
        /// cache is already loaded, the key and manager are not used.
        /// </summary>
        private PelnoDexEntity GetProdutoAdicionalCategoria(IEntityManager em, string primaryKey)
        {
            this.ProdutoAdicionalCategoria = this.ProdutoAdicionalCategoria ?? new ProdutoAdicionalCategoriaVO();

            if (!this.ProdutoAdicionalCategoria.IsLoaded)
            {
                ProdutoAdicionalCategoriaVO produtoAdicionalCategoria = new ProdutoAdicionalCategoriaVO();

                // Only Id, Descricao and IsInativo are read, the same three columns bound to the
                // form fields.
                ICollection<Expression<Func<object>>> expressions = ExpressionList.New(
                    () => produtoAdicionalCategoria.Id,
                    () => produtoAdicionalCategoria.Descricao,
                    () => produtoAdicionalCategoria.IsInativo
                    );

                // DetachedCriteria.NewFromKeys turns the serialized key string into the filter on
                // the category's key.
                this.ProdutoAdicionalCategoria = EntityUtils.GetEntityByCriteria<ProdutoAdicionalCategoriaVO>(
                    em,
                    produtoAdicionalCategoria,
                    expressions,
                    DetachedCriteria.NewFromKeys(produtoAdicionalCategoria, primaryKey)
                    );
            }

            return this.ProdutoAdicionalCategoria;
        }

        /// <summary>
        /// Binds the form fields to category columns so the master can fill and read them, and
        /// configures the packaging search and grid before they are used.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            ProdutoAdicionalCategoriaVO produtoAdicionalCategoria = new ProdutoAdicionalCategoriaVO();
            this.txtCodigo.SetDataColumn(() => produtoAdicionalCategoria.Id);
            this.txtDescricao.SetDataColumn(() => produtoAdicionalCategoria.Descricao);
            this.chkIsInativo.SetDataColumn(() => produtoAdicionalCategoria.IsInativo);

            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            this.txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
            // A packaging can be found by either its Id or its Ean.
            this.txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            this.txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            this.txtProdutoEmbalagem.DefaultTextControl = this.txtProdutoEmbalagemDescricao;
            this.txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            this.txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.btnAdicionarEmbalagem.DirectEvents.Click.Event += this.btnAdicionarEmbalagem_Click;

            this.gridProdutos.PrepareGrid += this.gridProdutos_FrmLoad;
            this.gridProdutos.PrepareGridFilters += this.gridProdutos_PrepareGridFilters;
            this.gridProdutos.DirectEvents.Command.Event += this.gridProdutos_Command;
            // Both values are raw client expressions, evaluated on the clicked row, and read back
            // by name in gridProdutos_Command.
            this.gridProdutos.DirectEvents.Command.ExtraParams.Add(new Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw));
            this.gridProdutos.DirectEvents.Command.ExtraParams.Add(new Parameter("command", "command", ParameterMode.Raw));
            this.gridProdutos.HiddenPreFilters = this.gridProdutosHiddenPreFilters;
            this.gridProdutos.HidePagination();
        }

        /// <summary>
        /// Reports success without doing anything further here.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            args.IsOperationOk = true;
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {

        }

        /// <summary>
        /// Hands the category key to the item user control so its grid loads and saves the items of
        /// this category.
        /// </summary>
        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            ProdutoAdicionalCategoriaVO produtoAdicionalCategoria = (ProdutoAdicionalCategoriaVO)args.EntityInstance;
            this.cadProdutoAdicionalCategoriaItem.FatherEntityKeyValuesSerialized = produtoAdicionalCategoria.PrimaryKey;
            args.IsOperationOk = true;
        }

        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            ProdutoAdicionalCategoriaVO produtoAdicionalCategoria = (ProdutoAdicionalCategoriaVO)args.FatherEntity;
            // Items are saved on the master's entity manager, so they commit or roll back together
            // with the category.
            this.cadProdutoAdicionalCategoriaItem.SaveEntity(args.EntityManager, produtoAdicionalCategoria);

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Links the selected packaging to the current category, building a category instance that
        /// holds only the key from Master.EntityKeyValuesSerialized and saving only the
        /// ProdutoAdicionalCategoria property. Errors appear in a message box.
        /// </summary>
        private void btnAdicionarEmbalagem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // The instance created just above only serves as the target of the Id expression;
                // GetEntity replaces it, returning null when nothing is selected.
                produtoEmbalagem = this.txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.Id));
                if (produtoEmbalagem == null)
                {
                    this.txtProdutoEmbalagem.Focus();
                    throw new Exception("É necessários selecionar uma embalagem.");
                }

                ProdutoAdicionalCategoriaVO produtoAdicionalCategoria = new ProdutoAdicionalCategoriaVO();
                produtoAdicionalCategoria.SetPrimaryKey(Master.EntityKeyValuesSerialized);
                produtoEmbalagem.ProdutoAdicionalCategoria = produtoAdicionalCategoria;

                produtoEmbalagem.SaveSingleOperation(() => produtoEmbalagem.ProdutoAdicionalCategoria);

                this.txtProdutoEmbalagem.Clear();

                this.gridProdutos.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Limits the grid to packagings whose category is this one; with an empty key, as in
        /// insert mode, no prefilter is added.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            if (!StringUtils.IsEmpty(Master.EntityKeyValuesSerialized))
            {
                ProdutoAdicionalCategoriaVO produtoAdicionalCategoria = new ProdutoAdicionalCategoriaVO();
                produtoAdicionalCategoria.SetPrimaryKey(Master.EntityKeyValuesSerialized);

                ProdutoEmbalagemVO entityInstance = new ProdutoEmbalagemVO();
                this.gridProdutos.AddPreFilter(() => entityInstance.ProdutoAdicionalCategoria, produtoAdicionalCategoria.Id);
            }
        }

        /// <summary>
        /// Handles the row icons: loads the packaging by the row's primaryKey with only its Id and,
        /// for "excluir", clears its category and saves that single property. Any other command
        /// commits an empty transaction and reloads.
        /// </summary>
        private void gridProdutos_Command(object sender, DirectEventArgs e)
        {
            try
            {
                string primaryKey = e.ExtraParams["primaryKey"];
                string command = e.ExtraParams["command"];

                using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                        produtoEmbalagem = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(
                            em, 
                            produtoEmbalagem,
                            ExpressionList.New(() => produtoEmbalagem.Id), 
                            DetachedCriteria.NewFromKeys(produtoEmbalagem, primaryKey));

                        switch (command)
                        {
                            case COMMAND_EXCLUIR:
                                produtoEmbalagem.ProdutoAdicionalCategoria = null;
                                em.Save(produtoEmbalagem, () => produtoEmbalagem.ProdutoAdicionalCategoria);
                                break;
                        }
                        em.CommitTransaction();

                        this.gridProdutos.Reload();
                    }
                    catch
                    {
                        // Rolls back before rethrowing, so the outer catch shows the message with
                        // nothing half saved.
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Defines the packaging grid: three columns, no pagination and no automatic loading, so
        /// rows appear only after explicit Reload calls.
        /// </summary>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            ProdutoEmbalagemVO entityInstance = new ProdutoEmbalagemVO();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.HasPagination = false;
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.View.View.ForceFit = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Header = "Código", Width = 100 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData { Header = "Embalagem", Width = 300, AutoExpand = true });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoUnidade.Sigla, new ColumnMetaData { Header = "UN", Width = 80 });

            ImageCommandColumn imageCommandColumn = ControlUtils.AddImageCommandColumn(args.GridPanel, "Ações", "acoes", 65);
            // The delete icon is left out in detail mode, so a category opened only for viewing
            // cannot unlink packagings.
            if (!(this.Master.OperacaoTipoEnum == OperacaoTipoEnum.Detalhar))
            {
                ControlUtils.AddImageCommand(imageCommandColumn, "css-class-btnCancelar", COMMAND_EXCLUIR);
            }

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
        }
    }
}
