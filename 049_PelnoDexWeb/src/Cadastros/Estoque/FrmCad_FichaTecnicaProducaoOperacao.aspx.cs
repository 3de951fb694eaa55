/*
 * Edit page for a FichaTecnicaProducaoVO, hosted by a WMCadastroOperacao master that raises events
 * this page handles. Page_Load subscribes handlers on every request: form load binds controls,
 * manual fill hands the key to the embalagem user control, manual save copies the checkbox and
 * product and checks product uniqueness on update, and two dependency handlers save the embalagem
 * rows and the product back-reference. Loading the entity for the master and the embalagem grid
 * goes through GetFichaTecnica, which caches the result in a field. An Importar button, added to
 * the embalagem grid toolbar in OnInit, opens a window. There a second sheet is chosen and, after
 * a yes/no confirmation, imported into the sheet being edited within one transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using DirectEventHandler = Ext.Net.ComponentDirectEvent.DirectEventHandler;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Estoque;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Web.Cadastros.Estoque
{
    public class FrmCad_FichaTecnicaProducaoOperacao : WPGenerica
    {
        #region Variaveis
        /// <summary>
        /// Cache filled by GetFichaTecnica and reused by every later call on this page instance
        /// while IsLoaded is true.
        /// </summary>
        private FichaTecnicaProducaoVO FichaTecnicaProducao;
        /// <summary>
        /// Built in code rather than declared in markup, so it is a private field and is not among
        /// the page's protected controls.
        /// </summary>
        private PButton btnImportar;
        #endregion

        #region Controles
        protected PPanel PPanel1;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtProduto;
        protected PTextBox txtProdutoDescricao;
        protected PCheckBox chkIsProducaoLote;
        protected PPanel pnlPrincipal;
        protected PWindow windowImportar;
        protected PButton btnConfirmarImportar;
        protected PButton btnCancelarImportar;
        protected CompositeField cpfFichaTecnicaProducao;
        protected PEntitySearchField txtFichaTecnicaProducao;
        protected PTextBox txtFichaTecnicaProducaoDescricao;
        protected UcCadFichaTecnicaProducaoEmbalagem cadFichaTecnicaProducaoEmbalagem;
        #endregion

        #region Propriedades
        public new WMCadastroOperacao Master { get { return (WMCadastroOperacao)base.Master; } }
        #endregion

        #region Inicialização do Componente
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Created in OnInit so it exists before Page_Load, which may disable it, and so its
            // click handler is registered on every request.
            btnImportar = new PButton
            {
                ID = "btnImportar",
                Text = "Importar",
                Flat = true,
                IconCls = "css-class-icon-importar"
            };

            btnImportar.DirectEvents.Click.Event += BtnImportar_click;
            // Placing the button on the embalagem grid toolbar ties the import to that grid, which
            // is reloaded after an import.
            cadFichaTecnicaProducaoEmbalagem.EntityDependenciesGrid.EntityGridUnpersistent.ToolBarItems.Add(btnImportar);
        }
        #endregion

        #region Eventos

        #region BtnImportar_click
        public void BtnImportar_click(object sender, EventArgs e)
        {
            try
            {
                windowImportar.Show();
            }
            catch (Exception ex)
            {
                // Any exception raised while opening the window is shown as a notification instead
                // of propagating.
                ControlUtils.ShowNotificationError(ex);
            }
        }
        #endregion

        #region BtnConfirmarImportar_click
        /// <summary>
        /// Reached from the client confirmation dialog set up in Page_Load, and value carries the
        /// user's yes/no answer, so a "no" returns without doing anything.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Estoque", ShowMask = true)]
        public void BtnConfirmarImportar_click(bool value)
        {
            if (!value) return;

            try
            {

                // Empty instance used only to build the expression that picks the Id column for
                // GetEntity.
                FichaTecnicaProducaoVO ficha = new FichaTecnicaProducaoVO();

                FichaTecnicaProducaoVO fichaTecnicaProducao = txtFichaTecnicaProducao.GetEntity<FichaTecnicaProducaoVO>(ExpressionList.New(() => ficha.Id));
                // A null result means nothing was chosen in the search field. Focus moves back
                // there and the exception reaches the catch below as a notification.
                if (fichaTecnicaProducao == null)
                {
                    this.txtFichaTecnicaProducao.Focus();
                    throw new Exception("Selecione uma ficha técnica");
                }

                this.ImportarFichaTecnicaProducao(fichaTecnicaProducao);

                ControlUtils.ShowNotification("Adicionais importadas com sucesso.", Icon.Information, 3500);

                // Clearing both fields resets the window for the next import before it is hidden.
                this.txtFichaTecnicaProducao.Clear();
                this.txtFichaTecnicaProducaoDescricao.Clear();
                this.windowImportar.Hide();

                // Reloads the grid so the items written by the import become visible.
                this.cadFichaTecnicaProducaoEmbalagem.EntityDependenciesGrid.EntityGridUnpersistent.GridPanel.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Uses its own entity manager and transaction, separate from the master's save. Any
        /// failure rolls back and is rethrown, so BtnConfirmarImportar_click shows it.
        /// </summary>
        private void ImportarFichaTecnicaProducao(FichaTecnicaProducaoVO fichaTecnicaProducao)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    // The target sheet is identified only by the encrypted EntityKeyValues
                    // query-string value. Without it there is nothing to import into.
                    if (this.Request.QueryString["EntityKeyValues"] == null)
                    {
                        throw new Exception("Erro ao identificar a chave da categoria");
                    }

                    var primaryKey = EncryptUtils.Decrypt(this.Request.QueryString["EntityKeyValues"]);

                    // Loaded through the same entity manager as the import. If the field cache is
                    // already loaded, that cached instance is returned instead.
                    FichaTecnicaProducaoVO fichaTecnicaProducaoVenda = (FichaTecnicaProducaoVO)this.GetFichaTecnica(em, primaryKey);

                    // The sheet chosen in the window is passed first and the sheet being edited
                    // second.
                    FichaTecnicaProducaoBusiness.ImportarProdutoAdicionalCategoriaItem(em, fichaTecnicaProducao, fichaTecnicaProducaoVenda);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

        }
        #endregion

        #endregion

        #region Page_Load
        /// <summary>
        /// Handlers are re-subscribed on every request because the master raises these events
        /// during the current request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += new FrmLoadEventHandler(Master_OnFrmLoad);
            Master.OnManualFillForm += new ManualOperationEventHandler(Master_OnManualFillForm);
            Master.OnManualSaveEntity += new ManualOperationEventHandler(Master_OnManualSaveEntity);
            // OnSaveEntityDependences receives two handlers. The embalagem save is added here and
            // the product back-reference below, and they run in that order.
            Master.OnSaveEntityDependences += new EntityDependencesEventHandler(Master_SaveEntityDependences);
            Master.GetCustomEntity = Master_GetCustomEntity;
            Master.OnSaveEntityDependences += Master_OnSaveEntityDependences;

            cadFichaTecnicaProducaoEmbalagem.Master = this.Master;
            // The grid asks GetFatherEntityCustom for its parent, which shares the cached sheet
            // with the master.
            this.cadFichaTecnicaProducaoEmbalagem.EntityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += this.GetFatherEntityCustom;

            var entityInstance = new FichaTecnicaProducaoVO();

            // Binds the import search field to the whole entity, so the selection resolves to a
            // FichaTecnicaProducaoVO.
            this.txtFichaTecnicaProducao.SetDataColumn(() => entityInstance);
            txtFichaTecnicaProducao.DefaultTextControl = txtFichaTecnicaProducaoDescricao;
            txtFichaTecnicaProducao.ConsultaUrl = "~/Cadastros/Estoque/FrmCad_FichaTecnicaProducao.aspx";
            txtFichaTecnicaProducao.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtFichaTecnicaProducao.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // After a selection, focus jumps to the confirm button.
            txtFichaTecnicaProducao.SetNextFocusComponent(this.btnConfirmarImportar);

            // The import needs the key of an existing sheet, so the button stays enabled only in
            // Editar mode.
            if (this.Master.OperacaoTipoEnum != Gui.Enumeradores.OperacaoTipoEnum.Editar)
            {
                this.btnImportar.Disabled = true;
            }

            // The client-side click handlers are configured on the initial request only.
            if (!IsPostBack)
            {
                // Clicking confirm first shows a yes/no box, whose answer is sent to
                // BtnConfirmarImportar_click as its bool argument.
                this.btnConfirmarImportar.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure(
                    "Atenção",
                    "Deseja realmente importar a Ficha Técnica?",
                    this.BtnConfirmarImportar_click,
                    icon: global::Ext.Net.MessageBox.Icon.QUESTION
                );

                // Cancel hides the window through a client listener without calling server code.
                this.btnCancelarImportar.Listeners.Click.Handler = ExtHelper.Hide(this.windowImportar);
            }
        }
        #endregion

        #region Master_OnFrmLoad -- Evento OnFrmLoad da Master
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Turns off automatic filling, so the form and entity are handled by the manual fill
            // and save handlers below.
            args.IsAutomaticallyFillEntity = false;

            //INICIALIZANDO O OBJETO DA ENTIDADE
            var entityInstance = new FichaTecnicaProducaoVO();

            chkIsProducaoLote.SetDataColumn(() => entityInstance.IsProducaoLote);

            // The product search field resolves to a ProdutoVO and shows its description in
            // txtProdutoDescricao.
            this.txtProduto.SetDataColumn(() => entityInstance.Produto);
            this.txtProduto.DefaultTextControl = txtProdutoDescricao;
            this.txtProduto.ConsultaUrl = "~/Cadastros/Produto/FrmCad_Produto.aspx";
            this.txtProduto.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtProduto.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
        }
        #endregion

        #region Master_OnManualFillForm -- Evento ao verificar se o preenchimento servidor->form deve ser automático ou não pelo template
        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            var entity = (FichaTecnicaProducaoVO)args.EntityInstance;

            // The embalagem user control receives the parent key, which its grid then uses to
            // resolve the parent through GetFatherEntityCustom.
            this.cadFichaTecnicaProducaoEmbalagem.FatherEntityKeyValuesSerialized = entity.PrimaryKey;

            // Signals the master that the manual fill succeeded.
            args.IsOperationOk = true;
        }
        #endregion

        #region Master_OnManualSaveEntity -- Evento Manual de desempacotamento do formulário para a entidade
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            var fichaTecnicaProducao = (FichaTecnicaProducaoVO)args.EntityInstance;

            fichaTecnicaProducao.SetEntityValue(this.chkIsProducaoLote);

            var produtoVO = new ProdutoVO();
            // Only Id and Descricao of the selected product are read.
            fichaTecnicaProducao.Produto = this.txtProduto.GetEntity<ProdutoVO>(ExpressionList.New(() => produtoVO.Id, () => produtoVO.Descricao));

            // The duplicate check and product reassignment run only on Update. This handler adds
            // no check for other operations.
            if (args.Operation.Equals(global::Veltatec.Data.Framework.Enum.Operation.Update))
            {
                var produto = fichaTecnicaProducao.Produto;
                var fichaId = fichaTecnicaProducao.Id;
                // Counts other sheets pointing at the same product. Example: saving sheet 5 with
                // product 12 while sheet 7 also uses product 12 gives a count of 1, and the save
                // is rejected.
                var exists = EntityUtils.Count(args.EntityManager, fichaTecnicaProducao, ExpressionList.New(() => fichaTecnicaProducao.Id),
                                                DetachedCriteria.New(() => fichaTecnicaProducao.Produto.Id == produto.Id,
                                                                     () => fichaTecnicaProducao.Id != fichaId)) > 0;

                if (exists)
                {
                    throw new InvalidOperationException("Já existe uma ficha técnica para este mesmo produto.");
                }

                //Caso exista FichaTecnicaProducao cadastrada para um produto distinto ao selecionado no formulário, deve desassociar a FichaTecnicaProducao do produto anterior
                var fichaProducaoBanco = EntityUtils.GetEntityByCriteria<FichaTecnicaProducaoVO>(args.EntityManager,
                                                                                                 fichaTecnicaProducao,
                                                                                                 ExpressionList.New(() => fichaTecnicaProducao.Produto.Id),
                                                                                                 DetachedCriteria.NewFromKeys(fichaTecnicaProducao,
                                                                                                                              fichaTecnicaProducao.PrimaryKey));
                // The stored record is read with only Produto.Id, so a product change is detected
                // by comparing ids. A missing record (null) skips this step.
                if (fichaProducaoBanco != null && fichaProducaoBanco.Produto.Id != produto.Id)
                {
                    var produtoAnterior = fichaProducaoBanco.Produto;
                    produtoAnterior.FichaTecnicaProducao = null;
                    // The old product is saved with only its FichaTecnicaProducao expression,
                    // leaving it with no sheet.
                    args.EntityManager.Save(produtoAnterior, () => produtoAnterior.FichaTecnicaProducao);
                }
            }

            args.IsOperationOk = true;
        }
        #endregion

        #region Master_SaveEntityDependences -- Evento para salvar as entidades dependentes após salvar a entidade regular
        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            var fichaTecnicaProducao = (FichaTecnicaProducaoVO)args.FatherEntity;

            // Uses the master's entity manager, so the embalagem rows are saved in the same
            // operation as the sheet.
            this.cadFichaTecnicaProducaoEmbalagem.SaveEntity(args.EntityManager, fichaTecnicaProducao);
            args.IsOperationOk = true;
        }
        #endregion

        #region Master_GetCustomEntity -- Evento de customização de recuperação da entidade
        private PelnoDexEntity Master_GetCustomEntity(string primaryKey)
        {
            return this.GetFichaTecnica(primaryKey);
        }
        #endregion

        #region Master_OnSaveEntityDependences -- Evento de salvar as dependências das entidades
        private void Master_OnSaveEntityDependences(EntityDependencesEventArgs args)
        {
            // Runs after the embalagem save and points the sheet's product back at this sheet.
            // Together with the clearing above, this keeps the link product → sheet in step with
            // the sheet's product.
            var fichaContabil = (FichaTecnicaProducaoVO)args.FatherEntity;

            var produto = fichaContabil.Produto;
            produto.FichaTecnicaProducao = fichaContabil;
            args.EntityManager.Save(produto, () => produto.FichaTecnicaProducao);
        }
        #endregion

        #region GetFatherEntityCustom -- Evento para retornar a entidade pai (customização)
        private IEntity GetFatherEntityCustom(string primaryKey)
        {
            return this.GetFichaTecnica(primaryKey);
        }
        #endregion

        #region GetFichaTecnica -- Recupera a entidade FichaTecnicaProducao
        /// <summary>
        /// Convenience overload that opens a short-lived entity manager for the lookup and disposes
        /// it afterwards.
        /// </summary>
        private PelnoDexEntity GetFichaTecnica(string primaryKey)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                return this.GetFichaTecnica(em, primaryKey);
        }
        /// <summary>
        /// Queries only when the cached instance is not loaded. Once loaded, later calls return
        /// that same instance whatever primaryKey is passed.
        /// </summary>
        private PelnoDexEntity GetFichaTecnica(IEntityManager em, string primaryKey)
        {
            this.FichaTecnicaProducao = this.FichaTecnicaProducao ?? new FichaTecnicaProducaoVO();
            if (!this.FichaTecnicaProducao.IsLoaded)
            {
                var fichaTecnicaProducao = new FichaTecnicaProducaoVO();
                // Only these four columns are fetched: the sheet's Id and IsProducaoLote, plus the
                // product's Id and Descricao.
                var expList = ExpressionList.New(() => fichaTecnicaProducao.Id,
                                                 () => fichaTecnicaProducao.IsProducaoLote,
                                                 () => fichaTecnicaProducao.Produto.Id,
                                                 () => fichaTecnicaProducao.Produto.Descricao);
                // A null result replaces the cache, so the next call creates a fresh instance and
                // queries again.
                this.FichaTecnicaProducao = EntityUtils.GetEntityByCriteria<FichaTecnicaProducaoVO>(em, fichaTecnicaProducao, expList, DetachedCriteria.NewFromKeys(fichaTecnicaProducao, primaryKey));
            }
            return this.FichaTecnicaProducao;
        }
        #endregion
    }

}
