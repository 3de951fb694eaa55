/*
 * Drives the payment step of a sale: it shows a button per payment method, opens the matching
 * FrmPagamento, records each payment in a database transaction and concludes the sale once nothing
 * is left to pay. CarregarPanelPagamento, run on entering the tab, only picks a follow-up action,
 * which CarregarPanelPagamentoCompleted then runs once. pagamentoArgsQueue keeps the args of
 * payments recorded this session; atendimentoFaturamentoArgsQueue holds billing entries confirmed
 * in the billing panel, drained one by one through the forms. CarregarPanelInfo chooses between
 * the info and billing panels and sets button visibility; later helpers cover fiscal documents,
 * ePharma, printing and final state changes.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Args;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Panels.Pagamento;
using PelnoDex.PDV.Panels.Venda;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Business.Operacoes.Epharma;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Forms.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Epharma;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Delivery.Services;
using PelnoDex.PDV.Business.Operacoes.Delivery;
using PelnoDex.PDV.Helpers;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Theme;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Delivery.Helpers;
using System.Diagnostics;
using Veltatec.Win.UI.Extensions;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using System.Xml;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using Veltatec.Base.Validators;
using PelnoDex.PDV.Forms.Consultas.Financeiro;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Epharma.Helpers;
using Veltatec.Api.eCommerce.Client.Exceptions;
using PelnoDex.PDV.Utils;
using PelnoDex.PDV.Properties;
using Veltatec.Base;
using PelnoDex.PDV.Business.Cadastros.Produto;

namespace PelnoDex.PDV.Panels.Menus
{
    public partial class PanelMenuPagamento : PelnoDex.PDV.Gui.Panels.PanelGenericoVenda
    {
        /// <summary>
        /// Args of every payment recorded through EfetuarPagamento while this panel is in use,
        /// created lazily by GetPagamentoArgsQueue. PodeConcluirVenda sums the card and TEF
        /// entries, the billing checks look up entries by billing Id, and the failure path in
        /// EfetuarPagamento removes or wipes them. It is cleared whenever the sale has no payment
        /// in the database, so args from payments deleted elsewhere do not linger.
        /// </summary>
        private Queue<EfetuaPagamentoBusinessArgs> pagamentoArgsQueue;
        /// <summary>
        /// Pairs the payment args of one billing entry with an optional form. When FrmPagamento is
        /// null the args are recorded as they are; otherwise the form is opened and its own args
        /// are recorded, linked to the same billing entry.
        /// </summary>
        public class AtendimentoFaturamentoArgs
        {
            public EfetuaPagamentoBusinessArgs PagamentoArgs { get; set; }

            public FrmPagamento FrmPagamento { get; set; }

            public AtendimentoFaturamentoArgs(EfetuaPagamentoBusinessArgs pagamentoArgs, FrmPagamento frmPagamento)
            {
                this.PagamentoArgs = pagamentoArgs;
                this.FrmPagamento = frmPagamento;
            }
        }
        /// <summary>
        /// Billing entries confirmed in PanelPagamentoFaturamento that still need a payment.
        /// OnConfirmaFaturamento fills it and then dequeues until empty; clearing it on a cancelled
        /// form or a failed payment is what stops that loop early.
        /// </summary>
        private Queue<AtendimentoFaturamentoArgs> atendimentoFaturamentoArgsQueue;
        /// <summary>
        /// Cached panel instances, created on first access by GetPanelPagamentoInfo and
        /// GetPanelFaturamento and reused every time CarregarPanelInfo swaps the content.
        /// </summary>
        private PanelPagamentoInfo panelInfo;
        private PanelPagamentoFaturamento panelFaturamento;
        /// <summary>
        /// Deferred action chosen by CarregarPanelPagamento and run by
        /// CarregarPanelPagamentoCompleted. Every cancel path sets it back to null, so a cancelled
        /// tab change never runs a stale action.
        /// </summary>
        private Action OnCarregarPanelPagamentoCompleted = null;

        #region Controls

        private TableLayoutPanel pnlLayout;
        private TableLayoutPanel pnlBotoesContent;
        private Panel pnlContent;
        private Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel pnlBotoes;
        private System.Windows.Forms.Button btnVale;
        private System.Windows.Forms.Button btnPrazo;
        private System.Windows.Forms.Button btnCartao;
        private System.Windows.Forms.Button btnDinheiro;
        private System.Windows.Forms.Button btnCheque;
        private System.Windows.Forms.Button btnTef;
        private System.Windows.Forms.Button btnCredito;
        private System.Windows.Forms.Button btnBoleto;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btnPix;
        private Button btnDeposito;
        #endregion

        #region Properties
        [Browsable(false)]
        private double? VendaId { get; set; }
        [Browsable(false)]
        private PanelPagamentoInfo PanelInfo => this.GetPanelPagamentoInfo();
        [Browsable(false)]
        private PanelPagamentoFaturamento PanelFaturamento => this.GetPanelFaturamento();
        /// <summary>
        /// Each read calls GetVenda, so while base.Venda is null every access runs a fresh lookup
        /// by VendaId.
        /// </summary>
        [Browsable(false)]
        private VendaVO Venda => this.GetVenda();
        [Browsable(false)]
        private PanelPdv PanelPdv => FrmMain.PanelPdv;

        #endregion

        #region GetControl

        /// <summary>
        /// Returns base.Venda when set, otherwise loads the sale by VendaId. With neither available
        /// it throws InvalidOperationException, which CarregarPanelPagamento turns into a warning
        /// and a cancelled tab change.
        /// </summary>
        private VendaVO GetVenda()
        {
            if (base.Venda == null && !VendaId.HasValue)
            {
                throw new InvalidOperationException("Venda inválida ou não carregada.");
            }

            return base.Venda
                ?? VendaBusiness.GetVendaPorId(VendaId.Value);
        }

        #endregion

        #region Method

        private System.ComponentModel.IContainer components = null;

        public PanelMenuPagamento()
        {
            this.InitializeComponent();
            this.InitComponent();
        }

        /// <summary>
        /// The Tag of each button holds its MenuPagamentoItemEnum; Button_Click casts it back to
        /// pick the form, and ContemSomenteDinheiro compares it. The layout starts hidden until
        /// MostrarLayout is called, and the content minimum of 720x600 replaces the 600x0 set by
        /// the designer.
        /// </summary>
        private void InitComponent()
        {
            this.btnDinheiro.Tag = MenuPagamentoItemEnum.Dinheiro;
            this.btnCartao.Tag = MenuPagamentoItemEnum.Cartao;
            this.btnPrazo.Tag = MenuPagamentoItemEnum.Prazo;
            this.btnCheque.Tag = MenuPagamentoItemEnum.Cheque;
            this.btnVale.Tag = MenuPagamentoItemEnum.Vale;
            this.btnTef.Tag = MenuPagamentoItemEnum.Tef;
            this.btnBoleto.Tag = MenuPagamentoItemEnum.Boleto;
            this.btnCredito.Tag = MenuPagamentoItemEnum.Credito;
            this.btnPix.Tag = MenuPagamentoItemEnum.Pix;
            this.btnDeposito.Tag = MenuPagamentoItemEnum.Deposito;
            this.pnlLayout.Visible = false;
            this.pnlBotoes.HeaderLabel.Font = new System.Drawing.Font(this.pnlBotoes.HeaderLabel.Font, System.Drawing.FontStyle.Bold);
            this.pnlContent.MinimumSize = new System.Drawing.Size(720, 600);
            VeltatecColorThemeHelper.AplicarTemaMenuLateral(this.pnlBotoesContent);
        }
        /// <summary>
        /// Gives focus to the billing panel when it is the content currently shown, so its key
        /// handling stays active; otherwise the menu itself takes focus.
        /// </summary>
        internal void SetFocus()
        {
            if (IsControleCarregado(out PanelPagamentoFaturamento panelFaturamento))
            {
                panelFaturamento.Focus();
                return;
            }
            this.Focus();
        }

        /// <summary>
        /// Runs the action chosen during CarregarPanelPagamento, then drops it, so a second call
        /// does nothing until another load sets a new action.
        /// </summary>
        internal void CarregarPanelPagamentoCompleted()
        {
            this.OnCarregarPanelPagamentoCompleted?.Invoke();
            this.OnCarregarPanelPagamentoCompleted = null;
        }

        /// <summary>
        /// Validates the sale on entering the payment tab and chooses what happens once the tab is
        /// shown. Setting e.Cancelled keeps the previous tab; every such path also clears the
        /// pending action. The chosen action is stored, not run, and only executes when
        /// CarregarPanelPagamentoCompleted is called.
        /// </summary>
        internal void CarregarPanelPagamento(TabItemChangeEventArgs e)
        {
            CarregaPanelInfoResult infoResult;
            try
            {
                // With VendaId cleared, Venda can only come from base.Venda; when that is null
                // GetVenda throws and the InvalidOperationException handler below cancels the tab
                // change with a warning.
                this.VendaId = null;
                this.MostrarLayout();
                if (this.Venda == null)
                {
                    this.ShowWarning(MethodBase.GetCurrentMethod(), "Venda inválida ou não iniciada.");

                    e.Cancelled = true;
                    this.OnCarregarPanelPagamentoCompleted = null;

                    return;
                }
                // A sale whose pre-venda was already generated is billed rather than paid, and
                // only the header text changes here; HabilitarBotoes hides the methods that do not
                // apply to it.
                this.pnlBotoes.HeaderLabel.Text = VendaBusiness.IsPreVendaGerada(this.Venda)
                    ? "Meios de Faturamentos"
                    : "Meios de Pagamentos";

                // Adapts the tuple returned by PodeConcluirVenda to the bool RunTask expects: true
                // means nothing is left to pay.
                bool PodeConcluirVendaTask()
                {
                    return this.PodeConcluirVenda().EPodeConcluirVenda;
                }

                // RunTask runs the validation through BackgroundWorkerHelper with a progress
                // message; false cancels the tab change.
                if (!this.RunTask("Validando a venda", ValidarVendaTask))
                {
                    e.Cancelled = true;
                    this.OnCarregarPanelPagamentoCompleted = null;

                    return;
                }
                // Stored so the sale can still be reloaded by Id when base.Venda is later cleared,
                // as ConcluirVenda relies on after the conclusion task.
                this.VendaId = Venda.Id;

                // A sale already in Finalizada skips payment entirely and resumes the conclusion
                // steps.
                if (Venda.Estado == VendaEstadoEnum.Finalizada)
                {
                    this.OnCarregarPanelPagamentoCompleted = this.ConcluirVenda;
                }
                else if (!this.RunTask("Validando pagamento(s) da venda", PodeConcluirVendaTask))
                {
                    // Some amount is still due: the info panel is loaded with forma de pagamento
                    // selection allowed, and infoResult tells which automatic action, if any, to
                    // queue.
                    this.CarregarPanelInfo(out infoResult);
                    // When payments already exist no action is queued; the operator continues by
                    // choosing a method button.
                    if (!infoResult.ContemPagamento)
                    {
                        // An ePharma subsidy is recorded automatically as a single Prazo
                        // installment built by CreatePagamentoEpharmaSubsidio.
                        if (infoResult.IsVendaePharma)
                        {
                            this.OnCarregarPanelPagamentoCompleted = () =>
                            {
                                this.EfetuarPagamento(infoResult.EfetuaPagamentoArgs);
                            };
                        }
                        else if (infoResult.IsVendaDelivery)
                        {
                            // Online-paid delivery orders come with ready args and are recorded
                            // without a form; other delivery orders open the form matching the
                            // provider's payment method.
                            if (infoResult.EfetuaPagamentoArgs != null)
                            {
                                this.OnCarregarPanelPagamentoCompleted = () =>
                                {
                                    this.EfetuarPagamento(infoResult.EfetuaPagamentoArgs);
                                };
                            }
                            else
                            {
                                this.OnCarregarPanelPagamentoCompleted = () =>
                                {
                                    this.CarregarFrmPagamento(infoResult.FrmPagamento);
                                };
                            }
                        }
                        else
                        {
                            // A forma de pagamento picked from the price table opens its form
                            // right away; if the operator backs out, the PDV tab is activated
                            // again.
                            if (infoResult.ContemFormaPagamento)
                            {
                                this.OnCarregarPanelPagamentoCompleted = () =>
                                {
                                    bool pagamentoEfetuado = this.CarregarFrmPagamento(infoResult.FormaPagamento,
                                                                                       infoResult.MeioPagamentoCartaoOuPixTipo);
                                    if (!pagamentoEfetuado)
                                    {
                                        this.FrmMain.AtivarAbaPdv(true);
                                    }
                                };
                            }
                            else
                            {
                                // With no preselected forma, Dinheiro is clicked automatically
                                // only when it is the single visible method.
                                this.OnCarregarPanelPagamentoCompleted = this.CarregarPagamentoDinheiroSeExclusivo;
                            }
                        }
                    }
                }
                else
                {
                    // Nothing is left to pay, so the sale goes straight to conclusion.
                    this.OnCarregarPanelPagamentoCompleted = this.ConcluirVenda;
                }
            }
            catch (OperationCanceledException)
            {
                // Raised when the operator cancels a selection dialog in CarregarPanelInfo; the
                // tab change is cancelled without a message.
                e.Cancelled = true;
                this.OnCarregarPanelPagamentoCompleted = null;
            }
            catch (InvalidOperationException ex)
            {
                this.ShowWarning(ex);
                e.Cancelled = true;
                this.OnCarregarPanelPagamentoCompleted = null;
            }
            catch (System.Exception ex)
            {
                this.ShowError(ex);
                e.Cancelled = true;
                this.OnCarregarPanelPagamentoCompleted = null;
            }
        }

        /// <summary>
        /// Offers to discard the payments of a sale still in Orcamento. Nothing happens for any
        /// other state or when the configuration forbids cancelling payments; the database delete
        /// only runs after the operator confirms.
        /// </summary>
        internal void AbandonarPagamentos()
        {
            if (this.Venda == null
                || this.Venda.Estado != VendaEstadoEnum.Orcamento)
            {
                return;
            }

            if (!AppConfig.Venda.IsPermitirCancelamentoPagamento)
            {
                return;
            }

            if (this.AbandonarPagamentoTask())
            {
                this.ExcluirVendaPagamentos();
            }
        }

        /// <summary>
        /// Both queues are emptied before the database payments are deleted, so no args of deleted
        /// payments remain to affect PodeConcluirVenda or the billing checks.
        /// </summary>
        private void ExcluirVendaPagamentos()
        {
            this.LimparAtendimentoFaturamentoArgsQueue();
            this.LimparPagamentoArgsQueue();
            VendaHelper.ExcluirVendaPagamentos(this.Venda);
        }

        /// <summary>
        /// Looks only at the first child of pnlContent, which AtribuirPanelContentShown keeps as
        /// the single child. The type must match exactly, because GetType is compared with
        /// typeof(T), so a subclass of T returns false.
        /// </summary>
        private bool IsControleCarregado<T>(out T control)
        {
            control = default;
            if (this.pnlContent.Controls.Count == 0)
            {
                return false;
            }

            if (this.pnlContent.Controls[0].GetType() == typeof(T))
            {
                control = (T)(object)this.pnlContent.Controls[0];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keyboard shortcuts for the menu. The billing panel, when shown, receives every key
        /// instead. Digits 1 to 9 on either row pick a method, Ctrl+1 picks Depósito, and Alt
        /// combinations are ignored. Exceptions are shown as errors rather than propagated.
        /// </summary>
        public void DoKeyDown(KeyEventArgs e)
        {
            try
            {
                if (IsControleCarregado(out PanelPagamentoFaturamento panelFaturamento))
                {
                    panelFaturamento.DoKeyDown(e);
                    return;
                }

                // Tecla ESC
                if (e.KeyCode == Keys.Escape && this.EstadoVenda.IsEstadoLivre())
                {
                    // The key is suppressed only on this path, where the sale is in a free state
                    // and Escape just returns to the PDV tab.
                    e.SuppressKeyPress = true;
                    this.FrmMain.AtivarAbaPdv(true);
                    return;
                }

                // Alt combinations are left for other handlers.
                if (e.Alt)
                {
                    return;
                }

                // Stays null for keys with no method, so nothing is clicked.
                Button btnEfetuarMeioPagamento = null;

                if (!e.Control)
                {
                    switch (e.KeyCode)
                    {
                        //Dinheiro
                        case Keys.D1:
                        case Keys.NumPad1:
                            btnEfetuarMeioPagamento = this.btnDinheiro;
                            break;
                        // Cartao
                        case Keys.D2:
                        case Keys.NumPad2:
                            btnEfetuarMeioPagamento = this.btnCartao;
                            break;
                        // TEF
                        case Keys.D3:
                        case Keys.NumPad3:
                            btnEfetuarMeioPagamento = this.btnTef;
                            break;
                        // Prazo
                        case Keys.D4:
                        case Keys.NumPad4:
                            btnEfetuarMeioPagamento = this.btnPrazo;
                            break;
                        // Cheque
                        case Keys.D5:
                        case Keys.NumPad5:
                            btnEfetuarMeioPagamento = this.btnCheque;
                            break;
                        // Vale
                        case Keys.D6:
                        case Keys.NumPad6:
                            btnEfetuarMeioPagamento = this.btnVale;
                            break;
                        // Boleto
                        case Keys.D7:
                        case Keys.NumPad7:
                            btnEfetuarMeioPagamento = this.btnBoleto;
                            break;
                        // Credito
                        case Keys.D8:
                        case Keys.NumPad8:
                            btnEfetuarMeioPagamento = this.btnCredito;
                            break;

                        // Pix
                        case Keys.D9:
                        case Keys.NumPad9:
                            btnEfetuarMeioPagamento = this.btnPix;
                            break;
                        // Reached only when the sale is not in a free state, since the free-state
                        // Escape returned earlier; the PDV tab is activated and the key is not
                        // suppressed.
                        case Keys.Escape:
                            this.FrmMain.AtivarAbaPdv(true);
                            break;
                    }
                }
                else if (e.Control)
                {
                    // Only Ctrl+1 has a meaning with Control held.
                    switch (e.KeyCode)
                    {
                        // Depósito com ctrl +1
                        case Keys.D1:
                        case Keys.NumPad1:
                            btnEfetuarMeioPagamento = this.btnDeposito;
                            break;
                    }
                }

                // Button_Click rechecks visibility and enablement, so a shortcut for a hidden
                // method does nothing.
                if (btnEfetuarMeioPagamento != null)
                {
                    this.Button_Click(btnEfetuarMeioPagamento, e);
                }
            }
            catch (System.Exception ex)
            {
                this.ShowError(ex);
            }
        }

        /// <summary>
        /// Shared click handler for every method button and for keyboard shortcuts. The form is
        /// created without a forma de pagamento, leaving the choice to the form. Any failure goes
        /// to AnalisarExcecao and the info panel is reloaded so the screen reflects what was
        /// actually recorded.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            try
            {
                Button button = (Button)sender;
                if (!button.Visible || !button.Enabled)
                {
                    return;
                }

                MenuPagamentoItemEnum meioPagamentoItem = (MenuPagamentoItemEnum)button.Tag;
                FrmPagamento frmPagamento = GetFrmPagamento(meioPagamentoItem, null);
                this.CarregarFrmPagamento(frmPagamento);
            }
            catch (System.Exception ex)
            {
                this.AnalisarExcecao(ex);
                this.CarregarPanelInfo();
            }
        }

        /// <summary>
        /// Verifica se o Button está acessível e visível.
        /// </summary>
        internal static bool IsButtonAcessivel(Button button)
        {
            // Reads only Visible, marshalled to the button's UI thread through InvokeIfRequired,
            // which lets code running on a worker thread call it.
            return button.InvokeIfRequired(b => b.Visible);
        }

        /// <summary>
        /// Throws InvalidOperationException {FinanceiroMeioPagamentoEnum}
        /// </summary>
        internal static InvalidOperationException CreateExceptionMeioPagamento(FinanceiroMeioPagamentoEnum meioPagamento)
        {
            // The exception is thrown inside this call, with a message naming the method through
            // its Description(), so it propagates from here to the caller's caller.
            throw new InvalidOperationException(string.Format("Não contém nenhum plano de pagamento de '{0}' para venda.", meioPagamento.Description()));
        }

        /// <summary>
        /// Builds the payment for an ePharma subsidy: one Prazo installment for
        /// EpharmaSubsidioValor. The configured ePharma client is loaded with only its Id, falling
        /// back to the sale's client; the configured plan falls back to the default Prazo forma,
        /// and with neither it throws.
        /// </summary>
        private EfetuaPagamentoBusinessArgs CreatePagamentoEpharmaSubsidio()
        {
            // This instance only serves as the target of the ExpressionList lambda passed to the
            // query; the query result replaces it.
            Domain.Entities.Cadastro.Cliente.ClienteVO cliente = new Domain.Entities.Cadastro.Cliente.ClienteVO();
            cliente = ClienteBusiness.GetClienteVOById(AppConfig.Epharma.ClienteId.Value,
                ExpressionList.New(() => cliente.Id));
            cliente = cliente
                      ?? this.Venda.Cliente;

            FinanceiroFormaPagamentoVO formaPagamento = FinanceiroFormaPagamentoBusiness
                .GetFormaPagamentoPrazoById(AppConfig.Epharma.PlanoId.Value);
            formaPagamento = formaPagamento
                             ?? FinanceiroFormaPagamentoBusiness.GetFormaPagamentoPrazoPadrao();

            if (formaPagamento == null)
            {
                throw CreateExceptionMeioPagamento(FinanceiroMeioPagamentoEnum.Prazo);
            }

            EfetuaPagamentoBusinessArgs args = new EfetuaPagamentoBusinessArgs
            {
                ValorPagamento = this.Venda.EpharmaSubsidioValor,
                MeioPagamentoEnum = MenuPagamentoItemEnum.Prazo,
                FormaPagamento = formaPagamento,
                Cliente = cliente,
                QuantidadeParcelas = 1
            };

            return args;
        }

        /// <summary>
        /// Online-paid delivery orders are recorded as one Prazo installment covering the whole
        /// sale total with discount, acréscimo and freight, charged to the delivery's default
        /// client. Without a default Prazo forma it throws.
        /// </summary>
        private EfetuaPagamentoBusinessArgs CreatePagamentoDelivery()
        {
            ClienteVO cliente = DeliveryHelper.GetClientePadrao(this.Venda);

            FinanceiroFormaPagamentoVO formaPagamento = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoPrazoPadrao();

            if (formaPagamento == null)
            {
                throw CreateExceptionMeioPagamento(FinanceiroMeioPagamentoEnum.Prazo);
            }

            decimal valorPagamento = VendaBusiness.GetValorTotalVendaComDescontoAcrescimoFrete(this.Venda);
            EfetuaPagamentoBusinessArgs args = new EfetuaPagamentoBusinessArgs
            {
                ValorPagamento = valorPagamento,
                MeioPagamentoEnum = MenuPagamentoItemEnum.Prazo,
                FormaPagamento = formaPagamento,
                Cliente = cliente,
                QuantidadeParcelas = 1
            };

            return args;
        }

        /// <summary>
        /// Throws when the button for the method is hidden, meaning no payment plan of that method
        /// is available for the sale.
        /// </summary>
        internal static void ValidateMeioPagamentoValido(Button button, FinanceiroMeioPagamentoEnum meioPagamento)
        {
            if (!IsButtonAcessivel(button))
            {
                throw CreateExceptionMeioPagamento(meioPagamento);
            }
        }

        /// <summary>
        /// Maps the delivery provider's payment method to a form. Only Dinheiro, Cartão and Pix are
        /// accepted, each only when its button is visible; any other method throws with the
        /// provider-specific message.
        /// </summary>
        private FrmPagamento CreateFrmPagamentoDelivery()
        {
            IDeliveryService deliveryService = DeliveryServiceFactory.GetService(this.Venda);
            FinanceiroMeioPagamentoEnum meioPagamento = deliveryService.GetMeioPagamento(this.Venda);
            switch (meioPagamento)
            {
                case FinanceiroMeioPagamentoEnum.Dinheiro:
                    ValidateMeioPagamentoValido(this.btnDinheiro, meioPagamento);
                    return new FrmPagamentoDinheiro();
                case FinanceiroMeioPagamentoEnum.Cartao:
                    ValidateMeioPagamentoValido(this.btnCartao, meioPagamento);
                    return new FrmPagamentoCartao();
                case FinanceiroMeioPagamentoEnum.Pix:
                    ValidateMeioPagamentoValido(btnPix, meioPagamento);
                    return new FrmPagamentoPix();
                default:
                    throw new InvalidOperationException(DeliveryHelper.GetMeioDePagamentoNaoSuportadoMsg(deliveryService, meioPagamento));
            }
        }

        /// <summary>
        /// Seleciona o pagamento com a forma de pagamento informada.
        /// </summary>
        /// <param name="formaPagamento">Forma de pagamento a ser pesquisada na lista de pagamento.</param>
        /// <param name="meioPagamentoItem">Meio de pagamento a ser carregado; quando nulo, é obtido da forma de pagamento.</param>
        /// <exception cref="InvalidOperationException" />
        private bool CarregarFrmPagamento(FinanceiroFormaPagamentoVO formaPagamento, MenuPagamentoItemEnum? meioPagamentoItem)
        {
            // A method chosen in the card or Pix selection dialog overrides the one derived from
            // the forma; for example a card forma with Tef chosen opens FrmPagamentoTef instead of
            // FrmPagamentoCartao.
            var frmPagamento = GetFrmPagamento(
             meioPagamentoItem ?? GetMenuPagamentoItemFromFormaPagamento(formaPagamento), formaPagamento);

            return CarregarFrmPagamento(frmPagamento);
        }

        /// <summary>
        /// Entry used while draining the billing queue. Without a form the stored args are recorded
        /// directly; with one, the form is opened and its args inherit the billing entry.
        /// </summary>
        private void CarregarFrmPagamento(AtendimentoFaturamentoArgs atendimentoFaturamentoArgs)
        {
            EfetuaPagamentoBusinessArgs infoResult;

            if (atendimentoFaturamentoArgs.FrmPagamento == null)
            {
                infoResult = atendimentoFaturamentoArgs.PagamentoArgs;
            } else
            {
                infoResult = CarregarFrmPagamento(new CarregaFrmPagamentoArgs(atendimentoFaturamentoArgs));
            }

            this.EfetuarPagamento(infoResult);
        }

        /// <summary>
        /// Opens a payment form and records what it returns. Before that, a standard sale with an
        /// eligible client may receive the client's percentage discount. Returns false when the
        /// form is null or the operator cancels it.
        /// </summary>
        private bool CarregarFrmPagamento(FrmPagamento frmPagamento)
        {
            if (frmPagamento == null)
            {
                return false;
            }

            // The discount value comes from FinancialsUtils.GetRealValue over the items' net total
            // and the client's percentage, so it is recomputed from the current items each time.
            if (this.ContemDescontoAutomaticoCliente(out string pNomeRazao, out decimal pDescontoPercentual, out bool pIsDescontoAutomatico))
            {
                bool ok = true;
                decimal valorTotalVenda = VendaBusiness.GetPrecoTotalLiquidoItens(this.Venda);
                decimal descontoValor = FinancialsUtils.GetRealValue(valorTotalVenda, pDescontoPercentual);

                // A client marked for automatic discount gets it without asking; otherwise the
                // operator confirms with Yes or No.
                if (!pIsDescontoAutomatico)
                {
                    StringBuilder msgCliente = new StringBuilder();
                    msgCliente.AppendFormat("Cliente '{0}' ({1}).{2}", this.Venda.Cliente.Id, pNomeRazao, NewLine(2));
                    msgCliente.AppendFormat("Deseja aplicar desconto de {0}% ({1}) na venda?", pDescontoPercentual.FormatDoubleOrLong(),
                        descontoValor.FormatCurrency());

                    ok = PMessageBox.Show(this.FrmMain, msgCliente.ToString(), "Desconto Especial", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
                }

                if (ok)
                {
                    VendaBusiness.AtribuirDescontoVenda(this.Venda, descontoValor);
                    // Refreshes the info panel and the PDV subtotal so the form opened next works
                    // on the discounted total.
                    this.AtualizarPanelInfoAoSubTotalVenda();
                    this.ShowToastSucess(string.Format("Desconto de {0}% ({1}) aplicado com sucesso.",
                        pDescontoPercentual.FormatDoubleOrLong(), descontoValor.FormatCurrency()));
                }
            }

            EfetuaPagamentoBusinessArgs args =
                 this.CarregarFrmPagamento(new CarregaFrmPagamentoArgs(frmPagamento));

            // Args are null when the form was cancelled or the sale was already paid, and
            // EfetuarPagamento then returns false.
            return EfetuarPagamento(args);
        }

       /// <summary>
       /// Efetua o pagamento com o frmPagamento preenchido.
       /// </summary>
       /// <param name="carregaFrmPagamentoArgs">Args para cerregar o frmPagamento o pagamento.</param>
       /// <exception cref="OperationCanceledException" />
       /// <exception cref="InvalidOperationException" />
       /// <exception cref="System.Exception" />
        private EfetuaPagamentoBusinessArgs CarregarFrmPagamento(CarregaFrmPagamentoArgs carregaFrmPagamentoArgs)
        {
            (bool pagamentoCompleto, decimal valorTotalVenda, decimal valorTotalPagar) = this.PodeConcluirVenda();

            // Nothing left to pay: the sale is concluded instead of showing the form, and the null
            // return makes the caller record nothing.
            if (pagamentoCompleto || (valorTotalPagar == decimal.Zero))
            {
                this.ConcluirVenda();
                return null;
            }

            EfetuaPagamentoBusinessArgs efetuaPagamentoArgs = null;

            try
            {
                this.Cursor = Cursors.WaitCursor;

                // The form is disposed when this block ends, so each FrmPagamento instance is
                // shown only once.
                using (FrmPagamento frmPagamento = carregaFrmPagamentoArgs.FrmPagamento)
                {
                    // Lets the form refresh the info panel and PDV subtotal whenever it changes
                    // the sale's subtotal.
                    frmPagamento.OnRecalculaSubTotal = () => this.AtualizarPanelInfoAoSubTotalVenda();
                    // A cancelled form also drops the pending billing entries, which ends the
                    // dequeue loop in OnConfirmaFaturamento.
                    if (!frmPagamento.EfetuarPagamento(this.FrmMain, valorTotalVenda, valorTotalPagar, out efetuaPagamentoArgs))
                    {
                        this.LimparAtendimentoFaturamentoArgsQueue();
                        return null;
                    }

                    // Forms that do not set a billing entry get the one from the queued entry, so
                    // the recorded payment stays linked to it.
                    if (efetuaPagamentoArgs.AtendimentoFaturamento == null)
                    {
                        efetuaPagamentoArgs.AtendimentoFaturamento =
                            carregaFrmPagamentoArgs.AtendimentoFaturamento;
                    }
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

            return efetuaPagamentoArgs;
        }
        /// <summary>
        /// Records one payment. Inside a single transaction it checks the subtotal rule,
        /// accumulates saque, discount and acréscimo, reapplies the dynamic discount, queues the
        /// args, caps the amount to what is still due and inserts the payment with the business
        /// call for its method. It concludes the sale when the total is covered, otherwise it
        /// reloads the info panel unless billing entries are pending. Returns false only for null
        /// args.
        /// </summary>
        private bool EfetuarPagamento(EfetuaPagamentoBusinessArgs efetuaPagamentoArgs)
        {
            if (efetuaPagamentoArgs == null)
            {
                return false;
            }

            // valorPagamento is a working copy that may be reduced to what is still due;
            // valorPagoOriginal keeps the amount tendered, passed as ValorPagamento for change.
            decimal valorPagamento = efetuaPagamentoArgs.ValorPagamento;

            if (valorPagamento <= 0)
            {
                throw new InvalidOperationException("O valor para o pagamento deve ser maior que zero.");
            }

            bool venderContinue = false;

            try
            {
                this.Cursor = Cursors.WaitCursor;

                decimal valorPagoOriginal = efetuaPagamentoArgs.ValorPagamento;
                MenuPagamentoItemEnum meioPagamentoEnum = efetuaPagamentoArgs.MeioPagamentoEnum;
                using (var gestao = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                {
                   
                    decimal valorVenda = 0M;
                    decimal valorTotalPago = 0M;
                    try
                    {
                        gestao.BeginTransaction();

                        // A sale with payments already in the database must keep its subtotal; a
                        // sale with none empties the queue, discarding args of payments no longer
                        // present.
                        bool contemFormaPagamento = VendaBusiness.ContemVendaPagamento(gestao, this.Venda);
                        if (contemFormaPagamento)
                        {
                            // Only the target of the ExpressionList lambda that names
                            // FormaPagamento.AcrescimoPercentual for the query.
                            VendaPagamentoVO VendaPagamento = new VendaPagamentoVO();
                            VendaPagamentoVO[] pagamentoAcrescimos = VendaBusiness.GetVendaPagamentoCollection(gestao,
                                this.Venda, ExpressionList.New(
                                    () => VendaPagamento.FormaPagamento.AcrescimoPercentual)
                               ).Where(x => x.FormaPagamento.AcrescimoPercentual > 0).ToArray();

                            // Once a payment whose forma carries a percentage acréscimo exists, a
                            // new payment may not add acréscimo, discount or saque.
                            if (pagamentoAcrescimos.Length > 0
                                && (((efetuaPagamentoArgs.AcrescimoValor > 0)
                                     || (efetuaPagamentoArgs.DescontoValor > 0))
                                    || (efetuaPagamentoArgs.SaqueValor > 0)))
                            {
                                throw new InvalidOperationException("Não é permitido alterar o subtotal da venda após lançamamento de pagamento com desconto ou acréscimo.");
                            }
                        }
                        else
                        {
                            this.LimparPagamentoArgsQueue();
                        }

                        if (efetuaPagamentoArgs.SaqueValor > 0)
                        {
                            // Saque values accumulate: with 20 already stored and 30 in this
                            // payment, the sale is set to 50.
                            decimal saquePagamentoValor = this.Venda.SaquePagamentoValor + efetuaPagamentoArgs.SaqueValor;

                            VendaBusiness.AtribuirSaquePagamentoVenda(gestao, this.Venda, saquePagamentoValor);
                        }

                        if ((efetuaPagamentoArgs.AcrescimoValor > 0) || (efetuaPagamentoArgs.DescontoValor > 0))
                        {
                            // Discount and acréscimo accumulate the same way, both written even
                            // when only one of them changed.
                            decimal descontoPagamentoValor = this.Venda.DescontoPagamentoValor + efetuaPagamentoArgs.DescontoValor;
                            decimal acrescimoPagamentoValor = this.Venda.AcrescimoPagamentoValor + efetuaPagamentoArgs.AcrescimoValor;

                            VendaBusiness.AtribuirDescontoOuAcrescimoPagamentoVenda(gestao, this.Venda, descontoPagamentoValor, acrescimoPagamentoValor);
                        }

                        // The dynamic discount is recalculated after the subtotal changes above,
                        // before the total is read.
                        bool contemDescontoDinamico = VendaBusiness.ContemDescontoDinamico(gestao, this.Venda);

                        if (contemDescontoDinamico)
                        {
                            VendaBusiness.AtribuirDescontoDinamicoVenda(gestao, this.Venda);
                        }

                        // Queued before the insert; if anything below fails, the outer catch
                        // removes it again or wipes the queue.
                        this.GetPagamentoArgsQueue().Enqueue(efetuaPagamentoArgs);

                        // The total is read inside the same transaction, so it already includes
                        // the saque, discount and acréscimo written above.
                        valorVenda = VendaBusiness.GetValorTotalVendaComDescontoAcrescimoFrete(
                            gestao, this.Venda, 0);

                        // Amount paid so far including this payment, before any capping.
                        valorTotalPago = (VendaBusiness.GetValorTotalPago(gestao, this.Venda) 
                                          + valorPagamento);
                        if (valorTotalPago > valorVenda)
                        {
                            // Only the excess is removed. With a total of 100, 70 already paid and
                            // 50 tendered, valorTotalPago is 120, so ValorDocumento becomes 30
                            // while ValorPagamento keeps 50.
                            valorPagamento -= valorTotalPago - valorVenda;
                        }
                        try
                        {
                            VendaPagamentoVO vendaPagamentoNew;

                            // Cheque payments carry the cheque data and the client registration
                            // settings.
                            if (meioPagamentoEnum == MenuPagamentoItemEnum.Cheque)
                            {
                                var args = new IncluiVendaPagamentoChequeBusinessArgs
                                {
                                    EntityManager = gestao,
                                    Venda = this.Venda,
                                    ValorDocumento = valorPagamento,
                                    ValorPagamento = valorPagoOriginal,
                                    FormaPagamento = efetuaPagamentoArgs.FormaPagamento,
                                    Cliente = efetuaPagamentoArgs.Cliente,
                                    MeioPagamentoTroco = efetuaPagamentoArgs.MeioPagamentoTroco,
                                    IdOrigemControle = efetuaPagamentoArgs.IdOrigemControle,
                                    Faturamento = efetuaPagamentoArgs.AtendimentoFaturamento,
                                    PagamentoChequeArgs = efetuaPagamentoArgs.PagamentoChequeArgs,
                                    ClienteConsumidorId = AppConfig.Ambiente.ClienteConsumidorId,
                                    IsCadastrarAtualizarCliente = AppConfig.Nfce.IsCadastrarAtualizarClienteIdentificacao(this.Venda),
                                    PodeIdentificarConsumidor = !IsClienteDelivery(efetuaPagamentoArgs.Cliente)
                                };
                                vendaPagamentoNew = VendaBusiness.IncluirVendaPagamentoCheque(args);
                            }
                            else if (meioPagamentoEnum == MenuPagamentoItemEnum.Cartao
                                || meioPagamentoEnum == MenuPagamentoItemEnum.Tef)
                            {
                                // Cartão and TEF are stored through the same card insert with the
                                // card transaction args.
                                var args = new IncluiVendaPagamentoCartaoBusinessArgs
                                {
                                    EntityManager = gestao,
                                    Venda = this.Venda,
                                    ValorDocumento = valorPagamento,
                                    ValorPagamento = valorPagoOriginal,
                                    FormaPagamento = efetuaPagamentoArgs.FormaPagamento,
                                    Cliente = efetuaPagamentoArgs.Cliente,
                                    MeioPagamentoTroco = efetuaPagamentoArgs.MeioPagamentoTroco,
                                    IdOrigemControle = efetuaPagamentoArgs.IdOrigemControle,
                                    Faturamento = efetuaPagamentoArgs.AtendimentoFaturamento,
                                    PagamentoCartaoArgs = efetuaPagamentoArgs.PagamentoCartaoArgs,
                                    PodeIdentificarConsumidor = !IsClienteDelivery(efetuaPagamentoArgs.Cliente)
                                };
                                vendaPagamentoNew = VendaBusiness.IncluirVendaPagamentoCartao(args);
                            }
                            else if (meioPagamentoEnum == MenuPagamentoItemEnum.Pix)
                            {
                                // Pix carries the bank account, payer description and Pix
                                // identifiers and has no change method.
                                var args = new IncluiVendaPagamentoPixBusinessArgs
                                {
                                    EntityManager = gestao,
                                    Venda = this.Venda,
                                    ValorDocumento = valorPagamento,
                                    ValorPagamento = valorPagoOriginal,
                                    QuantidadeParcelas = efetuaPagamentoArgs.QuantidadeParcelas,
                                    FormaPagamento = efetuaPagamentoArgs.FormaPagamento,
                                    ContaBancaria = efetuaPagamentoArgs.ContaBancaria,
                                    DescricaoPagador = efetuaPagamentoArgs.DescricaoPagador,
                                    Faturamento = efetuaPagamentoArgs.AtendimentoFaturamento,
                                    IdePix = efetuaPagamentoArgs.IdePix,
                                    EndToEndIdPix = efetuaPagamentoArgs.EndToEndIdPix,
                                    PodeIdentificarConsumidor = !IsClienteDelivery(efetuaPagamentoArgs.Cliente)
                                };
                                vendaPagamentoNew = VendaBusiness.IncluirVendaPagamentoPix(args);
                            }
                            else if (meioPagamentoEnum == MenuPagamentoItemEnum.Deposito)
                            {
                                // Depósito receives only the tendered value and the bank account,
                                // not the capped document value.
                                var args = new IncluiVendaPagamentoDepositoBusinessArgs
                                {
                                    EntityManager = gestao,
                                    Venda = this.Venda,
                                    ValorPagamento = valorPagoOriginal,
                                    FormaPagamento = efetuaPagamentoArgs.FormaPagamento,
                                    ContaBancaria = efetuaPagamentoArgs.ContaBancaria
                                };
                                vendaPagamentoNew = VendaBusiness.IncluirVendaPagamentoDeposito(args);
                            }
                            else
                            {
                                // Every other method goes through the generic insert with its
                                // installments.
                                var args = new IncluiVendaPagamentoBusinessArgs
                                {
                                    EntityManager = gestao,
                                    Venda = this.Venda,
                                    ValorDocumento = valorPagamento,
                                    ValorPagamento = valorPagoOriginal,
                                    QuantidadeParcelas = efetuaPagamentoArgs.QuantidadeParcelas,
                                    FormaPagamento = efetuaPagamentoArgs.FormaPagamento,
                                    Cliente = efetuaPagamentoArgs.Cliente,
                                    MeioPagamentoTroco = efetuaPagamentoArgs.MeioPagamentoTroco,
                                    IdOrigemControle = efetuaPagamentoArgs.IdOrigemControle,
                                    Faturamento = efetuaPagamentoArgs.AtendimentoFaturamento,
                                    ClienteConsumidorId = AppConfig.Ambiente.ClienteConsumidorId,
                                    IsCadastrarAtualizarCliente = AppConfig.Nfce.IsCadastrarAtualizarClienteIdentificacao(this.Venda),
                                    Parcelas = efetuaPagamentoArgs.Parcelas,
                                    PodeIdentificarConsumidor = !IsClienteDelivery(efetuaPagamentoArgs.Cliente)
                                };
                                vendaPagamentoNew = VendaBusiness.IncluirVendaPagamento(args);
                            }

                            // A null result counts as a failure and rolls the transaction back.
                            if (vendaPagamentoNew == null)
                            {
                                throw new InvalidOperationException("Não foi possível efeutar pagamento de " +
                                    efetuaPagamentoArgs.FormaPagamento.Descricao + ".");
                            }

                            // The stored sequence is written back into the args already in the
                            // queue.
                            efetuaPagamentoArgs.Sequencia = vendaPagamentoNew.Sequencia;
                        }
                        catch (InvalidOperationException)
                        {
                            // InvalidOperationException keeps its message; any other exception is
                            // wrapped with a prefix so callers deal with a single exception type.
                            throw;
                        }
                        catch (System.Exception ex)
                        {
                            throw new InvalidOperationException("Falha ao gravar informações do pagamento:" + NewLine(1) + ex.Message);
                        }

                        gestao.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back every change made by this payment, including saque, discount
                        // and acréscimo, before the outer catch runs.
                        gestao.RollbackTransaction();
                        throw;
                    }

                    // Uses the uncapped sum, so tendering more than is due also completes the
                    // sale.
                    venderContinue = valorTotalPago >= valorVenda;
                }
            }
            catch
            {
                // Card and TEF payments are not left partly recorded. If any is queued, all
                // payments of the sale are deleted and both queues are cleared. Otherwise the
                // failed args leave the payment queue and the pending faturamento queue is
                // dropped, which stops the draining loop in OnConfirmaFaturamento.
                EfetuaPagamentoBusinessArgs efetuaPagamentoArgsExist = this.GetPagamentoArgsQueue().FirstOrDefault(f => f.FormaPagamento.MeioPagamento.TEF
                                                               || f.FormaPagamento.MeioPagamento.Cartao);

                if (efetuaPagamentoArgsExist != null)
                {
                    this.ExcluirVendaPagamentos();
                }
                else
                {
                    // Compared by reference, because the same args object was queued above; other
                    // payments with equal values stay in the queue.
                    this.pagamentoArgsQueue = new Queue<EfetuaPagamentoBusinessArgs>(
                        this.GetPagamentoArgsQueue().Where(p => !ReferenceEquals(p, efetuaPagamentoArgs)));
                    this.LimparAtendimentoFaturamentoArgsQueue();
                }

                throw;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

            // false, abre o próximo plano de pagamento
            // true, faz a ações de concluir a venda
            if (venderContinue)
            {
                // Fully paid: go on to conclusion.
                this.ConcluirVenda();
            }
            else if (!this.ContemAtendimentoFaturamentoArgsQueue())
            {
                // Not yet paid and no billing entry waiting: reload the info panel. With entries
                // pending the reload is skipped and the dequeue loop opens the next one.
                CarregarPanelInfo();
            } 
            // True means a payment was recorded, even when more is still due.
            return true;
        }

        /// <summary>
        /// Searches the recorded-payments queue, not the pending billing queue, and is true once a
        /// payment linked to a billing entry with the same Id was recorded in this session.
        /// </summary>
        internal bool ContemAtendimentoFaturamentoArgsQueue(AtendimentoFaturamentoTempVO atendimentoFaturamento)
        {
            Queue<EfetuaPagamentoBusinessArgs> pagamentoArgsQueue = GetPagamentoArgsQueue();

            EfetuaPagamentoBusinessArgs faturamentoArgs = pagamentoArgsQueue
                                                          .FirstOrDefault(p => p.AtendimentoFaturamento != null
                                                               && p.AtendimentoFaturamento.Id == atendimentoFaturamento.Id);

            return faturamentoArgs != null;
        }

        /// <summary>
        /// True when every billing entry in the list has recorded args in the payment queue. An
        /// empty queue returns false; for three entries whose Ids all appear in queued args, the
        /// match count is 3 and the result is true. Ids are compared as double.
        /// </summary>
        private bool ChecarSeTodosOsFaturamentosForamConcluidos(IList<AtendimentoFaturamentoTempVO> atendimentoFaturamentos)
        {
            Queue<EfetuaPagamentoBusinessArgs> pagamentoArgsQueue = GetPagamentoArgsQueue();
            if (pagamentoArgsQueue.Count == 0)
            {
                return false;
            }

            double[] ids = atendimentoFaturamentos
                .Select(p => (double)p.Id.Value)
                .ToArray();

            var faturamentps = pagamentoArgsQueue
                .Where(p => p.AtendimentoFaturamento != null
                            && p.AtendimentoFaturamento.Id.ToDouble().In(ids)
                ).ToList();

            return faturamentps.Count == atendimentoFaturamentos.Count;
        }

        /// <summary>
        /// Callback from the billing panel when entries are confirmed. Entries already paid are
        /// skipped, the rest are queued, and each dequeue opens a form or records the payment
        /// directly. Cancelling a form or a failed payment clears the queue, ending the loop; an
        /// exception also propagates out of here.
        /// </summary>
        private void OnConfirmaFaturamento(IList<AtendimentoFaturamentoArgs> atendimentoFaturamentoArgsList)
        {
            // Refreshes button visibility first; it throws when the sale has no payment plan at
            // all.
            this.HabilitarBotoes();

            foreach (AtendimentoFaturamentoArgs atendimentoFaturamentoArgs in atendimentoFaturamentoArgsList)
            {
                if (this.ContemAtendimentoFaturamentoArgsQueue(atendimentoFaturamentoArgs.PagamentoArgs.AtendimentoFaturamento))
                {
                    continue;
                }

                this.GetatendimentoFaturamentoArgsQueue().Enqueue(atendimentoFaturamentoArgs);
            }

            while (this.ContemAtendimentoFaturamentoArgsQueue())
            {
                this.DesenfileirarAtendimentoFaturamentoArgsQueue();
            }

            this.SetFocus();
        }

        /// <summary>
        /// Callback from the billing panel after an entry is deleted: refresh buttons and content,
        /// then restore focus.
        /// </summary>
        private void OnExcluiFaturamento()
        {
            this.HabilitarBotoes();
            this.CarregarPanelInfo();
            this.SetFocus();
        }

        private void MostrarImpresoes(double vendaId) =>
            FrmPainelImpressoesExtras.MostrarImpresoes(vendaId);

        /// <summary>
        /// Computes the sale total and what is still to pay. Discounts and acréscimos of card and
        /// TEF args in the queue are passed on separately to the business calls. Total = items with
        /// dynamic discount + freight + acréscimo − discount; for items 100, freight 10, acréscimo
        /// 5 and discount 15 the total is 100. The sale can be concluded only when
        /// GetValorTotalPagar returns exactly zero.
        /// </summary>
        private (bool EPodeConcluirVenda, decimal ValorTotalVenda, decimal ValorTotalPagar) PodeConcluirVenda()
        {
            decimal valorTotalVenda = 0M;
            decimal valorTotalPagar = 0M;

            decimal descontoOperacoesSaque = 0M;
            decimal acrescimoOperacoesSaque = 0M;

            decimal valorFrete = 0M;
            decimal descontoValor = 0M;
            decimal acrescimoValor = 0M;

            if (this.GetPagamentoArgsQueue().Count > 0)
            {
                EfetuaPagamentoBusinessArgs[] pagamentoArgs = this.GetPagamentoArgsQueue()
                                                                  .Where(x => x.MeioPagamentoEnum == MenuPagamentoItemEnum.Tef
                                                                              || x.MeioPagamentoEnum == MenuPagamentoItemEnum.Cartao).ToArray();
                descontoOperacoesSaque = pagamentoArgs.Sum(x => x.DescontoValor);
                acrescimoOperacoesSaque = pagamentoArgs.Sum(x => x.AcrescimoValor);
            }

            using (var gestao = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                valorFrete = VendaBusiness.GetFreteValor(this.Venda);

                descontoValor = VendaBusiness.GetDescontoValorSemDinamicaDeDescontos(this.Venda, descontoOperacoesSaque);

                acrescimoValor = VendaBusiness.GetAcrescimoValor(this.Venda, acrescimoOperacoesSaque);

                decimal valorTotalLiquidoItens = VendaBusiness.GetPrecoTotalLiquidoItensComDescontoDinamico(gestao, this.Venda);
                valorTotalVenda = valorTotalLiquidoItens + valorFrete + acrescimoValor - descontoValor;

                valorTotalPagar = VendaBusiness.GetValorTotalPagar(gestao, this.Venda, valorTotalVenda);
            }

            bool EPodeConcluirVenda = (valorTotalPagar == 0);

            return (EPodeConcluirVenda, valorTotalVenda, valorTotalPagar);
        }

        /// <summary>
        /// Concludes the sale after payment. SendData.PordeEnviar is off for the whole run and
        /// restored in finally even on failure. If the conclusion task fails the PDV tab comes
        /// back; otherwise the info panel is refreshed, extra prints are shown, the sale is sent
        /// and the matching tab is activated.
        /// </summary>
        private void ConcluirVenda()
        {
            try
            {
                SendData.PordeEnviar = false;
                this.EsconderLayout();

                bool sucesso = this.RunTask(this.ConcluirVendaTask);

                if (sucesso == false)
                {
                    this.FrmMain.AtivarAbaPdv(true);
                    return;
                }

                // Read before the follow-up steps, which work from the Id and not from base.Venda.
                var vendaId = this.VendaId.Value;

                this.AtualizarPanelInfoAoFinalizarVenda();
                this.MostrarImpresoes(vendaId);
                this.EnviarVendaNaConclusaoTask(vendaId);
                this.CarregarPanelPdvAposConclusao(vendaId);
            }
            finally
            {
                SendData.PordeEnviar = true;
            }
        }

        /// <summary>
        /// Sends only when online and SistemaUtils.IsLoopback() holds; the send runs on a separate
        /// task and is not awaited, so the conclusion does not wait for it.
        /// </summary>
        private void EnviarVendaNaConclusaoTask(double vendaId)
        {
            if (!AppConfig.Ambiente.IsOnline
                || !SistemaUtils.IsLoopback())
            {
                return;
            }

            TaskUtils.StartNew(() =>
                VendaHelper.EnviarVendaNaConclusao(vendaId));
        }

        /// <summary>
        /// After a summary is shown, Zé Delivery and VipCommerce sales return to their own tabs;
        /// every other case, including a sale that could not be loaded, goes to the PDV tab.
        /// </summary>
        private void CarregarPanelPdvAposConclusao(double? vendaId)
        {
            if (this.MostrouResumoUltimaVendaNoPnlCupom(vendaId, out VendaVO venda))
            {
                if (VendaBusiness.IsVendaZeDelivery(venda))
                {
                    this.FrmMain.AtivarAbaZeDelivery();
                }
                else if (VendaBusiness.IsVendaVipCommerce(venda))
                {
                    this.FrmMain.AtivarAbaVipCommerce();
                }
                else
                {
                    this.FrmMain.AtivarAbaPdv(true);
                }
            }
            else
            {
                this.FrmMain.AtivarAbaPdv(true);
            }
        }

        /// <summary>
        /// Loads only the fields needed for the summary and the type checks. Returns false for a
        /// missing Id or a sale not found, leaving vendaOut null.
        /// </summary>
        private bool MostrouResumoUltimaVendaNoPnlCupom(double? vendaId, out VendaVO vendaOut)
        {
            vendaOut = null;
            if (!vendaId.HasValue)
            {
                return false;
            }

            VendaVO venda = new VendaVO();
            vendaOut = VendaBusiness.GetVendaPorId(vendaId.Value,
                 ExpressionList.New(() => venda.Id, () => venda.PreVendaId, () => venda.Tipo, () => venda.DeliveryPedidoId)
            );

            if (vendaOut != null)
                this.PanelInfo.MostrarResumoUltimaVendaNoPnlCupom(vendaOut);
            return vendaOut != null;
        }

        /// <summary>
        /// Hides or shows the whole layout; ConcluirVenda hides it while the conclusion runs.
        /// </summary>
        private void MostrarEsconderLayout(bool visible) =>
            this.pnlLayout.Visible = visible;

        private void MostrarLayout() => this.MostrarEsconderLayout(true);
        private void EsconderLayout() => this.MostrarEsconderLayout(false);

        private ModeloDocumento GetModeloDocumento(VendaVO venda) =>
            NFeHelper.GetModeloDocumento(venda);

        /// <summary>
        /// True only for NF-e and NFC-e models.
        /// </summary>
        private bool IsDocumentoFiscal(VendaVO venda)
        {
            ModeloDocumento modelo = GetModeloDocumento(venda);
            return modelo.In(ModeloDocumento.NFe, ModeloDocumento.NFCe);
        }

        /// <summary>
        /// When emission is mandatory, validates that the sale has a non-service item, then asks
        /// for the model until the consumer identification succeeds. Cancelling the model choice
        /// returns false; cancelling identification asks again only while NF-e is enabled,
        /// otherwise the cancellation propagates.
        /// </summary>
        private bool SelecionarModeloNFeSeObrigatorio(bool isObrigatorio)
        {
            if (isObrigatorio)
            {
                VendaHelper.ChecarValidarSeContemItemNaoServicoVendido(this.Venda);
                while (true)
                {
                    if (!NFeHelper.SelecionarModeloNFe(this.Venda))
                    {
                        return false;
                    }

                    try
                    {
                        NFeHelper.IdentificarValidarConsumidorNFe(this.Venda);
                    }
                    catch (OperationCanceledException) when (AppConfig.Nfe.Habilita)
                    {
                        continue;
                    }

                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// The dialog is shown on FrmMain's UI thread. A local receives the result because a lambda
        /// cannot use an out parameter of the enclosing method. Returns false and a null forma when
        /// cancelled.
        /// </summary>
        private bool SelecionarFormaPagamento(out FinanceiroFormaPagamentoVO formaPagamento)
        {
            formaPagamento = null;
            FinanceiroFormaPagamentoVO formaPagamentoOut = null;
            
            if (this.FrmMain.InvokeIfRequired(form =>
                FrmFinanceiroFormaPagamento.SelecionarFormaPagamento(form,
                out formaPagamentoOut)))
            {
                formaPagamento = formaPagamentoOut;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Delivery clients are not identified as consumers in the payment inserts above.
        /// </summary>
        private bool IsClienteDelivery(Domain.Entities.Cadastro.Cliente.ClienteVO cliente) =>
            DeliveryHelper.IsClienteDelivery(this.Venda, cliente);

        /// <summary>
        /// Throw OperationCanceledException, InvalidOperationException.
        /// </summary>
        /// <exception cref="OperationCanceledException" />
        /// <exception cref="InvalidOperationException" />
        /// <exception cref="Exception" />
        private T RunTask<T>(Func<Task<T>> function) =>
            this.RunTask<T>(String.Empty, function);
        /// <summary>
        /// Both overloads delegate to BackgroundWorkerHelper.RunTask with this panel, the progress
        /// message, the same 0.01 argument and ShowMessageAction by reference; the exceptions
        /// listed above reach the caller.
        /// </summary>
        private T RunTask<T>(string msg, Func<T> function) =>
        BackgroundWorkerHelper.RunTask<T>(this, msg, function, 0.01,
            ref ShowMessageAction);
        private T RunTask<T>(string msg, Func<Task<T>> function) =>
        BackgroundWorkerHelper.RunTask<T>(this, msg, function, 0.01,
            ref ShowMessageAction);
        #endregion

        #region Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only when called from Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlContent = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pnlBotoes = new Veltatec.Win.UI.Gui.UserControls.Containers.UcPanel();
            this.pnlBotoesContent = new System.Windows.Forms.TableLayoutPanel();
            this.btnDeposito = new System.Windows.Forms.Button();
            this.btnPix = new System.Windows.Forms.Button();
            this.btnCredito = new System.Windows.Forms.Button();
            this.btnBoleto = new System.Windows.Forms.Button();
            this.btnTef = new System.Windows.Forms.Button();
            this.btnVale = new System.Windows.Forms.Button();
            this.btnPrazo = new System.Windows.Forms.Button();
            this.btnCartao = new System.Windows.Forms.Button();
            this.btnDinheiro = new System.Windows.Forms.Button();
            this.btnCheque = new System.Windows.Forms.Button();
            this.pnlMain.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnlBotoes.ContentPanel.SuspendLayout();
            this.pnlBotoesContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlLayout);
            this.pnlMain.Size = new System.Drawing.Size(889, 641);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 4;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.Controls.Add(this.pnlContent, 2, 1);
            this.pnlLayout.Controls.Add(this.tableLayoutPanel1, 1, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 3;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.Size = new System.Drawing.Size(889, 641);
            this.pnlLayout.TabIndex = 0;
            // 
            // pnlContent
            // 
            this.pnlContent.AutoSize = true;
            this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContent.Location = new System.Drawing.Point(274, 17);
            this.pnlContent.Margin = new System.Windows.Forms.Padding(0);
            this.pnlContent.MinimumSize = new System.Drawing.Size(600, 0);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new System.Drawing.Size(600, 607);
            this.pnlContent.TabIndex = 1;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.pnlBotoes, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(15, 17);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 607F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 607F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(259, 607);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // pnlBotoes
            // 
            this.pnlBotoes.ApplyTheme = false;
            this.pnlBotoes.AutoSize = true;
            this.pnlBotoes.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlBotoes.BorderColor = System.Drawing.Color.Silver;
            this.pnlBotoes.BorderSize = 2;
            // 
            // pnlBotoes.ContentPanel
            // 
            this.pnlBotoes.ContentPanel.AutoSize = true;
            this.pnlBotoes.ContentPanel.Controls.Add(this.pnlBotoesContent);
            this.pnlBotoes.ContentPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlBotoes.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlBotoes.ContentPanel.Margin = new System.Windows.Forms.Padding(5);
            this.pnlBotoes.ContentPanel.Name = "ucpanelContent";
            this.pnlBotoes.ContentPanel.Size = new System.Drawing.Size(237, 580);
            this.pnlBotoes.ContentPanel.TabIndex = 1;
            this.pnlBotoes.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlBotoes.Location = new System.Drawing.Point(0, 0);
            this.pnlBotoes.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.pnlBotoes.Name = "pnlBotoes";
            this.pnlBotoes.ShowBorder = false;
            this.pnlBotoes.Size = new System.Drawing.Size(249, 607);
            this.pnlBotoes.TabIndex = 0;
            this.pnlBotoes.Title = "Meios de Pagamentos";
            this.pnlBotoes.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlBotoesContent
            // 
            this.pnlBotoesContent.AutoSize = true;
            this.pnlBotoesContent.ColumnCount = 1;
            this.pnlBotoesContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBotoesContent.Controls.Add(this.btnDeposito, 0, 9);
            this.pnlBotoesContent.Controls.Add(this.btnPix, 0, 8);
            this.pnlBotoesContent.Controls.Add(this.btnCredito, 0, 7);
            this.pnlBotoesContent.Controls.Add(this.btnBoleto, 0, 6);
            this.pnlBotoesContent.Controls.Add(this.btnTef, 0, 2);
            this.pnlBotoesContent.Controls.Add(this.btnVale, 0, 5);
            this.pnlBotoesContent.Controls.Add(this.btnPrazo, 0, 3);
            this.pnlBotoesContent.Controls.Add(this.btnCartao, 0, 1);
            this.pnlBotoesContent.Controls.Add(this.btnDinheiro, 0, 0);
            this.pnlBotoesContent.Controls.Add(this.btnCheque, 0, 4);
            this.pnlBotoesContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBotoesContent.Location = new System.Drawing.Point(0, 0);
            this.pnlBotoesContent.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBotoesContent.Name = "pnlBotoesContent";
            this.pnlBotoesContent.Padding = new System.Windows.Forms.Padding(10);
            this.pnlBotoesContent.RowCount = 11;
            this.pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlBotoesContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlBotoesContent.Size = new System.Drawing.Size(237, 580);
            this.pnlBotoesContent.TabIndex = 0;
            // 
            // btnDeposito
            // 
            this.btnDeposito.BackColor = System.Drawing.Color.White;
            this.btnDeposito.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnDeposito.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDeposito.ForeColor = System.Drawing.Color.Black;
            this.btnDeposito.Image = global::PelnoDex.PDV.Properties.Resources.ImgBtnDeposito;
            this.btnDeposito.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDeposito.Location = new System.Drawing.Point(10, 514);
            this.btnDeposito.Margin = new System.Windows.Forms.Padding(0);
            this.btnDeposito.Name = "btnDeposito";
            this.btnDeposito.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnDeposito.Size = new System.Drawing.Size(217, 56);
            this.btnDeposito.TabIndex = 10;
            this.btnDeposito.Text = "Depósito (Ctrl +1)";
            this.btnDeposito.UseVisualStyleBackColor = true;
            this.btnDeposito.Click += new System.EventHandler(this.Button_Click);
            // 
            // btnPix
            // 
            this.btnPix.BackColor = System.Drawing.Color.White;
            this.btnPix.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnPix.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPix.ForeColor = System.Drawing.Color.Black;
            this.btnPix.Image = global::PelnoDex.PDV.Properties.Resources.ImgBtnPix;
            this.btnPix.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnPix.Location = new System.Drawing.Point(10, 458);
            this.btnPix.Margin = new System.Windows.Forms.Padding(0);
            this.btnPix.Name = "btnPix";
            this.btnPix.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnPix.Size = new System.Drawing.Size(217, 56);
            this.btnPix.TabIndex = 9;
            this.btnPix.Text = "PIX (9)";
            this.btnPix.UseVisualStyleBackColor = true;
            this.btnPix.Click += new System.EventHandler(this.Button_Click);
            // 
            // btnCredito
            // 
            this.btnCredito.BackColor = System.Drawing.Color.White;
            this.btnCredito.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnCredito.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCredito.ForeColor = System.Drawing.Color.Black;
            this.btnCredito.Image = global::PelnoDex.PDV.Properties.Resources.ImgBtnCredito;
            this.btnCredito.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCredito.Location = new System.Drawing.Point(10, 402);
            this.btnCredito.Margin = new System.Windows.Forms.Padding(0);
            this.btnCredito.Name = "btnCredito";
            this.btnCredito.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnCredito.Size = new System.Drawing.Size(217, 56);
            this.btnCredito.TabIndex = 8;
            this.btnCredito.Text = "Crédito (8)";
            this.btnCredito.UseVisualStyleBackColor = true;
            this.btnCredito.Click += new System.EventHandler(this.Button_Click);
            // 
            // btnBoleto
            // 
            this.btnBoleto.BackColor = System.Drawing.Color.White;
            this.btnBoleto.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnBoleto.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBoleto.ForeColor = System.Drawing.Color.Black;
            this.btnBoleto.Image = global::PelnoDex.PDV.Properties.Resources.ImgBtnBoleto;
            this.btnBoleto.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnBoleto.Location = new System.Drawing.Point(10, 346);
            this.btnBoleto.Margin = new System.Windows.Forms.Padding(0);
            this.btnBoleto.Name = "btnBoleto";
            this.btnBoleto.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnBoleto.Size = new System.Drawing.Size(217, 56);
            this.btnBoleto.TabIndex = 7;
            this.btnBoleto.Text = "Boleto (7)";
            this.btnBoleto.UseVisualStyleBackColor = true;
            this.btnBoleto.Click += new System.EventHandler(this.Button_Click);
            // 
            // btnTef
            // 
            this.btnTef.BackColor = System.Drawing.Color.White;
            this.btnTef.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnTef.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTef.ForeColor = System.Drawing.Color.Black;
            this.btnTef.Image = global::PelnoDex.PDV.Properties.Resources.ImgBtnTEF;
            this.btnTef.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnTef.Location = new System.Drawing.Point(10, 122);
            this.btnTef.Margin = new System.Windows.Forms.Padding(0);
            this.btnTef.Name = "btnTef";
            this.btnTef.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnTef.Size = new System.Drawing.Size(217, 56);
            this.btnTef.TabIndex = 3;
            this.btnTef.Text = "TEF (3)";
            this.btnTef.UseVisualStyleBackColor = true;
            this.btnTef.Click += new System.EventHandler(this.Button_Click);
            // 
            // btnVale
            // 
            this.btnVale.BackColor = System.Drawing.Color.White;
            this.btnVale.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnVale.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnVale.ForeColor = System.Drawing.Color.Black;
            this.btnVale.Image = global::PelnoDex.PDV.Properties.Resources.ImgBtnVale;
            this.btnVale.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnVale.Location = new System.Drawing.Point(10, 290);
            this.btnVale.Margin = new System.Windows.Forms.Padding(0);
            this.btnVale.Name = "btnVale";
            this.btnVale.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnVale.Size = new System.Drawing.Size(217, 56);
            this.btnVale.TabIndex = 6;
            this.btnVale.Text = "Vale (6)";
            this.btnVale.UseVisualStyleBackColor = true;
            this.btnVale.Click += new System.EventHandler(this.Button_Click);
            // 
            // btnPrazo
            // 
            this.btnPrazo.BackColor = System.Drawing.Color.White;
            this.btnPrazo.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnPrazo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPrazo.ForeColor = System.Drawing.Color.Black;
            this.btnPrazo.Image = global::PelnoDex.PDV.Properties.Resources.ImgBtnPrazo;
            this.btnPrazo.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnPrazo.Location = new System.Drawing.Point(10, 178);
            this.btnPrazo.Margin = new System.Windows.Forms.Padding(0);
            this.btnPrazo.Name = "btnPrazo";
            this.btnPrazo.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnPrazo.Size = new System.Drawing.Size(217, 56);
            this.btnPrazo.TabIndex = 4;
            this.btnPrazo.Text = "Crediário (4)";
            this.btnPrazo.UseVisualStyleBackColor = true;
            this.btnPrazo.Click += new System.EventHandler(this.Button_Click);
            // 
            // btnCartao
            // 
            this.btnCartao.BackColor = System.Drawing.Color.White;
            this.btnCartao.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnCartao.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCartao.ForeColor = System.Drawing.Color.Black;
            this.btnCartao.Image = global::PelnoDex.PDV.Properties.Resources.ImgBtnCartao;
            this.btnCartao.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCartao.Location = new System.Drawing.Point(10, 66);
            this.btnCartao.Margin = new System.Windows.Forms.Padding(0);
            this.btnCartao.Name = "btnCartao";
            this.btnCartao.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnCartao.Size = new System.Drawing.Size(217, 56);
            this.btnCartao.TabIndex = 2;
            this.btnCartao.Text = "POS (2)";
            this.btnCartao.UseVisualStyleBackColor = true;
            this.btnCartao.Click += new System.EventHandler(this.Button_Click);
            // 
            // btnDinheiro
            // 
            this.btnDinheiro.BackColor = System.Drawing.Color.White;
            this.btnDinheiro.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnDinheiro.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDinheiro.ForeColor = System.Drawing.Color.Black;
            this.btnDinheiro.Image = global::PelnoDex.PDV.Properties.Resources.ImgBtnDinheiro;
            this.btnDinheiro.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDinheiro.Location = new System.Drawing.Point(10, 10);
            this.btnDinheiro.Margin = new System.Windows.Forms.Padding(0);
            this.btnDinheiro.Name = "btnDinheiro";
            this.btnDinheiro.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnDinheiro.Size = new System.Drawing.Size(217, 56);
            this.btnDinheiro.TabIndex = 1;
            this.btnDinheiro.Text = "Dinheiro (1)";
            this.btnDinheiro.UseVisualStyleBackColor = true;
            this.btnDinheiro.Click += new System.EventHandler(this.Button_Click);
            // 
            // btnCheque
            // 
            this.btnCheque.BackColor = System.Drawing.Color.White;
            this.btnCheque.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnCheque.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCheque.ForeColor = System.Drawing.Color.Black;
            this.btnCheque.Image = global::PelnoDex.PDV.Properties.Resources.ImgBtnCheque;
            this.btnCheque.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCheque.Location = new System.Drawing.Point(10, 234);
            this.btnCheque.Margin = new System.Windows.Forms.Padding(0);
            this.btnCheque.Name = "btnCheque";
            this.btnCheque.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.btnCheque.Size = new System.Drawing.Size(217, 56);
            this.btnCheque.TabIndex = 5;
            this.btnCheque.Text = "Cheque (5)";
            this.btnCheque.UseVisualStyleBackColor = true;
            this.btnCheque.Click += new System.EventHandler(this.Button_Click);
            // 
            // PanelMenuPagamento
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "PanelMenuPagamento";
            this.Size = new System.Drawing.Size(889, 641);
            this.pnlMain.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.pnlBotoes.ContentPanel.ResumeLayout(false);
            this.pnlBotoes.ContentPanel.PerformLayout();
            this.pnlBotoesContent.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Extensions

        /// <summary>
        /// Message for unrecoverable failures, naming the sale Id and asking to cancel and start a
        /// new sale.
        /// </summary>
        private string GetMsgFatalVenda(string msg) =>
            $"Venda (Id: {this.Venda.Id})." + NewLine(2) + msg + NewLine(2) + "Favor cancelar e iniciar uma nova venda.";

        /// <summary>
        /// True for an NF-e or NFC-e sale while the sale is in a selling state.
        /// </summary>
        private bool IsDocumentoFiscalEmVenda() =>
            this.IsDocumentoFiscal(this.Venda) && this.EstadoVenda.IsEstadoVenda();

        /// <summary>
        /// Stores the buyer only when the identification dialog is confirmed.
        /// </summary>
        private void IdentificarCompradorPreVendaGerada(IWin32Window form)
        {
            if (FrmIdentificaComprador.IdentificarCompradorPreVendaGerada(form, this.Venda, out string comprador))
            {
                VendaBusiness.AtribuirCompradorVenda(this.Venda, comprador);
            }
        }

        private void IdentificarCompradorPreVendaGeradaNoFrmMain(FrmMain form) =>
            this.IdentificarCompradorPreVendaGerada(form);

        /// <summary>
        /// Same as the pre-venda variant but also stores the buyer's document.
        /// </summary>
        private void IdentificarCompradorVenda(IWin32Window form)
        {
            if (FrmIdentificaComprador.IdentificarCompradorVenda(form, this.Venda, out string comprador, out string documento))
            {
                VendaBusiness.AtribuirCompradorVenda(this.Venda, comprador, documento);
            }
        }

        private void IdentificarCompradorVendaNoFrmMain(FrmMain form) =>
            this.IdentificarCompradorVenda(form);

        /// <summary>
        /// Asks only when the sale has payments and none of them is Crédito; any Crédito payment
        /// prevents abandoning without a prompt.
        /// </summary>
        private bool AbandonarPagamentoTask()
        {
            bool abandonar = VendaBusiness.ContemVendaPagamento(this.Venda)
                             && !VendaBusiness.ContemVendaPagamentoCredito(this.Venda);
            if (abandonar)
            {
                abandonar = PMessageBox.Show(this, "Deseja abandonar o(s) pagamento(s) efetuado(s)?", "Atenção",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }

            return abandonar;
        }

        /// <summary>
        /// Keeps exactly one control in pnlContent. Showing the control already present is skipped,
        /// avoiding a needless Clear and re-add; removed panels are not disposed by Clear and stay
        /// cached for reuse.
        /// </summary>
        private void AtribuirPanelContentShown(Control control)
        {
            if (this.pnlContent.Controls.Contains(control))
            {
                return;
            }

            this.pnlContent.Controls.Clear();
            this.pnlContent.Controls.Add(control);
            this.pnlContent.Update();
        }

        private void AtualizarSubTotalVenda() => PanelPdv.AtualizarSubTotalVenda();
        
        /// <summary>
        /// Used while loading the info panel; only the payment flag matters here.
        /// </summary>
        private bool AtualizarPanelInfoAoCarregarPanelInfo()
        {
            (decimal valorTotal, bool contemPagamento) =
                this.AtualizarPanelInfo();
            return contemPagamento;
        }
        /// <summary>
        /// Also refreshes the PDV subtotal, used after discounts and from the forms' recalculation
        /// callback.
        /// </summary>
        private decimal AtualizarPanelInfoAoSubTotalVenda()
        {
            (decimal valorTotal, bool contemPagamento) =
                this.AtualizarPanelInfo();
            this.AtualizarSubTotalVenda();
            return valorTotal;
        }

        private void AtualizarPanelInfoAoFinalizarVenda()
        {
            this.AtualizarPanelInfo();
        }
        /// <summary>
        /// Reloads both panels: the info panel with the current total and payment flag, and the
        /// billing panel's entries.
        /// </summary>
        private (decimal valorTotal, bool contemPagamento) AtualizarPanelInfo()
        {
            decimal valorTotal = this.GetValorTotal();
            bool contemPagamento = VendaBusiness.ContemVendaPagamento(this.Venda);
            this.PanelInfo.CarregarInformacoes(this.Venda, valorTotal, contemPagamento);
            this.PanelFaturamento.LimparCarregarFaturamentos(this.Venda);

            return (valorTotal, contemPagamento);
        }

        /// <summary>
        /// Only a sale in Orcamento is recomputed from items, freight and payment acréscimos and
        /// discounts; any other state uses the stored ValorTotal. For items 80, freight 5,
        /// acréscimo 0 and discount 10 the result is 75.
        /// </summary>
        private decimal GetValorTotal()
        {
            decimal valorTotal = this.Venda.ValorTotal;
            if (this.Venda.Estado == VendaEstadoEnum.Orcamento)
            {
                decimal freteValor = VendaBusiness.GetFreteValor(this.Venda);

                decimal acrescimoValor = VendaBusiness.GetAcrescimoValor(this.Venda, this.Venda.AcrescimoPagamentoValor);

                decimal descontoValor = VendaBusiness.GetDescontoValorSemDinamicaDeDescontos(this.Venda, this.Venda.DescontoPagamentoValor);

                decimal valorUnitarioVenda = VendaBusiness.GetPrecoTotalLiquidoItensComDescontoDinamico(this.Venda);
                valorTotal = valorUnitarioVenda + freteValor + acrescimoValor - descontoValor;
            }

            return valorTotal;
        }

        /// <summary>
        /// True when Dinheiro is visible and every other button is hidden. Each Tag assignment
        /// boxed its own enum value, so the reference comparison matches only btnDinheiro itself;
        /// with ten buttons, nine hidden others give 9 == 9.
        /// </summary>
        private bool ContemSomenteDinheiro()
        {
            if (!this.btnDinheiro.Visible)
            {
                return false;
            }

            int contMenos1 = 0;
            // Every child of pnlBotoesContent is a Button, so the cast holds.
            Button[] buttons = this.pnlBotoesContent.Controls.Cast<Button>().ToArray();
            for (int i = 0; i < buttons.Length; i++)
            {
                Button btn = buttons[i];
                if ((btn.Tag != this.btnDinheiro.Tag) && !btn.Visible)
                {
                    contMenos1++;
                }
            }

            return (buttons.Length - 1) == contMenos1;
        }

        /// <summary>
        /// Carrega o dinheiro como meio de pagamento seja somente aquele meio disponível na venda. 
        /// </summary>
        private void CarregarPagamentoDinheiroSeExclusivo()
        {
            // Skipped outside the selling state.
            if (!this.EstadoVenda.IsEstadoVenda())
            {
                return;
            }

            if (this.ContemSomenteDinheiro())
            {
                // PerformClick goes through Button_Click, with its visibility check and error
                // handling.
                this.btnDinheiro.PerformClick();
            }
        }

        /// <summary>
        /// Reload used after payments and deletions; it never prompts for a forma de pagamento.
        /// </summary>
        private void CarregarPanelInfo()
        {
            this.CarregarPanelInfo(false, out _);
        }
        
        /// <summary>
        /// Variant used when entering the tab, which may prompt for forma and card or Pix type.
        /// </summary>
        private void CarregarPanelInfo(out CarregaPanelInfoResult infoResult)
        {
            this.CarregarPanelInfo(true, out infoResult);
        }

        /// <summary>
        /// Refreshes the info and billing panels and decides what is shown. Billing entries without
        /// recorded payments take over with the buttons hidden. Otherwise the info panel is shown
        /// and, when the sale has no payment yet, infoResult is filled with the first matching
        /// case: ePharma subsidy, delivery, or a forma chosen from the price table. A cancelled
        /// dialog throws OperationCanceledException.
        /// </summary>
        private void CarregarPanelInfo(bool podeSelecionarFormaPagamento, out CarregaPanelInfoResult infoResult)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                infoResult = new CarregaPanelInfoResult
                {
                    ContemPagamento = this.AtualizarPanelInfoAoCarregarPanelInfo()
                };

                // The billing panel stays while at least one entry lacks a recorded payment in
                // this session.
                if (this.PanelFaturamento.ContemFaturamento()
                    && !this.ChecarSeTodosOsFaturamentosForamConcluidos(this.PanelFaturamento.Faturamentos))
                {
                    this.MostrarLayout();
                    this.AtribuirPanelContentShown(this.PanelFaturamento);
                    this.EsconderBotoes();
                    return;
                }

                bool contemPagamento = infoResult.ContemPagamento;

                this.MostrarLayout();
                this.AtribuirPanelContentShown(this.PanelInfo);
                // Buttons stay visible when there is no payment yet or the sale is in a selling or
                // payment state.
                this.MostrarEsconderBotoes((!contemPagamento)
                                       || this.EstadoVenda.IsEstadoVendaOuPagamento());
                // Throws when no payment plan exists, which CarregarPanelPagamento shows as a
                // warning.
                this.HabilitarBotoes();

                // Existing payments mean no automatic action; the operator continues manually.
                if (contemPagamento)
                {
                    return;
                }

                // VendaEpharma
                if (this.Venda.EpharmaSubsidioValor > 0)
                {
                    // The subsidy case takes precedence over delivery and price-table selection.
                    infoResult.IsVendaePharma = true;
                    infoResult.EfetuaPagamentoArgs = this.CreatePagamentoEpharmaSubsidio();
                    return;
                }

                // Obtêm o pagamento default da venda delivery.
                if (VendaBusiness.IsVendaDelivery(this.Venda))
                {
                    // Online-paid orders are recorded directly; the rest open the form for the
                    // provider's method.
                    infoResult.IsVendaDelivery = true;

                    if (DeliveryHelper.IsFormaPagamentoOnline(this.Venda))
                    {
                        infoResult.EfetuaPagamentoArgs = this.CreatePagamentoDelivery();
                    }
                    else
                    {
                        infoResult.FrmPagamento = this.CreateFrmPagamentoDelivery();
                    }
                    return;
                }

                // The reload overload stops here, so partial payments do not reopen the selection.
                if (!podeSelecionarFormaPagamento)
                {
                    return;
                }

                // Selection applies only to standard or pre-venda sales with price tables per
                // forma enabled and configured.
                if (!this.IsSelecionarFormaPagamentoTabelaPreco())
                {
                    return;
                }

                // Cancelling the choice cancels the whole tab change.
                if (!this.SelecionarFormaPagamento(out FinanceiroFormaPagamentoVO formaPagamento))
                {
                    throw new OperationCanceledException();
                }

                infoResult.FormaPagamento = formaPagamento;

                // With TEF enabled, a card forma asks whether to use POS or TEF; returning skips
                // the Pix question.
                if (this.IsSelecionarMeioPagamentoCartao(formaPagamento))
                {
                    if (!FrmSelecionaMeioPagamentoCartao.SelecionarMeioPagamento(out MenuPagamentoItemEnum? meioPagamentoCartao))
                    {
                        throw new OperationCanceledException();
                    }

                    infoResult.MeioPagamentoCartaoOuPixTipo = meioPagamentoCartao;
                    return;
                }

                if (this.IsSelecionarMeioPagamentoPix(formaPagamento))
                {
                    if (!FrmSelecionaMeioPagamentoPix.SelecionarMeioPagamento(out MenuPagamentoItemEnum? meioPagamentoPix))
                    {
                        throw new OperationCanceledException();
                    }

                    infoResult.MeioPagamentoCartaoOuPixTipo = meioPagamentoPix;
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The first flag set wins in a fixed order: Dinheiro, Prazo, Cartão, Cheque, Vale, TEF,
        /// Boleto, Crédito, Pix, Depósito. A null forma or method yields Dinheiro; a method with no
        /// flag set throws.
        /// </summary>
        private static MenuPagamentoItemEnum GetMenuPagamentoItemFromFormaPagamento(FinanceiroFormaPagamentoVO formaPagamento)
        {
            if (formaPagamento?.MeioPagamento == null)
            {
                return MenuPagamentoItemEnum.Dinheiro;
            }

            if (formaPagamento.MeioPagamento.Dinheiro) return MenuPagamentoItemEnum.Dinheiro;

            if (formaPagamento.MeioPagamento.Prazo) return MenuPagamentoItemEnum.Prazo;

            if (formaPagamento.MeioPagamento.Cartao) return MenuPagamentoItemEnum.Cartao;

            if (formaPagamento.MeioPagamento.Cheque) return MenuPagamentoItemEnum.Cheque;

            if (formaPagamento.MeioPagamento.Vale) return MenuPagamentoItemEnum.Vale;

            if (formaPagamento.MeioPagamento.TEF) return MenuPagamentoItemEnum.Tef;

            if (formaPagamento.MeioPagamento.Boleto) return MenuPagamentoItemEnum.Boleto;

            if (formaPagamento.MeioPagamento.Credito) return MenuPagamentoItemEnum.Credito;

            if (formaPagamento.MeioPagamento.Pix) return MenuPagamentoItemEnum.Pix;

            if (formaPagamento.MeioPagamento.Deposito) return MenuPagamentoItemEnum.Deposito;

            throw new InvalidOperationException(string.Format("Forma de pagamento '{0}' ({1}) inválida.", formaPagamento.Id,
                formaPagamento.DefaultText));
        }

        /// <summary>
        /// Cria o FrmPagamento correspondente ao meio de pagamento informado.
        /// Retorna null quando o meio de pagamento não é tratado.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        private static FrmPagamento GetFrmPagamento(MenuPagamentoItemEnum tag, FinanceiroFormaPagamentoVO formaPagamento)
        {
            // Prazo and Boleto share FrmPagamentoPrazo, which receives the tag to tell them apart.
            // Any unhandled value returns null, which CarregarFrmPagamento treats as nothing to
            // do.
            FrmPagamento frmPagamento = null;
            switch (tag)
            {
                case MenuPagamentoItemEnum.Dinheiro:
                    frmPagamento = new FrmPagamentoDinheiro(formaPagamento);
                    break;
                case MenuPagamentoItemEnum.Cartao:
                    frmPagamento = new FrmPagamentoCartao(formaPagamento);
                    break;
                case MenuPagamentoItemEnum.Tef:
                    frmPagamento = new FrmPagamentoTef(formaPagamento);
                    break;
                case MenuPagamentoItemEnum.Prazo:
                case MenuPagamentoItemEnum.Boleto:
                    frmPagamento = new FrmPagamentoPrazo(tag, formaPagamento);
                    break;
                case MenuPagamentoItemEnum.Cheque:
                    frmPagamento = new FrmPagamentoCheque(formaPagamento);
                    break;
                case MenuPagamentoItemEnum.Vale:
                    frmPagamento = new FrmPagamentoVale(formaPagamento);
                    break;
                case MenuPagamentoItemEnum.Credito:
                    frmPagamento = new FrmPagamentoCredito(formaPagamento);
                    break;
                case MenuPagamentoItemEnum.Pix:
                    frmPagamento = new FrmPagamentoPix(formaPagamento);
                    break;
                case MenuPagamentoItemEnum.Deposito:
                    frmPagamento = new FrmPagamentoDeposito(formaPagamento);
                    break;
            }
            return frmPagamento;
        }

        private void MostrarEsconderBotoes(bool b) => this.pnlBotoes.Visible = b;
        private void EsconderBotoes() => this.MostrarEsconderBotoes(false);
        /// <summary>
        /// Sets button visibility from the methods that have payment plans, throwing when there is
        /// none. Delivery sales keep only Dinheiro, Cartão and Pix; a generated pre-venda also
        /// hides Cheque, Vale, TEF, Boleto and Crédito. TEF needs Cartão plans and a TEF type other
        /// than the default. Only Visible changes; Enabled is left as it is.
        /// </summary>
        private void HabilitarBotoes()
        {
            bool containsMeioPagamento = FinanceiroFormaPagamentoBusiness.ContemAlgumMeioPagamentoVenda(
                out bool dinheiro,
                out bool cartao,
                out bool prazo,
                out bool cheque,
                out bool vale,
                out bool boleto,
                out bool credito,
                out bool pix,
                out bool deposito);
            if (!containsMeioPagamento)
            {
                throw new InvalidOperationException("Não contém nenhum plano de pagamento para venda.");
            }

            bool isVendaDelivery = VendaBusiness.IsVendaDelivery(this.Venda);
            if (isVendaDelivery)
            {
                prazo = false;
                cheque = false;
                vale = false;
                boleto = false;
                credito = false;
                deposito = false;
            }

            bool isPreVendaGerada = VendaBusiness.IsPreVendaGerada(this.Venda);

            this.btnDinheiro.Visible = dinheiro;
            this.btnCartao.Visible = cartao;
            this.btnPrazo.Visible = prazo;
            this.btnCheque.Visible = cheque && !isPreVendaGerada;
            this.btnVale.Visible = vale && !isPreVendaGerada;
            this.btnTef.Visible = cartao
                && (AppConfig.Tef.Tipo != default(TEFTipo))
                && !isPreVendaGerada;
            this.btnBoleto.Visible = boleto && !isPreVendaGerada;
            this.btnCredito.Visible = credito && !isPreVendaGerada;
            this.btnPix.Visible = pix;
            this.btnDeposito.Visible = deposito;
        }

        /// <summary>
        /// Created on first use, so callers never see null.
        /// </summary>
        private Queue<EfetuaPagamentoBusinessArgs> GetPagamentoArgsQueue()
        {
            return this.pagamentoArgsQueue ?? (this.pagamentoArgsQueue = new Queue<EfetuaPagamentoBusinessArgs>());
        }

        /// <summary>
        /// Clearing an empty queue is skipped.
        /// </summary>
        internal void LimparPagamentoArgsQueue()
        {
            if (this.GetPagamentoArgsQueue().Count == 0)
            {
                return;
            }

            this.GetPagamentoArgsQueue().Clear();
        }

        private Queue<AtendimentoFaturamentoArgs> GetatendimentoFaturamentoArgsQueue()
        {
            return this.atendimentoFaturamentoArgsQueue
                ?? (this.atendimentoFaturamentoArgsQueue = new Queue<AtendimentoFaturamentoArgs>());
        }

        /// <summary>
        /// True while billing entries are still waiting; drives the loop in OnConfirmaFaturamento.
        /// </summary>
        private bool ContemAtendimentoFaturamentoArgsQueue()
        {
            return this.GetatendimentoFaturamentoArgsQueue().Count > 0;
        }

        /// <summary>
        /// Each dequeue may open a form, record a payment, clear the queue or throw.
        /// </summary>
        private void DesenfileirarAtendimentoFaturamentoArgsQueue()
        {
            this.CarregarFrmPagamento(this.GetatendimentoFaturamentoArgsQueue().Dequeue());
        }

        private void LimparAtendimentoFaturamentoArgsQueue()
        {
            if (this.GetatendimentoFaturamentoArgsQueue().Count == 0)
            {
                return;
            }

            this.GetatendimentoFaturamentoArgsQueue().Clear();
        }

        /// <summary>
        /// Built once with this panel's font and docked to fill, then cached.
        /// </summary>
        private PanelPagamentoInfo GetPanelPagamentoInfo()
        {
            PanelPagamentoInfo info = this.panelInfo;
            if (info == null)
            {
                info = new PanelPagamentoInfo {TabStop = false, Font = this.Font, Dock = DockStyle.Fill};
            }
            this.panelInfo = info;
            return this.panelInfo;
        }
        
        /// <summary>
        /// Built once, receiving this panel, and cached; the confirm and delete callbacks are
        /// assigned again on every access.
        /// </summary>
        private PanelPagamentoFaturamento GetPanelFaturamento()
        {
            PanelPagamentoFaturamento faturamento = this.panelFaturamento;
            if (faturamento == null)
            {
                faturamento = new PanelPagamentoFaturamento(this) {TabStop = false, Font = this.Font, Dock = DockStyle.Fill};
            }
            this.panelFaturamento = faturamento;
            this.panelFaturamento.OnConfirmaFaturamento = this.OnConfirmaFaturamento;
            this.panelFaturamento.OnExcluiFaturamento = this.OnExcluiFaturamento;
            return this.panelFaturamento;
        }

        /// <summary>
        /// Applies only to standard sales and generated pre-vendas, and needs price tables enabled
        /// in the configuration plus at least one price table tied to a forma.
        /// </summary>
        private bool IsSelecionarFormaPagamentoTabelaPreco()
        {
            if (!VendaBusiness.IsVendaPadrao(this.Venda) && !VendaBusiness.IsPreVendaGerada(this.Venda))
            {
                return false;
            }

            return AppConfig.Venda.IsHabilitaTabelaPreco
                   && TabelaPrecoBusines.ContemTabelaPrecoPorFormaPagamento();
        }

        /// <summary>
        /// Asked only for standard sales with TEF enabled and a forma whose method is Cartão.
        /// </summary>
        private bool IsSelecionarMeioPagamentoCartao(FinanceiroFormaPagamentoVO pFormaPagamento)
        {
            if (!VendaBusiness.IsVendaPadrao(this.Venda)) return false;

            return AppConfig.Tef.IsHabilita
                   && pFormaPagamento != null
                   && (pFormaPagamento.MeioPagamento?.Cartao ?? false);
        }

        /// <summary>
        /// Same rule as the card question, for a forma whose method is Pix.
        /// </summary>
        private bool IsSelecionarMeioPagamentoPix(FinanceiroFormaPagamentoVO pFormaPagamento)
        {
            if (!VendaBusiness.IsVendaPadrao(this.Venda)) return false;

            return AppConfig.Tef.IsHabilita
                   && pFormaPagamento != null
                   && (pFormaPagamento.MeioPagamento?.Pix ?? false);
        }

        /// <summary>
        /// Eligible only for a standard sale with no discount yet, an identified client other than
        /// the configured consumer and no payment recorded; then the client record decides the
        /// percentage and whether it applies automatically.
        /// </summary>
        private bool ContemDescontoAutomaticoCliente(out string pNomeRazao, out decimal pDescontoPercentual, out bool pIsDescontoAutomatico)
        {
            pNomeRazao = string.Empty;
            pDescontoPercentual = 0M;
            pIsDescontoAutomatico = false;

            if (!VendaBusiness.IsVendaPadrao(this.Venda)
                || this.Venda.DescontoValor != 0
                || this.Venda.Cliente == null
                || this.Venda.Cliente.Id == AppConfig.Ambiente.ClienteConsumidorId
                || this.ContemPagamentoVenda())
            {
                return false;
            }

            return ClienteBusiness.ContemPercentualDescontoAutomaticoNaVenda(this.Venda.Cliente,
                out pNomeRazao, out pDescontoPercentual, out pIsDescontoAutomatico);
        }

        private bool ContemPagamentoVenda() => VendaBusiness.ContemVendaPagamento(this.Venda);

        /// <summary>
        /// Opens the cash drawer only when configured, showing a progress message first.
        /// </summary>
        private void EnviarComandoAbrirGaveta()
        {
            if (AppConfig.GavetaDinheiro.IsComandarAbertura)
            {
                this.ShowMessage("Abrindo gaveta de dinheiro");
                AcbrEcfHelper.EnviarComandoAbrirGaveta(this);
            }
        }

        #region Nested type: CarregaFrmPagamentoArgs

        /// <summary>
        /// What CarregarFrmPagamento needs: the form to open and, when draining the billing queue,
        /// the entry to link.
        /// </summary>
        private sealed class CarregaFrmPagamentoArgs
        {
            public FrmPagamento FrmPagamento { get; set; }
            public AtendimentoFaturamentoTempVO AtendimentoFaturamento { get; set; }

            public CarregaFrmPagamentoArgs(FrmPagamento frmPagamento)
            {
                this.FrmPagamento = frmPagamento;
            }

            /// <summary>
            /// Takes the form and the billing entry from a queued billing item.
            /// </summary>
            public CarregaFrmPagamentoArgs(AtendimentoFaturamentoArgs atendimentoFaturamentoArgs)
            {
                this.FrmPagamento = atendimentoFaturamentoArgs.FrmPagamento;
                this.AtendimentoFaturamento = atendimentoFaturamentoArgs.PagamentoArgs.AtendimentoFaturamento;
            }
        }
        #endregion

        #region Nested type: CarregaPanelInfoResult

        /// <summary>
        /// Output of CarregarPanelInfo read by CarregarPanelPagamento. At most one of the ePharma,
        /// delivery or forma branches is filled, since each returns right after setting its fields.
        /// </summary>
        private sealed class CarregaPanelInfoResult
        {
            public bool ContemPagamento { get; set; }

            public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

            public MenuPagamentoItemEnum? MeioPagamentoCartaoOuPixTipo { get; set; }

            public bool IsVendaePharma { get; set; }

            public bool IsVendaDelivery { get; set; }

            public EfetuaPagamentoBusinessArgs EfetuaPagamentoArgs { get; set; }

            public FrmPagamento FrmPagamento { get; set; }

            /// <summary>
            /// Existe um formaPagamento a selecionar.
            /// </summary>
            public bool ContemFormaPagamento => this.FormaPagamento != null;
        }
        #endregion

        /// <summary>
        /// Emite NF-e ou NFC-e, e envia para o gestor.
        /// </summary>
        /// <param name="pVenda"></param>
        private async Task NFeVendaDadosTask(VendaVO pVenda, bool isComandarAberturaGaveta)
        {
            // A missing or invalid certificate records the failure on the sale, warns and returns,
            // so the sale continues without the fiscal document.
            X509Certificate2 certificadoDigital = null;
            #region Buscando certificado digital

            try
            {
                this.ShowMessage("Validando certificado digital");
                certificadoDigital = NFeHelper.GetCertificadoDigital();
            }
            catch (System.Exception ex)
            {
                VendaHelper.IncluirFalhaVenda(pVenda, ex);
                this.ShowWarning(MethodBase.GetCurrentMethod(), ex.Message);
                return;
            }
            #endregion

            try
            {
                GerarAssinarValidarEnviarNFeActtions actions = new GerarAssinarValidarEnviarNFeActtions
                {
                    OnIniciaNFeNoGestor = this.ShowMessage,
                    OnGeraAssinaValidaXml = this.ShowMessage,
                    OnEnviaNFe = this.ShowMessage, OnFalhaEnvioNFe = this.ShowWarning,
                    OnRecebeProtocolo = this.ShowToastSucess,
                    OnGeraNFeEmContingencia = this.ShowWarningNFeEmContigencia,
                    OnGravaNFe = this.ShowMessage,
                    OnAntesImprimirNFe = (a) =>
                    {
                        // Opens the drawer just before printing when requested; the returned value
                        // is true when the configuration does not ask whether to print the DANFE.
                        if (isComandarAberturaGaveta)
                        {
                            this.EnviarComandoAbrirGaveta();
                        }

                        return !AppConfig.Nfce.IsSolicitarSeDesejaImprimirDanfe;
                    },
                    OnImprimeNFe = this.ShowToastInfo, OnFalhaImpressaoNFe = this.ShowWarning
                };

                #region Validando se o CPF/CNPJ informado está configurado para emissão de documento fiscal
                ModeloDocumento modelo = this.GetModeloDocumento(pVenda);
                this.ShowMessage("Validando emissão de " + modelo.Description());
                // Every client identified in the sale is checked against the emission restrictions
                // for the current model.
                IList<ClienteVW> vwCollection = ClienteBusiness.GetClientesIdentificadosNaVenda(pVenda);

                VendaImpressaoConclusaoTipoEnum? impressao = null;

                foreach (ClienteVW clienteVW in vwCollection)
                {
                    ClienteVW cliente = null;

                    // A valid CPF or CNPJ whose client may not receive this model triggers the
                    // handling below; the check also fills cliente.
                    if (clienteVW != null
                        && clienteVW.CpfCnpj.ValidarCnpjCpf()
                        && (!ClienteBusiness.IsPodeEmitirDocumentoFiscal(clienteVW.CpfCnpj, (int)modelo, out cliente)))
                    {
                        if (!this.IsDocumentoFiscal(pVenda))
                        {
                            throw new InvalidOperationException($"Não é permitido emissão de {modelo.Description()} para o cliente '{cliente.Id}' ({cliente.DefaultText}).");
                        }

                        // Pedido is the fallback when the client refuses both NF-e and NFC-e.
                        impressao = VendaImpressaoConclusaoTipoEnum.Pedido;

                        // Refusing both models allows only concluding as Pedido; otherwise the
                        // operator may pick another emission type. A No answer or a cancelled
                        // choice stops the conclusion.
                        if (cliente.NaoEmitirNFe && cliente.NaoEmitirNFCe)
                        {
                            string msg = GetMsgDocumentoFiscalNaoSeraEmitido(modelo, cliente,
                                    $"Deseja concluir como {impressao.Value.Description()}?");

                            bool cancelar = this.FrmMain.InvokeIfRequired(form =>
                                PMessageBox.Show(form, msg, "Atenção",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes);

                            if (cancelar)
                            {
                                throw new OperationCanceledException(string.Empty);
                            }
                        }
                        else
                        {
                            string msg = GetMsgDocumentoFiscalNaoSeraEmitido(modelo, cliente,
                                "Deseja selecionar outro tipo de emissão?");

                            bool cancelar = this.FrmMain.InvokeIfRequired(form =>
                                PMessageBox.Show(form, msg, "Antenção",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes);

                            if (cancelar)
                            {
                                throw new OperationCanceledException(string.Empty);
                            }

                            if (VendaHelper.SelecionarImpressao(this.FrmMain, pVenda, "Tipo de Emissão", out impressao) == false)
                            {
                                throw new OperationCanceledException(string.Empty);
                            }
                        }

                        // The sale's model follows the chosen emission type before any further
                        // client is checked.
                        modelo = NFeHelper.GetModeloDocumento((int)impressao.Value);
                        VendaBusiness.AlterarModeloVenda(pVenda, (int)modelo);
                    }
                }
                #endregion

                // Generation, signing and sending are skipped for models for which
                // NFeHelper.IsModelo2 is true.
                if (!NFeHelper.IsModelo2(modelo))
                {
                    await NFeHelper.GerarAssinarValidarEnviarNFe(pVenda, certificadoDigital, actions)
                                   .ConfigureAwait(false);
                }
            }
            catch (XmlException xmlEx)
            {
                // An XML failure records the error and lets the sale conclude without the
                // document.
                VendaHelper.IncluirFalhaVenda(pVenda, xmlEx);
                this.ShowWarning(MethodBase.GetCurrentMethod(),
                    $"Venda será concluída sem {this.GetModeloDocumento(pVenda).Description()}.{NewLine(2)}{xmlEx.Message}");
            }
        }

        /// <summary>
        /// With a debugger attached the contingency message is a blocking warning; otherwise it is
        /// a toast.
        /// </summary>
        private void ShowWarningNFeEmContigencia(string pMessage)
        {
            if (Debugger.IsAttached)
            {
                this.ShowWarning(pMessage);
            }
            else
            {
                this.ShowToastWarning(pMessage);
            }
        }

        private static string GetMsgDocumentoFiscalNaoSeraEmitido(ModeloDocumento modelo, Domain.Entities.Cadastro.Cliente.ClienteVO cliente, string pMsg)
        {
            StringBuilder msg = new StringBuilder();
            msg.AppendFormat("Não é permitido emissão de {0} para o cliente '{1}' ({2}).{3}",
                modelo.Description(), cliente.Id, cliente.DefaultText, NewLine(2));
            msg.Append(pMsg);
            return msg.ToString();
        }

        internal static string GetMsgFalhaFinalizarVenda(System.Exception pEx) =>
            "Falha ao finalizar a venda:" + NewLine(1) + pEx.Message;

        /// <summary>
        /// Runs one conclusion step. Cancellation returns false silently; InvalidOperationException
        /// and eCommerceException show a warning and return false; anything else is rethrown as
        /// InvalidOperationException with the message from pMsgFunc or the default failure text.
        /// </summary>
        private bool ExecutarEtapa(Action pAct, Func<Exception, string> pMsgFunc = null)
        {
            try
            {
                pAct();
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (InvalidOperationException ex)
            {
                this.ShowWarning(ex);
                return false;
            }
            catch (eCommerceException ex)
            {
                this.ShowWarning(ex);
                return false;
            }
            catch (System.Exception ex)
            {
                string msg = pMsgFunc?.Invoke(ex)
                             ?? GetMsgFalhaFinalizarVenda(ex);
                throw new InvalidOperationException(msg, ex);
            }
        }

        /// <summary>
        /// Same handling as ExecutarEtapa for asynchronous steps.
        /// </summary>
        private async Task<bool> ExecutarEtapaAsync(Func<Task> pFunc, Func<Exception, string> pMsgFunc = null)
        {
            try
            {
                await pFunc();
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (InvalidOperationException ex)
            {
                this.ShowWarning(ex);
                return false;
            }
            catch (eCommerceException ex)
            {
                this.ShowWarning(ex);
                return false;
            }
            catch (System.Exception ex)
            {
                string msg = pMsgFunc?.Invoke(ex)
                             ?? GetMsgFalhaFinalizarVenda(ex);
                throw new InvalidOperationException(msg, ex);
            }
        }

        private bool IsGerarNfeOuNfceComPagamentoCartaoOuPix(out bool pContemCartao)
        {
            return NFeHelper.IsGerarNfeOuNfceComPagamentoCartaoOuPix(this.Venda, out pContemCartao, out bool _);
        }

        /// <summary>
        /// Keeps asking until a model is accepted, with a toast naming Cartão or Pix after each
        /// refusal, then returns the sale's resulting model.
        /// </summary>
        private ModeloDocumento SelecionarModeloDocumentoObrigatorio()
        {
            while (true)
            {
                bool contemCartao;
                if (this.SelecionarModeloNFeSeObrigatorio(this.IsGerarNfeOuNfceComPagamentoCartaoOuPix(out contemCartao)))
                {
                    break;
                }

                string meioPagamento = contemCartao ? "Cartão" : "Pix";
                this.ShowToastWarning(string.Format("Venda '{0}' contém meio de pagamento {1}. Emissão obrigatória de NF-e ou NFC-e.",
                    this.Venda.Id, meioPagamento));
            }

            return this.GetModeloDocumento(this.Venda);
        }

        /// <summary>
        /// Clears pending billing entries, then forces a model choice when the current model makes
        /// NFeHelper.IsModelo2 true, the sale is not a pre-venda and it has a non-service item.
        /// Finalizes the sale if needed and emits NF-e or NFC-e with the drawer command.
        /// </summary>
        private async Task PrepararFinalizacaoVendaTask()
        {
            this.LimparAtendimentoFaturamentoArgsQueue();

            ModeloDocumento modelo = this.GetModeloDocumento(this.Venda);
            if (NFeHelper.IsModelo2(modelo)
                && !VendaBusiness.IsPreVendaGerada(this.Venda)
                && VendaBusiness.ContemItemNaoServicoVendido(this.Venda))
            {
                modelo = this.SelecionarModeloDocumentoObrigatorio();
            }

            if (this.Venda.Estado != VendaEstadoEnum.Finalizada)
            {
                this.ShowMessage("Preparando finalização da venda");
                VendaBusiness.FinalizarVenda(this.Venda, VendaEstadoEnum.Finalizada);
            }

            if (modelo.In(ModeloDocumento.NFe, ModeloDocumento.NFCe))
            {
                await this.NFeVendaDadosTask(this.Venda, true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Skipped when ePharma is disabled. Only an authorised transaction with a valid return is
        /// completed; a failed sale throws, while a failed FTP copy only warns.
        /// </summary>
        private void EfetuarVendaEpharma()
        {
            if (!AppConfig.Epharma.IsHabilita)
            {
                return;
            }

            this.ShowMessage("e-Pharma");
            EpharmaTransacaoVO epharmaTransacao = new EpharmaTransacaoVO();
            // Reuses the instance as the target of the ExpressionList lambdas naming the fields to
            // load; the query result replaces it.
            epharmaTransacao = EpharmaBusiness.GetTransacaoAutorizacaoByVenda(this.Venda,
                ExpressionList.New(
                    () => epharmaTransacao.CodigoConvenio,
                    () => epharmaTransacao.NumeroCartao,
                    () => epharmaTransacao.Transacao,
                    () => epharmaTransacao.TipoTransacao,
                    () => epharmaTransacao.CodigoResposta,
                    () => epharmaTransacao.NSUHost,
                    () => epharmaTransacao.Venda.Id,
                    () => epharmaTransacao.Venda.Modelo,
                    () => epharmaTransacao.Venda.Serie,
                    () => epharmaTransacao.Venda.NumeroNf,
                    () => epharmaTransacao.XmlRetorno));

            if (epharmaTransacao == null
                || !EpharmaHelper.IsRetornoTransacaoAutorizacaoValido(epharmaTransacao))
            {
                return;
            }

            this.ShowMessage("Venda e-Pharma (" + epharmaTransacao.NSUHost + ")");

            if (!EpharmaHelper.EfetuarVenda(epharmaTransacao, out string msgErro))
            {
                throw new InvalidOperationException("e-Pharma:" + NewLine(2) + msgErro);
            }

            if (!EpharmaHelper.GravarCopiasNoFtp(epharmaTransacao, this.ShowMessage, this.ShowToast, out msgErro))
            {
                this.ShowWarning(MethodBase.GetCurrentMethod(),
                    "Venda e-Pharma concluída, porém houve falha." + NewLine(1)
                    + "Favor enviar cópias através do menu e-Pharma." + NewLine(2) + msgErro);
            }
        }

        internal static string GetMsgFalhaVendaEpharma(System.Exception ex) =>
            "Falha ao efetuar transação de venda e-Pharma:" + NewLine(1) + ex.Message;

        /// <summary>
        /// An empty message shows nothing; the text differs for a concluded and a not concluded
        /// sale.
        /// </summary>
        private void ShowWarningFalhaImpressaoCupom(string msg, bool isConcluida)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            if (isConcluida)
            {
                this.ShowWarning(MethodBase.GetCurrentMethod(),
                    "Venda concluída, porém houve falha ao imprimir cupom:" + NewLine(1) + msg);
            }
            else
            {
                this.ShowWarning(MethodBase.GetCurrentMethod(),
                    "Falha ao imprimir cupom de venda:" + NewLine(1) + msg);
            }
        }

        /// <summary>
        /// Prints on a background task; the continuation ignores cancellation and turns a fault, or
        /// an error in the continuation itself, into a warning.
        /// </summary>
        private void ImprimirCupomVendaEmSegundoPlano(bool isConcluida)
        {
            TaskUtils.RunContinueWith(this.ImprimirCupomVenda, (TaskCompletionResult tcs) =>
            {
                try
                {
                    if (tcs.IsCanceled)
                    {
                        return;
                    }

                    if (tcs.IsFaulted)
                    {
                        this.ShowWarningFalhaImpressaoCupom(tcs.Exception.Message, isConcluida);
                    }
                }
                catch (System.Exception ex)
                {
                    this.ShowWarningFalhaImpressaoCupom(ex.Message, isConcluida);
                }
            });
        }

        private void ImprimirCupomVenda()
        {
            PrintEngineHelper.ImprimirCupomVenda(this.Venda, this.ShowToastInfo);
        }

        private void ImprimirCupomVendaConcluida() => this.ImprimirCupomVendaEmSegundoPlano(true);

        private void ImprimirCupomVendaNaoConcluida() => this.ImprimirCupomVendaEmSegundoPlano(false);

        /// <summary>
        /// Generates the call number only once per sale, when the feature is enabled.
        /// </summary>
        private void GerarChamadaSenhaAtendimento()
        {
            if (AppConfig.Venda.IsHabilitaChamadaSenha
                && !this.Venda.ChamadaSenhaAtendimento.HasValue)
            {
                this.ShowMessage("Gerando senha de atendimento no Sistema Gestor");
                VendaHelper.GerarChamadaSenhaAtendimento(this.Venda);
            }
        }

        /// <summary>
        /// Runs only for non-gourmet sales when restaurant mode, printing by the manager system and
        /// fast-food ticket printing are all enabled.
        /// </summary>
        private void EfetuarAtendimentoPedidoFastFood()
        {
            if (AppConfig.Restaurante.IsHabilita
                && AppConfig.Restaurante.IsImpressaoComandaPeloGestor
                && AppConfig.Restaurante.IsImprimirComandaVendaFastFood
                && !VendaBusiness.IsAtendimentoGourmet(this.Venda))
            {
                this.ShowMessage("Verificando/Gerando impressão de comanda no Sistema Gestor");
                AtendimentoMesaHelper.EfetuarAtendimentoPedidoFastFood(this.Venda);
            }
        }

        /// <summary>
        /// Only delivery sales conclude the provider order.
        /// </summary>
        private void ConcluirPedidoDelivery()
        {
            if (VendaBusiness.IsVendaDelivery(this.Venda))
            {
                string provider = DeliveryBusiness.GetProviderDisplayShortName(this.Venda);
                this.ShowMessage("Concluindo Pedido " + provider);
                DeliveryHelper.ConcluirPedido(this.Venda);
            }
        }

        /// <summary>
        /// Moves a Finalizada sale to Concluida, resets both TEF and sale states to the default and
        /// runs the PDV's after-close hook on the UI thread.
        /// </summary>
        private void ConcluirFinalizacaoVenda()
        {
            this.ShowMessage("Concluindo finalização da venda");
            if (this.Venda.Estado == VendaEstadoEnum.Finalizada)
            {
                VendaBusiness.AlterarEstadoVenda(this.Venda, VendaEstadoEnum.Concluida);
            }

            this.EstadoTef = this.EstadoVenda = default(OpenAC.Net.TEF.EstadoVenda);
            this.InvokeIfRequired(panel => panel.PanelPdv.OnDepoisFechaVenda());
        }

        internal static string GetMsgFalhaConcluirFinalizacaoVenda(System.Exception ex) =>
            "Falha ao concluir finalização da venda:" + NewLine(1) + ex.Message;

        /// <summary>
        /// Progress message naming the configured TEF type.
        /// </summary>
        private void ShowMessageConcluindoTef() =>
            this.ShowMessage("Concluindo TEF (" + AppConfig.Tef.Tipo.Description() + ")");
        #endregion
    }
}
