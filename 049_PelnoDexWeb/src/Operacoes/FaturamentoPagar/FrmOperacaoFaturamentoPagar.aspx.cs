/*
 * Runs the page where an operation's payable billing is split across payment means (cash, trade
 * bill, card, cheque, bank slip, credit, voucher). Page_Load decrypts the operation key, total and
 * allowed means from the query string. It then loads the operation and per-means totals, shows
 * launched, confirmed and remaining amounts, and enables or blocks the means buttons. A means
 * button, or a grid command on an existing record, loads that means' child page into the second
 * card of pnlCard with an encrypted query string. btnMostrarResumo returns to the summary card.
 * Grid commands run in one transaction after the record is matched to this operation and company.
 */
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;

using Ext.Net;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System.Linq.Expressions;
using PelnoDex.Business.Operacoes.FaturamentoPagar;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagar : WPGenerica
    {
        /// <summary>
        /// Command names sent back by the grid's image commands. GridConsulta_Command switches on
        /// them, so each must equal the name registered in GridConsultaFrmLoad.
        /// </summary>
        public const string COMMAND_DETALHAR = "infos";
        public const string COMMAND_EXCLUIR = "excluir";
        public const string COMMAND_CONFIRMAR = "confirmar";
        /// <summary>
        /// Query key that marks a child page as opened for viewing. AbrirFaturamento sends it only
        /// when isConsultar is true.
        /// </summary>
        public const string IS_CONSULTA = "IsConsulta";

        /// <summary>
        /// Query string keys shared with the child payment pages. All but
        /// TIPO_OPERACAO_FINANCEIRA_KEYS are read or written encrypted through EncryptUtils.
        /// </summary>
        public const string FATURAMENTO_KEYS = "FaturamentoKeys";
        public const string OPERACAO_KEYS = "Operacao";
        public const string VALOR_TOTAL_KEYS = "ValorTotal";
        public const string PESSOA_KEYS = "Pessoa";
        public const string PARENT_BUTTON_KEYS = "ParentButton";
        public const string TIPO_OPERACAO_FINANCEIRA_KEYS = "TipoOperacaoFinanceira";
        public const string TIPOS_FATURAMENTO = "Tipo";

        /// <summary>
        /// Child pages, one per payment means. LoadPageFaturamento loads them into
        /// pnlFaturarMeioPagamento.
        /// </summary>
        public const string DINHEIRO_URL = "~/Operacoes/FaturamentoPagar/FrmOperacaoFaturamentoPagarDinheiro.aspx";
        public const string CREDITO_URL = "~/Operacoes/FaturamentoPagar/FrmOperacaoFaturamentoPagarCredito.aspx";
        public const string DUPLICATA_URL = "~/Operacoes/FaturamentoPagar/FrmOperacaoFaturamentoPagarDuplicata.aspx";
        public const string BOLETO_URL = "~/Operacoes/FaturamentoPagar/FrmOperacaoFaturamentoPagarBoleto.aspx";
        public const string CHEQUE_URL = "~/Operacoes/FaturamentoPagar/FrmOperacaoFaturamentoPagarCheque.aspx";
        public const string CARTAO_URL = "~/Operacoes/FaturamentoPagar/FrmOperacaoFaturamentoPagarCartao.aspx";
        public const string VALE_URL = "~/Operacoes/FaturamentoPagar/FrmOperacaoFaturamentoPagarVale.aspx";

        /// <summary>
        /// Decrypted operation key from the query string; LoadValores uses it to load Operacao.
        /// </summary>
        protected string OperacaoPrimaryKey { get; set; }
        protected string PreVendaPrimaryKey { get; set; }
        protected bool IsConfirmar { get; set; }

        /// <summary>
        /// Loaded in LoadValores on every request. The grid prefilters and the ownership check in
        /// GridConsulta_Command both compare against its Id and Empresa.Id.
        /// </summary>
        protected OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Editar unless the query string says otherwise. Detalhar hides the means panel and leaves
        /// only the detail command in the grid.
        /// </summary>
        protected OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// ValorTotal comes from the query string, or stays 0 when absent. ValorLancado is the sum
        /// of the seven means. ValorRestante is ValorTotal minus ValorLancado and goes negative
        /// when more was launched than the total.
        /// </summary>
        protected decimal ValorTotal { get; set; }
        protected decimal ValorRestante { get; set; }
        protected decimal ValorLancado { get; set; }

        /// <summary>
        /// Rebuilt from current values on every read, so it must be read after LoadValores has set
        /// ValorRestante. The value under VALOR_TOTAL_KEYS is the remaining amount, not the total.
        /// The parent button key carries the client id of the button that switches back to the
        /// summary card.
        /// </summary>
        protected QueryStringArray QueryStringArray
        {
            get
            {
                return QueryStringArray.New(
                    QueryString.New(OPERACAO_KEYS, EncryptUtils.Encrypt(OperacaoPrimaryKey)),
                    QueryString.New(VALOR_TOTAL_KEYS, EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante))),
                    QueryString.New(PARENT_BUTTON_KEYS, EncryptUtils.Encrypt(btnMostrarResumo.ClientID)));
            }
        }
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);
                
                // Every value except the financial operation type is encrypted and has to go
                // through EncryptUtils.Decrypt.
                NameValueCollection queryString = Request.QueryString;

                OperacaoPrimaryKey = EncryptUtils.Decrypt(queryString[OPERACAO_KEYS]);

                if (queryString[VALOR_TOTAL_KEYS] != null)
                {
                    // Without this key ValorTotal stays 0, and ValidateNovoFaturamento then blocks
                    // every means button.
                    ValorTotal = EncryptUtils.Decrypt(queryString[VALOR_TOTAL_KEYS]).ToDecimalPTBR();
                }

                OperacaoTipo = OperacaoTipoEnum.Editar;

                if (Request.QueryString[TIPO_OPERACAO_FINANCEIRA_KEYS] != null)
                {
                    // This key is read as plain text, not decrypted, and parsed straight into the
                    // enum.
                    OperacaoTipo = Request.QueryString[TIPO_OPERACAO_FINANCEIRA_KEYS].FromString<OperacaoTipoEnum>();
                }

                // When a list of allowed means is given, all seven buttons are hidden first. Each
                // entry of the decrypted pipe-separated list then reveals the button whose enum
                // FormatString matches it. Entries that match no means are ignored, and repeated
                // entries change nothing. Without the key, the buttons keep their markup
                // visibility.
                if (Request.QueryString[TIPOS_FATURAMENTO] != null)
                {
                    btnDinheiro.Hidden = true;
                    btnCredito.Hidden = true;
                    btnDuplicata.Hidden = true;
                    btnCartao.Hidden = true;
                    btnCheque.Hidden = true;
                    btnBoleto.Hidden = true;
                    btnVale.Hidden = true;

                    foreach (string item in EncryptUtils.Decrypt(Request.QueryString[TIPOS_FATURAMENTO]).Split('|'))
                    {
                        if (item == FaturamentoTipoEnum.Dinheiro.FormatString())
                        {
                            btnDinheiro.Hidden = false;
                        }
                        if (item == FaturamentoTipoEnum.Duplicata.FormatString())
                        {
                            btnDuplicata.Hidden = false;
                        }
                        if (item == FaturamentoTipoEnum.Cartao.FormatString())
                        {
                            btnCartao.Hidden = false;
                        }
                        if (item == FaturamentoTipoEnum.Cheque.FormatString())
                        {
                            btnCheque.Hidden = false;
                        }
                        if (item == FaturamentoTipoEnum.Boleto.FormatString())
                        {
                            btnBoleto.Hidden = false;
                        }
                        if (item == FaturamentoTipoEnum.Credito.FormatString())
                        {
                            btnCredito.Hidden = false;
                        }
                        if (item == FaturamentoTipoEnum.Vale.FormatString())
                        {
                            btnVale.Hidden = false;
                        }
                    }
                }

                // Handlers are attached on every request, postbacks included, because ASP.NET does
                // not keep event subscriptions between requests. Page_Load runs before the direct
                // event handlers fire.
                this.GridConsulta.PrepareGrid += new UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(GridConsultaFrmLoad);
                this.GridConsulta.PrepareGridFilters += new Action(GridConsulta_PrepareGridFilters);

                this.GridConsulta.DirectEvents.Command.Event += new ComponentDirectEvent.DirectEventHandler(GridConsulta_Command);
                // Raw mode sends these as client expressions, so the grid posts the clicked
                // record's primaryKey and the command name. GridConsulta_Command reads both from
                // ExtraParams.
                this.GridConsulta.DirectEvents.Command.ExtraParams.Add(new Ext.Net.Parameter("primaryKey", "record.data.primaryKey", Ext.Net.ParameterMode.Raw));
                this.GridConsulta.DirectEvents.Command.ExtraParams.Add(new Ext.Net.Parameter("command", "command", Ext.Net.ParameterMode.Raw));

                GridConsulta.HiddenPreFilters = HiddenPreFilters;
                this.GridConsulta.HidePagination();

                this.btnDinheiro.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnDinheiro_Click);
                this.btnDuplicata.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnDuplicata_Click);
                this.btnCartao.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnCartao_Click);
                this.btnCheque.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnCheque_Click);
                this.btnBoleto.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnBoleto_Click);
                this.btnCredito.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnCredito_Click);
                this.btnVale.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnVale_Click);

                this.btnMostrarResumo.DirectClick += btnMostrarResumo_Click;

                // Must run before the buttons' and grid's handlers. It sets Operacao and
                // ValorRestante, which the prefilters, QueryStringArray and the value adjustments
                // all read.
                LoadValores();

                // Here the validation only sets button state. A zero total or a reached total
                // disables the means buttons, and the exception is swallowed so the page still
                // loads. The same check rethrows to the user when a button is clicked.
                try
                {
                    ValidateNovoFaturamento();
                }
                catch { }

                if (!IsPostBack)
                {
                    // Applied only on the first load. In Detalhar mode the whole means panel is
                    // hidden.
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        ShowButtons(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any load failure shows the message and then runs the script ControlUtils builds
                // to destroy the parent control.
                ControlUtils.ShowApplicationError(ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
        }

        /// <summary>
        /// Limits the grid to billing records of the loaded operation and its company. It depends
        /// on Operacao having been loaded in Page_Load.
        /// </summary>
        private void GridConsulta_PrepareGridFilters()
        {
            var entityInstance = new OperacaoFaturamentoPagarVO();

            this.GridConsulta.AddPreFilter(() => entityInstance.Operacao.Empresa.Id, Operacao.Empresa.Id, true);
            this.GridConsulta.AddPreFilter(() => entityInstance.Operacao.Id, Operacao.Id, true);
        }

        /// <summary>
        /// Switches back to the summary card, clears the embedded child page and reloads the grid
        /// so records added or changed there appear.
        /// </summary>
        private void btnMostrarResumo_Click(object sender, DirectEventArgs e)
        {
            pnlCard.ActiveIndex = 0;

            pnlFaturarMeioPagamento.ClearContent();
            GridConsulta.Reload();
        }

        /// <summary>
        /// Loads the operation by its key, then asks OperacaoFaturamentoPagarBusiness for each
        /// means' launched total and the change amount. The change amount is not part of
        /// ValorLancado. Example: total 100 with 30 cash and 50 card gives ValorLancado 80 and
        /// ValorRestante 20.
        /// </summary>
        private void LoadValores()
        {
            Operacao = new OperacaoVO();
            Operacao = EntityUtils.GetEntityByCriteria(Operacao, ExpressionList.New(() => Operacao), DetachedCriteria.NewFromKeys(Operacao, this.OperacaoPrimaryKey));

            var ValorDinheiro = OperacaoFaturamentoPagarBusiness.GetTotalLancadoDinheiro(Operacao);
            var ValorDuplicata = OperacaoFaturamentoPagarBusiness.GetTotalLancadoDuplicata(Operacao);
            var ValorCartao = OperacaoFaturamentoPagarBusiness.GetTotalLancadoCartao(Operacao);
            var ValorCheque = OperacaoFaturamentoPagarBusiness.GetTotalLancadoCheque(Operacao);
            var ValorBoleto = OperacaoFaturamentoPagarBusiness.GetTotalLancadoBoleto(Operacao);
            var ValorCredito = OperacaoFaturamentoPagarBusiness.GetTotalLancadoCredito(Operacao);
            var ValorVale = OperacaoFaturamentoPagarBusiness.GetTotalLancadoVale(Operacao);

            var ValorTroco = OperacaoFaturamentoPagarBusiness.GetTotalLancadoTroco(Operacao);

            ValorLancado = ValorDinheiro + ValorDuplicata + ValorCartao + ValorCheque + ValorBoleto + ValorCredito + ValorVale;

            ValorRestante = ValorTotal - ValorLancado;

            this.lblDinheiro.Text = FormaterUtils.FormatDecimal(ValorDinheiro);
            this.lblDuplicata.Text = FormaterUtils.FormatDecimal(ValorDuplicata);
            this.lblCartao.Text = FormaterUtils.FormatDecimal(ValorCartao);
            this.lblCheque.Text = FormaterUtils.FormatDecimal(ValorCheque);
            this.lblBoleto.Text = FormaterUtils.FormatDecimal(ValorBoleto);
            this.lblCredito.Text = FormaterUtils.FormatDecimal(ValorCredito);
            this.lblVale.Text = FormaterUtils.FormatDecimal(ValorVale);

            this.lblSubtotal.Text = FormaterUtils.FormatDecimal(ValorTotal);
            this.lblValorAConfirmar.Text = FormaterUtils.FormatDecimal(ValorLancado);

            // Shows either change or the remaining amount. Example: total 100 with 120 in cash
            // gives ValorRestante -20; with change 20, 20 > -20 selects the blue "Troco" display.
            // With no overpayment and change 0, the red "Restante" shows the positive remainder.
            if (ValorTroco > ValorRestante)
            {
                this.lblRestanteTroco.Text = FormaterUtils.FormatDecimal(ValorTroco);
                this.lblRestanteTroco.StyleSpec = "font-weight: bold; font-size: 14px; color: Blue;";
                this.pnlRestanteTroco.Title = "Troco";
                this.lblRestanteTrocoTitle.Text = "Troco";
            }
            else
            {
                this.lblRestanteTroco.Text = FormaterUtils.FormatDecimal(ValorRestante);
                this.lblRestanteTroco.StyleSpec = "font-weight: bold; font-size: 14px; color: Red;";
                this.pnlRestanteTroco.Title = "Restante";
                this.lblRestanteTrocoTitle.Text = "Restante";
            }

            // The same totals requested with true. Their sum is shown as the confirmed amount.
            var ValorConfirmadoDinheiro = OperacaoFaturamentoPagarBusiness.GetTotalLancadoDinheiro(Operacao, true);
            var ValorConfirmadoDuplicata = OperacaoFaturamentoPagarBusiness.GetTotalLancadoDuplicata(Operacao, true);
            var ValorConfirmadoCartao = OperacaoFaturamentoPagarBusiness.GetTotalLancadoCartao(Operacao, true);
            var ValorConfirmadoCheque = OperacaoFaturamentoPagarBusiness.GetTotalLancadoCheque(Operacao, true);
            var ValorConfirmadoBoleto = OperacaoFaturamentoPagarBusiness.GetTotalLancadoBoleto(Operacao, true);
            var ValorConfirmadoCredito = OperacaoFaturamentoPagarBusiness.GetTotalLancadoCredito(Operacao, true);
            var ValorConfirmadoVale = OperacaoFaturamentoPagarBusiness.GetTotalLancadoVale(Operacao, true);

            var ValorConfirmadoTroco = OperacaoFaturamentoPagarBusiness.GetTotalLancadoTroco(Operacao, true);

            var ValorConfirmado = ValorConfirmadoDinheiro + ValorConfirmadoDuplicata + ValorConfirmadoCartao + ValorConfirmadoCheque + ValorConfirmadoBoleto + ValorConfirmadoCredito + ValorConfirmadoVale;

            this.lblValorConfirmado.Text = FormaterUtils.FormatDecimal(ValorConfirmado);
            // Replaces the launched-only text set above with the unconfirmed part. Example:
            // launched 80 with 50 confirmed shows 30.
            this.lblValorAConfirmar.Text = FormaterUtils.FormatDecimal(ValorLancado - ValorConfirmado);

            // Only with a pre-sale key is the remaining/change figure recomputed from confirmed
            // amounts. Change uses the confirmed change, and remaining uses ValorTotal minus
            // ValorConfirmado.
            if (PreVendaPrimaryKey != null)
            {
                if (ValorTroco > ValorRestante)
                {
                    this.lblRestanteTroco.Text = FormaterUtils.FormatDecimal(ValorConfirmadoTroco);
                }
                else
                {
                    this.lblRestanteTroco.Text = FormaterUtils.FormatDecimal(ValorTotal - ValorConfirmado);
                }
            }
        }

        /// <summary>
        /// True once the launched sum reaches or passes the total. Example: total 100 and launched
        /// 100 returns true.
        /// </summary>
        private bool IsValorTotalLancado()
        {
            if (ValorLancado >= ValorTotal)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The zero check comes first; otherwise a zero total with nothing launched would report
        /// "already reached" (0 &gt;= 0). On any failure the buttons are disabled before
        /// rethrowing, so the UI state matches the error.
        /// </summary>
        private void ValidateNovoFaturamento()
        {
            try
            {
                if (ValorTotal == 0)
                {
                    throw new Exception("O valor total deve ser maior que zero.");
                }

                if (IsValorTotalLancado())
                {
                    throw new Exception("O valor total ja foi atingido.");
                }

                BloquearNovoFaturamento(false);

                btnDinheiro.Focus();
            }
            catch
            {
                BloquearNovoFaturamento(true);
                throw;
            }
        }

        /// <summary>
        /// true disables all seven means buttons and false enables them; hidden state is not
        /// touched.
        /// </summary>
        private void BloquearNovoFaturamento(bool value)
        {
            btnDinheiro.Disabled = value;
            btnDuplicata.Disabled = value;
            btnCartao.Disabled = value;
            btnCheque.Disabled = value;
            btnBoleto.Disabled = value;
            btnCredito.Disabled = value;
            btnVale.Disabled = value;
        }

        private void ShowButtons(bool value)
        {
            this.pnlMeioPagamento.Hidden = !value;
        }

        /// <summary>
        /// Each means button runs the same steps. LoadPageFaturamento validates first, so a zero or
        /// reached total shows the message box instead of opening the child page.
        /// </summary>
        private void btnDinheiro_Click(object sender, DirectEventArgs e)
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

        private void btnDuplicata_Click(object sender, DirectEventArgs e)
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

        private void btnCartao_Click(object sender, DirectEventArgs e)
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

        private void btnCheque_Click(object sender, DirectEventArgs e)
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

        private void btnBoleto_Click(object sender, DirectEventArgs e)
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

        private void btnCredito_Click(object sender, DirectEventArgs e)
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

        private void btnVale_Click(object sender, DirectEventArgs e)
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

        /// <summary>
        /// With confirmar false, the launch rules are checked first and may throw before the card
        /// changes. Callers pass confirmar true to open existing records regardless of the total. A
        /// null queryStringArray falls back to the page's default array. Card index 1 holds the
        /// embedded child page.
        /// </summary>
        private void LoadPageFaturamento(string url, bool confirmar = false, QueryStringArray queryStringArray = null)
        {
            if (!confirmar)
                ValidateNovoFaturamento();

            queryStringArray = queryStringArray ?? QueryStringArray;

            pnlCard.ActiveIndex = 1;

            ControlUtils.LoadPage(pnlFaturarMeioPagamento, url, queryStringArray ?? QueryStringArray);
        }

        /// <summary>
        /// Loads the clicked record by the posted key inside one transaction. The record must
        /// belong to the page's operation and company, or the command is refused with a "not found"
        /// message. Any exception rolls back and rethrows to the outer catch, which shows it.
        /// </summary>
        private void GridConsulta_Command(object sender, DirectEventArgs e)
        {
            try
            {
                var primaryKey = e.ExtraParams["primaryKey"];
                var command = e.ExtraParams["command"];

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        var operacaoFaturamento = new OperacaoFaturamentoPagarVO();
                        operacaoFaturamento = EntityUtils.GetEntityByCriteria(em, operacaoFaturamento, ExpressionList.New(() => operacaoFaturamento), DetachedCriteria.NewFromKeys(operacaoFaturamento, primaryKey));

                        if (operacaoFaturamento == null
                            || operacaoFaturamento.Operacao == null
                            || operacaoFaturamento.Operacao.Empresa == null
                            || !Equals(operacaoFaturamento.Operacao.Id, Operacao.Id)
                            || !Equals(operacaoFaturamento.Operacao.Empresa.Id, Operacao.Empresa.Id))
                        {
                            throw new Exception("Faturamento não encontrado para esta operação.");
                        }

                        // An unmatched command does nothing, but the transaction still commits and
                        // the grid reloads.
                        switch (command)
                        {
                            case COMMAND_CONFIRMAR:
                                ConfirmarFaturamento(operacaoFaturamento);
                                break;
                            case COMMAND_EXCLUIR:
                                ExcluirFaturamento(em, operacaoFaturamento);
                                break;
                            case COMMAND_DETALHAR:
                                AbrirFaturamento(operacaoFaturamento, true);
                                break;
                        }

                        // Commit runs for every command. Only delete writes anything; confirm and
                        // detail just load a child page.
                        em.CommitTransaction();

                        this.GridConsulta.Reload();
                    }
                    catch
                    {
                        em.RollbackTransaction();

                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Reopens the record's means page with its key appended so the child page edits that
        /// record. For cash, the value sent is ValorRestante plus the record's own amount, because
        /// that amount is already inside ValorLancado. Example: total 100, launched 80 including
        /// this 30, remaining 20, sends 50. Cash records already confirmed are refused.
        /// </summary>
        private void ConfirmarFaturamento(OperacaoFaturamentoPagarVO operacaoFaturamentoPagar)
        {
            try
            {
                QueryStringArray queryStringArray;

                switch (operacaoFaturamentoPagar.Tipo)
                {
                    case FaturamentoTipoEnum.Dinheiro:
                        if (!operacaoFaturamentoPagar.IsConfirmado)
                        {
                            queryStringArray = this.QueryStringArray;
                            queryStringArray[VALOR_TOTAL_KEYS] = EncryptUtils.Encrypt((ValorRestante + operacaoFaturamentoPagar.ValorFatura).FormatDecimal());
                            queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoPagar.PrimaryKey)));

                            LoadPageFaturamento(DINHEIRO_URL, IsConfirmar, queryStringArray);
                        }
                        else
                        {
                            throw new Exception("Faturamento já está confirmado.");
                        }
                        break;
                    case FaturamentoTipoEnum.Duplicata:
                        // Non-cash means send the unadjusted remaining amount.
                        queryStringArray = this.QueryStringArray;
                        queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoPagar.PrimaryKey)));

                        LoadPageFaturamento(DUPLICATA_URL, IsConfirmar, queryStringArray);
                        break;
                    case FaturamentoTipoEnum.Boleto:
                        queryStringArray = this.QueryStringArray;
                        queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoPagar.PrimaryKey)));

                        LoadPageFaturamento(BOLETO_URL, IsConfirmar, queryStringArray);
                        break;
                    case FaturamentoTipoEnum.Cheque:
                        queryStringArray = this.QueryStringArray;
                        queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoPagar.PrimaryKey)));

                        LoadPageFaturamento(CHEQUE_URL, IsConfirmar, queryStringArray);
                        break;
                    case FaturamentoTipoEnum.Cartao:
                        queryStringArray = this.QueryStringArray;
                        queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoPagar.PrimaryKey)));

                        LoadPageFaturamento(CARTAO_URL, IsConfirmar, queryStringArray);
                        break;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Opens a record's means page with its key, and with the view flag when isConsultar is
        /// true. Cash, credit and voucher send ValorRestante plus the record's amount, as in
        /// ConfirmarFaturamento. Passing isConsultar as the confirmar flag skips the launch checks,
        /// so a record stays viewable after the total is reached.
        /// </summary>
        private void AbrirFaturamento(OperacaoFaturamentoPagarVO operacaoFaturamentoPagar, bool isConsultar = false)
        {
            try
            {
                var queryStringArray = this.QueryStringArray;
                queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoPagar.PrimaryKey)));

                if (isConsultar)
                {
                    queryStringArray = queryStringArray.Appended(QueryString.New(IS_CONSULTA, EncryptUtils.Encrypt(isConsultar.FormatBoolean())));
                }

                switch (operacaoFaturamentoPagar.Tipo)
                {
                    case FaturamentoTipoEnum.Dinheiro:
                        queryStringArray[VALOR_TOTAL_KEYS] = EncryptUtils.Encrypt((ValorRestante + operacaoFaturamentoPagar.ValorFatura).FormatDecimal());

                        LoadPageFaturamento(DINHEIRO_URL, IsConfirmar || isConsultar, queryStringArray);
                        break;
                    case FaturamentoTipoEnum.Duplicata:
                        LoadPageFaturamento(DUPLICATA_URL, IsConfirmar || isConsultar, queryStringArray);
                        break;
                    case FaturamentoTipoEnum.Boleto:
                        LoadPageFaturamento(BOLETO_URL, IsConfirmar || isConsultar, queryStringArray);
                        break;
                    case FaturamentoTipoEnum.Cheque:
                        LoadPageFaturamento(CHEQUE_URL, IsConfirmar || isConsultar, queryStringArray);
                        break;
                    case FaturamentoTipoEnum.Cartao:
                        LoadPageFaturamento(CARTAO_URL, IsConfirmar || isConsultar, queryStringArray);
                        break;
                    case FaturamentoTipoEnum.Credito:
                        queryStringArray[VALOR_TOTAL_KEYS] = EncryptUtils.Encrypt((ValorRestante + operacaoFaturamentoPagar.ValorFatura).FormatDecimal());

                        LoadPageFaturamento(CREDITO_URL, IsConfirmar || isConsultar, queryStringArray);
                        break;
                    case FaturamentoTipoEnum.Vale:
                        queryStringArray[VALOR_TOTAL_KEYS] = EncryptUtils.Encrypt((ValorRestante + operacaoFaturamentoPagar.ValorFatura).FormatDecimal());

                        LoadPageFaturamento(VALE_URL, IsConfirmar || isConsultar, queryStringArray);
                        break;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Confirmed records cannot be deleted. Installments tied to the record, filtered also by
        /// operation and company, are deleted before the record itself. All of this runs in the
        /// caller's entity manager and transaction, so a failure rolls both back.
        /// </summary>
        private void ExcluirFaturamento(Veltatec.Data.Framework.Manager.IEntityManager em, OperacaoFaturamentoPagarVO operacaoFaturamentoPagar)
        {
            try
            {
                if (operacaoFaturamentoPagar.IsConfirmado)
                {
                    throw new Exception("Apenas faturamentos não confirmados podem ser excluídos.");
                }

                var entityInstance = new OperacaoFaturamentoPagarParcelaVO();

                em.Delete(entityInstance, DetachedCriteria.New(
                    () => entityInstance.OperacaoFaturamentoPagar.Id == operacaoFaturamentoPagar.Id,
                    () => entityInstance.OperacaoFaturamentoPagar.Operacao.Id == operacaoFaturamentoPagar.Operacao.Id,
                    () => entityInstance.OperacaoFaturamentoPagar.Operacao.Empresa.Id == operacaoFaturamentoPagar.Operacao.Empresa.Id
                    ));

                em.Delete(operacaoFaturamentoPagar);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the grid columns on each prepare. The first column renders a green icon for
        /// confirmed records and a red one otherwise; the predicate casts the cell value to bool.
        /// </summary>
        private void GridConsultaFrmLoad(UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            var entityInstance = new OperacaoFaturamentoPagarVO();

            args.GridPanel.SearchConfig.Title = "Faturas";
            args.GridPanel.HasPagination = false;
            args.GridPanel.View.View.ForceFit = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsConfirmado, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Renderer = new UI.Rendering.ConditionalRenderer(
                    new UI.Rendering.ImageRenderer
                    {
                        ImageClass = "css-class-icon-GreenCircle",
                        Renderer = new UI.Rendering.EmptyRenderer()
                    },
                    new UI.Rendering.ImageRenderer
                    {
                        ImageClass = "css-class-icon-RedCircle",
                        Renderer = new UI.Rendering.EmptyRenderer()
                    },
                    delegate(object x) { return (bool)x; })
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.FormaPagamento.MeioPagamento.Descricao, new ColumnMetaData {
                AutoExpand = true,
                Header = "Meio Pagamento",
                Width = 20
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Usuario.Nome, new ColumnMetaData { Header = "Usuário", Width = 110 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Data, new ColumnMetaData { Header = "Data", Renderer = new UI.Rendering.DateRenderer(null), Width = 100 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Hora, new ColumnMetaData { Header = "Hora", Width = 70 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QtdParcelas, new ColumnMetaData { Header = "Parcelas", Width = 100, Renderer = new UI.Rendering.IntegerRenderer(null), Alignment = Ext.Net.Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorFatura, new ColumnMetaData { Header = "Valor", Width = 110, Renderer = new UI.Rendering.DoubleRenderer(null), Alignment = Ext.Net.Alignment.Left });

            // Detail is always offered. Delete is offered only outside Detalhar mode, and confirm
            // only when IsConfirmar is also true. The command names must match the switch in
            // GridConsulta_Command.
            var ImageCommandColumn = ControlUtils.AddImageCommandColumn(args.GridPanel, "Ações", "acoes", 65, false, Alignment.Right);
            if (OperacaoTipo != OperacaoTipoEnum.Detalhar)
            {
                if (IsConfirmar)
                {
                    ControlUtils.AddImageCommand(ImageCommandColumn, "css-class-icon-GreenCheck", COMMAND_CONFIRMAR);
                }
                ControlUtils.AddImageCommand(ImageCommandColumn, "css-class-btnCancelar", COMMAND_EXCLUIR);
            }
            ControlUtils.AddImageCommand(ImageCommandColumn, "css-class-iconPesquisar", COMMAND_DETALHAR);

            // The instance used in the column and filter expressions is handed to the grid, along
            // with its type, so those expressions can be bound to OperacaoFaturamentoPagarVO
            // records.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
        }
    }
}
