/*
 * Runs the store-credit payment dialog. The operator picks a client in a search box, which
 * refreshes the client's financial data and shows the usable credit: the client's credit minus
 * credit already used in pending sales. On confirm, a chain of validations runs, and only if all
 * pass does it fill EfetuaPagamentoArgs and mark the event confirmed. There are three ways to open
 * it. The default opens with the sale's identified client preloaded. The billing-record variant
 * fixes both the client and the value. The client variant fixes only the client. Every constructor
 * builds the controls before it subscribes a Shown handler, so each handler finds its controls
 * ready.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Forms.Consultas.Cliente;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Properties;
using Veltatec.Data.Utils;

namespace PelnoDex.PDV.Forms.Pagamento
{
    /// <summary>
    /// Pagamento em Crédito da Loja, uma espécie de mini "crediário" que é
    /// passível de ser utilizado também para promoções tipo "Vale Presente".
    /// </summary>
    public class FrmPagamentoCredito : FrmPagamento
    {
        // Construtor onde a inicialização dos componentes é feita antes da chamada do método "InitComponent".
        public FrmPagamentoCredito()
        {
            // The default path; its Shown handler tries to preload the client already identified
            // on the sale.
            InitComponentPadrao();

            // Registrando evento chamado após a Shown.
            Shown += FrmPagamentoCredito_Shown;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so it gets the same setup and Shown handler.
        /// The stored FormaPagamento is later preferred over the default credit payment method in
        /// BtnConfirmar_Click.
        /// </summary>
        public FrmPagamentoCredito(FinanceiroFormaPagamentoVO formaPagamento)
            : this()
        {
            FormaPagamento = formaPagamento;
        }

        /// <summary>
        /// Does not chain to this(), so the sale-client preload handler is never registered. A
        /// non-null AtendimentoFaturamento also makes confirmation and the client refresh skip the
        /// credit balance checks.
        /// </summary>
        public FrmPagamentoCredito(AtendimentoFaturamentoTempVO atendimentoFaturamento)
        {
            InitComponentPadrao();

            AtendimentoFaturamento = atendimentoFaturamento;

            // Registrando evento chamado após a Shown.
            Shown += FrmPagamentoCreditoComFaturamento_Shown;
        }

        /// <summary>
        /// Also does not chain, so only the client-specific Shown handler runs. It reads the
        /// readonly _cliente assigned here.
        /// </summary>
        public FrmPagamentoCredito(ClienteVO cliente)
        {
            InitComponentPadrao();
            _cliente = cliente;
            Shown += FrmPagamentoCreditoComCliente_Shown;
        }

        #region ".: Métodos :."

        // Método responsável por capturar eventos necessários, carregar propriedades nos controles, dentre outros.
        private void InitComponent()
        {
            Title = "Pagamento com Crédito (Loja)";
            IsPermitePagamentoMaiorQueValoreRestante = false;
            SetImgPagamento(Properties.Resources.ImgPagCredito);

            ActiveControl = txtCliente;

            ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);

            // This instance only gives the lambdas something to name. The listed properties (Id,
            // NomeRazao, ApelidoFantasia, Credito) are the fields EntityUtils.FillEntity copies in
            // AtualizarClienteTask, and Credito is the base for GetCreditoAtual.
            var cliente = new ClienteVW();
            txtCliente.EntityType = cliente.GetType();
            txtCliente.DefaultTextControl = txtClienteRazaoNome;
            txtCliente.FormSearchType = typeof(FrmCliente);
            // Each client chosen in the box goes through TxtCliente_FillEntity, which refreshes
            // the client and its displayed credit.
            txtCliente.FillEntity += TxtCliente_FillEntity;
            txtCliente.Expressions = ExpressionList.New<object>(
                () => cliente.Id,
                () => cliente.NomeRazao,
                () => cliente.ApelidoFantasia,
                () => cliente.Credito);

            txtCreditoAtual.TextAlign = HorizontalAlignment.Right;

            ConfigureTxtPagamento(txtValor, lblValorPagamento);

            // Registrando evento chamado antes de confirmar o pagamento.
            OnConfirmaClick = BtnConfirmar_Click;
        }

        #region Eventos

        // Método responsável por inicializar componentes e em seguida chamar o método "InitComponent".
        private void InitComponentPadrao()
        {
            // InitializeComponent must come first, because InitComponent configures txtCliente,
            // txtValor and the panels it creates; reversing them would touch null fields.
            InitializeComponent();
            InitComponent();
        }

        private void FrmPagamentoCredito_Shown(object sender, EventArgs e)
        {
            try
            {
                // Update forces a repaint so the wait cursor and form appear before the
                // synchronous load; the finally block restores the cursor even on error.
                Cursor = Cursors.WaitCursor;
                Update();

                CarregarClienteIdentificado();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void FrmPagamentoCreditoComFaturamento_Shown(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Update();

                // The client comes from the billing record. The value is fixed to the billed
                // amount and made read-only, formatted with the field's own Culture so it parses
                // back to the same decimal.
                CarregarDesabilitarSearchBox(txtCliente, AtendimentoFaturamento.Atendimento.Cliente);

                txtValor.Text = AtendimentoFaturamento.Valor.ToString(txtValor.Culture);
                txtValor.ReadOnly = true;

                txtValor.Focus();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void FrmPagamentoCreditoComCliente_Shown(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Update();

                // Uses the client passed to the constructor; the operator only types the value.
                CarregarDesabilitarSearchBox(txtCliente, _cliente);

                txtValor.Focus();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #endregion // Eventos

        private void CarregarClienteIdentificado()
        {
            try
            {
                // Leaves the box empty when there is no sale or client, when the client is the
                // configured consumer client, or when the sale already holds a credit payment.
                if (Venda?.Cliente == null ||
                    Venda.Cliente.Id == AppConfig.Ambiente.ClienteConsumidorId ||
                    VendaBusiness.ContemVendaPagamentoCredito(Venda))
                {
                    return;
                }

                txtCliente.LoadEntity(Venda.Cliente.Id);
            }
            catch
            {
                // Any load failure is swallowed and the box cleared, leaving the operator free to
                // pick a client by hand.
                txtCliente.ClearEntity();
            }
        }

        /// <summary>
        /// Example: Credito 100 with 30 pending yields 70. If pending exceeds credit, the result is
        /// negative. cliente.Id.Value throws if Id is null.
        /// </summary>
        private decimal GetCreditoAtual(ClienteVW cliente)
        {
            var creditoAtual = cliente.Credito;

            //diminuindo o valor dos créditos na lista de vendas pendentes.
            var valorCreditoPendente = VendaBusiness.GetVendaPagamentoCreditoUsadoPendenteValor(cliente.Id.Value);
            creditoAtual -= valorCreditoPendente;

            return creditoAtual;
        }

        /// <summary>
        /// Each failed check returns without setting IsConfirmado, so the dialog stays open.
        /// Client-rule failures clear the client so another must be chosen, while password and
        /// biometric failures keep it selected for retry.
        /// </summary>
        private void BtnConfirmar_Click(ConfirmaEventArgs e)
        {
            if (ControlUtils.FieldIsNull(txtCliente, lblCliente))
                return;

            var cliente = txtCliente.GetEntity<ClienteVW>();
            var isPermitePagamentoComCreditoCliConsumidor = AppConfig.Venda.IsPermitePagamentoComCreditoClienteConsumidor;
            if (!ValidarPermissaoPagamentoAoClienteConsumidor("com crédito", cliente, isPermitePagamentoComCreditoCliConsumidor))
            {
                LimparFocarCampoCliente();
                return;
            }
            if (!ValidarPermissaoVendaSomenteNF(cliente))
            {
                LimparFocarCampoCliente();
                return;
            }
            if (!ValidadaSeClienteIdentificacaoEstaIgualCliente("com crédito", cliente))
            {
                LimparFocarCampoCliente();
                return;
            }

            // Billing payments skip the price-table and balance checks below, because their value
            // is fixed by the billing record.
            var valorPagamento = txtValor.DecimalValue;
            //caso não há seja pagamento de faturamento
            if (AtendimentoFaturamento == null)
            {
                //Garantindo que os clientes informados naturalmente (F7 consumidor final ao outro) não sejam informado por tabela de preço.
                if (ContemItemVendidoComTabalePrecoPorCliente(cliente))
                {
                    LimparFocarCampoCliente();
                    return;
                }

                var creditoAtual = GetCreditoAtual(cliente);
                // Example: credit 70 against a payment of 100 warns and rewrites the value to 70,
                // so the operator can confirm a partial payment. A credit of 0 or less clears the
                // client instead.
                if (creditoAtual < valorPagamento)
                {
                    ShowWarning(MethodBase.GetCurrentMethod(), GetCreditoInsuficienteMsg(cliente, creditoAtual, "com crédito"));
                    if (creditoAtual > 0)
                    { 
                        txtValor.Text = creditoAtual.ToString(txtValor.Culture);
                        txtValor.Focus();
                        txtValor.SelectAll();
                    }
                    else
                    {
                        LimparFocarCampoCliente();
                    }

                    return;
                }
            }

            // A method passed to the constructor wins; otherwise the business layer's default
            // credit method is used.
            var formaPagamento = FormaPagamento ?? FinanceiroFormaPagamentoBusiness.GetFormaPagamentoCreditoPadrao();

            if (!ValidarVendaItemComTabelaPrecoFormaPagamento(formaPagamento))
            {
                txtValor.Focus();
                return;
            }

            if (!ValidarPemicaoPagamentoComSenha(formaPagamento, valorPagamento))
            {
                FocarSelecionarCampoCliente(); return;
            }

            if (!ValidarPemicaoClienteComSenha(cliente, valorPagamento))
            {
                FocarSelecionarCampoCliente(); return;
            }

            if (!ValidarPemicaoClienteComBiometria(cliente, valorPagamento))
            {
                FocarSelecionarCampoCliente(); return;
            }

            #region Pagamento confirmado

            // Reached only when every validation passed; the payment is always recorded as a
            // single installment.
            EfetuaPagamentoArgs.ValorPagamento = valorPagamento;
            EfetuaPagamentoArgs.MeioPagamentoEnum = MenuPagamentoItemEnum.Credito;
            EfetuaPagamentoArgs.FormaPagamento = formaPagamento;
            EfetuaPagamentoArgs.Cliente = cliente;
            EfetuaPagamentoArgs.QuantidadeParcelas = 1;

            e.IsConfirmado = true;

            #endregion // Pagamento confirmado
        }

        private void AtualizarCliente(ClienteVW cliente)
        {
            // On failure, a warning appears only when the task set a message (a failed financial
            // refresh sets none), and the client is cleared. On success, the box reloads the
            // refreshed entity and the credit field is updated.
            var result = RunTask($"Atualizando dados do cliente '{cliente.Id}' ({cliente.DefaultText})", () => AtualizarClienteTask(cliente), 0.5);

            if (!result.IsOk)
            {
                if (!string.IsNullOrEmpty(result.Mensagem))
                {
                    ShowWarning(MethodBase.GetCurrentMethod(), result.Mensagem);
                }

                LimparFocarCampoCliente();
                return;
            }

            txtCliente.ReloadEntity(result.Entity);
            CarregarCreditoCliente(result.Result);
        }

        private AtualizaClienteResult AtualizarClienteTask(ClienteVW cliente)
        {
            var result = new AtualizaClienteResult();

            // Only after a successful refresh is the entity refilled through the search box's
            // expressions and its credit recomputed.
            result.IsOk = ClienteHelper.ReceiveClienteFinanceiro(cliente, true);
            if (result.IsOk)
            {
                result.Entity = EntityUtils.FillEntity(cliente, txtCliente.Expressions);
                result.Result = GetCreditoAtual(result.Entity);

                // Outside billing, zero or negative credit rejects the client. The message is
                // built with 0, not the computed value; for example, credit 20 with 25 pending
                // (-5) reports 0.
                if (AtendimentoFaturamento == null && result.Result <= 0)
                {
                    result.IsOk = false;
                    result.Mensagem = GetCreditoInsuficienteMsg(cliente, 0);
                }
            }

            return result;
        }
        /// <summary>
        /// Output shape: Cliente 'id' (text) followed by the description, the formatted credit in
        /// parentheses, then insuficiente. The default description begins with a space, while the
        /// explicit caller passes none.
        /// </summary>
        private string GetCreditoInsuficienteMsg(ClienteVO cliente, decimal creditoAtual, string meioPagamentoDescricao = " com crédito" )
        {
            return $"Cliente '{cliente.Id}' ({cliente.DefaultText}) {meioPagamentoDescricao} ({FormaterUtils.FormatDecimal(creditoAtual)}) insuficiente.";
        }

        private void CarregarCreditoCliente(decimal creditoAtual)
        {
            // Formats with txtValor's culture so both money fields share one format.
            this.txtCreditoAtual.Text = creditoAtual.ToString(txtValor.Culture);

            this.txtCreditoAtual.SelectAll();
        }

        private void TxtCliente_FillEntity(object sender, SearchBoxFillEntityEventArgs e)
        {
            try
            {
                // Zeroed first, so a previous client's credit is not left on screen if the refresh
                // fails. Exceptions go to AnalisarExcecao and the client is cleared.
                txtCreditoAtual.Text = "0";
                AtualizarCliente(e.GetEntity<ClienteVW>());
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
                LimparFocarCampoCliente();
            }
        }

        private void LimparFocarCampoCliente()
        {
            // Clearing the entity forces a new selection, which runs the full refresh again
            // through FillEntity.
            txtCliente.ClearEntity();
            txtCliente.Focus();
        }

        #endregion //.: Métodos :.

        private void FocarSelecionarCampoCliente()
        {
            // Keeps the chosen client and just selects its text, used after permission checks that
            // may be retried.
            txtCliente.Focus();
            txtCliente.SelectAll();
        }



        #region ".: Classes & Enums :."

        /// <summary>
        /// Specializes the generic result with ClienteVW as Entity and the usable credit as the
        /// decimal Result; IsOk and Mensagem carry the outcome to AtualizarCliente.
        /// </summary>
        private sealed class AtualizaClienteResult : AtualizaEntityResult<ClienteVW, decimal>
        {
        }

        #endregion // Classes & Enums

        #region ".: Componentes :."

        /// <summary>
        /// Disposed in Dispose only when disposing and non-null.
        /// </summary>
        private IContainer components = null;

        private TableLayoutPanel pnlLayout;
        private Label lblValorPagamento;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtValor;
        private Label lblCliente;
        private Label lblCreditoAtual;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtCreditoAtual;
        private TableLayoutPanel pnlCliente;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtClienteRazaoNome;
        private Veltatec.Win.UI.Gui.Controls.SearchBox txtCliente;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();


            base.Dispose(disposing);
        }

        #endregion // Componentes

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmPagamentoCredito));
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblValorPagamento = new System.Windows.Forms.Label();
            this.txtValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblCliente = new System.Windows.Forms.Label();
            this.lblCreditoAtual = new System.Windows.Forms.Label();
            this.txtCreditoAtual = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlCliente = new System.Windows.Forms.TableLayoutPanel();
            this.txtClienteRazaoNome = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtCliente = new Veltatec.Win.UI.Gui.Controls.SearchBox();
            this.pnlPagamentoContent.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlCliente.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlPagamentoContent
            // 
            this.pnlPagamentoContent.Controls.Add(this.pnlLayout);
            this.pnlPagamentoContent.Size = new System.Drawing.Size(689, 165);
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(709, 367);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(709, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Size = new System.Drawing.Size(709, 279);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 311);
            this.bottomBar.Size = new System.Drawing.Size(709, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.lblValorPagamento, 0, 2);
            this.pnlLayout.Controls.Add(this.txtValor, 1, 2);
            this.pnlLayout.Controls.Add(this.lblCliente, 0, 0);
            this.pnlLayout.Controls.Add(this.lblCreditoAtual, 0, 1);
            this.pnlLayout.Controls.Add(this.txtCreditoAtual, 1, 1);
            this.pnlLayout.Controls.Add(this.pnlCliente, 1, 0);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 4;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(689, 155);
            this.pnlLayout.TabIndex = 2;
            // 
            // lblValorPagamento
            // 
            this.lblValorPagamento.AutoSize = true;
            this.lblValorPagamento.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblValorPagamento.Location = new System.Drawing.Point(3, 83);
            this.lblValorPagamento.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblValorPagamento.Name = "lblValorPagamento";
            this.lblValorPagamento.Size = new System.Drawing.Size(160, 39);
            this.lblValorPagamento.TabIndex = 3;
            this.lblValorPagamento.Text = "Vlr. Pagamento:";
            this.lblValorPagamento.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtValor
            // 
            this.txtValor.BorderColor = System.Drawing.Color.Silver;
            this.txtValor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValor.BorderWidth = 1;
            this.txtValor.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtValor.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtValor.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtValor.DataType = Veltatec.Base.Enums.DataType.Decimal;
            this.txtValor.Decimals = 2;
            this.txtValor.IsEnterTab = true;
            this.txtValor.IsRequired = false;
            this.txtValor.IsSelctAllOnEnter = true;
            this.txtValor.Location = new System.Drawing.Point(169, 85);
            this.txtValor.Name = "txtValor";
            this.txtValor.Size = new System.Drawing.Size(185, 35);
            this.txtValor.TabIndex = 7;
            this.txtValor.Text = "0,00";
            this.txtValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValor.TextMaxLength = 0;
            // 
            // lblCliente
            // 
            this.lblCliente.AutoSize = true;
            this.lblCliente.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCliente.Location = new System.Drawing.Point(3, 1);
            this.lblCliente.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblCliente.Name = "lblCliente";
            this.lblCliente.Size = new System.Drawing.Size(160, 39);
            this.lblCliente.TabIndex = 0;
            this.lblCliente.Text = "Cliente:";
            this.lblCliente.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCreditoAtual
            // 
            this.lblCreditoAtual.AutoSize = true;
            this.lblCreditoAtual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCreditoAtual.Location = new System.Drawing.Point(3, 42);
            this.lblCreditoAtual.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblCreditoAtual.Name = "lblCreditoAtual";
            this.lblCreditoAtual.Size = new System.Drawing.Size(160, 39);
            this.lblCreditoAtual.TabIndex = 2;
            this.lblCreditoAtual.Text = "Crédito Atual:";
            this.lblCreditoAtual.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCreditoAtual
            // 
            this.txtCreditoAtual.BackColor = System.Drawing.SystemColors.Control;
            this.txtCreditoAtual.BorderColor = System.Drawing.Color.Silver;
            this.txtCreditoAtual.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCreditoAtual.BorderWidth = 1;
            this.txtCreditoAtual.ColorEnabled = System.Drawing.SystemColors.Control;
            this.txtCreditoAtual.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtCreditoAtual.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtCreditoAtual.DataType = Veltatec.Base.Enums.DataType.Money_SignalProtected;
            this.txtCreditoAtual.Decimals = 2;
            this.txtCreditoAtual.IsEnterTab = true;
            this.txtCreditoAtual.IsRequired = false;
            this.txtCreditoAtual.IsSelctAllOnEnter = true;
            this.txtCreditoAtual.Location = new System.Drawing.Point(169, 44);
            this.txtCreditoAtual.Name = "txtCreditoAtual";
            this.txtCreditoAtual.ReadOnly = true;
            this.txtCreditoAtual.Size = new System.Drawing.Size(185, 35);
            this.txtCreditoAtual.TabIndex = 6;
            this.txtCreditoAtual.TextMaxLength = 0;
            // 
            // pnlCliente
            // 
            this.pnlCliente.AutoSize = true;
            this.pnlCliente.ColumnCount = 2;
            this.pnlCliente.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlCliente.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlCliente.Controls.Add(this.txtClienteRazaoNome, 1, 0);
            this.pnlCliente.Controls.Add(this.txtCliente, 0, 0);
            this.pnlCliente.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCliente.Location = new System.Drawing.Point(166, 0);
            this.pnlCliente.Margin = new System.Windows.Forms.Padding(0);
            this.pnlCliente.Name = "pnlCliente";
            this.pnlCliente.RowCount = 1;
            this.pnlCliente.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlCliente.Size = new System.Drawing.Size(523, 41);
            this.pnlCliente.TabIndex = 4;
            // 
            // txtClienteRazaoNome
            // 
            this.txtClienteRazaoNome.BorderColor = System.Drawing.Color.Silver;
            this.txtClienteRazaoNome.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtClienteRazaoNome.BorderWidth = 1;
            this.txtClienteRazaoNome.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtClienteRazaoNome.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtClienteRazaoNome.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtClienteRazaoNome.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtClienteRazaoNome.Decimals = 2;
            this.txtClienteRazaoNome.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtClienteRazaoNome.Enabled = false;
            this.txtClienteRazaoNome.IsEnterTab = true;
            this.txtClienteRazaoNome.IsRequired = false;
            this.txtClienteRazaoNome.IsSelctAllOnEnter = true;
            this.txtClienteRazaoNome.Location = new System.Drawing.Point(139, 3);
            this.txtClienteRazaoNome.Name = "txtClienteRazaoNome";
            this.txtClienteRazaoNome.Size = new System.Drawing.Size(381, 35);
            this.txtClienteRazaoNome.TabIndex = 1;
            this.txtClienteRazaoNome.TextMaxLength = 0;
            // 
            // txtCliente
            // 
            this.txtCliente.BorderColor = System.Drawing.Color.Silver;
            this.txtCliente.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCliente.BorderWidth = 1;
            this.txtCliente.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtCliente.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtCliente.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtCliente.DataType = Veltatec.Base.Enums.DataType.Int;
            this.txtCliente.Decimals = 2;
            this.txtCliente.DefaultTextControl = null;
            this.txtCliente.EntityType = null;
            this.txtCliente.Expressions = null;
            this.txtCliente.FormSearchType = null;
            this.txtCliente.IsEnterTab = false;
            this.txtCliente.IsRequired = false;
            this.txtCliente.IsSelctAllOnEnter = true;
            this.txtCliente.Location = new System.Drawing.Point(3, 3);
            this.txtCliente.Name = "txtCliente";
            this.txtCliente.ShowTriggerButton = true;
            this.txtCliente.Size = new System.Drawing.Size(130, 35);
            this.txtCliente.TabIndex = 0;
            this.txtCliente.TextMaxLength = 0;
            this.txtCliente.TriggerImage = ((System.Drawing.Image)(resources.GetObject("txtCliente.TriggerImage")));
            // 
            // FrmPagamentoCredito
            // 
            this.ClientSize = new System.Drawing.Size(711, 369);
            this.Name = "FrmPagamentoCredito";
            this.pnlPagamentoContent.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlCliente.ResumeLayout(false);
            this.pnlCliente.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion //  Windows Form Designer generated code

        /// <summary>
        /// Set only by the ClienteVO constructor and read only by its Shown handler; it stays null
        /// on the other paths.
        /// </summary>
        private readonly ClienteVO _cliente;
    }
}
