/*
 * Pays part of an atendimento with a vale credit and records it as a one-parcela faturamento.
 * Page_Load runs before the event handlers on every request and rebuilds the page state from
 * encrypted query-string parameters. It also wires the back button. When txtIdControle loses
 * focus, the blur handler checks the vale and pre-fills the amount. btnConfirmar_Click checks the
 * input again and then, inside one transaction, replaces any existing faturamento. It saves a new
 * faturamento with its single parcela. After the commit, control returns to a parent button, or
 * the form is cleared.
 */
namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    using System;
    using System.Collections.Generic;
    using Ext.Net;
    using PelnoDex.Domain.Enums;
    using PelnoDex.Domain.Enums.Financeiro;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.Gui.Web.Pages;
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data;
    using Veltatec.Data.Utils;
    using PelnoDex.Business.Operacoes.Atendimento;
    using PelnoDex.Business.Operacoes.Financeiro;
    using PelnoDex.Business.Operacoes.Financeiro.Credito;
    using PelnoDex.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Domain.Contracts;
    using Veltatec.Data.Framework.Util;

    public partial class FrmAtendimentoFaturamentoVale : WPGenerica
    {
        /// <summary>
        /// These values are rebuilt from the query string on each load, so they are set before any
        /// event handler reads them.
        /// </summary>
        public String OperacaoPrimaryKey { get; set; }
        /// <summary>
        /// Parsed as a pt-BR decimal, this is the remaining amount the vale may cover and the upper
        /// bound for txtValor.
        /// </summary>
        public decimal ValorMaximo { get; set; }
        public String ParentButton { get; set; }
        public String FaturamentoPrimaryKey { get; set; }
        protected String PreVendaPrimaryKey { get; set; }
        /// <summary>
        /// True only when a PreVenda parameter is present; it is copied into IsConfirmado of the
        /// saved faturamento.
        /// </summary>
        protected bool IsConfirmar { get; set; }
        protected bool IsConsultar { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                System.Collections.Specialized.NameValueCollection query = Request.QueryString;

                // Operacao and ValorMaximo are read every time, while PreVenda, ParentButton,
                // FaturamentoKeys and IsConsulta are each optional.
                OperacaoPrimaryKey = EncryptUtils.Decrypt(query["Operacao"]);
                ValorMaximo = EncryptUtils.Decrypt(query["ValorMaximo"]).ToDecimalPTBR();

                if (query["PreVenda"] != null)
                {
                    PreVendaPrimaryKey = EncryptUtils.Decrypt(query["PreVenda"]);
                    IsConfirmar = true;
                }

                if (query["ParentButton"] != null)
                {
                    ParentButton = EncryptUtils.Decrypt(query["ParentButton"]);

                    // The handlers are appended in order, so Voltar first clicks the parent button
                    // and then hides the parent control; without a parent button it only hides.
                    this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                }
                else
                {
                    this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                }

                if (query["FaturamentoKeys"] != null)
                {
                    FaturamentoPrimaryKey = EncryptUtils.Decrypt(query["FaturamentoKeys"]);
                }

                if (query["IsConsulta"] != null)
                {
                    IsConsultar = ConvertibleUtils.ToBoolean(EncryptUtils.Decrypt(query["IsConsulta"]));
                }

                // The blur direct event is attached outside the IsPostBack block, so the server
                // handler is registered again on the postback that delivers the blur.
                this.txtIdControle.DirectEvents.Blur.Event += new ComponentDirectEvent.DirectEventHandler(txtIdControle_Blur);

                // On the first load only, the labels show the remaining amount and a zero credit,
                // and txtValor starts at zero.
                if (!IsPostBack)
                {
                    this.lblValorRestante.Text = FormaterUtils.FormatDecimal(ValorMaximo);
                    txtValor.SetTextValue("0,00", false);

                    this.txtIdControle.Focus();

                    this.txtIdControle.Listeners.KeyUp.Handler += "txtIdControleKeyUp(e)";

                    var atendimentoVO = new AtendimentoVO();
                    atendimentoVO = atendimentoVO.GetEntityByCriteria
                        (
                        Veltatec.Data.Framework.Criteria.ExpressionList.New(() => atendimentoVO.Cliente.Pessoa.Id),
                        DetachedCriteria.NewFromKeys(atendimentoVO, OperacaoPrimaryKey)
                    );
                    this.lblCreditoTotalDoVale.Text = "0,00";
                    // In consultation mode the amount can't be edited and confirmation is hidden.
                    if (IsConsultar)
                    {
                        this.txtValor.Disabled = true;
                        this.btnConfirmar.Visible = false;
                    }
                }

            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        new public WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }

        /// <summary>
        /// An empty code does nothing. A code already used in this operation, or one with no
        /// positive balance, throws an exception, and the catch block below resets the fields.
        /// </summary>
        private void txtIdControle_Blur(object sender, DirectEventArgs e)
        {
            try
            {
                if(!StringUtils.IsEmpty(this.txtIdControle.Text))
                {
                    AtendimentoVO entityAtendimento = new AtendimentoVO();
                    entityAtendimento.SetPrimaryKey(OperacaoPrimaryKey);
                    if (CreditoBusiness.GetValeCreditoUsadoAtendimento(entityAtendimento, this.txtIdControle.Text) > 0)
                        throw new Exception("Vale já utilizado nessa operação.");

                    decimal credito = CreditoBusiness.GetValueCreditoSaltoDisponivel(entityAtendimento, this.txtIdControle.Text);
                    if (credito > 0)
                    {
                        this.lblCreditoTotalDoVale.Text = FormaterUtils.FormatDecimal(credito);
                        // The pre-filled amount is the smaller of the balance and the remaining
                        // value: with ValorMaximo 100 and credito 60 it is 60; with credito 150 it
                        // is 100.
                        this.txtValor.SetTextValue(ValorMaximo > credito ? credito : ValorMaximo, false);
                        this.txtValor.SelectText();
                    }
                    else
                        throw new Exception("Vale inválido ou com saldo insuficiente.");
                }
            }
            catch (Exception exception)
            {
                // Any failure clears the code, the credit label and the amount and puts focus back
                // on the code, so a rejected vale never leaves an amount filled in.
                ControlUtils.ShowNotificationError(exception);
                this.txtIdControle.Clear();
                this.lblCreditoTotalDoVale.Text = "0,00";
                this.txtValor.Text = "0,00";
                this.txtIdControle.Focus();
            }
        }

        /// <summary>
        /// The checks run in order: a code is required, an already used vale ends silently, and the
        /// amount must be above zero and at most ValorMaximo. A vale payment form must also be
        /// configured. Only then does the transaction start.
        /// </summary>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                decimal valor = this.txtValor.GetDecimalValue();
                String valeControle = this.txtIdControle.Text;

                if (StringUtils.IsEmpty(valeControle))
                {
                    this.txtIdControle.Focus();
                    throw new Exception("Código de vale inválido");
                }

                AtendimentoVO entityAtendimento = new AtendimentoVO();
                entityAtendimento.SetPrimaryKey(OperacaoPrimaryKey);

                // Unlike the blur handler, a vale already used here returns without any message
                // and saves nothing.
                if (CreditoBusiness.GetValeCreditoUsadoAtendimento(entityAtendimento, this.txtIdControle.Text) > 0)
                    return;

                if (valor <= 0)
                {
                    this.txtValor.Focus();
                    throw new Exception("O valor deve ser maior que zero.");
                }

                if (valor > ValorMaximo)
                {
                    this.txtValor.Focus();
                    throw new Exception("O valor não pode ser maior que o valor restante.");
                }

                FinanceiroFormaPagamentoVO formaPagamento = FormaPagamentoBusiness.GetFormaVale();

                if (formaPagamento == null)
                    throw new Exception("É necessário configurar pelo menos uma forma de pagamento de vale.");

                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {

                        manager.BeginTransaction();
                        decimal valorPago = this.txtValor.GetDecimalValue();
                        // Amounts above ValorMaximo were rejected above, and valorPago is read
                        // from the same field as valor, so this normally equals valorPago: with
                        // ValorMaximo 80 and 50 entered, both are 50 and no troco is set.
                        decimal valorFatura = ValorMaximo > valorPago ? valorPago : ValorMaximo;

                        entityAtendimento = EntityUtils.GetEntityByCriteria<AtendimentoVO>
                            (
                            manager,
                            entityAtendimento,
                            ExpressionList.New(() => entityAtendimento, () => entityAtendimento.Cliente, () => entityAtendimento.Empresa),
                            DetachedCriteria.NewFromKeys(entityAtendimento, OperacaoPrimaryKey)
                            );

                        // The balance is read again through the open transaction's manager, so the
                        // credit check uses the same unit of work as the save.
                        decimal credito = CreditoBusiness.GetValueCreditoSaltoDisponivel(manager, entityAtendimento, valeControle);

                        if (valor > credito)
                        {
                            throw new Exception("Crédito de vale insuficiente para este valor.");
                        }

                        AtendimentoFaturamentoVO entity = new AtendimentoFaturamentoVO();
                        AtendimentoFaturamentoParcelaVO parcela = new AtendimentoFaturamentoParcelaVO();
                        // When an existing faturamento key is given, it is reloaded to get its
                        // atendimento and empresa ids. Its parcelas are deleted before the
                        // faturamento itself, and a fresh entity then replaces it, so editing
                        // means delete and recreate.
                        if(FaturamentoPrimaryKey != null)
                        {

                            entity = EntityUtils.GetEntityByCriteria<AtendimentoFaturamentoVO>(manager, entity,
                                ExpressionList.New(() => entity.Id, () => entity.Atendimento.Id, () => entity.Atendimento.Empresa.Id),
                                DetachedCriteria.NewFromKeys(entity, FaturamentoPrimaryKey)
                                );
                            manager.Delete(parcela, DetachedCriteria.New
                                (
                                () => parcela.AtendimentoFaturamento.Id == entity.Id, () => parcela.AtendimentoFaturamento.Atendimento.Id == entity.Atendimento.Id, () => parcela.AtendimentoFaturamento.Atendimento.Empresa.Id == entity.Atendimento.Empresa.Id
                                ));

                            manager.Delete(entity, DetachedCriteria.NewFromKeys(entity, FaturamentoPrimaryKey));

                            entity = new AtendimentoFaturamentoVO();
                        }
                        entity.Atendimento = entityAtendimento;
                        entity.FormaPagamento = formaPagamento;
                        entity.QtdParcelas = 1;
                        entity.Tipo = FaturamentoTipoEnum.Vale;
                        entity.ValorPago = valorPago;
                        entity.ValorFatura = valorFatura;

                        if (valorPago > valorFatura)
                        {
                            entity.ValorTroco = valorPago - valorFatura;
                        }
                        // The rateio is computed after the amounts, form and atendimento are set,
                        // because it works from this entity.
                        FormaPagamentoBusiness.SetValorRateio(manager, entity);

                        entity.IsConfirmado = IsConfirmar;
                        entity.ValeControle = valeControle;
                        // The faturamento is saved before the parcela, which references it through
                        // AtendimentoFaturamento.
                        manager.Save(entity);

                        parcela = new AtendimentoFaturamentoParcelaVO();
                        parcela.AtendimentoFaturamento = entity;
                        parcela.Valor = valorFatura;
                        // The rateio is applied to a one-item list because this payment always has
                        // exactly one parcela of valorFatura.
                        FormaPagamentoBusiness.SerValorRateioParcela(manager, new List<AtendimentoFaturamentoParcelaVO>() { parcela }, null);

                        // A vale parcela is issued and due at the same moment.
                        parcela.Emissao = DateTime.Now;
                        parcela.Vencimento = DateTime.Now;
                        parcela.Tipo = FaturamentoTipoEnum.Vale;
                        manager.Save(parcela);

                        manager.CommitTransaction();

                    }
                    catch
                    {
                        // Any error rolls back both the deletions and the inserts, then is
                        // rethrown so the outer catch shows its message.
                        manager.RollbackTransaction();
                        throw;
                    }                    
                }
                
                // Only after a successful commit does the page either trigger the parent button
                // and hide itself, or clear the form for another vale.
                if (ParentButton != null)
                {
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
                    ControlUtils.Call(ControlUtils.GetHideParentControl());

                }
                else
                    ControlUtils.LimpaTodosOsCamposNoContainer(this.formPanel);

            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }
    }
}
