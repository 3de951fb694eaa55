/*
 * Records a cash payment against a service operation. Page_Load decrypts query-string values into
 * the page's properties, then seeds the amount field and the remaining and change labels.
 * txtValor_Blur recalculates those labels from the typed amount against ValorMaximo.
 * btnConfirmar_Click works inside one transaction: it deletes any existing billing and its
 * installments, then saves a new one-installment cash billing capped at ValorMaximo and, if
 * requested, generates a partial payment. Afterwards it either fires the parent button and hides
 * the parent control, or clears the form.
 */
using System;
using System.Collections.Generic;
using Ext.Net;
using Veltatec.Data;
using Veltatec.Data.Utils;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Core;
using PelnoDex.Business.Enums;

namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class FrmAtendimentoFaturamentoDinheiro : WPGenerica
    {
        /// <summary>
        /// These properties are rebuilt from the encrypted query string in Page_Load on every
        /// request, postbacks included, so the event handlers read freshly decoded values rather
        /// than saved page state.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }
        public decimal ValorMaximo { get; set; }
        public string ParentButton { get; set; }
        public string FaturamentoPrimaryKey { get; set; }
        protected string PreVendaPrimaryKey { get; set; }

        /// <summary>
        /// IsConfirmar becomes the saved billing's IsConfirmado flag. IsConsultar switches the page
        /// to read-only on first load.
        /// </summary>
        protected bool IsConfirmar { get; set; }
        protected bool IsPagamentoParcial { get; set; }
        protected bool IsConsultar { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                var vValores = Request.QueryString;
                OperacaoPrimaryKey = EncryptUtils.Decrypt(vValores["Operacao"]);

                // ValorMaximo is the amount due, and it caps what is recorded as paid; anything
                // typed above it is treated as change.
                ValorMaximo = ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(vValores["ValorMaximo"]));

                // Only the presence of a PreVenda key matters to the save: it marks the billing as
                // confirmed.
                if (Request.QueryString["PreVenda"] != null)
                {
                    PreVendaPrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PreVenda"]);

                    IsConfirmar = true;
                }

                if (Request.QueryString["IsPagamentoParcial"] != null)
                {
                    IsPagamentoParcial = EncryptUtils.Decrypt(Request.QueryString["IsPagamentoParcial"]).ToBoolean();
                }

                if (Request.QueryString["IsConsulta"] != null)
                {
                    IsConsultar = EncryptUtils.Decrypt(Request.QueryString["IsConsulta"]).ToBoolean();
                }

                // Pressing Enter runs the same recalculation as leaving the field. It is
                // registered on every request so the handler exists on postbacks.
                txtValor.AddOnEnter(new ComponentDirectEvent.DirectEventHandler(txtValor_Blur));

                // On first load only: the full amount is both prefilled and shown as remaining,
                // with change 0, and the text is selected so typing replaces it.
                if (!IsPostBack)
                {
                    lblValorRestante.Text = FormaterUtils.FormatDecimal(ValorMaximo);
                    lblTroco.Text = FormaterUtils.FormatDecimal(0);

                    txtValor.SetTextValue(ValorMaximo);
                    txtValor.Focus();
                    txtValor.SelectText();

                    if (IsConsultar)
                    {
                        // In consult mode the amount can't be edited and the confirm button is
                        // hidden, so nothing can be saved.
                        txtValor.Disabled = true;
                        btnConfirmar.Visible = false;
                    }
                }

                // The parent button's click script is appended before the hide script, so the
                // parent reacts before the window closes; without a parent button the back button
                // only hides.
                if (vValores["ParentButton"] != null)
                {
                    ParentButton = EncryptUtils.Decrypt(vValores["ParentButton"]);
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl("");
                }
                else
                {
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl("");
                }

                // When editing an existing billing, its saved ValorPago replaces the prefilled
                // maximum on first load.
                if (vValores["FaturamentoKeys"] != null)
                {
                    FaturamentoPrimaryKey = EncryptUtils.Decrypt(vValores["FaturamentoKeys"]);

                    if (!IsPostBack)
                    {
                        var atendimentoFaturamento = new AtendimentoFaturamentoVO();

                        atendimentoFaturamento = EntityUtils.GetEntityByCriteria(atendimentoFaturamento,
                            ExpressionList.New(() => atendimentoFaturamento.ValorPago),
                            DetachedCriteria.NewFromKeys(atendimentoFaturamento, FaturamentoPrimaryKey));

                        txtValor.SetTextValue(atendimentoFaturamento.ValorPago);

                        // Called directly with null arguments, which the method never reads, so
                        // the labels match the loaded amount.
                        txtValor_Blur(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any load failure is shown as an application error instead of propagating.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Example with ValorMaximo 100: typing 150 shows change 50 and remaining 0; typing 60
        /// shows change 0 and remaining 40; typing 100 shows 0 for both.
        /// </summary>
        void txtValor_Blur(object sender, DirectEventArgs e)
        {
            var valor = txtValor.GetDecimalValue();

            if (valor > ValorMaximo)
            {
                lblTroco.Text = FormaterUtils.FormatDecimal(valor - ValorMaximo);
                lblValorRestante.Text = FormaterUtils.FormatDecimal(0);
            }
            else
            {
                lblTroco.Text = FormaterUtils.FormatDecimal(0);
                var restante = ValorMaximo - valor;

                // In this branch valor never exceeds ValorMaximo, so restante is zero only when
                // the amounts are equal.
                if (restante > 0)
                {
                    lblValorRestante.Text = FormaterUtils.FormatDecimal(ValorMaximo - valor);
                }
                else
                {
                    lblValorRestante.Text = FormaterUtils.FormatDecimal(0);
                }
            }
        }

        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Blocks a zero or negative amount.
                if (txtValor.GetDecimalValue() <= 0)
                {
                    ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
                    return;
                }

                var valorRecebido = txtValor.GetDecimalValue();

                // Paid amount is the smaller of received and due: with 80 due and 100 received, 80
                // is paid and 20 becomes change.
                var valorPagamento = ValorMaximo > valorRecebido ? valorRecebido : ValorMaximo;

                // All deletes and saves share this entity manager's transaction. Any exception
                // rolls back and is rethrown to the outer catch, which shows its message.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                        
                        var atendimento = new AtendimentoVO();
                        // Loads only the operation's Id, company Id and client Id, found by
                        // OperacaoPrimaryKey.
                        atendimento = EntityUtils.GetEntityByCriteria(em, atendimento,
                            ExpressionList.New(() => atendimento.Id, () => atendimento.Empresa.Id, () => atendimento.Cliente.Id),
                            DetachedCriteria.NewFromKeys(atendimento, OperacaoPrimaryKey));


                        var atendimentoFaturamento = new AtendimentoFaturamentoVO();
                        var atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                        // Replacing an existing billing: installments tied to its key are removed
                        // first, then the billing row itself.
                        if (FaturamentoPrimaryKey != null)
                        {
                            atendimentoFaturamento.SetPrimaryKey(FaturamentoPrimaryKey);

                            em.Delete(atendimentoFaturamentoParcela, DetachedCriteria.New(() => atendimentoFaturamentoParcela.AtendimentoFaturamento.Id == atendimentoFaturamento.Id,
                                                                                          () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Id == atendimentoFaturamento.Atendimento.Id,
                                                                                          () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Empresa.Id == atendimentoFaturamento.Atendimento.Empresa.Id));

                            em.Delete(atendimentoFaturamento, DetachedCriteria.NewFromKeys(atendimentoFaturamento, FaturamentoPrimaryKey));

                            // The new billing starts from a fresh instance, not the one carrying
                            // the deleted key.
                            atendimentoFaturamento = new AtendimentoFaturamentoVO();
                        }
                        


                        atendimentoFaturamento.Atendimento = atendimento;

                        // Cash is always saved as an upfront payment in one installment, typed as
                        // Dinheiro.
                        atendimentoFaturamento.FormaPagamento = FormaPagamentoBusiness.GetFormaAvista();
                        atendimentoFaturamento.QtdParcelas = 1;
                        atendimentoFaturamento.Tipo = FaturamentoTipoEnum.Dinheiro;

                        // Paid and invoiced amounts are both the capped value. ValorTroco is set
                        // only when more was received, and otherwise keeps its default.
                        atendimentoFaturamento.ValorPago = valorPagamento;

                        atendimentoFaturamento.ValorFatura = valorPagamento;

                        if (valorRecebido > valorPagamento)
                        {
                            atendimentoFaturamento.ValorTroco = valorRecebido - valorPagamento;
                        }

                        // Called after the amounts are filled in and before the save, since it
                        // receives the populated billing.
                        FormaPagamentoBusiness.SetValorRateio(em, atendimentoFaturamento);

                        atendimentoFaturamento.IsConfirmado = IsConfirmar;

                        // The billing is saved before its installment, which references it.
                        em.Save(atendimentoFaturamento);

                        atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                        atendimentoFaturamentoParcela.AtendimentoFaturamento = atendimentoFaturamento;
                        atendimentoFaturamentoParcela.Valor = valorPagamento;

                        // The single installment is passed as a one-element list to the same
                        // apportioning helper used for installment lists.
                        FormaPagamentoBusiness.SerValorRateioParcela(em, new List<AtendimentoFaturamentoParcelaVO>() { atendimentoFaturamentoParcela }, null);

                        // Issue and due dates are both the current time, since the cash is settled
                        // on the spot.
                        atendimentoFaturamentoParcela.Emissao = DateTime.Now;
                        atendimentoFaturamentoParcela.Vencimento = DateTime.Now;
                        atendimentoFaturamentoParcela.Tipo = FaturamentoTipoEnum.Dinheiro;

                        em.Save(atendimentoFaturamentoParcela);

                        // The partial payment is generated inside the same transaction, so a
                        // failure there also undoes the billing just saved.
                        if (IsPagamentoParcial)
                        {
                            var args = new AtendimentoFaturamentoParcialArgs()
                            {
                                AtendimentoFaturamento = atendimentoFaturamento,
                                AtendimentoFaturamentoParcelaList = new List<AtendimentoFaturamentoParcelaVO>() { atendimentoFaturamentoParcela }
                            };

                            // The billing and its one installment are passed to the
                            // partial-payment generation, with the logged-in user and the
                            // operation, as a partial sale.
                            VendaBusiness.GerarPagamentoParcial(em, Page.GetUsuarioLogado(), atendimento, args, TipoOperacaoFinanceiraEnum.VendaParcial);
                        }

                        

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Runs only after a successful commit; mirrors the back button's parent flow, or
                // else empties the form's fields.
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

        /// <summary>
        /// Exposes the master page under its concrete type.
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return (Gui.Master.Pages.WMGenericBase)base.Master;
            }
        }
    }
}
