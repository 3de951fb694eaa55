/*
 * Drives a screen that creates or edits a product packaging equivalence record (a description plus
 * a base packaging) and links other packagings to it. Page_Load re-binds controls and events on
 * every request; on first load it either loads an existing record from the encrypted query key or
 * disables the packaging panel. The start button saves a new record and puts its key in
 * hiddenEquivalenciaPrimaryKey, which every later handler reads. Linking sets a packaging's
 * ProdutoEmbalagemEquivalencia to that key, and unlinking clears it. The grid lists only
 * packagings carrying that key, and the final confirm rewrites the header and closes the parent.
 */
using System;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System.Linq.Expressions;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Cadastros.Produto
{
    public partial class FrmCad_ProdutoEmbalagemEquivalenciaOperacao : WPGenerica
    {

        /// <summary>
        /// Set only on first load, from the decrypted "OperacaoTipo" query value; on later
        /// postbacks it is not restored by the shown code, so it keeps its default.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo
        {
            get;
            set;
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs after the base pre-init and before Page_Load configures gridProdutoEmbalagem,
            // so the grid setup below sees whatever SetLockingGridView sets up for this context.
            PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// The page object is rebuilt on each request, so every event subscription and data binding
        /// below must be repeated on postbacks too; only the initial state is guarded by
        /// IsPostBack.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            if (Request.QueryString["PrimaryKey"] != null)
            {
                // The key travels encrypted in the URL. Because the query string stays on postback
                // URLs, the hidden field is overwritten with the same decrypted key on every
                // request that carries it.
                hiddenEquivalenciaPrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            }

            // Only the presence of "Detalhar" matters, not its value: it turns the screen into a
            // read-only view whose only exit is the back button closing the parent.
            if (Request.QueryString["Detalhar"] != null)
            {
                btnIncluirProduto.Disabled = true;
                btnExcluirProduto.Disabled = true;
                btnConfirmar.Hidden = true;
                btnCancelar.Hidden = true;
                btnVoltar.Hidden = false;
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
            }
            btnIniciarEquivalencia.DirectEvents.Click.Event += btnIniciarNota_Click;

            // These instances are never saved; they only serve as targets for the lambda
            // expressions that tell each control which property path it binds to.
            ProdutoEmbalagemEquivalenciaVO entityInstance = new ProdutoEmbalagemEquivalenciaVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            txtDataAlteracao.SetDataColumn(() => entityInstance.DataAlteracao);


            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            // Both search fields share one ProdutoEmbalagemVO as expression target. A packaging
            // can be found by Id or by Ean, its description goes to the companion text box, and
            // the trigger or special key opens the packaging lookup page.
            txtProdutoEmbalagemBase.SetDataColumn(() => produtoEmbalagem);
            txtProdutoEmbalagemBase.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            txtProdutoEmbalagemBase.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            txtProdutoEmbalagemBase.DefaultTextControl = txtProdutoEmbalagemBaseDescricao;
            txtProdutoEmbalagemBase.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            txtProdutoEmbalagemBase.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoEmbalagemBase.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;


            // This second field lives in windowProduto and picks the packaging to link, while
            // txtProdutoEmbalagemBase holds the record's base packaging.
            txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
            txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;


            // PrepareGrid defines the columns and PrepareGridFilters restricts rows to the current
            // key; both handlers are below.
            gridProdutoEmbalagem.PrepareGrid += gridProdutoEmbalagem_Frmload;
            gridProdutoEmbalagem.HiddenPreFilters = gridProdutoEmbalagemHiddenPreFilters;
            gridProdutoEmbalagem.PrepareGridFilters += gridProdutoEmbalagem_PrepareGridFilters;

            btnConfirmarProduto.DirectClick += btnConfirmarProduto_Click;
            btnIncluirProduto.DirectEvents.Click.Event += btnIncluirProduto_Click;
            btnExcluirProduto.DirectEvents.Click.Event += btnExcluirProduto_Click;

            // After a packaging is picked, focus jumps to the window's confirm button so Enter can
            // link it at once.
            txtProdutoEmbalagem.SetNextFocusComponent(btnConfirmarProduto);

            if (!IsPostBack)
            {
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                btnCancelarProduto.Listeners.Click.Handler += ExtHelper.Hide(windowProduto);

                // With a key the existing record is shown and the start button is disabled.
                // Without one the packaging panel stays disabled, so nothing can be linked before
                // a record exists to link it to.
                if (!string.IsNullOrEmpty(FormaterUtils.FormatString(this.hiddenEquivalenciaPrimaryKey.StatelessValue)))
                {
                    LoadEquivalencia(FormaterUtils.FormatString(this.hiddenEquivalenciaPrimaryKey.StatelessValue));
                }
                else
                {
                    EnablePanels(false);
                }

                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    // The decrypted value is the enum member name, e.g. "Detalhar" maps to
                    // OperacaoTipoEnum.Detalhar and triggers BlockEdit(true).
                    this.OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));
                    if (this.OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        this.BlockEdit(true);
                    }
                }
            }
        }

        /// <summary>
        /// Disables rather than hides, so loaded values stay visible; it leaves the start button
        /// and the packaging window fields unchanged.
        /// </summary>
        public void BlockEdit(bool value)
        {
            btnConfirmar.Disabled = value;
            txtDescricao.Disabled = value;
            txtProdutoEmbalagemBase.Disabled = value;
            btnIncluirProduto.Disabled = value;
            btnExcluirProduto.Disabled = value;
        }

        private void btnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            // The window is cleared before each show, so a packaging picked for an earlier link is
            // not offered again.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
            windowProduto.Show();
        }

        /// <summary>
        /// Creates the equivalence header. All validations throw before the transaction begins, and
        /// any exception ends up as an error notification.
        /// </summary>
        private void btnIniciarNota_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // A key already in the hidden field means the header exists; this stops a
                    // second click from inserting a second record.
                    if (!string.IsNullOrEmpty(FormaterUtils.FormatString(this.hiddenEquivalenciaPrimaryKey.StatelessValue)))
                    {
                        throw new Exception("Cadastro de equivalência já iniciado.");
                    }

                    string descricao = txtDescricao.Text;
                    if (string.IsNullOrEmpty(descricao))
                    {
                        this.txtDescricao.Focus();
                        throw new Exception("Insira um Descrição.");
                    }

                    ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
                    // Loads only the Id of the chosen base packaging; null means the field holds
                    // no valid selection.
                    ProdutoEmbalagemVO produtoEmbalagem = this.txtProdutoEmbalagemBase.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagemVO.Id));
                    if (produtoEmbalagem == null)
                    {
                        throw new Exception("Selecione um modelo para a nota.");
                    }

                    entityManager.BeginTransaction();

                    ProdutoEmbalagemEquivalenciaVO equivalencia = new ProdutoEmbalagemEquivalenciaVO();
                    equivalencia.Descricao = descricao;
                    equivalencia.ProdutoEmbalagemBase = produtoEmbalagem;
                    equivalencia.DataAlteracao = DateTime.Now;
                    equivalencia.UsuarioAlteracao = PageUtils.GetUsuarioLogado(this.Page);
                    // Save and commit happen before any screen change, so the controls below
                    // update only after a successful commit.
                    entityManager.Save(equivalencia);
                    entityManager.CommitTransaction();

                    // From here on the start button stays disabled and the packaging panel is
                    // usable. The new key is stored in the hidden field, so the link, unlink, grid
                    // filter and final confirm all refer to this record.
                    DisablePrimaryControls();

                    EnablePanels(true);
                    // Retornar a PrimaryKey
                    this.hiddenEquivalenciaPrimaryKey.StatelessValue = equivalencia.PrimaryKey;
                    this.txtCodigo.SetTextValue(equivalencia.Id, false);
                    this.txtDataAlteracao.SetTextValue(equivalencia.DataAlteracao);
                }
                catch (Exception ex)
                {
                    entityManager.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        private void DisablePrimaryControls()
        {
            btnIniciarEquivalencia.Disabled = true;
        }

        /// <summary>
        /// Unlinks rather than deletes: the packaging row stays, and only its reference to this
        /// equivalence is set to null and saved.
        /// </summary>
        private void btnExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
                    // The selected row is read with its Id and its current equivalence Id and
                    // description; null means no row is selected.
                    ProdutoEmbalagemVO produtoEmbalagem = gridProdutoEmbalagem.GetSelectedEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagemVO.Id, () => produtoEmbalagemVO.ProdutoEmbalagemEquivalencia.Id, () => produtoEmbalagemVO.ProdutoEmbalagemEquivalencia.Descricao));
                    if (produtoEmbalagem == null)
                    {
                        throw new Exception("Selecione um Produto");
                    }

                    entityManager.BeginTransaction();
                    produtoEmbalagem.ProdutoEmbalagemEquivalencia = null;
                    entityManager.Save(produtoEmbalagem, () => produtoEmbalagem.ProdutoEmbalagemEquivalencia);
                    entityManager.CommitTransaction();

                    // Reloading drops the row from view, because the grid filter keeps only
                    // packagings still pointing at this record.
                    gridProdutoEmbalagem.Reload();

                    ControlUtils.ShowMessageBox("Item excluido com sucesso.");
                }
                catch (Exception ex)
                {
                    entityManager.RollbackTransaction();
                    ControlUtils.ShowApplicationError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Links the packaging chosen in windowProduto to the current record, refusing packagings
        /// that already belong to any equivalence.
        /// </summary>
        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
                    // The packaging's current equivalence Id and description are loaded so the
                    // checks below can tell which record it already belongs to.
                    ProdutoEmbalagemVO produtoEmbalagem = this.txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagemVO.Id,
                                                                                             () => produtoEmbalagemVO.ProdutoEmbalagemEquivalencia.Id,
                                                                                             () => produtoEmbalagemVO.ProdutoEmbalagemEquivalencia.Descricao));
                    if (produtoEmbalagem == null)
                    {
                        throw new Exception("Selecione um Produto");
                    }

                    entityManager.BeginTransaction();

                    ProdutoEmbalagemEquivalenciaVO novaEquivalencia = new ProdutoEmbalagemEquivalenciaVO();
                    // A stub holding only the stored key stands in for the current record, both as
                    // the reference to assign and as the Id to compare with.
                    ManagedEntityUtils.SetPrimaryKey(novaEquivalencia, FormaterUtils.FormatString(this.hiddenEquivalenciaPrimaryKey.StatelessValue));
                    // Example: with current record 7, a packaging already on 7 gets "Embalagem já
                    // inserida", while one on record 3 gets a message naming [3] and its
                    // description. Only packagings with no equivalence pass.
                    if (produtoEmbalagem.ProdutoEmbalagemEquivalencia != null)
                    {
                        if (produtoEmbalagem.ProdutoEmbalagemEquivalencia.Id == novaEquivalencia.Id)
                        {
                            this.txtProdutoEmbalagem.Focus();
                            throw new Exception("Embalagem já inserida.");
                        }
                        this.txtProdutoEmbalagem.Focus();
                        throw new Exception(String.Format("Embalagem já inserida no cadastro de equivalência [{0}] - {1}",
                            produtoEmbalagem.ProdutoEmbalagemEquivalencia.Id,
                            produtoEmbalagem.ProdutoEmbalagemEquivalencia.Descricao));
                    }

                    produtoEmbalagem.ProdutoEmbalagemEquivalencia = novaEquivalencia;
                    // The property expression is passed along with the entity, and the entity was
                    // loaded with only Id and the equivalence fields.
                    entityManager.Save(produtoEmbalagem, () => produtoEmbalagem.ProdutoEmbalagemEquivalencia);
                    entityManager.CommitTransaction();

                    gridProdutoEmbalagem.Reload();
                    // The window closes only on success; on error the message box appears and the
                    // window stays open with focus on the packaging field.
                    windowProduto.Hide();
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowMessageBox(ex.Message);
                }
            }
        }

        /// <summary>
        /// Fills the record by key with its own fields and the base packaging's Id, description,
        /// EAN, unit sigla and brand description, which the base search field needs for display.
        /// </summary>
        private void LoadEquivalencia(string primaryKey)
        {
            ProdutoEmbalagemEquivalenciaVO equivalencia = new ProdutoEmbalagemEquivalenciaVO();
            equivalencia = EntityUtils.FillEntity(equivalencia, primaryKey, ExpressionList.New(() => equivalencia.ProdutoEmbalagemBase.Id,
                () => equivalencia.ProdutoEmbalagemBase.Descricao,
                () => equivalencia.ProdutoEmbalagemBase.Ean,
                () => equivalencia.ProdutoEmbalagemBase.ProdutoUnidade.Sigla,
                () => equivalencia.ProdutoEmbalagemBase.Produto.Marca.Descricao,
                () => equivalencia.Id,
                () => equivalencia.Descricao,
                () => equivalencia.DataAlteracao,
                () => equivalencia.UsuarioAlteracao
                ));

            // Retornar a PrimaryKey
            this.hiddenEquivalenciaPrimaryKey.StatelessValue = equivalencia.PrimaryKey;
            // The key written back above comes from the loaded entity rather than the raw query
            // value, and the controls are then filled from the same entity.
            this.txtCodigo.SetTextValue(equivalencia.Id, false);
            this.txtDescricao.SetTextValue(equivalencia.Descricao, false);
            this.txtDataAlteracao.SetTextValue(equivalencia.DataAlteracao);
            this.txtProdutoEmbalagemBase.SearchEntity(equivalencia.ProdutoEmbalagemBase);
            DisablePrimaryControls();
            // The grid does not auto-load, so this reload is what first shows the linked
            // packagings of an existing record.
            gridProdutoEmbalagem.Reload();
        }

        public void EnablePanels(bool value)
        {
            // Only the packaging panel is toggled; the header fields are controlled separately by
            // BlockEdit and DisablePrimaryControls.
            this.pnlProdutos.Disabled = !value;
        }

        /// <summary>
        /// Finishes the edit. It requires a started record, and it checks description and base
        /// again because the user may have changed them after starting.
        /// </summary>
        public void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(FormaterUtils.FormatString(this.hiddenEquivalenciaPrimaryKey.StatelessValue)))
                {
                    throw new Exception("Cadastro de equivalência não Inicializada.");
                }

                string descricao = txtDescricao.Text;
                if (string.IsNullOrEmpty(descricao))
                {
                    this.txtDescricao.Focus();
                    throw new Exception("Insira um Descrição.");
                }

                ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
                ProdutoEmbalagemVO produtoEmbalagem = this.txtProdutoEmbalagemBase.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagemVO.Id));
                if (produtoEmbalagem == null)
                {
                    throw new Exception("Selecione uma embalagem base.");
                }

                ProdutoEmbalagemEquivalenciaVO equivalencia = new ProdutoEmbalagemEquivalenciaVO();
                // The entity is built from the stored key and MakeLoaded instead of being read
                // back. Description, base, date and user are then overwritten, and EntityUtils
                // saves it in a single operation without an explicit transaction here.
                ManagedEntityUtils.SetPrimaryKey(equivalencia, FormaterUtils.FormatString(this.hiddenEquivalenciaPrimaryKey.StatelessValue));
                equivalencia.MakeLoaded();
                equivalencia.Descricao = descricao;
                equivalencia.ProdutoEmbalagemBase = produtoEmbalagem;
                equivalencia.DataAlteracao = DateTime.Now;
                equivalencia.UsuarioAlteracao = PageUtils.GetUsuarioLogado(this.Page);
                EntityUtils.SaveSingleOperation(equivalencia);

                ControlUtils.ShowMessageBox("Cadastro de equivalencia concluído com sucesso.");
                // The success message is shown first, then the script that destroys the parent
                // container closes the screen.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Without a key no filter is added. With one, rows are limited to packagings whose
        /// equivalence Id equals the current record's Id, taken from a stub built from the hidden
        /// field.
        /// </summary>
        private void gridProdutoEmbalagem_PrepareGridFilters()
        {
            // Popular os pré filtros da tela de consulta
            ProdutoEmbalagemVO entityInstance = new ProdutoEmbalagemVO();
            if (!string.IsNullOrEmpty(FormaterUtils.FormatString(this.hiddenEquivalenciaPrimaryKey.StatelessValue)))
            {
                ProdutoEmbalagemEquivalenciaVO produtoEmbalagemEquivalencia = new ProdutoEmbalagemEquivalenciaVO();
                ManagedEntityUtils.SetPrimaryKey(produtoEmbalagemEquivalencia, FormaterUtils.FormatString(this.hiddenEquivalenciaPrimaryKey.StatelessValue));
                gridProdutoEmbalagem.AddPreFilter(() => entityInstance.ProdutoEmbalagemEquivalencia.Id == produtoEmbalagemEquivalencia.Id);
            }
        }

        /// <summary>
        /// Defines a fixed, unpaged grid ordered by packaging Id, with columns for Id, description
        /// and unit sigla.
        /// </summary>
        private void gridProdutoEmbalagem_Frmload(ConsultaEventArgs args)
        {
            // Popular a grid de consulta para este caso específico:
            // Obter entidade para grid de consulta
            ProdutoEmbalagemVO entityInstance = new ProdutoEmbalagemVO();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            
            // Garantir que o store não vai ser carregado na inicialização e de acordo com os preenchimentos da tela principal
            args.GridPanel.StorePrimary.AutoLoad = false;
            // AutoLoad is off, so the grid fills only through the explicit Reload calls in
            // LoadEquivalencia and the link and unlink handlers, always after the key is known.
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Embalagem",
                Width = 100,
                Alignment = Alignment.Left,
                Renderer = new IntegerRenderer()
            });          


            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Descrição",
                Width = 300,
                Renderer = new TextRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoUnidade.Sigla, new ColumnMetaData()
            {
                Sortable = true,
                Header = "UN.",
                Width = 65,
                Renderer = new TextRenderer()
            });
        }

        /// <summary>
        /// Hides the inherited Master with a cast to WMGenericBase; the explicit cast throws
        /// InvalidCastException if the page runs under any other master type.
        /// </summary>
        public WMGenericBase Master
        {
            get
            {
                return ((WMGenericBase)base.Master);
            }
        }

    }
}
