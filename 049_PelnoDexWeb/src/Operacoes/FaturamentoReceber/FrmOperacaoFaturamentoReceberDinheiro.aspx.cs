/*
 * Records one cash payment against an operation as a receivable billing with a single installment.
 * Page_Load runs on every request, postbacks included, and reloads the encrypted query-string
 * values into the page properties before any event handler reads them. It also wires the treasury
 * and cost-centre lookups. txtValor_Blur compares the typed amount with ValorMaximo to show change
 * and the amount still due. btnConfirmar_Click validates the input, then in one transaction
 * deletes any billing named by FaturamentoKeys along with its installments and saves the new
 * billing and its installment. It then either notifies the parent dialog or clears the form.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Linq.Expressions;


namespace PelnoDex.Web.Operacoes.FaturamentoReceber
{
    public partial class FrmOperacaoFaturamentoReceberDinheiro : WPGenerica
    {
        public bool IsDevolucao { get; set; }
        public bool IsGerarFinanceiro { get; set; }
        public string OperacaoPrimaryKey { get; set; }
        public decimal ValorMaximo { get; set; }
        public string ParentButton { get; set; }
        public string FaturamentoPrimaryKey { get; set; }
        protected string PreVendaPrimaryKey { get; set; }
     
        protected bool IsConfirmar { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                var request = Page.Request.QueryString;
                // Each query-string value arrives encrypted and is decrypted before use;
                // ValorTotal is also parsed into a decimal by ToDecimalPTBR.
                OperacaoPrimaryKey = EncryptUtils.Decrypt(request["Operacao"]);
                ValorMaximo = EncryptUtils.Decrypt(request["ValorTotal"]).ToDecimalPTBR();

                // Only the key's presence is checked, so any value, even an empty one, turns the
                // flag on.
                if (request["IsGerarFinanceiro"] != null)
                {
                    IsGerarFinanceiro = true;
                }

                if (request["IsDevolucao"] != null)
                {
                    IsDevolucao = true;
                }

                // This lookup setup sits outside the !IsPostBack block, so it is applied again on
                // every request.
                var tesouraria = new FinanceiroTesourariaVO();
                this.txtTesouraria.SetDataColumn(() => tesouraria);
                this.txtTesouraria.DefaultTextControl = this.txtTesourariaDescricao;
                this.txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                // Only treasuries whose Ativo is true are offered; the cost-centre lookup below
                // gets no such pre-filter.
                this.txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true);
                this.txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                var centroCusto = new FinanceiroCentroCustoVO();
                this.txtCentroCusto.SetDataColumn(() => centroCusto);
                this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                this.txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Pressing Enter in the amount box runs txtValor_Blur as a server event, which
                // refreshes the change and remaining labels.
                this.txtValor.AddOnEnter(this.txtValor_Blur);

                // On first display the whole total is shown as still due, change is zero, and the
                // amount box is pre-filled with the total.
                if (!IsPostBack)
                {
                    this.lblValorRestante.Text = ValorMaximo.FormatDecimal();
                    this.lblTroco.Text = 0.FormatDecimal();
                    this.txtValor.SetTextValue(ValorMaximo);
                    // When financial entries are generated, the treasury and cost-centre groups
                    // are made visible and focus starts on the treasury; otherwise focus goes to
                    // the amount with its text selected.
                    if (IsGerarFinanceiro)
                    {
                        cpfTesouraria.Hidden = false;
                        this.txtTesouraria.Focus();
                        cpfCentroCusto.Hidden = false;
                    }
                    else
                    {
                        this.txtValor.Focus();
                        txtValor.SelectText();
                    }
                }

                // With a parent button, the back button first runs that button's click script and
                // then hides the parent control; without one, it only hides.
                if (request["ParentButton"] != null)
                {
                    ParentButton = EncryptUtils.Decrypt(request["ParentButton"]);
                    this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                }
                else
                {
                    this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                }

                // FaturamentoKeys names an existing billing, which btnConfirmar_Click deletes and
                // replaces.
                if (request["FaturamentoKeys"] != null)
                {
                    FaturamentoPrimaryKey = EncryptUtils.Decrypt(request["FaturamentoKeys"]);
                }
            }
            catch (Exception ex)
            {
               // Any failure here, such as a bad decryption or parse, is shown as an application
               // error, and the properties keep whatever was set before the failure.
               ControlUtils.ShowApplicationError(ex.Message);
            }
        }

     
             /// <summary>
             /// With ValorMaximo 100, typing 120 shows change 20 and nothing remaining, typing 70
             /// shows change 0 and 30 remaining, and typing 100 shows 0 for both.
             /// </summary>
             private void txtValor_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            var valor = txtValor.GetDecimalValue();
            if (valor > ValorMaximo)
            {
                lblTroco.Text = (valor - ValorMaximo).FormatDecimal();
                lblValorRestante.Text = 0.FormatDecimal();
            }
            else
            {
                lblTroco.Text = 0.FormatDecimal();
                var diferenca = ValorMaximo - valor;
                // A difference of exactly zero falls to the else branch and shows 0 remaining.
                if (diferenca > 0)
                    lblValorRestante.Text = (ValorMaximo - valor).FormatDecimal();
                else
                    lblValorRestante.Text = 0.FormatDecimal();
            }
        }


        protected void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var valorRestante = txtValor.GetDecimalValue();

                // A zero or negative amount is refused before any database work, so no empty or
                // reversed billing is written.
                if (valorRestante <= 0)
                {
                    ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
                    return;
                }


                // A cost centre is required only when financial entries are generated; the
                // treasury is not checked. The exception is caught below and shown as a message
                // box.
                if (IsGerarFinanceiro)
                {
                    if (StringUtils.IsEmpty(txtCentroCusto.Text))
                    {
                        this.txtCentroCusto.Focus();
                        throw new Exception("É necessário selecionar um centro de custo.");
                    }
                }

                // Every delete and save below shares this transaction; any exception rolls it back
                // and is rethrown to the outer catch.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                        var valorPago = txtValor.GetDecimalValue();

                        // The stored amount is capped at the total due, so change is never
                        // recorded: with ValorMaximo 100, paying 120 stores 100 and paying 70
                        // stores 70.
                        var valor = ValorMaximo > valorPago ? valorPago : ValorMaximo;

                        // For a return the stored amount is negated, so 100 becomes -100.
                        if (IsDevolucao)
                        {
                            valor = valor * -1;
                            valorPago = valorPago * -1;
                        }

                        var operacao = new OperacaoVO();
                        // Loads the operation identified by the decrypted Operacao key.
                        operacao = EntityUtils.GetEntityByCriteria(em, operacao, ExpressionList.New(() => operacao), DetachedCriteria.NewFromKeys(operacao, OperacaoPrimaryKey));

                        var operacaoFaturamento = new OperacaoFaturamentoReceberVO();
                        var operacaoFaturamentoParcela = new OperacaoFaturamentoReceberParcelaVO();

                        // When replacing a billing, its Id, operation Id and company Id are loaded
                        // first. Its installments are then deleted by matching all three, the
                        // billing itself is deleted, and a fresh object is used for the new
                        // record.
                        if (FaturamentoPrimaryKey != null)
                        {
                            operacaoFaturamento = EntityUtils.GetEntityByCriteria(em, operacaoFaturamento, ExpressionList.New(() => operacaoFaturamento.Id, () => operacaoFaturamento.Operacao.Id, () => operacaoFaturamento.Operacao.Empresa.Id), DetachedCriteria.NewFromKeys(operacaoFaturamento, FaturamentoPrimaryKey));
                            em.Delete(operacaoFaturamentoParcela, DetachedCriteria.New(() => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Id == operacaoFaturamento.Id, () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Operacao.Id == operacaoFaturamento.Operacao.Id, () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Operacao.Empresa.Id == operacaoFaturamento.Operacao.Empresa.Id));
                            em.Delete(operacaoFaturamento, DetachedCriteria.NewFromKeys(operacaoFaturamento, FaturamentoPrimaryKey));
                            operacaoFaturamento = new OperacaoFaturamentoReceberVO();
                        }

                        operacaoFaturamento.Operacao = operacao;
                        // A cash billing is always recorded as an upfront payment method with one
                        // installment of type Dinheiro.
                        operacaoFaturamento.FormaPagamento = PelnoDex.Business.Operacoes.Financeiro.FormaPagamentoBusiness.GetFormaAvista();
                        operacaoFaturamento.QtdParcelas = 1;
                        operacaoFaturamento.Tipo = FaturamentoTipoEnum.Dinheiro;
                        var tesouraria = new FinanceiroCentroCustoVO();
                        // Only the Id of the treasury and of the cost centre selected in the
                        // lookups is requested.
                        operacaoFaturamento.Tesouraria = txtTesouraria.GetEntity<FinanceiroTesourariaVO>(ExpressionList.New(() => tesouraria.Id));
                        var centroCusto = new FinanceiroCentroCustoVO();
                        operacaoFaturamento.CentroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>(ExpressionList.New(() => centroCusto.Id));
                        // The paid amount and the invoiced amount both take the same capped,
                        // possibly negated value.
                        operacaoFaturamento.ValorPago = valor;
                        operacaoFaturamento.ValorFatura = valor;
                        operacaoFaturamento.IsConfirmado = IsConfirmar;
                        operacaoFaturamento.IsDevolucao = IsDevolucao;
                        em.Save(operacaoFaturamento);

                        // The single installment carries the whole value, with issue and due dates
                        // both set to now. It is saved after the billing it references.
                        operacaoFaturamentoParcela = new OperacaoFaturamentoReceberParcelaVO();
                        operacaoFaturamentoParcela.Valor = valor;
                        operacaoFaturamentoParcela.OperacaoFaturamentoReceber = operacaoFaturamento;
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



                // This runs only after a successful commit. With a parent button, the parent's
                // click is fired and the parent control hidden; otherwise every field in the form
                // is cleared for the next entry.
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
                // Validation messages and database errors alike reach the user through this
                // message box.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #region geração master
        /// <summary>
        /// Retorna a Master Page respectiva
        /// </summary>
        public new WMGenericBase Master
        {
            // Casts the base master page to WMGenericBase; any other master type throws an
            // InvalidCastException.
            get { return (WMGenericBase)base.Master; }
        }
        #endregion
    }
}
