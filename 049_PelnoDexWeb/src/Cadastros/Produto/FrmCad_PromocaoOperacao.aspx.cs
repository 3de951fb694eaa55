/*
 * Creates and maintains one promotion: its header (name, price table, closing and scheduling
 * dates, notes), its product items and its accepted payment methods. Page_Load reads the encrypted
 * promotion key, tab id and operation type from the query string, binds the lookup fields and
 * attaches every handler. On first load it either loads an existing promotion and locks its
 * header, or disables the item panels until the start button creates one. The hidden promotion and
 * price-table keys are the shared state that the grid filters, the item and payment-method windows
 * and the confirm handler read to scope their queries and saves. Item and payment-method changes
 * each run in their own entity-manager transaction and mark rows Excluido instead of removing
 * them, and confirming sets the promotion to Aguardando and starts it at once when its scheduling
 * date has passed.
 */
using System;
using System.Web;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using Newtonsoft.Json.Linq;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Promocao;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Enums.Promocao;

namespace PelnoDex.Web.Cadastros.Produto
{
    public partial class FrmCad_PromocaoOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Typed view of the page's master page. The cast throws InvalidCastException if the page
        /// runs under a master of any other type.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)this.Page.Master; }
        }

        /// <summary>
        /// Holds the decrypted TabId query value for the current request. It stays null when the
        /// parameter is absent.
        /// </summary>
        protected string TabId
        {
            get;
            set;
        }

        /// <summary>
        /// Parsed by name from the decrypted OperacaoTipo query value, and left at the enum default
        /// when the parameter is absent. Only Detalhar changes behaviour here: it makes the page
        /// read-only on first load.
        /// </summary>
        protected PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum OperacaoTipo
        {
            get;
            set;
        }

        /// <summary>
        /// Runs in PreInit, the earliest page event, so the grid locking view is set before
        /// Page_Load configures gridProduto and gridFormaPagamento.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context);
        }

        /// <summary>
        /// Runs on every request, direct events included. The bindings and handler wiring are
        /// repeated each time because the server-side control objects are rebuilt per request, and
        /// a handler not attached here would not fire for that request's event.
        /// </summary>
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);

            // The key is copied still encrypted. Each consumer decrypts it only at the point of
            // use, so the hidden field always holds the encrypted form.
            if (this.Request.QueryString["PrimaryKey"] != null)
            {
                this.hiddenPromocaoPrimaryKey.StatelessValue = this.Request.QueryString["PrimaryKey"];
            }

            if (this.Request.QueryString["TabId"] != null)
            {
                this.TabId = EncryptUtils.Decrypt(this.Request.QueryString["TabId"]);
            }

            if (this.Request.QueryString["OperacaoTipo"] != null)
            {
                // The enum is looked up by its member name, so a decrypted value of "Detalhar"
                // yields OperacaoTipoEnum.Detalhar.
                this.OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(this.Request.QueryString["OperacaoTipo"]));
            }

            #region Campo de texto/combo dos dados da PROMOÇÃO

            // These throwaway instances exist only as targets for the lambda expressions, which
            // give SetDataColumn and the filters a member path such as Descricao. Their field
            // values are never read.
            PromocaoVO entityInstance = new PromocaoVO();

            this.txtNomePromocao.SetDataColumn(() => entityInstance.Descricao);

            this.txtTabelaPreco.SetDataColumn(() => entityInstance.TabelaPreco);
            // The description box shows the chosen table's text. The trigger click and special-key
            // events open the lookup page given in ConsultaUrl through the shared extension
            // handlers.
            this.txtTabelaPreco.DefaultTextControl = this.txtTabelaPrecoDescricao;
            this.txtTabelaPreco.ConsultaUrl = "~/Cadastros/Produto/FrmCad_TabelaPreco.aspx";
            this.txtTabelaPreco.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtTabelaPreco.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            this.txtDataEncerramento.SetDataColumn(() => entityInstance.DataEncerramento);

            this.txtDataAgendamento.SetDataColumn(() => entityInstance.DataAgendamento);

            this.txtObservacoes.SetDataColumn(() => entityInstance.Observacoes);

            #endregion

            #region Campo de texto/combo dos dados da janela de PRODUTOS

            PromocaoItemVO promocaoItemVO = new PromocaoItemVO();

            this.txtValorPromocao.SetDataColumn(() => promocaoItemVO.ValorPromocao);
            // After the value is entered, focus jumps to the product window's confirm button.
            this.txtValorPromocao.NextComponentFocus = this.btnConfirmarProduto;

            ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();

            this.txtProdutoConsulta.SetDataColumn(() => produtoConsulta);
            // Two unique keys are registered, so a product can be resolved either by its packaging
            // Id or by its EAN code.
            this.txtProdutoConsulta.AddUniqueKeyExpression(() => produtoConsulta.ProdutoEmbalagem.Id);
            this.txtProdutoConsulta.AddUniqueKeyExpression(() => produtoConsulta.ProdutoEmbalagem.Ean);
            // Extra columns fetched with each lookup result. TxtProdutoConsulta_Complete reads
            // ValorReal, PrecoCompra and PrecoCusto from the resolved row.
            this.txtProdutoConsulta.ExpressionList = ExpressionList.New(
                () => produtoConsulta.ValorReal,
                () => produtoConsulta.PrecoCompra,
                () => produtoConsulta.PrecoCusto,
                () => produtoConsulta.PrecoVenda,
                () => produtoConsulta.EstoqueAtual
            );

            this.txtProdutoConsulta.DefaultTextControl = this.txtProdutoConsultaDescricao;
            this.txtProdutoConsulta.ConsultaUrl = "~/Consultas/Produto/FrmConsulta_ProdutoConsulta.aspx";
            this.txtProdutoConsulta.IsConsultaMaximized = false;
            this.txtProdutoConsulta.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtProdutoConsulta.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // Registers the callback that pre-fills the price fields once a product lookup
            // resolves.
            this.txtProdutoConsulta.AddSearchComplete(produtoConsulta, TxtProdutoConsulta_Complete);
            // These three pre-filters limit the lookup to the logged-in company, active products
            // and packagings not marked inactive. The price-table filter is added at the end of
            // Page_Load, because it depends on the hidden key.
            this.txtProdutoConsulta.AddPreFilter(() => produtoConsulta.Empresa.Id, PageUtils.GetEmpresaLogada(this.Page).Id);
            this.txtProdutoConsulta.AddPreFilter(() => produtoConsulta.Produto.Ativo, true);
            this.txtProdutoConsulta.AddPreFilter(() => produtoConsulta.ProdutoEmbalagem.IsInativo, false);

            #endregion

            #region Campo de texto/combo dos dados da janela de FORMAS DE PAGAMENTO

            FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();

            // The payment-method lookup lists only methods not marked inactive. Its result carries
            // Id and Descricao for the duplicate check and messages in
            // BtnConfirmarFormaPagamento_Click.
            this.txtFormaPagamento.SetDataColumn(() => formaPagamento);
            this.txtFormaPagamento.AddPreFilter(() => formaPagamento.IsInativo, false);
            this.txtFormaPagamento.ExpressionList = ExpressionList.New(() => formaPagamento.Id, () => formaPagamento.Descricao);
            this.txtFormaPagamento.DefaultTextControl = this.txtFormaPagamentoDescricao;
            this.txtFormaPagamento.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx";
            this.txtFormaPagamento.IsConsultaMaximized = false;
            this.txtFormaPagamento.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtFormaPagamento.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            this.txtFormaPagamento.NextComponentFocus = this.btnConfirmarFormaPagamento;

            #endregion

            #region Handle de eventos

            // Button handlers are attached on every request. The two delete buttons are the
            // exception described below.
            this.btnConfirmar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnConfirmar_Click);

            this.btnIncluirProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnIncluirProduto_Click);
            this.btnEditarProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnEditarProduto_Click);
            // The delete button does not post directly. It shows a client Yes/No confirmation
            // whose answer is passed to the DirectMethod BtnExcluirProduto_Click, which is why
            // that handler is public and takes a bool.
            this.btnExcluirProduto.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Confirmar exclusão do registro selecionado?", BtnExcluirProduto_Click);

            this.btnConfirmarProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnConfirmarProduto_Click);
            this.btnCancelarProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnCancelarProduto_Click);
            this.btnVoltarProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnVoltarProduto_Click);

            this.btnIncluirFormaPagamento.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnIncluirFormaPagamento_Click);
            this.btnEditarFormaPagamento.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnEditarFormaPagamento_Click);
            this.btnExcluirFormaPagamento.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Confirmar exclusão do registro selecionado?", BtnExcluirFormaPagamento_Click);

            this.btnConfirmarFormaPagamento.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnConfirmarFormaPagamento_Click);
            this.btnCancelarFormaPagamento.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnCancelarFormaPagamento_Click);
            this.btnVoltarFormaPagamento.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnVoltarFormaPagamento_Click);

            this.btnIniciarPromocao.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(BtnIniciarPromocao_Click);

            // PrepareGrid defines the columns and store behaviour. PrepareGridFilters runs before
            // a load and scopes rows to the current promotion through the hidden key.
            gridProduto.PrepareGrid += GridProduto_PrepareGrid;
            this.gridProduto.HiddenPreFilters = this.gridProdutoHiddenPreFilters;
            gridProduto.PrepareGridFilters += GridProduto_PrepareGridFilters;
            gridProduto.AddButtonImprimirRegistros(this.menuAcoesProdutos);

            gridFormaPagamento.PrepareGrid += GridFormaPagamento_PrepareGrid;
            this.gridFormaPagamento.HiddenPreFilters = this.gridFormaPagamentoHiddenPreFilters;
            gridFormaPagamento.PrepareGridFilters += GridFormaPagamento_PrepareGridFilters;

            #endregion

            // Only on the first GET. Postbacks and direct events keep the state already set on the
            // controls.
            if (!this.IsPostBack)
            {
                // The back button closes the container that hosts this page instead of navigating.
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                // With a promotion key, the existing promotion is loaded and its header locked.
                // Without one, the item, payment and notes panels stay disabled until
                // BtnIniciarPromocao_Click creates the promotion.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenPromocaoPrimaryKey.StatelessValue)))
                {
                    LoadPromocao(EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenPromocaoPrimaryKey.StatelessValue)));
                }
                else
                {
                    this.EnablePanels(false);
                }

                // Detalhar mode passes isDetalhar, so besides the header it also hides confirm,
                // disables notes and disables every include, edit and delete button.
                if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                {
                    this.BloquearComponentes(true, true);
                }
            }

            // Runs on every request, so the product lookup is always limited to one price table.
            // Both branches pass the same client expression, which uses the price-table field's
            // DefaultId in the browser or -1 when that field has none. The server-side value comes
            // from the plain hidden key when set, else -1.
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenTabelaPrecoPrimaryKey.StatelessValue)))
            {
                this.txtProdutoConsulta.AddPreFilter(() => produtoConsulta.TabelaPreco.Id, ConvertibleUtils.ToDecimal(this.hiddenTabelaPrecoPrimaryKey.StatelessValue), string.Format("{0}.Entity.DefaultId || -1", this.txtTabelaPreco.ClientID));
            }
            else
            {
                this.txtProdutoConsulta.AddPreFilter(() => produtoConsulta.TabelaPreco.Id, -1, string.Format("{0}.Entity.DefaultId || -1", this.txtTabelaPreco.ClientID));
            }
        }

        /// <summary>
        /// Called when a product lookup resolves. The promotion value starts at the product's
        /// current real price, so the user edits from that figure, and the purchase and cost prices
        /// are shown for reference.
        /// </summary>
        private void TxtProdutoConsulta_Complete(Veltatec.Domain.Contracts.Contracts.IEntity obj)
        {
            ProdutoConsultaVW vw = (ProdutoConsultaVW)obj;

            this.txtValorPromocao.SetTextValue(vw.ValorReal, false);
            this.txtPrecoCompra.SetTextValue(vw.PrecoCompra, false);
            this.txtPrecoCusto.SetTextValue(vw.PrecoCusto, false);
        }

        /// <summary>
        /// Enables or disables the products, payment-method and notes panels together. Enabling
        /// also switches to the first tab, index 0.
        /// </summary>
        public void EnablePanels(bool value)
        {
            this.pnlProdutos.Disabled = !value;
            this.pnlFormasPagamentos.Disabled = !value;
            this.pnlObservacoes.Disabled = !value;

            if (value)
            {
                this.tabPanel.ActiveTabIndex = 0;
            }
        }

        /// <summary>
        /// Loads the promotion by its decrypted key along with the price table's Id and Descricao,
        /// and shows the header fields. It stores the table Id in plain text for the Page_Load
        /// filter, locks the header, then reloads both grids, whose filter handlers scope rows by
        /// the promotion key.
        /// </summary>
        private void LoadPromocao(string primaryKey)
        {
            PromocaoVO promocao = new PromocaoVO();

            promocao = EntityUtils.FillEntity(promocao, primaryKey,
                ExpressionList.New(
                    () => promocao,
                    () => promocao.TabelaPreco.Id,
                    () => promocao.TabelaPreco.Descricao
                ));

            this.txtTabelaPreco.SearchEntity(promocao.TabelaPreco);
            this.txtNomePromocao.SetTextValue(promocao.Descricao, false);
            this.txtDataEncerramento.SetTextValue(promocao.DataEncerramento);
            this.txtDataAgendamento.SetTextValue(promocao.DataAgendamento);
            this.txtObservacoes.SetTextValue(promocao.Observacoes);

            // Stored unencrypted, unlike the promotion key, because Page_Load converts it straight
            // to a decimal with ToDecimal on later requests.
            this.hiddenTabelaPrecoPrimaryKey.StatelessValue = promocao.TabelaPreco.Id.ToString();

            this.BloquearComponentes(true);

            this.gridProduto.Reload();
            this.gridFormaPagamento.Reload();
        }

        /// <summary>
        /// Opens the product window for editing the selected grid row. With no selection it hides
        /// the window and throws, and the calling handler shows the message. The item is loaded
        /// with its packaging, price table and company, then used to fetch the matching
        /// ProdutoConsultaVW row, so the purchase and cost prices shown are the current ones for
        /// that company and table.
        /// </summary>
        private void FillWindowProduto()
        {
            var rsm = this.gridProduto.RowSelecionModel;

            if (rsm.SelectedIndex < 0)
            {
                windowProduto.Hide();
                throw new Exception("É necessário selecionar uma linha do grid.");
            }

            var entityPk = rsm.SelectedRecordID;
            PromocaoItemVO promocaoItem = new PromocaoItemVO();

            promocaoItem = EntityUtils.FillEntity(promocaoItem, entityPk, ExpressionList.New(
                () => promocaoItem.ProdutoEmbalagem.Id,
                () => promocaoItem.Promocao.TabelaPreco.Id,
                () => promocaoItem.Promocao.Operacao.Empresa.Id,
                () => promocaoItem.ValorPromocao
                ));

            // Copied into locals so the criteria lambdas below compare against plain nullable
            // values instead of navigating the item entity.
            double? empresaId = promocaoItem.Promocao.Operacao.Empresa.Id;
            double? tabelaPrecoId = promocaoItem.Promocao.TabelaPreco.Id;
            double? produtoEmbalagemId = promocaoItem.ProdutoEmbalagem.Id;

            ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();

            produtoConsulta = EntityUtils.GetEntityByCriteria<ProdutoConsultaVW>(produtoConsulta, 
                ExpressionList.New(
                    () => produtoConsulta.ProdutoEmbalagem.Id,
                    () => produtoConsulta.ProdutoEmbalagem.Descricao,
                    () => produtoConsulta.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    () => produtoConsulta.PrecoCompra,
                    () => produtoConsulta.PrecoCusto),
                DetachedCriteria.New(
                    () => produtoConsulta.Empresa.Id == empresaId,
                    () => produtoConsulta.TabelaPreco.Id == tabelaPrecoId,
                    () => produtoConsulta.ProdutoEmbalagem.Id == produtoEmbalagemId
                ));

            // A non-empty hidden item key is what BtnConfirmarProduto_Click treats as edit mode,
            // skipping the "already added" checks for this entry.
            this.hiddenProdutoPrimaryKey.StatelessValue = EncryptUtils.Encrypt(promocaoItem.PrimaryKey);
            // The product cannot change while editing; only the promotion value stays editable.
            // BtnEditarProduto_Click unlocks the window before calling here, so this disable is
            // the one that holds.
            this.txtProdutoConsulta.Disabled = true;
            this.txtProdutoConsulta.SearchEntityWithoutSearch(produtoConsulta);
            this.txtValorPromocao.Text = FormaterUtils.FormatDecimal(promocaoItem.ValorPromocao);
            this.txtPrecoCompra.Text = FormaterUtils.FormatDecimal(produtoConsulta.PrecoCompra);
            this.txtPrecoCusto.Text = FormaterUtils.FormatDecimal(produtoConsulta.PrecoCusto);

            // Shows the window and focuses the product field in one client call.
            ControlUtils.Call(ExtHelper.Show(this.windowProduto) + ExtHelper.SetFocus(this.txtProdutoConsulta));
        }

        /// <summary>
        /// Same flow as FillWindowProduto for payment methods. The selected row's key is stored
        /// encrypted as the edit marker, and the payment method is placed in the lookup field
        /// without running a new search.
        /// </summary>
        private void FillWindowFormaPagamento()
        {
            var rsm = this.gridFormaPagamento.RowSelecionModel;

            if (rsm.SelectedIndex < 0)
            {
                windowFormaPagamento.Hide();
                throw new Exception("É necessário selecionar uma linha do grid.");
            }

            var entityPk = rsm.SelectedRecordID;
            PromocaoFormaPagamentoVO promocaoFormaPagamento = new PromocaoFormaPagamentoVO();

            promocaoFormaPagamento = EntityUtils.FillEntity(promocaoFormaPagamento, entityPk, ExpressionList.New(
                () => promocaoFormaPagamento.FormaPagamento.Id,
                () => promocaoFormaPagamento.FormaPagamento.Descricao
            ));

            this.hiddenFormaPagamentoPrimaryKey.StatelessValue = EncryptUtils.Encrypt(promocaoFormaPagamento.PrimaryKey);
            this.txtFormaPagamento.SearchEntityWithoutSearch(promocaoFormaPagamento.FormaPagamento);

            ControlUtils.Call(ExtHelper.Show(this.windowFormaPagamento) + ExtHelper.SetFocus(this.txtFormaPagamento));
        }

        /// <summary>
        /// value always drives the header fields and the start button. With isDetalhar, it also
        /// covers notes, the confirm button (hidden rather than disabled) and the six include, edit
        /// and delete buttons, so notes and item editing stay available after a plain LoadPromocao.
        /// </summary>
        private void BloquearComponentes(bool value, bool isDetalhar = false)
        {
            this.txtTabelaPreco.Disabled = value;
            this.txtNomePromocao.Disabled = value;
            this.txtDataEncerramento.Disabled = value;
            this.txtDataAgendamento.Disabled = value;

            this.btnIniciarPromocao.Disabled = value;

            if (isDetalhar)
            {
                this.btnConfirmar.Hidden = value;
                this.txtObservacoes.Disabled = value;
                this.btnIncluirProduto.Disabled = value;
                this.btnEditarProduto.Disabled = value;
                this.btnExcluirProduto.Disabled = value;
                this.btnIncluirFormaPagamento.Disabled = value;
                this.btnEditarFormaPagamento.Disabled = value;
                this.btnExcluirFormaPagamento.Disabled = value;
            }
        }

        /// <summary>
        /// true puts the product window in view mode: confirm and cancel are hidden, back is shown,
        /// and both input fields are disabled. false reverses each of these.
        /// </summary>
        private void WindowProdutosBlock(bool value)
        {
            this.btnConfirmarProduto.Hidden = value;
            this.btnCancelarProduto.Hidden = value;
            this.btnVoltarProduto.Hidden = !value;

            this.txtProdutoConsulta.Disabled = value;
            this.txtValorPromocao.Disabled = value;
        }

        /// <summary>
        /// Same toggle for the payment-method window, but only the buttons change; the lookup field
        /// keeps its state.
        /// </summary>
        private void WindowFormaPagamentosBlock(bool value)
        {
            this.btnConfirmarFormaPagamento.Hidden = value;
            this.btnCancelarFormaPagamento.Hidden = value;
            this.btnVoltarFormaPagamento.Hidden = !value;
        }

        #region Handle de eventos

        /// <summary>
        /// Checks the header fields in order. Each failure focuses the offending field and throws,
        /// and the catch turns it into a message box, so later checks are skipped. It then creates
        /// the promotion through PromocaoBusiness.CriarPromocao and unlocks the item panels.
        /// </summary>
        private void BtnIniciarPromocao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                string descricao = this.txtNomePromocao.Text;
                if (StringUtils.IsEmpty(descricao.Trim()))
                {
                    this.txtNomePromocao.Focus();
                    throw new Exception("Defina nome da promoção.");
                }

                TabelaPrecoVO tabelaPreco = this.txtTabelaPreco.GetEntity<TabelaPrecoVO>();
                if (tabelaPreco == null)
                {
                    this.txtTabelaPreco.Focus();
                    throw new Exception("Selecione uma tabela de preço.");
                }

                DateTime? dataEncerramento = this.txtDataEncerramento.GetDateTime();
                if (dataEncerramento == null)
                {
                    this.txtDataEncerramento.Focus();
                    throw new Exception("Insira a Data de Encerramento.");
                }

                DateTime? dataAgendamento = this.txtDataAgendamento.GetDateTime();
                if (dataAgendamento == null)
                {
                    this.txtDataAgendamento.Focus();
                    throw new Exception("Insira a Data de Agendamento.");
                }

                // The dates are compared as full DateTime values, so a scheduling date equal to
                // the closing date, time included, is rejected.
                if (dataAgendamento == dataEncerramento)
                {
                    this.txtDataAgendamento.Focus();
                    throw new Exception("Data de Agendamento e Data de Encerramento não podem ser iguais.");
                }

                // Compared against today's midnight. At 15:00, a scheduling date of today at 00:00
                // passes, while yesterday's date is rejected.
                if (dataAgendamento < DateTime.Now.Date)
                {
                    this.txtDataAgendamento.Focus();
                    throw new Exception("Data de Agendamento Menor que Data Atual.");
                }


                // The logged-in user fills both the promotion start user and the operation user.
                // The company entity is reloaded from the logged-in company's Id.
                PromocaoBusinessArgs promocaoArgs = new PromocaoBusinessArgs();

                promocaoArgs.TabelaPreco = tabelaPreco;
                promocaoArgs.PromocaoDescricao = descricao;
                promocaoArgs.PromocaoUsuarioInicio = PageUtils.GetUsuarioLogado(this.Page);
                promocaoArgs.PromocaoDataEncerramento = dataEncerramento.Value;
                promocaoArgs.PromocaoDataAgendamento = dataAgendamento.Value;
                promocaoArgs.OperacaoEmpresa = EmpresaBusiness.GetEmpresa(ConvertibleUtils.ToDouble(PageUtils.GetEmpresaLogada(this.Page).Id));
                promocaoArgs.OperacaoUsuario = PageUtils.GetUsuarioLogado(this.Page);
                promocaoArgs.Observacoes = this.txtObservacoes.Text;

                // The returned promotion's key is encrypted into the hidden field. From then on
                // the grid filters, item windows and confirm handler all have a promotion to work
                // on.
                var promocao = PromocaoBusiness.CriarPromocao(promocaoArgs);

                this.hiddenPromocaoPrimaryKey.StatelessValue = EncryptUtils.Encrypt(promocao.PrimaryKey);
                this.hiddenTabelaPrecoPrimaryKey.StatelessValue = promocao.TabelaPreco.Id.ToString();
                // After creation, the price table and both dates are locked and the start button
                // disabled, so a second promotion cannot be created from this page.
                this.txtTabelaPreco.Disabled = true;
                this.txtDataAgendamento.Disabled = true;
                this.txtDataEncerramento.Disabled = true;
                this.btnIniciarPromocao.Disabled = true;
                this.EnablePanels(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Requires a saved promotion with at least one product. It sets the state to Aguardando
        /// with the current notes and saves only the listed properties. If the scheduling date has
        /// already arrived, it also starts the promotion, then closes the hosting container. Any
        /// failure is shown as a message and the page stays open.
        /// </summary>
        private void BtnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (StringUtils.IsEmpty(this.hiddenPromocaoPrimaryKey.StatelessValue.ToString()))
                {
                    throw new Exception("Promoção não cadastrada.");
                }

                var promocao = new PromocaoVO();
                promocao.SetPrimaryKey(EncryptUtils.Decrypt(this.hiddenPromocaoPrimaryKey.StatelessValue.ToString()));
                // Only Estado and Descricao are loaded; the notes come from the text field rather
                // than the database.
                promocao = EntityUtils.FillEntity(promocao, ExpressionList.New(() => promocao.Estado, () => promocao.Descricao));

                if (PromocaoBusiness.GetProdutosCount(promocao) == 0)
                {
                    this.tabPanel.ActiveTabIndex = 0;
                    throw new Exception("Não é possível confirmar uma promoção sem produtos com estado 'Aguardando'.");
                }

                promocao.Estado = PromocaoEstadoEnum.Aguardando;
                promocao.Observacoes = this.txtObservacoes.Text;
                EntityUtils.SaveSingleOperation((IManagedEntity)promocao, ()  => promocao.Estado, () => promocao.Observacoes, ()  => promocao.Operacao.Empresa.Id);

                // Compared with the full current time, unlike the date-only check at creation. A
                // date of today 00:00 confirmed at 10:00 satisfies <= and starts at once. A null
                // date compares false, so only the "concluída" message is shown.
                DateTime? dataAgendamento = this.txtDataAgendamento.GetDateTime(); 
                if (dataAgendamento <= DateTime.Now)
                {
                    promocao = PromocaoBusiness.IniciarPromocao(FormaterUtils.FormatString(this.hiddenPromocaoPrimaryKey.StatelessValue), this.txtObservacoes.Text, PageUtils.GetUsuarioLogado(this.Page));
                    ControlUtils.ShowMessageBox("Promoção concluída e iniciada com sucesso.");
                }
                else
                    ControlUtils.ShowMessageBox("Promoção concluída com sucesso.");

                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Clearing the hidden item key makes the next confirm a new insert. The window is unlocked
        /// and emptied before it is shown.
        /// </summary>
        private void BtnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.hiddenProdutoPrimaryKey.StatelessValue = null;
                WindowProdutosBlock(false);
                ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
                windowProduto.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Unlocks the window first, because FillWindowProduto then disables the product field for
        /// editing and would otherwise be overridden.
        /// </summary>
        private void BtnEditarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                WindowProdutosBlock(false);
                FillWindowProduto();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Receives the answer from the client confirmation; false returns without touching data.
        /// Deletion and its log entry share one transaction, so a failure in either rolls both back
        /// and rethrows to the outer catch. The grid is reloaded only after a successful commit.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Cadastros.Produto")]
        public void BtnExcluirProduto_Click(bool value)
        {
            try
            {
                if (!value) return;

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        PromocaoItemVO promocaoItemVO = new PromocaoItemVO();
                        // The extra columns are the ones the log message and the state transition
                        // need: product description, promotion description and Id, values and
                        // state.
                        PromocaoItemVO promocaoItem = this.gridProduto.GetSelectedEntity<PromocaoItemVO>(
                                ExpressionList.New(
                                        () => promocaoItemVO.ProdutoEmbalagem.Produto.Descricao,
                                        () => promocaoItemVO.Estado,
                                        () => promocaoItemVO.ValorOriginal,
                                        () => promocaoItemVO.ValorPromocao,
                                        () => promocaoItemVO.Promocao.Id,
                                        () => promocaoItemVO.Promocao.TabelaPreco.Id,
                                        () => promocaoItemVO.ProdutoEmbalagem.Id,
                                        () => promocaoItemVO.Promocao.Descricao
                                    ));

                        // Captured before ExcluirProduto overwrites Estado with Excluido, so the
                        // log records the real transition, for example Aberto to Excluido.
                        PromocaoItemEstadoEnum estadoAnterior = promocaoItem.Estado;

                        ExcluirProduto(em, promocaoItem);
        
                        PromocaoBusiness.PromocaoItemLog(em, promocaoItem, PageUtils.GetUsuarioLogado(this.Page), estadoAnterior, promocaoItem.Estado, promocaoItem.ValorPromocao, string.Format("Item {0}[{1}] da Promoção {2}[{3}] Excluido por {4}", 
                                    promocaoItem.ProdutoEmbalagem.Produto.Descricao,
                                    promocaoItem.ProdutoEmbalagem.Produto.Id,
                                    promocaoItem.Promocao.Descricao,
                                    promocaoItem.Promocao.Id,
                                    PromocaoBusiness.GetUsuarioNome(PageUtils.GetUsuarioLogado(this.Page))));

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                this.gridProduto.Reload();
                this.gridProduto.RowSelecionModel.ClearSelections();
                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Only Aberto items go through PromocaoBusiness.DesativarItem first. Every item is then
        /// marked Excluido with the current time and user. Only those three properties are saved,
        /// through the caller's entity manager, so the change joins the caller's transaction and is
        /// committed or rolled back there.
        /// </summary>
        private void ExcluirProduto(IEntityManager em, PromocaoItemVO promocaoItem)
        {
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

            if (promocaoItem.Estado == PromocaoItemEstadoEnum.Aberto)
            {
               PromocaoBusiness.DesativarItem(em, promocaoItem, usuario);
            }

            promocaoItem.Estado = PromocaoItemEstadoEnum.Excluido;
            promocaoItem.DataExcluido = DateTime.Now;
            promocaoItem.UsuarioExcluido = usuario;

            em.Save(promocaoItem, ()  => promocaoItem.Estado, () => promocaoItem.DataExcluido, () => promocaoItem.UsuarioExcluido);
        }

        /// <summary>
        /// Validates the selected product and a value greater than zero, so 0 and negatives are
        /// rejected. It then either reuses this promotion's existing row for the same packaging or
        /// inserts a new Aguardando item. Each path writes a log entry, and everything runs in one
        /// transaction.
        /// </summary>
        private void BtnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ProdutoConsultaVW produtoConsulta = this.GetProdutoConsulta();
                if (produtoConsulta == null || produtoConsulta.ProdutoEmbalagem == null)
                {
                    throw new Exception("Selecione um produto.");
                }

                if (this.txtValorPromocao.GetDecimalValue() <= 0)
                {
                    throw new Exception("Valor inválido.");
                }

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        bool isAlteracao = false;

                        em.BeginTransaction();

                        PromocaoVO promocao = new PromocaoVO();
                        // The promotion is reloaded inside the transaction with the fields the
                        // business checks and log messages use.
                        promocao.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenPromocaoPrimaryKey.StatelessValue)));
                        promocao = EntityUtils.FillEntity<PromocaoVO>(promocao, em, ExpressionList.New(
                            () => promocao.Id,
                            () => promocao.Descricao,
                            () => promocao.DataAgendamento,
                            () => promocao.DataEncerramento,
                            () => promocao.TabelaPreco.Id,
                            () => promocao.Operacao.Empresa.Id));

                        // Looks for a row for the same packaging in this promotion, whatever its
                        // state.
                        PromocaoItemVO produtoNessaPromocao = PromocaoBusiness.HasProdutoNessaPromocao(em, produtoConsulta.ProdutoEmbalagem, promocao);

                        // For a new entry (no hidden item key), an existing row in Aberto or
                        // Aguardando is a duplicate. An Excluido row passes here and is revived by
                        // the reuse branch below.
                        if (StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenProdutoPrimaryKey.StatelessValue)) && produtoNessaPromocao != null)
                        {
                            if (produtoNessaPromocao.Estado == PromocaoItemEstadoEnum.Aberto || produtoNessaPromocao.Estado == PromocaoItemEstadoEnum.Aguardando)
                                throw new Exception("Produto já adicionado.");
                        }

                        // A new entry is rejected whenever HasProdutoEmPromocao returns an item,
                        // and the message names that item's promotion description and Id.
                        PromocaoItemVO promoItem = PromocaoBusiness.HasProdutoEmPromocao(produtoConsulta.ProdutoEmbalagem, promocao, false);
                        if (StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenProdutoPrimaryKey.StatelessValue)) && promoItem != null)
                        {
                            throw new Exception(string.Format("Produto já inserido na promoção - {0} [{1}].", promoItem.Promocao.Descricao, promoItem.Promocao.Id));
                        }

                        // Reuse path, taken for edits and for reviving excluded rows. An Aberto
                        // row is first excluded (deactivated) and logged, then set back to
                        // Aguardando with the new value. It therefore moves Aberto to Excluido to
                        // Aguardando, with two log entries.
                        if (produtoNessaPromocao != null)
                        {
                            isAlteracao = true;
                            if (produtoNessaPromocao.Estado == PromocaoItemEstadoEnum.Aberto)
                            {
                                ExcluirProduto(em, produtoNessaPromocao);

                                PromocaoBusiness.PromocaoItemLog(em, produtoNessaPromocao, PageUtils.GetUsuarioLogado(this.Page), PromocaoItemEstadoEnum.Aberto, produtoNessaPromocao.Estado, produtoNessaPromocao.ValorPromocao, string.Format("Item {0}[{1}] da Promoção {2}[{3}] Excluido devido edição por {4}",
                                        produtoNessaPromocao.ProdutoEmbalagem.Produto.Descricao,
                                        produtoNessaPromocao.ProdutoEmbalagem.Produto.Id,
                                        produtoNessaPromocao.Promocao.Descricao,
                                        produtoNessaPromocao.Promocao.Id,
                                        PromocaoBusiness.GetUsuarioNome(PageUtils.GetUsuarioLogado(this.Page))));
                            }

                            // Read after any exclusion above, so for a row that was Aberto the
                            // second log entry records Excluido to Aguardando.
                            PromocaoItemEstadoEnum estadoAnterior = produtoNessaPromocao.Estado;
                            produtoNessaPromocao.MakeLoaded();
                            produtoNessaPromocao.ValorPromocao = this.txtValorPromocao.GetDecimalValue();
                            produtoNessaPromocao.Estado = PromocaoItemEstadoEnum.Aguardando;
                            produtoNessaPromocao.DataAguardando = DateTime.Now;
                            produtoNessaPromocao.UsuarioAguardando = PageUtils.GetUsuarioLogado(this.Page);

                            em.Save(produtoNessaPromocao, ()  => produtoNessaPromocao.ValorPromocao, () => produtoNessaPromocao.Estado, ()  => produtoNessaPromocao.DataAguardando, ()  => produtoNessaPromocao.UsuarioAguardando);

                            PromocaoBusiness.PromocaoItemLog(em, produtoNessaPromocao, PageUtils.GetUsuarioLogado(this.Page), estadoAnterior, produtoNessaPromocao.Estado, produtoNessaPromocao.ValorPromocao, string.Format("Item {0}[{1}] da Promoção {2}[{3}] Inserido devido edição por {4}",
                                    produtoNessaPromocao.ProdutoEmbalagem.Produto.Descricao,
                                    produtoNessaPromocao.ProdutoEmbalagem.Produto.Id,
                                    produtoNessaPromocao.Promocao.Descricao,
                                    produtoNessaPromocao.Promocao.Id,
                                    PromocaoBusiness.GetUsuarioNome(PageUtils.GetUsuarioLogado(this.Page))));  
                        }
                        else
                        {
                            // New item path: the row is created in Aguardando with the entered
                            // value and the current time and user, and saved in full.
                            PromocaoItemVO promocaoItem = new PromocaoItemVO();
                            promocaoItem.Promocao = promocao;
                            promocaoItem.ProdutoEmbalagem = produtoConsulta.ProdutoEmbalagem;
                            promocaoItem.ValorPromocao = this.txtValorPromocao.GetDecimalValue();
                            promocaoItem.Estado = PromocaoItemEstadoEnum.Aguardando;
                            promocaoItem.DataAguardando = DateTime.Now;
                            promocaoItem.UsuarioAguardando = PageUtils.GetUsuarioLogado(this.Page);

                            em.Save(promocaoItem);

                            // A null previous state marks the log entry as a first insertion.
                            PromocaoBusiness.PromocaoItemLog(em, promocaoItem, PageUtils.GetUsuarioLogado(this.Page), null, promocaoItem.Estado, promocaoItem.ValorPromocao, string.Format("Item {0}[{1}] da Promoção {2}[{3}] Inserido por {4}",
                                    promocaoItem.ProdutoEmbalagem.Produto.Descricao,
                                    promocaoItem.ProdutoEmbalagem.Produto.Id,
                                    promocaoItem.Promocao.Descricao,
                                    promocaoItem.Promocao.Id,
                                    PromocaoBusiness.GetUsuarioNome(PageUtils.GetUsuarioLogado(this.Page))));
                        }

                        // After commit, an edit closes the window, while a new entry clears the
                        // fields and refocuses the product lookup so the next product can be
                        // entered right away.
                        em.CommitTransaction();

                        this.hiddenProdutoPrimaryKey.SetValueCall(null);
                        this.gridProduto.Reload();

                        if (isAlteracao)
                        {
                            this.windowProduto.Hide();
                        }
                        else
                        {
                            this.hiddenProdutoPrimaryKey.SetValueCall(null);
                            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
                            this.txtProdutoConsulta.Focus();
                        } 
                    }
                    catch
                    {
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
        /// Hides and empties the window and clears the edit marker, so a later open starts as a new
        /// entry.
        /// </summary>
        private void BtnCancelarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.windowProduto.Hide();
                ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
                this.hiddenProdutoPrimaryKey.SetValueCall(null);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Hides the window, unlocks it and empties its fields. BtnIncluirProduto_Click clears the
        /// hidden item key itself before the next new entry.
        /// </summary>
        private void BtnVoltarProduto_Click(object sender, DirectEventArgs e)
        {
            this.windowProduto.Hide();
            WindowProdutosBlock(false);
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        /// <summary>
        /// Reads the entity already held by the lookup field without a new search, including the
        /// product description and Id that the log messages format. The caller checks for null and
        /// for a missing packaging.
        /// </summary>
        private ProdutoConsultaVW GetProdutoConsulta()
        {
            ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();

            produtoConsulta = this.txtProdutoConsulta.GetEntityWithoutSearch<ProdutoConsultaVW>(ExpressionList.New(
                    () => produtoConsulta.ProdutoEmbalagem.Id,
                    () => produtoConsulta.ProdutoEmbalagem.ProdutoUnidade,
                    () => produtoConsulta.ProdutoEmbalagem.RegraTributaria,
                    () => produtoConsulta.ProdutoEmbalagem.Produto,
                    () => produtoConsulta.ProdutoEmbalagem.Produto.NCM,
                    () => produtoConsulta.ProdutoEmbalagem.Ean,
                    () => produtoConsulta.ProdutoEmbalagem.Produto.Descricao
                ));

            return produtoConsulta;
        }

        /// <summary>
        /// Clears the edit marker, unlocks and empties the payment window, then shows it for a new
        /// entry.
        /// </summary>
        private void BtnIncluirFormaPagamento_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.hiddenFormaPagamentoPrimaryKey.StatelessValue = null;
                WindowFormaPagamentosBlock(false);
                ControlUtils.LimpaTodosOsCamposNoContainer(windowFormaPagamento);
                windowFormaPagamento.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Unlocks the window, then loads the selected row. With no selection
        /// FillWindowFormaPagamento throws, and the message is shown here.
        /// </summary>
        private void BtnEditarFormaPagamento_Click(object sender, DirectEventArgs e)
        {
            try
            {
                WindowFormaPagamentosBlock(false);
                FillWindowFormaPagamento();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Receives the confirmation answer; false does nothing. A row already Excluido only shows
        /// a message and returns after committing the empty transaction, so the grid reload and
        /// success message below are skipped. Otherwise the row is marked Excluido with the current
        /// time and user, and only those properties are saved.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Cadastros.Produto")]
        public void BtnExcluirFormaPagamento_Click(bool value)
        {
            try
            {
                if (!value) return;

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        PromocaoFormaPagamentoVO promocaoFormaPagamento = new PromocaoFormaPagamentoVO();
                        promocaoFormaPagamento = this.gridFormaPagamento.GetSelectedEntity<PromocaoFormaPagamentoVO>(
                                ExpressionList.New(
                                        () => promocaoFormaPagamento.Promocao.Id,
                                        () => promocaoFormaPagamento.Estado,
                                        () => promocaoFormaPagamento.FormaPagamento.Descricao
                                    ));

                        if (promocaoFormaPagamento.Estado == PromocaoFormaPagamentoEstadoEnum.Excluido)
                        {
                            ControlUtils.ShowMessageBox(String.Format("Forma de pagamendo [{0}] ({1}) já encontra-se excluida.", promocaoFormaPagamento.FormaPagamento.Id, promocaoFormaPagamento.FormaPagamento.DefaultText));
                            em.CommitTransaction();
                            return;
                        }

                        promocaoFormaPagamento.Estado = PromocaoFormaPagamentoEstadoEnum.Excluido;
                        promocaoFormaPagamento.DataExcluida = DateTime.Now;
                        promocaoFormaPagamento.UsuarioExcluida = PageUtils.GetUsuarioLogado(this.Page);

                        em.Save(promocaoFormaPagamento, () => promocaoFormaPagamento.Estado,()  => promocaoFormaPagamento.DataExcluida, ()  => promocaoFormaPagamento.UsuarioExcluida);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                this.gridFormaPagamento.Reload();
                this.gridFormaPagamento.RowSelecionModel.ClearSelections();
                ControlUtils.ShowMessageBox("Forma de pagamendo excluida com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        private void BtnConfirmarFormaPagamento_Click(object sender, DirectEventArgs e)
        {
            try
            {
                FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();

                // Takes the method held by the lookup field without searching again; null means
                // nothing was selected.
                formaPagamento = this.txtFormaPagamento.GetEntityWithoutSearch<FinanceiroFormaPagamentoVO>(ExpressionList.New(
                        () => formaPagamento.Id,
                        () => formaPagamento.Descricao));

                if (formaPagamento == null)
                {
                    throw new Exception("Selecione uma forma de pagamento.");
                }

                bool isAlteracao = false;

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        PromocaoVO promocao = new PromocaoVO();
                        // Only the promotion Id is needed, to link the row and scope the duplicate
                        // check.
                        promocao.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenPromocaoPrimaryKey.StatelessValue)));
                        promocao = EntityUtils.FillEntity<PromocaoVO>(promocao, em, ExpressionList.New(
                            () => promocao.Id));

                        PromocaoFormaPagamentoVO promocaoFormaPagamento = null;
                        // A non-empty hidden key means edit mode: the existing link row is loaded
                        // in the same transaction and later updated in place.
                        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenFormaPagamentoPrimaryKey.StatelessValue)))
                        {
                            promocaoFormaPagamento = new PromocaoFormaPagamentoVO();
                            promocaoFormaPagamento.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenFormaPagamentoPrimaryKey.StatelessValue)));

                            promocaoFormaPagamento = EntityUtils.FillEntity<PromocaoFormaPagamentoVO>(promocaoFormaPagamento, em, ExpressionList.New(
                                () => promocaoFormaPagamento.FormaPagamento.Id));

                            isAlteracao = true;
                        }

                        // A method already linked to this promotion is a duplicate for a new
                        // entry. In edit mode it is a duplicate only when the match is a different
                        // row. Editing row 7 from method A to method B while row 9 already has B
                        // is rejected; saving row 7 with A unchanged matches row 7 itself and is
                        // allowed.
                        PromocaoFormaPagamentoVO formaPagNessaPromocao = PromocaoBusiness.HasFormaPagamentoNessaPromocao(em, formaPagamento, promocao);
                        if (formaPagNessaPromocao != null)
                        {
                            if (!isAlteracao)
                            {
                                throw new Exception(string.Format("Forma de pagamento {0} [{1}] já adicionada.", formaPagamento.Id, formaPagamento.DefaultText));
                            }
                            else if (formaPagNessaPromocao.Id != promocaoFormaPagamento.Id)
                            {
                                throw new Exception(string.Format("Forma de pagamento {0} [{1}] já adicionada.", formaPagamento.Id, formaPagamento.DefaultText));
                            }
                        }

                        // New entries get a fresh row; edits keep the loaded one.
                        promocaoFormaPagamento = promocaoFormaPagamento ?? new PromocaoFormaPagamentoVO();

                        promocaoFormaPagamento.Promocao = promocao;
                        promocaoFormaPagamento.FormaPagamento = formaPagamento;
                        // Both new and edited rows go back to Valido. Editing a row
                        // replaces its payment method in place.
                        promocaoFormaPagamento.Estado = PromocaoFormaPagamentoEstadoEnum.Valido;

                        // Only the promotion link, the method and the state are written.
                        em.Save(promocaoFormaPagamento, () => promocaoFormaPagamento.Promocao, () => promocaoFormaPagamento.FormaPagamento, () => promocaoFormaPagamento.Estado);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Runs after the commit. An edit closes the window, while a new entry clears it
                // and refocuses the lookup for the next method.
                this.hiddenFormaPagamentoPrimaryKey.SetValueCall(null);

                this.gridFormaPagamento.Reload();

                if (isAlteracao)
                {
                    this.windowFormaPagamento.Hide();
                }
                else
                {
                    ControlUtils.LimpaTodosOsCamposNoContainer(windowFormaPagamento);
                    this.txtFormaPagamento.Focus();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Hides and empties the window and clears the edit marker, so the next open starts as a
        /// new entry.
        /// </summary>
        private void BtnCancelarFormaPagamento_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.windowFormaPagamento.Hide();
                ControlUtils.LimpaTodosOsCamposNoContainer(windowFormaPagamento);
                this.hiddenFormaPagamentoPrimaryKey.SetValueCall(null);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Hides the window, unlocks it and empties its fields without touching the hidden key.
        /// </summary>
        private void BtnVoltarFormaPagamento_Click(object sender, DirectEventArgs e)
        {
            this.windowFormaPagamento.Hide();
            WindowFormaPagamentosBlock(false);
            ControlUtils.LimpaTodosOsCamposNoContainer(windowFormaPagamento);
        }

        #endregion

        #region GRID PRODUTOS 

        /// <summary>
        /// Runs before each grid load. When a promotion key exists, the promotion is loaded for its
        /// numeric Id and the grid is filtered on it. The filter is on the promotion only, so
        /// excluded items stay listed with their state.
        /// </summary>
        private void GridProduto_PrepareGridFilters()
        {
            PromocaoItemVO promocaoItemVO = new PromocaoItemVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenPromocaoPrimaryKey.StatelessValue)))
            {
                PromocaoVO promocao = new PromocaoVO();
                promocao = EntityUtils.FillEntity(promocao, EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenPromocaoPrimaryKey.StatelessValue)), ExpressionList.New(
                    () => promocao.Id
                ));

                this.gridProduto.AddPreFilter(() => promocaoItemVO.Promocao.Id, promocao.Id, true);
            }
        }

        /// <summary>
        /// The store does not auto-load, so rows appear only when Reload is called (after
        /// LoadPromocao or a save or delete). Pagination is off, so all of the promotion's items
        /// load at once, ordered by item Id.
        /// </summary>
        private void GridProduto_PrepareGrid(ConsultaEventArgs args)
        {
            PromocaoItemVO promocaoItemVO = new PromocaoItemVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = promocaoItemVO;
            args.GridPanel.EntityType = promocaoItemVO.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => promocaoItemVO.Id);
            args.GridPanel.FooterToolBar.Hide();

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocaoItemVO.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocaoItemVO.ProdutoEmbalagem.Produto.Id, new ColumnMetaData() { Sortable = true, Header = "Produto", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocaoItemVO.ProdutoEmbalagem.Id, new ColumnMetaData() { Sortable = true, Header = "Embalagem", Width = 120, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocaoItemVO.ProdutoEmbalagem.Ean, new ColumnMetaData() { Sortable = true, Header = "Ean", Width = 150, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocaoItemVO.ProdutoEmbalagem.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 350, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocaoItemVO.ValorOriginal, new ColumnMetaData() { Sortable = true, Header = "Valor Original", Width = 110, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocaoItemVO.ValorPromocao, new ColumnMetaData() { Sortable = true, Header = "Valor Promoção", Width = 110, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocaoItemVO.Estado, new ColumnMetaData() { Sortable = true, Header = "Estado", Width = 100, Renderer = new EnumRenderer() });
        }

        #endregion

        #region GRID FORMAS DE PAGAMENTOS 

        /// <summary>
        /// Same scoping as the product grid: when a promotion key exists, payment-method rows are
        /// filtered by the promotion's numeric Id, and excluded rows remain visible with their
        /// state.
        /// </summary>
        private void GridFormaPagamento_PrepareGridFilters()
        {
            PromocaoFormaPagamentoVO promocaoFormaPagamentoVO = new PromocaoFormaPagamentoVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenPromocaoPrimaryKey.StatelessValue)))
            {
                PromocaoVO promocao = new PromocaoVO();
                promocao = EntityUtils.FillEntity(promocao, EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenPromocaoPrimaryKey.StatelessValue)), ExpressionList.New(
                    () => promocao.Id
                ));

                this.gridFormaPagamento.AddPreFilter(() => promocaoFormaPagamentoVO.Promocao.Id, promocao.Id, true);
            }
        }

        /// <summary>
        /// Like the product grid, it loads only on explicit Reload calls, shows every row of the
        /// promotion without paging, and orders rows by link Id.
        /// </summary>
        private void GridFormaPagamento_PrepareGrid(ConsultaEventArgs args)
        {
            PromocaoFormaPagamentoVO promocaoFormaPagamentoVO = new PromocaoFormaPagamentoVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = promocaoFormaPagamentoVO;
            args.GridPanel.EntityType = promocaoFormaPagamentoVO.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => promocaoFormaPagamentoVO.Id);
            args.GridPanel.FooterToolBar.Hide();

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocaoFormaPagamentoVO.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocaoFormaPagamentoVO.FormaPagamento.Id, new ColumnMetaData() { Sortable = true, Header = "Forma de Pagamento", Width = 130, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocaoFormaPagamentoVO.FormaPagamento.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 350, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => promocaoFormaPagamentoVO.Estado, new ColumnMetaData() { Sortable = true, Header = "Estado", Width = 100, Renderer = new EnumRenderer() });
        }

        #endregion
    }
}
