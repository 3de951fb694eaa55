/*
 * Lets the operator record a payment by bank deposit: they pick a bank account through a search
 * box and type an amount, and on confirm the inherited EfetuaPagamentoArgs is filled in. The
 * constructor runs the designer setup and then InitComponent, which wires the search box, hands
 * the amount field to the base form and registers the confirm handler. When the form is first
 * shown, the account from GetContaBancariaSeForUnica is preloaded.
 */
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Forms.Consultas.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Enums;
using System;
using System.Windows.Forms;
using PelnoDex.PDV.Properties;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public partial class FrmPagamentoDeposito : FrmPagamento
    {
        #region Construtores
        public FrmPagamentoDeposito()
        {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// The chained constructor finishes all setup first. A null payment method stored here
        /// makes confirm fall back to the default deposit method.
        /// </summary>
        public FrmPagamentoDeposito(FinanceiroFormaPagamentoVO formaPagamento)
            : this()
        {
            FormaPagamento = formaPagamento;
        }
        #endregion

        #region Init
        private void InitComponent()
        {
            this.Title = "Pagamento com Depóstio Bancário";

            // Propriedades default do Pagamento
            this.IsPermitePagamentoMaiorQueValoreRestante = false;

            this.SetImgPagamento(Properties.Resources.ImgPagDeposito);
            ControlUtils.SetAutoSizeModelWhithAllParents(this.pnlLayout, AutoSizeMode.GrowAndShrink);

            // Configurações do SearchBox
            this.txtContaBancaria.EntityType = typeof(FinanceiroContaBancariaVO);
            // The description box is disabled in the designer, so it only displays what the search
            // box loads.
            this.txtContaBancaria.DefaultTextControl = this.txtContaBancariaDescricao;
            this.txtContaBancaria.FormSearchType = typeof(FrmFinanceiroContaBancaria);

            this.ConfigureTxtPagamento(this.txtValor, this.lblValorPagamento);

            // The base form calls this handler on confirm, and the payment is accepted only if the
            // handler sets e.IsConfirmado to true.
            this.OnConfirmaClick = this.BtnConfirmar_Click;
            this.ActiveControl = this.txtContaBancaria;
        }
        #endregion

        #region Events
        private void BtnConfirmar_Click(FrmPagamento.ConfirmaEventArgs e)
        {
            #region Validações

            // Returns before setting IsConfirmado, so a missing account blocks the payment.
            if (ControlUtils.FieldIsNull(this.txtContaBancaria, this.lblContaBancaria)) return;

            #endregion

            #region Configurando parâmetros de Pagamento

            // The payment method passed to the constructor wins; otherwise the default deposit
            // method is fetched on each confirm.
            FinanceiroFormaPagamentoVO formaPagamento = FormaPagamento ??
                                                        FinanceiroFormaPagamentoBusiness.
                                                            GetFormaPagamentoContaDepositoPadrao();

            //Valida se a forma de pagamento e o item de venda pertence à tabela de preço da venda.
            if (!ValidarVendaItemComTabelaPrecoFormaPagamento(formaPagamento))
            {
                this.txtValor.Focus();
                return;
            }

            //Passa a forma de pagamento para a EfetuaPagamentoArgs.
            this.EfetuaPagamentoArgs.ValorPagamento = this.txtValor.DecimalValue;
            this.EfetuaPagamentoArgs.MeioPagamentoEnum = MenuPagamentoItemEnum.Deposito;
            this.EfetuaPagamentoArgs.FormaPagamento = formaPagamento;
            // A deposit is always recorded as a single installment.
            this.EfetuaPagamentoArgs.QuantidadeParcelas = 1;
            this.EfetuaPagamentoArgs.ContaBancaria = this.txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();

            #endregion

            e.IsConfirmado = true;
        }
        #endregion

        #region Eventos de formulário
        private void FrmPagamentoDeposito_Shown(object sender, EventArgs e)
        {
            try
            {
                // Paints the form before the lookup, so the user sees it while the account loads.
                this.Update();
                this.CarregarFormaPagamentoPadrao();
            }
            catch (Exception ex)
            {
                this.AnalisarExcecao(ex);
            }
        }
        #endregion

        #region Métodos Privados
        private void CarregarFormaPagamentoPadrao()
        {
            try
            {
                FinanceiroContaBancariaVO formaPagamentoDefault = FinanceiroContaBancariaBusiness.
                    GetContaBancariaSeForUnica();

                // Also called with null when no single account is returned.
                this.txtContaBancaria.LoadEntity(formaPagamentoDefault);

                if (formaPagamentoDefault != null)
                {
                    this.txtValor.Focus();
                }
            }
            catch
            {
                // Any lookup failure just leaves the account empty, so the Shown handler never
                // sees it.
                this.txtContaBancaria.ClearEntity();
            }
        }
        #endregion
    }
}
