/*
 * Records a receivable billing of the credit type against an operation, as a single installment
 * whose amount is capped by a maximum passed in the query string. Page_Load decrypts the
 * query-string parameters into the page properties on every request, wires the cost-center search
 * field, and builds the back button's client handler. txtValor_Blur refreshes the remaining-amount
 * label whenever the value field is left or Enter is pressed. btnConfirmar_Click validates the
 * input and, in one transaction, replaces any billing named by FaturamentoKeys with a new billing
 * and its installment. It then either triggers the parent button or clears the form.
 */
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Collections.Specialized;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Contracts;
using Veltatec.Data;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Business;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Web.Operacoes.FaturamentoReceber
{
    public partial class FrmOperacaoFaturamentoReceberCredito : WPGenerica
    {
        #region Propriedades

        /// <summary>
        /// Set to true when the IsDevolucao key is present in the query string, whatever its value.
        /// When true, btnConfirmar_Click negates both stored amounts.
        /// </summary>
        public Boolean IsDevolucao { get; set; }

        /// <summary>
        /// A presence-only query-string flag. When true, confirming requires a cost center.
        /// </summary>
        public Boolean IsGerarFinanceiro { get; set; }

        /// <summary>
        /// The decrypted key from the Operacao parameter, used by btnConfirmar_Click to load the
        /// OperacaoVO the billing belongs to.
        /// </summary>
        public String OperacaoPrimaryKey { get; set; }

        /// <summary>
        /// The upper bound for the entered amount, parsed from the decrypted ValorTotal parameter.
        /// The blur handler checks the amount against it, and btnConfirmar_Click caps the billed
        /// value at it.
        /// </summary>
        public decimal ValorMaximo { get; set; }

        public String ParentButton { get; set; }

        /// <summary>
        /// When not null, btnConfirmar_Click deletes this billing and its installments before
        /// saving the new one, so confirming edits rather than adds.
        /// </summary>
        public String FaturamentoPrimaryKey { get; set; }
        protected String PreVendaPrimaryKey { get; set; }
        /// <summary>
        /// Copied into the IsConfirmado flag of the saved billing.
        /// </summary>
        protected Boolean IsConfirmar { get; set; }
        #endregion

        #region Métodos

        /// <summary>
        /// Runs on every request, including DirectEvent postbacks, so the properties are rebuilt
        /// from the query string each time. The click handlers depend on that, because nothing else
        /// keeps these values between requests.
        /// </summary>
        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // If any parameter fails to decrypt or parse, the remaining setup is skipped and an
            // application error is shown.
            try
            {
                NameValueCollection qs = Page.Request.QueryString;

                OperacaoPrimaryKey = EncryptUtils.Decrypt(qs["Operacao"]);

                ValorMaximo = EncryptUtils.Decrypt(qs["ValorTotal"]).ToDecimalPTBR();
                if (qs["IsGerarFinanceiro"] != null)
                {
                    IsGerarFinanceiro = true;
                }
                if (qs["IsDevolucao"] != null)
                {
                    IsDevolucao = true;
                }
                // The empty instance only serves as the target of the expression that tells the
                // search field which entity it binds to.
                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                this.txtCentroCusto.SetDataColumn(() => centroCusto);
                this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                // Clicking the trigger or pressing a special key in the field opens the
                // cost-center lookup page set just above.
                this.txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // Pressing Enter in the value field runs the same remaining-amount recalculation
                // as leaving the field.
                txtValor.AddOnEnter(txtValor_Blur);
                // Prefilling happens only on the first load, so on postbacks the typed value and
                // the label are kept.
                if (!this.IsPostBack)
                {
                    this.lblValorRestante.Text = ValorMaximo.FormatDecimal();
                    txtValor.SetTextValue(ValorMaximo);
                    this.txtCentroCusto.Focus();
                }
                // With a parent button, Back first runs the parent's click script and then hides
                // the parent container. Without one, it only hides the container.
                if (qs["ParentButton"] != null)
                {
                    ParentButton = EncryptUtils.Decrypt(qs["ParentButton"]);

                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl("");
                }
                else
                {
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl("");
                }
                if (qs["FaturamentoKeys"] != null)
                {
                    FaturamentoPrimaryKey = EncryptUtils.Decrypt(qs["FaturamentoKeys"]);

                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

        }

        /// <summary>
        /// Computes the remaining amount as ValorMaximo minus the typed value. With a maximum of
        /// 100, typing 30 shows 70 and typing 100 shows 0. Typing 120 raises a notification and
        /// leaves the label as it was.
        /// </summary>
        private void txtValor_Blur(Object sender,
                                            DirectEventArgs e)
        {
            try
            {
                decimal valor = txtValor.GetDecimalValue();

                if (valor > ValorMaximo)
                { throw new Exception("Valor do crédito não pode ser maior que o valor restante."); }
                var valorRestante = ValorMaximo - valor;

                // Because larger values were rejected above, the else branch is reached only when
                // the remaining amount is exactly zero.
                if (valorRestante > decimal.Zero)
                {
                    this.lblValorRestante.Text = (ValorMaximo - valor).FormatDecimal();
                }
                else
                {
                    this.lblValorRestante.Text = 0.FormatDecimal();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotification(ex.Message, Icon.Error, 3500);
            }

        }


        #endregion

        #region Controles
        /// <summary>
        /// Validates the amount, cost center and payment form, then writes the billing and its
        /// single installment in one transaction. Any thrown message ends up in the message box at
        /// the bottom.
        /// </summary>
        protected void btnConfirmar_Click(Object sender,
                                          DirectEventArgs e)
        {
            try
            {
                decimal valorPago = txtValor.GetDecimalValue();

                // Zero and negative amounts stop here with a message, before any database work.
                if (valorPago <= decimal.Zero)
                {
                    ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
                    return;
                }

                // The cost center is mandatory only in financial-generation mode. The field gets
                // focus before the throw so the user lands on it when the message appears.
                if (IsGerarFinanceiro)
                {
                    if (StringUtils.IsEmpty(txtCentroCusto.Text))
                    {
                        this.txtCentroCusto.Focus();
                        throw new Exception("É necessário selecionar um centro de custo.");
                    }
                }
                // Without a configured credit payment form, the method stops here, before any
                // transaction is opened.
                FinanceiroFormaPagamentoVO formaPagamentoVO = FormaPagamentoBusiness.GetFormaCredito();
                if (formaPagamentoVO == null)
                {
                    throw new Exception("É necessário configurar pelo menos uma forma de pagamento de crédito.");
                }


                // Every read, delete and save below shares this transaction. On any exception it
                // is rolled back and the exception is rethrown to the outer catch, so a failed
                // save also undoes the deletion of the old billing.
                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();
                        decimal valorPagamentoReceber = txtValor.GetDecimalValue();
                        // The billed value is the smaller of the entered amount and ValorMaximo,
                        // while ValorPago keeps the full entry. With a maximum of 80 and an entry
                        // of 100, ValorFatura is 80 and ValorPago is 100. With an entry of 50,
                        // both are 50.
                        decimal valorFaturado = ValorMaximo > valorPagamentoReceber ? valorPagamentoReceber : ValorMaximo;

                        // For a return, both values change sign, so 50 and 50 become -50 and -50.
                        if (IsDevolucao)
                        {
                            valorFaturado = valorFaturado * -1;
                            valorPagamentoReceber = valorPagamentoReceber * -1;
                        }

                        OperacaoVO operacao = new OperacaoVO();
                        operacao = EntityUtils.GetEntityByCriteria(entityManager, operacao, ExpressionList.New<OperacaoVO>(() => operacao), DetachedCriteria.NewFromKeys<OperacaoVO>(operacao, OperacaoPrimaryKey));

                        OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
                        OperacaoFaturamentoReceberParcelaVO operacaoFaturamentoParcela = new OperacaoFaturamentoReceberParcelaVO();

                        // The existing billing is loaded with its Id, operation Id and company Id,
                        // because the installment delete matches on all three. Installments go
                        // first, so none is left pointing at a removed billing. A fresh object is
                        // then created, and the fields below fill it instead of the deleted one.
                        if (FaturamentoPrimaryKey != null)
                        {
                            operacaoFaturamento = EntityUtils.GetEntityByCriteria(entityManager, operacaoFaturamento, ExpressionList.New<OperacaoFaturamentoReceberVO>(() => operacaoFaturamento.Id,
                                                                                                                                                                                       () => operacaoFaturamento.Operacao.Id,
                                                                                                                                                                                       () => operacaoFaturamento.Operacao.Empresa.Id), DetachedCriteria.NewFromKeys<OperacaoFaturamentoReceberVO>(operacaoFaturamento, FaturamentoPrimaryKey));
                            entityManager.Delete(operacaoFaturamentoParcela, DetachedCriteria.New<OperacaoFaturamentoReceberParcelaVO>(() => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Id == operacaoFaturamento.Id,
                                                                                                                                                             () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Operacao.Id == operacaoFaturamento.Operacao.Id,
                                                                                                                                                             () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Operacao.Empresa.Id == operacaoFaturamento.Operacao.Empresa.Id));
                            entityManager.Delete(operacaoFaturamento, DetachedCriteria.NewFromKeys<OperacaoFaturamentoReceberVO>(operacaoFaturamento, FaturamentoPrimaryKey));
                            operacaoFaturamento = new OperacaoFaturamentoReceberVO();

                        }
                        operacaoFaturamento.Operacao = operacao;
                        operacaoFaturamento.FormaPagamento = formaPagamentoVO;
                        // A credit billing always has exactly one installment, created below.
                        operacaoFaturamento.QtdParcelas = 1;
                        operacaoFaturamento.Tipo = FaturamentoTipoEnum.Credito;
                        FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                        // Only the Id of the selected cost center is loaded into the entity that
                        // gets assigned.
                        operacaoFaturamento.CentroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>(ExpressionList.New<FinanceiroCentroCustoVO>(() => centroCusto.Id));


                        operacaoFaturamento.ValorPago = valorPagamentoReceber;
                        operacaoFaturamento.ValorFatura = valorFaturado;
                        operacaoFaturamento.IsConfirmado = IsConfirmar;
                        operacaoFaturamento.IsDevolucao = IsDevolucao;
                        // The billing is saved before the installment, which references it.
                        entityManager.Save(operacaoFaturamento);
                        operacaoFaturamentoParcela = new OperacaoFaturamentoReceberParcelaVO();
                        operacaoFaturamentoParcela.Valor = valorFaturado;
                        operacaoFaturamentoParcela.OperacaoFaturamentoReceber = operacaoFaturamento;
                        // Issue and due dates are both set to the current moment, so the
                        // installment is due immediately.
                        operacaoFaturamentoParcela.Emissao = DateTime.Now;
                        operacaoFaturamentoParcela.Vencimento = DateTime.Now;
                        operacaoFaturamentoParcela.Tipo = operacaoFaturamento.Tipo;
                        entityManager.Save(operacaoFaturamentoParcela);


                        entityManager.CommitTransaction();

                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
                // This runs only after a successful commit. The page either hands control back
                // through the parent button and hides itself, or clears the fields for another
                // entry.
                if (ParentButton != null)
                {
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
                    ControlUtils.Call(ControlUtils.GetHideParentControl(""));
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
        #endregion

        /// <summary>
        /// Exposes the master page as WMGenericBase, so callers get its members without casting.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return ((WMGenericBase)base.Master); }
        }
    }
}
