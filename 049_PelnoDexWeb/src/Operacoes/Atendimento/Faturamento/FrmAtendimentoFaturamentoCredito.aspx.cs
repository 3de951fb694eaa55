/*
 * Lets a user pay part of an attendance's remaining amount out of the client's credit balance.
 * Page_Load decrypts the query-string parameters into the page properties, wires the back button,
 * and on first load shows the remaining amount and the client's credit. Pressing Enter in the
 * value box runs txtValor_Blur, which caps the typed value and refreshes both labels.
 * btnConfirmar_Click validates the value and, in one transaction, deletes any billing named by
 * FaturamentoPrimaryKey along with its installments, then saves a new credit billing with one
 * installment. Afterwards it either triggers the parent button or clears the form.
 */
using Veltatec.Base.Utils;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using System.Collections.Generic;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    /// <summary>
    /// The properties are auto-properties with no persistence of their own, so Page_Load refills
    /// them from the query string on every request, postbacks included.
    /// </summary>
    public class FrmAtendimentoFaturamentoCredito : WPGenerica
    {
        #region Controls

        protected PPanel PPanel1;
        protected PButton btnVoltar;
        protected PPanel formPanel;
        protected PLabel lblCreditoTotalDoCliente;
        protected PLabel lblValorRestante;
        protected PTextBox txtValor;
        protected PFormButton btnConfirmar;

        #endregion

        #region Properties
        
        public WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        public string OperacaoPrimaryKey
        {
            get;
            set;
        }

        /// <summary>
        /// Amount still to be billed, parsed from the "ValorMaximo" parameter in pt-BR decimal
        /// format; it is the upper bound for the value typed.
        /// </summary>
        public decimal ValorRestante
        {
            get;
            set;
        }

        /// <summary>
        /// Identifier of a button on the parent page; when present, both the back button and a
        /// successful confirm click it before hiding the parent control.
        /// </summary>
        public string ParentButton
        {
            get;
            set;
        }

        /// <summary>
        /// Key of an existing billing that a confirm replaces; it stays null when the
        /// "FaturamentoKeys" parameter is absent, and then only a new billing is created.
        /// </summary>
        public string FaturamentoPrimaryKey
        {
            get;
            set;
        }

        protected string PreVendaPrimaryKey
        {
            get;
            set;
        }

        /// <summary>
        /// Set only when a "PreVenda" parameter is present and otherwise left false; copied into
        /// IsConfirmado of the saved billing.
        /// </summary>
        protected bool IsConfirmar
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only mode from "IsConsulta": on first load it disables the value box and hides the
        /// confirm button.
        /// </summary>
        protected bool IsConsultar
        {
            get;
            set;
        }

        #endregion

        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                System.Collections.Specialized.NameValueCollection ret = Page.Request.QueryString;

                // "Operacao" and "ValorMaximo" are read without a null check, so a missing or
                // undecryptable value falls into the catch and is shown as an application error.
                OperacaoPrimaryKey = EncryptUtils.Decrypt(ret["Operacao"]);

                ValorRestante = EncryptUtils.Decrypt(ret["ValorMaximo"]).ToDecimalPTBR();

                if (Request.QueryString["PreVenda"] != null)
                {
                    PreVendaPrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PreVenda"]);
                    IsConfirmar = true;
                }

                // With a parent button, closing clicks it and then hides the parent control;
                // without one, closing only hides the parent control.
                if (ret["ParentButton"] != null)
                {
                    ParentButton = EncryptUtils.Decrypt(ret["ParentButton"]);
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl("");
                }
                else
                {
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl("");
                }

                if (ret["FaturamentoKeys"] != null)
                {
                    FaturamentoPrimaryKey = EncryptUtils.Decrypt(ret["FaturamentoKeys"]);
                }

                if (Request.QueryString["IsConsulta"] != null)
                {
                    IsConsultar = EncryptUtils.Decrypt(Request.QueryString["IsConsulta"]).ToBoolean();
                }

                // Registered on every load, postbacks included, so pressing Enter in the box
                // always posts back to txtValor_Blur.
                txtValor.AddOnEnter(new Ext.Net.ComponentDirectEvent.DirectEventHandler(txtValor_Blur));

                if (!Page.IsPostBack)
                {
                    lblValorRestante.Text = ValorRestante.FormatDecimal();

                    if (IsConsultar)
                    {
                        txtValor.Disabled = true;
                        btnConfirmar.Visible = false;
                    }

                    // Only the client's person id is fetched; that is all the credit-balance
                    // lookup in AtualizarCreditoDisponivel needs here.
                    var entity = new AtendimentoVO();
                    entity = EntityUtils.GetEntityByCriteria(entity, ExpressionList.New(() => entity.Cliente.Pessoa.Id)
                        , DetachedCriteria.NewFromKeys(entity, OperacaoPrimaryKey));

                    var creditoDisponivel = AtualizarCreditoDisponivel(entity);

                    // Prefills the box with the smaller amount: with 100 remaining and 60 of
                    // credit the box shows 60, while with 150 of credit the box is left unchanged.
                    if (creditoDisponivel < ValorRestante)
                        txtValor.SetTextValue(creditoDisponivel, false);

                    txtValor.Focus();
                    txtValor.SelectText();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Returns the client's credit balance minus whatever value the box holds, and writes that
        /// figure to the credit label.
        /// </summary>
        private decimal AtualizarCreditoDisponivel(AtendimentoVO entity)
        {
            var valorCredito = CreditoBusiness.GetSaldo(entity);
            var valorPago = txtValor.GetDecimalValue();
            valorCredito -= valorPago;
            lblCreditoTotalDoCliente.Text = valorCredito.FormatDecimal();

            return valorCredito;
        }

        /// <summary>
        /// Runs when Enter is pressed in the value box. The cap is the smaller of remaining amount
        /// and credit. Example: remaining 100, credit 60, typed 80 gives a cap of 60, so the box is
        /// reset to 60, the remaining label shows 40 and the credit label shows 0. Typed 30 leaves
        /// the box as is and shows 70 remaining and 30 credit.
        /// </summary>
        private void txtValor_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            var entity = new AtendimentoVO();
            entity = EntityUtils.GetEntityByCriteria(entity, ExpressionList.New(() => entity.Cliente.Pessoa.Id),
                    DetachedCriteria.NewFromKeys(entity, OperacaoPrimaryKey));

            var creditoDisponivel = CreditoBusiness.GetSaldo(entity);
            var valorRestante = ValorRestante;
            var valorPago = txtValor.GetDecimalValue();
            decimal valorRestanteAux = 0;
            decimal creditoDisponivelAux = 0;

            // The local copy becomes the cap; ValorRestante itself is left unchanged so the labels
            // can subtract from the real remaining amount.
            if (ValorRestante > creditoDisponivel)
            {
                valorRestante = creditoDisponivel;
            }

            if (valorPago > valorRestante)
            {
                valorRestanteAux = ValorRestante - valorRestante;
                creditoDisponivelAux = creditoDisponivel - valorRestante;

                txtValor.SetTextValue(valorRestante, false);
                lblValorRestante.Text = valorRestanteAux.FormatDecimal();
                lblCreditoTotalDoCliente.Text = creditoDisponivelAux.FormatDecimal();
            }
            else
            {
                valorRestanteAux = ValorRestante - valorPago;
                creditoDisponivelAux = creditoDisponivel - valorPago;
                lblValorRestante.Text = valorRestanteAux.FormatDecimal();
                lblCreditoTotalDoCliente.Text = creditoDisponivelAux.FormatDecimal();
            }
        }

        protected void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var valorPago = txtValor.GetDecimalValue();

                // These checks run before any database access, and each failure message reaches
                // the user through the catch at the end.
                if (valorPago == decimal.Zero)
                {
                    throw new Exception("O valor não pode ser zero.");
                }

                if (valorPago < decimal.Zero)
                {
                    throw new Exception("O valor não pode ser negativo.");
                }

                // Checked again here because a value can be typed and confirmed without pressing
                // Enter, which skips the capping in txtValor_Blur.
                if (valorPago > ValorRestante)
                {
                    throw new Exception("O valor não pode ser maior que o valor restante.");
                }

                var formaPagamentoCredito = FormaPagamentoBusiness.GetFormaCredito();

                if (formaPagamentoCredito == null)
                {
                    throw new Exception("É necessário configurar pelo menos uma forma de pagamento de crédito.");
                }

                var entity = new AtendimentoVO();
                // Loads the attendance itself together with its client, since this entity is
                // assigned to the new billing.
                entity = EntityUtils.GetEntityByCriteria(entity, ExpressionList.New(() => entity, () => entity.Cliente)
                    , DetachedCriteria.NewFromKeys(entity, OperacaoPrimaryKey));

                var creditoDisponivel = CreditoBusiness.GetSaldo(entity);

                // Credit is re-read at confirm time, so a balance that changed since the page
                // loaded is still enforced.
                if (valorPago > creditoDisponivel)
                {
                    throw new Exception("Crédito insuficiente para este valor.");
                }

                // Any failure rolls back the whole replacement, both deletions and both saves, and
                // is rethrown to the outer catch for display.
                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        manager.BeginTransaction();

                        // The smaller of remaining amount and value paid, e.g. remaining 100 and
                        // paid 40 gives 40.
                        decimal valorFatura = (ValorRestante > valorPago ? valorPago : ValorRestante);

                        var entityFatura = new AtendimentoFaturamentoVO();
                        var entityFaturaParcela = new AtendimentoFaturamentoParcelaVO();

                        // To replace an existing billing, it is loaded only for its id, attendance
                        // id and company id. Its installments are deleted first, matched on all
                        // three, and then the billing itself. A fresh object is then used so a new
                        // record is saved rather than the deleted one.
                        if (FaturamentoPrimaryKey != null)
                        {
                            entityFatura = EntityUtils.GetEntityByCriteria(manager, entityFatura, ExpressionList.New(() => entityFatura.Id, () => entityFatura.Atendimento.Id
                                , () => entityFatura.Atendimento.Empresa.Id), DetachedCriteria.NewFromKeys(entityFatura, FaturamentoPrimaryKey));
                            
                            manager.Delete(entityFaturaParcela, DetachedCriteria.New(() => entityFaturaParcela.AtendimentoFaturamento.Id == entityFatura.Id
                                , () => entityFaturaParcela.AtendimentoFaturamento.Atendimento.Id == entityFatura.Atendimento.Id
                                , () => entityFaturaParcela.AtendimentoFaturamento.Atendimento.Empresa.Id == entityFatura.Atendimento.Empresa.Id));
                            
                            manager.Delete(entityFatura, DetachedCriteria.NewFromKeys(entityFatura, FaturamentoPrimaryKey));
                            entityFatura = new AtendimentoFaturamentoVO();
                        }

                        // The billing is always a single-installment credit payment using the
                        // configured credit payment method.
                        entityFatura.Atendimento = entity;
                        entityFatura.FormaPagamento = formaPagamentoCredito;
                        entityFatura.QtdParcelas = 1;
                        entityFatura.Tipo = FaturamentoTipoEnum.Credito;
                        entityFatura.ValorPago = valorPago;
                        entityFatura.ValorFatura = valorFatura;

                        if (valorPago > valorFatura)
                        {
                            entityFatura.ValorTroco = valorPago - valorFatura;
                        }

                        FormaPagamentoBusiness.SetValorRateio(manager, entityFatura);

                        entityFatura.IsConfirmado = IsConfirmar;
                        manager.Save(entityFatura);

                        // The one installment carries the whole billed value, and its issue and
                        // due dates are both set to the current time.
                        entityFaturaParcela = new AtendimentoFaturamentoParcelaVO();
                        entityFaturaParcela.AtendimentoFaturamento = entityFatura;
                        entityFaturaParcela.Valor = valorFatura;
                        FormaPagamentoBusiness.SerValorRateioParcela(manager, new List<AtendimentoFaturamentoParcelaVO> { entityFaturaParcela }, null);
                        entityFaturaParcela.Emissao = DateTime.Now;
                        entityFaturaParcela.Vencimento = DateTime.Now;
                        entityFaturaParcela.Tipo = FaturamentoTipoEnum.Credito;
                        manager.Save(entityFaturaParcela);

                        manager.CommitTransaction();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                // Only reached after commit: the parent page is refreshed through its button and
                // hidden, or the form is cleared for another entry.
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
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }
        #endregion
    }
}
