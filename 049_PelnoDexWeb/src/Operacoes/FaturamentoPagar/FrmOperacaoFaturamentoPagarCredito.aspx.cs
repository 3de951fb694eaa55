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
    public partial class FrmOperacaoFaturamentoPagarCredito : WPGenerica
    {
        /// <summary>
        /// Decrypted from the Operacao query parameter on every request. btnConfirmar_Click uses it
        /// to load the operation that the new billing header is attached to.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }
        /// <summary>
        /// The amount still to be settled, decrypted from ValorTotal. It caps ValorFatura and the
        /// instalment value, and it is the starting point for the remaining-amount label.
        /// </summary>
        public decimal ValorMaximo { get; set; }
        /// <summary>
        /// Null unless the ParentButton parameter is present. When set, both Voltar and a
        /// successful confirm run that button's click script in the parent window before hiding it.
        /// </summary>
        public string ParentButton { get; set; }
        /// <summary>
        /// When present, it names an existing billing record. btnConfirmar_Click deletes that
        /// record and its instalments before saving the new one, so confirming again replaces the
        /// record instead of adding a second one.
        /// </summary>
        public string FaturamentoPrimaryKey { get; set; }
        protected string PreVendaPrimaryKey { get; set; }
        protected bool IsConfirmar { get; set; }

        /// <summary>
        /// Runs on every request, postbacks included. The properties above are plain
        /// auto-properties that exist only for this page instance, so they must be rebuilt from the
        /// query string each time. Server-side direct-event handlers must also be attached again on
        /// each request, or the event that triggered the request would not reach them. Any failure
        /// while decoding or wiring is shown as an application error and does not propagate.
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
                // Binds the search field to the cost-centre entity and shows the chosen
                // description in txtCentroCustoDescricao. Lookups open the cost-centre
                // registration page.
                this.txtCentroCusto.SetDataColumn(() => centroCusto, null);
                this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";

                this.txtCentroCusto.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCentroCusto.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                // Pressing Enter in the amount field runs txtValor_Blur so the remaining-amount
                // label follows the typed value.
                this.txtValor.AddOnEnter(new ComponentDirectEvent.DirectEventHandler(txtValor_Blur));

                // Defaults are applied only on the first load, so a postback does not overwrite
                // what the user typed. The amount starts at the full ValorMaximo, which leaves a
                // remainder of zero.
                if (!IsPostBack)
                {
                    this.lblValorRestante.Text = FormaterUtils.FormatDecimal(this.ValorMaximo);
                    this.txtValor.SetTextValue(this.ValorMaximo, false);
                    this.txtCentroCusto.Focus();
                }

                // Voltar always hides the parent control. With a parent button, it first fires
                // that button's click so the caller can react.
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
        /// Checks the typed amount against ValorMaximo and shows what is left. With ValorMaximo
        /// 150, typing 40 shows 110 and typing 150 reaches the else branch and shows 0. Typing 160
        /// throws, so a message box appears and the label keeps its previous text. The else branch
        /// is reached only when the amount equals ValorMaximo, because anything larger throws
        /// first.
        /// </summary>
        private void txtValor_Blur(object sender, DirectEventArgs e)
        {
            try
            {
                var valor = this.txtValor.GetDecimalValue();

                if (valor > ValorMaximo)
                    throw new Exception("Valor do crédito não pode ser maior que o valor restante.");

                decimal valorRestante = ValorMaximo - valor;
                if (valorRestante > 0)
                    this.lblValorRestante.Text = FormaterUtils.FormatDecimal(ValorMaximo - valor);
                else
                    this.lblValorRestante.Text = FormaterUtils.FormatDecimal(0);
            }
            catch (Exception ex)
            {
                Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// All validation runs before any database work. A missing cost centre or a missing credit
        /// payment method therefore writes nothing, and those checks throw so the outer catch can
        /// show the message.
        /// </summary>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var valor = this.txtValor.GetDecimalValue();

                // Zero and negative amounts are rejected before the save.
                if (valor <= 0)
                {
                    Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
                    return;
                }

                if (this.txtCentroCusto.Text.IsEmpty())
                {
                    // Focus moves to the cost-centre field before the throw, so that field is
                    // active when the message appears.
                    this.txtCentroCusto.Focus();
                    throw new Exception("É necessário selecionar um centro de custo.");
                }

                var formaPagamento = FormaPagamentoBusiness.GetFormaCredito();

                if (formaPagamento == null)
                {
                    throw new Exception("É necessário configurar pelo menos uma forma de pagamento de crédito.");
                }


                // Deleting the old record and inserting the new one share one transaction. If any
                // step throws, the rollback also undoes the deletion, and the exception is
                // rethrown to the outer catch.
                using (var entityContext = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        entityContext.BeginTransaction();
                        var ValorEntrada = txtValor.GetDecimalValue();

                        // Caps the billed amount at ValorMaximo, while ValorPago keeps the typed
                        // value. With ValorMaximo 100, an entry of 120 gives ValorFatura 100 and
                        // ValorPago 120; an entry of 80 gives 80 for both.
                        var valorFaturar = (ValorMaximo > ValorEntrada) ? ValorEntrada : ValorMaximo;

                        var operacao = new OperacaoVO();

                        operacao = entityContext.GetEntityByCriteria<OperacaoVO>(operacao, ExpressionList.New(() => operacao), DetachedCriteria.NewFromKeys(operacao, this.OperacaoPrimaryKey));
                        var operacaoFaturamento = new OperacaoFaturamentoPagarVO();
                        var operacaoFaturamentoParcela = new OperacaoFaturamentoPagarParcelaVO();

                        if (FaturamentoPrimaryKey != null)
                        {

                            operacaoFaturamento = entityContext.GetEntityByCriteria<OperacaoFaturamentoPagarVO>(operacaoFaturamento, ExpressionList.New(() => operacaoFaturamento.Id, () => operacaoFaturamento.Operacao.Id, () => operacaoFaturamento.Operacao.Empresa.Id),
                                DetachedCriteria.NewFromKeys(operacaoFaturamento, FaturamentoPrimaryKey));

                            // Instalments refer to the header through OperacaoFaturamentoPagar, so
                            // they are deleted first, matched on header, operation and company
                            // ids. The header is deleted afterwards.
                            entityContext.Delete(operacaoFaturamentoParcela, DetachedCriteria.New(() => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Id == operacaoFaturamento.Id,
                                () => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Operacao.Id == operacaoFaturamento.Operacao.Id,
                                () => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Operacao.Empresa.Id == operacaoFaturamento.Operacao.Empresa.Id));

                            entityContext.Delete(operacaoFaturamento, DetachedCriteria.NewFromKeys(operacaoFaturamento, FaturamentoPrimaryKey));

                            // A fresh object is used so the save below does not carry the Id of
                            // the record just deleted.
                            operacaoFaturamento = new OperacaoFaturamentoPagarVO();
                        }

                        operacaoFaturamento.Operacao = operacao;
                        operacaoFaturamento.FormaPagamento = formaPagamento;
                        // There is always exactly one instalment, and it is issued and due at the
                        // moment of saving.
                        operacaoFaturamento.QtdParcelas = 1;
                        operacaoFaturamento.Tipo = FaturamentoTipoEnum.Credito;

                        var centroCusto = new FinanceiroCentroCustoVO();
                        operacaoFaturamento.CentroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>(ExpressionList.New(() => centroCusto.Id));

                        operacaoFaturamento.ValorPago = ValorEntrada;
                        operacaoFaturamento.ValorFatura = valorFaturar;
                        operacaoFaturamento.IsConfirmado = IsConfirmar;

                        operacaoFaturamento.Emissao = DateTime.Now;
                        // The header is saved before the instalment because the instalment points
                        // to it.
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

                // Reached only after a successful commit; any exception skips this step and goes
                // to the catch below.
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
        /// Gives typed access to the master page. The cast throws if the page runs under a master
        /// of another type.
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
