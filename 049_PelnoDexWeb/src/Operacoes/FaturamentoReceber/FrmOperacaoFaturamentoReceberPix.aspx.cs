/*
 * Records one Pix payment against an operation's receivable billing, inside a single transaction.
 * Page_Load decrypts the operation key, the maximum amount and the optional flags from the query
 * string, and wires the cost-center lookup. On the first load it also fills the remaining amount
 * and the formatted Pix key of the default Pix bank account. TxtValor_Blur recalculates the
 * remaining amount as the value changes. btnConfirmar_Click validates the input, deletes any
 * billing named by FaturamentoKeys, and saves a new billing with one installment. It then either
 * triggers the parent button and hides the parent, or clears the form.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;

namespace PelnoDex.Web.Operacoes.FaturamentoReceber
{
    public partial class FrmOperacaoFaturamentoReceberPix : WPGenerica
    {
        /// <summary>
        /// Set only when the IsDevolucao key is present, whatever its value; when true, the confirm
        /// handler negates both amounts it saves.
        /// </summary>
        public Boolean IsDevolucao { get; set; }
        /// <summary>
        /// When true, the confirm handler requires a cost center before it saves.
        /// </summary>
        public Boolean IsGerarFinanceiro { get; set; }
        public String OperacaoPrimaryKey { get; set; }
        /// <summary>
        /// Upper bound for the typed value and the starting remaining amount; it is decrypted and
        /// parsed again on every request.
        /// </summary>
        public Decimal ValorMaximo { get; set; }
        public String ParentButton { get; set; }

        /// <summary>
        /// When not null, confirming deletes this billing and its installments before saving the
        /// replacement.
        /// </summary>
        public String FaturamentoPrimaryKey { get; set; }
        protected String PreVendaPrimaryKey { get; set; }

        protected Boolean IsConfirmar { get; set; }

        /// <summary>
        /// Runs on every request, direct events included, before the event handlers, so the
        /// query-derived properties are always loaded when the handlers read them. Only the label
        /// and field defaults are limited to the first load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                var query = Page.Request.QueryString;

                OperacaoPrimaryKey = EncryptUtils.Decrypt(query["Operacao"]);
                ValorMaximo = EncryptUtils.Decrypt(query["ValorTotal"]).ToDecimalPTBR();

                // Only the key's presence is tested, so "IsGerarFinanceiro=false" still sets the
                // flag.
                if (query["IsGerarFinanceiro"] != null)
                    IsGerarFinanceiro = true;
                if (query["IsDevolucao"] != null)
                    IsDevolucao = true;

                var centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCusto.SetDataColumn(() => centroCusto);

                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";

                txtCentroCusto.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                txtCentroCusto.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                // Pressing Enter in the value field runs the same recalculation as blur.
                txtValor.AddOnEnter(TxtValor_Blur);

                if (!IsPostBack)
                {
                    lblValorRestante.Text = FormaterUtils.FormatDecimal(ValorMaximo);

                    txtValor.SetTextValue(ValorMaximo, false);
                    txtCentroCusto.Focus();

                    FinanceiroContaBancariaVO contaBancaria = ContaBancariaBusiness.GetContaBancariaPixPadrao();

                    try
                    {
                        // The key format is tried in order: CPF, then CNPJ, then lowercased
                        // e-mail, and phone formatting is the fallback. Any exception in these
                        // steps, such as ToLower on a null key, is caught and the raw key is
                        // shown.
                        if (ValidatorHelper.ValidarCpf(contaBancaria.ChavePix))
                        {
                            lblChave.Text = FormaterUtils.FormatCpf(contaBancaria.ChavePix);
                        }
                        else if (ValidatorHelper.ValidarCnpj(contaBancaria.ChavePix))
                        {
                            lblChave.Text = FormaterUtils.FormatCnpj(contaBancaria.ChavePix);
                        }
                        else if (ValidatorHelper.ValidarEmail(contaBancaria.ChavePix.ToLower()))
                        {
                            lblChave.Text = contaBancaria.ChavePix.ToLower();
                        }
                        else
                        {
                            lblChave.Text = FormaterUtils.FormatPhone(contaBancaria.ChavePix);
                        }
                    }
                    catch
                    {
                        lblChave.Text = contaBancaria.ChavePix;
                    }
                }

                if (query["ParentButton"] != null)
                {
                    ParentButton = EncryptUtils.Decrypt(query["ParentButton"]);
                    // The handlers are appended as script, so Voltar first clicks the parent
                    // button and then hides the parent control.
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                }
                else
                {
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                }

                if (query["FaturamentoKeys"] != null)
                {
                    FaturamentoPrimaryKey = EncryptUtils.Decrypt(query["FaturamentoKeys"]);
                }
            }
            catch (Exception ex)
            {
                // Any exception during the load, including a decryption or parse failure, is
                // reported as an application error instead of escaping the page.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Example with ValorMaximo 100: typing 30 shows 70, and typing 100 shows 0. Typing 120
        /// raises a notification and leaves the label as it was. The else branch is reached only
        /// when the value equals the maximum.
        /// </summary>
        private void TxtValor_Blur(object sender, DirectEventArgs e)
        {
            try
            {
                Decimal valor = txtValor.GetDecimalValue();

                if (valor > ValorMaximo)
                {
                    throw new Exception("Valor do Pix não pode ser maior que o valor restante.");
                }

                var diferenca = (ValorMaximo - valor);

                if (diferenca > 0)
                {
                    lblValorRestante.Text = FormaterUtils.FormatDecimal(ValorMaximo - valor);
                }
                else
                {
                    lblValorRestante.Text = FormaterUtils.FormatDecimal(0);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotification(ex.Message, Icon.Error);
            }
        }

        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Decimal valor = txtValor.GetDecimalValue();
                // Zero and negative values stop here with a message box; this path does not go
                // through the exception handler.
                if (valor <= 0)
                {
                    ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
                    return;
                }

                if (IsGerarFinanceiro)
                {
                    if (StringUtils.IsEmpty(txtCentroCusto.Text))
                    {
                        txtCentroCusto.Focus();
                        throw new Exception("É necessário selecionar um centro de custo.");
                    }
                }

                // The Pix payment form is checked before any transaction is opened, so a missing
                // configuration touches no data.
                FinanceiroFormaPagamentoVO formaPagamento = FormaPagamentoBusiness.GetFormaPix();
                if (formaPagamento == null)
                {
                    throw new Exception("É necessário configurar pelo menos uma forma de pagamento de Pix.");
                }

                using (IEntityManager emOperacao = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        // Every delete and save below shares this transaction. Any exception rolls
                        // it back and rethrows to the outer message box.
                        emOperacao.BeginTransaction();

                        Decimal valorPagar = txtValor.GetDecimalValue();
                        // The confirm handler has no upper-bound check, so the billed value is
                        // capped here. With a maximum of 100 and a typed value of 120, ValorPago
                        // is 120 and ValorFatura is 100.
                        Decimal valorFatura = ValorMaximo > valorPagar ? valorPagar : ValorMaximo;

                        if (IsDevolucao)
                        {
                            // For a return both amounts turn negative, so a value of 30 becomes
                            // -30 paid and -30 billed.
                            valorFatura *= -1;
                            valorPagar *= -1;
                        }

                        OperacaoVO operacao = new OperacaoVO();
                        operacao = EntityUtils.GetEntityByCriteria(emOperacao, operacao,
                            ExpressionList.New(() => operacao),
                            DetachedCriteria.NewFromKeys(operacao, OperacaoPrimaryKey));

                        OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
                        OperacaoFaturamentoReceberParcelaVO operacaoFaturamentoParcela = new OperacaoFaturamentoReceberParcelaVO();

                        if (FaturamentoPrimaryKey != null)
                        {
                            // Only the ids needed to build the delete criteria are loaded: the
                            // billing, its operation and the company.
                            operacaoFaturamento = EntityUtils.GetEntityByCriteria(emOperacao, operacaoFaturamento,
                                ExpressionList.New(() => operacaoFaturamento.Id, () => operacaoFaturamento.Operacao.Id, () => operacaoFaturamento.Operacao.Empresa.Id),
                                DetachedCriteria.NewFromKeys(operacaoFaturamento, FaturamentoPrimaryKey));

                            // Installments are deleted before their billing, matched by the
                            // billing, operation and company ids.
                            emOperacao.Delete(operacaoFaturamentoParcela, DetachedCriteria.New(() => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Id == operacaoFaturamento.Id,
                                                                                               () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Operacao.Id == operacaoFaturamento.Operacao.Id,
                                                                                               () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Operacao.Empresa.Id == operacaoFaturamento.Operacao.Empresa.Id));

                            emOperacao.Delete(operacaoFaturamento, DetachedCriteria.NewFromKeys(operacaoFaturamento, FaturamentoPrimaryKey));

                            // The replacement billing is built on a fresh instance rather than the
                            // one just loaded and deleted.
                            operacaoFaturamento = new OperacaoFaturamentoReceberVO();
                        }

                        operacaoFaturamento.Operacao = operacao;
                        operacaoFaturamento.FormaPagamento = formaPagamento;
                        // A Pix billing always has exactly one installment, created below.
                        operacaoFaturamento.QtdParcelas = 1;
                        operacaoFaturamento.Tipo = FaturamentoTipoEnum.Pix;

                        FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                        operacaoFaturamento.CentroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>(ExpressionList.New(() => centroCusto.Id));
                        operacaoFaturamento.ValorPago = valorPagar;
                        operacaoFaturamento.ValorFatura = valorFatura;
                        operacaoFaturamento.IsConfirmado = IsConfirmar;
                        operacaoFaturamento.IsDevolucao = IsDevolucao;

                        // The billing is saved before the installment, which references it.
                        emOperacao.Save(operacaoFaturamento);


                        operacaoFaturamentoParcela = new OperacaoFaturamentoReceberParcelaVO();
                        operacaoFaturamentoParcela.Valor = valorFatura;
                        operacaoFaturamentoParcela.OperacaoFaturamentoReceber = operacaoFaturamento;

                        // Issue and due dates are both the current time, because the Pix is
                        // settled at once.
                        operacaoFaturamentoParcela.Emissao = DateTime.Now;
                        operacaoFaturamentoParcela.Vencimento = DateTime.Now;
                        operacaoFaturamentoParcela.Tipo = operacaoFaturamento.Tipo;

                        emOperacao.Save(operacaoFaturamentoParcela);

                        emOperacao.CommitTransaction();
                    }
                    catch
                    {
                        emOperacao.RollbackTransaction();

                        throw;
                    }
                }

                // After a commit, either the parent button's click runs and the parent is hidden,
                // or the form's fields are cleared for another entry.
                if (ParentButton != null)
                {
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
                    ControlUtils.Call(ControlUtils.GetHideParentControl());
                }
                else
                {
                    ControlUtils.LimpaTodosOsCamposNoContainer(formPanel);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        public WMGenericBase Master => (WMGenericBase)Page.Master;
    }
}
