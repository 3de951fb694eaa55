/*
 * A modal weighing dialog that reads a product's weight from a scale through an ACBr balance
 * component. When shown, it first activates the scale and takes one test reading in the
 * background, then starts a polling loop that re-reads the weight about every 100 ms and updates
 * the weight, price-per-kilo and total labels. The operator picks the product by typing a code or
 * GTIN/EAN, or by pressing F9 to search, unless the caller supplies one. The loop ends when
 * Confirm completes it, when it ends by itself on the first positive reading, or when it is
 * cancelled. The private dialogResult field, not the buttons, decides what the form returns when
 * it closes.
 */
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.UserControls.Containers;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using System;
using System.Linq;
using System.Windows.Forms;
using static PelnoDex.PDV.Sistema.Global;

namespace PelnoDex.PDV.Forms.Venda
{
    /// <summary>
    /// The static ObterPeso overloads are the intended entry points; each creates, shows and
    /// disposes the form.
    /// </summary>
    public class FrmBalancaCheckout : FrmDialogConfirm
    {
        /// <summary>
        /// Prefix used in the red "invalid" and "not found" messages of the product lookup.
        /// </summary>
        private const string CODIGO_GTIN_EAN = "Código ou GTIN/EAN";

        /// <summary>
        /// Opens the dialog with no preset product, so the operator must identify it; the loop does
        /// not end by itself. Returns true only when the dialog closed with OK, the weight is
        /// positive and a product was chosen.
        /// </summary>
        public static bool ObterPeso(out ProdutoVW? produtoResult, out decimal pesoResult)
        {
            produtoResult = null;
            pesoResult = default;

            using var frm = new FrmBalancaCheckout(false, null);

            var result = frm.ShowDialog(PDV.Sistema.Global.FrmMain);

            if (result == DialogResult.Cancel)
            {
                // A Cancel result is raised as an exception instead of false, so callers can tell
                // "aborted" apart from "closed without a valid result".
                throw new OperationCanceledException();
            }

            if (result != DialogResult.OK)
            {
                return false;
            }

            produtoResult = frm.Produto;
            pesoResult = frm.Quantidade;

            return pesoResult > 0 && produtoResult != null;
        }
        /// <summary>
        /// Weighs a known product (or null). When isConcluirAposObterPeso is true and a product is
        /// given, the dialog closes by itself on the first positive reading. The raw DialogResult
        /// is handed back so callers can react to how it closed.
        /// </summary>
        public static bool ObterPeso(IWin32Window owner, bool isConcluirAposObterPeso, ProdutoVW? produto,
                                     out decimal pesoResult, out DialogResult dialogResult)
        {
            pesoResult = default;

            using var frm = new FrmBalancaCheckout(isConcluirAposObterPeso, produto);

            dialogResult = frm.ShowDialog(owner);

            if (dialogResult != DialogResult.OK)
            {
                return false;
            }

            pesoResult = frm.Quantidade;

            // OK with a zero weight still returns false.
            return pesoResult > 0;
        }

        /// <summary>
        /// Obtained (or reused) through AcbrBalHelper when the form is shown; deactivated and
        /// disposed in Dispose.
        /// </summary>
        private ACBrFramework.BAL.ACBrBAL acbrBal;

        private decimal Quantidade { get; set; }
        private ProdutoVW? Produto { get; set; }

        /// <summary>
        /// When true and a product is set, the polling loop ends on the first reading above zero,
        /// without waiting for Confirm.
        /// </summary>
        private readonly bool isConcluirAposObterPeso;

        /// <summary>
        /// Outcome copied into DialogResult on FormClosing; it stays Cancel unless the loop
        /// finishes with a positive weight.
        /// </summary>
        private DialogResult dialogResult = DialogResult.Cancel;
        /// <summary>
        /// Runs the background polling loop; IsRunning tells FormClosing whether the loop must be
        /// cancelled first.
        /// </summary>
        private readonly TaskWorker taskEntradaDeDados = new TaskWorker();

        private System.ComponentModel.IContainer components = null;

        private Label lblPrecoUnitario;
        private Label lblPrecoTotal;
        private TableLayoutPanel pnlLayout;
        private Label lblQuantidade;
        private Label lblDescricao;
        private PTextBox txtCodigo;
        private TableLayoutPanel pnlImagem;
        private UcPanel pnlQuantidade;
        private UcPanel pnlPrecoUnitario;
        private UcPanel pnlPrecoTotal;
        private UcPanel pnlDescricao;
        private TableLayoutPanel tableLayoutPanel3;
        private PictureBox ImgProduto;
        private Label lblInfo;

        /// <summary>
        /// A non-null product hides the code box and its hint, so the operator cannot change the
        /// product.
        /// </summary>
        public FrmBalancaCheckout(bool isConcluirAposObterPeso, ProdutoVW? produto) : this()
        {
            this.isConcluirAposObterPeso = isConcluirAposObterPeso;
            Produto = produto;
            lblInfo.Visible = (produto == null);
            txtCodigo.Visible = (produto == null);
        }

