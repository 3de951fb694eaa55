/*
 * A Windows Forms payment dialog for paying a sale on credit (a prazo) or by boleto, chosen by the
 * menu item enum. It collects a customer, a payment plan, an installment count and an amount. The
 * standard constructors load the identified customer and the default plan when the form is shown,
 * and listen to the shared serial barcode reader. The billing constructor instead loads and locks
 * those values from an AtendimentoFaturamentoTempVO. Choosing a customer refreshes its data in a
 * background task, may lock in the customer's own plan and shows its picture. Confirming runs a
 * fixed chain of checks and fills EfetuaPagamentoArgs only when all of them pass.
 */
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.Forms;
using Veltatec.Win.UI.Properties;
using Veltatec.Win.UI.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using IMG = PelnoDex.PDV.Properties.Resources;
using PelnoDex.PDV.Forms.Consultas.Cliente;
using PelnoDex.PDV.Forms.Consultas.Financeiro;
using Veltatec.Win.UI.Gui.Controls;
using Veltatec.Win.UI.Gui.UserControls.Bars;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Business.BusinessArgs;
using ACBrFramework.LCB;

namespace PelnoDex.PDV.Forms.Pagamento
{
    /// <summary>
    /// Inherits the shared payment behaviour from FrmPagamento: remaining value, the confirm
    /// button, EfetuaPagamentoArgs and the validation helpers used below.
    /// </summary>
    public class FrmPagamentoPrazo : FrmPagamento
    {
        private PButton btnEditarParcelamento;
        private ACBrLCB acbrLcb;
        /// <summary>
        /// Designer width saved before the form is shrunk to its minimum; MostrarImagem restores it
        /// when a customer picture exists.
        /// </summary>
        private int width;
        /// <summary>
        /// Defaults to Prazo; the constructors that take an enum overwrite it before InitComponent
        /// reads it for the title, the plan filter and the overpayment rule.
        /// </summary>
        private readonly MenuPagamentoItemEnum menuPagamentoItemEnum = MenuPagamentoItemEnum.Prazo;
        /// <summary>
        /// Starts as an empty array so confirming without opening the installment editor passes an
        /// empty list; BtnEditarParcelamento_Click replaces it by ref.
        /// </summary>
        private IList<PagamentoParcelaBusinessArgs> parcelas = new PagamentoParcelaBusinessArgs[0];

        #region Constructors

        public FrmPagamentoPrazo()
        {
            InitComponentPadrao();
        }

        public FrmPagamentoPrazo(MenuPagamentoItemEnum menuPagamentoItemEnum)
        {
            this.menuPagamentoItemEnum = menuPagamentoItemEnum;
            InitComponentPadrao();
        }

        /// <summary>
        /// A plan given here is kept in FormaPagamento, and CarregarPlanoPagamentoPadrao later
        /// loads it into the plan box and disables that box instead of searching for a default.
        /// </summary>
        public FrmPagamentoPrazo(MenuPagamentoItemEnum menuPagamentoItemEnum, FinanceiroFormaPagamentoVO formaPagamento)
        {
            this.menuPagamentoItemEnum = menuPagamentoItemEnum;
            FormaPagamento = formaPagamento;
            InitComponentPadrao();
        }

        /// <summary>
        /// Billing mode skips InitComponentPadrao, so it neither subscribes to the barcode reader
        /// nor adds the FormClosing handler, and the enum stays Prazo. It uses its own Shown
        /// handler, which locks the fields to the billing data.
        /// </summary>
        public FrmPagamentoPrazo(AtendimentoFaturamentoTempVO atendimentoFaturamento)
        {
            InitializeComponent();
            InitComponent();
            AtendimentoFaturamento = atendimentoFaturamento;
            Shown += FrmPagamentoPrazoComFaturamento_Shown;
        }

        #endregion

        #region Methods

        #region Components

        /// <summary>
        /// Must run after menuPagamentoItemEnum is set, since the title, the overpayment flag and
        /// the plan pre-filter all depend on it.
        /// </summary>
        private void InitComponent()
        {
            Title = $"Pagamento a Prazo ({menuPagamentoItemEnum.Description()})";
            // Paying more than the remaining value is allowed only in Prazo mode, not in boleto
            // mode.
            IsPermitePagamentoMaiorQueValoreRestante = menuPagamentoItemEnum == MenuPagamentoItemEnum.Prazo;
            SetImgPagamento(IMG.ImgPagPrazo);
            ActiveControl = txtCliente;
            width = Width;
            // The form starts at minimum width with the picture hidden; its full width comes back
            // only when a customer image is found.
            Width = MinimumSize.Width;

            ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);

            ClienteVW cliente = new ClienteVW();
            txtCliente.EntityType = cliente.GetType();
            txtCliente.DefaultTextControl = txtClienteRazaoNome;
            txtCliente.FormSearchType = typeof(FrmCliente);
            txtCliente.FillEntity += TxtCliente_FillEntity;
            // These columns are what the search box loads for a customer; FormaPagamentoId feeds
            // CarregarPlanoPagamentoCliente, and the same list is reused by AtualizarClienteTask
            // when it refills the entity.
            txtCliente.Expressions = Veltatec.Data.Framework.Criteria.ExpressionList.New(() => cliente.Id, () => cliente.NomeRazao, () => cliente.ApelidoFantasia, () => cliente.FormaPagamentoId, () => cliente.DiaVencimento, () => cliente.Senha);
            txtCliente.CleanedEntity += TxtCliente_CleanedEntity;

