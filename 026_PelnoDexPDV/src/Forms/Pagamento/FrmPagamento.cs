/*
 * A base modal payment dialog for a sale. It keeps the sale total and the open amount, shows them
 * along with the change, and offers validation helpers that derived payment forms call before a
 * payment is accepted. A caller sets FormaPagamento and OnRecalculaSubTotal, then calls
 * EfetuarPagamento. That call fixes the four amount properties, possibly re-priced through
 * payment-method price tables, fills the amount box and shows the dialog. Edits to the box
 * recompute the change. Enter or Confirmar validates the amount, runs the OnConfirmaClick hook and
 * closes with OK. The surcharge and dynamic-price helpers change SubTotal and ValorRestante in
 * place, and RestaurarSubTotalOriginal returns them to the snapshot taken when the dialog opened.
 */
using Veltatec.Base.Utils;
using Veltatec.Business;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.Controls;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using PelnoDex.PDV.Business.BusinessResult;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Cadastros.Promocao;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Resources;
using PelnoDex.PDV.Sistema;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Pagamento
{
    /// <summary>
    /// Derived payment forms add their own controls to pnlPagamentoContent. They must hand their
    /// amount box to ConfigureTxtPagamento before EfetuarPagamento runs, because the change
    /// display, the confirm checks and the initial fill all read txtPagamento.
    /// </summary>
    public class FrmPagamento : FrmDialogConfirm, IFrmPagamento
    {
        /// <summary>
        /// Not created by InitializeComponent; it stays null until ConfigureTxtPagamento assigns a
        /// derived form's box.
        /// </summary>
        private PTextBox txtPagamento;
        /// <summary>
        /// Receives the change computed by MostrarValorDoTroco each time it is recalculated, so
        /// derived forms can react, for example by relabeling LblInfoTroco.
        /// </summary>
        protected Action<decimal> OnMostraValorDoTroco;
        /// <summary>
        /// Optional confirm hook run by BtnConfirmar_Click after the amount checks; leaving
        /// IsConfirmado false keeps the dialog open.
        /// </summary>
        protected Action<ConfirmaEventArgs> OnConfirmaClick;

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel pnlTopo;
        private Label lblSubTotalInfo;
        private Label lblValorRestanteInfo;
        private Label lblSubTotal;
        private Label lblValorRestante;
        private Label lblTrocoInfo;
        private Label lblTroco;
        protected PictureBox imgPagamento;
        protected Panel pnlPagamentoContent;

        /// <summary>
        /// Total of the sale as shown; raised by a payment-method surcharge or shifted by a
        /// dynamic-price recalculation.
        /// </summary>
        protected decimal SubTotal { get; private set; }
        /// <summary>
        /// Amount still open; the change is whatever the typed payment exceeds this by.
        /// </summary>
        protected decimal ValorRestante { get; private set; }
        /// <summary>
        /// Snapshot taken in EfetuarPagamento; RestaurarSubTotalOriginal copies it back into
        /// SubTotal.
        /// </summary>
        protected decimal SubTotalOriginal { get; private set; }
        /// <summary>
        /// Snapshot of the open amount taken in EfetuarPagamento; MostrarAtualizarVoresNaTela
        /// compares the box against it to tell whether the user edited the amount.
        /// </summary>
        protected decimal ValorRestanteOriginal { get; private set; }
        /// <summary>
        /// Surcharge added by AplicarAcrescimoFormaPagamento; reset to zero by
        /// RestaurarSubTotalOriginal.
        /// </summary>
        protected decimal AcrescimoFormaPagamentoValor { get; private set; }
        /// <summary>
        /// Enables the amount box; the single-value EfetuarPagamento overload sets it false so the
        /// full subtotal must be paid.
        /// </summary>
        protected bool IsPermiteAuterarValorRestante { get; private set; }
        /// <summary>
        /// When false, BtnConfirmar_Click refuses any amount above ValorRestante, so change can
        /// only appear when a derived form turns it on.
        /// </summary>
        protected bool IsPermitePagamentoMaiorQueValoreRestante { get; set; }
        protected bool IsPermitePagamentoMenorQueValoreRestante { get; set; }

        /// <summary>
        /// Main window from the global state; used to reapply price tables to the sale.
        /// </summary>
        [Browsable(false)]
        protected FrmMain FrmMain => Global.FrmMain;

        /// <summary>
        /// Sale in progress from the global state; many checks below simply pass when it is null.
        /// </summary>
        [Browsable(false)]
        protected VendaVO Venda => Global.Venda;

        /// <summary>
        /// When set, it fixes the installment count and blocks the payment-method surcharge.
        /// </summary>
        protected AtendimentoFaturamentoTempVO AtendimentoFaturamento { get; set; }
        protected FinanceiroFormaPagamentoVO FormaPagamento { get; set; }
        protected Label LblInfoTroco => lblTrocoInfo;
        internal EfetuaPagamentoBusinessArgs EfetuaPagamentoArgs { get; set; }
        /// <summary>
        /// Set by the caller to recompute the sale subtotal after prices change. When it is not
        /// set, CarregarAplicarPrecoPorFormaPagamento reports no re-pricing and the dynamic-price
        /// path keeps the old totals.
        /// </summary>
        public Func<decimal> OnRecalculaSubTotal { get; set; }

        public FrmPagamento()
        {
            // Controls must exist before InitComponent sets their fonts and colors.
            InitializeComponent();
            InitComponent();
        }

        private void InitComponent()
        {
            // Defaults: amount editable, overpayment refused; EfetuarPagamento later overrides the
            // first flag.
            IsPermiteAuterarValorRestante = true;
            IsPermitePagamentoMaiorQueValoreRestante = false;
            IsPermitePagamentoMenorQueValoreRestante = true;
            pnlTopo.Font = new System.Drawing.Font(this.Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);
            pnlPagamentoContent.Font = new System.Drawing.Font(this.Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);
            lblTroco.ForeColor = System.Drawing.SystemColors.ControlText;

            // Wired here rather than in the designer, so the confirm logic below runs for every
            // derived form.
            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        /// <summary>
        /// The bitmap goes through the UI library's color substitution before display so it matches
        /// the theme.
        /// </summary>
        protected void SetImgPagamento(System.Drawing.Bitmap img) => imgPagamento.Image = (System.Drawing.Image)Veltatec.Win.UI.Utils.ControlUtils.ApplyColorSubstitution(img);

        protected void ConfigureTxtPagamento(PTextBox textBox, Label labelFor) => ConfigureTxtPagamento(textBox, labelFor, true);

        /// <summary>
        /// Both Leave and TextChanged recompute the change, so the label stays right even when text
        /// is set from code. Pass configureKeyDown false when a derived form handles Enter itself.
        /// </summary>
        protected void ConfigureTxtPagamento(PTextBox textBox, Label labelFor, bool configureKeyDown)
        {
            txtPagamento = textBox;
            // Uses the current flag; EfetuarPagamento sets Enabled again once the real flag is
            // known.
            this.txtPagamento.Enabled = this.IsPermiteAuterarValorRestante;
            txtPagamento.Leave += TxtPagamento_TextChanged;
            txtPagamento.TextChanged += TxtPagamento_TextChanged;

            if (configureKeyDown)
                txtPagamento.KeyDown += TxtPagamento_KeyDown;
        }

        protected void TxtPagamento_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter is handled; other keys pass through untouched.
            if (e.KeyCode != Keys.Return) return;
            // Marking the key handled and suppressing it stops the text box from processing Enter
            // further, so only the confirm runs.
            e.Handled = true;
            e.SuppressKeyPress = true;
            // Goes through the same path as a mouse click, including all amount checks.
            BtnConfirmar.PerformClick();
        }

        /// <summary>
        /// Any failure while recomputing the change is shown to the user instead of escaping the
        /// event handler.
        /// </summary>
        protected void TxtPagamento_TextChanged(object sender, EventArgs e)
        {
            try 
            {
                MostrarValorDoTroco();
            } 
            catch (Exception ex) 
            {
                ShowError(ex);
            }
        }

        private void FrmPagamento_Shown(object sender, EventArgs e)
        {
            // Forces an immediate repaint once the dialog is visible.
            this.Update();
        }

        /// <summary>
        /// Refreshes the labels after SubTotal or ValorRestante changed, and carries the new open
        /// amount into the box only if the user had not edited it. Example: the original open
        /// amount is 100 and a surcharge raised it to 105. A box still showing 100 becomes 105,
        /// while a box where the user typed 50 is left alone.
        /// </summary>
        protected void MostrarAtualizarVoresNaTela()
        {
            MostrarValoresNaTela();
            if (this.ValorRestante != this.ValorRestanteOriginal && this.txtPagamento.DecimalValue == this.ValorRestanteOriginal)
                this.txtPagamento.Text = this.ValorRestante.ToString(this.txtPagamento.Culture);
        }

        private void MostrarValoresNaTela()
        {
            // Both amounts are drawn in theme colors, with the open amount in bold as the main
            // figure.
            lblSubTotal.Text = this.SubTotal.FormatCurrency();
            lblSubTotal.ForeColor = this.Tema.FontFeaturedColor;

            lblValorRestante.Text = this.ValorRestante.FormatCurrency();
            lblValorRestante.ForeColor = this.Tema.MainColor;
            lblValorRestante.Font = new System.Drawing.Font(lblValorRestante.Font, System.Drawing.FontStyle.Bold);
        }

        private void MostrarValorDoTroco()
        {
            // Change is the excess of the typed amount over the open amount and never negative.
            // Example: open 80 and typed 100 gives 20, shown bold in the theme color; typed 50
            // gives 0, shown regular.
            decimal d = txtPagamento.DecimalValue;
            decimal valorTroco = d > this.ValorRestante ? d - this.ValorRestante : 0.00M;
            lblTroco.Text = valorTroco.FormatCurrency();
            lblTroco.Font = new System.Drawing.Font(lblTroco.Font, valorTroco > 0.00M ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);
            lblTroco.ForeColor = valorTroco > 0.00M ? this.Tema.MainColor : System.Drawing.SystemColors.ControlText;
            // Restores the caption and cursor in case a derived form changed them through
            // LblInfoTroco or OnMostraValorDoTroco.
            lblTrocoInfo.Text = "Troco:";
            LblInfoTroco.Cursor = Cursors.Default;
            OnMostraValorDoTroco?.Invoke(valorTroco);
        }

        /// <summary>
        /// Fills the installment box by priority. A billing count wins and is locked. With no
        /// payment method the box is cleared. Otherwise a formula yields one installment per
        /// ';'-separated part and is locked. A "max installments" method starts at 1 and stays
        /// editable. Any other method uses its fixed count and is locked.
        /// </summary>
        protected void SetQuantidadeParcelas(PTextBox txtParcelas, FinanceiroFormaPagamentoVO formaPagamento)
        {
            if ((AtendimentoFaturamento?.QuantidadeParcelas ?? 0) > 0)
            {
                txtParcelas.Text = Convert.ToString(AtendimentoFaturamento.QuantidadeParcelas);
                txtParcelas.ReadOnly = true;
            }
            else if (formaPagamento == null)
            {
                txtParcelas.Text = string.Empty;
            }
            else
            {
                // A blank or whitespace formula counts as no formula.
                bool isFormulada = (formaPagamento.Formula ?? string.Empty).Trim().Length > 0;
                if (!isFormulada && formaPagamento.QuantidadeParcelas <= 0) 
                {
                    txtParcelas.Text = string.Empty;
                    // A method with neither a formula nor a positive count cannot be paid in
                    // installments, so the box is cleared and the caller gets the exception.
                    throw new InvalidOperationException($"Forma de pagamento '{formaPagamento.DefaultText}' não contém quantidade de parcelas.");
                }

                string[] formula = isFormulada ? FinanceiroFormaPagamentoBusiness.FormatFormula(formaPagamento).Split(';') : null;
                // Example: a formatted formula with three ';'-separated parts gives 3; with no
                // formula and UsaMaxParcelas set, the box starts at 1.
                int quantidade = (formula?.Length ?? 0) > 0 ? formula.Length : (formaPagamento.UsaMaxParcelas ? 1 : formaPagamento.QuantidadeParcelas);
                txtParcelas.Text = Convert.ToString(quantidade);
                // Only a "max installments" method without a formula lets the operator change the
                // count, which ValidarQuantidadeParcelas then caps.
                txtParcelas.ReadOnly = formula != null || !formaPagamento.UsaMaxParcelas;
            }
        }

        /// <summary>
        /// Only "max installments" methods are checked. An empty box counts as 1 installment, and a
        /// count above the maximum is replaced by the maximum and reselected. Example: with a
        /// maximum of 6, typing 8 shows the warning and sets the box back to 6.
        /// </summary>
        protected void ValidarQuantidadeParcelas(PTextBox txtParcelas, FinanceiroFormaPagamentoVO entity)
        {
            try
            {
                if (entity == null)
                    return;

                if (!entity.UsaMaxParcelas)
                    return;

                // Non-numeric text makes Convert throw, which the catch below turns into an error
                // message.
                int parcelas = string.IsNullOrEmpty(txtParcelas.Text) ? 1 : Convert.ToInt32(txtParcelas.Text);
                if (entity.QuantidadeParcelas >= parcelas)
                    return;

                ShowWarning("ValidarQuantidadeParcelas", $"Número de parcelas excede o máximo de '{entity.QuantidadeParcelas}'.");
                txtParcelas.Text = Convert.ToString(entity.QuantidadeParcelas);
                txtParcelas.Focus();
                txtParcelas.SelectAll();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// The checks run in order, and the first matching rule decides. Change in vouchers needs a
        /// sale in progress. Change as credit is refused for the default consumer client unless
        /// configuration allows it. Cash change needs supervisor authentication. Any other change
        /// method is allowed.
        /// </summary>
        protected bool ValidarPermissaoMeioPagamentoTroco(string meioPagamentoDescricao, ClienteVO cliente, FinanceiroMeioPagamentoVO meioPagamentoTroco, decimal valorPagamento)
        {
            //Venda de Vale não é permitido efetuar troco com vale
            if (meioPagamentoTroco.Vale && Venda == null)
            {
                ShowWarning("ValidarPermissaoMeioPagamentoTroco", "Troco em vale somente para venda."); 
                return false;
            }

            //Se for Cliente Consumidor, não é permitido efetuar troco em crédito
            if (meioPagamentoTroco.Credito && cliente?.Id == PDV.Config.AppConfig.Ambiente.ClienteConsumidorId && !PDV.Config.AppConfig.Venda.IsPermitePagamentoComCreditoClienteConsumidor)
            {
                ShowWarning("ValidarPermissaoMeioPagamentoTroco", "Não é permitido troco em crédito para o cliente consumidor padrão."); 
                return false;
            }

            //Se o meio de pagamento do troco for dinheiro, então o sistema vai pedir confirmação de troco em dinheiro
            if (meioPagamentoTroco.Dinheiro)
            {
                //Valor do Troco
                decimal vlTroco = valorPagamento - this.ValorRestante;

                //Cria o textso para ser mostrado na crítica
                StringBuilder txt = new StringBuilder();
                txt.AppendFormat("Troco em Dinheiro no Pagamento {0}{1}", meioPagamentoDescricao, NewLine(2));
                txt.AppendFormat("Valor Venda: {0}, {1}", this.SubTotal.FormatCurrency(), NewLine(1));
                txt.AppendFormat("Valor Pagamento: {0}, {1}", valorPagamento.FormatCurrency(), NewLine(1));
                txt.AppendFormat("Valor Troco: {0}", vlTroco.FormatCurrency());

                //Retorna a resposta do confirmar o troco em dinheiro
                return FrmAutenticaPessoa.AutenticarSupervisor(this, $"Troco de Venda {meioPagamentoDescricao}", txt.ToString());
            }

            //Permite
            return true;
        }

        /// <summary>
        /// Only the default consumer client is restricted. When the caller allows it, a supervisor
        /// is asked only if a credential is supplied; when the caller does not allow it, the
        /// payment is refused with a warning.
        /// </summary>
        protected bool ValidarPermissaoPagamentoAoClienteConsumidor(string meioPagamentoDescricao, ClienteVO cliente, bool isPermitePagamentoClienteConsumidor, SupervisorCredencialEnum? supervisorCredencial = null)
        {
            //Não é cliente consumidor ???
            if (cliente == null || cliente.Id != PDV.Config.AppConfig.Ambiente.ClienteConsumidorId) 
                return true;

            //Permite pagamento a consumidor ???
            if (isPermitePagamentoClienteConsumidor)
                return supervisorCredencial.HasValue ? FrmAutenticaPessoa.AutenticarSupervisor(this, Title, $"Pagamento {meioPagamentoDescricao} para o Cliente Consumidor padrão.", supervisorCredencial.Value, MessageExtraIcon.Warning, true) : true;  

            //Parametriza, Não deve permitir pagamento a consumidor
            ShowWarning("ValidarPermissaoPagamentoAoClienteConsumidor", $"Pagamento {meioPagamentoDescricao} não permitido para o cliente consumidor padrão.");
            return false;
        }

        /// <summary>
        /// Methods without the supervisor-password flag pass at once; otherwise the supervisor must
        /// authenticate against a summary of the method and amount.
        /// </summary>
        protected bool ValidarPemicaoPagamentoComSenha(FinanceiroFormaPagamentoVO formaPagamento, decimal valorPagamento)
        {
            if (!formaPagamento.RequerSenhaSuper)
                return true;

            string valorPagamentoStr = $"Forma de pagamento: {formaPagamento.Id} ({formaPagamento.DefaultText}){NewLine(1)}Valor Pagamento: {valorPagamento.FormatCurrency()}";
            return FrmAutenticaPessoa.AutenticarSupervisor(this, "Pagamento com Senha", valorPagamentoStr);
        }

        /// <summary>
        /// Shared by the password and biometric checks; the prompt shows the client and the amount.
        /// </summary>
        private bool AutenticarCliente(ClienteVW cliente, decimal valorPagamento)
        {
            string valorPagamentoStr = $"Cliente: {cliente.Id} ({cliente.DefaultText}){NewLine(1)}Valor Pagamento: {valorPagamento.FormatCurrency()}";
            return FrmAutenticaPessoa.AutenticarCliente(this, "Pagamento com Senha", cliente, valorPagamentoStr);
        }

        /// <summary>
        /// Complements ValidarPemicaoClienteComBiometria. With biometrics enabled this check passes
        /// and that one authenticates, so running both asks the client at most once.
        /// </summary>
        protected bool ValidarPemicaoClienteComSenha(ClienteVW cliente, decimal valorPagamento)
        {
            //Senha sera validada atraves da biometria
            if (PDV.Config.AppConfig.Biometria.IsHabilita)
                return true;

            //Cliente sem senha para validar ???
            if (string.IsNullOrEmpty(cliente.Senha))
                return true;

            return AutenticarCliente(cliente, valorPagamento);
        }

        /// <summary>
        /// With biometrics disabled this check passes and the password check does the work. With
        /// biometrics enabled, a client that has a password or biometric record must authenticate.
        /// </summary>
        protected bool ValidarPemicaoClienteComBiometria(ClienteVW cliente, decimal valorPagamento)
        {
            //Deve validar senha ???
            if (!PDV.Config.AppConfig.Biometria.IsHabilita)
                return true;

            //Cliente sem senha ou biometria ???
            if (!ClienteBusiness.ContemSenhaOuBiometria(cliente))
                return true;

            return AutenticarCliente(cliente, valorPagamento);
        }

        /// <summary>
        /// Refused with a warning when the business rule says this client may only buy with an
        /// electronic invoice.
        /// </summary>
        protected bool ValidarPermissaoVendaSomenteNF(ClienteVW cliente)
        {
            if (ClienteBusiness.IsPermiteVenderSomenteNF(cliente))
            {
                ShowWarning("ValidarPermissaoVendaSomenteNF", $"Cliente '{cliente.Id}' ({cliente.DefaultText}) somente NF-e/NFC-e.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// A failed status check always refuses, but the warning is shown only when the helper
        /// supplied a message.
        /// </summary>
        protected bool ValidarSituacaoCliente(ClienteVW cliente, decimal valorPagamento)
        {
            if (ClienteHelper.ChecarSituacao(cliente, valorPagamento, out string mensagem) == false)
            {
                if (!string.IsNullOrEmpty(mensagem))
                    ShowWarning("ValidarSituacaoCliente", mensagem);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the sale's control id only when change is given as a voucher; otherwise null.
        /// </summary>
        protected string FormatVendaValeIdOrigem(FinanceiroMeioPagamentoVO meioPagamentoTroco)
        {
            if (meioPagamentoTroco?.Vale ?? false)
                return VendaHelper.FormatControleId(Venda);

            return null;
        }

        /// <summary>
        /// Passes when there is no sale or no identified consumer, or when the paying client
        /// matches the identification under the business rule. A mismatch needs supervisor approval
        /// showing both clients.
        /// </summary>
        protected bool ValidadaSeClienteIdentificacaoEstaIgualCliente(string meioPagamentoDescricao, ClienteVO cliente)
        {
            if (Venda == null) 
                return true;

            VendaIdentificaConsumidorVO identifica = VendaBusiness.GetConsumidorIdentificado(Venda);
            if (identifica == null)
                return true;

            if (VendaBusiness.ClienteIdentificacaoEstaIgualCliente(identifica, cliente, PDV.Config.AppConfig.Ambiente.ClienteConsumidorId))
                return true;

            //Cria o textso para ser mostrado na critica
            StringBuilder txt = new StringBuilder();
            txt.AppendFormat("Pagamento {0} para Cliente diferetente da identificação{1}", meioPagamentoDescricao, NewLine(2));
            txt.AppendFormat("Cliente Pagamento: {0} ({1}){2}", cliente.Id, cliente.DefaultText, NewLine(1));
            txt.AppendFormat("Cliente Identificação: {0} ({1})", identifica.ClienteId, identifica.DefaultText);
            return FrmAutenticaPessoa.AutenticarSupervisor(this, Title, txt.ToString(), MessageExtraIcon.Warning, true);
        }

        /// <summary>
        /// Passes when there is no sale or price tables are disabled. Otherwise, if any item is
        /// bound to a payment-method price table, the items must fit this method and none may sell
        /// below its table price. Either failure warns and refuses.
        /// </summary>
        protected bool ValidarVendaItemComTabelaPrecoFormaPagamento(FinanceiroFormaPagamentoVO formaPagamento)
        {
            bool res;
            if (Venda == null) res = true;
            else if (!AppConfig.Venda.IsHabilitaTabelaPreco) res = true;
            else
            {
                try
                {
                    // The wait cursor covers the database lookups; the finally block restores it
                    // even if a lookup throws.
                    Cursor = Cursors.WaitCursor;
                    TabelaPrecoVO tabelaPreco = null;
                    FinanceiroFormaPagamentoVO formaPagamentoPref = null;
                    if (VendaBusiness.ContemAlgumaVendaItemComTabelaPrecoFormaPagamento(Venda, formaPagamento, out tabelaPreco, out formaPagamentoPref))
                    {
                        IList<VendaItemComTabelaPrecoFormaPagamentoResult> result = null;
                        if (!VendaBusiness.ContemVendaItemComTabelaPrecoFormaPagamento(Venda, formaPagamento, out result))
                        {
                            // Items are bound to a table, but not one this method accepts, so the
                            // message names the bound table and its preferred method.
                            MsgTabelasPrecos(tabelaPreco.Id, tabelaPreco.Descricao, Convert.ToDouble(formaPagamentoPref.Id), formaPagamentoPref.Descricao, formaPagamento);
                            res = false;
                        }
                        else
                        {
                            // The first item priced below its table price is enough to refuse; the
                            // message names that item's table and method.
                            var itemTabelaPrecoresultDif = result.FirstOrDefault(x => x.PrecoVenda < x.PrecoTabela);
                            if (itemTabelaPrecoresultDif != null)
                            {
                                MsgTabelasPrecos(itemTabelaPrecoresultDif.TabelaPrecoId, itemTabelaPrecoresultDif.TabelaPrecoDescricao, itemTabelaPrecoresultDif.FormaPagamentoId, itemTabelaPrecoresultDif.FormaPagamentoDescricao, formaPagamento);
                                res = false;
                            }
                            else
                            {
                                res = true;
                            }
                        }
                    }
                    else
                    {
                        res = true;
                    }
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }

            return res;
        }

        /// <summary>
        /// Returns whether the method may be used and whether the totals were recalculated. Each
        /// check, wholesale and then promotional, refuses when a payment already exists or the sale
        /// has a discount or addition; otherwise the operator confirms the higher value. Nothing is
        /// changed until every confirmation is given, so declining the second leaves the sale
        /// untouched.
        /// </summary>
        protected (bool IsPermite, bool IsRecalculado) ValidarPermissaoDescontoDinamicoOuPrecoPromocional(FinanceiroFormaPagamentoVO formaPagamento)
        {
            if (Venda == null) 
                return (true, false);

            bool isRecalculado = false;
            try
            {
                this.Cursor = Cursors.WaitCursor;

                //Variáveis de controle que indicam se a venda tem algum resgistro gerado
                bool contemPagamento, contemAtacado, contemPromocional;
                decimal valorAtacado = 0.00M, valorPromocional = 0.00M;
                // All three lookups share one entity manager, which is disposed before any message
                // is shown.
                using (var eM = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
                {
                    contemPagamento = VendaBusiness.ContemVendaPagamento(eM, Venda);
                    contemAtacado = VendaBusiness.ContemDescontoPrecoAtacado(eM, Venda, out valorAtacado);
                    contemPromocional = VendaBusiness.ContemVendaItemComPrecoPromocional(eM, Venda, out valorPromocional);
                }

                bool contemDescAtacadoNaoPermitido = false;
                bool contemPrecoPromocionalNaoPermitido = false;
                bool ehContemDescOuAcre = VendaContemDescontoOuAcrescimo();

                //Tratando atacado
                if (contemAtacado && !formaPagamento.PermitePrecoAtacado)
                {
                    if (contemPagamento)
                    {
                        MsgTemDescOuAcreComPreco("dinâmica de preço de atacado", formaPagamento);
                        return (false, isRecalculado);
                    }

                    if (ehContemDescOuAcre)
                    {
                        MsgDescontosAcrescimos("dinâmica de preço de atacado", formaPagamento);
                        return (false, isRecalculado);
                    }

                    // The prompt previews the total as SubTotal plus the wholesale amount returned
                    // by the lookup.
                    decimal novoValorVenda = this.SubTotal + valorAtacado;
                    var isOk = Msg_RecalculoPrecoForaPagamento("dinâmica de preço de atacado", novoValorVenda, formaPagamento);
                    if (!isOk)
                        return (false, isRecalculado);

                    contemDescAtacadoNaoPermitido = true;
                }

                //Tratando preço promocional
                IList<PromocaoProdutoPlanoNaoPermitidoResult> listProdutoNaoPermitidoPorFormaPag = null;
                // Promotional prices only matter when the promotion rules exclude some sold
                // products for this payment method; that list names the products to re-price.
                if (contemPromocional && PromocaoBusiness.ComtemProdutoNaoPermitidoPorFormaPagamento(Venda, formaPagamento, out listProdutoNaoPermitidoPorFormaPag))
                {
                    if (contemPagamento)
                    {
                        MsgTemDescOuAcreComPreco("preço promocional", formaPagamento);
                        return (false, isRecalculado);
                    }

                    if (ehContemDescOuAcre)
                    {
                        MsgDescontosAcrescimos("preço promocional", formaPagamento);
                        return (false, isRecalculado);
                    }

                    decimal novoValorVenda = this.SubTotal + valorPromocional;
                    var isOk = Msg_RecalculoPrecoForaPagamento("preço promocional", novoValorVenda, formaPagamento);
                    if (!isOk)
                        return (false, isRecalculado);

                    contemPrecoPromocionalNaoPermitido = true;
                }

                //Variável local de controle
                bool isParaRecalcularPrecoVenda = contemDescAtacadoNaoPermitido | contemPrecoPromocionalNaoPermitido;

                //Zerar o desconto de atacado
                if (contemDescAtacadoNaoPermitido)
                {
                    //Setando valor zero onde a venda contém desconto de atacado
                    VendaBusiness.ZerarDescontoPrecoAtacado(Venda);
                }

                //Setando preço normal onde a venda contém promocional
                if (contemPrecoPromocionalNaoPermitido)
                {
                    // Each product id is sent once; a null list becomes an empty array.
                    var pCodigos = listProdutoNaoPermitidoPorFormaPag != null ? listProdutoNaoPermitidoPorFormaPag.Select(x => x.ProdutoId).Distinct().ToArray() : new double[] { };

                    //Setando os preços não promocionais 
                    VendaBusiness.RecalcularPrecoNaoPromocial(Venda, pCodigos);
                }

                //Recalcula o preço de venda
                if (isParaRecalcularPrecoVenda)
                {
                    // Without OnRecalculaSubTotal the item prices are still reset, but the totals
                    // and the returned flag are left unchanged.
                    var subTotalRecalc = OnRecalculaSubTotal?.Invoke();
                    if (subTotalRecalc.HasValue)
                    {
                        isRecalculado = true;

                        // Shifting both values by the same difference keeps the already paid part
                        // fixed. Example: SubTotal 90, ValorRestante 60, recalculated 100 gives a
                        // difference of 10, so the values become 100 and 70.
                        decimal diff = subTotalRecalc.Value - this.SubTotal;
                        this.SubTotal = (this.SubTotal + diff).Round(2);
                        this.ValorRestante = (this.ValorRestante + diff).Round(2);
                    }
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

            return (true, isRecalculado);
        }

        private void MsgTabelasPrecos(double pTabelaPrecoId, string pTabelaPrecoDescricao, double pFormaPagamentoId, string pFormaPagamentoDescricao, FinanceiroFormaPagamentoVO formaPagamento)
        {
            // The helper builds the table-and-method text; this adds which method refused it.
            string msgTabPreco = VendaHelper.GetMsgVendaComTabelaPrecoExclusivaParaFormaPagamento(pTabelaPrecoId, pTabelaPrecoDescricao, pFormaPagamentoId, pFormaPagamentoDescricao);
            var sb = new StringBuilder();
            sb.AppendFormat("{0}{1}", msgTabPreco, NewLine(2));
            sb.AppendFormat("Forma de pagamento '{0}' não permite esta operação.", formaPagamento.DefaultText);
            ShowWarning("ValidarVendaItemComTabelaPrecoFormaPagamento", sb.ToString());
        }

        /// <summary>
        /// Explains that a sale discount or addition blocks the re-pricing, and shows the discount
        /// when present, otherwise the addition.
        /// </summary>
        private void MsgDescontosAcrescimos(string operacao, FinanceiroFormaPagamentoVO formaPagamento)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("Venda contém {0}, porém a mesma também contém {1}.{2}", GetDescontoOuAcrescimoTexto(), operacao, NewLine(2));
            if (Venda.DescontoValor > 0.00M)
                sb.AppendFormat("*** Desconto: {0}{1}", Venda.DescontoValor.FormatCurrency(), NewLine(2));
            else if (Venda.AcrescimoValor > 0.00M)
                sb.AppendFormat("*** Acréscimo: {0}{1}", Venda.AcrescimoValor.FormatCurrency(), NewLine(2));

            sb.AppendFormat("Forma de pagamento '{0}' não permite esta operação.", formaPagamento.DefaultText);
            ShowWarning("ValidarPermissaoDescontoDinamicoOuPrecoPromocional", sb.ToString());
        }

        /// <summary>
        /// Used when re-pricing is blocked because the sale already has a payment.
        /// </summary>
        private void MsgTemDescOuAcreComPreco(string operacao, FinanceiroFormaPagamentoVO formaPagamento)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("Venda contém item(s) com {0}, porém a mesma também contém pagamento efetuado.{1}", operacao, NewLine(2));
            sb.AppendFormat("Forma de pagamento '{0}' não permite esta operação.", formaPagamento.DefaultText);
            ShowWarning("ValidarPermissaoDescontoDinamicoOuPrecoPromocional", sb.ToString());
        }

        /// <summary>
        /// Asks the operator to accept the re-priced total; only Yes returns true.
        /// </summary>
        private bool Msg_RecalculoPrecoForaPagamento(string operacao, decimal novoValor, FinanceiroFormaPagamentoVO formaPagamento)
        {
            var msg = new StringBuilder();
            msg.AppendFormat("Forma de pagamento '{0}' não permite item(s) com {1}.{2}", formaPagamento.DefaultText, operacao, NewLine(2));
            msg.AppendFormat("O(s) mesmo(s) será(ão) recalculado(s) com seu(s) respectivo(s) preço(s) de venda.{0}", NewLine(2));
            msg.AppendFormat("Valor Atual da Venda: {0}{1}", this.SubTotal.FormatCurrency(), NewLine(1));
            msg.AppendFormat("Novo Valor da Venda: {0}{1}", novoValor.FormatCurrency(), NewLine(2));
            msg.Append("Deseja continuar?");

            DialogResult res = PMessageBox.Show(this, msg.ToString(), "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            return res == DialogResult.Yes;
        }

        /// <summary>
        /// Any discount above zero gives "desconto"; otherwise, including a null sale, the text is
        /// "acréscimo".
        /// </summary>
        private string GetDescontoOuAcrescimoTexto() => Venda?.DescontoValor > 0.00M ? "desconto" : "acréscimo";

        /// <summary>
        /// Message prefix naming the method and its surcharge percentage, reused by every branch of
        /// AplicarAcrescimoFormaPagamento.
        /// </summary>
        private static string MsgAcrescimoFormaPagamento(FinanceiroFormaPagamentoVO formaPagamento) => $"Forma de pagamento '{formaPagamento.DefaultText}' contém acréscimo de {formaPagamento.AcrescimoPercentual.FormatDoubleOrLong()}%";

        /// <summary>
        /// Return false means no surcharge applies: no method, no sale, a billing record, or a zero
        /// percentage. (true,false) means a surcharge exists but was blocked or declined.
        /// (true,true) means it was applied now, or an earlier payment already carried one and the
        /// totals are kept.
        /// </summary>
        protected (bool Return, bool IsConfirmed) AplicarAcrescimoFormaPagamento(FinanceiroFormaPagamentoVO formaPagamento)
        {
            if (formaPagamento == null)
                return (false, false);

            if (this.Venda == null)
                return (false, false);

            if (this.AtendimentoFaturamento != null)
                return (false, false);

            //Aplica percentual de acréscimo da Forma Pagamento
            if (formaPagamento.AcrescimoPercentual == decimal.Zero)
                return (false, false);

            //Validando se a venda contém promoção Scanntech
            if (AppConfig.Scanntech.IsHabilita && VendaBusiness.ContemDescontoPromocaoScanntech(this.Venda))
            {
                ShowWarning("AplicarAcrescimoFormaPagamento", PromocaoHelper.GetVendaComPromocaoScanntechNaoPermiteSubtotalizarMsg());
                return (true, false);
            }

            string txtIni;
            StringBuilder txt;
            // A sale-level discount or addition rules out the surcharge; the warning shows
            // whichever value is set.
            if (VendaContemDescontoOuAcrescimo())
            {
                //Cria o textso para ser mostrado na crítica
                txtIni = string.Concat(MsgAcrescimoFormaPagamento(formaPagamento), ", porém a venda contém " + GetDescontoOuAcrescimoTexto() + ".", NewLine(2));
                txt = new StringBuilder(txtIni);
                if (this.Venda.DescontoValor > 0.00M)
                    txt.AppendFormat("*** Desconto: {0}{1}", this.Venda.DescontoValor.FormatCurrency(), NewLine(2));
                else if (this.Venda.AcrescimoValor > 0.00M)
                    txt.AppendFormat("*** Acréscimo: {0}{1}", this.Venda.AcrescimoValor.FormatCurrency(), NewLine(2));
                txt.Append("Operação não é permitida.");


                ShowWarning("AplicarAcrescimoFormaPagamento", txt.ToString());


                return (true, false);
            }

            //Validando se já foi acrescentado uma mesma forma de pagamento
            decimal vlAcrescimo;
            // An existing payment surcharge on the sale means one was already added. The payments
            // are loaded with just the method id, description and percentage to name the first
            // method that carries a surcharge, and the totals stay as they are.
            if (this.Venda.AcrescimoPagamentoValor > 0.00M)
            {
                VendaPagamentoVO vendaPagamento = new VendaPagamentoVO();
                IList<VendaPagamentoVO> pagamentos = VendaBusiness.GetVendaPagamentoCollection(
                   Venda,
                   ExpressionList.New<VendaPagamentoVO>(
                       () => vendaPagamento.FormaPagamento.Id,
                       () => vendaPagamento.FormaPagamento.Descricao,
                       () => vendaPagamento.FormaPagamento.AcrescimoPercentual)
               );
                FinanceiroFormaPagamentoVO formaPagamentoAcrescimo = pagamentos.FirstOrDefault(p => p.FormaPagamento.AcrescimoPercentual > 0.00M)?.FormaPagamento;

                //Cria o textso para ser mostrado na crítica
                txtIni = MsgAcrescimoFormaPagamento(formaPagamento) + ", porém a venda contém pagamento efetuado com essa mesma operação." + NewLine(2);
                txt = new StringBuilder(txtIni);

                if (formaPagamentoAcrescimo != null)
                    txt.AppendFormat("Forma de Pagamento: {0} ({1}).{2}", formaPagamentoAcrescimo.Id, formaPagamentoAcrescimo.DefaultText, NewLine(2));

                txt.AppendFormat("Valor da Venda ({0}) será mantido.", this.SubTotal.FormatCurrency());

                ShowWarning("AplicarAcrescimoFormaPagamento", txt.ToString());

                return (true, true);
            }

            //Calcula o valor do acréscimo
            vlAcrescimo = ValorRestante.GetRealValue(formaPagamento.AcrescimoPercentual);

            //Criando o texto que será mostrado na tela
            txtIni = MsgAcrescimoFormaPagamento(formaPagamento) + "." + NewLine(2);
            txt = new StringBuilder(txtIni);
            txt.AppendFormat("Valor Atual da Venda: {0}{1}", SubTotal.FormatCurrency(), NewLine(1));
            txt.AppendFormat("Valor Restante: {0}{1}", ValorRestante.FormatCurrency(), NewLine(1));
            txt.AppendFormat("Valor do Acréscimo: {0}{1}", vlAcrescimo.FormatCurrency(), NewLine(1));
            txt.AppendFormat("Novo Valor da Venda: {0}{1}", (ValorRestante + vlAcrescimo).FormatCurrency(), NewLine(2));
            txt.Append("Deseja continuar?");

            DialogResult res = Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(this, txt.ToString(), "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (res != DialogResult.Yes)
                return (true, false);

            // Kept so RestaurarSubTotalOriginal can clear it; both totals rise by the same amount,
            // rounded to 2 decimals.
            AcrescimoFormaPagamentoValor = vlAcrescimo;
            SubTotal = (SubTotal + vlAcrescimo).Round(2);
            ValorRestante = (ValorRestante + vlAcrescimo).Round(2);
            return (true, true);
        }

        /// <summary>
        /// Returns true and warns when the helper finds items sold under a client price table that
        /// conflicts with this client.
        /// </summary>
        protected bool ContemItemVendidoComTabalePrecoPorCliente(ClienteVO cliente)
        {
            string msg;
            var retorno = VendaHelper.ContemItemVendidoComTabalePrecoPorCliente(this.Venda, cliente, out msg);
            if (retorno)
                ShowWarning("ContemItemVendidoComTabalePrecoPorCliente", msg);

            return retorno;
        }

        /// <summary>
        /// True when the sale has any discount or addition above zero; false when there is no sale.
        /// </summary>
        private bool VendaContemDescontoOuAcrescimo()
        {
            if (Venda == null)
                return false;

            return Venda.DescontoValor > 0.00M || Venda.AcrescimoValor > 0.00M;
        }

        /// <summary>
        /// Draws a separator line under the header panel.
        /// </summary>
        private void PnlTopo_Paint(object sender, PaintEventArgs e) => ((Control)sender).DrawBottonLine(e.Graphics);

        /// <summary>
        /// Rejects amounts that are zero, negative or above 999999.99 after rounding to 2 decimals.
        /// Amounts above the open value are refused unless overpayment is allowed, and the box is
        /// reset to the open value. Example: open 50 and typed 60 with the flag off warns and puts
        /// 50 back. Then the hook may veto, and the dialog closes with OK.
        /// </summary>
        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // NumericValue is a double, hence the double limit check.
                double vlrPagamento = this.txtPagamento.NumericValue.Round(2);
                if (vlrPagamento <= 0 || vlrPagamento > 999999.99)
                {
                    this.txtPagamento.Focus();
                    ShowWarning("BtnConfirmar_Click", "Valor '" + this.txtPagamento.Text + "' inválido.");
                    return;
                }

                if (this.txtPagamento.DecimalValue > this.ValorRestante && !this.IsPermitePagamentoMaiorQueValoreRestante)
                {
                    ShowWarning("BtnConfirmar_Click", "Não é permitido efetuar pagamento com valor acima do valor em aberto.");
                    this.txtPagamento.Text = this.ValorRestante.ToString(this.txtPagamento.Culture);
                    this.txtPagamento.Focus();
                    this.txtPagamento.SelectAll();
                    return;
                }

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    // With no hook set, a valid amount closes the dialog straight away.
                    if (OnConfirmaClick != null)
                        {
                        ConfirmaEventArgs eventArgs = new ConfirmaEventArgs();
                        OnConfirmaClick.Invoke(eventArgs);
                        if (!eventArgs.IsConfirmado)
                            return;
                        }
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }

                // OK is what makes EfetuarPagamento return true.
                base.DialogResult = DialogResult.OK;
                base.Close();
            }
            catch (Exception ex)
            {
                // Any failure, including one from the hook, goes to the form's exception handling
                // and the dialog stays open.
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Open amount equals the subtotal and the amount box is disabled, so the whole total is
        /// paid at once.
        /// </summary>
        public bool EfetuarPagamento(IWin32Window owner, decimal subTotal, out EfetuaPagamentoBusinessArgs args) => EfetuarPagamento(owner, subTotal, subTotal, false, out args);
        /// <summary>
        /// A separate open amount is given and the operator may change the payment amount.
        /// </summary>
        public bool EfetuarPagamento(IWin32Window owner, decimal subTotal, decimal valorRestante, out EfetuaPagamentoBusinessArgs args) => EfetuarPagamento(owner, subTotal, valorRestante, true, out args);
        /// <summary>
        /// The args object is created before the dialog is shown and stored on the form, so derived
        /// forms fill it while confirming and the caller reads the same instance through the out
        /// parameter.
        /// </summary>
        private bool EfetuarPagamento(IWin32Window owner, decimal subTotal, decimal valorRestante, bool isPermiteAuterarValorRestante, out EfetuaPagamentoBusinessArgs args)
        {
            this.EfetuaPagamentoArgs = args = new EfetuaPagamentoBusinessArgs();

            this.IsPermiteAuterarValorRestante = isPermiteAuterarValorRestante;

            //Inicio carregando os texbox do valor de pagamento
            decimal value;
            // When price tables for FormaPagamento re-price the sale, the recalculated subtotal
            // replaces both given values, and the open amount becomes the full new total.
            if (CarregarAplicarPrecoPorFormaPagamento(this.FormaPagamento, out value))
            {
                SubTotalOriginal = value;
                SubTotal = value;
                ValorRestanteOriginal = value;
                ValorRestante = value;
            }
            else
            {
                SubTotalOriginal = subTotal;
                SubTotal = subTotal;
                ValorRestanteOriginal = valorRestante;
                ValorRestante = valorRestante;
            }

            // Formats with the box's own culture so its numeric parsing reads the value back
            // correctly.
            this.txtPagamento.Text = this.ValorRestante.ToString(this.txtPagamento.Culture);
            this.txtPagamento.Enabled = IsPermiteAuterarValorRestante;

            this.MostrarValoresNaTela();
            // Blocks until the dialog closes; true only after a successful confirm.
            return base.ShowDialog(owner) == DialogResult.OK;
        }

        /// <summary>
        /// Undoes a surcharge or recalculation by restoring the values captured when the dialog
        /// opened.
        /// </summary>
        protected void RestaurarSubTotalOriginal()
        {
            AcrescimoFormaPagamentoValor = 0.00M;
            SubTotal = SubTotalOriginal;
            ValorRestante = ValorRestanteOriginal;
        }

        /// <summary>
        /// True when the payment comes from a billing record, which locks installments and skips
        /// the surcharge.
        /// </summary>
        protected bool ContemFaturamento() => AtendimentoFaturamento != null;

        /// <summary>
        /// Carrier for derived forms: an updated entity, a result value, a success flag and a
        /// message.
        /// </summary>
        protected class AtualizaEntityResult<TEntity, TResult>
        {
            public TEntity Entity { get; set; }
            public TResult Result { get; set; }
            public bool IsOk { get; set; }
            public string Mensagem { get; set; }
        }

        /// <summary>
        /// Falls back to the environment's default price table alone.
        /// </summary>
        private bool AplicarTabelaPrecoPadrao() => AplicarTabelasPrecos(new TabelaPrecoVO[] { AppConfig.Ambiente.TabelaPreco });

        /// <summary>
        /// Reapplies the tables through the main window and reports whether any price changed.
        /// </summary>
        private bool AplicarTabelasPrecos(IList<TabelaPrecoVO> pTabelasPrecos)
        {
            FrmMain.AplicarTabelasPrecos(this.Venda, pTabelasPrecos, out bool isAlterado);
            return isAlterado;
        }

        /// <summary>
        /// Re-prices the sale for a payment method. Tables tied to the method are applied. With
        /// none, the default table is restored only if some item is still bound to a method table.
        /// True only when prices changed and the recalculated subtotal is above zero.
        /// </summary>
        protected bool CarregarAplicarPrecoPorFormaPagamento(FinanceiroFormaPagamentoVO formaPagamento, out decimal subTotal)
        {
            subTotal = default;

            if (this.Venda == null || formaPagamento == null) 
                return false;

            if (!AppConfig.Venda.IsHabilitaTabelaPreco) 
                return false;

            var tabelaPrecoCol = VendaHelper.GetTabelasPrecosPorFormaPagamento(this.Venda, formaPagamento);
            if (tabelaPrecoCol.Count == 0)
            {
                if (VendaBusiness.ContemAlgumaVendaItemComTabelaPrecoFormaPagamento(this.Venda))
                {
                    if (!AplicarTabelaPrecoPadrao())
                        return false;
                }
                else
                    return false;
            }
            else
            {
                if (!AplicarTabelasPrecos(tabelaPrecoCol))
                    return false;
            }

            // A missing OnRecalculaSubTotal yields 0, which reports false even though prices were
            // reapplied.
            subTotal = OnRecalculaSubTotal?.Invoke() ?? 0.00M;
            return subTotal > 0.00M;
        }

        /// <summary>
        /// The search box stays editable only while it holds no entity.
        /// </summary>
        protected void DesabilitarSearchBox(SearchBox searchBox) => searchBox.Enabled = searchBox.Entity == null;

        /// <summary>
        /// Loading an entity locks the box so the preset value cannot be changed.
        /// </summary>
        protected void CarregarDesabilitarSearchBox(SearchBox searchBox, PdvEntity entity)
        {
            searchBox.LoadEntity(entity);
            DesabilitarSearchBox(searchBox);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer components before the base form's own cleanup.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Header layout: a 3-column, 4-row table with the image spanning all rows. Total and open
        /// amount sit in rows 0 and 1 and the change in row 3, leaving row 2 as a gap. Derived
        /// content fills pnlPagamentoContent below the header.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlTopo = new System.Windows.Forms.TableLayoutPanel();
            this.imgPagamento = new System.Windows.Forms.PictureBox();
            this.lblSubTotalInfo = new System.Windows.Forms.Label();
            this.lblValorRestanteInfo = new System.Windows.Forms.Label();
            this.lblSubTotal = new System.Windows.Forms.Label();
            this.lblValorRestante = new System.Windows.Forms.Label();
            this.lblTrocoInfo = new System.Windows.Forms.Label();
            this.lblTroco = new System.Windows.Forms.Label();
            this.pnlPagamentoContent = new System.Windows.Forms.Panel();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlTopo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgPagamento)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(494, 354);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(494, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlPagamentoContent);
            this.pnlContent.Controls.Add(this.pnlTopo);
            this.pnlContent.Size = new System.Drawing.Size(494, 266);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 298);
            this.bottomBar.Size = new System.Drawing.Size(494, 56);
            // 
            // pnlTopo
            // 
            this.pnlTopo.AutoSize = true;
            this.pnlTopo.ColumnCount = 3;
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTopo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlTopo.Controls.Add(this.imgPagamento, 0, 0);
            this.pnlTopo.Controls.Add(this.lblSubTotalInfo, 1, 0);
            this.pnlTopo.Controls.Add(this.lblValorRestanteInfo, 1, 1);
            this.pnlTopo.Controls.Add(this.lblSubTotal, 2, 0);
            this.pnlTopo.Controls.Add(this.lblValorRestante, 2, 1);
            this.pnlTopo.Controls.Add(this.lblTrocoInfo, 1, 3);
            this.pnlTopo.Controls.Add(this.lblTroco, 2, 3);
            this.pnlTopo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTopo.Location = new System.Drawing.Point(10, 10);
            this.pnlTopo.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTopo.Name = "pnlTopo";
            this.pnlTopo.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlTopo.RowCount = 4;
            this.pnlTopo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTopo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTopo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTopo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlTopo.Size = new System.Drawing.Size(474, 91);
            this.pnlTopo.TabIndex = 0;
            this.pnlTopo.Paint += new System.Windows.Forms.PaintEventHandler(this.PnlTopo_Paint);
            // 
            // imgPagamento
            // 
            this.imgPagamento.Location = new System.Drawing.Point(1, 1);
            this.imgPagamento.Margin = new System.Windows.Forms.Padding(1, 1, 0, 0);
            this.imgPagamento.Name = "imgPagamento";
            this.pnlTopo.SetRowSpan(this.imgPagamento, 4);
            this.imgPagamento.Size = new System.Drawing.Size(80, 80);
            this.imgPagamento.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgPagamento.TabIndex = 0;
            this.imgPagamento.TabStop = false;
            // 
            // lblSubTotalInfo
            // 
            this.lblSubTotalInfo.AutoSize = true;
            this.lblSubTotalInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSubTotalInfo.Location = new System.Drawing.Point(84, 0);
            this.lblSubTotalInfo.Name = "lblSubTotalInfo";
            this.lblSubTotalInfo.Size = new System.Drawing.Size(351, 18);
            this.lblSubTotalInfo.TabIndex = 0;
            this.lblSubTotalInfo.Text = "Valor Total:";
            this.lblSubTotalInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblValorRestanteInfo
            // 
            this.lblValorRestanteInfo.AutoSize = true;
            this.lblValorRestanteInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorRestanteInfo.Location = new System.Drawing.Point(84, 18);
            this.lblValorRestanteInfo.Name = "lblValorRestanteInfo";
            this.lblValorRestanteInfo.Size = new System.Drawing.Size(351, 18);
            this.lblValorRestanteInfo.TabIndex = 1;
            this.lblValorRestanteInfo.Text = "Valor em Aberto:";
            this.lblValorRestanteInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblSubTotal
            // 
            this.lblSubTotal.AutoSize = true;
            this.lblSubTotal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSubTotal.Location = new System.Drawing.Point(441, 0);
            this.lblSubTotal.Margin = new System.Windows.Forms.Padding(3, 0, 1, 0);
            this.lblSubTotal.Name = "lblSubTotal";
            this.lblSubTotal.Size = new System.Drawing.Size(32, 18);
            this.lblSubTotal.TabIndex = 3;
            this.lblSubTotal.Text = "0,00";
            this.lblSubTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblValorRestante
            // 
            this.lblValorRestante.AutoSize = true;
            this.lblValorRestante.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorRestante.Location = new System.Drawing.Point(441, 18);
            this.lblValorRestante.Margin = new System.Windows.Forms.Padding(3, 0, 1, 0);
            this.lblValorRestante.Name = "lblValorRestante";
            this.lblValorRestante.Size = new System.Drawing.Size(32, 18);
            this.lblValorRestante.TabIndex = 4;
            this.lblValorRestante.Text = "0,00";
            this.lblValorRestante.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTrocoInfo
            // 
            this.lblTrocoInfo.AutoSize = true;
            this.lblTrocoInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTrocoInfo.Location = new System.Drawing.Point(84, 63);
            this.lblTrocoInfo.Name = "lblTrocoInfo";
            this.lblTrocoInfo.Size = new System.Drawing.Size(351, 18);
            this.lblTrocoInfo.TabIndex = 2;
            this.lblTrocoInfo.Text = "Troco:";
            this.lblTrocoInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTroco
            // 
            this.lblTroco.AutoSize = true;
            this.lblTroco.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTroco.Location = new System.Drawing.Point(441, 63);
            this.lblTroco.Margin = new System.Windows.Forms.Padding(3, 0, 1, 0);
            this.lblTroco.Name = "lblTroco";
            this.lblTroco.Size = new System.Drawing.Size(32, 18);
            this.lblTroco.TabIndex = 5;
            this.lblTroco.Text = "0,00";
            this.lblTroco.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlPagamentoContent
            // 
            this.pnlPagamentoContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPagamentoContent.Location = new System.Drawing.Point(10, 101);
            this.pnlPagamentoContent.Margin = new System.Windows.Forms.Padding(0);
            this.pnlPagamentoContent.Name = "pnlPagamentoContent";
            this.pnlPagamentoContent.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.pnlPagamentoContent.Size = new System.Drawing.Size(474, 155);
            this.pnlPagamentoContent.TabIndex = 3;
            // 
            // FrmPagamento
            // 
            this.ClientSize = new System.Drawing.Size(496, 356);
            this.Name = "FrmPagamento";
            this.Shown += new System.EventHandler(this.FrmPagamento_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlTopo.ResumeLayout(false);
            this.pnlTopo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgPagamento)).EndInit();
            this.ResumeLayout(false);
        }

    /// <summary>
    /// Passed to OnConfirmaClick; the handler sets IsConfirmado to let the dialog close.
    /// </summary>
    protected class ConfirmaEventArgs : EventArgs
    {
        /// <summary>
        /// Defaults to false, so a hook that never sets it keeps the dialog open.
        /// </summary>
        public bool IsConfirmado { get; set; }
    }
}
}