        public FrmBalancaCheckout()
        {
            InitializeComponent();
            IniComponent();
        }

        private void IniComponent()
        {
            Title = "Balança";
            ActiveControl = txtCodigo;

            ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout,
                                                         System.Windows.Forms.AutoSizeMode.GrowAndShrink);

            var backColor = System.Drawing.Color.WhiteSmoke;
            var fontColor = Tema.FontFeaturedColor;

            pnlDescricao.BackColor = backColor;
            pnlDescricao.HeaderLabel.Font = new System.Drawing.Font(pnlDescricao.HeaderLabel.Font, System.Drawing.FontStyle.Bold);
            lblDescricao.ForeColor = fontColor;
            lblDescricao.SetContrastLargeFontSize(System.Drawing.FontStyle.Bold);
            lblDescricao.Text = string.Empty;

            pnlPrecoUnitario.BackColor = backColor;
            pnlPrecoUnitario.HeaderLabel.Font = new System.Drawing.Font(pnlPrecoUnitario.HeaderLabel.Font, System.Drawing.FontStyle.Bold); ;
            lblPrecoUnitario.ForeColor = fontColor;
            lblPrecoUnitario.SetContrastLargeFontSize(System.Drawing.FontStyle.Bold);

            pnlQuantidade.BackColor = backColor;
            pnlQuantidade.HeaderLabel.Font = new System.Drawing.Font(pnlQuantidade.HeaderLabel.Font, System.Drawing.FontStyle.Bold);
            lblQuantidade.ForeColor = fontColor;
            lblQuantidade.SetContrastLargeFontSize(System.Drawing.FontStyle.Bold);

            pnlPrecoTotal.BackColor = backColor;
            pnlPrecoTotal.HeaderLabel.Font = new System.Drawing.Font(pnlPrecoTotal.HeaderLabel.Font, System.Drawing.FontStyle.Bold);
            lblPrecoTotal.ForeColor = fontColor;
            lblPrecoTotal.SetContrastLargeFontSize(System.Drawing.FontStyle.Bold);

            txtCodigo.BackColor = System.Drawing.Color.WhiteSmoke;
            txtCodigo.SetTitleContrastFontSize(System.Drawing.FontStyle.Regular);
            lblInfo.SetLargeFontSize(System.Drawing.FontStyle.Regular);

            // Confirm starts disabled; LerPeso turns it on only while a product is set and the
            // weight is positive.
            BtnConfirmar.TabStop = false;
            BtnConfirmar.Click += BtnConfirmar_Click;
            BtnConfirmar.Enabled = false;

            BtnCancelar.TabStop = false;

            pnlImagem.BackColor = System.Drawing.Color.White;
            LimparImagemProduto();

            // Re-applies the code box colors after each theme change, because the theme may change
            // the layout background.
            AposAplicarTema += FrmBalancaCheckout_AposAplicarTema;
        }
        private void FrmBalancaCheckout_AposAplicarTema(Veltatec.Win.UI.Theme.VeltatecColorTheme tema)
        {
            txtCodigo.ColorEnabled = pnlLayout.BackColor;
            txtCodigo.ColorFocused = pnlLayout.BackColor;
        }
        /// <summary>
        /// Disables the scale before disposing it; DesativarBalanca swallows its own errors, so
        /// disposal still goes on if the device fails.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();

                DesativarBalanca();
                acbrBal?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void FrmConfirmaProdutoPesadoBalancaCheckout_Shown(object sender, EventArgs e)
        {
            try
            {
                // Forces a repaint so the dialog is drawn before the scale is started.
                Update();

                if (!isConcluirAposObterPeso)
                {
                    Title = $"{titleBar.Title} (Monitorando Peso)";
                }

                // Returns at once; scale start-up runs in the background and its continuation
                // starts the polling loop.
                AtivarBalanca();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
        /// <summary>
        /// Closing while the loop runs is refused once and the loop is cancelled instead; the
        /// loop's continuation then calls Close again with dialogResult set to Cancel.
        /// </summary>
        private void FrmConfirmaProdutoPesadoBalancaCheckout_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (IsLendoPeso())
                {
                    AbortarLeituraDePeso();
                    e.Cancel = true;
                    return;
                }

                // Whatever result the closing path set is replaced by the tracked outcome, so
                // Cancel is the default.
                DialogResult = dialogResult;
            }
            catch (Exception ex)
            {
                // A failure while closing keeps the form open and shows the error.
                e.Cancel = true;
                ShowError(ex);
            }
        }
        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                ConfirmarClick();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void LimparDescricao() => MostrarTexto(string.Empty);
        private void MostrarTexto(string text) => MostrarTexto(text, Tema.FontFeaturedColor);
        private void MostrarTexto(string text, System.Drawing.Color color)
        {
            this.lblDescricao.Text = text;
            this.lblDescricao.ForeColor = color;
        }

