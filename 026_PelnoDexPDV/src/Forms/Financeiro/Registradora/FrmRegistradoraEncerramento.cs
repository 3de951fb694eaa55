/*
 * Runs the dialog that closes a cash register. For each payment method it shows three boxes: the
 * amount the operator types, the amount the system computed, and typed minus computed. The static
 * EfetuarEncerramento opens the form as a modal dialog. The Shown handler loads the computed
 * values and the payment-method flags in one RunTask call, then fills and shows only the rows that
 * apply. Each typed box's TextChanged refreshes its difference box. The confirm button runs
 * validation, confirmation and missing-value prompts and, when fuel supply is enabled, a nozzle
 * reading. Only then does it fill Args and close with OK. SendData.PordeEnviar is set to false
 * once the form is shown and back to true on every close.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Forms.Abastecimento;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Resources;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;

#endregion

namespace PelnoDex.PDV.Forms.Financeiro.Registradora
{
    public partial class FrmRegistradoraEncerramento : FrmDialogConfirm
    {
        #region Fields

        /// <summary>
        /// Set only by the two-argument constructor. Shown and the difference logic dereference
        /// supervisor, registradora and operator, so the form must be built through that
        /// constructor.
        /// </summary>
        private readonly OperadorVO operador;
        private readonly FinanceiroRegistradoraVO registradora;
        private readonly SupervisorVO supervisor;
        /// <summary>
        /// The one culture used both to write computed values into the boxes and to parse typed
        /// ones, so both sides use the same decimal separator.
        /// </summary>
        private readonly CultureInfo culture = CultureUtils.PT_BR;
        private TableLayoutPanel pnlLayout;
        private Label lblInfo;
        private PTextBox txtValorCalculadoDinheiro;
        private PTextBox txtValorCalculadoCartao;
        private PTextBox txtValorCalculadoCrediario;
        private PTextBox txtValorCalculadoCheque;
        private PTextBox txtValorCalculadoVale;
        private Label label7;
        private TableLayoutPanel pnlValorInformado;
        private PTextBox txtValorInformadoDinheiro;
        private PTextBox txtValorInformadoCartao;
        private PTextBox txtValorInformadoCrediario;
        private PTextBox txtValorInformadoCheque;
        private PTextBox txtValorInformadoVale;
        private Label label13;
        private Label lblDinheiro;
        private Label lblCartao;
        private Label lblCrediario;
        private Label lblCheque;
        private Label lblVale;
        private PTextBox txtValorDiferencaDinheiro;
        private PTextBox txtValorDiferencaCartao;
        private PTextBox txtValorDiferencaCrediario;
        private PTextBox txtValorDiferencaCheque;
        private PTextBox txtValorDiferencaVale;
        private Label label6;
        private Label lblCredito;
        private Label lblBoleto;
        private PTextBox txtValorInformadoBoleto;
        private PTextBox txtValorInformadoCredito;
        private PTextBox txtValorCalculadoBoleto;
        private PTextBox txtValorCalculadoCredito;
        private PTextBox txtValorDiferencaBoleto;
        private PTextBox txtValorDiferencaCredito;
        private Label lblSubInfo;
        private Label lblPix;
        private PTextBox txtValorInformadoPix;
        private PTextBox txtValorCalculadoPix;
        private PTextBox txtValorDiferencaPix;
        private Label lblDeposito;
        private PTextBox txtValorInformadoDeposito;
        private PTextBox txtValorCalculadoDeposito;
        private PTextBox txtValorDiferencaDeposito;
        private Label lblTroca;
        private PTextBox txtValorInformadoTroca;
        private PTextBox txtValorCalculadoTroca;
        private PTextBox txtValorDiferencaTroca;
        /// <summary>
        /// Created with the form but filled only at the end of a fully confirmed
        /// BtnConfirmar_Click; the caller reads it only after an OK result.
        /// </summary>
        private EfetuaEncerramentoRegistradoraBusinessArgs Args { get; set; } = new EfetuaEncerramentoRegistradoraBusinessArgs();
        private System.ComponentModel.IContainer components = null;

        #endregion

        /// <summary>
        /// Returns true with args set only when the dialog ends with DialogResult.OK. Cancelling,
        /// closing after an error, or any other result leaves args null and returns false.
        /// </summary>
        public static bool EfetuarEncerramento(OperadorVO operador, SupervisorVO supervisor, out EfetuaEncerramentoRegistradoraBusinessArgs args)
        {
            args = null;
            // Both operator checks run before any form is created, so their outcome reaches the
            // caller without a dialog ever being shown.
            OperadorHelper.ChecarSeOperadorEstaNulo(operador);
            OperadorHelper.ChecarSeOperadorPossuiRegistradora(operador);

            // The using disposes the form after Args has been read; the caller keeps the Args
            // object itself.
            using (var form = new FrmRegistradoraEncerramento(operador, supervisor))
            {
                if (form.ShowDialog(Global.FrmMain) == DialogResult.OK)
                    args = form.Args;
                return args != null;
            }
        }

        /// <summary>
        /// Builds the designer controls and then applies styling. InitComponent hides every row, so
        /// nothing is visible until Shown decides which payment methods apply.
        /// </summary>
        public FrmRegistradoraEncerramento()
        {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// Chaining to this() means the controls already exist when the fields are assigned. The
        /// register is taken from the operator once, at construction.
        /// </summary>
        public FrmRegistradoraEncerramento(OperadorVO operador, SupervisorVO supervisor)
            : this()
        {
            this.operador = operador;
            this.registradora = operador.Registradora;
            this.supervisor = supervisor;
        }

        private void InitComponent()
        {
            Title = "Encerramento de Registradora";
            // Keeps the designed width as the minimum width and allows the height to shrink to 250
            // when rows are hidden.
            MinimumSize = new Size(Width, 250);

            pnlLayout.SetLargeFontSize();
            pnlLayout.SetAutoSizeModelWhithAllParents();
            lblInfo.SetTitleFontSize(FontStyle.Bold);
            lblSubInfo.SetBoldFontSize(FontStyle.Bold);
            lblSubInfo.ForeColor = Tema.FontFeaturedColor;
            // Passes an all-false flag struct, which hides all ten payment rows.
            EsconderBotoes();

            // The confirm handler is attached here in code; the designer only wires the per-box
            // events.
            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private void FrmRegistradoraFechamento_Shown(object sender, EventArgs e)
        {
            try
            {
                // Set to false here and restored in FormClosing. DoEvents lets pending window
                // messages run before the blocking load starts.
                SendData.PordeEnviar = false;
                Application.DoEvents();

                try
                {
                    Cursor = Cursors.WaitCursor;
                    // The layout stays hidden during loading. The finally block always shows it
                    // again and recentres the form, so the final size matches whichever rows
                    // became visible, even if loading fails.
                    pnlLayout.Visible = false;
                    PdvControlUtils.CenterForm(this);

                    lblInfo.Text = $"Registradora: {registradora.Id} ({registradora.DefaultText})";
                    // Blind count: without LiberarImpressaoSaldoRegistradora the computed values
                    // are never fetched. Every computed box then gets 0, and
                    // MostrarDiferencaValores returns early, so the difference boxes keep their
                    // initial text.
                    if (!supervisor.LiberarImpressaoSaldoRegistradora)
                    {
                        lblSubInfo.Text = "*** Conferência Cega - Valores Calculados indisponíveis.";
                        lblSubInfo.Visible = true;
                    }

                    // The lambda only gathers data: the computed totals and the payment-method
                    // flags. The controls are updated afterwards from the returned
                    // AberturaConferenciaResult.
                    var result = RunTask("Obtendo valores", () =>
                        {
                            FinanceiroRegistradoraAberturaVW aberturaConferencia = null;
                            if (supervisor.LiberarImpressaoSaldoRegistradora)
                            {
                                aberturaConferencia = new FinanceiroRegistradoraAberturaVW();
                                // The lambdas name the ten computed-value properties handed to
                                // GetAberturaConferencia, and the variable is then replaced by its
                                // return value. ValorCalculadoPrazo is the one that feeds the
                                // Crediário row.
                                aberturaConferencia = FinanceiroRegistradoraMovimentoBusiness.GetAberturaConferencia(operador,
                                    ExpressionList.New(
                                        () => aberturaConferencia.ValorCalculadoDinheiro,
                                        () => aberturaConferencia.ValorCalculadoCartao,
                                        () => aberturaConferencia.ValorCalculadoCheque,
                                        () => aberturaConferencia.ValorCalculadoPrazo,
                                        () => aberturaConferencia.ValorCalculadoVale,
                                        () => aberturaConferencia.ValorCalculadoBoleto,
                                        () => aberturaConferencia.ValorCalculadoCredito,
                                        () => aberturaConferencia.ValorCalculadoPix,
                                        () => aberturaConferencia.ValorCalculadoDeposito,
                                        () => aberturaConferencia.ValorCalculadoTroca));
                            }

                            // The flags are computed even in blind mode, so row visibility never
                            // depends on the supervisor permission.
                            var args = GetMostraHabilitaBotoesArgs();
                            return new AberturaConferenciaResult
                            {
                                Args = args,
                                AberturaConferencia = aberturaConferencia
                            };
                        },
                        0.5);

                    MostrarHabilitarBotoes
                        (
                            result.Args,
                            result.AberturaConferencia
                        );
                }
                finally
                {
                    pnlLayout.Visible = true;
                    PdvControlUtils.CenterForm(this);
                    Cursor = Cursors.Default;
                }

                // Focus moves to the cash box only when loading succeeded; after a failure the
                // catch below runs instead.
                txtValorInformadoDinheiro.Focus();
            }
            catch (Exception ex)
            {
                // Any loading error closes the form without OK, so EfetuarEncerramento returns
                // false with null args.
                ShowError(ex);
                Close();
            }
        }

        private void FrmRegistradoraEncerramento_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close path, including cancel and the error close in Shown, so sending
            // is always re-enabled.
            SendData.PordeEnviar = true;
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // Validation fails only when the user declines the over-limit prompt; focus then
                // goes back to the cash box.
                if (!ValidarValoreInformados())
                {
                    txtValorInformadoDinheiro.Focus();
                    return;
                }

                var result = PMessageBox.Show
                    (
                        this,
                        "Confirma o encerramento da registradora?",
                        "Encerramento",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question
                    );
                if (result != DialogResult.Yes)
                {
                    txtValorInformadoDinheiro.Focus();
                    return;
                }

                // Checks all ten pairs regardless of row visibility. In blind mode every computed
                // value is 0, so this is always false and the warning below never appears.
                bool contemValoresDeConferenciafaltando =
                    (ValorNaoInformado(txtValorCalculadoDinheiro, txtValorInformadoDinheiro)) ||
                    (ValorNaoInformado(txtValorCalculadoCartao, txtValorInformadoCartao)) ||
                    (ValorNaoInformado(txtValorCalculadoCrediario, txtValorInformadoCrediario)) ||
                    (ValorNaoInformado(txtValorCalculadoCheque, txtValorInformadoCheque)) ||
                    (ValorNaoInformado(txtValorCalculadoVale, txtValorInformadoVale)) ||
                    (ValorNaoInformado(txtValorCalculadoBoleto, txtValorInformadoBoleto)) ||
                    (ValorNaoInformado(txtValorCalculadoCredito, txtValorInformadoCredito)) ||
                    (ValorNaoInformado(txtValorCalculadoPix, txtValorInformadoPix)) ||
                    (ValorNaoInformado(txtValorCalculadoDeposito, txtValorInformadoDeposito)
                    || (ValorNaoInformado(txtValorCalculadoTroca, txtValorInformadoTroca)));
                if (contemValoresDeConferenciafaltando)
                {
                    // Button2 (No) is the default here, so pressing Enter on this warning does not
                    // continue.
                    result = PMessageBox.Show
                        (
                            this,
                            $"Um ou mais valor(es) para conferência não foi(ram) informado(s).{StringUtils.NewLine(1)}Deseja continuar?",
                            "Atenção",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning,
                            MessageBoxDefaultButton.Button2
                        );
                    if (result != DialogResult.Yes)
                    {
                        txtValorInformadoDinheiro.Focus();
                        return;
                    }
                }

                IDictionary<double, decimal> ultimasLeiturasDict;
                // With fuel supply disabled an empty reading dictionary is passed on. Otherwise
                // the manual final-reading dialog fills it, and returning false aborts without
                // setting DialogResult, so this form stays open.
                if (!AppConfig.Abastecimento.IsHabilita)
                {
                    ultimasLeiturasDict = new Dictionary<double, decimal>();
                }
                else
                {
                    var bicos = AbastecimentoHelper.GetBicosTask(this);

                    var continuar = FrmAbastecimentoEncerranteLeituraManual.EfetuarLeituraFinal
                        (
                            this,
                            bicos,
                            out ultimasLeiturasDict
                        );
                    if (!continuar)
                    {
                        return;
                    }
                }

                // Args is filled only after every prompt has been accepted. Setting DialogResult
                // to OK ends the modal ShowDialog.
                Args.Operador = operador;
                Args.ValorInformadoDinheiro = txtValorInformadoDinheiro.DecimalValue;
                Args.ValorInformadoCartao = txtValorInformadoCartao.DecimalValue;
                Args.ValorInformadoCrediario = txtValorInformadoCrediario.DecimalValue;
                Args.ValorInformadoCheque = txtValorInformadoCheque.DecimalValue;
                Args.ValorInformadoVale = txtValorInformadoVale.DecimalValue;
                Args.ValorInformadoBoleto = txtValorInformadoBoleto.DecimalValue;
                Args.ValorInformadoCredito = txtValorInformadoCredito.DecimalValue;
                Args.ValorInformadoPix = txtValorInformadoPix.DecimalValue;
                Args.ValorInformadoDeposito = txtValorInformadoDeposito.DecimalValue;
                Args.ValorInformadoTroca = txtValorInformadoTroca.DecimalValue;
                Args.LeituraEncerranteFinalDict = ultimasLeiturasDict;

                DialogResult = DialogResult.OK;
            }
            catch (InvalidOperationException iex)
            {
                // InvalidOperationException is shown as a warning and any other exception as an
                // error; in both cases the form stays open.
                ShowWarning(iex);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// A value counts as missing when the computed amount is positive and the typed amount is
        /// zero or negative. For example, computed 150,00 with typed 0,00 gives true; computed 0,00
        /// with typed 0,00 gives false.
        /// </summary>
        internal static bool ValorNaoInformado(PTextBox textValorCalculado, PTextBox txtValorInformado)
        {
            return
                textValorCalculado.NumericValue > 0 &&
                txtValorInformado.NumericValue <= 0;
        }

        private void TxtValorInformado_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // On Enter, if no visible control follows in the panel, the key is consumed and
                // confirm runs, so Enter on the last visible typed box submits. Any other key, or
                // Enter with a following control, is left untouched.
                if (e.KeyCode == Keys.Return)
                {
                    var next = GetProximoControleVisivel((Control)sender);
                    if (next == null)
                    {
                        e.Handled = true;
                        e.SuppressKeyPress = true;
                        BtnConfirmar_Click(BtnConfirmar, e);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Each of the ten TextChanged handlers pairs one typed box with its computed and
        /// difference boxes; only typed boxes have this event wired.
        /// </summary>
        private void TxtDinheiroInformado_TextChanged(object sender, EventArgs e)
        {
            MostrarDiferencaValores((PTextBox)sender, txtValorCalculadoDinheiro, txtValorDiferencaDinheiro);
        }

        private void TxtCartaoInformado_TextChanged(object sender, EventArgs e)
        {
            MostrarDiferencaValores((PTextBox)sender, txtValorCalculadoCartao, txtValorDiferencaCartao);
        }

        private void TxtCrediarioInformado_TextChanged(object sender, EventArgs e)
        {
            MostrarDiferencaValores((PTextBox)sender, txtValorCalculadoCrediario, txtValorDiferencaCrediario);
        }

        private void TxtChequeInformado_TextChanged(object sender, EventArgs e)
        {
            MostrarDiferencaValores((PTextBox)sender, txtValorCalculadoCheque, txtValorDiferencaCheque);
        }

        private void TxtValeInformado_TextChanged(object sender, EventArgs e)
        {
            MostrarDiferencaValores((PTextBox)sender, txtValorCalculadoVale, txtValorDiferencaVale);
        }

        private void TxtBoletoInformado_TextChanged(object sender, EventArgs e)
        {
            MostrarDiferencaValores((PTextBox)sender, txtValorCalculadoBoleto, txtValorDiferencaBoleto);
        }

        private void TxtCreditoInformado_TextChanged(object sender, EventArgs e)
        {
            MostrarDiferencaValores((PTextBox)sender, txtValorCalculadoCredito, txtValorDiferencaCredito);
        }

        private void TxtValorInformadoPix_TextChanged(object sender, EventArgs e)
        {
            MostrarDiferencaValores((PTextBox)sender, txtValorCalculadoPix, txtValorDiferencaPix);
        }

        private void TxtValorInformadoDeposito_TextChanged(object sender, EventArgs e)
        {
            MostrarDiferencaValores((PTextBox)sender, txtValorCalculadoDeposito, txtValorDiferencaDeposito);
        }

        private void TxtValorInformadoTroca_TextChanged(object sender, EventArgs e)
        {
            MostrarDiferencaValores((PTextBox)sender, txtValorCalculadoTroca, txtValorDiferencaTroca);
        }

        /// <summary>
        /// Computes the difference as typed minus computed and writes it with the form's culture,
        /// with no forced number of decimals. Example: typed 100,00 and computed 120,50 give
        /// -20,50. In blind mode nothing is written.
        /// </summary>
        private void MostrarDiferencaValores(PTextBox txtValorInformado, PTextBox txtValorCalculado, PTextBox txtValorDiferenca)
        {
            try
            {
                if(!supervisor.LiberarImpressaoSaldoRegistradora)
                {
                    return;
                }

                var valorCalculado = txtValorCalculado.Text.ToDecimal(culture);
                // Text that does not parse leaves the previous difference on screen instead of
                // clearing it.
                if (!txtValorInformado.Text.TryParse(out decimal valorInformado, culture))
                {
                    return;
                }
                var diferenca = valorInformado - valorCalculado;
                txtValorDiferenca.Text = Convert.ToString(diferenca, culture);
            }
            catch
            {
                // Any exception, such as computed text that ToDecimal rejects, resets the
                // difference to "0".
                txtValorDiferenca.Text = "0";
            }
        }
         
        private bool ValidarValoreInformados()
        {
            bool valido = true;

            // Every PTextBox in the panel is checked, including disabled computed and difference
            // boxes and hidden rows, in Controls-collection order. Each value above 999999.99 asks
            // once. Accepting moves on to the next box; declining focuses the offending box and
            // stops with false.
            foreach (var control in pnlValorInformado.Controls)
            {
                var txtValor = control as PTextBox;
                if (txtValor != null && txtValor.NumericValue > 999999.99)
                {
                    var resultadoConfirmacao = PMessageBox.Confirm
                        (
                            this,
                            $"O valor informado '{txtValor.Text}' é superior à '999999.99'.{StringUtils.NewLine(2)}Deseja continuar mesmo assim?",
                            "Atenção",
                            MessageBoxIcon.Warning
                        );
                    if (!resultadoConfirmacao)
                    {
                        txtValor.Focus();
                        valido = false;
                        break;
                    }
                }
            }

            return valido;
        }

        /// <summary>
        /// Each Mostrar method toggles one row: its label plus its typed, computed and difference
        /// boxes. Hidden rows keep their values, and those values still take part in
        /// ValorNaoInformado and in the limit check.
        /// </summary>
        void MostrarDinheiro(bool contemDinheiro)
        {
            lblDinheiro.Visible = contemDinheiro;
            txtValorCalculadoDinheiro.Visible = contemDinheiro;
            txtValorInformadoDinheiro.Visible = contemDinheiro;
            txtValorDiferencaDinheiro.Visible = contemDinheiro;
        }

        void MostrarCartao(bool contemCartao)
        {
            lblCartao.Visible = contemCartao;
            txtValorCalculadoCartao.Visible = contemCartao;
            txtValorInformadoCartao.Visible = contemCartao;
            txtValorDiferencaCartao.Visible = contemCartao;
        }

        /// <summary>
        /// The Crediário row is driven by the Prazo flag and by ValorCalculadoPrazo.
        /// </summary>
        void MostrarCrediario(bool contemPrazo)
        {
            lblCrediario.Visible = contemPrazo;
            txtValorCalculadoCrediario.Visible = contemPrazo;
            txtValorInformadoCrediario.Visible = contemPrazo;
            txtValorDiferencaCrediario.Visible = contemPrazo;
        }

        void MostrarCheque(bool contemCheque)
        {
            lblCheque.Visible = contemCheque;
            txtValorCalculadoCheque.Visible = contemCheque;
            txtValorInformadoCheque.Visible = contemCheque;
            txtValorDiferencaCheque.Visible = contemCheque;
        }

        void MostrarVale(bool contemVale)
        {
            lblVale.Visible = contemVale;
            txtValorCalculadoVale.Visible = contemVale;
            txtValorInformadoVale.Visible = contemVale;
            txtValorDiferencaVale.Visible = contemVale;
        }

        void MostrarBoleto(bool contemBoleto)
        {
            lblBoleto.Visible = contemBoleto;
            txtValorCalculadoBoleto.Visible = contemBoleto;
            txtValorInformadoBoleto.Visible = contemBoleto;
            txtValorDiferencaBoleto.Visible = contemBoleto;
        }

        void MostrarCredito(bool contemCredito)
        {
            lblCredito.Visible = contemCredito;
            txtValorCalculadoCredito.Visible = contemCredito;
            txtValorInformadoCredito.Visible = contemCredito;
            txtValorDiferencaCredito.Visible = contemCredito;
        }

        void MostrarPix(bool contemPix)
        {
            lblPix.Visible = contemPix;
            txtValorCalculadoPix.Visible = contemPix;
            txtValorInformadoPix.Visible = contemPix;
            txtValorDiferencaPix.Visible = contemPix;
        }

        void MostrarDeposito(bool contemDeposito)
        {
            lblDeposito.Visible = contemDeposito;
            txtValorCalculadoDeposito.Visible = contemDeposito;
            txtValorInformadoDeposito.Visible = contemDeposito;
            txtValorDiferencaDeposito.Visible = contemDeposito;
        }

        void MostrarTroca(bool contemTroca)
        {
            lblTroca.Visible = contemTroca;
            txtValorCalculadoTroca.Visible = contemTroca;
            txtValorInformadoTroca.Visible = contemTroca;
            txtValorDiferencaTroca.Visible = contemTroca;
        }

        private MostraHabilitaBotoesArgs GetMostraHabilitaBotoesArgs()
        {
            // The ten out flags are packed into a struct so that they can travel out of the
            // RunTask lambda together with the computed values.
            FinanceiroFormaPagamentoBusiness.ContemAlgumMeioPagamento
            (
                out bool contemDinheiro,
                out bool contemCartao,
                out bool contemPrazo,
                out bool contemCheque,
                out bool contemVale,
                out bool contemBoleto,
                out bool contemCredito,
                out bool contemPix,
                out bool contemDeposito,
                out bool contemTroca
            );

            return new MostraHabilitaBotoesArgs
            {
                ContemDinheiro = contemDinheiro,
                ContemCartao = contemCartao,
                ContemPrazo = contemPrazo,
                ContemCheque = contemCheque,
                ContemVale = contemVale,
                ContemBoleto = contemBoleto,
                ContemCredito = contemCredito,
                ContemPix = contemPix,
                ContemDeposito = contemDeposito,
                ContemTroca = contemTroca,
            };
        }

        /// <summary>
        /// A default struct has every flag false, so this hides all rows.
        /// </summary>
        private void EsconderBotoes() => MostrarHabilitarBotoes(new MostraHabilitaBotoesArgs());

        /// <summary>
        /// Changes only visibility and leaves box values untouched; EsconderBotoes is its only
        /// caller.
        /// </summary>
        private void MostrarHabilitarBotoes(MostraHabilitaBotoesArgs args)
        {
            MostrarDinheiro(args.ContemDinheiro);
            MostrarCartao(args.ContemCartao);
            MostrarCrediario(args.ContemPrazo);
            MostrarCheque(args.ContemCheque);
            MostrarVale(args.ContemVale);
            MostrarBoleto(args.ContemBoleto);
            MostrarCredito(args.ContemCredito);
            MostrarPix(args.ContemPix);
            MostrarDeposito(args.ContemDeposito);
            MostrarTroca(args.ContemTroca);
        }

        /// <summary>
        /// For each method, the computed text is set first, then the difference is refreshed, then
        /// visibility is applied. The difference call is explicit because writing a computed box
        /// fires no handler. A null aberturaConferencia (blind mode) writes 0 into every computed
        /// box.
        /// </summary>
        private void MostrarHabilitarBotoes(
            MostraHabilitaBotoesArgs args,
            FinanceiroRegistradoraAberturaVW aberturaConferencia)
        {
            txtValorCalculadoDinheiro.Text = (aberturaConferencia?.ValorCalculadoDinheiro ?? 0).ToString(culture);
            MostrarDiferencaValores(txtValorInformadoDinheiro, txtValorCalculadoDinheiro, txtValorDiferencaDinheiro);
            MostrarDinheiro(args.ContemDinheiro);

            txtValorCalculadoCartao.Text = (aberturaConferencia?.ValorCalculadoCartao ?? 0).ToString(culture);
            MostrarDiferencaValores(txtValorInformadoCartao, txtValorCalculadoCartao, txtValorDiferencaCartao);
            MostrarCartao(args.ContemCartao);

            txtValorCalculadoCrediario.Text = (aberturaConferencia?.ValorCalculadoPrazo ?? 0).ToString(culture);
            MostrarDiferencaValores(txtValorInformadoCrediario, txtValorCalculadoCrediario, txtValorDiferencaCrediario);
            MostrarCrediario(args.ContemPrazo);

            txtValorCalculadoCheque.Text = (aberturaConferencia?.ValorCalculadoCheque ?? 0).ToString(culture);
            MostrarDiferencaValores(txtValorInformadoCheque, txtValorCalculadoCheque, txtValorDiferencaCheque);
            MostrarCheque(args.ContemCheque);

            txtValorCalculadoVale.Text = (aberturaConferencia?.ValorCalculadoVale ?? 0).ToString(culture);
            MostrarDiferencaValores(txtValorInformadoVale, txtValorCalculadoVale, txtValorDiferencaVale);
            MostrarVale(args.ContemVale);

            txtValorCalculadoBoleto.Text = (aberturaConferencia?.ValorCalculadoBoleto ?? 0).ToString(culture);
            MostrarDiferencaValores(txtValorInformadoBoleto, txtValorCalculadoBoleto, txtValorDiferencaBoleto);
            MostrarBoleto(args.ContemBoleto);

            txtValorCalculadoCredito.Text = (aberturaConferencia?.ValorCalculadoCredito ?? 0).ToString(culture);
            MostrarDiferencaValores(txtValorInformadoCredito, txtValorCalculadoCredito, txtValorDiferencaCredito);
            MostrarCredito(args.ContemCredito);

            txtValorCalculadoPix.Text = (aberturaConferencia?.ValorCalculadoPix ?? 0).ToString(culture);
            MostrarDiferencaValores(txtValorInformadoPix, txtValorCalculadoPix, txtValorDiferencaPix);
            MostrarPix(args.ContemPix);

            txtValorCalculadoDeposito.Text = (aberturaConferencia?.ValorCalculadoDeposito ?? 0).ToString(culture);
            MostrarDiferencaValores(txtValorInformadoDeposito, txtValorCalculadoDeposito, txtValorDiferencaDeposito);
            MostrarDeposito(args.ContemDeposito);

            txtValorCalculadoTroca.Text = (aberturaConferencia?.ValorCalculadoTroca ?? 0).ToString(culture);
            MostrarDiferencaValores(txtValorInformadoTroca, txtValorCalculadoTroca, txtValorDiferencaTroca);
            MostrarTroca(args.ContemTroca);
        }

        private Control GetProximoControleVisivel(Control control)
        {
            // Walks the panel's tab order forward and skips hidden controls by recursion; a null
            // from GetNextControl ends the walk. For example, Enter in the Depósito box (TabIndex
            // 18) with the Troca row hidden skips lblTroca (19) and the Troca box (20) and returns
            // null, which submits.
            var next = pnlValorInformado.GetNextControl(control, true);
            if (next?.Visible == false)
                return GetProximoControleVisivel(next);

            return next;
        }

        /// <summary>
        /// Its default value has every flag false; EsconderBotoes relies on that to hide every row.
        /// </summary>
        private struct MostraHabilitaBotoesArgs
        {
            public bool ContemDinheiro { get; set; }
            public bool ContemCartao { get; set; }
            public bool ContemPrazo { get; set; }
            public bool ContemCheque { get; set; }
            public bool ContemVale { get; set; }
            public bool ContemBoleto { get; set; }
            public bool ContemCredito { get; set; }
            public bool ContemPix { get; set; }
            public bool ContemDeposito { get; set; }
            public bool ContemTroca { get; set; }
        }

        /// <summary>
        /// Carries both results of the RunTask lambda, the flags and the possibly null computed
        /// totals, back to the Shown handler.
        /// </summary>
        private sealed class AberturaConferenciaResult
        {
            public MostraHabilitaBotoesArgs Args { get; set; }
            public FinanceiroRegistradoraAberturaVW AberturaConferencia { get; set; }
        }
    }
}