            FinanceiroFormaPagamentoVO plano = new FinanceiroFormaPagamentoVO();
            txtPlano.EntityType = plano.GetType();
            txtPlano.DefaultTextControl = txtPlanoDescricao;

            // Limits the plan search to forms flagged for credit in Prazo mode, or for boleto
            // otherwise, so a plan of the wrong kind cannot be picked.
            if (menuPagamentoItemEnum == MenuPagamentoItemEnum.Prazo)
            {
                txtPlano.AddPreFilter(() => plano.MeioPagamento.Prazo, true);
            }
            else
            {
                txtPlano.AddPreFilter(() => plano.MeioPagamento.Boleto, true);
            }

            txtPlano.FormSearchType = typeof(FrmFinanceiroFormaPagamento);
            txtPlano.FillEntity += TxtPlano_FillEntity;
            txtPlano.CleanedEntity += TxtPlano_CleanedEntity;

            txtParcelas.TextAlign = HorizontalAlignment.Right;
            // Checks the typed installment count against the plan selected at the moment the field
            // is left.
            txtParcelas.Leave += (sender, e) => ValidarQuantidadeParcelas(txtParcelas, txtPlano.GetEntity<FinanceiroFormaPagamentoVO>());

            ConfigureTxtPagamento(txtValor, lblValorPagamento);

            OnConfirmaClick = BtnConfirmar_Click;

            // Starts disabled; TxtPlano_FillEntity enables it only after a plan passes every
            // check, and clearing the plan disables it again.
            btnEditarParcelamento = new PButton()
            {
                Text = "Parcelamento",
                Enabled = false,
                Image = Veltatec.Win.UI.Properties.Resources.ImgBtnCheckList,
            };

            btnEditarParcelamento.Click += BtnEditarParcelamento_Click;
            bottomBar.AddButton(btnEditarParcelamento);
            btnEditarParcelamento.Width = 130;
            AddNewActionKey(btnEditarParcelamento, Keys.F11, true);
        }

        /// <summary>
        /// Shared setup for the non-billing constructors: layout and controls first, then the
        /// reader hook and the form events.
        /// </summary>
        private void InitComponentPadrao()
        {
            InitializeComponent();
            InitComponent();

            // Global.AcbrLcb is null when no reader is set up, so the handler is attached only
            // when one exists and detached in FrmPagamentoPrazo_FormClosing.
            acbrLcb = Global.AcbrLcb;
            if (acbrLcb != null)
            {
                acbrLcb.OnLeCodigo += AcbrLcb_OnLeCodigo;
            }

            Shown += FrmPagamentoPrazo_Shown;
            FormClosing += FrmPagamentoPrazo_FormClosing;
        }


        #endregion

        /// <summary>
        /// Checks run in a fixed order and any failure returns without setting IsConfirmado.
        /// Customer-level rejections clear the customer, while password, biometry, situation and
        /// change-selection failures only refocus it so the operator can retry.
        /// </summary>
        private void BtnConfirmar_Click(ConfirmaEventArgs e)
        {
            try
            {
                if (ControlUtils.FieldIsNull(txtCliente, lblCliente)) { return; }
                if (ControlUtils.FieldIsNull(txtPlano, lblPlano)) { return; }
                if (ControlUtils.NumericFieldIsNull(txtParcelas, lblParcelas, true)) { return; }

                ClienteVW cliente = txtCliente.GetEntity<ClienteVW>();
                decimal valorPagamento = txtValor.DecimalValue;


                // The payment kind label "a prazo" is passed to the shared validators for their
                // messages, even when the form runs in boleto mode.
                if (!ValidarPermissaoPagamentoAoClienteConsumidor("a prazo", cliente, false))
                {
                    LimparCliente();
                    return;
                }


                if (!ClienteBusiness.IsPermiteVenderPrazo(cliente))
                {
                    ShowWarning(nameof(BtnConfirmar_Click), $"Pagamento {"a prazo"} não permitido para o cliente '{cliente.Id}' ({cliente.DefaultText}).");
                    LimparCliente();
                    return;
                }

                if (!ValidarPermissaoVendaSomenteNF(cliente))
                {
                    LimparCliente();
                    return;
                }


                if (!ValidadaSeClienteIdentificacaoEstaIgualCliente("a prazo", cliente))
                {
                    LimparCliente();
                    return;
                }

                // In billing mode the customer price-table and customer situation checks are
                // skipped; they run only for a normal sale.
                if (AtendimentoFaturamento == null)
                {
                    if (ContemItemVendidoComTabalePrecoPorCliente(cliente))
                    {
                        LimparCliente();
                        return;
                    }

                    if (!ValidarSituacaoCliente(cliente, valorPagamento))
                    {
                        MudarFocoCliente();
                        return;
                    }
                }


                FinanceiroFormaPagamentoVO formaPagamento = txtPlano.GetEntity<FinanceiroFormaPagamentoVO>();

                if (!ValidarPemicaoPagamentoComSenha(formaPagamento, valorPagamento))
                {
                    MudarFocoCliente();
                    return;
                }


                if (!ValidarPemicaoClienteComSenha(cliente, valorPagamento))
                {
                    MudarFocoCliente();
                    return;
                }

                if (!ValidarPemicaoClienteComBiometria(cliente, valorPagamento))
                {
                    MudarFocoCliente();
                    return;
                }

                FinanceiroMeioPagamentoVO meioPagamentoTroco = null;
                // Change handling is needed only when the amount exceeds the remaining value and a
                // voucher or credit payment method exists. Example: remaining 80,00 and payment
                // 100,00 asks for the method that receives the 20,00 difference.
                if (valorPagamento > ValorRestante && FinanceiroFormaPagamentoBusiness.ContemMeioPagamentoValeOuCredito())
                {
                    if (!FrmPagamentoMenuTroco.SelecionarMeioPagamentoTroco(this, formaPagamento, out meioPagamentoTroco))
                    {
                        MudarFocoCliente();
                        return;
                    }

                    if (!ValidarPermissaoMeioPagamentoTroco("a prazo", cliente, meioPagamentoTroco, valorPagamento))
                    {
                        LimparCliente();
                        return;
                    }
                }

                // Arguments are written only after every check has passed, so a rejected attempt
                // leaves EfetuaPagamentoArgs untouched.
                EfetuaPagamentoArgs.ValorPagamento = valorPagamento;
                EfetuaPagamentoArgs.MeioPagamentoEnum = menuPagamentoItemEnum;
                EfetuaPagamentoArgs.FormaPagamento = formaPagamento;
                // The customer is read again as ClienteVO here, while the checks above used the
                // ClienteVW view.
                EfetuaPagamentoArgs.Cliente = txtCliente.GetEntity<ClienteVO>();
                EfetuaPagamentoArgs.QuantidadeParcelas = ConvertibleUtils.ToInteger(txtParcelas.Text);
                EfetuaPagamentoArgs.AcrescimoValor = AcrescimoFormaPagamentoValor;
                EfetuaPagamentoArgs.MeioPagamentoTroco = meioPagamentoTroco;
                EfetuaPagamentoArgs.IdOrigemControle = FormatVendaValeIdOrigem(meioPagamentoTroco);
                EfetuaPagamentoArgs.Parcelas = parcelas;

                e.IsConfirmado = true;
            }
            catch (OperationCanceledException)
            {
                txtCliente.Focus();
                throw;
            }
        }

