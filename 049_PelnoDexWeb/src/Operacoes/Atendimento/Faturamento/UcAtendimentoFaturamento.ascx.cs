/*
 * Runs the payment step of an atendimento. It totals what has been entered for each payment form,
 * shows the subtotal, entered, confirmed and remaining or change amounts, lists the faturamento
 * rows in a grid, and opens a page for each payment form inside a card panel. OnLoad wires the
 * grid and buttons, then calls LoadValores to fill ValorTotal, ValorLancado and ValorRestante,
 * then SilentValidateNovoFaturamento, which uses those three values to enable or block the payment
 * buttons. A payment button goes through LoadPageFaturamento, which validates, builds an encrypted
 * query string and shows the loaded page. The client handler of btnMostrarResumo switches back to
 * the summary and reloads the grid. Grid commands confirm or reopen a row through
 * AbrirFaturamento, and btnExcluir removes every row whose IsGerado is false, then reloads the
 * totals.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Business.Operacoes.Atendimento;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Util;
using PelnoDex.Domain.Enums;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Business.Preferencias;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Domain.Relatorio;
using PelnoDex.Business.Operacoes.Financeiro;
using System.Web.Script.Serialization;
using Veltatec.Web.Services.Lib;

namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class UcAtendimentoFaturamento : Gui.Controls.Generic.CustomUserControl
    {
        #region Keys

        /// <summary>
        /// Command names sent by the grid's image commands; GridConsulta_Command compares the
        /// "command" extra parameter against these exact strings.
        /// </summary>
        public const string COMMAND_DETALHAR = "infos";
        public const string COMMAND_CONFIRMAR = "confirmar";

        /// <summary>
        /// Query string names passed to the payment-form pages. Every value is encrypted with
        /// EncryptUtils before it is added.
        /// </summary>
        public const string IS_CONSULTA = "IsConsulta";
        public const string FATURAMENTO_KEYS = "FaturamentoKeys";
        public const string OPERACAO_KEYS = "Operacao";
        public const string VALOR_MAXIMO_KEYS = "ValorMaximo";
        public const string PARENT_BUTTON_KEYS = "ParentButton";
        public const string PRE_VENDA_KEYS = "PreVenda";
        public const string OPERACAO_TIPO_KEYS = "OperacaoTipo";
        public const string PAGAMENTO_PARCIAL_KEYS = "IsPagamentoParcial";

        /// <summary>
        /// One page per payment form. LoadPageFaturamento loads one of these into
        /// pnlFaturarMeioPagamento, and AbrirFaturamento picks one from the row's
        /// FaturamentoTipoEnum.
        /// </summary>
        public const string DINHEIRO_URL = "~/Operacoes/Atendimento/Faturamento/FrmAtendimentoFaturamentoDinheiro.aspx";
        public const string DUPLICATA_URL = "~/Operacoes/Atendimento/Faturamento/FrmAtendimentoFaturamentoDuplicata.aspx";
        public const string BOLETO_URL = "~/Operacoes/Atendimento/Faturamento/FrmAtendimentoFaturamentoBoleto.aspx";
        public const string CHEQUE_URL = "~/Operacoes/Atendimento/Faturamento/FrmAtendimentoFaturamentoCheque.aspx";
        public const string CARTAO_URL = "~/Operacoes/Atendimento/Faturamento/FrmAtendimentoFaturamentoCartao.aspx";
        public const string CREDITO_URL = "~/Operacoes/Atendimento/Faturamento/FrmAtendimentoFaturamentoCredito.aspx";
        public const string VALE_URL = "~/Operacoes/Atendimento/Faturamento/FrmAtendimentoFaturamentoVale.aspx";
        public const string PIX_URL = "~/Operacoes/Atendimento/Faturamento/FrmAtendimentoFaturamentoPix.aspx";
        #endregion

        #region Properties

        /// <summary>
        /// Invoked with false at the end of OnLoad and with true after a payment page is opened, so
        /// the host can lock or unlock its own controls while a payment is being entered.
        /// </summary>
        public Action<bool> CustomBlock { get; set; }
        /// <summary>
        /// Invoked after the summary button is clicked and after deletion, so the host can refresh
        /// its own atendimento labels.
        /// </summary>
        public Action AtualizarLabelsAtendimento { get; set; }
        /// <summary>
        /// Must carry a primary key before OnLoad, because LoadValores reloads the entity from that
        /// key and replaces this property with the reloaded instance.
        /// </summary>
        public AtendimentoVO Atendimento { get; set; }
        public bool IsConfirmar { get; set; }
        public string PreVendaPrimaryKey { get; set; }
        /// <summary>
        /// Defaults to Editar. Detalhar hides the payment panel on first load and leaves the
        /// confirm command out of the grid.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; } = OperacaoTipoEnum.Editar;

        /// <summary>
        /// Filled by LoadValores. ValorRestante is ValorTotal minus ValorLancado, clamped at zero.
        /// </summary>
        public decimal ValorTotal { get; set; }
        public decimal ValorRestante { get; set; }
        public decimal ValorLancado { get; set; }

        public bool IsLoadedValores { get; set; }
        public Ext.Net.Component FocusComponent { get; set; }

        /// <summary>
        /// Built anew on every read from Atendimento's key, the current ValorRestante and the
        /// client id of btnMostrarResumo. Read it only after LoadValores, or the maximum value
        /// passed on will be stale.
        /// </summary>
        protected UI.Entity.Controls.Utils.QueryStringArray QueryStringArray
        {
            get
            {
                return UI.Entity.Controls.Utils.QueryStringArray.New(
                    UI.Entity.Controls.Utils.QueryString.New(OPERACAO_KEYS, Veltatec.Base.Utils.EncryptUtils.Encrypt(Atendimento.PrimaryKey)),
                    UI.Entity.Controls.Utils.QueryString.New(VALOR_MAXIMO_KEYS, Veltatec.Base.Utils.EncryptUtils.Encrypt(Veltatec.Base.Utils.FormaterUtils.FormatDecimal(ValorRestante))),
                    UI.Entity.Controls.Utils.QueryString.New(PARENT_BUTTON_KEYS, Veltatec.Base.Utils.EncryptUtils.Encrypt(btnMostrarResumo.ClientID))
                    );
            }
        }

        #endregion
        #region Events

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // Once the base class counts more than one load, the event handlers, the
                // validation and the client script below are not added again, so each handler is
                // attached a single time.
                if (TimesLoaded > 1)
                    return;

                GridConsulta.PrepareGrid += GridConsulta_PrepareGrid;
                GridConsulta.PrepareGridFilters += GridConsulta_PrepareGridFilters;
                GridConsulta.DirectEvents.Command.Event += GridConsulta_Command;
                // Raw parameters are evaluated in the browser, so the row's primaryKey and the
                // clicked command name reach GridConsulta_Command as ExtraParams.
                GridConsulta.DirectEvents.Command.ExtraParams.Add(new Ext.Net.Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw));
                GridConsulta.DirectEvents.Command.ExtraParams.Add(new Ext.Net.Parameter("command", "command", ParameterMode.Raw));

                GridConsulta.HiddenPreFilters = HiddenPreFilters;

                GridConsulta.HidePagination();

                btnDinheiro.DirectClick += BtnDinheiro_Click;
                btnDuplicata.DirectClick += BtnDuplicata_Click;
                btnCartao.DirectClick += BtnCartao_Click;
                btnCheque.DirectClick += BtnCheque_Click;
                btnBoleto.DirectClick += BtnBoleto_Click;
                btnCredito.DirectClick += BtnCredito_Click;
                btnVale.DirectClick += BtnVale_Click;
                btnPix.DirectClick += BtnPix_Click;
                btnExcluir.DirectClick += BtnExcluir_Click;

                // The flag is reset to false first, so the LoadValores call always queries the
                // database on this load.
                IsLoadedValores = false;
                LoadValores(IsLoadedValores);
                // Any validation exception is swallowed here; only the button enabling or blocking
                // done by ValidateNovoFaturamento is wanted at load time.
                SilentValidateNovoFaturamento();

                CustomBlock?.Invoke(false);

                // Runs again after LoadValores has done so, on the reloaded Atendimento.
                AtualizarCreditoInterface(Atendimento);

                btnMostrarResumo.DirectEvents.Click.Event += btnMostrarResumo_Click;

                if (!IsPostBack)
                {
                    // In Detalhar mode only the grid and totals remain visible, because
                    // ShowButtons(false) hides pnlMeioPagamento.
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        ShowButtons(false);
                    }

                    // The partial-payment checkbox is shown only when the company preference
                    // allows it. LoadPageFaturamento checks the same preference before it sends
                    // the checkbox value.
                    if (!PreferenciaEmpresaAtendimentoBusiness.IsRealizarPagamentoParcial(Atendimento.Empresa))
                    {
                        chkPagamentoParcial.Hide();
                    }

                    // Client-side return path from a payment page: show card 0 (the summary),
                    // clear the loaded page, reload the grid and focus the delete button. It is
                    // added only when the request is not a postback, so the script is not appended
                    // twice.
                    btnMostrarResumo.Listeners.Click.Handler += $@"
                        {pnlCard.ClientID}.getLayout().setActiveItem(0);
                        {pnlFaturarMeioPagamento.ClientID}.clearContent();
                        {GridConsulta.ClientID}.reload();
                        {btnExcluir.ClientID}.focus();
                    ";

                    // An optional host component receives focus last, after btnExcluir.
                    if (FocusComponent != null)
                        btnMostrarResumo.Listeners.Click.Handler += $"{FocusComponent.ClientID}.focus();";
                }
            }
            catch (Exception ex)
            {
                // A load failure shows the error and then destroys the parent control, so the user
                // is not left with a half-initialised form.
                ControlUtils.ShowApplicationError(ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
        }

        /// <summary>
        /// The credit button is shown only when the client has a Pessoa and the saldo from
        /// CreditoBusiness is above zero. The saldo is written into the button text, so with a
        /// saldo of 25 the text ends in "[R$25]".
        /// </summary>
        private void AtualizarCreditoInterface(AtendimentoVO atendimento)
        {
            if (atendimento.Cliente.Pessoa != null)
            {
                var saldo = CreditoBusiness.GetSaldo(atendimento);
                if (saldo > 0)
                {
                    btnCredito.Show();
                    btnCredito.Text = $"Crédito (6) [R${saldo}]";
                }
                else
                {
                    btnCredito.Hide();
                }
            }
            else
            {
                btnCredito.Hide();
            }
        }
        #endregion

        #region Button Events

        /// <summary>
        /// Server side of the summary button; its client handler (added in OnLoad) has already
        /// switched the card and reloaded the grid.
        /// </summary>
        private void btnMostrarResumo_Click(object sender, DirectEventArgs e)
        {
            try
            {
                InvokeAtualizarLabelsAtendimento();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }
        #endregion

        #region Grid Events

        /// <summary>
        /// Defines the grid columns over AtendimentoFaturamentoVO. Pagination is off, so every row
        /// of the atendimento is listed at once.
        /// </summary>
        void GridConsulta_PrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new AtendimentoFaturamentoVO();
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.SearchConfig.Title = "Faturas";
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;

            // Status column: green circle when IsConfirmado is true, red otherwise.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsConfirmado, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalJavascriptRenderer(
                    ImageJavaScriptRenderer.GetInstance("css-class-icon-GreenCircle"),
                    ImageJavaScriptRenderer.GetInstance("css-class-icon-RedCircle"))
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.FormaPagamento.Descricao, new ColumnMetaData
            {
                Header = "Forma de Pag.",
                Width = 120,
                Fixed = true
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QtdParcelas, new ColumnMetaData
            {
                Header = "Parcelas",
                Width = 65,
                Renderer = new IntegerRenderer(null),
                Alignment = Alignment.Left
            });
            // The value and change columns bind the whole entity rather than one field, and a
            // client-side function renders each of them.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData
            {
                Header = "Valor",
                Width = 100,
                Sortable = false,
                Renderer = new CustomFnJavaScriptRenderer("rendererOperacaoFaturamentoReceberValor"),
                Alignment = Alignment.Left
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorPago, new ColumnMetaData
            {
                Header = "Pago",
                Width = 100,
                Renderer = new DoubleRenderer(null),
                Alignment = Alignment.Left
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData
            {
                Header = "Troco",
                Width = 70,
                Sortable = false,
                Renderer = new CustomFnJavaScriptRenderer("rendererOperacaoFaturamentoReceberTroco"),
                Alignment = Alignment.Left
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsGerado, new ColumnMetaData
            {
                Header = "Gerado",
                Width = 60,
                Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-GreenCheck"))
            });

            // The confirm command is offered only outside Detalhar and when the host sets
            // IsConfirmar; the detail command is always added.
            var colunaAcoes = ControlUtils.AddImageCommandColumn(args.GridPanel, "Ações", "acoes", 65, false, Alignment.Right);
            if (OperacaoTipo != OperacaoTipoEnum.Detalhar && IsConfirmar)
            {
                ControlUtils.AddImageCommand(colunaAcoes, "css-class-icon-GreenCheck", COMMAND_CONFIRMAR);
            }
            ControlUtils.AddImageCommand(colunaAcoes, "css-class-iconPesquisar", COMMAND_DETALHAR);

            // These fields are loaded with each record even though no column shows them directly.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Tipo);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ValorFatura);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ValorTroco);
        }

        /// <summary>
        /// Restricts the grid to rows of the current atendimento within the same company.
        /// </summary>
        void GridConsulta_PrepareGridFilters()
        {
            var entityInstance = new AtendimentoFaturamentoVO();
            GridConsulta.AddPreFilter(() => entityInstance.Atendimento.Empresa.Id, Atendimento.Empresa.Id);
            GridConsulta.AddPreFilter(() => entityInstance.Atendimento.Id, Atendimento.Id);
        }

        /// <summary>
        /// Recomputes every total shown on the summary. When isLoadedValores is true it returns
        /// without changing anything.
        /// </summary>
        public void LoadValores(bool isLoadedValores)
        {
            if (isLoadedValores)
            {
                return;
            }
            var atendimento = new AtendimentoVO();

            // Reloads Atendimento by its primary key with only the listed fields, so any other
            // values set on the previous instance are lost.
            this.Atendimento = EntityUtils.GetEntityByCriteria<AtendimentoVO>(
                atendimento,
                ExpressionList.New(
                    () => atendimento.Id,
                    () => atendimento.Empresa.Id,
                    () => atendimento.Cliente.Pessoa.Id,
                    () => atendimento.Estado,
                    () => atendimento.Tipo
                    ),
                DetachedCriteria.NewFromKeys(atendimento, Atendimento.PrimaryKey));

            decimal totalLancadoAcrescimo, totalLancadoDin, totalLancadoDup, totalLancadoCar, totalLancadoChq, totalLancadoBlt, totalLancadoCre, totalLancadoVal, totalLancadoPix, totalLancadoTrocoProximaParcela;
            // All totals in this block are read through one entity manager, which is disposed
            // before the labels are filled.
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                totalLancadoAcrescimo = AtendimentoFaturamentoBusiness.GetTotalLancadoAcrescimo(em, Atendimento);
                totalLancadoDin = AtendimentoFaturamentoBusiness.GetTotalLancadoDinheiro(em, Atendimento);
                totalLancadoDup = AtendimentoFaturamentoBusiness.GetTotalLancadoDuplicata(em, Atendimento);
                totalLancadoCar = AtendimentoFaturamentoBusiness.GetTotalLancadoCartao(em, Atendimento);
                totalLancadoChq = AtendimentoFaturamentoBusiness.GetTotalLancadoCheque(em, Atendimento);
                totalLancadoBlt = AtendimentoFaturamentoBusiness.GetTotalLancadoBoleto(em, Atendimento);
                totalLancadoCre = AtendimentoFaturamentoBusiness.GetTotalLancadoCredito(em, Atendimento);
                totalLancadoVal = AtendimentoFaturamentoBusiness.GetTotalLancadoVale(em, Atendimento);
                totalLancadoPix = AtendimentoFaturamentoBusiness.GetTotalLancadoPix(em, Atendimento);
                // Change still to be handed over: the pending change plus the change already
                // recorded for cash payments.
                totalLancadoTrocoProximaParcela = AtendimentoFaturamentoBusiness.GetTotalTrocoPendente(em, Atendimento) + AtendimentoFaturamentoBusiness.GetTotalLancadoTrocoDinheiro(em, Atendimento);

                ValorTotal = AtendimentoBusiness.GetValorTotalLiquido(em, Atendimento);
            }

            // The acréscimo total is kept out of ValorLancado and is only displayed. Example: Din
            // 30 and Car 50 give ValorLancado 80.
            ValorLancado = totalLancadoDin
                + totalLancadoDup
                + totalLancadoCar
                + totalLancadoChq
                + totalLancadoBlt
                + totalLancadoCre
                + totalLancadoVal
                + totalLancadoPix;

            // With ValorTotal 100 and ValorLancado 80, ValorRestante is 20. With ValorLancado 120
            // the result would be -20, which is clamped to 0.
            ValorRestante = ValorTotal - ValorLancado;
            if (ValorRestante < 0)
                ValorRestante = 0;

            lblSubtotal.Text = ValorTotal.FormatDecimal();

            lblDinheiro.Text = totalLancadoDin.FormatDecimal();
            lblDuplicata.Text = totalLancadoDup.FormatDecimal();
            lblCartao.Text = totalLancadoCar.FormatDecimal();
            lblCheque.Text = totalLancadoChq.FormatDecimal();
            lblBoleto.Text = totalLancadoBlt.FormatDecimal();
            lblCredito.Text = totalLancadoCre.FormatDecimal();
            lblVale.Text = totalLancadoVal.FormatDecimal();
            lblPix.Text = totalLancadoPix.FormatDecimal();

            labelAcrescimo.Text = totalLancadoAcrescimo.FormatDecimal();
            // The acréscimo row is shown in the browser only when the acréscimo total is positive.
            if (totalLancadoAcrescimo > 0)
            {
                ControlUtils.Call(trAcrescimo.ClientID + ".hidden = false;");
            }
            else
            {
                ControlUtils.Call(trAcrescimo.ClientID + ".hidden = true;");
            }

            lblValorAConfirmar.Text = ValorLancado.FormatDecimal();

            // Chooses between showing change and showing the remaining amount. Example:
            // ValorRestante 0 and change 5 shows "Troco" 5 in blue; ValorRestante 20 and change 0
            // shows "Restante" 20 in red.
            if (totalLancadoTrocoProximaParcela > ValorRestante)
            {
                lblRestanteTroco.Text = totalLancadoTrocoProximaParcela.FormatDecimal();
                lblRestanteTroco.StyleSpec = "font-weight: bold; font-size: 14px; color: Blue;";
                lblRestanteTrocoTitle.Text = "Troco";
            }
            else
            {
                lblRestanteTroco.Text = ValorRestante.FormatDecimal();
                lblRestanteTroco.StyleSpec = "font-weight: bold; font-size: 14px; color: Red;";
                lblRestanteTrocoTitle.Text = "Restante";
            }

            // Second set of totals, read through the overloads that take the atendimento and true.
            // Their sum is shown as the confirmed value.
            var totalLancadoDinheiro = AtendimentoFaturamentoBusiness.GetTotalLancadoDinheiro(Atendimento, true);
            var totalLancadoDuplicata = AtendimentoFaturamentoBusiness.GetTotalLancadoDuplicata(Atendimento, true);
            var totalLancadoCartao = AtendimentoFaturamentoBusiness.GetTotalLancadoCartao(Atendimento, true);
            var totalLancadoCheque = AtendimentoFaturamentoBusiness.GetTotalLancadoCheque(Atendimento, true);
            var totalLancadoBoleto = AtendimentoFaturamentoBusiness.GetTotalLancadoBoleto(Atendimento, true);
            var totalLancadoCredito = AtendimentoFaturamentoBusiness.GetTotalLancadoCredito(Atendimento, true);
            var totalLancadoVale = AtendimentoFaturamentoBusiness.GetTotalLancadoVale(Atendimento, true);
            var totalLancadoPixConfirmado = AtendimentoFaturamentoBusiness.GetTotalLancadoPix(Atendimento, true);
            var totalLancadoTrocoPendente = AtendimentoFaturamentoBusiness.GetTotalTrocoPendente(Atendimento, true);

            var valorCalculado = totalLancadoDinheiro
                                + totalLancadoDuplicata
                                + totalLancadoCartao
                                + totalLancadoCheque
                                + totalLancadoBoleto
                                + totalLancadoCredito
                                + totalLancadoVale
                                + totalLancadoPixConfirmado;

            lblValorConfirmado.Text = valorCalculado.FormatDecimal();
            // Overwrites the value set above with entered minus confirmed. Example: ValorLancado
            // 80 and confirmed 50 show 30.
            lblValorAConfirmar.Text = (ValorLancado - valorCalculado).FormatDecimal();

            isLoadedValores = true;
            AtualizarCreditoInterface(Atendimento);
        }

        public void RunPageLoad()
        {
        }

        /// <summary>
        /// True only when ValorTotal is non-zero and the entered value has reached it. With
        /// ValorTotal 100 and ValorLancado 100 the result is true; with ValorTotal 0 it is always
        /// false.
        /// </summary>
        bool IsValorTotalLancado()
        {
            if (ValorTotal != 0 && ValorLancado >= ValorTotal)
                return true;

            return false;
        }

        /// <summary>
        /// Used where a blocked state is enough and no message is wanted, as in OnLoad and after
        /// deletion.
        /// </summary>
        public void SilentValidateNovoFaturamento()
        {
            try
            {
                ValidateNovoFaturamento();
            }
            catch { }
        }

        /// <summary>
        /// Enables or blocks the payment buttons from the values computed by LoadValores, and
        /// throws with a user message when no new payment may be added. Callers in the button
        /// handlers show that message.
        /// </summary>
        public void ValidateNovoFaturamento()
        {
            // A zero total blocks every button, including delete and the partial-payment checkbox.
            if (ValorTotal == 0)
            {
                BloquearNovoFaturamento(true);
                throw new Exception(@"O valor total deve ser maior que zero.");
            }

            // Once the total is reached, the payment forms are blocked but btnExcluir stays
            // enabled (see BloquearTotalLancado), so entries can still be removed.
            if (IsValorTotalLancado())
            {
                BloquearTotalLancado(true);
                throw new Exception(@"O valor total ja foi atingido.");
            }

            // Reached only when both checks pass, so all buttons are re-enabled.
            BloquearNovoFaturamento(false);

            btnDinheiro.Focus();
        }

        /// <summary>
        /// Applies one disabled state to every payment button, the delete button and the
        /// partial-payment checkbox.
        /// </summary>
        public void BloquearNovoFaturamento(bool value)
        {
            btnDinheiro.Disabled = value;
            btnDuplicata.Disabled = value;
            btnCartao.Disabled = value;
            btnCheque.Disabled = value;
            btnBoleto.Disabled = value;
            btnCredito.Disabled = value;
            btnVale.Disabled = value;
            btnPix.Disabled = value;
            btnExcluir.Disabled = value;
            chkPagamentoParcial.Disabled = value;
        }

        /// <summary>
        /// Same as BloquearNovoFaturamento, except btnExcluir is forced enabled whatever the value.
        /// </summary>
        public void BloquearTotalLancado(bool value)
        {
            btnDinheiro.Disabled = value;
            btnDuplicata.Disabled = value;
            btnCartao.Disabled = value;
            btnCheque.Disabled = value;
            btnBoleto.Disabled = value;
            btnCredito.Disabled = value;
            btnVale.Disabled = value;
            btnPix.Disabled = value;

            btnExcluir.Disabled = false;

            chkPagamentoParcial.Disabled = value;
        }

        private void ShowButtons(bool value)
        {
            pnlMeioPagamento.Hidden = !value;
        }

        /// <summary>
        /// Deletes the rows that are not generated and then lets the host refresh. Errors inside
        /// the delete routine are already reported there and not rethrown.
        /// </summary>
        void BtnExcluir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ExcluirEAtualizarTodosFaturamentosNaoGerados(true);
                InvokeAtualizarLabelsAtendimento();
            }

            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Each payment-form button opens its page. An exception from the checks in
        /// LoadPageFaturamento, such as a reached total or a closed atendimento, is shown in a
        /// message box.
        /// </summary>
        void BtnDinheiro_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(DINHEIRO_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        void BtnDuplicata_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(DUPLICATA_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        void BtnCartao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(CARTAO_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        void BtnCheque_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(CHEQUE_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        void BtnBoleto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(BOLETO_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        void BtnCredito_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(CREDITO_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        void BtnVale_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(VALE_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        void BtnPix_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(PIX_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens a payment-form page in the card panel. confirmar skips the new-payment validation
        /// so existing rows can be reopened; isConsultar lets a closed atendimento be viewed.
        /// </summary>
        void LoadPageFaturamento(string url, bool confirmar = false, UI.Entity.Controls.Utils.QueryStringArray queryStringArray = null, bool isConsultar = false)
        {
            // A non-open atendimento may still be changed when a pre-venda key is set. Otherwise
            // the user is told, the parent control is destroyed and the exception stops the page
            // from loading.
            if (this.Atendimento.Estado != AtendimentoEstadoEnum.Aberto && StringUtils.IsEmpty(PreVendaPrimaryKey) && !isConsultar)
            {
                ControlUtils.ShowMessageBox("Não é possível alterar um atendimento que não está aberto.");
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                throw new Exception("O atendimento foi fechado.");
            }

            if (!confirmar)
                ValidateNovoFaturamento();

            // A caller-supplied array (from AbrirFaturamento) replaces the default one built from
            // the current totals.
            queryStringArray = queryStringArray ?? QueryStringArray;
            if (PreVendaPrimaryKey != null)
            {
                queryStringArray = queryStringArray.Appended(UI.Entity.Controls.Utils.QueryString.New(PRE_VENDA_KEYS, Veltatec.Base.Utils.EncryptUtils.Encrypt(PreVendaPrimaryKey)));
            }

            if (PreferenciaEmpresaAtendimentoBusiness.IsRealizarPagamentoParcial(Atendimento.Empresa))
            {
                // Partial payment cannot be combined with the Vale page. The check comes before
                // the flag is added, so nothing is loaded in that case.
                if (chkPagamentoParcial.Checked && url == VALE_URL)
                    throw new Exception("Não é possivel realizar pagamento parcial utilizando vale.");

                queryStringArray.Add(UI.Entity.Controls.Utils.QueryString.New(PAGAMENTO_PARCIAL_KEYS, Veltatec.Base.Utils.EncryptUtils.Encrypt(chkPagamentoParcial.Checked.ToString())));
            }

            // Card 1 holds the payment page. The summary button's client handler switches back to
            // card 0.
            pnlCard.ActiveIndex = 1;
            ControlUtils.LoadPage(pnlFaturarMeioPagamento, url, queryStringArray ?? QueryStringArray);

            // The buttons stay blocked while a page is open; they are re-evaluated when the totals
            // are next validated.
            BloquearNovoFaturamento(true);
            CustomBlock?.Invoke(true);
        }

        /// <summary>
        /// Handles the image commands of a grid row. The row is read again by key, so the checks
        /// below use stored values rather than what the grid shows.
        /// </summary>
        void GridConsulta_Command(object sender, DirectEventArgs e)
        {
            try
            {
                var primaryKey = e.ExtraParams["primaryKey"];
                var command = e.ExtraParams["command"];

                var atendimentoFaturamento = new AtendimentoFaturamentoVO();
                atendimentoFaturamento = EntityUtils.GetEntityByCriteria<AtendimentoFaturamentoVO>(
                    atendimentoFaturamento,
                    ExpressionList.New(
                        () => atendimentoFaturamento.Id,
                        () => atendimentoFaturamento.Tipo,
                        () => atendimentoFaturamento.ValorFatura,
                        () => atendimentoFaturamento.ValorPago,
                        () => atendimentoFaturamento.IsConfirmado,
                        () => atendimentoFaturamento.IsGerado),
                    DetachedCriteria.NewFromKeys(atendimentoFaturamento, primaryKey));

                switch (command)
                {
                    // A generated row cannot be confirmed, and an already confirmed row is
                    // reopened in its page instead of being confirmed again.
                    case COMMAND_CONFIRMAR:
                        if (atendimentoFaturamento.IsGerado)
                        {
                            throw new Exception("O financeiro deste faturamento já foi gerado.");
                        }

                        if (atendimentoFaturamento.IsConfirmado)
                        {
                            AbrirFaturamento(atendimentoFaturamento);
                            return;
                        }

                        AtendimentoFaturamentoBusiness.ConfirmarFaturamento(atendimentoFaturamento);
                        ControlUtils.ShowNotification("Faturamento confirmado.");

                        GridConsulta.Reload();
                        break;

                    // Detail opens the row read-only through isConsultar.
                    case COMMAND_DETALHAR:
                        AbrirFaturamento(atendimentoFaturamento, true);
                        break;

                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens the page that matches the row's Tipo, adding the row's key and, when only viewing,
        /// the IS_CONSULTA flag to the query string.
        /// </summary>
        void AbrirFaturamento(AtendimentoFaturamentoVO atendimentoFaturamento, bool isConsultar = false)
        {
            var queryStringArray = QueryStringArray;
            queryStringArray = queryStringArray.Appended(UI.Entity.Controls.Utils.QueryString.New(FATURAMENTO_KEYS, Veltatec.Base.Utils.EncryptUtils.Encrypt(atendimentoFaturamento.PrimaryKey)));
            if (isConsultar)
            {
                queryStringArray = queryStringArray.Appended(UI.Entity.Controls.Utils.QueryString.New(IS_CONSULTA, Veltatec.Base.Utils.EncryptUtils.Encrypt(isConsultar.FormatBoolean())));
            }

            // Rows of any Tipo not listed below match no case, and no page is opened.
            switch (atendimentoFaturamento.Tipo)
            {
                case FaturamentoTipoEnum.Dinheiro:
                    if (isConsultar)
                        break;

                    // Editing a cash row is refused when the other rows alone already reach the
                    // total. Example: ValorTotal 100, total entered 130 and this row paid 20 give
                    // 110 ≥ 100, so an exception is thrown.
                    decimal totalLancado = AtendimentoFaturamentoBusiness.GetTotalLancado(Atendimento);
                    if (totalLancado - atendimentoFaturamento.ValorPago >= ValorTotal)
                    {
                        throw new Exception(@"Não é possível modificar faturamentos quanto o total já foi atingido.");
                    }
                    // The maximum passed on is replaced with what remains plus this row's own
                    // value. Example: restante 10 and fatura 40 allow up to 50 when editing.
                    queryStringArray[VALOR_MAXIMO_KEYS] = Veltatec.Base.Utils.EncryptUtils.Encrypt(Veltatec.Base.Utils.FormaterUtils.FormatDecimal(ValorRestante + atendimentoFaturamento.ValorFatura));
                    // Passing IsConfirmar || isConsultar as confirmar skips
                    // ValidateNovoFaturamento, so an existing row can be reopened even when the
                    // total is already reached.
                    LoadPageFaturamento(DINHEIRO_URL, IsConfirmar || isConsultar, queryStringArray, isConsultar);
                    break;

                case FaturamentoTipoEnum.Duplicata:
                    LoadPageFaturamento(DUPLICATA_URL, IsConfirmar || isConsultar, queryStringArray, isConsultar);
                    break;

                case FaturamentoTipoEnum.Boleto:
                    LoadPageFaturamento(BOLETO_URL, IsConfirmar || isConsultar, queryStringArray, isConsultar);
                    break;

                case FaturamentoTipoEnum.Cheque:
                    LoadPageFaturamento(CHEQUE_URL, IsConfirmar || isConsultar, queryStringArray, isConsultar);
                    break;

                case FaturamentoTipoEnum.Cartao:
                    LoadPageFaturamento(CARTAO_URL, IsConfirmar || isConsultar, queryStringArray, isConsultar);
                    break;

                case FaturamentoTipoEnum.Credito:
                    if (isConsultar)
                        break;

                    // Credit, vale and pix rows get the same raised maximum as cash rows, but
                    // without the total-reached check.
                    queryStringArray[VALOR_MAXIMO_KEYS] = Veltatec.Base.Utils.EncryptUtils.Encrypt(Veltatec.Base.Utils.FormaterUtils.FormatDecimal(ValorRestante + atendimentoFaturamento.ValorFatura));
                    LoadPageFaturamento(CREDITO_URL, IsConfirmar, queryStringArray, isConsultar);
                    break;

                case FaturamentoTipoEnum.Vale:
                    if (isConsultar)
                        break;

                    queryStringArray[VALOR_MAXIMO_KEYS] = Veltatec.Base.Utils.EncryptUtils.Encrypt(Veltatec.Base.Utils.FormaterUtils.FormatDecimal(ValorRestante + atendimentoFaturamento.ValorFatura));
                    LoadPageFaturamento(VALE_URL, IsConfirmar, queryStringArray, isConsultar);
                    break;

                case FaturamentoTipoEnum.Pix:
                    if (isConsultar)
                        break;

                    queryStringArray[VALOR_MAXIMO_KEYS] = Veltatec.Base.Utils.EncryptUtils.Encrypt(Veltatec.Base.Utils.FormaterUtils.FormatDecimal(ValorRestante + atendimentoFaturamento.ValorFatura));
                    LoadPageFaturamento(PIX_URL, IsConfirmar || isConsultar, queryStringArray, isConsultar);
                    break;
            }
        }

        /// <summary>
        /// Order matters: final discounts are zeroed first, outside the transaction, then the rows
        /// are deleted in their own transaction, and only after that are the totals, the button
        /// state and the grid refreshed. Any failure is shown as a notification and not rethrown.
        /// </summary>
        public void ExcluirEAtualizarTodosFaturamentosNaoGerados(bool atualizarTotaisAtendimento)
        {
            try
            {
                var result = default(int);
                ZerarDescontoAcrescimoOutrasDespesasSeVieramDoFaturamento(Atendimento, atualizarTotaisAtendimento);
                using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();
                        result = DeletarFaturamentosNaoGerados(em);
                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rollback and rethrow, so a partial delete is not kept and the outer
                        // catch reports the error.
                        em.RollbackTransaction();
                        throw;
                    }
                }
                // The message appears only when the delete reported more than zero rows.
                if (result > 0)
                    ControlUtils.ShowNotification("Faturamentos excluídos (apenas os que não geraram financeiro).");

                // Atualizar variáveis locais 
                LoadValores(false);
                // After the totals change, the buttons are re-enabled or blocked to match them.
                SilentValidateNovoFaturamento();
                GridConsulta.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs only when some row has a DescontoPercentual or AcrescimoPercentual above zero.
        /// Discount and acréscimo are zeroed with false, and only the last call, for other
        /// expenses, receives the caller's flag.
        /// </summary>
        private void ZerarDescontoAcrescimoOutrasDespesasSeVieramDoFaturamento(AtendimentoVO atendimento, bool atualizarTotaisAtendimento)
        {
            if (ExisteFaturamentoComDesconto(atendimento) || ExisteFaturamentoComAcrescimo(atendimento, null))
            {
                AtendimentoBusiness.ZerarDescontoFinalAtendimento(atendimento, false);
                AtendimentoBusiness.ZerarAcrescimoFinalAtendimento(atendimento, false);
                AtendimentoBusiness.ZerarOutrasDespesasFinalAtendimento(atendimento, atualizarTotaisAtendimento);
                ControlUtils.ShowNotification("Os descontos/acréscimo/outras despesas finais foram zerados.");
            }


        }

        /// <summary>
        /// Does nothing when the host has not set the action.
        /// </summary>
        private void InvokeAtualizarLabelsAtendimento()
        {
            AtualizarLabelsAtendimento?.Invoke();
        }


        /// <summary>
        /// Método que verifica se existe algum desconto em quaisquer TIPOS OU COMPOSIÇÃO DE TIPOS DE FATURAMENTOS das conta do atendimento.     
        /// Utilizado, por exemplo, pelo btnExcluir_Click quando não quer existir desconto final. Ou seja, tem que excluir os faturamentos para existir desconto final.
        /// Por isso, este método só é chamado na hora de excluir os faturamentos, visto que este método serve para verificar se foi realmente excluído todos os faturamentos com desconto.
        /// </summary>
        public static bool ExisteFaturamentoComDesconto(AtendimentoVO atendimento)
        {
            // Reads only the Id of the first matching row; a null result means no row of this
            // atendimento has a positive DescontoPercentual.
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();
            atendimentoFaturamento = EntityUtils.GetFirst<AtendimentoFaturamentoVO>(
                atendimentoFaturamento,
                ExpressionList.New(
                    () => atendimentoFaturamento.Id),
                DetachedCriteria.New(
                () => atendimentoFaturamento.Atendimento.Id == atendimento.Id,
                () => atendimentoFaturamento.Atendimento.Empresa.Id == atendimento.Empresa.Id,
                () => atendimentoFaturamento.DescontoPercentual > 0
                ));
            return atendimentoFaturamento != null;
        }

        /// <summary>
        /// Método que verifica se existe algum acréscimo em quaisquer TIPOS OU COMPOSIÇÃO DE TIPOS DE FATURAMENTOS das conta do atendimento.     
        /// Utilizado, por exemplo, pelo btnExcluir_Click quando não quer existir acréscimo final. Ou seja, tem que excluir os faturamentos para existir acréscimo final.
        /// Por isso, este método só é chamado na hora de excluir os faturamentos, visto que este método serve para verificar se foi realmente excluído todos os faturamentos com desconto.
        /// </summary>
        public static bool ExisteFaturamentoComAcrescimo(AtendimentoVO atendimento, string atendimentoFaturamentoExistentePrimaryKey)
        {
            // Same test for AcrescimoPercentual. When a key is given, that row is excluded, so the
            // answer is about the other rows only; a null or empty key excludes nothing.
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            DetachedCriteria criteria = DetachedCriteria.New(
                () => atendimentoFaturamento.Atendimento.Id == atendimento.Id,
                () => atendimentoFaturamento.Atendimento.Empresa.Id == atendimento.Empresa.Id,
                () => atendimentoFaturamento.AcrescimoPercentual > 0
                );

            if (StringUtils.IsNotEmpty(atendimentoFaturamentoExistentePrimaryKey))
            {
                var atendimentoFaturamentoExistente = new AtendimentoFaturamentoVO();
                atendimentoFaturamentoExistente.SetPrimaryKey(atendimentoFaturamentoExistentePrimaryKey);
                criteria.Add(() => atendimentoFaturamento.Id != atendimentoFaturamentoExistente.Id);
            }

            atendimentoFaturamento = EntityUtils.GetFirst<AtendimentoFaturamentoVO>(
                atendimentoFaturamento,
                ExpressionList.New(
                    () => atendimentoFaturamento.Id),
                criteria);
            return atendimentoFaturamento != null;
        }

        /// <summary>
        /// Standalone variant that opens its own entity manager and transaction, commits on success
        /// and rolls back and rethrows on failure.
        /// </summary>
        public int DeletarFaturamentosNaoGerados()
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    var result = DeletarFaturamentosNaoGerados(em);
                    em.CommitTransaction();
                    return result;
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes, within the caller's transaction, every row of this atendimento and company
        /// whose IsGerado is false. Generated rows and their parcelas are left untouched.
        /// </summary>
        public int DeletarFaturamentosNaoGerados(IEntityManager em)
        {
            var atendimentoFaturamentoVO = new AtendimentoFaturamentoVO();

            var where = DetachedCriteria.New(
                () => atendimentoFaturamentoVO.Atendimento.Id == this.Atendimento.Id,
                () => atendimentoFaturamentoVO.Atendimento.Empresa.Id == this.Atendimento.Empresa.Id,
                () => atendimentoFaturamentoVO.IsGerado == false
                );

            // The rows are listed first because their parcelas must be removed by each row's Id.
            var faturamentos = em.GetAllList<AtendimentoFaturamentoVO>(atendimentoFaturamentoVO, ExpressionList.New(
                () => atendimentoFaturamentoVO.Id,
                () => atendimentoFaturamentoVO.Atendimento.Id,
                () => atendimentoFaturamentoVO.Atendimento.Empresa.Id,
                () => atendimentoFaturamentoVO.IsGerado),
                where);
            // Parcelas are deleted before their parent rows so none is left pointing at a deleted
            // faturamento. An atendimento with no such rows skips the loop.
            foreach (var atendimentoFaturamento in faturamentos)
            {
                var atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                em.Delete(atendimentoFaturamentoParcela, DetachedCriteria.New(
                    () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Id == atendimentoFaturamento.Id,
                    () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Id == atendimentoFaturamento.Atendimento.Id,
                    () => atendimentoFaturamentoParcela.AtendimentoFaturamento.Atendimento.Empresa.Id == atendimentoFaturamento.Atendimento.Empresa.Id
                    ));
            }

            atendimentoFaturamentoVO = new AtendimentoFaturamentoVO();
            // Uses the same filter as the listing, so the rows whose parcelas were just removed
            // are the ones deleted. The value from em.Delete is returned, and the caller treats a
            // value above zero as something deleted.
            var result = em.Delete(atendimentoFaturamentoVO, DetachedCriteria.New(
                () => atendimentoFaturamentoVO.Atendimento.Id == this.Atendimento.Id,
                () => atendimentoFaturamentoVO.Atendimento.Empresa.Id == this.Atendimento.Empresa.Id,
                () => atendimentoFaturamentoVO.IsGerado == false
                ));
            return result;
        }

        #endregion
    }
}
