/*
 * Collects the data of a cheque payment (plan, number of instalments, holder CPF/CNPJ, name and
 * phone, bank, agency, account and amount) and hands it to the base payment form. The window is
 * filled from one of three sources: a plan chosen freely, a plan fixed by the caller, or an
 * existing billing record whose values are loaded and partly locked. Leaving the CPF/CNPJ box
 * looks up matching clients and the holder's cheque history to prefill the bank fields. The shared
 * `clienteId` ends up as either the consumer client or a real client. On confirm, the fields are
 * validated in a fixed order, the instalments and client rules are checked, and
 * `EfetuaPagamentoArgs` is filled before `e.IsConfirmado` is set.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Win.UI.Gui;
using Veltatec.Win.UI.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Forms.Consultas.Cliente;
using PelnoDex.PDV.Forms.Consultas.Financeiro;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using Veltatec.Base.Enums;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Model.Models.Cadastros.Cliente;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public partial class FrmPagamentoCheque : FrmPagamento
    {
        #region Fields

        /// <summary>
        /// Starts as an empty array and is replaced through the `ref` argument of
        /// `FrmPagamentoChequeParcela.PreencherParcelas` on each confirm; its count becomes the
        /// instalment count sent onward.
        /// </summary>
        private IList<PagamentoParcelaBusinessArgs> parcelas = new PagamentoParcelaBusinessArgs[] { };
        /// <summary>
        /// Client the payment is charged to. It is set to the consumer client when the form is
        /// shown or the CPF/CNPJ is blank or unknown, and replaced by `FillForm` when a real client
        /// is chosen. Confirm falls back to the consumer client if it is still null.
        /// </summary>
        private double? clienteId;

        #endregion Fields

        #region Construtores

        public FrmPagamentoCheque()
        {
            InitializeComponent();
            // Must run after `InitializeComponent`, because it wires events and search settings
            // onto the controls created there.
            InitComponent();
        }

        public FrmPagamentoCheque(FinanceiroFormaPagamentoVO formaPagamento)
            : this()
        {
            // A plan passed here is later loaded and locked by `CarregarPlanoPagamentoPadrao`
            // instead of looking up the single cheque plan.
            FormaPagamento = formaPagamento;
        }

        public FrmPagamentoCheque(AtendimentoFaturamentoTempVO atendimentoFaturamento)
            : this()
        {
            AtendimentoFaturamento = atendimentoFaturamento;
            // The designer already subscribes `FrmPagamentoCheque_Shown`, so both handlers run, in
            // subscription order: the default one first, then this one, which overwrites
            // `clienteId` and the plan with the billing record's values.
            Shown += FrmPagamentoChequeComFaturamento_Shown;
        }

        private void InitComponent()
        {
            Title = "Pagamento com Cheque";
            // Lets the amount exceed the remaining balance; confirm then offers a change method
            // when vale or credit methods exist.
            IsPermitePagamentoMaiorQueValoreRestante = true;

            SetImgPagamento(Properties.Resources.ImgPagCheque);
            ActiveControl = txtTitularCpfCnpj;

            // Applies grow-and-shrink sizing to `pnlLayout` and each of its parents, so the window
            // follows the table's size.
            ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);

            txtTitularCpfCnpj.TextChanged += TxtTitularCpfCnpj_TextChanged;
            txtTitularCpfCnpj.Leave += TxtTitularCpfCnpj_Leave;

            txtTitularFone.TextChanged += TxtTitularFone_TextChanged;
            txtTitularFone.Leave += TxtTitularFone_Leave;


            lblCliente.SetTitleFontSize(FontStyle.Bold);
            // This instance only gives the pre-filter lambda a typed property to name; its values
            // are never read.
            var plano = new FinanceiroFormaPagamentoVO();
            //Utilizar estes Binding somente para buscar o Cheque
            txtPlano.EntityType = plano.GetType();
            txtPlano.DefaultTextControl = txtPlanoDescricao;
            // Limits the plan search to payment methods whose `MeioPagamento.Cheque` is true.
            txtPlano.AddPreFilter(() => plano.MeioPagamento.Cheque, true);
            txtPlano.FormSearchType = typeof(FrmFinanceiroFormaPagamento);
            txtPlano.FillEntity += TxtPlano_FillEntity;

            txtParcelas.TextAlign = HorizontalAlignment.Right;
            // On leave, the instalment count is checked against the plan currently loaded in
            // `txtPlano`, which may be none.
            txtParcelas.Leave += (sender, e) => ValidarQuantidadeParcelas((PTextBox)sender, txtPlano.GetEntity<FinanceiroFormaPagamentoVO>());

            txtBanco.EntityType = typeof(FinanceiroBancoVO);
            txtBanco.DefaultTextControl = txtBancoDescricao;
            txtBanco.FormSearchType = typeof(FrmFinanceiroBanco);

            ConfigureTxtPagamento(txtValor, lblValorPagamento);

            // The base form calls this delegate when the confirm button is pressed, instead of an
            // ordinary Click handler.
            OnConfirmaClick = BtnConfirmar_Click;
        }

        private void FrmPagamentoCheque_Shown(object sender, EventArgs e)
        {
            try
            {
                // Resets the client to the consumer before any holder data is typed. With a
                // billing record the second Shown handler replaces this.
                clienteId = AppConfig.Ambiente.ClienteConsumidorId;
                CarregarPlanoPagamentoPadrao();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void FrmPagamentoChequeComFaturamento_Shown(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // Forces a repaint so the wait cursor appears before the lookups below block the
                // UI thread.
                Update();

                txtTitularCpfCnpj.Focus();

                clienteId = AtendimentoFaturamento.Atendimento.Cliente.Id;
                // Loads the billing record's plan and bank and disables those search boxes, so
                // they cannot be changed here.
                CarregarDesabilitarSearchBox(txtPlano, AtendimentoFaturamento.FormaPagamento);
                CarregarDesabilitarSearchBox(txtBanco, AtendimentoFaturamento.Banco);
                // The instalment count is taken from the billing record only when a plan was
                // actually loaded, and is then locked.
                if (txtPlano.IsLoaded)
                {
                    txtParcelas.Text = FormatQuantidadeParcelas();
                    txtParcelas.Enabled = false;
                }

                txtAgenciaConta.Text = AtendimentoFaturamento.Agencia.FormatString();

                txtNumeroConta.Text = AtendimentoFaturamento.NumeroConta.FormatString();

                txtTitularCpfCnpj.Text = AtendimentoFaturamento.TitularCpfCnpj.FormatString();

                txtTitularNomeRazao.Text = AtendimentoFaturamento.TitularNome.FormatString();

                txtTitularFone.Text = AtendimentoFaturamento.TitularFone.FormatString();

                // Valor
                txtValor.Text = AtendimentoFaturamento.Valor.ToString(txtValor.Culture);
                // The billed amount is fixed; only the holder and account fields stay editable.
                txtValor.ReadOnly = true;

                txtTitularCpfCnpj.SelectAll();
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

        #endregion Construtores

        #region Métodos

        /// <summary>
        /// Copies a client's CPF/CNPJ, name and phone into the holder fields. Null does nothing.
        /// The consumer client only updates `clienteId` and leaves the typed holder data untouched,
        /// because the consumer record does not describe the cheque holder.
        /// </summary>
        private void FillForm(ClienteVW cliente)
        {
            if (cliente is null)
                return;

            this.clienteId = cliente.Id;

            if (cliente.Id == AppConfig.Ambiente.ClienteConsumidorId)
                return;

            txtTitularCpfCnpj.Text = cliente.CpfCnpj.FormatString();
            txtTitularNomeRazao.Text = cliente.NomeRazao.FormatString();
            txtTitularFone.Text = cliente.Fone.FormatString();
        }

        #endregion Métodos

        #region Eventos

        /// <summary>
        /// Opens the client search (also reached by F11). Focus goes to the CPF box first so it is
        /// the active field if the search is cancelled.
        /// </summary>
        private void LblCliente_Click(object sender, EventArgs e)
        {
            try
            {
                txtTitularCpfCnpj.Focus();
                txtTitularCpfCnpj.SelectAll();

                if (!FrmCliente.ConsultarCliente(this, out var cliente))
                    return;

                FillForm(cliente);

                // When the consumer is picked the holder still has to be typed, so focus stays on
                // CPF/CNPJ; otherwise the name field is next.
                if(cliente.Id == AppConfig.Ambiente.ClienteConsumidorId)
                {
                    txtTitularCpfCnpj.Focus();
                }
                else
                {
                    txtTitularNomeRazao.Focus();
                }

                
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// With zero or one digit left, the box goes back to plain text so its CPF/CNPJ mask is
        /// dropped; `TxtTitularCpfCnpj_Leave` picks the mask again from the final length.
        /// </summary>
        private void TxtTitularCpfCnpj_TextChanged(object sender, EventArgs e)
        {
            try
            {
                var textBox = (PTextBox)sender;
                var numericValue = textBox.Text.OnlyNumericChars();

                if (numericValue.IsEmpty() || numericValue.Length == 1)
                    textBox.DataType = DataType.String;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Runs when the CPF/CNPJ box loses focus. It checks the digit count, picks the mask,
        /// resolves the client and then fetches the cheque history. Each early return leaves the
        /// later steps undone.
        /// </summary>
        private void TxtTitularCpfCnpj_Leave(object sender, EventArgs e)
        {
            try
            {
                var textBox = (PTextBox)sender;
                var numericCpfCnpj = txtTitularCpfCnpj.Text.OnlyNumericChars();

                #region Validação 'tamanho' do CPF/CNPJ

                // Only non-empty input is checked; a blank box is allowed and means the consumer
                // client.
                if (numericCpfCnpj.Length > 0 && !ValidatorHelper.IsCnpjCpfLength(numericCpfCnpj))
                {
                    ShowWarning
                    (
                        nameof(TxtTitularCpfCnpj_Leave),
                        $"CPF/CNPJ '{numericCpfCnpj}' com tamanho ({numericCpfCnpj.Length}) inválido."
                    );

                    txtTitularCpfCnpj.Text = string.Empty;
                    txtTitularCpfCnpj.Focus();

                    return;
                }

                #endregion Validação 'tamanho' do CPF/CNPJ

                // The mask is chosen once, while the type is still String. Example: 14 digits give
                // CNPJ, and any other accepted length (such as 11) gives CPF.
                if (textBox.DataType == DataType.String)
                    textBox.DataType = numericCpfCnpj.Length == 14 ? DataType.CNPJ : DataType.CPF;

                // Caso seja vazio, insere o Consumidor.
                if (numericCpfCnpj.IsEmpty())
                {
                    clienteId = AppConfig.Ambiente.ClienteConsumidorId;
                    return;
                }

                // Looks up locally stored clients with these digits; none found falls back to the
                // consumer and a remote refresh.
                var clientes = ClienteBusiness.GetClientesByCpfCnpj(numericCpfCnpj);
                if (clientes.Count == 0)
                {
                    clienteId = AppConfig.Ambiente.ClienteConsumidorId;
                    AtualizarCliente(numericCpfCnpj);
                    return;
                }

                // Keeps the current client when it is among the matches. Otherwise a single match
                // is taken directly, and several open a picker; cancelling the picker also skips
                // the history lookup.
                if (!clienteId.HasValue || !clientes.Any(c => c.Id == clienteId))
                {
                    ClienteVW cliente;
                    if (clientes.Count == 1)
                    {
                        cliente = clientes.FirstOrDefault();
                    }
                    else
                    {
                        if (!FrmClienteSelcionaItemList.SelecionarClientePorCpfCnpj(this, numericCpfCnpj.FormatCpfCnpj(), clientes, out cliente))
                            return;
                    }

                    FillForm(cliente);
                }

                ObterHistoricoChequesEmitidos(numericCpfCnpj);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Same digit rule as the CPF/CNPJ box: with zero or one digit the phone mask is removed so
        /// typing starts without a mask.
        /// </summary>
        private void TxtTitularFone_TextChanged(object sender, EventArgs e)
        {
            try
            {
                var textBox = (PTextBox)sender;
                var value = textBox.Text.OnlyNumericChars();
                if (value.IsEmpty() || value.Length == 1)
                    textBox.DataType = DataType.String;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void TxtTitularFone_Leave(object sender, EventArgs e)
        {
            try
            {
                var textBox = (PTextBox)sender;
                // Only a box still in plain-text mode gets the phone mask, so an existing mask is
                // not reapplied.
                if (textBox.DataType == DataType.String)
                    textBox.DataType = DataType.Telefone;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Fetches the client for an unknown CPF/CNPJ through `ClienteHelper` under a progress
        /// task. A client found is filled in, which moves `clienteId` off the consumer, and its own
        /// CPF/CNPJ drives the history lookup.
        /// </summary>
        private void AtualizarCliente(string cpfCnpj)
        {
            var cliente = RunTask
            (
                "Atualizando dados de cliente",
                () => ClienteHelper.ReceiveAndGetClientePorCpfCnpj(cpfCnpj, true),
                0.5D
            );

            if (cliente != null)
            {
                FillForm(cliente);
                txtTitularNomeRazao.Focus();
                txtTitularNomeRazao.SelectAll();
                ObterHistoricoChequesEmitidos(cliente.CpfCnpj);
                return;
            }

            // Without a client, the history is still fetched, but only when no agency has been
            // typed yet.
            if (txtAgenciaConta.Text.Length == 0)
                ObterHistoricoChequesEmitidos(cpfCnpj);
        }

        /// <summary>
        /// Prefills bank, agency and account from the holder's earlier cheques. Name and phone are
        /// filled only where empty, so typed values win.
        /// </summary>
        private void ObterHistoricoChequesEmitidos(string cpfCnpj)
        {
            // If any bank field already has text, the user must agree before it is overwritten;
            // answering No leaves everything as is.
            if (txtBanco.Text.Length > 0 || txtAgenciaConta.Text.Length > 0 || txtNumeroConta.Text.Length > 0)
            {
                var result = Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show
                (
                    this,
                    "Deseja atualizar informações bancárias (banco/agência/conta)?",
                    "Atenção",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question
                );

                if (result != DialogResult.Yes)
                {
                    ControlUtils.SelectAllFocusedTextBox(pnlLayout);
                    return;
                }
            }

            var datas = RunTask
            (
                "Obtendo histórico cheques emitidos",
                () => ClienteHelper.ReceiveAndGetClienteHistoricoChequesPorCpfCnpj(cpfCnpj, true),
                0.5D
            );

            // No history (null or empty list) leaves the fields unchanged.
            if (datas == null || datas.Count == 0)
                return;

            ClienteHistoricoCheque data = null;
            if (datas.Count == 1)
            {
                data = datas[0];
            }
            else
            {
                int? selecionado;
                // With several records the user picks one; the returned index points into `datas`,
                // and cancelling leaves the fields unchanged.
                if (!FrmPagamentoChequeHistoricoList.SelecionaHistorico(datas, out selecionado))
                    return;

                data = datas[selecionado.Value];
            }

            // The bank is loaded by id into the search box, which also fills `txtBancoDescricao`
            // through its default text control.
            txtBanco.LoadEntity(data.BancoId);
            txtAgenciaConta.Text = data.Agencia;
            txtNumeroConta.Text = data.NumeroConta;

            if (txtTitularNomeRazao.Text.Length == 0)
                txtTitularNomeRazao.Text = data.NomeRazao;

            if (txtTitularFone.Text.Length == 0)
                txtTitularFone.Text = data.Fone;

            txtTitularNomeRazao.Focus();
            txtTitularNomeRazao.SelectAll();
        }

        /// <summary>
        /// Confirm handler. It returns without setting `e.IsConfirmado` at the first failed check,
        /// so the form stays open with focus on the field at fault. Only
        /// `OperationCanceledException` is caught; it refocuses CPF/CNPJ and is rethrown, while
        /// other exceptions reach the caller.
        /// </summary>
        private void BtnConfirmar_Click(FrmPagamento.ConfirmaEventArgs e)
        {
            try
            {
                // Required fields are checked first, in screen order, each reporting with its
                // label or a fixed name.
                if (ControlUtils.FieldIsNull(txtPlano, lblPlano))
                    return;

                if (ControlUtils.NumericFieldIsNull(txtParcelas, lblParcelas, true))
                    return;

                if (ControlUtils.FieldIsNull(txtTitularCpfCnpj, lblCpfCnpj))
                    return;

                if (ControlUtils.FieldIsNull(txtTitularNomeRazao, lblNomeRazao))
                    return;

                if (ControlUtils.FieldIsNull(txtBanco, lblBanco))
                    return;

                if (ControlUtils.FieldIsNull(txtAgenciaConta, "Agência"))
                    return;

                if (ControlUtils.FieldIsNull(txtNumeroConta, "Conta"))
                    return;

                // A mask validation error from the box is reported before the CPF/CNPJ check-digit
                // test.
                if (!string.IsNullOrEmpty(txtTitularCpfCnpj.ValidationError))
                {
                    ShowWarning(nameof(BtnConfirmar_Click), txtTitularCpfCnpj.ValidationError);
                    FocusAndSelectAll(txtTitularCpfCnpj);
                    return;
                }

                if (!ValidatorHelper.ValidarCnpjCpf(txtTitularCpfCnpj.Text))
                {
                    ShowWarning(nameof(BtnConfirmar_Click), lblCpfCnpj.Text + " '" + txtTitularCpfCnpj.Text + "' inválido.");
                    FocusAndSelectAll(txtTitularCpfCnpj);
                    return;
                }

                var valor = txtValor.DecimalValue;

                var formaPagamento = txtPlano.GetEntity<FinanceiroFormaPagamentoVO>();
                // Builds the instalment schedule for the amount and count; a false result leaves
                // focus on the amount.
                if (!FrmPagamentoChequeParcela.PreencherParcelas(this, formaPagamento, valor, txtParcelas.Text.ToInteger(), AtendimentoFaturamento, ref parcelas))
                {
                    FocusAndSelectAll(txtValor);
                    return;
                }
                var quantidadeParcelas = parcelas.Count;

                // Falls back to the consumer client, so `clienteId.Value` below is never read from
                // a null.
                this.clienteId = clienteId ?? AppConfig.Ambiente.ClienteConsumidorId;
                var cliente = new ClienteVW();
                // The new instance only gives the lambda a property to name, so that only
                // `NomeRazao` is requested; the loaded client then replaces it.
                cliente = ClienteBusiness.GetClienteById(clienteId.Value, ExpressionList.New(new Expression<Func<object>>[] { () => cliente.NomeRazao }));

                var cpfCnpj = txtTitularCpfCnpj.Text.OnlyNumericChars();

                // The client rules apply only when the financial setting enables them; otherwise
                // any client or consumer passes.
                if (AppConfig.Financeiro.IsAplicaRegrasEmCheque)
                {
                    if (!ValidarPermissaoPagamentoAoClienteConsumidor("com cheque", cliente, true, SupervisorCredencialEnum.VendaReceberCheque))
                    {
                        FocusAndSelectAll(txtTitularCpfCnpj);
                        return;
                    }

                    if (cliente.Id != AppConfig.Ambiente.ClienteConsumidorId)
                    {
                        if (!ClienteBusiness.IsPermiteVenderCheque(cliente))
                        {
                            ShowWarning(nameof(BtnConfirmar_Click), $"Pagamento {"com cheque"} não permitido para o cliente '{cliente.Id}' ({cliente.DefaultText}).");
                            ClearTxtTitularCpfCnpj();
                            return;
                        }

                        // Se houver mais de um meio de pagamento não é permitida venda Somente NF ou Não Descontar.
                        // Se houver meio de pagamento Somente NF e Não Descontar é permitido.
                        if (!ValidarPermissaoVendaSomenteNF(cliente))
                        {
                            ClearTxtTitularCpfCnpj();
                            return;
                        }

                        if (!ValidadaSeClienteIdentificacaoEstaIgualCliente("com cheque", cliente))
                        {
                            ClearTxtTitularCpfCnpj();
                            return;
                        }

                        // Price-table and client-status checks are skipped for payments that come
                        // from a billing record.
                        if (AtendimentoFaturamento == null)
                        {
                            if (ContemItemVendidoComTabalePrecoPorCliente(cliente))
                            {
                                ClearTxtTitularCpfCnpj();
                                return;
                            }

                            if (!ValidarSituacaoCliente(cliente, valor))
                            {
                                FocusAndSelectAll(txtTitularCpfCnpj);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Só verifica cheque devolvido no pagamento ao consumidor.
                        if (ChecarSeContemChequeDevolvido(cpfCnpj, valor))
                        {
                            FocusAndSelectAll(txtTitularCpfCnpj);
                            return;
                        }
                    }
                }

                FinanceiroMeioPagamentoVO meioPagamentoTroco = null;

                // A change method is asked for only when the payment exceeds the remaining balance
                // and vale or credit methods exist.
                if (valor > this.ValorRestante && FinanceiroFormaPagamentoBusiness.ContemMeioPagamentoValeOuCredito())
                {
                    if (!FrmPagamentoMenuTroco.SelecionarMeioPagamentoTroco(this, formaPagamento, out meioPagamentoTroco))
                    {
                        FocusAndSelectAll(txtTitularCpfCnpj);
                        return;
                    }

                    if (!ValidarPermissaoMeioPagamentoTroco("com cheque", cliente, meioPagamentoTroco, valor))
                    {
                        ClearTxtTitularCpfCnpj();
                        return;
                    }
                }

                var foneNumerico = txtTitularFone.Text.OnlyNumericChars();

                // The stored CPF/CNPJ and phone keep digits only, and an empty phone is sent as
                // null.
                var pagamentoChequeArgs = new PagamentoChequeBusinessArgs
                {
                    ClienteId = (double)clienteId,
                    BancoId = txtBanco.Text.ToInteger(),
                    Agencia = txtAgenciaConta.Text,
                    NumeroConta = txtNumeroConta.Text,
                    TitularNome = txtTitularNomeRazao.Text,
                    TitularCpfCnpj = cpfCnpj,
                    TitularFone = string.IsNullOrEmpty(foneNumerico) ? null : foneNumerico,
                    PagamentoParcelas = parcelas
                };


                // For the consumer, the holder's name, CPF/CNPJ and phone and the company's
                // address stand in for the client's data in the payment arguments.
                if (cliente.Id == AppConfig.Ambiente.ClienteConsumidorId)
                {
                    cliente.NomeRazao = pagamentoChequeArgs.TitularNome;
                    cliente.CpfCnpj = pagamentoChequeArgs.TitularCpfCnpj;
                    cliente.Fone = pagamentoChequeArgs.TitularFone;

                    cliente.Endereco = AppConfig.Empresa.Endereco;
                    cliente.Numero = AppConfig.Empresa.Numero;
                    cliente.Bairro = AppConfig.Empresa.Bairro;
                    cliente.Cep = AppConfig.Empresa.Cep;
                    cliente.MunicipioId = AppConfig.Empresa.MunicipioId;
                    cliente.Municipio = AppConfig.Empresa.MunicipioNome;
                    cliente.Uf = AppConfig.Empresa.Uf;
                }

                EfetuaPagamentoArgs.ValorPagamento = valor;
                EfetuaPagamentoArgs.MeioPagamentoEnum = MenuPagamentoItemEnum.Cheque;
                EfetuaPagamentoArgs.FormaPagamento = txtPlano.GetEntity<FinanceiroFormaPagamentoVO>();
                EfetuaPagamentoArgs.Cliente = cliente;
                EfetuaPagamentoArgs.QuantidadeParcelas = quantidadeParcelas;
                EfetuaPagamentoArgs.MeioPagamentoTroco = meioPagamentoTroco;
                EfetuaPagamentoArgs.IdOrigemControle = FormatVendaValeIdOrigem(meioPagamentoTroco);
                EfetuaPagamentoArgs.PagamentoChequeArgs = pagamentoChequeArgs;
                // Writes the final values back into the billing record, so it reflects what was
                // confirmed here.
                if (AtendimentoFaturamento != null)
                {
                    AtendimentoFaturamento.FormaPagamento = txtPlano.GetEntity<FinanceiroFormaPagamentoVO>();
                    AtendimentoFaturamento.Banco = txtBanco.GetEntity<FinanceiroBancoVO>();
                    AtendimentoFaturamento.Agencia = pagamentoChequeArgs.Agencia;
                    AtendimentoFaturamento.NumeroConta = pagamentoChequeArgs.NumeroConta;
                    AtendimentoFaturamento.TitularNome = pagamentoChequeArgs.TitularNome;
                    AtendimentoFaturamento.TitularCpfCnpj = pagamentoChequeArgs.TitularCpfCnpj;
                    AtendimentoFaturamento.TitularFone = pagamentoChequeArgs.TitularFone;
                    AtendimentoFaturamento.QuantidadeParcelas = quantidadeParcelas;
                }
                EfetuaPagamentoArgs.AtendimentoFaturamento = AtendimentoFaturamento;
                EfetuaPagamentoArgs.AcrescimoValor = AcrescimoFormaPagamentoValor;

                // Setting this is the only way the base form treats the payment as accepted.
                e.IsConfirmado = true;
            }
            catch (OperationCanceledException)
            {
                txtTitularCpfCnpj.Focus();
                throw;
            }
        }

        /// <summary>
        /// Runs when a plan is loaded into `txtPlano`. Any surcharge from a previous plan is undone
        /// first, so surcharges do not stack. Each failed check clears the plan and returns focus
        /// to it.
        /// </summary>
        private void TxtPlano_FillEntity(object sender, Veltatec.Win.UI.Args.SearchBoxFillEntityEventArgs e)
        {
            try
            {
                RestaurarSubTotalOriginal();

                var formaPagamento = e.GetEntity<FinanceiroFormaPagamentoVO>();

                if (!ValidarVendaItemComTabelaPrecoFormaPagamento(formaPagamento))
                {
                    txtPlano.ClearEntity();
                    txtPlano.Focus();
                    return;
                }

                var (permiteValidar, acessoLiberado) = ValidarPermissaoDescontoDinamicoOuPrecoPromocional(formaPagamento);
                if (!permiteValidar)
                {
                    txtPlano.ClearEntity();
                    txtPlano.Focus();
                    return;
                }

                // When a permission granted access, the window is closed without finishing the
                // plan setup.
                if (acessoLiberado)
                {
                    Close();
                    return;
                }

                SetQuantidadeParcelas(txtParcelas, formaPagamento);

                var (success, failed) = AplicarAcrescimoFormaPagamento(formaPagamento);
                // `success` without `failed` clears the plan. Otherwise the amount box is made
                // read-only exactly when `success` is true.
                if (success && !failed)
                {
                    txtPlano.ClearEntity();
                    txtPlano.Focus();
                    return;
                }

                txtValor.ReadOnly = success;

                MostrarAtualizarVoresNaTela();

                if (ActiveControl is PTextBox text)
                    text.SelectAll();
            }
            catch (InvalidOperationException ex)
            {
                ShowWarning(ex);
                txtPlano.ClearEntity();
            }
            catch (Exception ex)
            {
                ShowError(ex);
                txtPlano.ClearEntity();
            }
        }

        /// <summary>
        /// With no plan passed in, loads the cheque plan returned by
        /// `GetFormaPagamentoChequeSeForUnica`, and any exception just leaves the box empty. A plan
        /// passed in is loaded and locked.
        /// </summary>
        private void CarregarPlanoPagamentoPadrao()
        {
            if (FormaPagamento is null)
            {
                try
                {
                    txtPlano.LoadEntity(FinanceiroFormaPagamentoBusiness.GetFormaPagamentoChequeSeForUnica());
                }
                catch
                {
                    txtPlano.ClearEntity();
                }
                return;
            }

            CarregarDesabilitarSearchBox(txtPlano, FormaPagamento);
        }

        private void FrmPagamentoCheque_KeyDown(object sender, KeyEventArgs e)
        {
            // F11 opens the client search, the same action as clicking `lblCliente`.
            if (e.KeyCode == Keys.F11)
            {
                e.Handled = true;
                LblCliente_Click(lblCliente, e);
            }
        }

        private void TxtNumeroConta_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter in the account field confirms directly only while the amount box is
                // disabled, because there is no further field to tab to.
                if (e.KeyCode == Keys.Return && !txtValor.Enabled)
                {
                    e.Handled = true;
                    BtnConfirmar.PerformClick();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Returns true when `ClienteHelper` reports a returned cheque for this CPF/CNPJ, and shows
        /// its message. Confirm treats true as a block.
        /// </summary>
        private bool ChecarSeContemChequeDevolvido(string cpfCnpj, decimal valorPagamento)
        {
            var (success, errorMessage) = RunTask
            (
                "Verificando histórico de cheques",
                () => ClienteHelper.ChecarSeContemChequeDevolvido(this, cpfCnpj, valorPagamento),
                0.5D
            );

            if (success)
                ShowWarning(MethodBase.GetCurrentMethod(), errorMessage);

            return success;
        }

        #endregion Eventos

        /// <summary>
        /// Picks the instalment count to show for a billing record. Text that is not a number takes
        /// the record's value; a positive record value different from the typed one also wins.
        /// Example: text "3" with record 0 keeps 3, and with record 2 gives 2.
        /// </summary>
        private string FormatQuantidadeParcelas()
        {
            var value = AtendimentoFaturamento.QuantidadeParcelas;
            int valueInput;
            if (!int.TryParse(txtParcelas.Text, out valueInput))
            {
                valueInput = value;
            }
            else if (value > 0 && value != valueInput)
            {
                valueInput = value;
            }

            return FormaterUtils.FormatString(valueInput);
        }
        /// <summary>
        /// Shared helper that moves focus to a box and selects its text so the user can retype it
        /// directly.
        /// </summary>
        internal static void FocusAndSelectAll(PTextBox textBox)
        {
            textBox.Focus();
            textBox.SelectAll();
        }
        /// <summary>
        /// Clearing the text also fires `TxtTitularCpfCnpj_TextChanged`, which puts the box back
        /// into plain-text mode.
        /// </summary>
        private void ClearTxtTitularCpfCnpj()
        {
            txtTitularCpfCnpj.Text = string.Empty;
            txtTitularCpfCnpj.Focus();
        }
    }
}