        /// <summary>
        /// Runs AtualizarClienteTask through RunTask with a progress message. On a failed result
        /// the form is left as it was; on success the search box gets the refreshed entity, the
        /// customer's plan is applied and the picture is shown.
        /// </summary>
        private void AtualizarCliente(ClienteVW cliente)
        {
            var result = RunTask($"Atualizando dados do cliente '{cliente.Id}' ({cliente.DefaultText})", () => AtualizarClienteTask(cliente), 0.5);

            if (!result.IsOk)
            {
                return;
            }

            txtCliente.ReloadEntity(result.Entity);
            CarregarPlanoPagamentoCliente(result.Entity);
            MostrarImagem(result.Result);
        }

        private sealed class AtualizaClienteResult : AtualizaEntityResult<ClienteVW, Image>
        {

        }

        /// <summary>
        /// Runs inside RunTask. It fills the entity and loads the image only when
        /// ClienteHelper.ReceiveClienteFinanceiro reports success; otherwise only IsOk is set to
        /// false.
        /// </summary>
        private AtualizaClienteResult AtualizarClienteTask(ClienteVW cliente)
        {
            AtualizaClienteResult result = new AtualizaClienteResult();
            result.IsOk = ClienteHelper.ReceiveClienteFinanceiro(cliente, false);

            if (result.IsOk)
            {
                result.Entity = EntityUtils.FillEntity(cliente, txtCliente.Expressions);
                result.Result = ClienteHelper.GetClienteImagem(cliente);
            }

            return result;
        }

