/*
 * Lets a service order's user enter final discount, surcharge and other-expense amounts, split
 * into product and service sides, and apply them after the supervisor release flow runs. The
 * parent calls Initialize first to hand over the order, the billing control, the release control,
 * callbacks and a hidden field. OnLoad then wires the buttons, shows the panels the company's
 * preferences allow, and fills the fields from the stored totals. Each Apply button stores an
 * encrypted operation tag in the hidden field and starts the release check. On the next request,
 * OnLoad reads the tag to re-attach the matching apply method, which validates, recalculates,
 * deletes ungenerated billings, saves and reloads a grid.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Controls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;

namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class UcAtendimentoDescontoAcrescimoOutrasDespesas : CustomUserControl
    {
        /// <summary>
        /// Base pixel width of the product and service panels when only the discount sub-panel is
        /// shown. Each optional sub-panel that becomes visible adds 235 to it.
        /// </summary>
        private const int WIDTH_PANEL_PADRAO = 252;

        /// <summary>
        /// Static cache behind SupervisorDescontoMaximoGeralExpressionList. It is shared by every
        /// instance of the control and built on first access.
        /// </summary>
        private static ICollection<Expression<Func<object>>> supervisorDescontoMaximoGeralExpressionList;

        /// <summary>
        /// The order passed to Initialize. Apply and check methods use only its primary key and
        /// Empresa, and reload the rest from storage when they need it.
        /// </summary>
        private AtendimentoVO Atendimento { get; set; }
        private UcAtendimentoFaturamento UcAtendimentoFaturamento { get; set; }
        private UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        /// <summary>
        /// Callback that persists the order after a final adjustment has been applied to its items.
        /// It runs only when saveAtendimento is true.
        /// </summary>
        private Action SaveAtendimento { get; set; }
        /// <summary>
        /// Grid reload callbacks. Initialize does not null-check them, which is why they are called
        /// with ?.Invoke.
        /// </summary>
        private Action ReloadGridAtemdimentoItens { get; set; }
        private Action ReloadGridAtemdimentoServicos { get; set; }
        private PPanel ParentPanel { get; set; }
        /// <summary>
        /// Hidden field carrying the encrypted tag of the pending operation between requests. Apply
        /// methods reset it to null in their finally blocks.
        /// </summary>
        private PHidden HiddenTipoFinalizacao { get; set; }

        /// <summary>
        /// Set only when Initialize has passed all of its null checks. OnLoad throws if it is still
        /// false, so Initialize must run before this control's load.
        /// </summary>
        private bool _correctlyInitialized = false;

        /// <summary>
        /// Copies every collaborator from the args object and then rejects nulls, so the fields are
        /// already assigned when an ArgumentNullException is thrown. The two grid reload actions
        /// are the only members taken without a check, so they may be null. The initialized flag is
        /// raised only after every check has passed.
        /// </summary>
        public void Initialize(UcAtendimentoDescontoAcrescimoOutrasDespesasArgs ucAtendimentoDescontoAcrescimoOutrasDespesasArgs)
        {
            Atendimento = ucAtendimentoDescontoAcrescimoOutrasDespesasArgs.Atendimento;
            UcAtendimentoFaturamento = ucAtendimentoDescontoAcrescimoOutrasDespesasArgs.UcAtendimentoFaturamento;
            OperacaoLiberacaoControl = ucAtendimentoDescontoAcrescimoOutrasDespesasArgs.OperacaoLiberacaoControl;
            SaveAtendimento = ucAtendimentoDescontoAcrescimoOutrasDespesasArgs.SaveAtendimento;
            ReloadGridAtemdimentoItens = ucAtendimentoDescontoAcrescimoOutrasDespesasArgs.ReloadGridAtemdimentoItens;
            ReloadGridAtemdimentoServicos = ucAtendimentoDescontoAcrescimoOutrasDespesasArgs.ReloadGridAtemdimentoServicos;
            ParentPanel = ucAtendimentoDescontoAcrescimoOutrasDespesasArgs.ParentPanel;
            HiddenTipoFinalizacao = ucAtendimentoDescontoAcrescimoOutrasDespesasArgs.HiddenTipoFinalizacao;

            if (Atendimento == null)
            {
                throw new ArgumentNullException("Atendimento");
            }

            if (UcAtendimentoFaturamento == null)
            {
                throw new ArgumentNullException("UcAtendimentoFaturamento");
            }

            if (OperacaoLiberacaoControl == null)
            {
                throw new ArgumentNullException("OperacaoLiberacaoControl");
            }

            if (SaveAtendimento == null)
            {
                throw new ArgumentNullException("SaveAtendimento");
            }

            if (ParentPanel == null)
            {
                throw new ArgumentNullException("ParentPanel");
            }

            if (HiddenTipoFinalizacao == null)
            {
                throw new ArgumentNullException("HiddenTipoFinalizacao");
            }

            _correctlyInitialized = true;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Fails fast with the control's ID if the parent has not called Initialize
            // successfully before this control loads.
            if (!_correctlyInitialized)
            {
                throw new Exception("O controle UcAtendimentoDescontoAcrescimoOutrasDespesas [" + ID + "] não foi inicializado corretamente.");
            }

            // When TimesLoaded exceeds 1, all event wiring and first-render setup below is
            // skipped.
            if (TimesLoaded > 1)
            {
                return;
            }

            //Preferencias
            EmpresaVO empresa = Atendimento.Empresa;

            // Server-side delegate subscriptions made in a click handler do not survive to the
            // next request. The hidden tag records which operation was pending, so this chain
            // re-subscribes the matching apply method to LiberacaoAceita. The hidden value is
            // decrypted and compared against each literal tag in turn. If the tag is null or
            // matches nothing, no handler is attached.
            if (EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenTipoFinalizacao.StatelessValue)) == "desconto-servico")
            {
                OperacaoLiberacaoControl.LiberacaoAceita += () => AplicarDescontoAtendimentoServico();
            }
            else if (EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenTipoFinalizacao.StatelessValue)) == "desconto-produto")
            {
                // Only the product discount also gets a SupervisorPodeLiberar check, which limits
                // the percentage to the supervisor's maximum. The other five operations attach
                // only their apply method.
                OperacaoLiberacaoControl.SupervisorPodeLiberar += new Func<SupervisorOperacionalVO, SupervisorOperacaoLiberacaoVO, bool>(SupervisorPodeLiberar_ConfirmarProduto);
                OperacaoLiberacaoControl.LiberacaoAceita += () => AplicarDescontoAtendimentoProduto();
            }
            else if (EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenTipoFinalizacao.StatelessValue)) == "acrescimo-servico")
            {
                OperacaoLiberacaoControl.LiberacaoAceita += () => AplicarAcrescimoAtendimentoServico();
            }
            else if (EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenTipoFinalizacao.StatelessValue)) == "acrescimo-produto")
            {
                OperacaoLiberacaoControl.LiberacaoAceita += () => AplicarAcrescimoAtendimentoProduto();
            }
            else if (EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenTipoFinalizacao.StatelessValue)) == "outra-despesas-servico")
            {
                OperacaoLiberacaoControl.LiberacaoAceita += () => AplicarOutrasDespesasAtendimentoServico();
            }
            else if (EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenTipoFinalizacao.StatelessValue)) == "outra-despesas-produto")
            {
                OperacaoLiberacaoControl.LiberacaoAceita += () => AplicarOutrasDespesasAtendimentoProduto();
            }

            #region Botoes Apis

            // Each button gets a server handler for its direct event and a client script string in
            // Complete. That script runs in the browser after the server call returns. This wiring
            // sits outside the IsPostBack block because server subscriptions must be redone on
            // every request.
            btnAplicarDescontoAtendimentoServico.DirectEvents.Click.Event += btnAplicarDescontoAtendimentoServico_Click;
            btnAplicarDescontoAtendimentoServico.DirectEvents.Click.Complete += "btnDescontoNextFocusServico();";

            btnAplicarDescontoAtendimentoProduto.DirectEvents.Click.Event += btnAplicarDescontoAtendimentoProduto_Click;
            btnAplicarDescontoAtendimentoProduto.DirectEvents.Click.Complete += "btnDescontoNextFocusProduto();";

            btnAplicarAcrescimoAtendimentoServico.DirectEvents.Click.Event += btnAplicarAcrescimoAtendimentoServico_Click;
            btnAplicarAcrescimoAtendimentoServico.DirectEvents.Click.Complete += "btnAcrescimoNextFocusServico();";

            btnAplicarAcrescimoAtendimentoProduto.DirectEvents.Click.Event += btnAplicarAcrescimoAtendimentoProduto_Click;
            btnAplicarAcrescimoAtendimentoProduto.DirectEvents.Click.Complete += "btnAcrescimoNextFocusProduto();";

            btnAplicarOutrasDespesasAtendimentoServico.DirectEvents.Click.Event += btnAplicarOutrasDespesasAtendimentoServico_Click;
            btnAplicarOutrasDespesasAtendimentoServico.DirectEvents.Click.Complete += "btnOutrasDespesasNextFocusServico();";

            btnAplicarOutrasDespesasAtendimentoProduto.DirectEvents.Click.Event += btnAplicarOutrasDespesasAtendimentoProduto_Click;
            btnAplicarOutrasDespesasAtendimentoProduto.DirectEvents.Click.Complete += "btnOutrasDespesasNextFocusProduto();";

            #endregion

            // Panel visibility, widths, blur scripts and initial values are set only on the first
            // render of the page, not on postbacks.
            if (!IsPostBack)
            {
                int widthPanelIncreaseProduto = 0;
                int widthPanelIncreaseServico = 0;

                // When the parent panel is activated, the browser focuses the product discount
                // percentage field.
                ParentPanel.Listeners.Activate.Handler = string.Format("{0}.focus();", txtDescontoPercentualProdutoFinal.ClientID);

                // The service side is shown only when HasPermission passes for the company. The
                // flag passed to it is true only for orders of type OrdemServico. Without that
                // permission, the service surcharge and other-expense panels stay hidden whatever
                // the preferences say.
                bool hasPermissionTipoServico = OrdemServicoBusiness.HasPermission(empresa, Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico);

                if (hasPermissionTipoServico)
                {
                    pnlServicoOperacoes.Show();

                    if (PreferenciaEmpresaOrdemServicoBusiness.IsUsaAcrescimoServicoAtendimento(empresa))
                    {
                        pnlOperacaoAcrescimoServico.Show();

                        // Example: if both service surcharge and service other expenses are
                        // enabled, the service panel width becomes 252 + 235 + 235 = 722.
                        widthPanelIncreaseServico += 235;
                    }

                    if (PreferenciaEmpresaOrdemServicoBusiness.IsUsaOutrasDespesasServicoAtendimento(empresa))
                    {
                        pnlOperacaoOutrasDespesasServico.Show();

                        widthPanelIncreaseServico += 235;
                    }
                }

                // Product surcharge and other-expense panels depend only on the company's
                // attendance preferences, with no service-type permission check.
                if (PreferenciaEmpresaAtendimentoBusiness.IsUsaAcrescimoAtendimento(empresa))
                {
                    pnlOperacaoAcrescimoProduto.Show();

                    widthPanelIncreaseProduto += 235;
                }

                if (PreferenciaEmpresaAtendimentoBusiness.IsUsaOutrasDespesasAtendimento(empresa))
                {
                    pnlOperacaoOutrasDespesasProduto.Show();

                    widthPanelIncreaseProduto += 235;
                }

                // The numeric sums are cast to Unit, which gives pixel widths.
                pnlProdutoOperacoes.Width = (Unit)(WIDTH_PANEL_PADRAO + widthPanelIncreaseProduto);
                pnlServicoOperacoes.Width = (Unit)(WIDTH_PANEL_PADRAO + widthPanelIncreaseServico);

                // On blur, each of the twelve fields calls its own client-side function, named
                // after the field's kind and side.
                txtDescontoPercentualServicoFinal.Listeners.Blur.Handler = "getDescontoPercentualServico();";
                txtDescontoPercentualProdutoFinal.Listeners.Blur.Handler = "getDescontoPercentualProduto();";
                txtDescontoValorServicoFinal.Listeners.Blur.Handler = "getDescontoValorServico();";
                txtDescontoValorProdutoFinal.Listeners.Blur.Handler = "getDescontoValorProduto();";
                txtAcrescimoPercentualServicoFinal.Listeners.Blur.Handler = "getAcrescimoPercentualServico();";
                txtAcrescimoPercentualProdutoFinal.Listeners.Blur.Handler = "getAcrescimoPercentualProduto();";
                txtAcrescimoValorServicoFinal.Listeners.Blur.Handler = "getAcrescimoValorServico();";
                txtAcrescimoValorProdutoFinal.Listeners.Blur.Handler = "getAcrescimoValorProduto();";
                txtOutrasDespesasPercentualServicoFinal.Listeners.Blur.Handler = "getOutrasDespesasPercentualServico();";
                txtOutrasDespesasPercentualProdutoFinal.Listeners.Blur.Handler = "getOutrasDespesasPercentualProduto();";
                txtOutrasDespesasValorServicoFinal.Listeners.Blur.Handler = "getOutrasDespesasValorServico();";
                txtOutrasDespesasValorProdutoFinal.Listeners.Blur.Handler = "getOutrasDespesasValorProduto();";

                // Each stored final total is loaded through AtendimentoBusiness and written into
                // its value field. The percentage fields are derived from these values below.
                decimal descontoValorProdutoFinal = AtendimentoBusiness.GetTotalDescontoProdutoFinal(Atendimento);
                txtDescontoValorProdutoFinal.SetTextValue(descontoValorProdutoFinal);

                decimal descontoValorServicoFinal = AtendimentoBusiness.GetTotalDescontoServicoFinal(Atendimento);
                txtDescontoValorServicoFinal.SetTextValue(descontoValorServicoFinal);

                decimal acrescimoValorProdutoFinal = AtendimentoBusiness.GetTotalAcrescimoProdutoFinal(Atendimento);
                txtAcrescimoValorProdutoFinal.SetTextValue(acrescimoValorProdutoFinal);

                decimal acrescimoValorServicoFinal = AtendimentoBusiness.GetTotalAcrescimoServicoFinal(Atendimento);
                txtAcrescimoValorServicoFinal.SetTextValue(acrescimoValorServicoFinal);

                decimal outrasDespesasValorProdutoFinal = AtendimentoBusiness.GetTotalOutrasDespesasProdutoFinal(Atendimento);
                txtOutrasDespesasValorProdutoFinal.SetTextValue(outrasDespesasValorProdutoFinal);

                decimal outrasDespesasValorServicoFinal = AtendimentoBusiness.GetTotalOutrasDespesasServicoFinal(Atendimento);
                txtOutrasDespesasValorServicoFinal.SetTextValue(outrasDespesasValorServicoFinal);

                // These net totals, taken without the final discount, are the base for the
                // percentages shown on first render.
                decimal valorTotalLiquidoSemDescontoFinalServico = AtendimentoBusiness.GetValorTotalLiquidoSemDescontoFinalServico(Atendimento);
                decimal valorTotalLiquidoSemDescontoFinalProduto = AtendimentoBusiness.GetValorTotalLiquidoSemDescontoFinalProduto(Atendimento);

                // Percentages are filled only when the base is positive, which avoids a decimal
                // division by zero. With a zero or negative base, the percentage fields keep
                // whatever the markup gave them. Example: a service discount of 50 on a base of
                // 1000 shows 50 * 100 / 1000 = 5.
                if (valorTotalLiquidoSemDescontoFinalServico > 0)
                {
                    txtDescontoPercentualServicoFinal.SetTextValue((descontoValorServicoFinal * 100) / valorTotalLiquidoSemDescontoFinalServico);
                    txtAcrescimoPercentualServicoFinal.SetTextValue((acrescimoValorServicoFinal * 100) / valorTotalLiquidoSemDescontoFinalServico);
                    txtOutrasDespesasPercentualServicoFinal.SetTextValue((outrasDespesasValorServicoFinal * 100) / valorTotalLiquidoSemDescontoFinalServico);
                }

                if (valorTotalLiquidoSemDescontoFinalProduto > 0)
                {
                    txtDescontoPercentualProdutoFinal.SetTextValue((descontoValorProdutoFinal * 100) / valorTotalLiquidoSemDescontoFinalProduto);
                    txtAcrescimoPercentualProdutoFinal.SetTextValue((acrescimoValorProdutoFinal * 100) / valorTotalLiquidoSemDescontoFinalProduto);
                    txtOutrasDespesasPercentualProdutoFinal.SetTextValue((outrasDespesasValorProdutoFinal * 100) / valorTotalLiquidoSemDescontoFinalProduto);
                }
            }
        }

        /// <summary>
        /// These getters expose the current value fields as decimals, so that the owning page can
        /// read what the user typed. They return what GetDecimalValue gives for an empty field.
        /// </summary>
        public decimal GetDescontoValorServicoFinal()
        {
            return txtDescontoValorServicoFinal.GetDecimalValue();
        }

        public decimal GetDescontoValorProdutoFinal()
        {
            return txtDescontoValorProdutoFinal.GetDecimalValue();
        }

        public decimal GetAcrescimoValorServicoFinal()
        {
            return txtAcrescimoValorServicoFinal.GetDecimalValue();
        }

        public decimal GetAcrescimoValorProdutoFinal()
        {
            return txtAcrescimoValorProdutoFinal.GetDecimalValue();
        }

        public decimal GetOutrasDespesasValorServicoFinal()
        {
            return txtOutrasDespesasValorServicoFinal.GetDecimalValue();
        }

        public decimal GetOutrasDespesasValorProdutoFinal()
        {
            return txtOutrasDespesasValorProdutoFinal.GetDecimalValue();
        }

        /// <summary>
        /// Passing true hides all six Apply buttons and passing false shows them again. The input
        /// fields stay as they are.
        /// </summary>
        public void BloquearBotoes(bool value)
        {
            btnAplicarDescontoAtendimentoServico.Visible = !value;
            btnAplicarDescontoAtendimentoProduto.Visible = !value;
            btnAplicarAcrescimoAtendimentoServico.Visible = !value;
            btnAplicarAcrescimoAtendimentoProduto.Visible = !value;
            btnAplicarOutrasDespesasAtendimentoServico.Visible = !value;
            btnAplicarOutrasDespesasAtendimentoProduto.Visible = !value;
        }

        /// <summary>
        /// Refreshes the visible fields and the hidden fields from an order object. Unlike OnLoad,
        /// these percentages come from FinancialsUtils.GetPercentualValue applied to the gross
        /// product and service totals. The hidden fields receive the net totals plus both the
        /// item-level and final amounts of each adjustment, formatted as decimal strings and sent
        /// through SetValueCall.
        /// </summary>
        public void AtualizarDadosInterface(AtendimentoVO atendimento)
        {
            //Desconto
            txtDescontoPercentualServicoFinal.SetTextValue(FinancialsUtils.GetPercentualValue(atendimento.ValorTotalBrutoServico, atendimento.DescontoServicoValorFinal));
            txtDescontoValorServicoFinal.SetTextValue(atendimento.DescontoServicoValorFinal);
            txtDescontoPercentualProdutoFinal.SetTextValue(FinancialsUtils.GetPercentualValue(atendimento.ValorTotalBrutoProduto, atendimento.DescontoProdutoValorFinal));
            txtDescontoValorProdutoFinal.SetTextValue(atendimento.DescontoProdutoValorFinal);
            
            //Acrescimo
            txtAcrescimoPercentualServicoFinal.SetTextValue(FinancialsUtils.GetPercentualValue(atendimento.ValorTotalBrutoServico, atendimento.AcrescimoServicoValorFinal));
            txtAcrescimoValorServicoFinal.SetTextValue(atendimento.AcrescimoServicoValorFinal);
            txtAcrescimoPercentualProdutoFinal.SetTextValue(FinancialsUtils.GetPercentualValue(atendimento.ValorTotalBrutoProduto, atendimento.AcrescimoProdutoValorFinal));
            txtAcrescimoValorProdutoFinal.SetTextValue(atendimento.AcrescimoProdutoValorFinal);
            
            //Outras despesas
            txtOutrasDespesasPercentualServicoFinal.SetTextValue(FinancialsUtils.GetPercentualValue(atendimento.ValorTotalBrutoServico, atendimento.OutrasDespesasServicoValorFinal));
            txtOutrasDespesasValorServicoFinal.SetTextValue(atendimento.OutrasDespesasServicoValorFinal);
            txtOutrasDespesasPercentualProdutoFinal.SetTextValue(FinancialsUtils.GetPercentualValue(atendimento.ValorTotalBrutoProduto, atendimento.OutrasDespesasProdutoValorFinal));
            txtOutrasDespesasValorProdutoFinal.SetTextValue(atendimento.OutrasDespesasProdutoValorFinal);

            //Hiddens
            hiddenProdutoTotalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.ValorTotalLiquidoProduto));
            hiddenServicoTotalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.ValorTotalLiquidoServico));

            hiddenProdutoDescontoValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.DescontoProdutoValor));
            hiddenServicoDescontoValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.DescontoServicoValor));
            hiddenProdutoDescontoFinalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.DescontoProdutoValorFinal));
            hiddenServicoDescontoFinalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.DescontoServicoValorFinal));

            hiddenProdutoAcrescimoValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.AcrescimoProdutoValor));
            hiddenServicoAcrescimoValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.AcrescimoServicoValor));
            hiddenProdutoAcrescimoFinalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.AcrescimoProdutoValorFinal));
            hiddenServicoAcrescimoFinalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.AcrescimoServicoValorFinal));

            hiddenServicoOutrasDespesasValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.OutrasDespesasServicoValor));
            hiddenProdutoOutrasDespesasValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.OutrasDespesasProdutoValor));
            hiddenServicoOutrasDespesasFinalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.OutrasDespesasServicoValorFinal));
            hiddenProdutoOutrasDespesasFinalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.OutrasDespesasProdutoValorFinal));
        }

        /// <summary>
        /// Clears all twelve final-adjustment fields, then resets the order's final discount,
        /// surcharge and other expenses through AtendimentoBusiness. Of those three reset calls,
        /// only the last passes true. Finally it deletes the billings not yet generated, and passes
        /// atualizarTotaisAtendimento on to that call.
        /// </summary>
        public void ZerarDescontoAcrescimoOutrasDespesasFinalEExcluirFaturamentos(AtendimentoVO atendimento, bool atualizarTotaisAtendimento)
        {
            //Zerar interface
            ZerarProdutoDescontoAcrescimoOutrasDespesasFinalInterface();
            ZerarServicoDescontoAcrescimoOutrasDespesasFinalInterface();

            //Zerar atendimento
            AtendimentoBusiness.ZerarDescontoFinalAtendimento(atendimento, false);
            AtendimentoBusiness.ZerarAcrescimoFinalAtendimento(atendimento, false);
            AtendimentoBusiness.ZerarOutrasDespesasFinalAtendimento(atendimento, true);

            //Excluir
            UcAtendimentoFaturamento.ExcluirEAtualizarTodosFaturamentosNaoGerados(atualizarTotaisAtendimento);
        }

        /// <summary>
        /// Writes zero into both the percentage and value fields of every product adjustment. It
        /// touches only the interface, not the order.
        /// </summary>
        private void ZerarProdutoDescontoAcrescimoOutrasDespesasFinalInterface()
        {
            txtDescontoPercentualProdutoFinal.SetTextValue(0);
            txtDescontoValorProdutoFinal.SetTextValue(0);

            txtAcrescimoPercentualProdutoFinal.SetTextValue(0);
            txtAcrescimoValorProdutoFinal.SetTextValue(0);

            txtOutrasDespesasPercentualProdutoFinal.SetTextValue(0);
            txtOutrasDespesasValorProdutoFinal.SetTextValue(0);
        }

        private void ZerarServicoDescontoAcrescimoOutrasDespesasFinalInterface()
        {
            txtDescontoPercentualServicoFinal.SetTextValue(0);
            txtDescontoValorServicoFinal.SetTextValue(0);

            txtAcrescimoPercentualServicoFinal.SetTextValue(0);
            txtAcrescimoValorServicoFinal.SetTextValue(0);

            txtOutrasDespesasPercentualServicoFinal.SetTextValue(0);
            txtOutrasDespesasValorServicoFinal.SetTextValue(0);
        }

        #region BOTÕES GERENCIAMENTOS DESCONTO

        /// <summary>
        /// Sets the hidden tag so that OnLoad can re-attach the apply method on a later request. It
        /// then subscribes the apply method and the check method, clears the release control and
        /// calls OnVerificarLiberacoes. The handlers are attached before that last call. Any
        /// exception is shown to the user in a message box instead of being propagated.
        /// </summary>
        private void btnAplicarDescontoAtendimentoServico_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                HiddenTipoFinalizacao.StatelessValue = EncryptUtils.Encrypt("desconto-servico");

                OperacaoLiberacaoControl.LiberacaoAceita += new Action(() => AplicarDescontoAtendimentoServico());
                OperacaoLiberacaoControl.VerificarLiberacoes += new Action(() => VerificarDescontoLiberacoesServico());
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Same sequence for the product discount, using the desconto-produto tag and the product
        /// check and apply methods.
        /// </summary>
        private void btnAplicarDescontoAtendimentoProduto_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                HiddenTipoFinalizacao.StatelessValue = EncryptUtils.Encrypt("desconto-produto");

                OperacaoLiberacaoControl.LiberacaoAceita += new Action(() => AplicarDescontoAtendimentoProduto());
                OperacaoLiberacaoControl.VerificarLiberacoes += new Action(() => VerificarDescontoLiberacoesProduto());
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #endregion

        #region BOTÕES GERENCIAMENTOS ACRESCIMO

        /// <summary>
        /// Same sequence for the service surcharge. Its check only requires the order to have
        /// service items.
        /// </summary>
        private void btnAplicarAcrescimoAtendimentoServico_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                HiddenTipoFinalizacao.StatelessValue = EncryptUtils.Encrypt("acrescimo-servico");

                OperacaoLiberacaoControl.LiberacaoAceita += new Action(() => AplicarAcrescimoAtendimentoServico());
                OperacaoLiberacaoControl.VerificarLiberacoes += new Action(() => VerificarAcrescimoLiberacoesServico());
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Same sequence for the product surcharge, using the acrescimo-produto tag.
        /// </summary>
        private void btnAplicarAcrescimoAtendimentoProduto_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                HiddenTipoFinalizacao.StatelessValue = EncryptUtils.Encrypt("acrescimo-produto");

                OperacaoLiberacaoControl.LiberacaoAceita += new Action(() => AplicarAcrescimoAtendimentoProduto());
                OperacaoLiberacaoControl.VerificarLiberacoes += new Action(() => VerificarAcrescimoLiberacoesProduto());
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #endregion

        #region BOTÕES GERENCIAMENTOS Outras despesas

        /// <summary>
        /// Same sequence for service other expenses, using the outra-despesas-servico tag.
        /// </summary>
        private void btnAplicarOutrasDespesasAtendimentoServico_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                HiddenTipoFinalizacao.StatelessValue = EncryptUtils.Encrypt("outra-despesas-servico");

                OperacaoLiberacaoControl.LiberacaoAceita += new Action(() => AplicarOutrasDespesasAtendimentoServico());
                OperacaoLiberacaoControl.VerificarLiberacoes += new Action(() => VerificarOutrasDespesasLiberacoesServico());
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Same sequence for product other expenses, using the outra-despesas-produto tag.
        /// </summary>
        private void btnAplicarOutrasDespesasAtendimentoProduto_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                HiddenTipoFinalizacao.StatelessValue = EncryptUtils.Encrypt("outra-despesas-produto");

                OperacaoLiberacaoControl.LiberacaoAceita += new Action(() => AplicarOutrasDespesasAtendimentoProduto());
                OperacaoLiberacaoControl.VerificarLiberacoes += new Action(() => VerificarOutrasDespesasLiberacoesProduto());
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #endregion

        #region SERVICO

        //Desconto
        private void VerificarDescontoLiberacoesServico(AtendimentoVO atendimento = null, IList<ServicoItemVO> atendimentoServicoList = null)
        {
            // When called without an order, this reads a fresh copy from storage by the primary
            // key of the initialized Atendimento. Only the listed fields are read, so the
            // partial-billing comparison uses stored totals and not this control's in-memory
            // object.
            if (atendimento == null)
            {
                AtendimentoVO atendimentoRefresh = new AtendimentoVO();                
                atendimento = EntityUtils.GetEntityByCriteria(atendimentoRefresh,
                    ExpressionList.New(
                        () => atendimentoRefresh.Id,
                        () => atendimentoRefresh.Empresa.Id,
                        () => atendimentoRefresh.ValorTotalLiquido, //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                        () => atendimentoRefresh.ValorTotalLiquidoProduto, //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                        () => atendimentoRefresh.ValorTotalLiquidoServico, //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                        () => atendimentoRefresh.DescontoProdutoValor,  //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                        () => atendimentoRefresh.DescontoProdutoValorFinal,  //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                        () => atendimentoRefresh.DescontoServicoValor,  //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                        () => atendimentoRefresh.DescontoServicoValorFinal),  //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                    DetachedCriteria.NewFromKeys(atendimentoRefresh, this.Atendimento.PrimaryKey));
            }
            
            if (atendimentoServicoList == null)
            {
                atendimentoServicoList = AtendimentoBusiness.GetAtendimentoServicoList(atendimento);
            }

            // An order without service items cannot receive a service discount. The exception
            // message is what the caller's catch shows to the user.
            if (atendimentoServicoList.Count == 0)
            {
                throw new Exception("Este atendimento não possui serviços.");
            }

            //Se os items do atendimento serão faturados parcial total não será permitido ultrapassar o valor que já foi gerado faturamento
            if (PreferenciaEmpresaAtendimentoBusiness.IsRealizarPagamentoParcial(atendimento.Empresa))
            {
                // Adds back the old final service discount and subtracts the newly typed one from
                // the order's overall net total, then compares the result with the amount already
                // billed. Example: net 1000, old discount 50 and new 200 give 1000 + 50 - 200 =
                // 850. If 900 is already billed, the available amount is -50 and the check throws.
                decimal descontoValorServicoInformado = txtDescontoValorServicoFinal.GetDecimalValue();
                decimal valorTotalLiquidoServicoFaturamentoGerado = AtendimentoFaturamentoBusiness.GetTotalLancado(atendimento, null, true);
                decimal valorTotalLiquidoServico = atendimento.ValorTotalLiquido;
                decimal valorTotalLiquidoServicoSemDescontoAntigo = atendimento.DescontoServicoValorFinal;
                decimal valorTotalLiquidoServicoComDescontoNovo = valorTotalLiquidoServico + valorTotalLiquidoServicoSemDescontoAntigo - descontoValorServicoInformado;
                decimal valorDisponivel = valorTotalLiquidoServicoComDescontoNovo - valorTotalLiquidoServicoFaturamentoGerado;

                if (valorDisponivel < 0)
                {
                    throw new Exception($"Não é possível dar desconto abaixo do valor do faturamento já lançado.\nValor com novo desconto: R${valorTotalLiquidoServicoComDescontoNovo:0.00}\nValor faturamento já gerado: R${valorTotalLiquidoServicoFaturamentoGerado:0.00}");
                }
            }
        }

        /// <summary>
        /// Runs after the release is accepted. Both fields are read first. Then the method loads
        /// the order and the service items if they were not supplied, and checks again, so a
        /// failing check aborts before anything changes. After the business logic spreads the
        /// percentage and value across the items, the flags decide whether to delete ungenerated
        /// billings, save and reload the service grid. Errors become a message box, and the hidden
        /// tag is always cleared.
        /// </summary>
        private void AplicarDescontoAtendimentoServico(AtendimentoVO atendimento = null, IList<ServicoItemVO> servicoItemList = null, bool saveAtendimento = true, bool excluirTodosFaturamento = true, bool gridReload = true)
        {
            try
            {
                decimal descontoPercentualServicoFinal = txtDescontoPercentualServicoFinal.GetDecimalValue();
                decimal descontoValorServicoFinal = txtDescontoValorServicoFinal.GetDecimalValue();

                if (atendimento == null)
                {
                    AtendimentoVO atendimentoRefresh = new AtendimentoVO();
                    atendimento = EntityUtils.GetEntityByCriteria(atendimentoRefresh,
                        ExpressionList.New(
                            () => atendimentoRefresh.Id,
                            () => atendimentoRefresh.Empresa.Id,
                            () => atendimentoRefresh.ValorTotalLiquido, //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.ValorTotalLiquidoProduto, //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.ValorTotalLiquidoServico, //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.DescontoProdutoValor,  //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.DescontoProdutoValorFinal,  //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.DescontoServicoValor,  //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.DescontoServicoValorFinal),  //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                        DetachedCriteria.NewFromKeys(atendimentoRefresh, this.Atendimento.PrimaryKey));
                }

                if (servicoItemList == null)
                {
                    servicoItemList = AtendimentoBusiness.GetAtendimentoServicoList(atendimento);
                }

                // The check is repeated here because the apply method can also be reached from
                // OnLoad's re-subscription without passing through the button click.
                VerificarDescontoLiberacoesServico(atendimento, servicoItemList);
                
                AtendimentoBusiness.ExecutarLogicaDescontoFinalAtendimentoServico(servicoItemList, descontoPercentualServicoFinal, descontoValorServicoFinal);

                if (excluirTodosFaturamento)
                {
                    // The argument is the negation of saveAtendimento. Totals are updated by the
                    // billing control only when this method will not save the order itself
                    // afterwards.
                    UcAtendimentoFaturamento.ExcluirEAtualizarTodosFaturamentosNaoGerados(!saveAtendimento);
                }

                if (saveAtendimento)
                {
                    SaveAtendimento();
                }

                if (gridReload)
                {
                    ReloadGridAtemdimentoServicos?.Invoke();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
            finally
            {
                // Clearing the tag in finally, on success or failure, stops a later postback from
                // re-subscribing this apply method.
                HiddenTipoFinalizacao.StatelessValue = null;
            }
        }

        //Acrescimo
        private void VerificarAcrescimoLiberacoesServico(AtendimentoVO atendimento = null, IList<ServicoItemVO> atendimentoServicoList = null)
        {
            // This check builds a bare AtendimentoVO that holds only the primary key, which is
            // enough to list the service items. No other field is loaded because no
            // partial-billing check follows.
            if (atendimento == null)
            {
                atendimento = new AtendimentoVO();
                atendimento.SetPrimaryKey(this.Atendimento.PrimaryKey);
            }
            
            if (atendimentoServicoList == null)
            {
                atendimentoServicoList = AtendimentoBusiness.GetAtendimentoServicoList(atendimento);
            }

            if (atendimentoServicoList.Count == 0)
            {
                throw new Exception("Este atendimento não possui serviço.");
            }
        }

        /// <summary>
        /// Same flow as the service discount, but the order is not reloaded from storage. Only the
        /// key-only instance is needed to fetch the items, and
        /// ExecutarLogicaAcrescimoFinalAtendimentoServico receives both the percentage and the
        /// value from the fields.
        /// </summary>
        private void AplicarAcrescimoAtendimentoServico(AtendimentoVO atendimento = null, IList<ServicoItemVO> servicoItemList = null, bool saveAtendimento = true, bool excluirTodosFaturamento = true, bool gridReload = true)
        {
            try
            {
                decimal acrescimoPercentualServicoFinal = txtAcrescimoPercentualServicoFinal.GetDecimalValue();
                decimal acrescimoValorServicoFinal = txtAcrescimoValorServicoFinal.GetDecimalValue();

                if (atendimento == null)
                {
                    atendimento = new AtendimentoVO();
                    atendimento.SetPrimaryKey(this.Atendimento.PrimaryKey);
                }

                if (servicoItemList == null)
                {
                    servicoItemList = AtendimentoBusiness.GetAtendimentoServicoList(atendimento);
                }

                // Repeats the item-count check so that an order without services shows the message
                // and changes nothing.
                VerificarAcrescimoLiberacoesServico(atendimento, servicoItemList);
                
                AtendimentoBusiness.ExecutarLogicaAcrescimoFinalAtendimentoServico(servicoItemList, acrescimoPercentualServicoFinal, acrescimoValorServicoFinal);


                if (excluirTodosFaturamento)
                {
                    UcAtendimentoFaturamento.ExcluirEAtualizarTodosFaturamentosNaoGerados(!saveAtendimento);
                }

                if (saveAtendimento)
                {
                    SaveAtendimento();
                }

                if (gridReload)
                {
                    ReloadGridAtemdimentoServicos?.Invoke();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
            finally
            {
                HiddenTipoFinalizacao.StatelessValue = null;
            }
        }

        //Outras Despesas
        private void VerificarOutrasDespesasLiberacoesServico(AtendimentoVO atendimento = null, IList<ServicoItemVO> atendimentoServicoList = null)
        {
            // Rejects an order without service items before other expenses are applied. It uses a
            // key-only order when none is supplied.
            if (atendimento == null)
            {
                atendimento = new AtendimentoVO();
                atendimento.SetPrimaryKey(this.Atendimento.PrimaryKey);
            }
            
            if (atendimentoServicoList == null)
            {
                atendimentoServicoList = AtendimentoBusiness.GetAtendimentoServicoList(atendimento);
            }

            if (atendimentoServicoList.Count == 0)
            {
                throw new Exception("Este atendimento não possui serviço.");
            }
        }

        /// <summary>
        /// Applies service other expenses with the same read, check, recalculate, delete, save and
        /// reload order as the other service operations. The service grid is reloaded at the end.
        /// </summary>
        private void AplicarOutrasDespesasAtendimentoServico(AtendimentoVO atendimento = null, IList<ServicoItemVO> servicoItemList = null, bool saveAtendimento = true, bool excluirTodosFaturamento = true, bool gridReload = true)
        {
            try
            {
                decimal outrasDespesasPercentualServicoFinal = txtOutrasDespesasPercentualServicoFinal.GetDecimalValue();
                decimal outrasDespesasValorServicoFinal = txtOutrasDespesasValorServicoFinal.GetDecimalValue();

                if (atendimento == null)
                {
                    atendimento = new AtendimentoVO();
                    atendimento.SetPrimaryKey(this.Atendimento.PrimaryKey);
                }

                if (servicoItemList == null)
                {
                    servicoItemList = AtendimentoBusiness.GetAtendimentoServicoList(atendimento);
                }

                VerificarOutrasDespesasLiberacoesServico(atendimento, servicoItemList);

                AtendimentoBusiness.ExecutarLogicaOutrasDespesasFinalAtendimentoServico(servicoItemList, outrasDespesasPercentualServicoFinal, outrasDespesasValorServicoFinal);

                if (excluirTodosFaturamento)
                {
                    UcAtendimentoFaturamento.ExcluirEAtualizarTodosFaturamentosNaoGerados(!saveAtendimento);
                }

                if (saveAtendimento)
                {
                    SaveAtendimento();
                }

                if (gridReload)
                {
                    ReloadGridAtemdimentoServicos?.Invoke();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
            finally
            {
                HiddenTipoFinalizacao.StatelessValue = null;
            }
        }

        #endregion

        #region PRODUTO

        /// <summary>
        /// Lists the supervisor fields to load: user id, user name and maximum overall discount.
        /// The lambdas capture a local placeholder only to name property paths. Because the backing
        /// field is static, the list built on the first call is reused by every later call and
        /// every instance.
        /// </summary>
        private static ICollection<Expression<Func<object>>> SupervisorDescontoMaximoGeralExpressionList
        {
            get
            {
                SupervisorOperacionalVO supervisor = new SupervisorOperacionalVO();

                // The null-coalescing assignment builds the list only when the cache is empty, so
                // it is created once per application domain.
                supervisorDescontoMaximoGeralExpressionList = supervisorDescontoMaximoGeralExpressionList ?? ExpressionList.New(
                    () => supervisor.Usuario.Id,
                    () => supervisor.Usuario.Nome,
                    () => supervisor.DescontoMaximoGeral);

                return supervisorDescontoMaximoGeralExpressionList;
            }
        }

        /// <summary>
        /// Release guard for the product discount. It fills the supervisor with the listed fields
        /// and rejects the release when the typed product discount percentage is greater than the
        /// supervisor's maximum, showing the supervisor's name and limit. Example: 12 against a
        /// maximum of 10 is refused, while exactly 10 is allowed.
        /// </summary>
        private bool SupervisorPodeLiberar_ConfirmarProduto(SupervisorOperacionalVO supervisor, SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            supervisor = EntityUtils.FillEntity(supervisor, SupervisorDescontoMaximoGeralExpressionList);

            decimal descontoPercentual = txtDescontoPercentualProdutoFinal.GetDecimalValue();
            if (descontoPercentual > supervisor.DescontoMaximoGeral)
            {
                ControlUtils.ShowNotificationError(string.Format("O desconto máximo permitido para o supervisor '{0}' é de {1}%.", supervisor.DefaultText, supervisor.DescontoMaximoGeral));
                return false;
            }

            return true;

        }

        //Desconto
        /// <summary>
        /// The product twin of the service check: an order without items is refused, and with
        /// partial billing the new final discount may not take the net total below what is
        /// already billed.
        /// </summary>
        private void VerificarDescontoLiberacoesProduto(AtendimentoVO atendimento = null, IList<AtendimentoItemVO> atendimentoItemList = null)
        {
            // Reads only the key, the company, the overall net total and the product final
            // discount. Those are all the partial-billing comparison below needs.
            if (atendimento == null)
            {
                AtendimentoVO atendimentoRefresh = new AtendimentoVO();
                atendimento = EntityUtils.GetEntityByCriteria(atendimentoRefresh,
                    ExpressionList.New(
                        () => atendimentoRefresh.Id,
                        () => atendimentoRefresh.Empresa.Id,
                        () => atendimentoRefresh.ValorTotalLiquido,
                        () => atendimentoRefresh.DescontoProdutoValorFinal),
                    DetachedCriteria.NewFromKeys(atendimentoRefresh, this.Atendimento.PrimaryKey));
            }

            if (atendimentoItemList == null)
            {
                atendimentoItemList = AtendimentoBusiness.GetAtendimentoItemList(atendimento);
            }

            // Refuses a product discount on an order without attendance items.
            if (atendimentoItemList.Count == 0)
            {
                throw new Exception("Este atendimento não possui items.");
            }

            if (PreferenciaEmpresaAtendimentoBusiness.IsRealizarPagamentoParcial(atendimento.Empresa))
            {
                // Example: net total 500, old product final discount 20 and new value 100 give 500
                // + 20 - 100 = 420. If 450 is already billed, 420 - 450 is negative and the
                // discount is refused.
                decimal descontoValorProdutoInformado = txtDescontoValorProdutoFinal.GetDecimalValue();
                decimal valorFaturamentoGerado = AtendimentoFaturamentoBusiness.GetTotalLancado(atendimento, null, true);
                decimal valorComDescontoNovo = atendimento.ValorTotalLiquido + atendimento.DescontoProdutoValorFinal - descontoValorProdutoInformado;

                if (valorComDescontoNovo - valorFaturamentoGerado < 0)
                {
                    throw new Exception($"Não é possível dar desconto abaixo do valor do faturamento já lançado.\nValor com novo desconto: R${valorComDescontoNovo:0.00}\nValor faturamento já gerado: R${valorFaturamentoGerado:0.00}");
                }
            }
        }

        /// <summary>
        /// Applies the product final discount from the value field only, because the percentage
        /// field is not read here. The order is reloaded with the discount-related fields and
        /// IpiValor, then checked against items and partial billing. After that the method
        /// recalculates, optionally deletes ungenerated billings, saves and reloads the items grid.
        /// </summary>
        private void AplicarDescontoAtendimentoProduto(AtendimentoVO atendimento = null, IList<AtendimentoItemVO> atendimentoItemList = null, bool saveAtendimento = true, bool excluirTodosFaturamento = true, bool gridReload = true)
        {
            try
            {
                decimal descontoValorProdutoFinal = txtDescontoValorProdutoFinal.GetDecimalValue();

                if (atendimento == null)
                {
                    AtendimentoVO atendimentoRefresh = new AtendimentoVO();
                    atendimento = EntityUtils.GetEntityByCriteria(atendimentoRefresh,
                        ExpressionList.New(
                            () => atendimentoRefresh.Id,
                            () => atendimentoRefresh.Empresa.Id,
                            () => atendimentoRefresh.ValorTotalLiquido, //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.ValorTotalLiquidoProduto, //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.ValorTotalLiquidoServico, //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.DescontoProdutoValor,  //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.DescontoProdutoValorFinal,  //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.DescontoServicoValor,  //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.DescontoServicoValorFinal,  //Adicionado devido A função ZerarDescontoFinalAtendimento limpar todos campo pode causar problemas
                            () => atendimentoRefresh.IpiValor),
                        DetachedCriteria.NewFromKeys(atendimentoRefresh, this.Atendimento.PrimaryKey));
                }

                if (atendimentoItemList == null)
                {
                    atendimentoItemList = AtendimentoBusiness.GetAtendimentoItemList(atendimento);
                }

                VerificarDescontoLiberacoesProduto(atendimento, atendimentoItemList);
                
                // Zero is passed in the percentage position and only the typed value is handed
                // over. The service path passes both the percentage and the value.
                AtendimentoBusiness.ExecutarLogicaDescontoFinalAtendimentoProduto(atendimentoItemList, 0, descontoValorProdutoFinal);


                if (excluirTodosFaturamento)
                {
                    UcAtendimentoFaturamento.ExcluirEAtualizarTodosFaturamentosNaoGerados(!saveAtendimento);
                }

                if (saveAtendimento)
                {
                    SaveAtendimento();
                }

                if (gridReload)
                {
                    // Product operations reload the items grid, not the services grid.
                    ReloadGridAtemdimentoItens?.Invoke();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
            finally
            {
                HiddenTipoFinalizacao.StatelessValue = null;
            }
        }

        //Acrescimo
        private void VerificarAcrescimoLiberacoesProduto(AtendimentoVO atendimento = null, IList<AtendimentoItemVO> atendimentoItemList = null)
        {
            // Only the item count is checked. Product surcharge has no partial-billing limit.
            if (atendimento == null)
            {
                atendimento = new AtendimentoVO();
                atendimento.SetPrimaryKey(this.Atendimento.PrimaryKey);
            }
            
            if (atendimentoItemList == null)
            {
                atendimentoItemList = AtendimentoBusiness.GetAtendimentoItemList(atendimento);
            }

            if (atendimentoItemList.Count == 0)
            {
                throw new Exception("Este atendimento não possui items.");
            }
        }

        /// <summary>
        /// Applies the product final surcharge, passing 0 as the percentage and the typed value. It
        /// uses a key-only order to fetch items and follows the same delete, save and reload flags
        /// as the other apply methods.
        /// </summary>
        private void AplicarAcrescimoAtendimentoProduto(AtendimentoVO atendimento = null, IList<AtendimentoItemVO> atendimentoItemList = null, bool saveAtendimento = true, bool excluirTodosFaturamento = true, bool gridReload = true)
        {
            try
            {
                decimal acrescimoValorProdutoFinal = txtAcrescimoValorProdutoFinal.GetDecimalValue();

                if (atendimento == null)
                {
                    atendimento = new AtendimentoVO();
                    atendimento.SetPrimaryKey(this.Atendimento.PrimaryKey);
                }

                if (atendimentoItemList == null)
                {
                    atendimentoItemList = AtendimentoBusiness.GetAtendimentoItemList(atendimento);
                }

                VerificarAcrescimoLiberacoesProduto(atendimento, atendimentoItemList);
                
                AtendimentoBusiness.ExecutarLogicaAcrescimoFinalAtendimentoProduto(atendimentoItemList, 0, acrescimoValorProdutoFinal);

                if (excluirTodosFaturamento)
                {
                    UcAtendimentoFaturamento.ExcluirEAtualizarTodosFaturamentosNaoGerados(!saveAtendimento);
                }

                if (saveAtendimento)
                {
                    SaveAtendimento();
                }

                if (gridReload)
                {
                    ReloadGridAtemdimentoItens?.Invoke();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
            finally
            {
                HiddenTipoFinalizacao.StatelessValue = null;
            }
        }


        //Outras Despesas
        private void VerificarOutrasDespesasLiberacoesProduto(AtendimentoVO atendimento = null, IList<AtendimentoItemVO> atendimentoItemList = null)
        {
            // Builds a key-only order when none is supplied and refuses product other expenses on
            // an order without items.
            if (atendimento == null)
            {
                atendimento = new AtendimentoVO();
                atendimento.SetPrimaryKey(this.Atendimento.PrimaryKey);
            }
            
            if (atendimentoItemList == null)
            {
                atendimentoItemList = AtendimentoBusiness.GetAtendimentoItemList(atendimento);
            }

            if (atendimentoItemList.Count == 0)
            {
                throw new Exception("Este atendimento não possui items.");
            }
            
        }

        /// <summary>
        /// Applies product other expenses from the value field only, with 0 as the percentage. It
        /// then runs the shared tail: optional billing deletion, save and items grid reload. Errors
        /// go to a message box, and the hidden tag is cleared in finally.
        /// </summary>
        private void AplicarOutrasDespesasAtendimentoProduto(AtendimentoVO atendimento = null, IList<AtendimentoItemVO> atendimentoItemList = null, bool saveAtendimento = true, bool excluirTodosFaturamento = true, bool gridReload = true)
        {
            try
            {
                decimal outrasDespesasValorProdutoFinal = txtOutrasDespesasValorProdutoFinal.GetDecimalValue();

                if (atendimento == null)
                {
                    atendimento = new AtendimentoVO();
                    atendimento.SetPrimaryKey(this.Atendimento.PrimaryKey);
                }

                if (atendimentoItemList == null)
                {
                    atendimentoItemList = AtendimentoBusiness.GetAtendimentoItemList(atendimento);
                }

                VerificarOutrasDespesasLiberacoesProduto(atendimento, atendimentoItemList);

                AtendimentoBusiness.ExecutarLogicaOutrasDespesasFinalAtendimentoProduto(atendimentoItemList, 0, outrasDespesasValorProdutoFinal);

                if (excluirTodosFaturamento)
                {
                    UcAtendimentoFaturamento.ExcluirEAtualizarTodosFaturamentosNaoGerados(!saveAtendimento);
                }

                if (saveAtendimento)
                {
                    SaveAtendimento();
                }

                if (gridReload)
                {
                    ReloadGridAtemdimentoItens?.Invoke();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
            finally
            {
                HiddenTipoFinalizacao.StatelessValue = null;
            }
        }



        #endregion
    }
}
