/*
 * Records a voucher-type receivable billing for an operation as one installment, with the entered
 * amount checked against a maximum taken from the query string. Each request, Page_Load decrypts
 * the parameters into the page properties, sets up the cost-center lookup and wires the Back
 * button. Leaving the value field, or pressing Enter in it, runs txtValor_Blur to update the
 * remaining-amount label. On confirm, btnConfirmar_Click validates the input and, inside a single
 * transaction, optionally removes the billing given by FaturamentoKeys together with its
 * installments, then saves the new billing and installment. Afterwards it triggers the parent
 * button or clears the form.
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
    public partial class FrmOperacaoFaturamentoReceberVale : WPGenerica
    {
        #region Propriedades

        /// <summary>
        /// True whenever the IsDevolucao key exists in the query string. It makes the confirm
        /// handler store negative amounts.
        /// </summary>
        public Boolean IsDevolucao { get; set; }

        /// <summary>
        /// True whenever the IsGerarFinanceiro key exists. It makes the cost center required on
        /// confirm.
        /// </summary>
        public Boolean IsGerarFinanceiro { get; set; }

        /// <summary>
        /// The decrypted Operacao parameter, which identifies the operation the voucher billing is
        /// attached to.
        /// </summary>
        public String OperacaoPrimaryKey { get; set; }

        /// <summary>
        /// Parsed from the decrypted ValorTotal parameter. It is the limit checked on blur and the
        /// cap on the billed value.
        /// </summary>
        public decimal ValorMaximo { get; set; }

        public String ParentButton { get; set; }

        /// <summary>
        /// The decrypted FaturamentoKeys parameter. When set, confirming replaces that billing
        /// instead of only adding one.
        /// </summary>
        public String FaturamentoPrimaryKey { get; set; }
        protected String PreVendaPrimaryKey { get; set; }
        /// <summary>
        /// Stored as the saved billing's IsConfirmado value.
        /// </summary>
        protected Boolean IsConfirmar { get; set; }
        #endregion

        #region Métodos

        /// <summary>
        /// The properties are not kept between requests, so this repopulates them from the query
        /// string on every load, DirectEvents included, before any handler uses them.
        /// </summary>
        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Any decryption or parsing failure aborts the rest of the setup and is reported as an
            // application error.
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
                // This instance exists only so the expression can name the entity type the search
                // field binds to.
                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                this.txtCentroCusto.SetDataColumn(() => centroCusto);
                this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                this.txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // Enter in the value field triggers the same recalculation as the blur event.
                txtValor.AddOnEnter(txtValor_Blur);
                // The label, default value and focus are set only on the first request, so
                // postbacks keep the user's input.
                if (!this.IsPostBack)
                {
                    this.lblValorRestante.Text = ValorMaximo.FormatDecimal();
                    txtValor.SetTextValue(ValorMaximo);
                    this.txtCentroCusto.Focus();
                }
                // Both branches hide the parent container. Only the first also runs the parent
                // button's click script before hiding.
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
        /// Shows ValorMaximo minus the entered value as the remainder. With a maximum of 60,
        /// entering 25 shows 35. An entry of 70 only produces an error notification, and the label
        /// is not updated.
        /// </summary>
        private void txtValor_Blur(Object sender,
                                            DirectEventArgs e)
        {
            try
            {
                decimal valor = txtValor.GetDecimalValue();

                if (valor > ValorMaximo)
                { throw new Exception("Valor do Vale não pode ser maior que o valor restante."); }
                var valorRestante = ValorMaximo - valor;

                // Entries above the maximum have already thrown, so zero is displayed only when
                // the entry equals the maximum.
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
        /// Rejects a non-positive amount, a missing cost center in financial-generation mode, or a
        /// missing voucher payment form. Then it writes the billing and one installment atomically,
        /// and reports every thrown message through the outer catch.
        /// </summary>
        protected void btnConfirmar_Click(Object sender,
                                          DirectEventArgs e)
        {
            try
            {
                decimal valorPago = txtValor.GetDecimalValue();

                // Zero and negative amounts return with a message before anything is opened or saved.
                if (valorPago <= decimal.Zero)
                {
                    ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
                    return;
                }

                if (IsGerarFinanceiro)
                {
                    if (StringUtils.IsEmpty(txtCentroCusto.Text))
                    {
                        this.txtCentroCusto.Focus();
                        throw new Exception("É necessário selecionar um centro de custo.");
                    }
                }
                // A null voucher payment form stops the method before the database work begins.
                FinanceiroFormaPagamentoVO formaPagamentoVO = FormaPagamentoBusiness.GetFormaVale();
                if (formaPagamentoVO == null)
                {
                    throw new Exception("É necessário configurar pelo menos uma forma de pagamento de Vale.");
                }


                // The lookups, deletions and saves all run in this transaction. Any exception
                // rolls everything back and is rethrown, so the old billing survives a failed
                // replacement.
                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();
                        decimal valorPagamentoReceber = txtValor.GetDecimalValue();
                        // The smaller of ValorMaximo and the entry is billed, and the whole entry
                        // is stored as paid. With a maximum of 40 and an entry of 55, the billing
                        // is 40 and the payment is 55.
                        decimal valorFaturado = ValorMaximo > valorPagamentoReceber ? valorPagamentoReceber : ValorMaximo;

                        // In a return, both amounts are stored negated, so an entry of 30 saves
                        // -30 for both.
                        if (IsDevolucao)
                        {
                            valorFaturado = valorFaturado * -1;
                            valorPagamentoReceber = valorPagamentoReceber * -1;
                        }

                        OperacaoVO operacao = new OperacaoVO();
                        operacao = EntityUtils.GetEntityByCriteria(entityManager, operacao, ExpressionList.New<OperacaoVO>(() => operacao), DetachedCriteria.NewFromKeys<OperacaoVO>(operacao, OperacaoPrimaryKey));

                        OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
                        OperacaoFaturamentoReceberParcelaVO operacaoFaturamentoParcela = new OperacaoFaturamentoReceberParcelaVO();

                        // The three key parts loaded here are what the installment delete filters
                        // on. Installments are removed before their billing, and a new object
                        // replaces the deleted one, which then receives the fields below.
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
                        operacaoFaturamento.QtdParcelas = 1;
                        // A voucher billing always carries a single installment of the same type.
                        operacaoFaturamento.Tipo = FaturamentoTipoEnum.Vale;
                        FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                        operacaoFaturamento.CentroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>(ExpressionList.New<FinanceiroCentroCustoVO>(() => centroCusto.Id));


                        operacaoFaturamento.ValorPago = valorPagamentoReceber;
                        operacaoFaturamento.ValorFatura = valorFaturado;
                        operacaoFaturamento.IsConfirmado = IsConfirmar;
                        operacaoFaturamento.IsDevolucao = IsDevolucao;
                        // The billing must be saved first, because the installment holds a
                        // reference to it.
                        entityManager.Save(operacaoFaturamento);
                        operacaoFaturamentoParcela = new OperacaoFaturamentoReceberParcelaVO();
                        operacaoFaturamentoParcela.Valor = valorFaturado;
                        operacaoFaturamentoParcela.OperacaoFaturamentoReceber = operacaoFaturamento;
                        // Both dates are set to now, so the voucher installment is due on issue.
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
                // Reached only after the commit succeeds. The page either returns to the parent
                // screen or clears its fields for the next voucher.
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
        /// Returns the master page cast to WMGenericBase.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return ((WMGenericBase)base.Master); }
        }
    }
}
