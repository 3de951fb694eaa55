/*
 * Records a single voucher-type (vale) payment against a payable operation whose details arrive in
 * an encrypted query string. Page_Load decodes the keys and the maximum amount on every request
 * and wires the cost-centre lookup. On the first load it also pre-fills the company's preferred
 * cost centre for vouchers, if one is configured. txtValor_Blur recomputes the remaining amount
 * whenever Enter is pressed in the amount field. btnConfirmar_Click validates the input and, in
 * one transaction, replaces any earlier billing record with a new header and one instalment. It
 * then returns control to the parent window or clears the form.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;

namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagarVale : WPGenerica
    {
        /// <summary>
        /// Decrypted from the Operacao parameter. It is the key of the operation that the saved
        /// billing header is linked to.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }
        /// <summary>
        /// The outstanding amount, decrypted from ValorTotal. It is the ceiling for ValorFatura and
        /// the instalment, and the base for the remaining-amount label.
        /// </summary>
        public decimal ValorMaximo { get; set; }
        /// <summary>
        /// Set only when the ParentButton parameter exists. It decides whether a successful confirm
        /// notifies the parent window or clears this form.
        /// </summary>
        public string ParentButton { get; set; }
        /// <summary>
        /// Key of a billing record saved earlier. When present, that record and its instalments are
        /// removed before the new one is written.
        /// </summary>
        public string FaturamentoPrimaryKey { get; set; }
        protected string PreVendaPrimaryKey { get; set; }
        protected bool IsConfirmar { get; set; }
        /// <summary>
        /// Executes on each request, because these auto-properties live only as long as one page
        /// instance and direct-event handlers must be reattached for the current event to be
        /// dispatched. Errors during decoding or wiring are shown as an application error.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                var request = Request.QueryString;
                this.OperacaoPrimaryKey = EncryptUtils.Decrypt(request["Operacao"]);
                this.ValorMaximo = EncryptUtils.Decrypt(request["ValorTotal"]).ToDecimalPTBR();

                var centroCusto = new FinanceiroCentroCustoVO();
                // Ties the search field to the cost-centre entity, with its description shown in
                // txtCentroCustoDescricao and lookups served by the cost-centre registration page.
                this.txtCentroCusto.SetDataColumn(() => centroCusto, null);
                this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";

                this.txtCentroCusto.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCentroCusto.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                // Enter in the amount field calls txtValor_Blur so the remaining amount is
                // refreshed.
                this.txtValor.AddOnEnter(new ComponentDirectEvent.DirectEventHandler(txtValor_Blur));
                // First-load defaults only, so postbacks keep the user's input. The amount starts
                // at ValorMaximo, giving a remainder of zero.
                if (!IsPostBack)
                {
                    this.lblValorRestante.Text = FormaterUtils.FormatDecimal(this.ValorMaximo);
                    this.txtValor.SetTextValue(this.ValorMaximo, false);
                    this.txtCentroCusto.Focus();

                    // Looks up the cost centre the logged-in company prefers for voucher receipts.
                    // When one is found, the field is filled and focus moves past it to the
                    // amount, overriding the focus set just above. Without a preference, focus
                    // stays on the cost-centre field.
                    var centroCustoRecebimentoVale = Business.Preferencias.Empresa.Financeiro.PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoVale(Web.UI.Utils.PageUtils.GetEmpresaLogada(this.Page));

                    if (centroCustoRecebimentoVale != null)
                    {
                        this.txtCentroCusto.SearchEntity(centroCustoRecebimentoVale);
                        this.txtValor.Focus();
                    }
                }

                // Voltar always hides the parent control, and it first fires the parent button's
                // click when one was passed in.
                if (request["ParentButton"] != null)
                {
                    ParentButton = EncryptUtils.Decrypt(request["ParentButton"]);
                    btnVoltar.Listeners.Click.Handler += Web.UI.Entity.Controls.Utils.ControlUtils.GetParentButtonClick(ParentButton);
                    btnVoltar.Listeners.Click.Handler += Web.UI.Entity.Controls.Utils.ControlUtils.GetHideParentControl("");
                }
                else
                {
                    btnVoltar.Listeners.Click.Handler += Web.UI.Entity.Controls.Utils.ControlUtils.GetHideParentControl("");
                }

                if (request["FaturamentoKeys"] != null)
                {
                    FaturamentoPrimaryKey = EncryptUtils.Decrypt(request["FaturamentoKeys"]);
                }

            }
            catch (Exception ex)
            {
                Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Rejects an amount above ValorMaximo and otherwise shows what remains. With ValorMaximo
        /// 200 and an amount of 50, the label shows 150. An amount of exactly 200 falls into the
        /// else branch and shows 0. An amount of 250 throws; the error appears as a notification
        /// instead of a message box, and the label is left unchanged.
        /// </summary>
        private void txtValor_Blur(object sender, DirectEventArgs e)
        {
            try
            {
                var valor = this.txtValor.GetDecimalValue();

                if (valor > ValorMaximo)
                    throw new Exception("Valor do vale não pode ser maior que o valor restante.");

                decimal valorRestante = ValorMaximo - valor;
                if (valorRestante > 0)
                    this.lblValorRestante.Text = FormaterUtils.FormatDecimal(ValorMaximo - valor);
                else
                    this.lblValorRestante.Text = FormaterUtils.FormatDecimal(0);
            }
            catch (Exception ex)
            {
                Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotification(ex.Message, Icon.Error, 3500);
            }
        }

        /// <summary>
        /// Checks the amount, the cost centre and the configured voucher payment method before
        /// opening the database. A failure at this stage saves nothing and is reported by the outer
        /// catch, or directly for a non-positive amount.
        /// </summary>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var valor = this.txtValor.GetDecimalValue();

                // Zero and negative amounts are rejected here. An amount above ValorMaximo is not
                // blocked on this path.
                if (valor <= 0)
                {
                    Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
                    return;
                }

                if (this.txtCentroCusto.Text.IsEmpty())
                {
                    // Focus is set first so that the cost-centre field is active once the message
                    // is shown.
                    this.txtCentroCusto.Focus();
                    throw new Exception("É necessário selecionar um centro de custo.");
                }

                var formaPagamento = FormaPagamentoBusiness.GetFormaVale();

                if (formaPagamento == null)
                {
                    throw new Exception("É necessário configurar pelo menos uma forma de pagamento de vale.");
                }

                // The deletion of the previous record and the inserts run in one transaction. Any
                // exception rolls all of them back and is rethrown so the outer catch can display
                // it.
                using (var entityContext = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        entityContext.BeginTransaction();
                        var ValorEntrada = txtValor.GetDecimalValue();

                        // ValorFatura and the instalment use the smaller of the typed value and
                        // ValorMaximo, while ValorPago records the typed value as entered. With
                        // ValorMaximo 60 and an entry of 75, the result is ValorFatura 60 and
                        // ValorPago 75.
                        var valorFaturar = (ValorMaximo > ValorEntrada) ? ValorEntrada : ValorMaximo;

                        var operacao = new OperacaoVO();

                        operacao = entityContext.GetEntityByCriteria(operacao, ExpressionList.New(() => operacao), DetachedCriteria.NewFromKeys(operacao, this.OperacaoPrimaryKey));
                        var operacaoFaturamento = new OperacaoFaturamentoPagarVO();
                        var operacaoFaturamentoParcela = new OperacaoFaturamentoPagarParcelaVO();

                        if (FaturamentoPrimaryKey != null)
                        {
                            operacaoFaturamento = entityContext.GetEntityByCriteria(operacaoFaturamento, ExpressionList.New(() => operacaoFaturamento.Id, () => operacaoFaturamento.Operacao.Id, () => operacaoFaturamento.Operacao.Empresa.Id),
                                DetachedCriteria.NewFromKeys(operacaoFaturamento, FaturamentoPrimaryKey));

                            // Because instalments point to the header, they are deleted before it,
                            // matched on header, operation and company ids together.
                            entityContext.Delete(operacaoFaturamentoParcela, DetachedCriteria.New(() => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Id == operacaoFaturamento.Id,
                                () => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Operacao.Id == operacaoFaturamento.Operacao.Id,
                                () => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Operacao.Empresa.Id == operacaoFaturamento.Operacao.Empresa.Id));

                            entityContext.Delete(operacaoFaturamento, DetachedCriteria.NewFromKeys(operacaoFaturamento, FaturamentoPrimaryKey));

                            // Starting from a new object keeps the deleted record's Id out of the
                            // save that follows.
                            operacaoFaturamento = new OperacaoFaturamentoPagarVO();
                        }

                        operacaoFaturamento.Operacao = operacao;
                        operacaoFaturamento.FormaPagamento = formaPagamento;
                        // A single instalment is created, issued and due at save time.
                        operacaoFaturamento.QtdParcelas = 1;
                        operacaoFaturamento.Tipo = FaturamentoTipoEnum.Vale;

                        var centroCusto = new FinanceiroCentroCustoVO();
                        operacaoFaturamento.CentroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>(ExpressionList.New(() => centroCusto.Id));

                        operacaoFaturamento.ValorPago = ValorEntrada;
                        operacaoFaturamento.ValorFatura = valorFaturar;
                        operacaoFaturamento.IsConfirmado = IsConfirmar;

                        operacaoFaturamento.Emissao = DateTime.Now;
                        // Saved before the instalment, which references this header.
                        entityContext.Save(operacaoFaturamento);


                        operacaoFaturamentoParcela = new OperacaoFaturamentoPagarParcelaVO();

                        operacaoFaturamentoParcela.Valor = valorFaturar;
                        operacaoFaturamentoParcela.OperacaoFaturamentoPagar = operacaoFaturamento;
                        operacaoFaturamentoParcela.Emissao = DateTime.Now;
                        operacaoFaturamentoParcela.Vencimento = DateTime.Now;
                        operacaoFaturamentoParcela.Tipo = operacaoFaturamento.Tipo;

                        entityContext.Save(operacaoFaturamentoParcela);

                        entityContext.CommitTransaction();
                    }
                    catch
                    {
                        entityContext.RollbackTransaction();
                        throw;
                    }
                }




                // Runs only when the transaction committed. With a parent button, its click is
                // fired and the parent is hidden; otherwise the form fields are cleared for
                // another entry.
                if (this.ParentButton != null)
                {
                    Web.UI.Entity.Controls.Utils.ControlUtils.Call(Web.UI.Entity.Controls.Utils.ControlUtils.GetParentButtonClick(ParentButton));
                    Web.UI.Entity.Controls.Utils.ControlUtils.Call(Web.UI.Entity.Controls.Utils.ControlUtils.GetHideParentControl(""));
                }
                else
                {
                    Web.UI.Entity.Controls.Utils.ControlUtils.LimpaTodosOsCamposNoContainer(formPanel);
                }


            }
            catch (Exception ex)
            {
                Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Typed access to the master page; the cast throws when the master is of a different type.
        /// </summary>
        public new WMGenericBase Master
        {
            get
            {
                return ((WMGenericBase)base.Master);
            }
        }
    }
}
