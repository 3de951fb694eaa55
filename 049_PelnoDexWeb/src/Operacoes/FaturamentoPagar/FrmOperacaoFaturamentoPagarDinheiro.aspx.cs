/*
 * Records a cash payment against a payable operation from a popup page. Page_Load decrypts the
 * operation key, the total due and the optional parent-button and billing keys from the query
 * string, and wires four lookup fields. On first load it also fills the amount with the total and
 * loads the user's default register. txtValor_Blur recomputes change and remaining balance
 * whenever the amount is entered. btnConfirmar_Click checks the amount, the cost centre and that
 * exactly one destination is chosen. It then replaces any existing billing with a new
 * single-instalment cash billing in one transaction, and finally either returns to the opener or
 * clears the form.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Operacoes.FaturamentoPagar.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;

namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagarDinheiro : Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Decrypted key of the operation being paid; btnConfirmar_Click uses it to load the
        /// OperacaoVO inside its transaction.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }
        /// <summary>
        /// Total due, decrypted from the ValorTotal query value; it caps the amount recorded and is
        /// the base for change and remaining balance.
        /// </summary>
        public decimal ValorMaximo { get; set; }
        /// <summary>
        /// Decrypted id of a button on the opener page; when set, both Voltar and a successful
        /// confirm click it before hiding the popup.
        /// </summary>
        public string ParentButton { get; set; }

        /// <summary>
        /// Key of an existing billing to replace; when non-null, btnConfirmar_Click deletes that
        /// billing and its instalments before saving the new one.
        /// </summary>
        public string FaturamentoPrimaryKey { get; set; }

        protected string PreVendaPrimaryKey { get; set; }
        
        /// <summary>
        /// Copied into IsConfirmado of the billing saved by btnConfirmar_Click.
        /// </summary>
        protected bool IsConfirmar { get; set; }
        
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // These values are read again on every request, postbacks included, because plain
                // properties do not survive between requests.
                var request = Page.Request.QueryString;

                this.OperacaoPrimaryKey = EncryptUtils.Decrypt(request["Operacao"]);
                // If decrypting or converting either value throws, the catch at the end of the
                // method shows an application error.
                this.ValorMaximo = EncryptUtils.Decrypt(request["ValorTotal"]).ToDecimalPTBR();

                // Each lookup is bound to an empty VO instance that only supplies the expression
                // for its data column. The three destination lookups are also pre-filtered on
                // Ativo with true.
                var centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                var registradora = new FinanceiroRegistradoraVO();
                txtRegistradora.SetDataColumn(() => registradora);
                txtRegistradora.DefaultTextControl = txtRegistradoraDescricao;
                txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
                txtRegistradora.AddPreFilter(() => registradora.Ativo, true, false);
                txtRegistradora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtRegistradora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                
                var tesouraria = new FinanceiroTesourariaVO();
                txtTesouraria.SetDataColumn(() => tesouraria);
                txtTesouraria.DefaultTextControl = txtTesourariaDescricao;
                txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true, false);
                txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                var contaBancaria = new FinanceiroContaBancariaVO();
                txtContaBancaria.SetDataColumn(() => contaBancaria);
                txtContaBancaria.DefaultTextControl = txtContaBancariaDescricao;
                txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                txtContaBancaria.AddPreFilter(() => contaBancaria.Ativo, true, false);
                txtContaBancaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtContaBancaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Pressing Enter in the amount field runs the same recalculation as leaving it.
                txtValor.AddOnEnter(this.txtValor_Blur);
                // Initial values are set only on the first request, so later postbacks keep what
                // the user typed.
                if (!this.IsPostBack)
                {
                    this.lblValorRestante.Text = FormaterUtils.FormatDecimal(this.ValorMaximo);
                    this.lblTroco.Text = FormaterUtils.FormatDecimal(0);
                    // Because the amount starts at the full total, change and remaining balance
                    // both start at zero.
                    this.txtValor.SetTextValue(this.ValorMaximo);
                    this.txtValor.SelectText();                       
                    this.txtCentroCusto.Focus();

                    var usuario = PageUtils.GetUsuarioLogado(this.Page);
                    var registradoraPadrao = PreferenciaUsuarioFinanceiroBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
                    
                    // The default register fills its lookup. The user must clear it to pay from a
                    // treasury or a bank account, because confirm accepts only one destination.
                    this.txtRegistradora.SearchEntity(registradoraPadrao);
                }

                // Voltar always hides the popup. When a parent button is given, its click handler
                // is added first, so it runs before the hide.
                if (request["ParentButton"] != null)
                {
                    ParentButton = EncryptUtils.Decrypt(request["ParentButton"]);

                    //se informado o parent, o parent deve esconder a popup.
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                }
                else
                {
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                }
                if (request["FaturamentoKeys"] != null)
                {
                    FaturamentoPrimaryKey = EncryptUtils.Decrypt(request["FaturamentoKeys"]);
                }
            }
            catch (Exception ex)
            {
                // Failures while reading the query string or wiring controls are shown as an
                // application error instead of propagating.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        
        /// <summary>
        /// Works out change and remaining balance from the typed amount. For a total of 100, typing
        /// 120 shows change 20 and remaining 0, while typing 70 shows change 0 and remaining 30.
        /// </summary>
        private void txtValor_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            var valor = this.txtValor.GetDecimalValue();

            if(valor > this.ValorMaximo)
            {
                this.lblTroco.Text = FormaterUtils.FormatDecimal(valor - ValorMaximo);
                this.lblValorRestante.Text = FormaterUtils.FormatDecimal(0);
            }
            else
            {
                this.lblTroco.Text = FormaterUtils.FormatDecimal(0);
                var remanescente = ValorMaximo - valor;
                // In this branch remanescente is never negative; it is zero only when the amount
                // equals the total, and then 0 is shown.
                if (remanescente > 0)
                    this.lblValorRestante.Text = FormaterUtils.FormatDecimal(ValorMaximo - valor);
                else
                    this.lblValorRestante.Text = FormaterUtils.FormatDecimal(0);
            }
        }

        /// <summary>
        /// Validates the input, saves the cash billing and then returns to the opener or clears the
        /// form. Any exception, including the validation ones thrown below, is shown in a message
        /// box.
        /// </summary>
        protected void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var valorMaximo = this.txtValor.GetDecimalValue();
                

                // Zero and negative amounts are rejected here; the amount is otherwise not range-checked.
                if (valorMaximo <= 0)
                {
                    ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
                    this.txtValor.Focus();
                    return;
                }
                
                var centroCusto = new FinanceiroCentroCustoVO();
                    
                // A null result stops the confirm here, before any destination is examined.
                centroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>(ExpressionList.New(() => centroCusto.Id));                
                if(centroCusto == null)
                {
                    ControlUtils.ShowMessageBox("Centro de custo inválido para esta forma de pagamento.");
                    this.txtCentroCusto.Focus();
                    return;
                }

                var registradora = new FinanceiroRegistradoraVO();
                registradora = txtRegistradora.GetEntity<FinanceiroRegistradoraVO>(ExpressionList.New(() => registradora.Id));

                var tesouraria = new FinanceiroTesourariaVO();
                tesouraria = txtTesouraria.GetEntity<FinanceiroTesourariaVO>(ExpressionList.New(() => tesouraria.Id));

                var contaBancaria = new FinanceiroContaBancariaVO();
                contaBancaria = txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>(ExpressionList.New(() => contaBancaria.Id));
                
                // Counts the chosen destinations. A register plus a bank account gives 2, and none
                // at all gives 0; both fail the check below.
                var quant = 0;
                if (registradora != null)
                    quant++;

                if (tesouraria != null)
                    quant++;

                if (contaBancaria != null)
                    quant++;

                #region Validação

                if (quant != 1)
                {
                    throw new Exception("É necessário selecionar (apenas) uma registradora, uma tesouraria ou uma conta bancária.");
                }

                if (registradora != null)
                {
                    // A register can receive the payment only when GetRegistradoraAbertura returns
                    // an opening record for it.
                    var registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(registradora);
                    if (registradoraAbertura == null)
                    {
                        throw new Exception("A registradora não está aberta.");
                    }
                }

                #endregion

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        // The deletion of a replaced billing, the new billing and its instalment
                        // are committed together. Any exception rolls all of them back and is
                        // rethrown to the outer handler.
                        em.BeginTransaction();

                        // Only the part up to the total is recorded. With a total of 100, paying
                        // 120 records 100 and leaves 20 as change, while paying 70 records 70.
                        var valorPago = txtValor.GetDecimalValue();

                        //recalcula o que realmente é para pagar
                        var valorPagar = (this.ValorMaximo > valorPago ? valorPago : ValorMaximo);

                        //recupera a operação
                        var operacao = new OperacaoVO();
                        operacao = EntityUtils.GetEntityByCriteria(em, operacao, ExpressionList.New(() => operacao), DetachedCriteria.NewFromKeys<OperacaoVO>(operacao, this.OperacaoPrimaryKey));

                        //insere o faturamento
                        var operacaoFaturamento = new OperacaoFaturamentoPagarVO();
                        var operacaoFaturamentoParcela = new OperacaoFaturamentoPagarParcelaVO();

                        // When replacing, the existing billing is loaded with its ids and its
                        // instalments are deleted before the billing itself. A fresh VO then takes
                        // its place, so the save below inserts a new billing.
                        if (this.FaturamentoPrimaryKey != null)
                        {
                            operacaoFaturamento = EntityUtils.GetEntityByCriteria(em, operacaoFaturamento
                                , ExpressionList.New(() => operacaoFaturamento.Id
                                                   , () => operacaoFaturamento.Operacao.Id
                                                   , () => operacaoFaturamento.Operacao.Empresa.Id)
                                , DetachedCriteria.NewFromKeys<OperacaoFaturamentoPagarVO>(operacaoFaturamento, this.FaturamentoPrimaryKey));

                            // deleta as parcelas do faturamento.
                            em.Delete(operacaoFaturamentoParcela, DetachedCriteria.New(() => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Id == operacaoFaturamento.Id
                                                                            , () => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Operacao.Id == operacaoFaturamento.Operacao.Id
                                                                            , () => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Operacao.Empresa.Id == operacaoFaturamento.Operacao.Empresa.Id));

                            // deleta o faturamento.
                            em.Delete(operacaoFaturamento, DetachedCriteria.NewFromKeys<OperacaoFaturamentoPagarVO>(operacaoFaturamento, this.FaturamentoPrimaryKey));
                            operacaoFaturamento = new OperacaoFaturamentoPagarVO();
                        }

                        // Exactly one of these three destinations is non-null, as enforced by the
                        // count check.
                        operacaoFaturamento.Registradora = registradora;
                        operacaoFaturamento.Tesouraria = tesouraria;
                        operacaoFaturamento.ContaBancaria = contaBancaria;
                        operacaoFaturamento.Operacao = operacao;
                        operacaoFaturamento.FormaPagamento = FormaPagamentoBusiness.GetFormaAvista();
                        operacaoFaturamento.CentroCusto = centroCusto;
                        // Cash is stored as one instalment with the payment form from
                        // GetFormaAvista. ValorPago and ValorFatura both hold the capped amount.
                        operacaoFaturamento.QtdParcelas = 1;
                        operacaoFaturamento.Tipo = FaturamentoTipoEnum.Dinheiro;
                        operacaoFaturamento.ValorPago = valorPagar;
                        operacaoFaturamento.ValorFatura = valorPagar;
                        operacaoFaturamento.IsConfirmado = this.IsConfirmar;
                        operacaoFaturamento.Emissao = DateTime.Now;

                        // The billing is saved before its instalment, which references it through
                        // OperacaoFaturamentoPagar.
                        em.Save(operacaoFaturamento);

                        // insere as parcelas do faturamento.
                        operacaoFaturamentoParcela = new OperacaoFaturamentoPagarParcelaVO();
                        operacaoFaturamentoParcela.Valor = valorPagar;
                        operacaoFaturamentoParcela.OperacaoFaturamentoPagar = operacaoFaturamento;
                        operacaoFaturamentoParcela.Emissao = DateTime.Now;
                        operacaoFaturamentoParcela.Vencimento = DateTime.Now;
                        operacaoFaturamentoParcela.Tipo = FaturamentoTipoEnum.Dinheiro;

                        em.Save(operacaoFaturamentoParcela);
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
                
                // After a successful save, a parent button is clicked and the popup hidden, as
                // Voltar does; without one, the form fields are cleared for another entry.
                if (this.ParentButton != null)
                {
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(this.ParentButton));
                    ControlUtils.Call(ControlUtils.GetHideParentControl());
                }
                else
                {
                    ControlUtils.LimpaTodosOsCamposNoContainer(this.formPanel);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Retorna o Master correto.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
