/*
 * Runs the web page where a person's pending future-delivery items are withdrawn and where past
 * withdrawals are viewed. In Incluir mode, gridProduto lists entered, withdrawn and remaining
 * quantities per packaging from a control view for the chosen client and the logged-in company.
 * Each withdrawal writes or updates an item on one pending operation, which is found or created
 * lazily and held in the RetirarOperacao field, with its key kept in
 * hiddenRetirarOperacaoPrimaryKey between requests. Confirming marks the operation Confirmado and
 * opens a window that either issues a Nota Fiscal Própria or prints a receipt, and stock is then
 * recalculated. In Detalhar mode the page lists the person's operations instead, and each one can
 * be opened, invoiced, printed or cancelled. Cancelling needs a supervisor release and then writes
 * a mirror operation of cancelled items.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.RetirarItem;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.RetirarItem;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.Estoque.Retirada;
using PelnoDex.Domain.Enums.Produto;
using PelnoDex.Domain.Enums.RetirarItem;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Operacoes.RetirarItem;
using PelnoDex.Web.Relatorios.Operacoes.Atendimento;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;
using System.Web.UI;
using static Veltatec.Data.Framework.Filtering.FilterTypeEnum;
using Grids = PelnoDex.Web.UI.Entity.Controls.Grids;
using Columns = PelnoDex.Web.UI.Entity.Controls.Grids.Columns;

namespace PelnoDex.Web.Operacoes.RetirarItem
{
    public partial class FrmRetirarItemOperacao : Gui.Web.Pages.WPGenerica
    {

        #region Persistent Properties

        /// <summary>
        /// The withdrawal operation this request works on. Web Forms builds a new page instance for
        /// each request, so this is null when a request starts. It is filled lazily by
        /// VerificaRetirarOperacao from hiddenRetirarOperacaoPrimaryKey, by GerarNovaRetirada, or
        /// directly from the selected gridOperacaoRetirada row in the Detalhar handlers. Many
        /// methods test it for null to decide whether they must load it first.
        /// </summary>
        private Domain.Entities.Operacao.RetirarItem.RetirarOperacaoVO RetirarOperacao;
        /// <summary>
        /// Client cache filled only by VerificaCliente from hiddenClientePrimaryKey; null means it
        /// has not been loaded in this request.
        /// </summary>
        private Domain.Entities.Cadastro.Cliente.ClienteVO Cliente;
        /// <summary>
        /// Tab id read from the query string on each load. Finalizar and DirecionarParaNotaPropria
        /// prefix it with "parent." before passing it to ShowTabCadOperacao and into the URL of the
        /// page they open.
        /// </summary>
        private string tabId;

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base Master property behind a cast to the generic master page type; the cast
        /// throws InvalidCastException if the page runs under any other master.
        /// </summary>
        public Gui.Master.Pages.WMGenericBase Master => (Gui.Master.Pages.WMGenericBase)base.Master;

        /// <summary>
        /// Supervisor release control, created in OnInit and wired in Page_Load. Through
        /// VerificarLiberacoes it asks which releases the cancellation needs, and it raises
        /// LiberacaoAceita, which performs the cancellation of a confirmed operation.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        /// <summary>
        /// Page mode, set from the encrypted OperacaoTipo query value on every load and defaulting
        /// to Incluir. Incluir lets items be withdrawn into the pending operation. Detalhar
        /// disables those actions and enables the operations tab instead.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }

        #endregion

        #region PageMethods

        /// <summary>
        /// PreInit runs before any control is created, so the grid locking setting placed on the
        /// HTTP context here is in place before the grid panels are built.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(this.Context);
        }

        #endregion

        #region EventsHandler

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The Retirar menu item is created dynamically. Building it in OnInit, with a fixed
            // ID, on every request lets Ext.Net route its direct click event back to
            // menuRetirarProduto_Click after a postback.
            var menuRetirarProduto = new PMenuItem
            {
                ID = "menuRetirarProduto",
                Text = "Retirar",
                IconCls = ""
            };

            menuRetirarProduto.DirectEvents.Click.Event += menuRetirarProduto_Click;
            // Adds the item to the actions menu of gridProduto. DetalharRetirada later disables
            // that menu's button in Detalhar mode.
            this.gridProduto.AddMenuItemAcoes(menuRetirarProduto);

            // The release control is also rebuilt on every Init with a fixed ID, for the same
            // reason. Only the data-filling callback is attached here. The remaining handlers and
            // hidden fields are attached in Page_Load.
            this.OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            this.OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            this.OperacaoLiberacaoControl.PreencherDadosLiberacao += this.PreencherDadosLiberacao;
            this.Viewport1.Controls.Add(this.OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Both the Retirar menu item and a double click on a gridProduto row end here.
        /// </summary>
        protected void menuRetirarProduto_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // In any mode other than Incluir the handler returns silently, which keeps
                // Detalhar read-only even though the double-click wiring stays in place.
                if (OperacaoTipo != OperacaoTipoEnum.Incluir) return;

                RetirarProduto();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Called by the release control while it fills in a release request. Only the note is set
        /// here, so the supervisor sees the request as a withdrawal cancellation.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Cancelamento de Retirada";
        }

        #endregion

        #region PageMethods

        /// <summary>
        /// Runs on every request, including each direct event. It reattaches every server handler
        /// and reconfigures the search fields and grids. Only on the first request does it set up
        /// the client confirmation dialogs, load the client and either open the detail view or
        /// start the pending operation.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Event subscriptions are not kept between requests, so the release control's
            // callbacks must be attached again before any of its direct events can reach this
            // page.
            this.OperacaoLiberacaoControl.LiberacaoAceita += LiberacaoAceita;
            this.OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            // The release control keeps its release keys and grid pre-filters in this page's
            // hidden fields, so they survive between direct events.
            this.OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            this.OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.hiddenLiberacaoPreFilters;

            #region -- Parans --
            // PrimaryKey is a key of the person control view. It is stored here still encrypted
            // and is decrypted only when LoadRetirada uses it below.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                this.hiddenRetirarItemControlePrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
            }

            if (Request.QueryString["TabId"] != null)
            {
                this.tabId = Request.QueryString["TabId"];
            }

            // The query value is encrypted and, once decrypted, holds the enum member's name,
            // which GetEnumByName maps back to OperacaoTipoEnum.
            if (Request.QueryString["OperacaoTipo"] != null)
            {
                this.OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(Request.QueryString["OperacaoTipo"].Decrypt());
            }
            else
            {
                // Opening the page without OperacaoTipo means withdrawing items.
                this.OperacaoTipo = OperacaoTipoEnum.Incluir;
            }
            #endregion


            // The fresh ProdutoEmbalagemVO instances only supply expression trees for data
            // binding. The two unique key expressions let the field resolve what is typed by
            // either Id or Ean.
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            this.txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
            this.txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            this.txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            this.txtProdutoEmbalagem.DefaultTextControl = this.txtProdutoEmbalagemDescricao;
            // The trigger button and special keys open this lookup page through the shared
            // handlers from UserControlsExtension.
            this.txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            this.txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // The client field has no extra unique keys, and its lookup opens the person
            // registration page. Every grid filter below reads the person from this field.
            var cliente = new ClienteVO();
            this.txtCliente.SetDataColumn(() => cliente);
            this.txtCliente.DefaultTextControl = this.txtClienteDescricao;
            this.txtCliente.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            this.txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // These buttons and menu items use server direct events, so they must be reattached on
            // each request like the others.
            this.btnConfirmarRetirada.DirectEvents.Click.Event += btnConfirmarRetirada_Click;
            this.btnConcluirFiscal.DirectEvents.Click.Event += btnConcluirFiscal_Click;
            this.btnConcluirNaoFiscal.DirectEvents.Click.Event += btnConcluirNaoFiscal_Click;
            this.btnRetirarOperacaoDetalhar.DirectEvents.Click.Event += btnRetirarOperacaoDetalhar_Click;
            this.btnRetirarOperacaoDetalharTodos.DirectEvents.Click.Event += btnRetirarOperacaoDetalharTodos_Click;
            this.btnRetirarOperacaoNfe.DirectEvents.Click.Event += btnRetirarOperacaoNfe_Click;
            this.btnRetirarOperacaoComprovante.DirectEvents.Click.Event += btnRetirarOperacaoComprovante_Click;
            // After the quantity is typed, focus moves to the confirm button of the withdrawal
            // window.
            this.txtQuantidadeRetirada.SetNextFocusComponent(this.btnConfirmarRetirada);

            #region gridProduto
            // PrepareGrid builds the columns, PrepareGridFilters adds the company and person
            // pre-filters, and AlterCriteria adds the remaining-quantity condition to each query.
            gridProduto.PrepareGrid += gridProduto_FrmLoad;
            this.gridProduto.GridPanel.HiddenPreFilters = this.gridProdutoHiddenPreFilters;
            gridProduto.PrepareGridFilters += gridProduto_PrepareGridFilters;
            this.gridProduto.GridPanel.AlterCriteria += gridProdutos_AlterCriteria;
            // Double-clicking a row blocks the screen while the direct event runs and unblocks it
            // when the event completes. The event reuses menuRetirarProduto_Click, so it shares
            // that method's Incluir-only check.
            this.gridProduto.GridPanel.DirectEvents.RowDblClick.Before += ExtHelper.BlockScreen();
            this.gridProduto.GridPanel.DirectEvents.RowDblClick.Event += menuRetirarProduto_Click; ;
            this.gridProduto.GridPanel.DirectEvents.RowDblClick.Complete += ExtHelper.UnblockScreen();
            #endregion

            #region gridOperacaoRetirada
            // Double-clicking an operation row opens its items, through the same Detalhar-only
            // handler as the menu item.
            this.gridOperacaoRetirada.DirectEvents.RowDblClick.Before += ExtHelper.BlockScreen();
            this.gridOperacaoRetirada.DirectEvents.RowDblClick.Event += btnRetirarOperacaoDetalhar_Click;
            this.gridOperacaoRetirada.DirectEvents.RowDblClick.Complete += ExtHelper.UnblockScreen();
            #endregion

            #region gridRetirado
            // gridRetirado lists withdrawn items. In Incluir mode these are the items of the
            // current operation, and in Detalhar mode they are items of confirmed operations.
            this.gridRetirado.PrepareGrid += gridRetirado_FrmLoad;
            this.gridRetirado.HiddenPreFilters = this.gridRetiradoHiddenPreFilters;
            gridRetirado.PrepareGridFilters += gridRetirado_PrepareGridFilters;
            #endregion

            #region gridOperacaoRetirada
            // gridOperacaoRetirada lists the client's operations. Its tab is hidden outside
            // Detalhar.
            gridOperacaoRetirada.PrepareGrid += gridOperacaoRetirada_FrmLoad;
            this.gridOperacaoRetirada.HiddenPreFilters = this.gridOperacaoRetiradaHiddenPreFilters;
            gridOperacaoRetirada.PrepareGridFilters += gridOperacaoRetirada_PrepareGridFilters;
            #endregion


            // Client-side listeners and the initial load are set up only on the first request.
            // Direct events that follow run only the server handlers registered above.
            if (!IsPostBack)
            {
                // ConfirmYesNoConfigure builds a client handler that asks the question and then
                // calls the named DirectMethod with the answer. That is why those methods take a
                // bool and return at once when it is false.
                this.btnConfirmar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente confirmar a Retirada?", btnConfirmar_Click);
                this.btnCancelar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente cancelar a Retirada?", btnCancelar_Click);
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                this.btnRetirarOperacaoCancelar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente cancelar a operação de retirada?", cancelarOperacaoRetirada_Click);
                this.btnCancelarProdutoRetirado.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente Cancelar a retirada do produto selecionado nessa operação?", btnCancelarProdutoRetirado_Click);
                // Plain assignment rather than append. The window's cancel button only hides the
                // window, and any item already saved stays saved.
                this.btnCancelarRetirada.Listeners.Click.Handler = ExtHelper.Hide(this.windowRetirada);

                // The key is still encrypted at this point. It is decrypted only when present, and
                // LoadRetirada then fills the client field from it.
                if (!StringUtils.IsEmpty(this.hiddenRetirarItemControlePrimaryKey.StatelessValue.FormatString()))
                {
                    LoadRetirada(EncryptUtils.Decrypt(this.hiddenRetirarItemControlePrimaryKey.StatelessValue.FormatString()));
                }

                // Detalhar opens straight into the read-only layout. Otherwise the operations tab
                // is hidden and Iniciar finds or creates the pending operation right away, so the
                // code and date fields show it.
                if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                {
                    DetalharRetirada();
                }
                else
                {
                    this.tabPanel.HideTabStripItem(this.pnlOperacaoRetirada);
                    this.Iniciar();
                }
            }
        }

        /// <summary>
        /// DirectMethod reached from the confirmation dialog of btnConfirmar; result is false when
        /// the user answers no.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.RetirarItem", ShowMask = true)]
        public void btnConfirmar_Click(bool result)
        {
            try
            {
                if (!result) return;

                // One entity manager and one transaction cover the checks and the save. The state
                // check and the update therefore read the same data, and any exception rolls back
                // everything.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // The order matters. First the operation must still be pending, then every
                        // item must belong to the operation's person, then at least one item must
                        // exist. Only after that is the operation stamped and marked Confirmado.
                        VerificarRetirarOperacaoEstado(em);
                        VerificarRetirarOperacaoPessoa(em, this.RetirarOperacao);
                        VerificaItens(em);
                        // The date is overwritten with the confirmation time. Finalizar later
                        // passes this date to the stock recalculation.
                        this.RetirarOperacao.Data = DateTime.Now;
                        this.RetirarOperacao.Usuario = PageUtils.GetUsuarioLogado(Page);
                        this.RetirarOperacao.Estado = RetiradaOperacaoEnum.Confirmado;
                        this.RetirarOperacao.IsConfirmado = true;
                        // Only these four properties are written, so the rest of the operation's
                        // columns are left untouched.
                        em.Save(this.RetirarOperacao, () => this.RetirarOperacao.Data, () => this.RetirarOperacao.Usuario, () => this.RetirarOperacao.IsConfirmado, () => this.RetirarOperacao.Estado);

                        em.CommitTransaction();

                        // The conclusion window, with its fiscal and non-fiscal choices, opens
                        // only after the commit succeeds. On failure the inner catch rolls back
                        // and reports the error, and the window stays closed.
                        this.windowConcluir.Show();
                    }
                    catch (Exception ex)
                    {
                        em.RollbackTransaction();
                        ControlUtils.ShowNotificationError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Server click of the withdrawal window's confirm button. It checks packaging, client and
        /// quantity in that order, puts focus on the first invalid field and stops there, and only
        /// then calls ConfirmarRetirada.
        /// </summary>
        private void btnConfirmarRetirada_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var produtoEmbalagem = new ProdutoEmbalagemVO();
                // GetEntity resolves what was typed in the field and loads only Id and Descricao.
                // Descricao is needed later for the item's note. Null means nothing matched.
                var produtoEmbalagemSearch = this.txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.Id, () => produtoEmbalagem.Descricao));
                if (produtoEmbalagemSearch == null)
                {
                    ControlUtils.ShowNotificationError("Produto Embalagem inválido");
                    this.txtProdutoEmbalagem.Focus();
                    return;
                }

                var cliente = new ClienteVO();
                // Only the client's Pessoa Id is loaded. Operations and items are keyed by the
                // person, not by the client record.
                var pessoaSearch = this.txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => cliente.Pessoa.Id));
                if (pessoaSearch == null)
                {
                    ControlUtils.ShowNotificationError("Pessoa inválida");
                    this.txtCliente.Focus();
                    return;
                }

                // Zero or negative is refused. For example, the 0 that RetirarProduto puts in the
                // field is rejected until the user types a quantity.
                decimal quantidade = this.txtQuantidadeRetirada.GetDecimalValue();
                if (quantidade <= 0)
                {
                    ControlUtils.ShowNotificationError("Quantidade de retirada inválida");
                    this.txtQuantidadeRetirada.Focus();
                    return;
                }

                ConfirmarRetirada(pessoaSearch.Pessoa, produtoEmbalagemSearch, quantidade);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// DirectMethod for the page's cancel button. It passes no operation, person or company to
        /// ApagarRetiradasNaoConfirmadas, so that business method decides what unconfirmed data it
        /// removes. The page then closes its parent tab.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.RetirarItem", ShowMask = true)]
        public void btnCancelar_Click(bool result)
        {
            try
            {
                if (!result) return;

                RetirarItemBusiness.ApagarRetiradasNaoConfirmadas();

                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// DirectMethod that removes one withdrawn item from the pending operation after the user
        /// confirms.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.RetirarItem", ShowMask = true)]
        public void btnCancelarProdutoRetirado_Click(bool result)
        {
            try
            {
                if (!result) return;

                // Checks the state in its own short transaction and refuses if the operation has
                // already been confirmed or has left Aberto. The delete below runs outside that
                // transaction.
                VerificarRetirarOperacaoEstado();

                var rowSelectionModel = this.gridRetirado.RowSelecionModel;
                // A negative index means no row is selected, which leads to the message in the
                // else branch.
                if (rowSelectionModel.SelectedIndex >= 0)
                {
                    var retirarOperacaoItem = new RetirarOperacaoItemVO();
                    // The selected row identifies the item. Company and packaging are loaded with
                    // it, and a null result is reported as a grid read error.
                    var itemSearch = gridRetirado.GetSelectedEntity<RetirarOperacaoItemVO>(ExpressionList.New(
                        () => retirarOperacaoItem.Empresa.Id,
                        () => retirarOperacaoItem.ProdutoEmbalagem.Id,
                        () => retirarOperacaoItem.ProdutoEmbalagem.Descricao
                    ));
                    if (itemSearch == null)
                    {
                        throw new Exception(@"Erro na recuperação grid Item.");
                    }

                    EntityUtils.DeleteSingleOperation(itemSearch);

                    ControlUtils.ShowNotification("Item cancelado com sucesso.", Ext.Net.Icon.Accept);
                    // Reloads both grids so the remaining quantities and the withdrawn list
                    // reflect the deletion.
                    gridProduto.ReloadGrid();
                    gridRetirado.Reload();
                }
                else throw new Exception(@"Selecione um produto para cancelar.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Fiscal choice in the conclusion window. On success the page's tab is closed. On failure
        /// the window is hidden, and the operation stays Confirmado because btnConfirmar_Click
        /// already committed that.
        /// </summary>
        private void btnConcluirFiscal_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                Finalizar(true);

                ControlUtils.ShowNotification("Retirada realizada com sucesso.", Ext.Net.Icon.Accept);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
                this.windowConcluir.Hide();
            }
        }

        /// <summary>
        /// Non-fiscal choice: prints the receipt and recalculates stock through Finalizar, then
        /// closes the tab. On failure only the window is hidden.
        /// </summary>
        private void btnConcluirNaoFiscal_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                Finalizar();

                ControlUtils.ShowNotification("Retirada realizada com sucesso.", Ext.Net.Icon.Accept);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
                this.windowConcluir.Hide();
            }
        }

        /// <summary>
        /// Opens the items of one operation in Detalhar mode and does nothing in other modes. It
        /// loads the selected operation's Id and Empresa, pre-filters gridRetirado to that
        /// operation, stores its key, enables the withdrawn panel and switches to the third tab
        /// before a synchronous reload.
        /// </summary>
        private void btnRetirarOperacaoDetalhar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                if (this.OperacaoTipo != OperacaoTipoEnum.Detalhar) return;

                // The first selection model is assumed to be a RowSelectionModel. A negative
                // SelectedIndex means no row is selected, and that is reported as an error.
                var rowSelectionModel = this.gridOperacaoRetirada.SelectionModel[0] as Ext.Net.RowSelectionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                var retirarOperacao = new RetirarOperacaoVO();
                this.RetirarOperacao = this.gridOperacaoRetirada.GetSelectedEntity<RetirarOperacaoVO>(ExpressionList.New(() => retirarOperacao.Id, () => retirarOperacao.Empresa.Id));

                var retirarOperacaoItem = new RetirarOperacaoItemVO();
                // Pre-filters gridRetirado by the operation id, so only that operation's items are
                // loaded by the reload below.
                this.gridRetirado.AddPreFilter(() => retirarOperacaoItem.RetirarOperacao.Id, this.RetirarOperacao.Id, true);
                this.hiddenRetirarOperacaoPrimaryKey.StatelessValue = this.RetirarOperacao.PrimaryKey;

                this.pnlRetirado.Disabled = false;
                this.tabPanel.ActiveTabIndex = 2;

                this.gridRetirado.ReloadSync();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Clears the stored operation key and reloads gridRetirado without adding an operation
        /// pre-filter here. The rows shown then depend only on the filters from
        /// gridRetirado_PrepareGridFilters.
        /// </summary>
        private void btnRetirarOperacaoDetalharTodos_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var retirarOperacaoItem = new RetirarOperacaoItemVO();

                this.hiddenRetirarOperacaoPrimaryKey.StatelessValue = "";

                this.tabPanel.ActiveTabIndex = 2;

                this.gridRetirado.ReloadSync();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Loads only the invoice key fields of the selected operation. If an invoice exists, the
        /// user is offered to open it through DirecionarParaNotaPropria. Otherwise the user is
        /// asked to issue one through RetirarOperacaoNfe. Each answer arrives in a later direct
        /// call.
        /// </summary>
        void btnRetirarOperacaoNfe_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = this.gridOperacaoRetirada.SelectionModel[0] as Ext.Net.RowSelectionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                var retirarOperacao = new RetirarOperacaoVO();
                this.RetirarOperacao = this.gridOperacaoRetirada.GetSelectedEntity<RetirarOperacaoVO>(ExpressionList.New(() => retirarOperacao.NotaFiscalPropria.Numero, () => retirarOperacao.NotaFiscalPropria.Serie, () => retirarOperacao.NotaFiscalPropria.Modelo.Id, () => retirarOperacao.NotaFiscalPropria.Empresa.Id));

                if (this.RetirarOperacao.NotaFiscalPropria != null)
                {
                    MessageUtils.ConfirmYesNo("Confirmação", "Nota Fiscal Própria já emitida para esta operação.\n Deseja abri-lá?", DirecionarParaNotaPropria);
                }
                else
                {
                    MessageUtils.ConfirmYesNo("Confirmação", "Deseja realmente emitir Nota Fiscal Própria?", RetirarOperacaoNfe);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Asks for confirmation only. The selected row is read later, in
        /// RetirarOperacaoComprovante.
        /// </summary>
        void btnRetirarOperacaoComprovante_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            MessageUtils.ConfirmYesNo("Confirmação", "Deseja realmente gerar Comprovante?", RetirarOperacaoComprovante);
        }

        /// <summary>
        /// First stage of cancelling a confirmed operation, run after the user confirms. The actual
        /// cancellation happens later, in LiberacaoAceita, once the supervisor release control
        /// accepts.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.RetirarItem", ShowMask = true)]
        public void cancelarOperacaoRetirada_Click(bool result)
        {
            try
            {
                if (!result) return;

                var rowSelectionModel = this.gridOperacaoRetirada.SelectionModel[0] as Ext.Net.RowSelectionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowNotificationError("É necessário selecionar uma linha do grid!");
                    return;
                }

                var retirarOperacao = new RetirarOperacaoVO();
                // State and cancellation link are read from the database by the selected record
                // id, not from the grid row, so a change made elsewhere is noticed.
                RetirarOperacaoVO retirarOperacaoSearch = EntityUtils.GetEntityByCriteria(
                    retirarOperacao,
                    ExpressionList.New(
                        () => retirarOperacao.Estado,
                        () => retirarOperacao.RetirarOperacaoCancelamento.Operacao.Id,
                        () => retirarOperacao.RetirarOperacaoCancelamento.Operacao.Empresa.Id
                    ),
                    DetachedCriteria.NewFromKeys<RetirarOperacaoVO>(
                        retirarOperacao,
                        rowSelectionModel.SelectedRecordID
                    )
                );

                // Only an operation in Confirmado with no cancellation link passes. An EmitidaNFe
                // operation is refused, and so is a Confirmado operation that was already
                // cancelled.
                if (retirarOperacaoSearch.Estado != RetiradaOperacaoEnum.Confirmado ||
                    retirarOperacaoSearch.RetirarOperacaoCancelamento != null)
                {
                    throw new Exception("Só é possivel cancelar uma Operação de Retirada que tenha o estado Confirmado");
                }

                // Must be set before OnVerificarLiberacoes. VerificarLiberacoes loads the
                // operation through VerificaRetirarOperacao, which reads this hidden key and would
                // create a new pending operation if the key were empty.
                this.hiddenRetirarOperacaoPrimaryKey.SetValueCall(retirarOperacaoSearch.PrimaryKey);

                // Clears releases left from an earlier request, so the check below starts from an
                // empty set.
                this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Callback of the release control. It makes sure RetirarOperacao is loaded and adds the
        /// release that SupervisorOperacaoLiberacaoBusiness builds for it.
        /// </summary>
        private void VerificarLiberacoes()
        {
            VerificaRetirarOperacao();

            this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ConfirmarRetiradaItem(RetirarOperacao));
        }

        /// <summary>
        /// Callback raised by the release control once the release is accepted. In one transaction
        /// it creates a cancellation operation that mirrors each item of the selected confirmed
        /// operation, then links that new operation to the original. After the commit it reloads
        /// the grids and recalculates stock.
        /// </summary>
        private void LiberacaoAceita()
        {
            using (IEntityManager _em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    // The grid selection is read again in this later request, so it must still be
                    // the row chosen in cancelarOperacaoRetirada_Click. An empty selection returns
                    // before any transaction starts.
                    var rowSelectionModel = this.gridOperacaoRetirada.SelectionModel[0] as Ext.Net.RowSelectionModel;
                    if (rowSelectionModel.SelectedIndex < 0)
                    {
                        ControlUtils.ShowNotificationError("É necessário selecionar uma linha do grid!");
                        return;
                    }

                    var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                    _em.BeginTransaction();

                    var retirarOperacao = new RetirarOperacaoVO();
                    // Reads the original inside the transaction. It loads Pessoa and Empresa for
                    // the new operation and Data for the note text below.
                    RetirarOperacaoVO retirarOperacaoSearch = EntityUtils.GetEntityByCriteria<RetirarOperacaoVO>(
                        _em,
                        retirarOperacao,
                        ExpressionList.New(
                            () => retirarOperacao.Id,
                            () => retirarOperacao.Pessoa.Id,
                            () => retirarOperacao.Empresa.Id,
                            () => retirarOperacao.Estado,
                            () => retirarOperacao.NotaFiscalPropria.Numero,
                            () => retirarOperacao.Data
                        ),
                        DetachedCriteria.NewFromKeys<RetirarOperacaoVO>(
                            retirarOperacao,
                            rowSelectionModel.SelectedRecordID
                        )
                    );

                    var retirarOperacaoItem = new RetirarOperacaoItemVO();
                    // Loads every item of the original, each with its packaging and quantity.
                    var itensSearch = _em.GetAllList<RetirarOperacaoItemVO>(
                        retirarOperacaoItem,
                        ExpressionList.New(
                            () => retirarOperacaoItem.ProdutoEmbalagem.Id,
                            () => retirarOperacaoItem.Quantidade
                        ),
                        DetachedCriteria.New(
                            () => retirarOperacaoItem.RetirarOperacao.Id == retirarOperacaoSearch.Id,
                            () => retirarOperacaoItem.RetirarOperacao.Empresa.Id == retirarOperacaoSearch.Empresa.Id
                            )
                        );

                    // The new operation has the original's person and company, the logged-in user
                    // and state CanceladoRetirada.
                    var operacaoCancelamento = RetirarItemBusiness.GerarRetirarOperacao(_em, retirarOperacaoSearch.Pessoa,
                        retirarOperacaoSearch.Empresa, usuarioLogado,
                        "Operação de Cancelamento de Retirada", RetiradaOperacaoEnum.CanceladoRetirada, true
                    );
                    // The note names the original operation's id and date, so each mirrored item
                    // can be traced back to it.
                    var observacao =
                        $"Cancelamento deste Item à Retirar foi evetuado devido ao cancelamento da Operação de Retirada [{retirarOperacaoSearch.Id}] - [{retirarOperacaoSearch.Data.FormatDateTime()}]";
                    // One CanceladoRetirada item is written per original item, with the same
                    // packaging and quantity. For example, an original with packaging 10 × 3 and
                    // packaging 12 × 1 yields a cancellation operation with items of 3 and 1.
                    foreach (var itemSearch in itensSearch)
                    {
                        RetirarItemBusiness.GerarRetirarOperacaoItem(_em, operacaoCancelamento, operacaoCancelamento.Empresa,
                            operacaoCancelamento.Pessoa, itemSearch.ProdutoEmbalagem, itemSearch.Quantidade,
                            RetirarItemOperacaoEnum.CanceladoRetirada, true, observacao);
                    }

                    // Only these three properties are saved. cancelarOperacaoRetirada_Click and
                    // RetirarOperacaoNfe test RetirarOperacaoCancelamento to refuse a second
                    // cancellation or a new invoice.
                    retirarOperacaoSearch.RetirarOperacaoCancelamento = operacaoCancelamento;
                    retirarOperacaoSearch.UsuarioCancelamento = usuarioLogado;
                    retirarOperacaoSearch.DataCancelamento = DateTime.Now;
                    _em.Save(retirarOperacaoSearch, () => retirarOperacaoSearch.UsuarioCancelamento, () => retirarOperacaoSearch.DataCancelamento, () => retirarOperacaoSearch.RetirarOperacaoCancelamento);

                    _em.CommitTransaction();

                    // Grids reload only after the commit, so they show the saved cancellation.
                    this.gridOperacaoRetirada.Reload();
                    this.gridProduto.ReloadGrid();
                    // Stock is recalculated after the commit, outside the transaction, for each
                    // distinct packaging. For example, items on packagings 10, 10 and 12 pass {10,
                    // 12}. The call uses the original operation's id and the cancellation
                    // operation's date.
                    EstoqueBusiness.ExecuteProcedureCalcularEstoque(retirarOperacaoSearch.Empresa, retirarOperacaoSearch.Id,
                        itensSearch.Select(x => x.ProdutoEmbalagem.Id).Distinct(), new[]
                        {
                        TipoOperacaoEstoqueEnum.EntregaFuturaRetirada
                        }, null, operacaoCancelamento.Data, null
                    );
                }
                catch (Exception ex)
                {
                    _em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        /// <summary>
        /// DirectMethod that issues an invoice for the selected operation once the user confirms.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.RetirarItem", ShowMask = true)]
        public void RetirarOperacaoNfe(bool result)
        {
            try
            {
                if (!result) return;

                var retirarOperacao = new RetirarOperacaoVO();
                // Loads state, invoice key and cancellation link of the selected row. Assigning
                // the field matters: Finalizar's VerificaRetirarOperacao then returns at once, so
                // the invoice is made for this row and not for the operation in the hidden key.
                this.RetirarOperacao = this.gridOperacaoRetirada.GetSelectedEntity<RetirarOperacaoVO>(ExpressionList.New(() => retirarOperacao.Id, () => retirarOperacao.Estado, () => retirarOperacao.NotaFiscalPropria.Numero, () => retirarOperacao.NotaFiscalPropria.Serie, () => retirarOperacao.NotaFiscalPropria.Modelo.Id, () => retirarOperacao.NotaFiscalPropria.Empresa.Id, () => retirarOperacao.RetirarOperacaoCancelamento.Id));

                // State EmitidaNFe is only set together with a Nota Fiscal Própria in Finalizar, so
                // either condition means an invoice was already issued.
                if (this.RetirarOperacao.NotaFiscalPropria != null || this.RetirarOperacao.Estado == RetiradaOperacaoEnum.EmitidaNFe)
                {
                    throw new Exception("Nota Fiscal Própria já emitida para esta operação.");
                }

                // Cancelled operations, whether invoiced or not, cannot be invoiced. A cancelled
                // original keeps its state and carries the link to its cancellation.
                if (this.RetirarOperacao.Estado == RetiradaOperacaoEnum.CanceladoRetirada || this.RetirarOperacao.Estado == RetiradaOperacaoEnum.CanceladoVenda || this.RetirarOperacao.RetirarOperacaoCancelamento != null) {
                    throw new Exception("Não é possivel emitir Nota Fiscal Propria para uma Operacão Cancelada.");
                }
                // Issues the invoice, opens its tab and recalculates stock. An exception from
                // Finalizar skips the reload and is shown by the catch below.
                Finalizar(true);

                this.gridOperacaoRetirada.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// DirectMethod that opens an existing invoice once the user agrees.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.RetirarItem", ShowMask = true)]
        public void DirecionarParaNotaPropria(bool result)
        {
            try
            {
                if (!result) return;

                var retirarOperacao = new RetirarOperacaoVO();
                // Loads the invoice's Numero, Empresa, Modelo and Serie, from which the PrimaryKey
                // encrypted into the URL below is formed.
                this.RetirarOperacao = this.gridOperacaoRetirada.GetSelectedEntity<RetirarOperacaoVO>(ExpressionList.New(() => retirarOperacao.NotaFiscalPropria.Numero, () => retirarOperacao.NotaFiscalPropria.Empresa.Id, () => retirarOperacao.NotaFiscalPropria.Modelo.Id, () => retirarOperacao.NotaFiscalPropria.Serie));

                this.tabId = "parent." + this.tabId;

                var page = Core.Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                // Opens the invoice page in Detalhar mode with encrypted key and mode. Finalizar,
                // by contrast, opens a newly issued invoice in Editar mode.
                ControlUtils.ShowTabCadOperacao(this.tabId, null, "Nota Fiscal Própria", Page, $"{page.Url}?PrimaryKey={this.RetirarOperacao.NotaFiscalPropria.PrimaryKey.Encrypt()}&OperacaoTipo={OperacaoTipoEnum.Detalhar.GetValueAsString().Encrypt()}&TabId={this.tabId}&MenuId={this.MenuId}");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// DirectMethod that prints the receipt for the selected operation once the user confirms.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.RetirarItem", ShowMask = true)]
        public void RetirarOperacaoComprovante(bool result)
        {
            try
            {
                if (!result) return;

                var rowSelectionModel = this.gridOperacaoRetirada.SelectionModel[0] as Ext.Net.RowSelectionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                var retirarOperacao = new RetirarOperacaoVO();
                // Sets RetirarOperacao to the selected row with its Id and Empresa. Finalizar's
                // non-fiscal branch prints for it, and the item query uses both keys.
                this.RetirarOperacao = this.gridOperacaoRetirada.GetSelectedEntity<RetirarOperacaoVO>(ExpressionList.New(() => retirarOperacao.Id, () => retirarOperacao.Empresa.Id));

                Finalizar();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Shows the pending operation when the page first opens in Incluir mode.
        /// VerificaRetirarOperacao loads it by hidden key or finds or creates one for the client.
        /// The code and date fields are then filled and the panels and confirm button enabled.
        /// Errors become notifications, and the controls stay as they were.
        /// </summary>
        private void Iniciar()
        {
            try
            {
                VerificaRetirarOperacao();

                this.txtCodigo.SetTextValue(this.RetirarOperacao.Id);
                this.txtData.SetTextValue(this.RetirarOperacao.Data);
                this.pnlProduto.Disabled = false;
                this.pnlRetirado.Disabled = false;
                this.btnConfirmar.Disabled = false;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Prepares and shows the withdrawal window. All fields in the window are cleared first. If
        /// a gridProduto row is selected, its packaging is searched into the packaging field. With
        /// no selection the field stays empty for the user to search.
        /// </summary>
        private void RetirarProduto()
        {
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowRetirada);

            var rowSelectionModel = this.gridProduto.GridPanel.RowSelecionModel;
            if (rowSelectionModel.SelectedIndex >= 0)
            {
                var retirarItemControleVW = new RetirarOperacaoItemControleVW();
                var retirarItemControleVWSearch = this.gridProduto.GetSelectedEntity<RetirarOperacaoItemControleVW>(ExpressionList.New(() => retirarItemControleVW.ProdutoEmbalagem.Id, () => retirarItemControleVW.ProdutoEmbalagem.Descricao));
                if (retirarItemControleVWSearch != null)
                {
                    this.txtProdutoEmbalagem.SearchEntity(retirarItemControleVWSearch.ProdutoEmbalagem);
                }
            }

            this.txtQuantidadeRetirada.Focus();
            // Quantity is reset to 0, which btnConfirmarRetirada_Click rejects until the user
            // types a real value.
            this.txtQuantidadeRetirada.SetTextValue(0);
            this.windowRetirada.Show();
        }

        /// <summary>
        /// Takes the decrypted key of a person control view row and reads its person. It then finds
        /// the client of that person, stores the client's key and loads it into txtCliente. Every
        /// grid filters on txtCliente, so this decides what all three grids show.
        /// </summary>
        private void LoadRetirada(string primaryKey)
        {
            var retirarOperacaoPessoaControle = new RetirarOperacaoPessoaControleVW();
            retirarOperacaoPessoaControle = EntityUtils.FillEntity<RetirarOperacaoPessoaControleVW>(retirarOperacaoPessoaControle, primaryKey, ExpressionList.New(() => retirarOperacaoPessoaControle.Pessoa.Id));

            var clienteSearch = new ClienteVO();
            clienteSearch = EntityUtils.GetEntityByCriteria<ClienteVO>(clienteSearch, ExpressionList.New(() => clienteSearch.Id, () => clienteSearch.Pessoa.Id, () => clienteSearch.Pessoa.NomeRazao), DetachedCriteria.New(() => clienteSearch.Pessoa.Id == retirarOperacaoPessoaControle.Pessoa.Id));

            this.hiddenClientePrimaryKey.SetValueCall(clienteSearch.PrimaryKey);
            txtCliente.SearchEntity<ClienteVO>(clienteSearch);
        }

        /// <summary>
        /// Read-only layout for Detalhar. Both action menus are disabled, code and date are hidden,
        /// confirm and cancel are removed and Voltar is shown.
        /// </summary>
        private void DetalharRetirada()
        {
            this.gridProduto.btnAcoes.Disabled = true;
            this.btnRetiradoAcoes.Disabled = true;
            this.pnlProduto.Disabled = false;
            this.pnlRetirado.Disabled = false;
            this.pnlCodigo.Hide();
            this.pnlData.Hide();
            this.btnConfirmar.Visible = false;
            this.btnCancelar.Visible = false;
            this.btnVoltar.Show();

            this.gridRetirado.Reload();
        }

        /// <summary>
        /// Concludes the operation. Fiscal issues a Nota Fiscal Própria, saves it and moves the
        /// operation to EmitidaNFe in one transaction, then opens the invoice tab. Non-fiscal only
        /// prints the receipt. Both then recalculate stock for the operation's items.
        /// </summary>
        private void Finalizar(bool isFiscal = false)
        {
            // The prefixed id is used both by the invoice tab and by the receipt printing below.
            this.tabId = "parent." + this.tabId;
            if (isFiscal)
            {
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // Returns at once when a caller has already set RetirarOperacao. Otherwise
                        // it loads the operation from the hidden key inside this transaction.
                        VerificaRetirarOperacao(em);
                        var retirarOperacao = new RetirarOperacaoVO();
                        // Adds Pessoa and Data to the current operation object. Data is used later
                        // as the date of the stock recalculation.
                        this.RetirarOperacao = EntityUtils.FillEntity<RetirarOperacaoVO>(this.RetirarOperacao, ExpressionList.New(() => retirarOperacao.Pessoa.Id, () => retirarOperacao.Data));

                        var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                        var cliente = new ClienteVW();
                        cliente = EntityUtils.GetEntityByCriteria<ClienteVW>(em, cliente, ExpressionList.New(() => cliente.Fone.Fone, () => cliente.Pessoa.NomeRazao), DetachedCriteria.New(() => cliente.Pessoa.Id == this.RetirarOperacao.Pessoa.Id));
                        cliente = ClienteBusiness.GetClienteVW(em, cliente);

                        // The invoice is generated and then adapted inside the same transaction,
                        // so a failure in either leaves nothing saved.
                        var notaFiscalPropria = RetirarItemBusiness.GerarNotaPropriaRetirada(em, this.RetirarOperacao, usuarioLogado);

                        notaFiscalPropria = RetirarItemBusiness.AdaptarNotaFiscalEntrega(em, notaFiscalPropria);

                        this.RetirarOperacao.NotaFiscalPropria = notaFiscalPropria;
                        // EmitidaNFe marks the invoice as issued. RetirarOperacaoNfe and
                        // btnRetirarOperacaoNfe_Click rely on this.
                        this.RetirarOperacao.Estado = RetiradaOperacaoEnum.EmitidaNFe;

                        // The invoice is saved first, then the operation that references it. Only
                        // the link and the state are written on the operation.
                        em.Save(notaFiscalPropria);
                        em.Save(this.RetirarOperacao, () => this.RetirarOperacao.NotaFiscalPropria, () => this.RetirarOperacao.Estado);

                        em.CommitTransaction();

                        var page = Core.Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                        // Opens the new invoice in Editar mode after the commit.
                        ControlUtils.ShowTabCadOperacao(this.tabId, null, "Nota Fiscal Própria", Page, $"{page.Url}?PrimaryKey={notaFiscalPropria.PrimaryKey.Encrypt()}&OperacaoTipo={OperacaoTipoEnum.Editar.GetValueAsString().Encrypt()}&TabId={this.tabId}&MenuId={this.MenuId}");
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            else
            {
                // Non-fiscal path: prints the receipt in a tab. No entity is saved, and the
                // operation's state does not change.
                CondicionalReportUtils.PrintEntregaFuturaRetiradaTab(Page, tabId, RetirarOperacao);
            }

            var retirarOperacaoItem = new RetirarOperacaoItemVO();
            // Runs after either branch. Only packaging ids are loaded, for all items of the
            // operation in its company.
            var itens = EntityUtils.GetAll(retirarOperacaoItem, ExpressionList.New(() => retirarOperacaoItem.ProdutoEmbalagem.Id), DetachedCriteria.New(() =>
                            retirarOperacaoItem.RetirarOperacao.Id == RetirarOperacao.Id,
                            () => retirarOperacaoItem.RetirarOperacao.Empresa.Id == RetirarOperacao.Empresa.Id
                        )
                    ).ToList();

            // Distinct packaging ids go to the stock procedure with the operation's date. For
            // example, three items on packagings 5, 5 and 8 pass {5, 8}.
            EstoqueBusiness.ExecuteProcedureCalcularEstoque(RetirarOperacao.Empresa, RetirarOperacao.Id, itens.Select(x => x.ProdutoEmbalagem.Id).Distinct(), new[]
            {
                TipoOperacaoEstoqueEnum.EntregaFuturaRetirada
            }, null, RetirarOperacao.Data, null
         );
        }

        /// <summary>
        /// Saves one withdrawal for a person and packaging on the pending operation, in one
        /// transaction. The state check, the remaining-quantity check and the write see the same
        /// data, and any exception rolls back and is rethrown to btnConfirmarRetirada_Click.
        /// </summary>
        private void ConfirmarRetirada(PessoaVO pessoa, ProdutoEmbalagemVO produtoEmbalagem, decimal quantidade)
        {
            using (IEntityManager _em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {

                try
                {
                    _em.BeginTransaction();
                    // Also loads or creates RetirarOperacao, and refuses if the operation was
                    // finished in another tab.
                    VerificarRetirarOperacaoEstado(_em);

                    var empresa = PageUtils.GetEmpresaLogada(Page);

                    var retirarItemControleVW = new RetirarOperacaoItemControleVW();
                    // The control view row for this person, packaging and logged-in company that
                    // is not concluded supplies QuantidadeRestante. No such row means the item is
                    // concluded or unknown.
                    RetirarOperacaoItemControleVW retirarItemControleVWSearch = EntityUtils.GetEntityByCriteria<RetirarOperacaoItemControleVW>(_em, retirarItemControleVW, ExpressionList.New(() => retirarItemControleVW.Pessoa.Id, () => retirarItemControleVW.ProdutoEmbalagem.Id, () => retirarItemControleVW.QuantidadeEntrada, () => retirarItemControleVW.QuantidadeSaida, () => retirarItemControleVW.QuantidadeRestante), DetachedCriteria.New(() => retirarItemControleVW.Pessoa.Id == pessoa.Id, () => retirarItemControleVW.ProdutoEmbalagem.Id == produtoEmbalagem.Id, () => retirarItemControleVW.Empresa.Id == empresa.Id, () => retirarItemControleVW.IsConcluido == false));
                    if (retirarItemControleVWSearch == null)
                    {
                        throw new Exception("Item já finalizado ou não existente.");
                    }
                    var retirarItemVO = new RetirarOperacaoItemVO();
                    // Looks for an item of this same operation with the same person and packaging.
                    // If one exists, its quantity is replaced instead of adding a second item.
                    RetirarOperacaoItemVO retirarItemSearch = EntityUtils.GetEntityByCriteria<RetirarOperacaoItemVO>(_em, retirarItemVO, ExpressionList.New(() => retirarItemVO.Id, () => retirarItemVO.Empresa.Id, () => retirarItemVO.Quantidade), DetachedCriteria.New(() => retirarItemVO.Pessoa.Id == pessoa.Id, () => retirarItemVO.ProdutoEmbalagem.Id == produtoEmbalagem.Id, () => retirarItemVO.RetirarOperacao.Id == this.RetirarOperacao.Id, () => retirarItemVO.RetirarOperacao.Empresa.Id == this.RetirarOperacao.Empresa.Id));

                    if (retirarItemSearch != null)
                    {
                        // The existing item's quantity is added back because that item is being
                        // replaced. For example, with 5 remaining and 3 already on this operation,
                        // a new quantity of 8 passes and 9 is refused.
                        if (retirarItemControleVWSearch.QuantidadeRestante + retirarItemSearch.Quantidade < quantidade)
                        {
                            throw new Exception("Quantidade de retirada superior à quantidade restante");
                        }
                        retirarItemSearch.MakeLoaded();
                        retirarItemSearch.Quantidade = quantidade;
                        // Only Quantidade is written on the existing item.
                        _em.Save(retirarItemSearch, () => retirarItemSearch.Quantidade);
                    }
                    else
                    {
                        // New item: the whole quantity must fit in what remains. For example, with
                        // 5 remaining, 5 passes and 6 is refused.
                        if (retirarItemControleVWSearch.QuantidadeRestante < quantidade)
                        {
                            throw new Exception("Quantidade de retirada superior à quantidade restante");
                        }

                        // The note uses the operation's user id and name. Those fields are in the
                        // expression lists that VerificaRetirarOperacao, VerificaOperacaoExistente
                        // and GerarNovaRetirada load.
                        var observacao =
                            $"Embalagem [{produtoEmbalagem.Id} - {produtoEmbalagem.Descricao}] retirada por [{RetirarOperacao.Operacao.Usuario.Id} - {RetirarOperacao.Operacao.Usuario.Nome}] - [{RetirarOperacao.Data.FormatDateTime()}]";
                        RetirarItemBusiness.GerarRetirarOperacaoItem(_em, this.RetirarOperacao, this.RetirarOperacao.Empresa, pessoa, produtoEmbalagem, quantidade, RetirarItemOperacaoEnum.Retirado, false, observacao);
                    }

                    _em.CommitTransaction();

                    // Grids reload after the commit, so remaining and withdrawn quantities show
                    // the saved change.
                    this.gridProduto.ReloadGrid();
                    this.gridRetirado.Reload();

                    // With continue entry checked, the window stays open with packaging and
                    // quantity cleared for the next item. Otherwise the window closes.
                    if (this.cbxContinuarLancando.Checked)
                    {
                        this.txtQuantidadeRetirada.SetTextValue(0);
                        this.txtProdutoEmbalagemDescricao.Clear();
                        this.txtProdutoEmbalagem.Clear();
                        this.txtProdutoEmbalagem.Focus();
                    }
                    else
                    {
                        this.windowRetirada.Hide();
                    }
                }
                catch
                {
                    _em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Looks for an Aberto, unconfirmed operation of the client's person in the logged-in
        /// company and reuses it if found. Otherwise it creates one. Either way the key is stored
        /// in the hidden field, so later requests load the same operation.
        /// </summary>
        private void GerarNovaRetirada(IEntityManager em)
        {
            var clienteVO = new ClienteVO();
            var clienteSearch = this.txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => clienteVO.Pessoa.Id));

            // Overwrites RetirarOperacao with the matching open operation. The null test below
            // then decides whether a new one is created.
            VerificaOperacaoExistente(em, clienteSearch.Pessoa);

            if (this.RetirarOperacao == null)
            {
                var retirarOperacao = RetirarItemBusiness.GerarRetirarOperacao(em,
                        clienteSearch.Pessoa, PageUtils.GetEmpresaLogada(Page),
                        PageUtils.GetUsuarioLogado(Page), "Operação de Retirada",
                        RetiradaOperacaoEnum.Aberto, false);
                // Flushes the new operation's insert within the open transaction before FillEntity
                // reads it back with its person and user fields.
                em.FlushTransaction();

                var _retirarOperacaoVO = new RetirarOperacaoVO();
                this.RetirarOperacao = EntityUtils.FillEntity<RetirarOperacaoVO>(retirarOperacao, ExpressionList.New(() => _retirarOperacaoVO, () => _retirarOperacaoVO.Pessoa.Id, () => _retirarOperacaoVO.Operacao.Usuario.Id, () => _retirarOperacaoVO.Operacao.Usuario.Nome));
            }

            // SetValueCall stores the key so VerificaRetirarOperacao loads this operation on later
            // requests instead of creating another one.
            this.hiddenRetirarOperacaoPrimaryKey.SetValueCall(this.RetirarOperacao.PrimaryKey);
        }

        /// <summary>
        /// Runs VerificaRetirarOperacao in its own transaction for callers that have none. Any
        /// exception rolls back, so a half-created operation is not kept.
        /// </summary>
        private void VerificaRetirarOperacao()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    VerificaRetirarOperacao(em);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Does nothing when RetirarOperacao is already set. With no key it finds or creates an
        /// operation through GerarNovaRetirada. With a key it reads the operation by that key and
        /// includes IsConfirmado and Estado, which VerificarRetirarOperacaoEstado checks.
        /// </summary>
        private void VerificaRetirarOperacao(IEntityManager em)
        {
            if (this.RetirarOperacao != null)
                return;

            if (StringUtils.IsEmpty(this.hiddenRetirarOperacaoPrimaryKey.StatelessValue.FormatString()))
            {
                GerarNovaRetirada(em);
            }
            else
            {
                var retirarOperacao = new RetirarOperacaoVO();
                this.RetirarOperacao = EntityUtils.GetEntityByCriteria<RetirarOperacaoVO>(em,
                    retirarOperacao,
                    ExpressionList.New(
                        () => retirarOperacao,
                        () => retirarOperacao.Pessoa.Id,
                        () => retirarOperacao.Operacao.Usuario.Id,
                        () => retirarOperacao.Operacao.Usuario.Nome,
                        () => retirarOperacao.IsConfirmado,
                        () => retirarOperacao.Estado
                    ),
                    DetachedCriteria.NewFromKeys<RetirarOperacaoVO>(
                        retirarOperacao,
                        this.hiddenRetirarOperacaoPrimaryKey.StatelessValue.FormatString()
                    )
                );
            }
        }

        /// <summary>
        /// Matches the logged-in company, the given person, IsConfirmado false and Estado Aberto,
        /// and assigns the result straight to RetirarOperacao.
        /// </summary>
        private void VerificaOperacaoExistente(IEntityManager em, PessoaVO pessoa)
        {
            var retirarOperacao = new RetirarOperacaoVO();
            this.RetirarOperacao = EntityUtils.GetEntityByCriteria<RetirarOperacaoVO>(em, retirarOperacao,
                ExpressionList.New(
                    () => retirarOperacao,
                    () => retirarOperacao.Pessoa.Id,
                    () => retirarOperacao.Operacao.Usuario.Id,
                    () => retirarOperacao.Operacao.Usuario.Nome,
                    () => retirarOperacao.IsConfirmado,
                    () => retirarOperacao.Estado
                ),
                DetachedCriteria.New(
                    () => retirarOperacao.Empresa.Id == PageUtils.GetEmpresaLogada(this.Page).Id,
                    () => retirarOperacao.Pessoa.Id == pessoa.Id,
                    () => retirarOperacao.IsConfirmado == false,
                    () => retirarOperacao.Estado == RetiradaOperacaoEnum.Aberto
                )
            );
        }

        /// <summary>
        /// Runs the state check in its own transaction for btnCancelarProdutoRetirado_Click.
        /// </summary>
        private void VerificarRetirarOperacaoEstado()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {

                try
                {
                    em.BeginTransaction();

                    VerificarRetirarOperacaoEstado(em);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        private void VerificarRetirarOperacaoEstado(IEntityManager em)
        {
            // Can create a new operation when the hidden key is empty. A freshly created Aberto
            // operation then passes the check below.
            VerificaRetirarOperacao(em);

            // The operation can be confirmed or moved out of Aberto from another tab, because
            // its key lives in a hidden field on each open page. Every change re-reads the record
            // first and refuses to act unless it is still pending and unconfirmed.
            if (this.RetirarOperacao == null || this.RetirarOperacao.IsConfirmado || this.RetirarOperacao.Estado != RetiradaOperacaoEnum.Aberto)
            {
                throw new Exception("A Operação já foi finalizada em outra aba.");
            }
        }

        /// <summary>
        /// Lists every item of the operation with its person and packaging. It throws on the first
        /// item whose person differs from the operation's person, naming the item, its packaging
        /// and the other person in the message.
        /// </summary>
        private void VerificarRetirarOperacaoPessoa(IEntityManager em, RetirarOperacaoVO retirarOperacao)
        {
            var retirarOperacaoItem = new RetirarOperacaoItemVO();
            var retirarOperacaoItemList = EntityUtils.GetAll(retirarOperacaoItem,
                ExpressionList.New(
                    () => retirarOperacaoItem.Id,
                    () => retirarOperacaoItem.Pessoa.Id,
                    () => retirarOperacaoItem.Pessoa.NomeRazao,
                    () => retirarOperacaoItem.ProdutoEmbalagem.Id,
                    () => retirarOperacaoItem.ProdutoEmbalagem.Descricao
                ),
                DetachedCriteria.New(
                    () => retirarOperacaoItem.RetirarOperacao.Id == retirarOperacao.Id,
                    () => retirarOperacaoItem.RetirarOperacao.Empresa.Id == retirarOperacao.Empresa.Id
                )
            ).ToList();

            foreach (var retirarOperacaoItemSearch in retirarOperacaoItemList)
            {
                if (retirarOperacao.Pessoa.Id != retirarOperacaoItemSearch.Pessoa.Id)
                {
                    throw new Exception(
                        $@"A Retirada Item [{retirarOperacaoItemSearch.Id}] com a Embalagem [{retirarOperacaoItemSearch.ProdutoEmbalagem.Id} - {retirarOperacaoItemSearch.ProdutoEmbalagem.Descricao}] está registrado como para outra pessoa [{retirarOperacaoItemSearch.Pessoa.Id} - {retirarOperacaoItemSearch.Pessoa.NomeRazao}]");
                }
            }
        }

        /// <summary>
        /// Loads the client once from hiddenClientePrimaryKey. An empty key only shows an error
        /// notification and leaves Cliente null.
        /// </summary>
        private void VerificaCliente()
        {
            if (this.Cliente != null)
                return;

            if (StringUtils.IsEmpty(this.hiddenClientePrimaryKey.StatelessValue.FormatString()))
            {
                ControlUtils.ShowNotificationError("Erro na chave do Cliente");
            }
            else
            {
                this.Cliente = new ClienteVO();
                // Cliente is first set to a new instance so the expression lambdas have an object
                // to refer to. It is then replaced by the loaded entity.
                this.Cliente = EntityUtils.GetEntityByCriteria<ClienteVO>(this.Cliente,
                    ExpressionList.New(
                        () => this.Cliente.Id,
                        () => this.Cliente.Pessoa.Id,
                        () => this.Cliente.Pessoa.NomeRazao
                    ),
                    DetachedCriteria.NewFromKeys<ClienteVO>(this.Cliente,
                        this.hiddenClientePrimaryKey.StatelessValue.FormatString()
                    )
                );
            }
        }

        /// <summary>
        /// Counts the items of RetirarOperacao in its company by loading their ids, and throws when
        /// there are none. One or more items pass.
        /// </summary>
        private void VerificaItens(IEntityManager em)
        {
            var retirarOperacaoItem = new RetirarOperacaoItemVO();
            var count = em.GetAll(retirarOperacaoItem, ExpressionList.New(() => retirarOperacaoItem.Id),
                DetachedCriteria.New(
                    () => retirarOperacaoItem.RetirarOperacao.Id == this.RetirarOperacao.Id,
                    () => retirarOperacaoItem.RetirarOperacao.Empresa.Id == this.RetirarOperacao.Empresa.Id
                )
            ).Count;

            if (count == 0)
            {
                throw new Exception("Não é possível finalizar sem itens retirados.");
            }
        }

        #endregion

        #region gridProduto
        /// <summary>
        /// Fills gridProduto's filters. Rows are always limited to the logged-in company. The
        /// person comes from txtCliente, or -1 is used instead of leaving the person unfiltered.
        /// The user gets a packaging filter and a required selection named FiltrarProdutos, which
        /// gridProdutos_AlterCriteria reads back by that name.
        /// </summary>
        private void gridProduto_PrepareGridFilters()
        {
            var empresa = PageUtils.GetEmpresaLogada(Page);

            var columnEntity = new RetirarOperacaoItemControleVW();
            this.gridProduto.GridPanel.InitFilters(columnEntity, false, false, false);
            this.gridProduto.GridPanel.AddPreFilter(() => columnEntity.Empresa.Id == empresa.Id);

            var clienteVO = new ClienteVO();
            var pessoaSearch = this.txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => clienteVO.Pessoa.Id));
            if (pessoaSearch == null)
            {
                this.gridProduto.AddPreFilter(() => columnEntity.Pessoa.Id, -1);
            }
            else
            {
                this.gridProduto.AddPreFilter(() => columnEntity.Pessoa.Id, pessoaSearch.Pessoa.Id);
            }
            this.gridProduto.GridPanel.AddFilter(() => columnEntity.ProdutoEmbalagem, "Embalagem");
            this.gridProduto.GridPanel.AddFilter(() => columnEntity.FiltarProdutosRestantes, SelectRequired, "Filtrar Produtos", false, null, filterName: "FiltrarProdutos");
        }

        /// <summary>
        /// Builds gridProduto's columns on the control view, all loaded at once with no paging and
        /// the footer hidden.
        /// </summary>
        private void gridProduto_FrmLoad(Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            var columnMetaData = new RetirarOperacaoItemControleVW();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Hidden = true;

            var gridColumns = args.GridPanel.SearchConfig;
            // The bullet is green when nothing remains, red when nothing was taken and half
            // otherwise. For example, with 10 entered, 0 remaining shows green, 10 shows red and 4
            // shows half.
            gridColumns.AddColumn(() => columnMetaData, new Columns.ColumnMetaData
            {
                Sortable = false,
                Header = "",
                ConfigLabel = "Bullet Quantidade Restante",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer
                {
                    ImageClass = "css-class-icon-GreenCircle",
                    Renderer = new EmptyRenderer()
                }, new ConditionalRenderer(new ImageRenderer
                {
                    ImageClass = "css-class-icon-RedCircle",
                    Renderer = new EmptyRenderer()
                }, new ImageRenderer
                {
                    ImageClass = "css-class-icon-HalfCircle",
                    Renderer = new EmptyRenderer()
                }, x => ((RetirarOperacaoItemControleVW)x).QuantidadeRestante == ((RetirarOperacaoItemControleVW)x).QuantidadeEntrada), x => ((RetirarOperacaoItemControleVW)x).QuantidadeRestante == 0)
            });
            gridColumns.AddColumn(() => columnMetaData.Empresa.Id, new Columns.ColumnMetaData { Header = "Empresa", Width = 80, Renderer = new IntegerRenderer(), Alignment = Ext.Net.Alignment.Center });
            gridColumns.AddColumn(() => columnMetaData.ProdutoEmbalagem.Id, new Columns.ColumnMetaData { Header = "Embalagem", Width = 90, Renderer = new IntegerRenderer(), Alignment = Ext.Net.Alignment.Center });
            gridColumns.AddColumn(() => columnMetaData.ProdutoEmbalagem.Descricao, new Columns.ColumnMetaData { Header = "Descrição", Width = 400, Renderer = new TextRenderer() });
            gridColumns.AddColumn(() => columnMetaData.QuantidadeEntrada, new Columns.ColumnMetaData { Header = "Entrada", Width = 100, Renderer = new DecimalFlexRenderer() });
            gridColumns.AddColumn(() => columnMetaData.QuantidadeSaida, new Columns.ColumnMetaData { Header = "Saida", Width = 100, Renderer = new DecimalFlexRenderer() });
            // Key "Restante" names this column for code that refers to it by key.
            gridColumns.AddColumn(() => columnMetaData.QuantidadeRestante, new Columns.ColumnMetaData { Header = "Restante", Width = 100, Renderer = new DecimalFlexRenderer(), Key = "Restante" });
            gridColumns.EntityInstance = columnMetaData;
            args.GridPanel.EntityType = columnMetaData.GetType();
        }

        private void gridProdutos_AlterCriteria(IEntityManager em, DetachedCriteria detachedCriteria, Grids.PaginationConfig paginationConfig)
        {
            try
            {
                RetirarItemEnum situacao = this.gridProduto.GridPanel.GetFilterValue<RetirarItemEnum>("FiltrarProdutos");

                RetirarOperacaoItemControleVW retirarOperacaoItemControleVW = new RetirarOperacaoItemControleVW();

                if (situacao == RetirarItemEnum.TodosProdutos)
                {
                    detachedCriteria.Conjunction.Add(() => retirarOperacaoItemControleVW.QuantidadeRestante > 0);
                }
                else
                {
                    detachedCriteria.Conjunction.Add(() => retirarOperacaoItemControleVW.QuantidadeRestante >= 0);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region gridRetirado
        /// <summary>
        /// Rebuilds gridRetirado's pre-filters from scratch. It limits rows to company and person,
        /// using -1 when no client is chosen, and then applies the mode-specific filter below.
        /// </summary>
        private void gridRetirado_PrepareGridFilters()
        {
            var columnEntity = new RetirarOperacaoItemVO();
            var empresa = PageUtils.GetEmpresaLogada(Page);
            gridRetirado.ClearPreFilters();

            gridRetirado.AddPreFilter(() => columnEntity.Empresa.Id == empresa.Id);
            var clienteVO = new ClienteVO();
            var pessoaSearch = this.txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => clienteVO.Pessoa.Id));
            if (pessoaSearch == null)
            {
                this.gridRetirado.AddPreFilter(() => columnEntity.Pessoa.Id, -1);
            }
            else
            {
                this.gridRetirado.AddPreFilter(() => columnEntity.Pessoa.Id, pessoaSearch.Pessoa.Id);
            }

            if (this.OperacaoTipo == OperacaoTipoEnum.Incluir)
            {
                // The operation is loaded only when a key exists. Drawing the grid with an empty
                // key never creates a new pending operation.
                if (!StringUtils.IsEmpty(this.hiddenRetirarOperacaoPrimaryKey.StatelessValue.FormatString()))
                {
                    VerificaRetirarOperacao();
                }

                if (this.RetirarOperacao == null)
                {
                    // With no operation yet, -1 is used as the operation filter instead of leaving
                    // the operation unfiltered.
                    this.gridRetirado.AddPreFilter(() => columnEntity.RetirarOperacao.Id, -1);
                }
                else
                {
                    this.gridRetirado.AddPreFilter(() => columnEntity.RetirarOperacao.Id, this.RetirarOperacao.Id);
                }
            }
            else if (this.OperacaoTipo == OperacaoTipoEnum.Detalhar)
            {
                // Detalhar lists only items whose operation is confirmed, across the client's
                // operations.
                this.gridRetirado.AddPreFilter(() => columnEntity.RetirarOperacao.IsConfirmado, true);
            }

        }

        /// <summary>
        /// Builds gridRetirado's columns on operation items, sorted by their operation's date, with
        /// no paging.
        /// </summary>
        private void gridRetirado_FrmLoad(Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            var columnMetaData = new RetirarOperacaoItemVO();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Hidden = true;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => columnMetaData.RetirarOperacao.Data);

            var gridColumns = args.GridPanel.SearchConfig;
            // Green means the item's state is Confirmado or EmitidaNFe. Any other state shows red.
            gridColumns.AddColumn(() => columnMetaData.Estado, new Columns.ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                ConfigLabel = "Bullet Confirmado",
                Renderer = new ConditionalRenderer(new ImageRenderer
                {
                    ImageClass = "css-class-icon-GreenCircle",
                    Renderer = new EmptyRenderer()
                }, new ImageRenderer
                {
                    ImageClass = "css-class-icon-RedCircle",
                    Renderer = new EmptyRenderer()
                }, x => (RetiradaOperacaoEnum)x == RetiradaOperacaoEnum.Confirmado || (RetiradaOperacaoEnum)x == RetiradaOperacaoEnum.EmitidaNFe)
            });

            gridColumns.AddColumn(() => columnMetaData.Id, new Columns.ColumnMetaData { Header = "Código", Width = 80, Renderer = new IntegerRenderer(), Alignment = Ext.Net.Alignment.Center });
            gridColumns.AddColumn(() => columnMetaData.Empresa.Id, new Columns.ColumnMetaData { Header = "Empresa", Width = 80, Renderer = new IntegerRenderer(), Alignment = Ext.Net.Alignment.Center });
            gridColumns.AddColumn(() => columnMetaData.ProdutoEmbalagem.Id, new Columns.ColumnMetaData { Header = "Embalagem", Width = 90, Renderer = new IntegerRenderer(), Alignment = Ext.Net.Alignment.Center });
            gridColumns.AddColumn(() => columnMetaData.ProdutoEmbalagem.Descricao, new Columns.ColumnMetaData { Header = "Descrição", Width = 400, Renderer = new TextRenderer() });
            gridColumns.AddColumn(() => columnMetaData.Quantidade, new Columns.ColumnMetaData { Header = "Quantidade", Width = 100, Renderer = new DecimalFlexRenderer() });
            gridColumns.AddColumn(() => columnMetaData.Estado, new Columns.ColumnMetaData { Header = "Estado", Width = 135, Renderer = new EnumRenderer() });
            gridColumns.AddColumn(() => columnMetaData.RetirarOperacao.Data, new Columns.ColumnMetaData { Header = "Data", Width = 120, Renderer = new DateTimeRenderer() });
            gridColumns.AddColumn(() => columnMetaData.RetirarOperacao.Usuario, new Columns.ColumnMetaData { Header = "Usuário", Width = 200, Renderer = new TextRenderer() });
            gridColumns.EntityInstance = columnMetaData;
            args.GridPanel.EntityType = columnMetaData.GetType();
        }
        #endregion

        #region gridOperacaoRetirada
        /// <summary>
        /// Filters gridOperacaoRetirada by the client's person and the logged-in company. When no
        /// client is chosen, only the -1 person filter is added.
        /// </summary>
        private void gridOperacaoRetirada_PrepareGridFilters()
        {
            var columnEntity = new RetirarOperacaoVO();
            var clienteVO = new ClienteVO();
            var pessoaSearch = this.txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => clienteVO.Pessoa.Id));
            if (pessoaSearch == null)
            {
                this.gridOperacaoRetirada.AddPreFilter(() => columnEntity.Pessoa.Id, -1);
            }
            else
            {
                this.gridOperacaoRetirada.AddPreFilter(() => columnEntity.Pessoa.Id, pessoaSearch.Pessoa.Id);
                this.gridOperacaoRetirada.AddPreFilter(() => columnEntity.Empresa.Id, PageUtils.GetEmpresaLogada(this.Page).Id);
            }
        }

        /// <summary>
        /// Builds gridOperacaoRetirada's columns, with the same state bullet as gridRetirado plus a
        /// check shown when an invoice number exists.
        /// </summary>
        private void gridOperacaoRetirada_FrmLoad(Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            var columnMetaData = new RetirarOperacaoVO();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Hidden = true;

            var gridColumns = args.GridPanel.SearchConfig;
            gridColumns.AddColumn(() => columnMetaData.Estado, new Columns.ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                ConfigLabel = "Bullet Confirmado",
                Renderer = new ConditionalRenderer(new ImageRenderer
                {
                    ImageClass = "css-class-icon-GreenCircle",
                    Renderer = new EmptyRenderer()
                }, new ImageRenderer
                {
                    ImageClass = "css-class-icon-RedCircle",
                    Renderer = new EmptyRenderer()
                }, x => (RetiradaOperacaoEnum)x == RetiradaOperacaoEnum.Confirmado || (RetiradaOperacaoEnum)x == RetiradaOperacaoEnum.EmitidaNFe)
            });
            // The check appears when NotaFiscalPropria.Numero is not null, which is how a row
            // shows an issued invoice.
            gridColumns.AddColumn(() => columnMetaData.NotaFiscalPropria.Numero, new Columns.ColumnMetaData
            {
                Sortable = false,
                Header = "NFe",
                Fixed = true,
                Width = 25,
                Renderer = RendererUtils.GreenCheck(x => x != null)
            });

            gridColumns.AddColumn(() => columnMetaData.Id, new Columns.ColumnMetaData { Header = "Código", Width = 80, Renderer = new IntegerRenderer(), Alignment = Ext.Net.Alignment.Center });
            gridColumns.AddColumn(() => columnMetaData.Empresa.Id, new Columns.ColumnMetaData { Header = "Empresa", Width = 80, Renderer = new IntegerRenderer(), Alignment = Ext.Net.Alignment.Center });
            gridColumns.AddColumn(() => columnMetaData.Usuario.Id, new Columns.ColumnMetaData { Header = "Usuário", Width = 80, Renderer = new IntegerRenderer() });
            gridColumns.AddColumn(() => columnMetaData.Usuario.Nome, new Columns.ColumnMetaData { Header = "Nome", Width = 300, Renderer = new TextRenderer() });
            gridColumns.AddColumn(() => columnMetaData.Estado, new Columns.ColumnMetaData { Header = "Estado", Width = 135, Renderer = new EnumRenderer() });
            gridColumns.AddColumn(() => columnMetaData.Data, new Columns.ColumnMetaData { Header = "Data", Width = 100, Renderer = new DateRenderer() });
            gridColumns.EntityInstance = columnMetaData;
            args.GridPanel.EntityType = columnMetaData.GetType();
        }
        #endregion
    }
}
