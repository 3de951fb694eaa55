/*
 * A payment dialog that records a Pix payment against the current sale or billing. When the form
 * is shown, it loads the bank accounts that have Pix keys into the combo box. Each account is
 * wrapped in DefaultDataSource, which classifies its key and formats it for display. Selecting an
 * account decides whether the static/dynamic QR code choice is offered and whether the static code
 * can be built. On confirm, unless a pre-sale already exists, it either requests a dynamic charge
 * or builds a static payload and shows it through FrmPagamentoPixExibeQrCode. Only a true result
 * from that dialog fills EfetuaPagamentoArgs and confirms the payment.
 */
using Veltatec.Api.Pix.Client.Results;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Pix.Extensions;
using Veltatec.Pix.Models.CobrancaModels;
using Veltatec.Pix.Models.PayloadModels;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Properties;
using PelnoDex.PDV.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public class FrmPagamentoPix : FrmPagamento
    {
        /// <summary>
        /// Hold the dynamic charge once it has been created. BtnConfirmar_Click requests a new
        /// charge only while either field is empty, and this class never clears them, so a later
        /// confirm reuses the same charge.
        /// </summary>
        string idePix;
        string qrCodeDinamico;
        /// <summary>
        /// Set only by the string constructor; GetObs uses it ahead of the sale or billing id.
        /// </summary>
        private readonly string obs;

        private TableLayoutPanel pnlLayout;
        private Label lblValorPagamento;
        private PTextBox txtValor;
        private TableLayoutPanel pnlQrCode;
        private Label lblChaveSelecionada;
        private Label lblChaveSelecionadaInfo;
        private Label lblDescricaoPagador;
        private PTextBox txtDescricaoPagador;
        private Label lblChave;
        private ComboBox cmbChave;
        private Label lblTipo;
        private FlowLayoutPanel pnlTipo;
        private RadioButton radioChave;
        private RadioButton radioOnline;
        private Label lblChaveComQrCodeEstatico;
        private IContainer components = null;

        #region Construtores     
        /// <summary>
        /// Every other constructor chains here, so the controls and runtime setup exist before they
        /// assign their own state.
        /// </summary>
        public FrmPagamentoPix() : base()
        {
            InitializeComponent();
            InitComponent();
        }

        public FrmPagamentoPix(FinanceiroFormaPagamentoVO formaPagamento) : this()
        {
            FormaPagamento = formaPagamento;
        }

        public FrmPagamentoPix(string obs) : this()
        {
            this.obs = obs;
        }

        /// <summary>
        /// Shown handlers run in subscription order, so FrmPagamentoPix_Shown (wired in
        /// InitializeComponent) loads the accounts before this handler fills in the value.
        /// </summary>
        public FrmPagamentoPix(AtendimentoFaturamentoTempVO atendimentoFaturamento) : this()
        {
            AtendimentoFaturamento = atendimentoFaturamento;

            Shown += (sender, e) => FrmPagamentoPixComFaturamento_Shown();
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Runtime setup: hides the static-code label and the type selector until an account is
        /// selected, binds the combo box, and registers BtnConfirmar_Click as the confirm handler.
        /// </summary>
        private void InitComponent()
        {
            Title = "Pagamento com PIX";
            IsPermitePagamentoMaiorQueValoreRestante = false;

            SetImgPagamento(Properties.Resources.ImgPagPix);

            ActiveControl = txtDescricaoPagador;

            FontSizeHelper.SetBoldFontSize(lblChaveSelecionadaInfo, System.Drawing.FontStyle.Bold);
            FontSizeHelper.SetLargeFontSize(lblChaveSelecionada, System.Drawing.FontStyle.Bold);
            FontSizeHelper.SetBoldFontSize(lblChaveComQrCodeEstatico, System.Drawing.FontStyle.Bold);

            lblChaveComQrCodeEstatico.Visible = false;
            lblTipo.Visible = false;
            pnlTipo.Visible = false;

            // The instance is only used with nameof, which resolves at compile time to "Text" and
            // "Index". Its Text getter, which would dereference the null Conta, is therefore never
            // run.
            var defaultDataSource = new DefaultDataSource();

            cmbChave.DisplayMember = nameof(defaultDataSource.Text);
            cmbChave.ValueMember = nameof(defaultDataSource.Index);
            cmbChave.Items.Clear();

            ToolTipHelper.SetToolTip(radioChave, "Realizar Pix por de QR Code estático ou por meio de chave.");
            ToolTipHelper.SetToolTip(radioOnline, "Realizar Pix por de QR Code dinâmico.");

            // Keeps the form at least as wide as designed, while the zero height lets the
            // auto-sized layout set the height.
            MinimumSize = new System.Drawing.Size(Width, 0);
            pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);

            ConfigureTxtPagamento(txtValor, lblValorPagamento);

            OnConfirmaClick = BtnConfirmar_Click;
        }

        /// <summary>
        /// Produces the payment arguments. The account comes from the combo box, the value from
        /// txtValor, and, in the dynamic case, the value and end-to-end id come back from the QR
        /// code dialog.
        /// </summary>
        private void BtnConfirmar_Click(ConfirmaEventArgs e)
        {
            FrmPagamentoPix.DefaultDataSource selectedItem = GetSelectedItem();
            // With no account loaded or selected, confirming throws instead of recording a
            // payment.
            FinanceiroContaBancariaVO conta = selectedItem?.Conta ?? throw new InvalidOperationException("É necessário selecionar uma Conta Pix.");
            FinanceiroContaBancariaVO contaPix = conta;
            string endToEndIdPix = null;

            decimal valorPagamento = txtValor.DecimalValue;

            // When a pre-sale has already been generated, no QR code is shown and the typed value
            // is recorded directly. IsPixOnline also returns false in that case, so the type
            // selector stays hidden.
            if (!VendaBusiness.IsPreVendaGerada(Venda))
            {
                TipoPix tipoPix = GetTipoPix();

                if (tipoPix == TipoPix.Dinamico)
                {
                    if (string.IsNullOrEmpty(idePix) || string.IsNullOrEmpty(qrCodeDinamico))
                    {
                        // The charge description comes from GetObs, so it falls back from obs to
                        // the sale id and then to the billing id.
                        GeraCobrancaResult result = RunTask("Gerando cobrança", () => VeltatecApiPixHelper.GerarCobranca(contaPix, valorPagamento, GetObs()), 0.5);

                        idePix = result.IdePix;
                        qrCodeDinamico = result.QrCode;
                    }

                    // The out parameter overwrites valorPagamento with the value the dialog
                    // reports, and endToEndIdPix is only set on this path.
                    bool? resultado = FrmPagamentoPixExibeQrCode.GerarExibirQrCode(this, contaPix, qrCodeDinamico, valorPagamento, idePix, out endToEndIdPix, out valorPagamento);

                    // Null or false both return without confirming (null ?? true is true, !false
                    // is true); only true continues.
                    if (!resultado ?? true) return;
                }
                else
                {
                    // An account flagged for dynamic use only is rejected when static mode is in
                    // effect, including when the type selector is hidden.
                    if (contaPix.IsApenasPixOnline)
                    {
                        throw new InvalidOperationException($"Conta Pix '{contaPix.Id}' ({selectedItem.ChavePixFormatada}) somente " +
                            $"para pagamento com QR Code dinâmcio.");
                    }

                    string qrCodeEstatico = GetQrCodeEstatico(selectedItem, valorPagamento);

                    // When no static code can be produced, the payment is recorded without showing
                    // any QR dialog.
                    if (!string.IsNullOrEmpty(qrCodeEstatico))
                    {
                        bool? resultado = FrmPagamentoPixExibeQrCode.GerarExibirQrCode(this, contaPix, qrCodeEstatico, valorPagamento);

                        if (!resultado ?? true) return;
                    }
                }
            }

            // Falls back to the default Pix payment form when the form was not opened with one.
            FinanceiroFormaPagamentoVO formaPagamento = FormaPagamento ?? FinanceiroFormaPagamentoBusiness.GetFormaPagamentoPixPadrao();

            EfetuaPagamentoArgs.ValorPagamento = valorPagamento;
            EfetuaPagamentoArgs.MeioPagamentoEnum = PelnoDex.PDV.Enums.MenuPagamentoItemEnum.Pix;
            EfetuaPagamentoArgs.FormaPagamento = formaPagamento;
            EfetuaPagamentoArgs.QuantidadeParcelas = 1;
            EfetuaPagamentoArgs.ContaBancaria = contaPix;
            EfetuaPagamentoArgs.DescricaoPagador = txtDescricaoPagador.Text;
            // Null on the static path unless a dynamic charge was created by an earlier confirm.
            EfetuaPagamentoArgs.IdePix = idePix;
            EfetuaPagamentoArgs.EndToEndIdPix = endToEndIdPix;

            e.IsConfirmado = true;
        }


        /// <summary>
        /// Fills the combo box once the form is visible. Setting SelectedIndex to 0 raises
        /// CmbChave_SelectedValueChanged, which fills the key labels. The combo box and its label
        /// only appear when there is more than one account to choose from. Any error closes the
        /// dialog.
        /// </summary>
        private void FrmPagamentoPix_Shown(object sender, EventArgs e)
        {
            try
            {
                // Paints the form before the account query runs.
                Update();

                var contas = FinanceiroContaBancariaBusiness.GetContaBancariaPixList();

                foreach (var conta in contas)
                {
                    cmbChave.Items.Add(new DefaultDataSource(conta));
                }

                if (cmbChave.Items.Count > 0)
                {
                    cmbChave.SelectedIndex = 0;
                }

                cmbChave.Visible = cmbChave.Items.Count > 1;
                lblChave.Visible = cmbChave.Items.Count > 1;
            }
            catch (Exception ex)
            {
                ShowError(ex);
                Close();
            }
        }

        /// <summary>
        /// For billing, the value comes from the billing record and cannot be edited.
        /// </summary>
        private void FrmPagamentoPixComFaturamento_Shown()
        {
            try
            {
                txtValor.Text = AtendimentoFaturamento.Valor.ToString(txtValor.Culture);
                txtValor.ReadOnly = true;
                txtValor.SelectAll();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// The keypad '*' toggles between static and dynamic. It also toggles while the selector is
        /// hidden, but GetTipoPix then ignores the radios.
        /// </summary>
        private void FrmPagamentoPix_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Multiply)
                {
                    e.SuppressKeyPress = true;

                    if (radioOnline.Checked)
                    {
                        // Either assignment changes radioChave's checked state (the other radio in
                        // the panel is unchecked automatically), so RadioChave_CheckedChanged
                        // refreshes the label both ways.
                        radioChave.Checked = true;
                    }
                    else
                    {
                        radioOnline.Checked = true;
                    }

                    if (ActiveControl is PTextBox txt)
                    {
                        txt.SelectAll();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Refreshes the key display for the newly selected account and offers the type selector
        /// only when dynamic Pix is available.
        /// </summary>
        private void CmbChave_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                var cbx = (ComboBox)sender;

                if (string.IsNullOrEmpty(cbx.Text)) return;

                var data = cbx.SelectedItem as DefaultDataSource;

                var conta = data.Conta;

                if (conta is null) return;

                bool isPixAtivo = conta.IsChavePixPadrao;

                bool isPixOnline = IsPixOnline(conta);

                lblTipo.Visible = isPixOnline;
                pnlTipo.Visible = isPixOnline;

                // Dynamic is preselected when available. When it is not, the selector is hidden
                // and GetTipoPix returns static whatever the radios hold.
                radioOnline.Checked = isPixOnline;

                // Produces e.g. "Chave Principal [CPF]" for the default key, or "Chave [E-mail]"
                // otherwise.
                lblChaveSelecionadaInfo.Text = $"Chave{(isPixAtivo ? " Principal " : " ")}[{data.TipoChave.Description()}]";
                lblChaveSelecionada.Text = data.ChavePixFormatada;

                MostrarEsconderLblChaveComQrCodeEstatico(data);

                Update();
                // Visibility changes resize the auto-sized layout, so the form is centered again.
                PdvControlUtils.CenterForm(this);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void RadioChave_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                MostrarEsconderLblChaveComQrCodeEstatico();
                Update();
                PdvControlUtils.CenterForm(this);
            }
            catch (Exception ex)
            {
                // Errors here are only logged, not shown.
                LogHelper.GravarLogTask(ex, SistemaLogTipoEnum.Info);
            }
        }

        private void MostrarEsconderLblChaveComQrCodeEstatico() => MostrarEsconderLblChaveComQrCodeEstatico(GetSelectedItem());

        /// <summary>
        /// The label is shown whenever static mode applies, meaning the selector is hidden or
        /// dynamic is not checked. It then reports whether a static code can be built.
        /// </summary>
        private void MostrarEsconderLblChaveComQrCodeEstatico(DefaultDataSource dataSource)
        {
            lblChaveComQrCodeEstatico.Visible = !pnlTipo.Visible || !radioOnline.Checked;

            if (!lblChaveComQrCodeEstatico.Visible) return;

            bool isGeraQrCodeEstatico = IsGeraQrCodeEstatico(dataSource);

            if (isGeraQrCodeEstatico)
            {
                lblChaveComQrCodeEstatico.Text = "Chave Pix gera QR Code estático.";
                lblChaveComQrCodeEstatico.ForeColor = Tema.InfoColor;
            }
            else
            {
                lblChaveComQrCodeEstatico.Text = "Chave Pix não gera QR Code estático.";
                lblChaveComQrCodeEstatico.ForeColor = Tema.ErrorColor;
            }
        }

        private DefaultDataSource GetSelectedItem()
        {
            return cmbChave.SelectedItem as DefaultDataSource;
        }

        /// <summary>
        /// Builds display text: with a description it returns "description (key)", without one just
        /// the key. Invalid or empty keys show the Inválida description, and random keys pass
        /// through unchanged.
        /// </summary>
        private static string FormatChavePix(string chavePix, TipoChave tipoChave, string descricao = "")
        {
            var isMostrarDescricao = !string.IsNullOrEmpty(descricao);

            if (tipoChave == TipoChave.Invalida || string.IsNullOrEmpty(chavePix))
            {
                return MontaChavePix(TipoChave.Invalida.Description());
            }

            // Local function that captures descricao and isMostrarDescricao, so every branch wraps
            // its formatted key the same way.
            string MontaChavePix(string pChavePix)
            {
                if (isMostrarDescricao)
                {
                    return descricao + " " + "(" + pChavePix + ")";
                }
                else
                {
                    return pChavePix;
                }
            }


            if (tipoChave == TipoChave.Cpf)
            {
                return MontaChavePix(chavePix.FormatCpf());
            }

            if (tipoChave == TipoChave.Cnpj)
            {
                return MontaChavePix(chavePix.FormatCnpj());
            }

            if (tipoChave == TipoChave.Email)
            {
                return MontaChavePix(chavePix.ToLower());
            }

            if (tipoChave == TipoChave.Fone)
            {
                return MontaChavePix(chavePix.FormatPhoneCelInternational());
            }

            return MontaChavePix(chavePix);
        }

        /// <summary>
        /// Dynamic Pix is offered only when no pre-sale exists and the business layer reports the
        /// account as supporting it.
        /// </summary>
        private bool IsPixOnline(FinanceiroContaBancariaVO conta) => !VendaBusiness.IsPreVendaGerada(Venda) &&
            FinanceiroContaBancariaBusiness.IsPixOnline(conta);

        /// <summary>
        /// Follows the same branching as GetQrCodeEstatico without building a payload, so the label
        /// matches what confirm will do; change both together.
        /// </summary>
        private static bool IsGeraQrCodeEstatico(DefaultDataSource dataSource)
        {
            if (dataSource?.Conta is null) return false;

            var conta = dataSource.Conta;

            if (!conta.IsGeraQrCodeEstaticoPix) return false;

            if (!string.IsNullOrEmpty(conta.ChavePixQrCode)) return true;

            return dataSource.TipoChave != TipoChave.Invalida;
        }

        /// <summary>
        /// Precedence: accounts that do not generate static codes give null, and a preset
        /// ChavePixQrCode is returned as is, ignoring the value and description. Otherwise a
        /// payload is built from the key, the value, the payer text and the company's merchant
        /// data. The caller has already checked that dataSource is non-null.
        /// </summary>
        private string GetQrCodeEstatico(DefaultDataSource dataSource, decimal valorPagamento)
        {
            FinanceiroContaBancariaVO conta = dataSource.Conta;

            if (!conta.IsGeraQrCodeEstaticoPix)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(conta.ChavePixQrCode))
            {
                return conta.ChavePixQrCode;
            }

            if (dataSource.TipoChave == TipoChave.Invalida)
            {
                return null;
            }

            string descricaoPagador = null;

            // An empty description stays null, so the charge carries no payer request.
            if (txtDescricaoPagador.Text.Length > 0)
            {
                descricaoPagador = txtDescricaoPagador.Text;
            }

            var cob = new Cobranca(dataSource.ChavePix, valorPagamento)
            {
                SolicitacaoPagador = descricaoPagador,
            };

            var merchant = new Merchant(AppConfig.Empresa.Razao, AppConfig.Empresa.MunicipioNome, AppConfig.Empresa.Cep);
            var payload = cob.ToPayload(merchant);
            string qrCode = payload.GenerateStringToQrCode();

            return qrCode;
        }

        /// <summary>
        /// With the selector hidden, the mode is always static.
        /// </summary>
        private TipoPix GetTipoPix()
        {
            if (!pnlTipo.Visible)
            {
                return TipoPix.Estatico;
            }

            return radioChave.Checked ? TipoPix.Estatico : TipoPix.Dinamico;
        }

        /// <summary>
        /// Precedence: explicit obs, then "Venda PDV {id}", then "Faturamento PDV {id}", else an
        /// empty string.
        /// </summary>
        private string GetObs()
        {
            if (!string.IsNullOrEmpty(obs))
            {
                return obs;
            }

            if (Venda is not null)
            {
                return $"Venda PDV {Venda.Id}";
            }

            if (AtendimentoFaturamento is not null)
            {
                return $"Faturamento PDV {AtendimentoFaturamento.Id}";
            }

            return string.Empty;
        }

        private void Radio_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                var radioButton = (RadioButton)sender;
                // Strips the mnemonic marker, e.g. "&Estático" becomes "Estático".
                var text = radioButton.Text.Replace("&", string.Empty);
                ToolTipHelper.Show(radioButton, text);
            }
            catch (Exception ex)
            {
                FrmDialogConfirm.GravarLogTask(ex, SistemaLogTipoEnum.Info);
            }
        }
        #endregion

        /// <summary>
        /// Prefers the API key and falls back to ChavePix when it is empty.
        /// </summary>
        private static (string chavePix, TipoChave) GetTipoChave(FinanceiroContaBancariaVO conta)
        {
            string chavePix = conta.ChavePixApi;

            if (string.IsNullOrEmpty(chavePix))
            {
                chavePix = conta.ChavePix;
            }

            return GetTipoChave(chavePix);
        }

        /// <summary>
        /// The first matching test wins, so the order of checks decides the type. CPF and CNPJ keys
        /// are reduced by CleanCpfCnpj, e-mails lowercased, phones put in international form and
        /// cleaned, and random keys kept as given. Any exception from a validator yields Invalida.
        /// </summary>
        private static (string chavePix, TipoChave) GetTipoChave(string chavePix)
        {
            if (string.IsNullOrEmpty(chavePix))
            {
                return (chavePix, TipoChave.Invalida);
            }

            TipoChave tipoChave;

            try
            {
                if (chavePix.ValidarCpf())
                {
                    tipoChave = TipoChave.Cpf;
                    chavePix = chavePix.CleanCpfCnpj();
                }
                else if (chavePix.ValidarCnpj())
                {
                    tipoChave = TipoChave.Cnpj;
                    chavePix = chavePix.CleanCpfCnpj();
                }
                else if (chavePix.ToLower().ValidarEmail())
                {
                    tipoChave = TipoChave.Email;
                    chavePix = chavePix.ToLower();
                }
                else if (chavePix.ValidarChaveAleatoriaPix())
                {
                    tipoChave = TipoChave.Aleatoria;
                }
                else if (chavePix.CleanPhone().ValidarPhone())
                {
                    tipoChave = TipoChave.Fone;
                    chavePix = chavePix.FormatPhoneCelInternational().CleanPhone();
                }
                else
                {
                    tipoChave = TipoChave.Invalida;
                }
            }
            catch
            {
                tipoChave = TipoChave.Invalida;
            }

            return (chavePix, tipoChave);
        }

        /// <summary>
        /// Disposes the designer components container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The outer 50% columns of the four-column table center the label/input
        /// pairs, whose rows hold key info, key, type, description and value. All control event
        /// handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblValorPagamento = new System.Windows.Forms.Label();
            this.txtValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlQrCode = new System.Windows.Forms.TableLayoutPanel();
            this.lblChaveSelecionada = new System.Windows.Forms.Label();
            this.lblChaveSelecionadaInfo = new System.Windows.Forms.Label();
            this.lblChaveComQrCodeEstatico = new System.Windows.Forms.Label();
            this.lblDescricaoPagador = new System.Windows.Forms.Label();
            this.txtDescricaoPagador = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblChave = new System.Windows.Forms.Label();
            this.cmbChave = new System.Windows.Forms.ComboBox();
            this.lblTipo = new System.Windows.Forms.Label();
            this.pnlTipo = new System.Windows.Forms.FlowLayoutPanel();
            this.radioChave = new System.Windows.Forms.RadioButton();
            this.radioOnline = new System.Windows.Forms.RadioButton();
            this.pnlPagamentoContent.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlQrCode.SuspendLayout();
            this.pnlTipo.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlPagamentoContent
            // 
            this.pnlPagamentoContent.Controls.Add(this.pnlLayout);
            this.pnlPagamentoContent.Size = new System.Drawing.Size(599, 276);
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(619, 475);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(619, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Size = new System.Drawing.Size(619, 387);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 419);
            this.bottomBar.Size = new System.Drawing.Size(619, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 4;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.Controls.Add(this.lblValorPagamento, 1, 4);
            this.pnlLayout.Controls.Add(this.txtValor, 2, 4);
            this.pnlLayout.Controls.Add(this.pnlQrCode, 1, 0);
            this.pnlLayout.Controls.Add(this.lblDescricaoPagador, 1, 3);
            this.pnlLayout.Controls.Add(this.txtDescricaoPagador, 2, 3);
            this.pnlLayout.Controls.Add(this.lblChave, 1, 1);
            this.pnlLayout.Controls.Add(this.cmbChave, 2, 1);
            this.pnlLayout.Controls.Add(this.lblTipo, 1, 2);
            this.pnlLayout.Controls.Add(this.pnlTipo, 2, 2);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 6;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(599, 266);
            this.pnlLayout.TabIndex = 3;
            // 
            // lblValorPagamento
            // 
            this.lblValorPagamento.AutoSize = true;
            this.lblValorPagamento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorPagamento.Location = new System.Drawing.Point(22, 222);
            this.lblValorPagamento.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorPagamento.Name = "lblValorPagamento";
            this.lblValorPagamento.Size = new System.Drawing.Size(197, 37);
            this.lblValorPagamento.TabIndex = 5;
            this.lblValorPagamento.Text = "Vlr. Pagamento:";
            this.lblValorPagamento.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtValor
            // 
            this.txtValor.BorderColor = System.Drawing.Color.Silver;
            this.txtValor.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtValor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValor.BorderWidth = 1;
            this.txtValor.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValor.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtValor.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtValor.DataType = Veltatec.Base.Enums.DataType.Decimal;
            this.txtValor.Decimals = 2;
            this.txtValor.IsEnterTab = true;
            this.txtValor.IsRequired = false;
            this.txtValor.IsSelctAllOnEnter = true;
            this.txtValor.Location = new System.Drawing.Point(225, 224);
            this.txtValor.Name = "txtValor";
            this.txtValor.Size = new System.Drawing.Size(185, 33);
            this.txtValor.TabIndex = 9;
            this.txtValor.Text = "0,00";
            this.txtValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValor.TextMaxLength = 0;
            // 
            // pnlQrCode
            // 
            this.pnlQrCode.AutoSize = true;
            this.pnlQrCode.ColumnCount = 3;
            this.pnlLayout.SetColumnSpan(this.pnlQrCode, 2);
            this.pnlQrCode.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlQrCode.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlQrCode.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlQrCode.Controls.Add(this.lblChaveSelecionada, 1, 2);
            this.pnlQrCode.Controls.Add(this.lblChaveSelecionadaInfo, 1, 1);
            this.pnlQrCode.Controls.Add(this.lblChaveComQrCodeEstatico, 0, 0);
            this.pnlQrCode.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlQrCode.Location = new System.Drawing.Point(19, 0);
            this.pnlQrCode.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlQrCode.Name = "pnlQrCode";
            this.pnlQrCode.RowCount = 3;
            this.pnlQrCode.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlQrCode.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlQrCode.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlQrCode.Size = new System.Drawing.Size(561, 98);
            this.pnlQrCode.TabIndex = 0;
            // 
            // lblChaveSelecionada
            // 
            this.lblChaveSelecionada.AutoSize = true;
            this.lblChaveSelecionada.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblChaveSelecionada.Location = new System.Drawing.Point(245, 70);
            this.lblChaveSelecionada.Margin = new System.Windows.Forms.Padding(3);
            this.lblChaveSelecionada.Name = "lblChaveSelecionada";
            this.lblChaveSelecionada.Size = new System.Drawing.Size(70, 25);
            this.lblChaveSelecionada.TabIndex = 1;
            this.lblChaveSelecionada.Text = "0";
            this.lblChaveSelecionada.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblChaveSelecionadaInfo
            // 
            this.lblChaveSelecionadaInfo.AutoSize = true;
            this.lblChaveSelecionadaInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblChaveSelecionadaInfo.Location = new System.Drawing.Point(245, 39);
            this.lblChaveSelecionadaInfo.Margin = new System.Windows.Forms.Padding(3);
            this.lblChaveSelecionadaInfo.Name = "lblChaveSelecionadaInfo";
            this.lblChaveSelecionadaInfo.Size = new System.Drawing.Size(70, 25);
            this.lblChaveSelecionadaInfo.TabIndex = 0;
            this.lblChaveSelecionadaInfo.Text = "Chave";
            this.lblChaveSelecionadaInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblChaveComQrCodeEstatico
            // 
            this.lblChaveComQrCodeEstatico.AutoSize = true;
            this.pnlQrCode.SetColumnSpan(this.lblChaveComQrCodeEstatico, 3);
            this.lblChaveComQrCodeEstatico.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblChaveComQrCodeEstatico.Location = new System.Drawing.Point(3, 1);
            this.lblChaveComQrCodeEstatico.Margin = new System.Windows.Forms.Padding(3, 1, 3, 10);
            this.lblChaveComQrCodeEstatico.Name = "lblChaveComQrCodeEstatico";
            this.lblChaveComQrCodeEstatico.Size = new System.Drawing.Size(555, 25);
            this.lblChaveComQrCodeEstatico.TabIndex = 2;
            this.lblChaveComQrCodeEstatico.Text = "Chave Pix gera QR Code estático";
            this.lblChaveComQrCodeEstatico.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblDescricaoPagador
            // 
            this.lblDescricaoPagador.AutoSize = true;
            this.lblDescricaoPagador.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDescricaoPagador.Location = new System.Drawing.Point(22, 183);
            this.lblDescricaoPagador.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblDescricaoPagador.Name = "lblDescricaoPagador";
            this.lblDescricaoPagador.Size = new System.Drawing.Size(197, 37);
            this.lblDescricaoPagador.TabIndex = 4;
            this.lblDescricaoPagador.Text = "Descrição/Pagador:";
            this.lblDescricaoPagador.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtDescricaoPagador
            // 
            this.txtDescricaoPagador.BorderColor = System.Drawing.Color.Silver;
            this.txtDescricaoPagador.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtDescricaoPagador.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDescricaoPagador.BorderWidth = 1;
            this.txtDescricaoPagador.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtDescricaoPagador.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtDescricaoPagador.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtDescricaoPagador.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtDescricaoPagador.Decimals = 2;
            this.txtDescricaoPagador.IsEnterTab = true;
            this.txtDescricaoPagador.IsRequired = false;
            this.txtDescricaoPagador.IsSelctAllOnEnter = true;
            this.txtDescricaoPagador.Location = new System.Drawing.Point(225, 185);
            this.txtDescricaoPagador.Name = "txtDescricaoPagador";
            this.txtDescricaoPagador.Size = new System.Drawing.Size(352, 33);
            this.txtDescricaoPagador.TabIndex = 8;
            this.txtDescricaoPagador.TextMaxLength = 0;
            // 
            // lblChave
            // 
            this.lblChave.AutoSize = true;
            this.lblChave.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblChave.Location = new System.Drawing.Point(22, 109);
            this.lblChave.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblChave.Name = "lblChave";
            this.lblChave.Size = new System.Drawing.Size(197, 37);
            this.lblChave.TabIndex = 2;
            this.lblChave.Text = "Chave:";
            this.lblChave.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbChave
            // 
            this.cmbChave.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbChave.FormattingEnabled = true;
            this.cmbChave.Location = new System.Drawing.Point(225, 111);
            this.cmbChave.Name = "cmbChave";
            this.cmbChave.Size = new System.Drawing.Size(352, 33);
            this.cmbChave.TabIndex = 6;
            this.cmbChave.SelectedValueChanged += new System.EventHandler(this.CmbChave_SelectedValueChanged);
            // 
            // lblTipo
            // 
            this.lblTipo.AutoSize = true;
            this.lblTipo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTipo.Location = new System.Drawing.Point(22, 148);
            this.lblTipo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTipo.Name = "lblTipo";
            this.lblTipo.Size = new System.Drawing.Size(197, 33);
            this.lblTipo.TabIndex = 3;
            this.lblTipo.Text = "QR Code [*]:";
            this.lblTipo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlTipo
            // 
            this.pnlTipo.AutoSize = true;
            this.pnlTipo.Controls.Add(this.radioChave);
            this.pnlTipo.Controls.Add(this.radioOnline);
            this.pnlTipo.Location = new System.Drawing.Point(222, 147);
            this.pnlTipo.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTipo.Name = "pnlTipo";
            this.pnlTipo.Size = new System.Drawing.Size(230, 35);
            this.pnlTipo.TabIndex = 7;
            // 
            // radioChave
            // 
            this.radioChave.AutoSize = true;
            this.radioChave.Checked = true;
            this.radioChave.Location = new System.Drawing.Point(3, 3);
            this.radioChave.Name = "radioChave";
            this.radioChave.Size = new System.Drawing.Size(106, 29);
            this.radioChave.TabIndex = 0;
            this.radioChave.TabStop = true;
            this.radioChave.Text = "&Estático";
            this.radioChave.UseVisualStyleBackColor = true;
            this.radioChave.CheckedChanged += new System.EventHandler(this.RadioChave_CheckedChanged);
            this.radioChave.MouseEnter += new System.EventHandler(this.Radio_MouseEnter);
            // 
            // radioOnline
            // 
            this.radioOnline.AutoSize = true;
            this.radioOnline.Location = new System.Drawing.Point(115, 3);
            this.radioOnline.Name = "radioOnline";
            this.radioOnline.Size = new System.Drawing.Size(112, 29);
            this.radioOnline.TabIndex = 1;
            this.radioOnline.TabStop = true;
            this.radioOnline.Text = "&Dinânico";
            this.radioOnline.UseVisualStyleBackColor = true;
            this.radioOnline.MouseEnter += new System.EventHandler(this.Radio_MouseEnter);
            // 
            // FrmPagamentoPix
            // 
            this.ClientSize = new System.Drawing.Size(621, 477);
            this.Name = "FrmPagamentoPix";
            this.Shown += new System.EventHandler(this.FrmPagamentoPix_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmPagamentoPix_KeyDown);
            this.pnlPagamentoContent.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlQrCode.ResumeLayout(false);
            this.pnlQrCode.PerformLayout();
            this.pnlTipo.ResumeLayout(false);
            this.pnlTipo.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The Description attributes supply the texts shown by Description() in labels and
        /// invalid-key displays.
        /// </summary>
        private enum TipoChave
        {
            [Description("Inválida")] Invalida,
            [Description("CPF")] Cpf,
            [Description("CNPJ")] Cnpj,
            [Description("E-mail")] Email,
            [Description("Fone")] Fone,
            [Description("Aleatória")] Aleatoria
        }

        /// <summary>
        /// Combo box item for one account. Text is recomputed on each read and includes the account
        /// description, while ChavePixFormatada holds only the formatted key.
        /// </summary>
        private sealed class DefaultDataSource
        {
            public int Index { get; set; }
            public string ChavePix { get; set; }
            public string ChavePixFormatada { get; set; }
            public FinanceiroContaBancariaVO Conta { get; set; }
            public TipoChave TipoChave { get; set; }
            public string Text => FormatChavePix(ChavePix, TipoChave, Conta.Descricao);

            /// <summary>
            /// Used only by InitComponent for nameof; Conta stays null, so reading Text on such an
            /// instance would throw.
            /// </summary>
            public DefaultDataSource()
            {

            }

            public DefaultDataSource(FinanceiroContaBancariaVO conta)
            {
                // The account Id is cast to int to serve as the combo box value.
                this.Index = (int)conta.Id;
                this.Conta = conta;

                (string chavePix, TipoChave tipoChave) = GetTipoChave(conta);
                this.ChavePix = chavePix;
                this.TipoChave = tipoChave;
                this.ChavePixFormatada = FormatChavePix(ChavePix, TipoChave);
            }
        }
    }
}
