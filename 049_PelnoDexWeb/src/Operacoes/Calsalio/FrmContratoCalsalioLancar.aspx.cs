/*
 * Web page that records a Calsalio contract for a selected client and generates its receivable
 * boletos. Page_Load binds the search, date and number fields on every request and builds one
 * checkbox per module from Repository.Modulos, except Calsalio, keeping them in componentList.
 * btnGerarContrato_Click validates the form and then hands over to the liberation control created
 * in OnInit. That control's events run VerificarLiberacoes to collect the supervisor approvals
 * needed and PreencherDadosLiberacao to label them, and its LiberacaoAceita event runs
 * GerarContrato. GerarContrato saves the operation, contract and contract addition, stores an
 * encrypted key built from client data and chosen modules, and generates implantation and monthly
 * boletos in one transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Calsalio;
using PelnoDex.Core;
using PelnoDex.Core.Schema;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Calsalio;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Calsalio
{
    public partial class FrmContratoCalsalioLancar : WPGenerica
    {
        /// <summary>
        /// Checkboxes for the selectable modules, rebuilt in Page_Load on each request;
        /// btnGerarContrato_Click and GerarContrato read their Checked state, so both depend on
        /// Page_Load having filled this list first.
        /// </summary>
        List<Checkbox> componentList;

        /// <summary>
        /// Supervisor liberation control created in OnInit; it gathers the approvals a contract
        /// needs and, through its LiberacaoAceita event, calls GerarContrato.
        /// </summary>
        protected PelnoDex.Web.Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        /// <summary>
        /// Set from the TabId query-string value in Page_Load; stays null when the request has no
        /// query string or no such key.
        /// </summary>
        public string TabPanelId { get; set; }
        /// <summary>
        /// Set from the GridId query-string value in Page_Load, with the same null cases as
        /// TabPanelId.
        /// </summary>
        public string GridPanelId { get; set; }
        public string ParentButton { get; set; }

        /// <summary>
        /// Creates the liberation control and wires its events on every request, before Page_Load
        /// uses it; a control added in code must be recreated on each request for its events to
        /// reach this page. LiberacaoAceita is the only route to GerarContrato.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.LiberacaoAceita += new Action(GerarContrato);

            OperacaoLiberacaoControl.VerificarLiberacoes += new Action(VerificarLiberacoes);
            OperacaoLiberacaoControl.PreencherDadosLiberacao += new Action<SupervisorOperacaoLiberacaoVO>(PreencherDadosLiberacao);

            PanelTitulo.Controls.Add(OperacaoLiberacaoControl);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The control keeps its liberation keys and grid pre-filters in hidden fields of this
            // page, so they are handed over again on every load.
            OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

            try
            {
                // TabPanelId and GridPanelId are only assigned when the query string has at least
                // one entry.
                if (Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection queryString = Page.Request.QueryString;
                    TabPanelId = queryString["TabId"];
                    GridPanelId = queryString["GridId"];
                }

                this.PanelTitulo.Title = "Contrato";

                // These new instances serve as the targets of the lambdas below, which name the
                // entity or property each field binds to.
                ContratoAdicaoCalsalioVO contratoAdicao = new ContratoAdicaoCalsalioVO();
                PelnoDex.Domain.Entities.Cadastro.Cliente.Views.ClienteVW cliente = new PelnoDex.Domain.Entities.Cadastro.Cliente.Views.ClienteVW();
                this.txtCliente.SetDataColumn(() => cliente);
                this.txtCliente.DefaultTextControl = this.txtClienteDescricao;
                this.txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                this.txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Forma de pagamento padrão da implantação e mensalidade do contrato
                PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
                // Both payment-form fields bind to the same formaPagamento expression and both get
                // a pre-filter on MeioPagamento.Boleto with the value true.
                this.txtFormaPagamentoImplantacao.SetDataColumn(() => formaPagamento);
                this.txtFormaPagamentoImplantacao.DefaultTextControl = this.txtFormaPagamentoImplantacaoDescricao;
                this.txtFormaPagamentoImplantacao.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx";
                this.txtFormaPagamentoImplantacao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtFormaPagamentoImplantacao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // On blur the implantation installment count is locked or unlocked according to
                // the chosen form; see txtFormaPagamentoImplantacao_Blur.
                this.txtFormaPagamentoImplantacao.DirectEvents.Blur.Event += new ComponentDirectEvent.DirectEventHandler(txtFormaPagamentoImplantacao_Blur);
                this.txtFormaPagamentoImplantacao.AddPreFilter(() => formaPagamento.MeioPagamento.Boleto, true, false);

                this.txtVencimentoImplantacao.SetDataColumn(() => contratoAdicao.DataVencimentoImplantacao);
                this.txtParcelasImplantacao.SetDataColumn(() => contratoAdicao.QtdParcelasImplantacao);
                this.txtValorImplantacao.SetDataColumn(() => contratoAdicao.ValorImplantacao);

                this.txtFormaPagamentoMensalidade.SetDataColumn(() => formaPagamento);
                this.txtFormaPagamentoMensalidade.DefaultTextControl = this.txtFormaPagamentoMensalidadeDescricao;
                this.txtFormaPagamentoMensalidade.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx";
                this.txtFormaPagamentoMensalidade.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtFormaPagamentoMensalidade.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                this.txtFormaPagamentoMensalidade.DirectEvents.Blur.Event += new ComponentDirectEvent.DirectEventHandler(txtFormaPagamentoMensalidade_Blur);
                this.txtFormaPagamentoMensalidade.AddPreFilter(() => formaPagamento.MeioPagamento.Boleto, true, false);

                this.txtVencimentoMensalidade.SetDataColumn(() => contratoAdicao.DataVencimentoMensalidade);
                this.txtParcelasMensalidade.SetDataColumn(() => contratoAdicao.QtdParcelasMensalidade);
                this.txtValorMensalidade.SetDataColumn(() => contratoAdicao.ValorMensalidade);

                // The serial typed here is copied in GerarContrato into both the contract addition
                // and the encrypted contract key.
                this.txtHardDriveSerial.SetDataColumn(() => contratoAdicao.HardDriveSerial);

                // The list and the checkboxes are rebuilt on each request, not only the first, so
                // postback events find the same controls; each checkbox ID is its module key,
                // which GerarContrato checks against Repository.Modulos.
                componentList = new List<Checkbox>();
                foreach (var item in Repository.Modulos)
                {
                    // The Calsalio entry is never offered as a selectable module.
                    if (item.Key == "Calsalio")
                        continue;

                    PCheckBox pCheck = new PCheckBox()
                    {
                        ID = Convert.ToString(item.Key),
                        FieldLabel = item.Value.Descricao,
                        Width = 350,
                        Checked = false
                    };

                    componentList.Add(pCheck);

                    pnlModulos.Items.Add(pCheck);
                }

                // The close handler is appended only on the first load, so it is not added again
                // on each postback.
                if (!IsPostBack)
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
            }
            catch (Exception ex)
            {
                // Setup errors are shown to the user as an application error instead of failing
                // the page.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Sets the observation on the liberation record the control passes in.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Contrato";
        }

        /// <summary>
        /// Collects the supervisor approvals the contract needs, adding one liberation per case
        /// found: blocked client, no implantation value, an implantation or monthly installment
        /// below the payment form's minimum, or no monthly payment form.
        /// </summary>
        protected void VerificarLiberacoes()
        {
            ClienteVO cliente = txtCliente.GetEntity<ClienteVW>();

            if (ClienteOperacaoBusiness.IsBloqueado(cliente))
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.BloqueioCliente(cliente));

            FinanceiroFormaPagamentoVO formaPagamentoImplantacao = new FinanceiroFormaPagamentoVO();
            // Only ValorMinimoParcela is requested from the lookup; the result replaces the
            // placeholder instance and is null when no form is chosen.
            formaPagamentoImplantacao = this.txtFormaPagamentoImplantacao.GetEntity<FinanceiroFormaPagamentoVO>(ExpressionList.New(() => formaPagamentoImplantacao.ValorMinimoParcela));

            decimal valorImplantacao = this.txtValorImplantacao.GetDecimalValue();

            // A zero implantation value is not an error but needs approval. A positive value
            // reaches the else branch, via btnGerarContrato_Click, only after that method has
            // required a payment form for it, so formaPagamentoImplantacao is set there on that
            // path.
            if (valorImplantacao == 0)
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.SemImplantacao());
            else
            {
                int qtdParcelasImplantacao = this.txtParcelasImplantacao.GetIntegerValue();
                decimal valorMinimoParcelaImplantacao = formaPagamentoImplantacao.ValorMinimoParcela;
                // The per-installment value is worked out from the total and the count, then
                // compared with the form's minimum; a lower value adds a liberation carrying both
                // amounts.
                decimal valorParcelaImplantacao = ContaReceberDocumentoParcelaBusiness.GetValorParcela(valorImplantacao, qtdParcelasImplantacao);

                if (valorParcelaImplantacao < valorMinimoParcelaImplantacao)
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ParcelaMenorMinimo("de implantação", valorParcelaImplantacao, valorMinimoParcelaImplantacao));
            }

            FinanceiroFormaPagamentoVO formaPagamentoMensalidade = new FinanceiroFormaPagamentoVO();
            formaPagamentoMensalidade = this.txtFormaPagamentoMensalidade.GetEntity<FinanceiroFormaPagamentoVO>(ExpressionList.New(() => formaPagamentoMensalidade.ValorMinimoParcela));

            // Without a monthly payment form no monthly boletos are generated, and that case
            // itself needs a liberation.
            if (formaPagamentoMensalidade != null)
            {
                decimal valorMensalidade = this.txtValorMensalidade.GetDecimalValue();

                decimal valorMinimoParcelaMensalidade = formaPagamentoMensalidade.ValorMinimoParcela;
                // The monthly value entered is already the amount of each installment, so it is
                // compared directly with the minimum; e.g. 80 against a minimum of 100 adds a
                // liberation, 120 does not. GerarContrato multiplies it by the count for the
                // boleto total.
                decimal valorParcelaMensalidade = valorMensalidade;

                if (valorParcelaMensalidade < valorMinimoParcelaMensalidade)
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ParcelaMenorMinimo("de mensalidade", valorParcelaMensalidade, valorMinimoParcelaMensalidade));
            }
            else
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.SemMensalidade());
        }

        /// <summary>
        /// With a form that has UsaMaxParcelas the user may type the count; otherwise the count is
        /// set to the form's QuantidadeParcelas and locked. Clearing the field unlocks it again.
        /// Example: a form without UsaMaxParcelas and 3 parcels sets the field to 3 and makes it
        /// read-only.
        /// </summary>
        private void txtFormaPagamentoImplantacao_Blur(object sender, DirectEventArgs e)
        {
            PEntitySearchField campoConsulta = (PEntitySearchField)sender;

            FinanceiroFormaPagamentoVO entity = new FinanceiroFormaPagamentoVO();
            entity = campoConsulta.GetEntity<FinanceiroFormaPagamentoVO>(ExpressionList.New(() => entity.UsaMaxParcelas));

            if (entity != null)
            {
                if (entity.UsaMaxParcelas)
                    this.txtParcelasImplantacao.ReadOnly = false;
                else
                {
                    this.txtParcelasImplantacao.ReadOnly = true;
                    this.txtParcelasImplantacao.Text = FormaterUtils.FormatInteger(entity.QuantidadeParcelas);
                }
            }
            else
                this.txtParcelasImplantacao.ReadOnly = false;
        }

        /// <summary>
        /// Same rule as txtFormaPagamentoImplantacao_Blur, applied to the monthly installment
        /// count.
        /// </summary>
        private void txtFormaPagamentoMensalidade_Blur(object sender, DirectEventArgs e)
        {
            PEntitySearchField campoConsulta = (PEntitySearchField)sender;

            FinanceiroFormaPagamentoVO entity = new FinanceiroFormaPagamentoVO();
            entity = campoConsulta.GetEntity<FinanceiroFormaPagamentoVO>(ExpressionList.New(() => entity.UsaMaxParcelas));

            if (entity != null)
            {
                if (entity.UsaMaxParcelas)
                    this.txtParcelasMensalidade.ReadOnly = false;
                else
                {
                    this.txtParcelasMensalidade.ReadOnly = true;
                    this.txtParcelasMensalidade.Text = FormaterUtils.FormatInteger(entity.QuantidadeParcelas);
                }
            }
            else
                this.txtParcelasMensalidade.ReadOnly = false;
        }

        /// <summary>
        /// Validates the form and throws at the first problem, which the catch turns into a message
        /// box; only when all checks pass does it hand over to the liberation control. The contract
        /// itself is written later by GerarContrato through the LiberacaoAceita event.
        /// </summary>
        protected void btnGerarContrato_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Clears liberations from an earlier click so they are not carried into this
                // attempt.
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();

                PelnoDex.Domain.Entities.Cadastro.Cliente.Views.ClienteVW cliente = new PelnoDex.Domain.Entities.Cadastro.Cliente.Views.ClienteVW();
                cliente = this.txtCliente.GetEntity<ClienteVW>(ExpressionList.New(() => cliente.Id));

                if (cliente == null)
                {
                    this.txtCliente.Focus();
                    throw new Exception("É necessário selecionar um cliente.");
                }

                decimal valorImplantacao = this.txtValorImplantacao.GetDecimalValue();
                int qtdParcelasImplantacao = this.txtParcelasImplantacao.GetIntegerValue();

                // An implantation with a value needs at least one installment: value 500 with 0
                // installments is rejected, while value 0 with 0 installments passes and the
                // implantation is skipped.
                if (qtdParcelasImplantacao == 0 && valorImplantacao > 0)
                    throw new Exception("A implantação deve ter pelo menos uma parcela.");

                PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroFormaPagamentoVO formaPagamentoImplantacao = new FinanceiroFormaPagamentoVO();
                formaPagamentoImplantacao = this.txtFormaPagamentoImplantacao.GetEntity<FinanceiroFormaPagamentoVO>(ExpressionList.New(() => formaPagamentoImplantacao.ValorMinimoParcela));

                // A payment form is required as soon as either an implantation value or a count is
                // filled; with both zero the form may stay empty.
                if (formaPagamentoImplantacao == null && (qtdParcelasImplantacao > 0 || valorImplantacao > 0))
                {
                    this.txtFormaPagamentoImplantacao.Focus();
                    throw new Exception("É necessário selecionar uma forma de pagamento para implantação.");
                }

                DateTime? vencimentoImplantacao = this.txtVencimentoImplantacao.GetDateTime();

                FinanceiroFormaPagamentoVO formaPagamentoMensalidade = new FinanceiroFormaPagamentoVO();
                formaPagamentoMensalidade = this.txtFormaPagamentoMensalidade.GetEntity<FinanceiroFormaPagamentoVO>(ExpressionList.New(() => formaPagamentoMensalidade.ValorMinimoParcela));

                // The monthly value and count are checked only when a monthly payment form is
                // chosen; without one, the missing form becomes a liberation in
                // VerificarLiberacoes.
                if (formaPagamentoMensalidade != null)
                {
                    decimal valorMensalidade = this.txtValorMensalidade.GetDecimalValue();

                    if (valorMensalidade == 0)
                        throw new Exception("O valor da mensalidade deve ser maior que zero.");

                    int qtdParcelasMensalidade = this.txtParcelasMensalidade.GetIntegerValue();

                    if (qtdParcelasMensalidade == 0)
                        throw new Exception("A mensalidade deve ter pelo menos uma parcela.");
                }

                // Computed before the presence check; the empty case is tested just below by
                // reading the field again.
                DateTime vencimentoMensalidade = this.txtVencimentoMensalidade.GetDateTime().ToDateTime().Date;

                if (!this.txtVencimentoMensalidade.GetDateTime().HasValue)
                {
                    this.txtVencimentoMensalidade.Focus();
                    throw new Exception("É necessário preencher data de vencimento da mensalidade.");
                }
                else
                {
                    // The day must be 1 to 28, the days present in every month, so the monthly due
                    // day exists in each month; e.g. the 15th is accepted and the 30th rejected.
                    // This day becomes DiaVencimento in the contract key.
                    if (vencimentoMensalidade.Day < 1 || vencimentoMensalidade.Day > 28)
                    {
                        this.txtVencimentoMensalidade.Focus();
                        throw new Exception("A data de vencimento da mensalidade deve estar entre os dias 1 e 28.");
                    }
                }

                // At least one module checkbox must be ticked.
                if (!componentList.Any(x => x.Checked))
                    throw new Exception("Selecione pelo menos um módulo para gerar o contrato.");

                // All field checks passed; the liberation control takes over from here.
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                // Validation failures surface as a message box and nothing is saved.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Builds and persists the contract once the liberations are accepted. It reads the fields
        /// again, prepares boleto arguments for implantation and monthly fees, then saves
        /// operation, contract, contract addition and boletos inside one transaction; any exception
        /// rolls back and is shown as a message.
        /// </summary>
        protected void GerarContrato()
        {
            try
            {
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                ClienteVW cliente = this.txtCliente.GetEntity<ClienteVW>();

                // These arguments are filled only when an implantation payment form is chosen; the
                // generation step below checks FormaPagamento before using them.
                BoletoParcelasEventArgs argImplantacao = new BoletoParcelasEventArgs();

                FinanceiroFormaPagamentoVO formaPagamentoImplantacao = txtFormaPagamentoImplantacao.GetEntity<FinanceiroFormaPagamentoVO>();
                decimal valorImplantacao = txtValorImplantacao.GetDecimalValue();
                int qtdParcelasImplantacao = txtParcelasImplantacao.GetIntegerValue();
                DateTime? vencimentoImplantacao = this.txtVencimentoImplantacao.GetDateTime();

                if (formaPagamentoImplantacao != null)
                {
                    // Only the date part of the first implantation due date is kept.
                    if (vencimentoImplantacao.HasValue)
                        vencimentoImplantacao = vencimentoImplantacao.ToDateTime().Date;

                    argImplantacao.FormaPagamento = formaPagamentoImplantacao;
                    argImplantacao.Cliente = cliente;
                    argImplantacao.Empresa = empresaLogada;
                    argImplantacao.Usuario = usuarioLogado;
                    // Cost centre and cedente come from the logged company's Calsalio preferences.
                    argImplantacao.CentroCusto = PreferenciaEmpresaCalsalioBusiness.GetCentroCustoContratoImplantacaoCalsalio(empresaLogada);
                    argImplantacao.Descricao = String.Format("Boletos à Receber Contrato de Implantação {0}", 0);
                    argImplantacao.QuantidadeParcelas = qtdParcelasImplantacao;
                    argImplantacao.Valor = valorImplantacao;
                    argImplantacao.Cedente = PreferenciaEmpresaCalsalioBusiness.GetCedenteContratoCalsalio(empresaLogada);
                    argImplantacao.PrimeiroVencimento = vencimentoImplantacao;
                    argImplantacao.TipoOperacaoFinanceiraOrigem = TipoOperacaoFinanceiraEnum.ContratoCalsalio;
                    argImplantacao.Persisted = true;
                }

                BoletoParcelasEventArgs argMensalidade = new BoletoParcelasEventArgs();

                FinanceiroFormaPagamentoVO formaPagamentoMensalidade = txtFormaPagamentoMensalidade.GetEntity<FinanceiroFormaPagamentoVO>();
                decimal valorMensalidade = txtValorMensalidade.GetDecimalValue();
                int qtdParcelasMensalidade = txtParcelasMensalidade.GetIntegerValue();
                DateTime vencimentoMensalidade = this.txtVencimentoMensalidade.GetDateTime().ToDateTime().Date;

                if (formaPagamentoMensalidade != null)
                {
                    argMensalidade.FormaPagamento = formaPagamentoMensalidade;
                    argMensalidade.Cliente = cliente;
                    argMensalidade.Empresa = empresaLogada;
                    argMensalidade.Usuario = usuarioLogado;
                    argMensalidade.CentroCusto = PreferenciaEmpresaCalsalioBusiness.GetCentroCustoContratoMensalidadeCalsalio(empresaLogada);
                    argMensalidade.Descricao = String.Format("Boletos à Receber Contrato Mensalidade {0}", 0);
                    argMensalidade.QuantidadeParcelas = qtdParcelasMensalidade;
                    // The boleto total is the monthly value times the count, e.g. 150 over 12
                    // installments gives 1800.
                    argMensalidade.Valor = valorMensalidade * qtdParcelasMensalidade;
                    argMensalidade.Cedente = PreferenciaEmpresaCalsalioBusiness.GetCedenteContratoCalsalio(empresaLogada);
                    argMensalidade.PrimeiroVencimento = vencimentoMensalidade;
                    argMensalidade.TipoOperacaoFinanceiraOrigem = TipoOperacaoFinanceiraEnum.ContratoCalsalio;
                    argMensalidade.Persisted = true;

                    // This check runs before the transaction opens, so a missing cedente stops
                    // generation with nothing saved; it applies only to the monthly arguments.
                    if (argMensalidade.Cedente == null)
                        throw new Exception("O cedente para gerar contratos não está configurado.");
                }

                // Every save and both boleto generations use this entity manager, so the commit
                // below covers them as one unit.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        #region Contrato
                        ContratoCalsalioVO contrato = new ContratoCalsalioVO();
                        contrato.Empresa = empresaLogada;
                        // The operation is saved before the contract, which refers to it; the
                        // contract addition and both boleto argument sets reuse this operation.
                        contrato.Operacao = OperacaoBusiness.GerarOperacao(empresaLogada, usuarioLogado, true);
                        contrato.Operacao.Descricao = "Contrato Calsalio";
                        contrato.Data = DateTime.Now;
                        contrato.DataAdesao = DateTime.Now;
                        contrato.Cliente = cliente;
                        contrato.Usuario = usuarioLogado;

                        em.Save(contrato.Operacao);
                        em.Save(contrato);
                        #endregion

                        #region ContratoAdicao
                        ContratoAdicaoCalsalioVO contratoAdicao = new ContratoAdicaoCalsalioVO();

                        contratoAdicao.Contrato = contrato;
                        contratoAdicao.Operacao = contrato.Operacao;
                        contratoAdicao.Data = DateTime.Now;
                        contratoAdicao.Usuario = usuarioLogado;
                        // Blank until the encrypted key is built below, before the addition is
                        // saved.
                        contratoAdicao.ContratoKey = "";

                        if (formaPagamentoImplantacao != null)
                        {
                            contratoAdicao.FormaPagamentoImplantacao = formaPagamentoImplantacao;
                            contratoAdicao.ValorImplantacao = valorImplantacao;
                            contratoAdicao.DataVencimentoImplantacao = vencimentoImplantacao;
                            contratoAdicao.QtdParcelasImplantacao = qtdParcelasImplantacao;
                        }

                        // The monthly due date is stored even without a monthly payment form,
                        // since btnGerarContrato_Click always requires it.
                        contratoAdicao.DataVencimentoMensalidade = vencimentoMensalidade;

                        if (formaPagamentoMensalidade != null)
                        {
                            contratoAdicao.FormaPagamentoMensalidade = formaPagamentoMensalidade;
                            contratoAdicao.ValorMensalidade = valorMensalidade;
                            contratoAdicao.QtdParcelasMensalidade = qtdParcelasMensalidade;
                        }

                        contratoAdicao.HardDriveSerial = this.txtHardDriveSerial.Text;
                        contratoAdicao.IsAssinado = false;
                        contratoAdicao.IsEnviado = false;

                        Contrato schema = new Contrato();
                        // contrato.Id is read after em.Save(contrato), so the key carries the id
                        // of the saved contract.
                        schema.ContratoId = contrato.Id.ToInteger();
                        schema.DataAdesao = contrato.DataAdesao;
                        // Only the day of the monthly due date goes into the key;
                        // btnGerarContrato_Click limits it to 1 to 28.
                        schema.DiaVencimento = contratoAdicao.DataVencimentoMensalidade.Day;
                        schema.HdSerialNumber = contratoAdicao.HardDriveSerial;
                        schema.Empresa = new ContratoEmpresa();
                        schema.Empresa.Cnpj = cliente.Pessoa.CpfCnpj;
                        schema.Empresa.NomeRazao = cliente.Pessoa.NomeRazao;
                        schema.Empresa.ApelidoFantasia = cliente.Pessoa.ApelidoFantasia;
                        schema.Empresa.RgIe = cliente.Pessoa.RgIe;

                        // A client without a default address or phone aborts here; the throw rolls
                        // back the operation and contract already saved in this transaction.
                        if (cliente.Endereco == null)
                            throw new Exception("Cliente sem endereço padrão cadastrado.");

                        schema.Empresa.Endereco = new ContratoEmpresaEndereco();
                        schema.Empresa.Endereco.CEP = cliente.Endereco.Cep;
                        schema.Empresa.Endereco.Descricao = cliente.Endereco.Descricao;
                        schema.Empresa.Endereco.Complemento = cliente.Endereco.Complemento;
                        schema.Empresa.Endereco.Numero = cliente.Endereco.Numero;
                        schema.Empresa.Endereco.MunicipioId = cliente.Endereco.Municipio.Id.ToDouble();
                        schema.Empresa.Endereco.Bairro = cliente.Endereco.Bairro.Nome;

                        if (cliente.Fone == null)
                            throw new Exception("Cliente sem telefone padrão cadastrado.");

                        schema.Empresa.Fone = cliente.Fone.Fone;

                        List<ContratoModulosModulo> modulos = new List<ContratoModulosModulo>();

                        // Only checked boxes whose ID is a known module key are written to the
                        // key. The extra Calsalio test matches the exclusion made when the boxes
                        // were built.
                        foreach (Checkbox item in componentList)
                        {
                            if (item.Checked)
                            {
                                if (Repository.Modulos.ContainsKey(item.ID))
                                {
                                    if (item.ID != "Calsalio")
                                    {
                                        modulos.Add(new ContratoModulosModulo()
                                        {
                                            Value = item.ID
                                        });
                                    }
                                }
                            }
                        }

                        schema.Modulos = modulos;

                        // The serialized schema is encrypted and stored as the contract key on the
                        // addition.
                        contratoAdicao.ContratoKey = EncryptUtils.Encrypt(schema.Serialize());

                        em.Save(contratoAdicao);
                        #endregion

                        // Both boleto sets are linked to the contract's operation.
                        argImplantacao.Operacao = contrato.Operacao;
                        argMensalidade.Operacao = contrato.Operacao;

                        // Implantation boletos need a payment form, a positive value and at least
                        // one installment; a zero implantation approved in VerificarLiberacoes is
                        // skipped here.
                        if (argImplantacao.FormaPagamento != null && argImplantacao.Valor > 0 && argImplantacao.QuantidadeParcelas > 0)
                            ContaReceberBoletoBusiness.GerarBoletosCompleto(em, argImplantacao);

                        // Monthly boletos depend only on the payment form, since
                        // btnGerarContrato_Click has already required a positive value and count
                        // when a form is chosen.
                        if (argMensalidade.FormaPagamento != null)
                            ContaReceberBoletoBusiness.GerarBoletosCompleto(em, argMensalidade);

                        em.CommitTransaction();

                        ControlUtils.ShowMessageBox("Contrato gerado com sucesso.");
                        // After commit the page shows success and runs the same close script that
                        // btnVoltar uses.
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                    }
                    catch
                    {
                        // Rolls back, then rethrows so the outer catch shows the message.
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

        #region SpyPage

        /// <summary>
        /// Typed access to the master page; hides the base Master property with new.
        /// </summary>
        public new WMGenericDefault Master { get { return (WMGenericDefault)base.Master; } }

        #endregion SpyPage
    }
}