        private void MostrarProduto(ProdutoVW pProduto)
        {
            MostrarTexto(pProduto.Descricao);
            MostrarImagemProduto(pProduto);
        }

        /// <summary>
        /// F9 opens the product search; Enter either confirms (when Confirm is enabled) or looks up
        /// the typed code. SuppressKeyPress stops the key from reaching the text box.
        /// </summary>
        private void TxtCodigo_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.F9)
                {
                    e.SuppressKeyPress = true;

                    if (!Forms.Consultas.Produto.FrmProduto.ConsultarProduto(this, out var produto))
                    {
                        return;
                    }

                    EfetuarPesaquisa(produto);
                }
                else if (e.KeyCode == Keys.Return)
                {
                    e.SuppressKeyPress = true;

                    if (BtnConfirmar.Enabled)
                    {
                        ConfirmarClick();
                    }
                    else
                    {
                        EfetuarPesaquisa();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
        /// <summary>
        /// Any edit to the code discards the current product, so Confirm cannot use a product that
        /// no longer matches the typed text.
        /// </summary>
        private void TxtCodigo_TextChanged(object sender, EventArgs e)
        {
            try
            {
                AguardarProduto();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }


        /// <summary>
        /// Shows "Aguarde..." while the scale is obtained, activated and read once with a 3000
        /// timeout off the UI thread. Each failure is wrapped with the configured model name. The
        /// continuation cancels and closes on cancellation or fault, and otherwise starts
        /// ProcessarLeituraDePeso.
        /// </summary>
        private void AtivarBalanca()
        {
            MostrarTexto("Aguarde...");

            Veltatec.Base.Utils.TaskUtils.RunContinueWith(() =>
            {
                try
                {
                    acbrBal = AcbrBalHelper.GetAcbrBal(acbrBal);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException($"Falha na balança {AppConfig.Balanca.Modelo}.{NewLine()}{ex.Message}", ex);
                }

                if (!acbrBal.Ativo)
                {
                    try
                    {
                        acbrBal.Ativar();
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException($"Falha na balança {AppConfig.Balanca.Modelo}.{NewLine()}{ex.Message}", ex);
                    }
                }

                try
                {
                    // This first reading only checks that the scale answers; its value is
                    // discarded and the scale is disabled if it fails.
                    acbrBal.LePeso(3000);
                }
                catch (Exception ex)
                {
                    DesativarBalanca();
                    throw new InvalidOperationException($"Falha na balança {AppConfig.Balanca.Modelo}.{NewLine()}{ex.Message}", ex);
                }
            }, result =>
            {
                // Clears the "Aguarde..." message before showing the preset product, if there is
                // one.
                LimparDescricao();

                if (Produto != null)
                {
                    MostrarProduto(Produto);
                    MostrarImagemProduto(Produto);
                }

                if (result.IsCanceled)
                {
                    GravarLogTask(result.Exception);

                    DialogResult = DialogResult.Cancel;
                    Close();
                }
                else if (result.IsFaulted)
                {
                    AnalisarExcecao(result.Exception);

                    DialogResult = DialogResult.Cancel;
                    Close();
                }
                else
                {
                    ProcessarLeituraDePeso();
                }
            });


        }

        private bool IsLendoPeso() => taskEntradaDeDados.IsRunning;

        /// <summary>
        /// Polling loop on the TaskWorker: each pass checks for cancellation, then reads the
        /// weight. Complete() ends the loop at the next check, and the last weight read becomes the
        /// result. The continuation turns the result into the form's outcome.
        /// </summary>
        private void ProcessarLeituraDePeso()
        {
            taskEntradaDeDados.Run<decimal>(async (sender, e) =>
            {
                decimal result = default;

                var worker = (TaskWorker)sender;

                while (!worker.IsCompletionRequested)
                {
                    if (worker.IsCancellationRequested)
                    {
                        worker.ThrowIfCancellationRequested();
                    }

                    result = LerPeso();

                    // Keeps polling unless auto-finish is on, a product is set and the weight is
                    // positive; e.g. a reading of 0.000 with auto-finish waits 100 ms and tries
                    // again.
                    if (!(isConcluirAposObterPeso && Produto != null && result > 0))
                    {
                        await System.Threading.Tasks.Task.Delay(100);
                        continue;
                    }

                    e.Result = result;
                    return;
                }

                // Reached through Complete(): the result is the most recent reading, which may be
                // zero.
                e.Result = result;
            },
            tcs =>
            {
                try
                {
                    // A fault or cancellation sets the outcome to Cancel before Close, so
                    // FormClosing lets the form close with Cancel.
                    if (tcs.IsFaulted)
                    {
                        dialogResult = DialogResult.Cancel;
                        AnalisarExcecao(tcs.Exception);
                        Close();
                        return;
                    }
                    else if (tcs.IsCanceled)
                    {
                        dialogResult = DialogResult.Cancel;
                        Close();
                        return;
                    }

                    var result = tcs.Result;

                    // A zero weight is not accepted: the form stays open with a warning and focus
                    // returns to the code box.
                    if (result == 0)
                    {
                        ShowWarning(System.Reflection.MethodBase.GetCurrentMethod(), $"Peso '{result}' inválido.");
                        txtCodigo.Focus();
                        return;
                    }

                    // Quantidade is set only on success, and it is what the ObterPeso overloads
                    // read after the dialog closes.
                    this.Quantidade = tcs.Result;

                    dialogResult = DialogResult.OK;
                    Close();
                }
                catch (Exception ex)
                {
                    dialogResult = DialogResult.Cancel;
                    AnalisarExcecao(ex);
                    Close();
                }
            });
        }
        /// <summary>
        /// Only cancels when the loop is running; the loop notices the request at its next pass.
        /// </summary>
        private void AbortarLeituraDePeso()
        {
            if (IsLendoPeso())
            {
                taskEntradaDeDados.Cancel();
            }
        }
        /// <summary>
        /// Called by Confirm once a product is set. A product that fails validation is rejected
        /// and, when the code box is visible, cleared together with the labels. Otherwise the loop
        /// is asked to finish with the current weight.
        /// </summary>
        private void ConcluirLeituraDePeso()
        {
            if (Produto == null)
            {
                ShowWarning(System.Reflection.MethodBase.GetCurrentMethod(), "Produto inválido.");
                txtCodigo.Focus();
                return;
            }
            else if (!ValidarHabilitarOperacao(Produto))
            {
                if (!txtCodigo.Visible)
                {
                    txtCodigo.Focus();
                }
                else
                {
                    AguardarProduto();
                    AtualizarRotulos(0);
                }

                return;
            }

            if (IsLendoPeso())
            {
                taskEntradaDeDados.Complete();
            }
        }
        /// <summary>
        /// Runs on the polling thread. It reactivates the scale if needed, reads the weight rounded
        /// to 3 decimals, refreshes the labels and the Confirm state, and returns the weight. Any
        /// failure zeroes the labels, disables Confirm and rethrows, which faults the loop.
        /// </summary>
        private decimal LerPeso()
        {
            try
            {
                if (!acbrBal.Ativo)
                {
                    try
                    {
                        acbrBal.Ativar();
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException($"Falha na balança {acbrBal.Modelo}:{NewLine()}{ex.Message}", ex);
                    }
                }

                decimal peso;

                try
                {
                    peso = Veltatec.Base.Utils.MathUtils.RoundD(acbrBal.LePeso(3000), 3);

                    // Negative readings are clamped to zero, so they are shown as 0 and cannot
                    // enable Confirm.
                    if (peso < 0)
                    {
                        peso = 0;
                    }

                    AtualizarRotulos(peso);

                    HabilitarBtnConfirmar(Produto != null && peso > 0);

                    SetFocusPrincipal();
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException($"Falha na balança {acbrBal.Modelo}:{NewLine()}{ex.Message}", ex);
                }

                return peso;
            }
            catch
            {
                AtualizarRotulos(0);

                HabilitarBtnConfirmar(false);

                throw;
            }
        }

        /// <summary>
        /// Errors from the device are ignored so that Dispose and the failure paths can always call
        /// it.
        /// </summary>
        private void DesativarBalanca()
        {
            try
            {
                acbrBal?.Desativar();
            }
            catch { }
        }
        /// <summary>
        /// With no product set, Confirm either looks up the typed code or resets the empty state;
        /// with a product, it tries to finish the weighing.
        /// </summary>
        private void ConfirmarClick()
        {
            if (Produto == null)
            {
                if (txtCodigo.Text.Length > 0)
                {
                    EfetuarPesaquisa();
                }
                else
                {
                    AguardarProduto();
                }
            }
            else
                ConcluirLeituraDePeso();
        }
        /// <summary>
        /// The total is weight times table price, rounded to 2 places; e.g. 1.235 kg at 20.00 gives
        /// 24.70. With no product the price is 0, so both price labels show zero. Label writes go
        /// through PostCallback because this runs on the polling thread, and errors are only
        /// logged.
        /// </summary>
        private void AtualizarRotulos(decimal peso)
        {
            try
            {
                var preco = Produto?.PrecoTabela ?? 0;
                var precoTotal = Veltatec.Base.Utils.MathUtils.Round((peso * preco), 2);

                lblQuantidade.PostCallback(c => c.Text = Veltatec.Base.Utils.FormaterUtils.FormatNumber(peso, 3, 0, true));
                lblPrecoUnitario.PostCallback(c => c.Text = Veltatec.Base.Utils.FormaterUtils.FormatNumber(preco, 2, 0, true));
                lblPrecoTotal.PostCallback(c => c.Text = Veltatec.Base.Utils.FormaterUtils.FormatNumber(precoTotal, 2, 0, true));
            }
            catch (Exception ex)
            {
                GravarLogTask(ex);
            }
        }

        private void HabilitarBtnConfirmar(bool b) => BtnConfirmar.HabilitarDesabilitarControle(b);

        private void EfetuarPesaquisa() => EfetuarPesaquisa(null);
        /// <summary>
        /// A product passed in (from the F9 search) is used as-is. Otherwise the typed text is
        /// reduced to its digits and looked up against the configured price table and
        /// search-priority field.
        /// </summary>
        private void EfetuarPesaquisa(ProdutoVW? produto)
        {
            if (produto != null)
            {
                Produto = produto;
                MostrarProduto(produto);
                return;
            }

            var text = txtCodigo.Text;
            var codigoOuEan = Veltatec.Base.Utils.StringUtils.OnlyNumericChars(text);

            // Clearing the box can fire TextChanged, which resets Produto; this happens before the
            // lookup so that the product found below is not wiped.
            txtCodigo.Text = string.Empty;

            // Blank or whitespace-only input just clears the display.
            if (string.IsNullOrEmpty(text.Trim()))
            {
                LimparImagemProduto();
                LimparDescricao();
                return;
            }
            else if (codigoOuEan.Length == 0)
            {
                LimparImagemProduto();
                MostrarTexto($"{CODIGO_GTIN_EAN} ({text}) inválido", System.Drawing.Color.DarkRed);
                return;
            }

            var produtos = ProdutoBusiness.GetProdutosByCodigoOrEanOrReferencia(codigoOuEan,
                                                                                AppConfig.Ambiente.TabelaPreco.Id,
                                                                                AppConfig.Venda.CampoPrioridadePesquisaProduto);
            // Several matches open a selection list; closing it without a choice clears the
            // display.
            if (produtos.Count > 1)
            {
                if (!Forms.Consultas.Produto.FrmProdutoSelcionaItemList.SelecionarProduto(this, codigoOuEan, produtos, out var _produto))
                {
                    LimparImagemProduto();
                    LimparDescricao();
                    return;
                }

                produto = _produto;
            }
            else
            {
                produto = produtos.FirstOrDefault();
            }

            // Nothing found shows the digits searched in red and plays the "not found" sound.
            if (produto == null)
            {
                LimparImagemProduto();
                MostrarTexto($"{CODIGO_GTIN_EAN} ({codigoOuEan}) não localizado", System.Drawing.Color.DarkRed);
                SistemaUtils.ProdutoNaoLocalizaPlay(this);
            }
            else
            {
                Produto = produto;
                MostrarProduto(produto);
            }
        }

        private void MostrarImagemProduto(ProdutoVW produto) => MostrarImagemProduto(ProdutoHelper.GetProdutoImagem(produto.Id, true));
        /// <summary>
        /// The image panel is hidden when there is no image, and the form is re-centered because
        /// the layout auto-sizes.
        /// </summary>
        private void MostrarImagemProduto(System.Drawing.Image image)
        {
            pnlImagem.Visible = (image != null);
            ImgProduto.Image = image;

            Utils.PdvControlUtils.CenterForm(this);
        }
        private void LimparImagemProduto() => MostrarImagemProduto((System.Drawing.Image)null);

        /// <summary>
        /// Resets to the "waiting for a product" state: no product, no description, no image.
        /// </summary>
        private void AguardarProduto()
        {
            Produto = null;
            LimparDescricao();
            LimparImagemProduto();
        }

        /// <summary>
        /// Called from the polling thread, so focus changes are marshalled to the control's thread.
        /// The code box takes priority when visible.
        /// </summary>
        private void SetFocusPrincipal()
        {
            if (txtCodigo.Visible)
            {
                txtCodigo.BeginInvokeIfRequired(txtCodigo => FocarControle(txtCodigo));
            }
            else if (this.BtnConfirmar.Visible)
            {
                this.BtnConfirmar.BeginInvokeIfRequired(btn => FocarControle(btn));
            }
        }

        private static void FocarControle(Control control)
        {
            if (!control.Focused)
            {
                control.Focus();
            }
        }

        /// <summary>
        /// Only products sold in fractional quantities and with a positive table price can be
        /// weighed; each rejection shows a warning naming the product.
        /// </summary>
        private bool ValidarHabilitarOperacao(ProdutoVW pProduto)
        {
            if (!pProduto.IsEstoqueFracionado)
            {
                ShowWarning(System.Reflection.MethodBase.GetCurrentMethod(),
                            $"Produto '{pProduto.Id}' ({pProduto.DefaultText}) não permite efetuar operação com quantidade fracionada.");
                return false;
            }
            else if (pProduto.PrecoTabela <= 0)
            {
                ShowWarning(System.Reflection.MethodBase.GetCurrentMethod(),
                            $"Produto '{pProduto.Id}' ({pProduto.DefaultText}) não contém preço de venda.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Layout rows top to bottom: image, description, weight / price-per-kilo / total panels,
        /// hint label, code box.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPrecoUnitario = new Label();
            this.lblQuantidade = new Label();
            this.lblPrecoTotal = new Label();
            this.pnlLayout = new TableLayoutPanel();
            this.txtCodigo = new PTextBox();
            this.lblInfo = new Label();
            this.pnlImagem = new TableLayoutPanel();
            this.ImgProduto = new PictureBox();
            this.pnlDescricao = new UcPanel();
            this.lblDescricao = new Label();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.pnlQuantidade = new UcPanel();
            this.pnlPrecoTotal = new UcPanel();
            this.pnlPrecoUnitario = new UcPanel();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlImagem.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.ImgProduto).BeginInit();
            this.pnlDescricao.ContentPanel.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.pnlQuantidade.ContentPanel.SuspendLayout();
            this.pnlPrecoTotal.ContentPanel.SuspendLayout();
            this.pnlPrecoUnitario.ContentPanel.SuspendLayout();
            this.SuspendLayout();

            this.pnlMain.Size = new System.Drawing.Size(806, 555);

            this.titleBar.Size = new System.Drawing.Size(806, 32);

            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(806, 467);

            this.bottomBar.Location = new System.Drawing.Point(0, 499);
            this.bottomBar.Size = new System.Drawing.Size(806, 56);

            this.lblPrecoUnitario.BackColor = System.Drawing.Color.Transparent;
            this.lblPrecoUnitario.Dock = DockStyle.Fill;
            this.lblPrecoUnitario.ForeColor = System.Drawing.Color.Black;
            this.lblPrecoUnitario.Location = new System.Drawing.Point(1, 1);
            this.lblPrecoUnitario.Margin = new Padding(0);
            this.lblPrecoUnitario.Name = "lblPrecoUnitario";
            this.lblPrecoUnitario.Size = new System.Drawing.Size(227, 46);
            this.lblPrecoUnitario.TabIndex = 1;
            this.lblPrecoUnitario.Text = "0,00";
            this.lblPrecoUnitario.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.lblQuantidade.BackColor = System.Drawing.Color.Transparent;
            this.lblQuantidade.Dock = DockStyle.Fill;
            this.lblQuantidade.ForeColor = System.Drawing.Color.Black;
            this.lblQuantidade.Location = new System.Drawing.Point(1, 1);
            this.lblQuantidade.Margin = new Padding(0);
            this.lblQuantidade.Name = "lblQuantidade";
            this.lblQuantidade.Size = new System.Drawing.Size(245, 46);
            this.lblQuantidade.TabIndex = 2;
            this.lblQuantidade.Text = "0,00";
            this.lblQuantidade.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.lblPrecoTotal.BackColor = System.Drawing.Color.Transparent;
            this.lblPrecoTotal.Dock = DockStyle.Fill;
            this.lblPrecoTotal.ForeColor = System.Drawing.Color.Black;
            this.lblPrecoTotal.Location = new System.Drawing.Point(1, 1);
            this.lblPrecoTotal.Margin = new Padding(0);
            this.lblPrecoTotal.Name = "lblPrecoTotal";
            this.lblPrecoTotal.Size = new System.Drawing.Size(246, 46);
            this.lblPrecoTotal.TabIndex = 1;
            this.lblPrecoTotal.Text = "0,00";
            this.lblPrecoTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.pnlLayout.AutoSize = true;
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.txtCodigo, 0, 4);
            this.pnlLayout.Controls.Add(this.lblInfo, 0, 3);
            this.pnlLayout.Controls.Add(this.pnlImagem, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlDescricao, 0, 1);
            this.pnlLayout.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.pnlLayout.Dock = DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 5;
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(786, 447);
            this.pnlLayout.TabIndex = 0;

            this.txtCodigo.BackColor = System.Drawing.Color.White;
            this.txtCodigo.BorderColor = System.Drawing.Color.Silver;
            this.txtCodigo.BorderStyle = BorderStyle.None;
            this.txtCodigo.BorderWidth = 0;
            this.txtCodigo.ColorEnabled = System.Drawing.Color.White;
            this.txtCodigo.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtCodigo.ColorFocused = System.Drawing.Color.White;
            this.txtCodigo.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtCodigo.Decimals = 2;
            this.txtCodigo.Dock = DockStyle.Top;
            this.txtCodigo.ForeColor = System.Drawing.Color.Black;
            this.txtCodigo.IsEnterTab = true;
            this.txtCodigo.IsRequired = false;
            this.txtCodigo.IsSelctAllOnEnter = true;
            this.txtCodigo.Location = new System.Drawing.Point(3, 415);
            this.txtCodigo.Name = "txtCodigo";
            this.txtCodigo.Size = new System.Drawing.Size(780, 18);
            this.txtCodigo.TabIndex = 15;
            this.txtCodigo.TextAlign = HorizontalAlignment.Center;
            this.txtCodigo.TextMaxLength = 0;
            this.txtCodigo.TextChanged += new EventHandler(this.TxtCodigo_TextChanged);
            this.txtCodigo.KeyDown += new KeyEventHandler(this.TxtCodigo_KeyDown);

            this.lblInfo.AutoSize = true;
            this.lblInfo.Dock = DockStyle.Top;
            this.lblInfo.Location = new System.Drawing.Point(1, 396);
            this.lblInfo.Margin = new Padding(1, 50, 1, 1);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(784, 15);
            this.lblInfo.TabIndex = 5;
            this.lblInfo.Text = "<< Entre com o Código ou GTIN/EAN do Produto >>";
            this.lblInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            this.pnlImagem.AutoSize = true;
            this.pnlImagem.ColumnCount = 3;
            this.pnlImagem.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.pnlImagem.ColumnStyles.Add(new ColumnStyle());
            this.pnlImagem.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.pnlImagem.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.pnlImagem.Controls.Add(this.ImgProduto, 1, 0);
            this.pnlImagem.Dock = DockStyle.Top;
            this.pnlImagem.Location = new System.Drawing.Point(0, 0);
            this.pnlImagem.Margin = new Padding(0, 0, 0, 10);
            this.pnlImagem.Name = "pnlImagem";
            this.pnlImagem.RowCount = 1;
            this.pnlImagem.RowStyles.Add(new RowStyle());
            this.pnlImagem.Size = new System.Drawing.Size(786, 125);
            this.pnlImagem.TabIndex = 0;

            this.ImgProduto.Dock = DockStyle.Fill;
            this.ImgProduto.Location = new System.Drawing.Point(299, 0);
            this.ImgProduto.Margin = new Padding(0);
            this.ImgProduto.Name = "ImgProduto";
            this.ImgProduto.Size = new System.Drawing.Size(187, 125);
            this.ImgProduto.SizeMode = PictureBoxSizeMode.Zoom;
            this.ImgProduto.TabIndex = 15;
            this.ImgProduto.TabStop = false;

            this.pnlDescricao.ApplyTheme = true;
            this.pnlDescricao.BackColor = System.Drawing.Color.White;
            this.pnlDescricao.BorderColor = System.Drawing.Color.Silver;
            this.pnlDescricao.BorderSize = 2;
            this.pnlDescricao.ContentPanel.Controls.Add(this.lblDescricao);
            this.pnlDescricao.ContentPanel.Dock = DockStyle.Fill;
            this.pnlDescricao.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlDescricao.ContentPanel.Margin = new Padding(5);
            this.pnlDescricao.ContentPanel.Name = "ucpanelContent";
            this.pnlDescricao.ContentPanel.Padding = new Padding(1);
            this.pnlDescricao.ContentPanel.Size = new System.Drawing.Size(772, 93);
            this.pnlDescricao.ContentPanel.TabIndex = 1;
            this.pnlDescricao.Dock = DockStyle.Top;
            this.pnlDescricao.Location = new System.Drawing.Point(1, 136);
            this.pnlDescricao.Margin = new Padding(1);
            this.pnlDescricao.Name = "pnlDescricao";
            this.pnlDescricao.ShowBorder = true;
            this.pnlDescricao.Size = new System.Drawing.Size(784, 120);
            this.pnlDescricao.TabIndex = 4;
            this.pnlDescricao.TabStop = false;
            this.pnlDescricao.Title = "Descrição";
            this.pnlDescricao.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.lblDescricao.BackColor = System.Drawing.Color.Transparent;
            this.lblDescricao.Dock = DockStyle.Top;
            this.lblDescricao.Location = new System.Drawing.Point(1, 1);
            this.lblDescricao.Margin = new Padding(0);
            this.lblDescricao.Name = "lblDescricao";
            this.lblDescricao.Size = new System.Drawing.Size(770, 86);
            this.lblDescricao.TabIndex = 13;
            this.lblDescricao.Text = "Descrição do Produto";
            this.lblDescricao.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel3.Controls.Add(this.pnlQuantidade, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.pnlPrecoTotal, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.pnlPrecoUnitario, 1, 0);
            this.tableLayoutPanel3.Dock = DockStyle.Top;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 267);
            this.tableLayoutPanel3.Margin = new Padding(0, 10, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.Padding = new Padding(1);
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(786, 79);
            this.tableLayoutPanel3.TabIndex = 2;

            this.pnlQuantidade.ApplyTheme = true;
            this.pnlQuantidade.BackColor = System.Drawing.Color.White;
            this.pnlQuantidade.BorderColor = System.Drawing.Color.Silver;
            this.pnlQuantidade.BorderSize = 2;
            this.pnlQuantidade.ContentPanel.Controls.Add(this.lblQuantidade);
            this.pnlQuantidade.ContentPanel.Dock = DockStyle.Fill;
            this.pnlQuantidade.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlQuantidade.ContentPanel.Margin = new Padding(5);
            this.pnlQuantidade.ContentPanel.Name = "ucpanelContent";
            this.pnlQuantidade.ContentPanel.Padding = new Padding(1);
            this.pnlQuantidade.ContentPanel.Size = new System.Drawing.Size(247, 48);
            this.pnlQuantidade.ContentPanel.TabIndex = 1;
            this.pnlQuantidade.Dock = DockStyle.Top;
            this.pnlQuantidade.Location = new System.Drawing.Point(2, 2);
            this.pnlQuantidade.Margin = new Padding(1);
            this.pnlQuantidade.Name = "pnlQuantidade";
            this.pnlQuantidade.ShowBorder = true;
            this.pnlQuantidade.Size = new System.Drawing.Size(259, 75);
            this.pnlQuantidade.TabIndex = 15;
            this.pnlQuantidade.TabStop = false;
            this.pnlQuantidade.Title = "Peso";
            this.pnlQuantidade.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.pnlPrecoTotal.ApplyTheme = true;
            this.pnlPrecoTotal.BackColor = System.Drawing.Color.White;
            this.pnlPrecoTotal.BorderColor = System.Drawing.Color.Silver;
            this.pnlPrecoTotal.BorderSize = 2;
            this.pnlPrecoTotal.ContentPanel.Controls.Add(this.lblPrecoTotal);
            this.pnlPrecoTotal.ContentPanel.Dock = DockStyle.Fill;
            this.pnlPrecoTotal.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlPrecoTotal.ContentPanel.Margin = new Padding(5);
            this.pnlPrecoTotal.ContentPanel.Name = "ucpanelContent";
            this.pnlPrecoTotal.ContentPanel.Padding = new Padding(1);
            this.pnlPrecoTotal.ContentPanel.Size = new System.Drawing.Size(248, 48);
            this.pnlPrecoTotal.ContentPanel.TabIndex = 1;
            this.pnlPrecoTotal.Dock = DockStyle.Top;
            this.pnlPrecoTotal.Location = new System.Drawing.Point(524, 2);
            this.pnlPrecoTotal.Margin = new Padding(1);
            this.pnlPrecoTotal.Name = "pnlPrecoTotal";
            this.pnlPrecoTotal.ShowBorder = true;
            this.pnlPrecoTotal.Size = new System.Drawing.Size(260, 75);
            this.pnlPrecoTotal.TabIndex = 17;
            this.pnlPrecoTotal.TabStop = false;
            this.pnlPrecoTotal.Title = "Preço Total";
            this.pnlPrecoTotal.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.pnlPrecoUnitario.ApplyTheme = true;
            this.pnlPrecoUnitario.BackColor = System.Drawing.Color.White;
            this.pnlPrecoUnitario.BorderColor = System.Drawing.Color.Silver;
            this.pnlPrecoUnitario.BorderSize = 2;
            this.pnlPrecoUnitario.ContentPanel.Controls.Add(this.lblPrecoUnitario);
            this.pnlPrecoUnitario.ContentPanel.Dock = DockStyle.Fill;
            this.pnlPrecoUnitario.ContentPanel.Location = new System.Drawing.Point(6, 21);
            this.pnlPrecoUnitario.ContentPanel.Margin = new Padding(5);
            this.pnlPrecoUnitario.ContentPanel.Name = "ucpanelContent";
            this.pnlPrecoUnitario.ContentPanel.Padding = new Padding(1);
            this.pnlPrecoUnitario.ContentPanel.Size = new System.Drawing.Size(229, 48);
            this.pnlPrecoUnitario.ContentPanel.TabIndex = 1;
            this.pnlPrecoUnitario.Dock = DockStyle.Top;
            this.pnlPrecoUnitario.Location = new System.Drawing.Point(272, 2);
            this.pnlPrecoUnitario.Margin = new Padding(10, 1, 10, 1);
            this.pnlPrecoUnitario.Name = "pnlPrecoUnitario";
            this.pnlPrecoUnitario.ShowBorder = true;
            this.pnlPrecoUnitario.Size = new System.Drawing.Size(241, 75);
            this.pnlPrecoUnitario.TabIndex = 16;
            this.pnlPrecoUnitario.TabStop = false;
            this.pnlPrecoUnitario.Title = "Preço por Kilo";
            this.pnlPrecoUnitario.TitleAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.ClientSize = new System.Drawing.Size(808, 557);
            this.Name = "FrmBalancaCheckout";
            this.FormClosing += new FormClosingEventHandler(this.FrmConfirmaProdutoPesadoBalancaCheckout_FormClosing);
            this.Shown += new EventHandler(this.FrmConfirmaProdutoPesadoBalancaCheckout_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlImagem.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.ImgProduto).EndInit();
            this.pnlDescricao.ContentPanel.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.pnlQuantidade.ContentPanel.ResumeLayout(false);
            this.pnlPrecoTotal.ContentPanel.ResumeLayout(false);
            this.pnlPrecoUnitario.ContentPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
