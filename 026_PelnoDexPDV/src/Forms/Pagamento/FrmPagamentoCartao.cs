/*
 * Records a card payment taken on a separate card terminal and passes it to the base payment form
 * through EfetuaPagamentoArgs. In full mode the user fills network, brand and plan search boxes,
 * then installments, authorization number and document number. In simplified mode, which
 * configuration turns on only when no billing record is attached, a list of brands replaces those
 * boxes and the network and plan are derived from the chosen brand. When the form is built with a
 * billing record, a second Shown handler prefills and locks the fields from that record, and
 * confirmation writes the result back into it. Plan selection in full mode and confirmation in
 * simplified mode run the same checks on price table, promotion and surcharge, and a promotion
 * exclusion closes the form at once.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Gui.Controls;
using PelnoDex.PDV.Business;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Forms.Consultas.Financeiro;
using PelnoDex.PDV.Properties;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Win.UI.Utils;

namespace PelnoDex.PDV.Forms.Pagamento
{
    /// <summary>
    /// Formulario de pagamento em cartão (POS)
    /// </summary>
    public partial class FrmPagamentoCartao : FrmPagamento
    {
        /// <summary>
        /// Close gate for the closing handler. It is set only by a completed confirmation or by a
        /// promotion exclusion, and each confirmation attempt resets it first.
        /// </summary>
        private bool podeFechar;
        private TableLayoutPanel pnlLayout;
        private TableLayoutPanel pnlPlano;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtPlanoDescricao;
        private SearchBox txtPlano;
        private Label lblValorPagamento;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtValor;
        private Label lblRede;
        private Label lblPlano;
        private Label lblParcelas;
        private Label lblNrAutorizacao;
        private Label lblNrDoc;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtParcelas;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtNrAutorizacao;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtNrDoc;
        private TableLayoutPanel pnlRede;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtRedeDescricao;
        private SearchBox txtRede;
        private TableLayoutPanel pnlBandeira;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtBandeiraDescricao;
        private SearchBox txtBandeira;
        private Label lblBandeira;
        private System.Windows.Forms.GroupBox groupMeioPagamento;
        private System.Windows.Forms.ListBox listBoxMeioPagamento;

        /// <summary>
        /// True only when configuration turns on simplified card sales and no billing record was
        /// passed in, so a billed payment always uses the full set of fields. It is evaluated on
        /// every read, so it reflects the configuration at that moment.
        /// </summary>
        private bool IsVendaComCartaoSimplificada
        {
            get
            {
                var isVendaComCartaoSimplificada = GetIsVendaComCartaoSimplificada();
                return isVendaComCartaoSimplificada && AtendimentoFaturamento == null;
            }
        }

        /// <summary>
        /// When this configuration flag is set, confirmation rejects an empty authorization number
        /// in both modes.
        /// </summary>
        private static bool IsRequerNrAutorizacaoPagamentoCartaoPos => AppConfig.Venda.IsRequerNrAutorizacaoPagamentoCartaoPos;

        #region Constructors

        /// <summary>
        /// Every other constructor chains here, so controls are created and wired before
        /// FormaPagamento or AtendimentoFaturamento is assigned. Those values are read only later,
        /// in Load, Shown and confirmation.
        /// </summary>
        public FrmPagamentoCartao()
        {
            InitializeComponent();
            InitComponent();
        }

        public FrmPagamentoCartao(FinanceiroFormaPagamentoVO formaPagamento)
            : this()
        {
            FormaPagamento = formaPagamento;
        }

        public FrmPagamentoCartao(AtendimentoFaturamentoTempVO atendimentoFaturamento)
            : this()
        {
            AtendimentoFaturamento = atendimentoFaturamento;
            // Shown handlers run in subscription order. The designer's FrmPagamentoCartao_Shown
            // therefore runs first and returns early for billing, and this handler then fills the
            // fields.
            Shown += FrmPagamentoCartaoComFaturamento_Shown;
        }

        #endregion

        private void InitComponent()
        {
            Title = "Pagamento com Cartão (POS)";
            SetImgPagamento(Properties.Resources.ImgPagCartao);

            pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);

            // consultas
            txtRede.EntityType = typeof(FinanceiroRedeCartaoVO);
            txtRede.DefaultTextControl = txtRedeDescricao;
            txtRede.FormSearchType = typeof(FrmFinanceiroRedeCartao);

            txtBandeira.EntityType = typeof(FinanceiroBandeiraCartaoVO);
            txtBandeira.DefaultTextControl = txtBandeiraDescricao;
            txtBandeira.FormSearchType = typeof(FrmFinanceiroBandeiraCartao);
            
            // This instance only serves to build typed expressions. The prefilter limits plan
            // searches to plans whose payment means is a card.
            var forma = new FinanceiroFormaPagamentoVO();
            txtPlano.EntityType = forma.GetType();
            txtPlano.DefaultTextControl = txtPlanoDescricao;
            txtPlano.AddPreFilter(() => forma.MeioPagamento.Cartao, true);
            txtPlano.FormSearchType = typeof(FrmFinanceiroFormaPagamento);
            txtPlano.CustomSearch += TxtPlano_CustomSearch;
            txtPlano.FillEntity += TxtPlano_FillEntity;

            #region Vlr Pagamento
            txtParcelas.TextAlign = HorizontalAlignment.Right;
            // When the field loses focus, the installment count is checked against whichever plan
            // is loaded at that moment.
            txtParcelas.Leave += (sender, e) => ValidarQuantidadeParcelas((Veltatec.Util.Lib.Windows.Controls.PTextBox)sender, txtPlano.GetEntity<FinanceiroFormaPagamentoVO>());

            ConfigureTxtPagamento(txtValor, lblValorPagamento);
            #endregion

            // The base form calls this delegate on confirm. IsConfirmado must be set only after
            // every payment argument is filled.
            OnConfirmaClick = BtnConfirmar_Click;
        }

        /// <summary>
        /// Switches the layout by mode. Simplified mode hides network, brand, plan and installments
        /// and shows the brand list with the initial focus; full mode hides the list and starts
        /// focus in the network box.
        /// </summary>
        private void FrmPagamentoCartao_Load(object sender, EventArgs e)
        {
            if (IsVendaComCartaoSimplificada)
            {
                ActiveControl = listBoxMeioPagamento;
                groupMeioPagamento.Visible = true;

                pnlRede.Visible = false;
                lblRede.Visible = false;

                pnlBandeira.Visible = false;
                lblBandeira.Visible = false;

                pnlPlano.Visible = false;
                lblPlano.Visible = false;

                txtParcelas.Visible = false;
                lblParcelas.Visible = false;
            }
            else
            {
                ActiveControl = txtRede;
                groupMeioPagamento.Visible = false;
            }
        }

        /// <summary>
        /// Preloads network and brand only when the business layer reports a single one. Any
        /// exception from that lookup leaves the box empty instead of stopping the form. A plan
        /// given to the constructor is loaded and locked.
        /// </summary>
        private void CarregarInformacoesPadroes()
        {
            try
            {
                txtRede.LoadEntity(FinanceiroFormaPagamentoBusiness.GetRedeCartaoSeForUnica());
            }
            catch
            {
                txtRede.ClearEntity();
            }

            try
            {
                txtBandeira.LoadEntity(FinanceiroFormaPagamentoBusiness.GetBandeiraCartaoSeForUnica());
            }
            catch
            {
                txtBandeira.ClearEntity();
            }

            if (FormaPagamento != null)
            {
                CarregarDesabilitarSearchBox(txtPlano, FormaPagamento);
            }
        }

        /// <summary>
        /// Focuses the first visible search box that is not yet loaded, in screen order: network,
        /// brand, plan. Otherwise it focuses the first enabled field among installments,
        /// authorization and document number. If none qualifies, focus stays where it was.
        /// </summary>
        private void SetFocus()
        {
            if (txtRede.Visible && !txtRede.IsLoaded)
            {
                txtRede.Focus();
                txtRede.SelectAll();
            }
            else if (txtBandeira.Visible && !txtBandeira.IsLoaded)
            {
                txtBandeira.Focus();
                txtBandeira.SelectAll();
            }
            else if (txtPlano.Visible && !txtPlano.IsLoaded)
            {
                txtPlano.Focus();
                txtPlano.SelectAll();
            }
            else if (txtParcelas.Enabled)
            {
                txtParcelas.Focus();
                txtParcelas.SelectAll();
            }
            else if (txtNrAutorizacao.Enabled)
            {
                txtNrAutorizacao.Focus();
                txtNrAutorizacao.SelectAll();
            }
            else if (txtNrDoc.Enabled)
            {
                txtNrDoc.Focus();
                txtNrDoc.SelectAll();
            }
        }

        private void FrmPagamentoCartao_Shown(object sender, EventArgs e)
        {
            try
            {
                // Paints the form before the checks and lookups that follow can block.
                Update();

                // Any exception from this point, including from this check, is handed to
                // AnalisarExcecao.
                FinanceiroFormaPagamentoBusiness.ChecarSeContemCadastrosNecessariosParaPagamentoEmCartao();

                // Paying more than the remaining amount is allowed only when there is no billing
                // and the configuration flag is on.
                IsPermitePagamentoMaiorQueValoreRestante = !ContemFaturamento() && AppConfig.Venda.IsPermiteTrocoPagamentoCartaoPos;

                if (IsVendaComCartaoSimplificada)
                {
                    // Centering is redone because the list group was resized while the screen was
                    // built.
                    MontarTelaVendaComCartaoSimplificada();
                    PdvControlUtils.CenterForm(this);
                    return;
                }

                // With billing, the second Shown handler fills every field, so defaults are not
                // loaded here.
                if (ContemFaturamento())
                {
                    return;
                }

                CarregarInformacoesPadroes();

                // seta o focus no componente
                SetFocus();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void FrmPagamentoCartaoComFaturamento_Shown(object sender, EventArgs e)
        {
            try
            {
                Update();

                FinanceiroFormaPagamentoBusiness.ChecarSeContemCadastrosNecessariosParaPagamentoEmCartao();

                // The wait cursor covers the lookups and is restored in finally, even when an
                // error is shown.
                Cursor = Cursors.WaitCursor;

                // Plano
                CarregarDesabilitarSearchBox(txtPlano, AtendimentoFaturamento.FormaPagamento);

                // Rede
                CarregarDesabilitarSearchBox(txtRede, AtendimentoFaturamento.RedeCartao);

                // Bandeira
                CarregarDesabilitarSearchBox(txtBandeira, AtendimentoFaturamento.BandeiraCartao);

                // Installments are filled and locked only when the billed plan actually loaded.
                if (txtPlano.IsLoaded)
                {
                    var quantidadeParcelas = GetQuantidadeParcelas();
                    txtParcelas.Text = quantidadeParcelas;
                    txtParcelas.Enabled = false;
                }

                // Nr. Autorizacao
                txtNrAutorizacao.Text = AtendimentoFaturamento.NrAutorizacao.FormatString();
                // Nr. Doc
                txtNrDoc.Text = AtendimentoFaturamento.NrDoc.FormatString();

                // The amount comes from the billing record and cannot be edited.
                txtValor.Text = Convert.ToString(AtendimentoFaturamento.Valor);
                txtValor.ReadOnly = true;

                // seta o focus no componente
                SetFocus();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// A positive billing count takes precedence over the typed text. Text 3 with billing 2
        /// gives 2, and text 3 with billing 0 gives 3. Unparseable text gives the billing value,
        /// even when that value is 0.
        /// </summary>
        private string GetQuantidadeParcelas()
        {
            var quantidadeParcelasFaturamento = AtendimentoFaturamento.QuantidadeParcelas;

            if (!int.TryParse(txtParcelas.Text, out var quantidadeParcelas))
                quantidadeParcelas = quantidadeParcelasFaturamento;
            else if (quantidadeParcelasFaturamento > 0 && quantidadeParcelasFaturamento != quantidadeParcelas)
                quantidadeParcelas = quantidadeParcelasFaturamento;

            return FormaterUtils.FormatString((object)quantidadeParcelas);
        }

        /// <summary>
        /// Full mode takes the fields as entered. Simplified mode derives brand, network and plan
        /// from the list and runs the plan checks here, because no plan box is loaded to raise
        /// FillEntity. Every failed check returns without setting IsConfirmado.
        /// </summary>
        private void BtnConfirmar_Click(FrmPagamento.ConfirmaEventArgs e)
        {
            // Reset first so the early returns below, other than the promotion exclusion, leave
            // FormClosing blocking the close.
            podeFechar = false;

            FinanceiroRedeCartaoVO redeCartao = null;
            FinanceiroBandeiraCartaoVO bandeiraCartao = null;
            FinanceiroFormaPagamentoVO formaPagamento = null;
            int qtdParcelas = 1;

            // Validações
            if (!IsVendaComCartaoSimplificada)
            {
                if (ControlUtils.FieldIsNull(txtRede, lblRede))
                    return;
                if (ControlUtils.FieldIsNull(txtPlano, lblPlano))
                    return;
                // Confirmation stops here if the installment field is judged empty.
                if (ControlUtils.NumericFieldIsNull(txtParcelas, lblParcelas, true))
                    return;
                if (IsRequerNrAutorizacaoPagamentoCartaoPos && ControlUtils.FieldIsNull(txtNrAutorizacao, lblNrAutorizacao))
                    return;

                redeCartao = txtRede.GetEntity<FinanceiroRedeCartaoVO>();
                // Brand is not among the checked fields, so it is taken as the box holds it.
                bandeiraCartao = txtBandeira.GetEntity<FinanceiroBandeiraCartaoVO>();
                formaPagamento = txtPlano.GetEntity<FinanceiroFormaPagamentoVO>();
                qtdParcelas = txtParcelas.Text.ToInteger();
            }
            else
            {
                if (IsRequerNrAutorizacaoPagamentoCartaoPos && ControlUtils.FieldIsNull(txtNrAutorizacao, lblNrAutorizacao))
                    return;

                // One entity manager serves all three lookups and is disposed as soon as they
                // finish.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity), null))
                {
                    bandeiraCartao = GetBandeiraCartaoVendaComCartaoSimplificada(em);
                    // Network and plan both depend on the brand, so the brand must be resolved
                    // first.
                    redeCartao = GetFinanceiroRedeCartaoVendaComCartaoSimplificada(bandeiraCartao, em);
                    formaPagamento = GetFormaPagamentoVendaComCartaoSimplificada(bandeiraCartao, em);
                }

                // Same sequence as plan selection in full mode: restore the subtotal, check the
                // price table, check the promotion, set installments, then apply the surcharge.
                RestaurarSubTotalOriginal();

                if (!ValidarVendaItemComTabelaPrecoFormaPagamento(formaPagamento))
                {
                    txtValor.Focus();
                    return;
                }

                var (Permitido, ExcluirPromocao) = ValidarPermissaoDescontoDinamicoOuPrecoPromocional(formaPagamento);

                if (!Permitido)
                {
                    txtValor.Focus();
                    return;
                }

                if (ExcluirPromocao)
                {
                    podeFechar = true;
                    Close();
                    return;
                }

                SetQuantidadeParcelas(txtParcelas, formaPagamento);
                var (HabilitarAcerssimo, ecluirFormaPagamento) = AplicarAcrescimoFormaPagamento(formaPagamento);

                // A surcharge that applies without excluding the plan stops this confirmation and
                // puts focus on the amount.
                if (HabilitarAcerssimo && !ecluirFormaPagamento)
                {
                    txtValor.Focus();
                    return;
                }

                MostrarAtualizarVoresNaTela();
            }

            var valorPagamento = txtValor.DecimalValue;

            // Troco
            FinanceiroMeioPagamentoVO meioPagamentoTroco = null;
            // The change-means prompt appears only for an overpayment and only when a voucher or
            // credit means exists. Otherwise the payment continues with no change means.
            if (valorPagamento > ValorRestante)
            {
                if (FinanceiroFormaPagamentoBusiness.ContemMeioPagamentoValeOuCredito())
                {
                    // Cancelling the change-means selection aborts the confirmation.
                    if (!FrmPagamentoMenuTroco.SelecionarMeioPagamentoTroco(this, formaPagamento, out meioPagamentoTroco))
                        return;

                    // When the sale has no client, the configured consumer client is the one
                    // checked.
                    var idCliente = Venda?.Cliente?.Id ?? AppConfig.Ambiente.ClienteConsumidorId;
                    var cliente = new Domain.Entities.Cadastro.Cliente.ClienteVW();
                    cliente = ClienteBusiness.GetClienteById(idCliente, ExpressionList.New(() => cliente.NomeRazao));

                    if (!ValidarPermissaoMeioPagamentoTroco("com cartão", cliente, meioPagamentoTroco, valorPagamento))
                        return;
                }
            }

            // Empty texts become null, so a blank number is passed on as absent rather than as an
            // empty string.
            var nrAutorizacao = txtNrAutorizacao.Text;
            if (nrAutorizacao.Length == 0)
                nrAutorizacao = null;

            var nrDoc = txtNrDoc.Text;
            if (nrDoc.Length == 0)
                nrDoc = null;

            var pagamentoCartao = new PagamentoCartaoBusinessArgs()
            {
                FormaPagamento = formaPagamento,
                RedeCartao = redeCartao,
                BandeiraCartao = bandeiraCartao,
                NrAutorizacao = nrAutorizacao,
                NrNsu = nrDoc,
                QuantidadeParcelas = qtdParcelas
            };

            EfetuaPagamentoArgs.ValorPagamento = valorPagamento;
            EfetuaPagamentoArgs.MeioPagamentoEnum = MenuPagamentoItemEnum.Cartao;
            EfetuaPagamentoArgs.FormaPagamento = formaPagamento;
            EfetuaPagamentoArgs.QuantidadeParcelas = qtdParcelas;
            EfetuaPagamentoArgs.PagamentoCartaoArgs = pagamentoCartao;
            EfetuaPagamentoArgs.MeioPagamentoTroco = meioPagamentoTroco;
            EfetuaPagamentoArgs.IdOrigemControle = FormatVendaValeIdOrigem(meioPagamentoTroco);

            // With billing, the card data is copied back into the billing record, which is then
            // passed to the payment arguments.
            if (ContemFaturamento())
            {
                AtendimentoFaturamento.FormaPagamento = pagamentoCartao.FormaPagamento;
                AtendimentoFaturamento.RedeCartao = pagamentoCartao.RedeCartao;
                AtendimentoFaturamento.BandeiraCartao = pagamentoCartao.BandeiraCartao;
                AtendimentoFaturamento.NrAutorizacao = pagamentoCartao.NrAutorizacao;
                AtendimentoFaturamento.NrDoc = pagamentoCartao.NrNsu;
                AtendimentoFaturamento.Fone = pagamentoCartao.Fone;
                AtendimentoFaturamento.QuantidadeParcelas = pagamentoCartao.QuantidadeParcelas;
            }

            EfetuaPagamentoArgs.AtendimentoFaturamento = AtendimentoFaturamento;
            EfetuaPagamentoArgs.AcrescimoValor = AcrescimoFormaPagamentoValor;
            // Set here after every argument is filled, which is what lets FormClosing allow the
            // close.
            podeFechar = true;
            e.IsConfirmado = true;
        }

        /// <summary>
        /// Looks up a plan by its typed code. A match must have that id, use a card payment means,
        /// and be flagged as debit or credit. FirstOrDefault leaves Entity null when nothing
        /// matches.
        /// </summary>
        private void TxtPlano_CustomSearch(object sender, CustomSearchEventArgs e)
        {
            try
            {
                var txtPlano = (SearchBox)sender;
                var codigo = txtPlano.Text.ToInteger();

                var plano = new FinanceiroFormaPagamentoVO();

                var dt = DetachedCriteria.New(
                    () => plano.Id == codigo,
                    () => plano.MeioPagamento.Cartao == true
                );

                var disjunction = Restrictions.Disjunction();
                disjunction.Add(() => plano.IsCartaoDebito == true);
                disjunction.Add(() => plano.IsCartaoCredito == true);

                dt.Conjunction.Add(disjunction);

                e.Entity = EntityUtils.GetAll(plano, (ICollection<System.Linq.Expressions.Expression<Func<object>>>)txtPlano.Expressions, dt).FirstOrDefault();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Runs when a plan loads in full mode. Every rejection clears the plan box, so an invalid
        /// plan cannot stay selected. An InvalidOperationException is shown as a warning and any
        /// other exception as an error; both also clear the box.
        /// </summary>
        private void TxtPlano_FillEntity(object sender, SearchBoxFillEntityEventArgs e)
        {
            try
            {
                RestaurarSubTotalOriginal();

                var formaPagamento = e.GetEntity<FinanceiroFormaPagamentoVO>();
                if (!ValidarVendaItemComTabelaPrecoFormaPagamento(formaPagamento))
                {
                    txtPlano.ClearEntity();
                    txtPlano.Focus();
                    return;
                }

                var (Permitido, ExcluirPromocao) = ValidarPermissaoDescontoDinamicoOuPrecoPromocional(formaPagamento);

                if (!Permitido)
                {
                    txtPlano.ClearEntity();
                    txtPlano.Focus();
                    return;
                }

                if (ExcluirPromocao)
                {
                    podeFechar = true;
                    Close();
                    return;
                }

                SetQuantidadeParcelas(txtParcelas, formaPagamento);

                var (HabilitarAcerssimo, ExcluirFormaPagamento) = AplicarAcrescimoFormaPagamento(formaPagamento);

                if (HabilitarAcerssimo && !ExcluirFormaPagamento)
                {
                    txtPlano.ClearEntity();
                    txtPlano.Focus();
                    return;
                }

                // While a surcharge is in effect the amount is read-only; choosing a plan without
                // one makes it editable again.
                txtValor.ReadOnly = HabilitarAcerssimo;

                MostrarAtualizarVoresNaTela();

                // Reselects the text in the focused text box after the on-screen values are
                // refreshed.
                if (ActiveControl is Veltatec.Util.Lib.Windows.Controls.PTextBox activeControl)
                    activeControl.SelectAll();
            }
            catch (InvalidOperationException exn)
            {
                ShowWarning(exn);
                txtPlano.ClearEntity();
            }
            catch (Exception ex)
            {
                ShowError(ex);
                txtPlano.ClearEntity();
            }
        }

        private void FrmPagamentoCartao_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close is cancelled until podeFechar is set, by a completed confirmation or a
            // promotion exclusion.
            if (!podeFechar)
            {
                e.Cancel = true;
                ShowWarning(nameof(FrmPagamentoCartao_FormClosing), "É necessário concluir o pagamento.");
                txtRede.Focus();
            }
        }

        #region Pagamentos com Cartões simplificados

        /// <summary>
        /// A failure while reading the configuration is treated as simplified mode being off.
        /// </summary>
        private bool GetIsVendaComCartaoSimplificada()
        {
            try
            {
                return AppConfig.Venda.IsVendaComCartaoSimplificada;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Lists every registered brand. When none exists, it adds two in-memory entries, 1 Crédito
        /// and 2 Débito, so the list always has at least one item.
        /// </summary>
        private void MontarTelaVendaComCartaoSimplificada()
        {
            listBoxMeioPagamento.Controls.Clear();

            var itens = new ListBoxDataSource();

            listBoxMeioPagamento.DisplayMember = nameof(itens.Descricao);
            listBoxMeioPagamento.ValueMember = nameof(itens.Bandeira);

            var bandeiraCartaos = BandeiraCartaoBusiness.GetAllFinanceiroBandeiraCartaos();

            if (bandeiraCartaos.Count > 0)
            {
                groupMeioPagamento.Text = "Bandeiras";
                foreach (var bandeira in bandeiraCartaos)
                {
                    listBoxMeioPagamento.Items.Add(MakeListBoxDataSource(bandeira));
                }
            }
            else
            {
                listBoxMeioPagamento.Items.Add(MakeListBoxDataSource(1, "Crédito", true, false));
                listBoxMeioPagamento.Items.Add(MakeListBoxDataSource(2, "Débito", false, true));
            }

            // The group box grows by one item height for each item beyond the first. With
            // ItemHeight 25 and two items, the designer height of 63 becomes 88.
            groupMeioPagamento.Height += (listBoxMeioPagamento.ItemHeight * (listBoxMeioPagamento.Items.Count - 1));

            // A preset plan selects the first item whose brand matches its credit or debit kind.
            if (FormaPagamento == null)
            {
                listBoxMeioPagamento.SelectedIndex = 0;
            }
            else
            {
                // The list is locked. FindIndex returns -1 when no brand matches, which leaves
                // nothing selected, so confirmation falls back to the default brand.
                listBoxMeioPagamento.Enabled = false;

                var isCredito = FormaPagamento.IsCartaoCredito;
                listBoxMeioPagamento.SelectedIndex = listBoxMeioPagamento.Items.Cast<ListBoxDataSource>()
                    .ToList().FindIndex(i => i.Bandeira.IsCredito.GetValueOrDefault() == isCredito);

                txtNrAutorizacao.Focus();
            }
        }

        /// <summary>
        /// Builds a brand that exists only in memory, for the fallback entries.
        /// </summary>
        private ListBoxDataSource MakeListBoxDataSource(
            int id,
            string descricao,
            bool isCredito,
            bool isDebito)
        {
            var bandeiraCartao = new FinanceiroBandeiraCartaoVO()
            {
                Id = id,
                Descricao = descricao,
                IsCredito = isCredito,
                IsDebito = isDebito
            };

            return MakeListBoxDataSource(bandeiraCartao);
        }

        private ListBoxDataSource MakeListBoxDataSource(
            FinanceiroBandeiraCartaoVO bandeira)
        {
            var textInfo = CultureInfo.CurrentCulture.TextInfo;
            // Lowercasing first lets ToTitleCase recapitalize all-caps text, which it otherwise
            // leaves unchanged. Id 2 with DÉBITO is shown as 2 - Débito.
            var descricao = string.Format("{0} - {1}", bandeira.Id, textInfo.ToTitleCase(bandeira.Descricao.ToLower()));
            return new ListBoxDataSource
            {
                Bandeira = bandeira,
                Descricao = descricao
            };
        }

        /// <summary>
        /// With no selection, or a selected item without a brand, this returns the business default
        /// brand.
        /// </summary>
        private FinanceiroBandeiraCartaoVO GetBandeiraCartaoVendaComCartaoSimplificada(IEntityManager em)
        {
            if (listBoxMeioPagamento.SelectedIndex < 0)
            {
                return FinanceiroFormaPagamentoBusiness.GetBandeiraCartaoPadrao(em);
            }

            var dataSource = (ListBoxDataSource)listBoxMeioPagamento.SelectedItem;
            var bandeiraCartao = dataSource.Bandeira;

            return bandeiraCartao ?? FinanceiroFormaPagamentoBusiness.GetBandeiraCartaoPadrao(em);
        }

        private FinanceiroRedeCartaoVO GetFinanceiroRedeCartaoVendaComCartaoSimplificada(FinanceiroBandeiraCartaoVO bandeira, IEntityManager em)
        {
            // The brand's own network is preferred; a null brand or a brand without a network
            // falls back to the default network.
            return bandeira?.RedeCartao ?? FinanceiroFormaPagamentoBusiness.GetRedeCartaoPadrao(em);
        }

        private FinanceiroFormaPagamentoVO GetFormaPagamentoVendaComCartaoSimplificada(FinanceiroBandeiraCartaoVO bandeira, IEntityManager em)
        {
            // The credit flag alone picks the plan. A null IsCredito counts as false and yields
            // the default debit plan.
            return bandeira.IsCredito.GetValueOrDefault()
                ? FinanceiroFormaPagamentoBusiness.GetFormaPagamentoCartaoCreditoPadrao(em)
                : FinanceiroFormaPagamentoBusiness.GetFormaPagamentoCartaoDebitoPadrao(em);
        }

        /// <summary>
        /// List item that pairs the display text with the brand entity it stands for. DisplayMember
        /// and ValueMember refer to these properties by name.
        /// </summary>
        sealed class ListBoxDataSource
        {
            public string Descricao { get; set; }

            public FinanceiroBandeiraCartaoVO Bandeira { get; set; }
        }

        #endregion
    }
}