        /// <summary>
        /// Unlocks the plan box first, so a customer without a plan, or one whose plan is not
        /// found, leaves the plan editable. A plan that is already loaded with the same id is kept
        /// as it is. Errors are only logged, never shown.
        /// </summary>
        private void CarregarPlanoPagamentoCliente(ClienteVW cliente)
        {
            try
            {
                ((PTriggerBox)txtPlano).TriggerButton.Enabled = true;
                ((PTextBox)txtPlano).ReadOnly = false;

                if (cliente == null || cliente.FormaPagamentoId == null)
                {
                    return;
                }

                FinanceiroFormaPagamentoVO fp = txtPlano.GetEntity<FinanceiroFormaPagamentoVO>();
                if (fp?.Id == cliente.FormaPagamentoId)
                {
                    return;
                }

                // The id is looked up with the Prazo or the boleto query to match the mode, so a
                // plan of the other kind yields null and nothing is locked.
                double id = (double)cliente.FormaPagamentoId;
                FinanceiroFormaPagamentoVO formaPagamento = menuPagamentoItemEnum == MenuPagamentoItemEnum.Prazo ? FinanceiroFormaPagamentoBusiness.GetFormaPagamentoPrazoById(id) : FinanceiroFormaPagamentoBusiness.GetFormaPagamentoBoletoById(id);

                if (formaPagamento != null)
                {
                    txtPlano.LoadEntity(formaPagamento);
                    ((PTriggerBox)txtPlano).TriggerButton.Enabled = false;
                    ((PTextBox)txtPlano).ReadOnly = true;
                    ((PTextBox)txtPlano).SelectAll();
                }
            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, SistemaLogTipoEnum.Error);
            }
        }

        /// <summary>
        /// A null image hides the picture and returns to minimum width; any image restores the
        /// saved width. The form is centered again in both cases because its width changed.
        /// </summary>
        private void MostrarImagem(Image image)
        {
            imgCliente.Image = image;

            if (imgCliente.Image != null)
            {
                imgCliente.Visible = true;
                Width = width;
            }
            else
            {
                imgCliente.Visible = false;
                Width = MinimumSize.Width;
            }

            PelnoDex.PDV.Utils.PdvControlUtils.CenterForm(this);
        }

        /// <summary>
        /// Used when the customer itself is rejected: the selection is removed, unlike
        /// MudarFocoCliente, which keeps it and selects the text.
        /// </summary>
        private void LimparCliente()
        {
            txtCliente.ClearEntity();
            txtCliente.Focus();
        }

        private void MudarFocoCliente()
        {
            txtCliente.Focus();
            txtCliente.SelectAll();
        }

        /// <summary>
        /// The billing count wins whenever it is above zero. For example, text "3" with billing 5
        /// gives 5, and text "3" with billing 0 gives 3. Text that does not parse gives the billing
        /// count even if that count is 0.
        /// </summary>
        private string ObterQuantidadeParcelaFaturamento()
        {
            int quantidadeFaturamento = AtendimentoFaturamento.QuantidadeParcelas;

            if (!int.TryParse(txtParcelas.Text, out int quantidade))
            {
                quantidade = quantidadeFaturamento;
            }
            else if (quantidadeFaturamento > 0 && quantidadeFaturamento != quantidade)
            {
                quantidade = quantidadeFaturamento;
            }

            return FormaterUtils.FormatString(quantidade);
        }

        #endregion

        #region Events

        /// <summary>
        /// Exceptions from the refresh go to AnalisarExcecao so a failed lookup does not escape the
        /// event.
        /// </summary>
        private void TxtCliente_FillEntity(object sender, SearchBoxFillEntityEventArgs e)
        {
            try
            {
                AtualizarCliente(e.GetEntity<ClienteVW>());
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Unlocks the plan box locked by CarregarPlanoPagamentoCliente. The picture is hidden only
        /// when both a customer and a plan were set. The plan and the installment count are cleared
        /// only when the plan was that customer's own.
        /// </summary>
        private void TxtCliente_CleanedEntity(object sender, SearchBoxCleaneEntityEventArgs e)
        {
            ((PTriggerBox)txtPlano).TriggerButton.Enabled = true;
            ((PTextBox)txtPlano).ReadOnly = false;

            ClienteVW cliente = e.GetEntity<ClienteVW>();
            FinanceiroFormaPagamentoVO fp = txtPlano.GetEntity<FinanceiroFormaPagamentoVO>();

            if (cliente == null || fp == null)
            {
                return;
            }

            MostrarImagem(null);

            if (cliente.FormaPagamentoId == fp.Id)
            {
                txtPlano.ClearEntity();
                txtParcelas.Text = string.Empty;
            }
        }

        /// <summary>
        /// Order matters: the previous surcharge is undone through RestaurarSubTotalOriginal before
        /// the new plan is checked. Each rejection clears the plan and returns with the
        /// Parcelamento button still disabled.
        /// </summary>
        private void TxtPlano_FillEntity(object sender, SearchBoxFillEntityEventArgs e)
        {
            try
            {
                RestaurarSubTotalOriginal();
                btnEditarParcelamento.Enabled = false;
                FinanceiroFormaPagamentoVO planoPagamento = e.GetEntity<FinanceiroFormaPagamentoVO>();


                if (!ValidarVendaItemComTabelaPrecoFormaPagamento(planoPagamento))
                {
                    txtPlano.ClearEntity();
                    txtPlano.Focus();
                    return;
                }


                (bool isValido, bool reabrirFrm) = ValidarPermissaoDescontoDinamicoOuPrecoPromocional(planoPagamento);

                if (!isValido)
                {
                    txtPlano.ClearEntity();
                    txtPlano.Focus();
                    return;
                }

                // The discount or promotional-price check can ask for the payment screen to
                // reopen; this form then just closes.
                if (reabrirFrm)
                {
                    Close();
                    return;
                }

                SetQuantidadeParcelas(txtParcelas, planoPagamento);

                (bool existeAcrescimo, bool isSelecionado) = AplicarAcrescimoFormaPagamento(planoPagamento);
                // A plan carrying a surcharge that the operator did not accept is rejected like an
                // invalid plan.
                if (existeAcrescimo && !isSelecionado)
                {
                    txtPlano.ClearEntity();
                    txtPlano.Focus();
                    return;
                }

                // With a surcharge the amount is set by the plan and locked; without one it can be
                // edited.
                txtValor.ReadOnly = existeAcrescimo;
                MostrarAtualizarVoresNaTela();

                btnEditarParcelamento.Enabled = true;

                if (ActiveControl is PTextBox ptxt)
                {
                    ptxt.SelectAll();
                }
            }
            catch (Exception ex)
            {
                // Any error also clears the plan, so no half-applied plan stays selected.
                AnalisarExcecao(ex);
                txtPlano.ClearEntity();
            }
        }

        private void TxtPlano_CleanedEntity(object sender, SearchBoxCleaneEntityEventArgs e)
        {
            btnEditarParcelamento.Enabled = false;
        }



        #endregion

        #region Methods

        /// <summary>
        /// A plan given to the constructor takes priority and is locked. Otherwise the mode's plan
        /// is looked up by a method named for a unique plan, and any error leaves the plan box
        /// empty.
        /// </summary>
        private void CarregarPlanoPagamentoPadrao()
        {
            if (FormaPagamento != null)
            {
                CarregarDesabilitarSearchBox(txtPlano, FormaPagamento);
                return;
            }

            try
            {
                FinanceiroFormaPagamentoVO formaPagamento;

                if (menuPagamentoItemEnum == MenuPagamentoItemEnum.Prazo)
                {
                    formaPagamento = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoPrazoSeForUnica();
                }
                else
                {
                    formaPagamento = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoBoletoSeForUnica();
                }

                txtPlano.LoadEntity(formaPagamento);
            }
            catch
            {
                txtPlano.ClearEntity();
            }
        }

        /// <summary>
        /// The sale's customer is preloaded only when one exists, it is not the configured consumer
        /// customer, and the sale has no credit or boleto payment yet. Any error leaves the
        /// customer box empty.
        /// </summary>
        private void CarregarClienteIdentificado()
        {
            try
            {
                if (Venda?.Cliente == null
                    || Venda.Cliente.Id == AppConfig.Ambiente.ClienteConsumidorId
                    || VendaBusiness.ContemVendaPagamentoPrazoOuBoleto(Venda))
                {
                    return;
                }

                txtCliente.LoadEntity(Venda.Cliente.Id);
            }
            catch
            {
                txtCliente.ClearEntity();
            }
        }

        /// <summary>
        /// When the sale has products that cannot be sold on credit, each one is listed with its
        /// price and a supervisor must authenticate. A refusal throws OperationCanceledException,
        /// which the Shown handlers turn into Close.
        /// </summary>
        private void ChecarSePodeVenderProdutosAPrazo()
        {
            if (Venda != null && ProdutoBusiness.ContemProdutoImpedidoDeVenderAPrazo(Venda, out var listaproduto))
            {
                StringBuilder titulo = new StringBuilder();
                titulo.AppendFormat("Item(s) não permitido(s) na Venda a Prazo:{0}",
                    Gui.Forms.FrmDialogConfirm.NewLine(2));

                foreach (var produto in listaproduto)
                {
                    titulo.AppendFormat("Produto: {0} ({1}){2}", produto.Id, produto.DefaultText, Gui.Forms.FrmDialogConfirm.NewLine());
                    titulo.AppendFormat("Pr. Venda: {0}{1}", produto.PrecoVenda.FormatCurrency(), Gui.Forms.FrmDialogConfirm.NewLine());
                }

                if (!FrmAutenticaPessoa.AutenticarSupervisor(this, Title, titulo.ToString(), MessageExtraIcon.Info, true))
                {
                    throw new OperationCanceledException(string.Empty);
                }
            }
        }

        #endregion

        /// <summary>
        /// The product check runs first so a refused sale closes before the customer and plan are
        /// loaded. Update repaints the form with the wait cursor before the lookups start.
        /// </summary>
        private void FrmPagamentoPrazo_Shown(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Update();

                ChecarSePodeVenderProdutosAPrazo();
                CarregarClienteIdentificado();
                CarregarPlanoPagamentoPadrao();
            }
            catch (OperationCanceledException)
            {
                Close();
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
        /// Billing data fixes the customer, the plan and the value. The installment field is filled
        /// and disabled only when the plan actually loaded, and the value is written with the text
        /// box's own culture.
        /// </summary>
        private void FrmPagamentoPrazoComFaturamento_Shown(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Update();

                ChecarSePodeVenderProdutosAPrazo();

                CarregarDesabilitarSearchBox(txtCliente, AtendimentoFaturamento.Atendimento.Cliente);
                CarregarDesabilitarSearchBox(txtPlano, AtendimentoFaturamento.FormaPagamento);

                if (txtPlano.IsLoaded)
                {
                    txtParcelas.Text = ObterQuantidadeParcelaFaturamento();
                    txtParcelas.Enabled = false;
                }

                // The amount is made read-only so the paid value cannot differ from the billed
                // value.
                txtValor.Text = AtendimentoFaturamento.Valor.ToString(txtValor.Culture);
                txtValor.ReadOnly = true;
                txtValor.Focus();
            }
            catch (OperationCanceledException)
            {
                Close();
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
        /// Detaches from the shared reader so its events do not reach this form after it closes.
        /// </summary>
        private void FrmPagamentoPrazo_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (acbrLcb != null)
            {
                acbrLcb.OnLeCodigo -= AcbrLcb_OnLeCodigo;
            }
        }

        /// <summary>
        /// A scan moves focus to the customer box and writes the code into it. It then tabs out, as
        /// typed entry would; an empty reading changes nothing.
        /// </summary>
        private void AcbrLcb_OnLeCodigo(object sender, EventArgs e)
        {
            try
            {
                if (!txtCliente.Focused)
                {
                    txtCliente.Focus();
                }

                string leitura = LeitorSerialHelper.GetLeitura((ACBrLCB)sender, false);
                if (string.IsNullOrEmpty(leitura))
                {
                    return;
                }

                txtCliente.Text = leitura;
                ControlUtils.SendTab(txtCliente);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Draws a silver border two pixels wide around the customer picture.
        /// </summary>
        private void ImgCliente_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Color.Silver, 2f);
        }


        /// <summary>
        /// Opens the installment editor with the current plan, amount, count and billing data,
        /// which fills parcelas by ref. Accepting it presses Confirm, so the same validation in
        /// BtnConfirmar_Click still runs; cancelling leaves the form open.
        /// </summary>
        private void BtnEditarParcelamento_Click(object sender, EventArgs e)
        {
            try
            {
                if (ControlUtils.FieldIsNull(txtPlano, lblPlano)) { return; }
                if (ControlUtils.NumericFieldIsNull(txtParcelas, lblParcelas, true)) { return; }

                decimal valorPagamento = txtValor.DecimalValue;
                FinanceiroFormaPagamentoVO formaPagamento = txtPlano.GetEntity<FinanceiroFormaPagamentoVO>();

                if (!FrmPagamentoPrazoParcela.PreencherParcelas(this, formaPagamento, valorPagamento, ConvertibleUtils.ToInteger(txtParcelas.Text), AtendimentoFaturamento, ref parcelas))
                {
                    return;
                }

                BtnConfirmar.PerformClick();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #region Designer

        /// <summary>
        /// Releases the designer components, then lets the base form dispose the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Three-column grid: labels, stretching fields, and the customer picture spanning four
        /// rows on the right. MinimumSize width 711 is the narrow width used while no picture is
        /// shown.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmPagamentoPrazo));
            pnlLayout = new TableLayoutPanel();
            pnlPlano = new TableLayoutPanel();
            txtPlanoDescricao = new PTextBox();
            txtPlano = new SearchBox();
            lblValorPagamento = new Label();
            txtValor = new PTextBox();
            lblCliente = new Label();
            lblPlano = new Label();
            lblParcelas = new Label();
            txtParcelas = new PTextBox();
            pnlCliente = new TableLayoutPanel();
            txtClienteRazaoNome = new PTextBox();
            txtCliente = new SearchBox();
            imgCliente = new PictureBox();
            pnlPagamentoContent.SuspendLayout();
            pnlMain.SuspendLayout();
            pnlContent.SuspendLayout();
            pnlLayout.SuspendLayout();
            pnlPlano.SuspendLayout();
            pnlCliente.SuspendLayout();
            ((ISupportInitialize)imgCliente).BeginInit();
            SuspendLayout();

            pnlPagamentoContent.Controls.Add(pnlLayout);
            pnlPagamentoContent.Size = new Size(751, 201);
            pnlMain.Size = new Size(771, 403);
            titleBar.Size = new Size(771, 32);
            pnlContent.Size = new Size(771, 315);
            bottomBar.Location = new Point(0, 347);
            bottomBar.Size = new Size(771, 56);

            pnlLayout.ColumnCount = 3;
            pnlLayout.ColumnStyles.Add(new ColumnStyle());
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            pnlLayout.ColumnStyles.Add(new ColumnStyle());
            pnlLayout.Controls.Add(pnlPlano, 1, 1);
            pnlLayout.Controls.Add(lblValorPagamento, 0, 3);
            pnlLayout.Controls.Add(txtValor, 1, 3);
            pnlLayout.Controls.Add(lblCliente, 0, 0);
            pnlLayout.Controls.Add(lblPlano, 0, 1);
            pnlLayout.Controls.Add(lblParcelas, 0, 2);
            pnlLayout.Controls.Add(txtParcelas, 1, 2);
            pnlLayout.Controls.Add(pnlCliente, 1, 0);
            pnlLayout.Controls.Add(imgCliente, 2, 0);
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Location = new Point(0, 10);
            pnlLayout.Margin = new Padding(0);
            pnlLayout.Name = "pnlLayout";
            pnlLayout.RowCount = 5;
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.Size = new Size(751, 191);
            pnlLayout.TabIndex = 1;

            pnlPlano.AutoSize = true;
            pnlPlano.ColumnCount = 2;
            pnlPlano.ColumnStyles.Add(new ColumnStyle());
            pnlPlano.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            pnlPlano.Controls.Add(txtPlanoDescricao, 1, 0);
            pnlPlano.Controls.Add(txtPlano, 0, 0);
            pnlPlano.Dock = DockStyle.Fill;
            pnlPlano.Location = new Point(166, 38);
            pnlPlano.Margin = new Padding(0);
            pnlPlano.Name = "pnlPlano";
            pnlPlano.RowCount = 1;
            pnlPlano.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            pnlPlano.Size = new Size(430, 41);
            pnlPlano.TabIndex = 5;

            txtPlanoDescricao.BorderColor = Color.Silver;
            txtPlanoDescricao.BorderStyle = BorderStyle.FixedSingle;
            txtPlanoDescricao.BorderWidth = 1;
            txtPlanoDescricao.ColorEnabled = SystemColors.Window;
            txtPlanoDescricao.ColorError = Color.FromArgb(255, 198, 186);
            txtPlanoDescricao.ColorFocused = Color.FromArgb(255, 250, 210);
            txtPlanoDescricao.DataType = DataType.String;
            txtPlanoDescricao.Decimals = 2;
            txtPlanoDescricao.Dock = DockStyle.Fill;
            txtPlanoDescricao.Enabled = false;
            txtPlanoDescricao.IsEnterTab = true;
            txtPlanoDescricao.IsRequired = false;
            txtPlanoDescricao.IsSelctAllOnEnter = true;
            txtPlanoDescricao.Location = new Point(139, 3);
            txtPlanoDescricao.Name = "txtPlanoDescricao";
            txtPlanoDescricao.Size = new Size(288, 35);
            txtPlanoDescricao.TabIndex = 1;
            txtPlanoDescricao.TextMaxLength = 0;

            txtPlano.BorderColor = Color.Silver;
            txtPlano.BorderStyle = BorderStyle.FixedSingle;
            txtPlano.BorderWidth = 1;
            txtPlano.ColorEnabled = SystemColors.Window;
            txtPlano.ColorError = Color.FromArgb(255, 198, 186);
            txtPlano.ColorFocused = Color.FromArgb(255, 250, 210);
            txtPlano.DataType = DataType.Integer;
            txtPlano.Decimals = 2;
            txtPlano.DefaultTextControl = null;
            txtPlano.EntityType = null;
            txtPlano.Expressions = null;
            txtPlano.FormSearchType = null;
            txtPlano.IsEnterTab = false;
            txtPlano.IsRequired = false;
            txtPlano.IsSelctAllOnEnter = true;
            txtPlano.Location = new Point(3, 3);
            txtPlano.Name = "txtPlano";
            txtPlano.ShowTriggerButton = true;
            txtPlano.Size = new Size(130, 35);
            txtPlano.TabIndex = 0;
            txtPlano.TextMaxLength = 0;
            txtPlano.TriggerImage = (Image)resources.GetObject("txtPlano.TriggerImage");

            lblValorPagamento.AutoSize = true;
            lblValorPagamento.Dock = DockStyle.Fill;
            lblValorPagamento.Location = new Point(3, 121);
            lblValorPagamento.Margin = new Padding(3, 1, 3, 1);
            lblValorPagamento.Name = "lblValorPagamento";
            lblValorPagamento.Size = new Size(160, 39);
            lblValorPagamento.TabIndex = 3;
            lblValorPagamento.Text = "Vlr. Pagamento:";
            lblValorPagamento.TextAlign = ContentAlignment.MiddleRight;

            txtValor.BorderColor = Color.Silver;
            txtValor.BorderStyle = BorderStyle.FixedSingle;
            txtValor.BorderWidth = 1;
            txtValor.ColorEnabled = SystemColors.Window;
            txtValor.ColorError = Color.FromArgb(255, 198, 186);
            txtValor.ColorFocused = Color.FromArgb(255, 250, 210);
            txtValor.DataType = DataType.Currency;
            txtValor.Decimals = 2;
            txtValor.IsEnterTab = true;
            txtValor.IsRequired = false;
            txtValor.IsSelctAllOnEnter = true;
            txtValor.Location = new Point(169, 123);
            txtValor.Name = "txtValor";
            txtValor.Size = new Size(185, 35);
            txtValor.TabIndex = 7;
            txtValor.Text = "0,00";
            txtValor.TextAlign = HorizontalAlignment.Right;
            txtValor.TextMaxLength = 0;

            lblCliente.AutoSize = true;
            lblCliente.Dock = DockStyle.Fill;
            lblCliente.Location = new Point(3, 1);
            lblCliente.Margin = new Padding(3, 1, 3, 1);
            lblCliente.Name = "lblCliente";
            lblCliente.Size = new Size(160, 36);
            lblCliente.TabIndex = 0;
            lblCliente.Text = "Cliente:";
            lblCliente.TextAlign = ContentAlignment.MiddleRight;

            lblPlano.AutoSize = true;
            lblPlano.Dock = DockStyle.Fill;
            lblPlano.Location = new Point(3, 39);
            lblPlano.Margin = new Padding(3, 1, 3, 1);
            lblPlano.Name = "lblPlano";
            lblPlano.Size = new Size(160, 39);
            lblPlano.TabIndex = 1;
            lblPlano.Text = "Plano:";
            lblPlano.TextAlign = ContentAlignment.MiddleRight;

            lblParcelas.AutoSize = true;
            lblParcelas.Dock = DockStyle.Fill;
            lblParcelas.Location = new Point(3, 80);
            lblParcelas.Margin = new Padding(3, 1, 3, 1);
            lblParcelas.Name = "lblParcelas";
            lblParcelas.Size = new Size(160, 39);
            lblParcelas.TabIndex = 2;
            lblParcelas.Text = "Parcelas:";
            lblParcelas.TextAlign = ContentAlignment.MiddleRight;

            txtParcelas.BorderColor = Color.Silver;
            txtParcelas.BorderStyle = BorderStyle.FixedSingle;
            txtParcelas.BorderWidth = 1;
            txtParcelas.ColorEnabled = SystemColors.Window;
            txtParcelas.ColorError = Color.FromArgb(255, 198, 186);
            txtParcelas.ColorFocused = Color.FromArgb(255, 250, 210);
            txtParcelas.DataType = DataType.Integer;
            txtParcelas.Decimals = 2;
            txtParcelas.IsEnterTab = true;
            txtParcelas.IsRequired = false;
            txtParcelas.IsSelctAllOnEnter = true;
            txtParcelas.Location = new Point(169, 82);
            txtParcelas.Name = "txtParcelas";
            txtParcelas.Size = new Size(130, 35);
            txtParcelas.TabIndex = 6;
            txtParcelas.TextMaxLength = 0;

            pnlCliente.AutoSize = true;
            pnlCliente.ColumnCount = 2;
            pnlCliente.ColumnStyles.Add(new ColumnStyle());
            pnlCliente.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            pnlCliente.Controls.Add(txtClienteRazaoNome, 1, 0);
            pnlCliente.Controls.Add(txtCliente, 0, 0);
            pnlCliente.Dock = DockStyle.Fill;
            pnlCliente.Location = new Point(166, 0);
            pnlCliente.Margin = new Padding(0);
            pnlCliente.Name = "pnlCliente";
            pnlCliente.RowCount = 1;
            pnlCliente.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            pnlCliente.Size = new Size(430, 38);
            pnlCliente.TabIndex = 4;

            txtClienteRazaoNome.BorderColor = Color.Silver;
            txtClienteRazaoNome.BorderStyle = BorderStyle.FixedSingle;
            txtClienteRazaoNome.BorderWidth = 1;
            txtClienteRazaoNome.ColorEnabled = SystemColors.Window;
            txtClienteRazaoNome.ColorError = Color.FromArgb(255, 198, 186);
            txtClienteRazaoNome.ColorFocused = Color.FromArgb(255, 250, 210);
            txtClienteRazaoNome.DataType = DataType.String;
            txtClienteRazaoNome.Decimals = 2;
            txtClienteRazaoNome.Dock = DockStyle.Fill;
            txtClienteRazaoNome.Enabled = false;
            txtClienteRazaoNome.IsEnterTab = true;
            txtClienteRazaoNome.IsRequired = false;
            txtClienteRazaoNome.IsSelctAllOnEnter = true;
            txtClienteRazaoNome.Location = new Point(139, 0);
            txtClienteRazaoNome.Margin = new Padding(3, 0, 3, 3);
            txtClienteRazaoNome.Name = "txtClienteRazaoNome";
            txtClienteRazaoNome.Size = new Size(288, 35);
            txtClienteRazaoNome.TabIndex = 1;
            txtClienteRazaoNome.TextMaxLength = 0;

            txtCliente.BorderColor = Color.Silver;
            txtCliente.BorderStyle = BorderStyle.FixedSingle;
            txtCliente.BorderWidth = 1;
            txtCliente.ColorEnabled = SystemColors.Window;
            txtCliente.ColorError = Color.FromArgb(255, 198, 186);
            txtCliente.ColorFocused = Color.FromArgb(255, 250, 210);
            txtCliente.DataType = DataType.Integer;
            txtCliente.Decimals = 2;
            txtCliente.DefaultTextControl = null;
            txtCliente.EntityType = null;
            txtCliente.Expressions = null;
            txtCliente.FormSearchType = null;
            txtCliente.IsEnterTab = false;
            txtCliente.IsRequired = false;
            txtCliente.IsSelctAllOnEnter = true;
            txtCliente.Location = new Point(3, 0);
            txtCliente.Margin = new Padding(3, 0, 3, 3);
            txtCliente.Name = "txtCliente";
            txtCliente.ShowTriggerButton = true;
            txtCliente.Size = new Size(130, 35);
            txtCliente.TabIndex = 0;
            txtCliente.TextMaxLength = 0;
            txtCliente.TriggerImage = (Image)resources.GetObject("txtCliente.TriggerImage");

            imgCliente.Dock = DockStyle.Left;
            imgCliente.Location = new Point(599, 0);
            imgCliente.Margin = new Padding(3, 0, 0, 0);
            imgCliente.Name = "imgCliente";
            pnlLayout.SetRowSpan(imgCliente, 4);
            imgCliente.Size = new Size(152, 161);
            imgCliente.SizeMode = PictureBoxSizeMode.Zoom;
            imgCliente.TabIndex = 8;
            imgCliente.TabStop = false;
            imgCliente.Visible = false;
            imgCliente.Paint += ImgCliente_Paint;

            ClientSize = new Size(773, 405);
            MinimumSize = new Size(711, 0);
            Name = "FrmPagamentoPrazo";
            pnlPagamentoContent.ResumeLayout(false);
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            pnlPlano.ResumeLayout(false);
            pnlPlano.PerformLayout();
            pnlCliente.ResumeLayout(false);
            pnlCliente.PerformLayout();
            ((ISupportInitialize)imgCliente).EndInit();
            ResumeLayout(false);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Designer container released in Dispose; it stays null unless components are added to it.
        /// </summary>
        private IContainer components = null;

        PTextBox txtPlanoDescricao;
        SearchBox txtPlano;
        Label lblValorPagamento;
        PTextBox txtValor;
        Label lblCliente;
        Label lblPlano;
        Label lblParcelas;
        PTextBox txtParcelas;
        PTextBox txtClienteRazaoNome;
        SearchBox txtCliente;
        PictureBox imgCliente;

        TableLayoutPanel pnlLayout;
        TableLayoutPanel pnlPlano;
        TableLayoutPanel pnlCliente;

        #endregion

    }
}
