/*
 * Web page for a credit authorization. A seller first proves who they are with a password. They
 * then pick an accredited party, a loyalty card, a doctor, a service, a payment form, an
 * instalment count and a value, and post the charge as receivable duplicates on the card's client.
 * Choosing a card fills the limit and status labels, and choosing a payment form fixes or frees
 * the instalment field. The launch button does not save directly: it clears and re-runs the
 * supervisor-release check through UcOperacaoLiberacao, whose VerificarLiberacoes callback
 * validates input and queues releases, whose SupervisorPodeLiberar callback applies a supervisor's
 * limit tolerance, and whose LiberacaoAceita event calls ConfirmarLancamento, which writes every
 * record in one transaction and resets the form for the next authorization.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Ext.Net;
using Veltatec.Business.BusinessArgs;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.CentralCredito;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.CentralCredito;
using PelnoDex.Business.Operacoes.CentralCredito;
using PelnoDex.Domain.Entities.Operacao.CentralCredito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Base.Utils;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Entities.Operacao.Generic;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Operacoes.CentralCredito;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Enums.Operacao.Liberacao;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Business.Operacoes.Financeiro;

namespace PelnoDex.Web.Operacoes.CentralCredito
{
    /// <summary>
    /// Code-behind of the page; the protected fields below are matched by ID to the controls of the
    /// page markup, so renaming one also means renaming it there.
    /// </summary>
    public class FrmAutorizacaoCredito : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        protected BorderLayout layoutPrincipal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlLogin;
        protected CompositeField cpfVendedor;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorNome;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenha;
        protected Toolbar Toolbar1;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarAcesso;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel panelPrincipal;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PanelTitulo;
        /// <summary>
        /// This page never reads it itself; Page_Load assigns it on each request to the release
        /// control's HiddenLiberacaoKey.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;
        /// <summary>
        /// Likewise assigned on each request, as the HiddenPreFilters of the release control's
        /// grid.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected ColumnLayout ColumnLayout1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected CompositeField cpfCredenciado;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCredenciado;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCredenciadoDescricao;
        protected CompositeField CompositeField1;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCartaoFidelidade;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCartaoFidelidadeDescricao;
        protected CompositeField CompositeField2;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtMedico;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtMedicoDescricao;
        protected CompositeField CompositeField4;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtServico;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoDescricao;
        protected CompositeField cpfFormaPagamento;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtFormaPagamento;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtFormaPagamentoDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtParcelas;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;
        protected CompositeField CompositeField3;
        protected PelnoDex.Web.UI.Entity.Controls.PFormButton btnLancar;
        protected PelnoDex.Web.UI.Entity.Controls.PFormButton btnVoltar;
        protected DisplayField DisplayField4;
        /// <summary>
        /// Cleared at the start of ConfirmarLancamento and set to the last authorization number
        /// only after a commit, so it stays empty when saving fails.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblNumeroAutorizacao;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel panelHistorico;
        /// <summary>
        /// Shows the newest history note of the card holder's person, set in
        /// txtCartaoFidelidade_SearchComplete.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblHistorico;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel PLabel8;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlInformacoes;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel Panel1;
        protected PelnoDex.Web.UI.Entity.Controls.PImage PImage5;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel PLabel3;
        /// <summary>
        /// The value labels from here down (totals, used, available, their monthly variants and the
        /// client situation) are filled by txtCartaoFidelidade_SearchComplete and emptied after
        /// each successful launch.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblLimiteTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PImage PImage2;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel PLabel5;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblLimiteMensalTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PImage PImage6;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel plabel4;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblClienteSituacao;
        protected PelnoDex.Web.UI.Entity.Controls.PImage PImage1;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel PLabel1;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblLimiteUsado;
        protected PelnoDex.Web.UI.Entity.Controls.PImage PImage4;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel PLabel6;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblLimiteMensalUsado;
        protected PelnoDex.Web.UI.Entity.Controls.PImage PImage3;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel PLabel2;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblLimiteDisponivel;
        protected PelnoDex.Web.UI.Entity.Controls.PImage PImage7;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel PLabel7;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblLimiteMensalDisponivel;

        /// <summary>
        /// Hides the base Master property with a cast to the concrete master page type; the
        /// explicit cast throws if the page is hosted by another master type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }

        /// <summary>
        /// Read from the TabId query-string value; ConfirmarLancamento prefixes it with "parent."
        /// to target the receipt print.
        /// </summary>
        public string TabPanelId { get; set; }
        public string GridPanelId { get; set; }

        /// <summary>
        /// Decrypted from the ParentButton query-string value; when present, the back button clicks
        /// that button on the parent instead of destroying the parent container.
        /// </summary>
        public string ParentButton { get; set; }

        /// <summary>
        /// Created in OnInit rather than declared in markup, and shared by btnLancar_Click, the
        /// release callbacks and ConfirmarLancamento.
        /// </summary>
        protected PelnoDex.Web.Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        /// <summary>
        /// The release control is built and added here so that it is in the control tree before
        /// view state and post data are processed. Its two delegate hooks are set here, while its
        /// events are wired in Page_Load.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            OperacaoLiberacaoControl = new PelnoDex.Web.Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            // SupervisorPodeLiberar is passed as a delegate, not an event, so the control gets a
            // yes/no answer back for a given supervisor.
            OperacaoLiberacaoControl.SupervisorPodeLiberar = SupervisorPodeLiberar;

            // panelPrincipal is the panel btnConfirmarAcesso_Click shows after a successful seller
            // login.
            panelPrincipal.Controls.Add(OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Only the observation is set on the release record the control prepares; all other
        /// release fields are left to the control.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "AutorizacaoCredito";
        }

        /// <summary>
        /// Bound in Page_Load to the control's WindowHide direct event; closing the release window
        /// triggers no page-side work.
        /// </summary>
        private void OperacaoLiberacaoControl_WindowHide(object sender, DirectEventArgs e)
        {
        }

        /// <summary>
        /// Runs on every request, including direct events, so the release control's events and all
        /// search-field settings are rebuilt each time; only the accredited-party access check and
        /// field locking are limited to the first load. Any exception during setup is shown as an
        /// application error.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            OperacaoLiberacaoControl.WindowHide += new ComponentDirectEvent.DirectEventHandler(this.OperacaoLiberacaoControl_WindowHide);
            OperacaoLiberacaoControl.LiberacaoAceita += ConfirmarLancamento;
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            // The hidden fields come from this page's markup and are handed to the code-created
            // control on each request.
            OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

            try
            {
                // The query string is optional; without it this method adds no click handler to
                // the back button.
                if (Page.Request.QueryString.Count > 0)
                {
                    var values = Page.Request.QueryString;
                    TabPanelId = values["TabId"];
                    GridPanelId = values["GridId"];

                    if (values["ParentButton"] != null)
                    {
                        // ParentButton arrives encrypted and must be decrypted before the client
                        // script that clicks it can be generated.
                        ParentButton = Veltatec.Base.Utils.EncryptUtils.Decrypt(values["ParentButton"]);
                        // Handler scripts are concatenated: first hide this page's parent
                        // container, then click the parent button, so they run in that order.
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl("");
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    }
                    else
                    {
                        // Without a parent button, going back destroys the parent container
                        // instead.
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    }
                }

                // Each search field is set up the same way: a throwaway VO instance lets lambdas
                // name the entity and its columns, DefaultTextControl shows the description,
                // ConsultaUrl names the lookup page, and the trigger-click and special-key direct
                // events go to the shared lookup handlers.
                var vendedor = new VendedorVO();
                txtVendedor.SetDataColumn(() => vendedor);
                txtVendedor.DefaultTextControl = txtVendedorNome;
                // GetVendedor reuses this list, so the seller entity handed to
                // IsVendedorAutenticado carries its Id, Senha and name.
                txtVendedor.ExpressionList = ExpressionList.New(() => vendedor.Id,
                    () => vendedor.Senha,
                    () => vendedor.PessoaFisica.Pessoa.NomeRazao);
                txtVendedor.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
                txtVendedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtVendedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Sends the pressed key along with the password field's KeyDown direct event.
                txtSenha.DirectEvents.KeyDown.ExtraParams.Add(ControlUtils.GetKeyExtraParameter());

                var credenciado = new CredenciadoVO();
                txtCredenciado.SetDataColumn(() => credenciado);
                // GetCredenciado reuses this list, so the loaded accredited party has the columns
                // of its default text expressions.
                txtCredenciado.ExpressionList = credenciado.DefaultTextExpressions.ToArray();
                txtCredenciado.DefaultTextControl = txtCredenciadoDescricao;
                txtCredenciado.ConsultaUrl = "~/Cadastros/CentralCredito/FrmCad_CredenciadoConsulta.aspx";
                txtCredenciado.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCredenciado.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                var medico = new MedicoPessoaFisicaVO();
                txtMedico.SetDataColumn(() => medico);
                txtMedico.ExpressionList = medico.DefaultTextExpressions.ToArray();
                txtMedico.DefaultTextControl = txtMedicoDescricao;
                txtMedico.ConsultaUrl = "~/Cadastros/CentralCredito/FrmCad_MedicoPessoaFisica.aspx";
                txtMedico.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtMedico.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // Inactive doctors are excluded from the lookup; the same filter is applied to
                // services below.
                txtMedico.AddPreFilter(() => medico.Inativo, false);

                var servico = new ServicoCentralCreditoVO();
                txtServico.SetDataColumn(() => servico);
                txtServico.ExpressionList = ExpressionList.New(() => servico.Id,
                    () => servico.Descricao,
                    () => servico.Preco);
                txtServico.DefaultTextControl = txtServicoDescricao;
                txtServico.ConsultaUrl = "~/Cadastros/CentralCredito/FrmCad_ServicoCentralCredito.aspx";
                txtServico.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtServico.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                txtServico.AddPreFilter(() => servico.Inativo, false);
                // Picking a service copies its price into txtValor through
                // txtServico_SearchComplete.
                txtServico.AddSearchComplete(servico, txtServico_SearchComplete);

                var cartaoFidelidade = new CartaoFidelidadeVO();
                txtCartaoFidelidade.SetDataColumn(() => cartaoFidelidade);
                // The card is resolved by its Numero as unique key, so typing a card number
                // selects the card.
                txtCartaoFidelidade.AddUniqueKeyExpression(() => cartaoFidelidade.Numero);
                txtCartaoFidelidade.DefaultTextControl = txtCartaoFidelidadeDescricao;
                txtCartaoFidelidade.ConsultaUrl = "~/Cadastros/CRM/CartaoFidelidade/FrmCad_CartaoFidelidade.aspx";
                txtCartaoFidelidade.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCartaoFidelidade.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // Completing a card search fills the limit labels and clears the payment form.
                txtCartaoFidelidade.AddSearchComplete(cartaoFidelidade, txtCartaoFidelidade_SearchComplete);

                var formaPagamento = new FinanceiroFormaPagamentoVO();
                txtFormaPagamento.SetDataColumn(() => formaPagamento);
                txtFormaPagamento.DefaultTextControl = txtFormaPagamentoDescricao;
                txtFormaPagamento.AddPreFilter(() => formaPagamento.IsInativo, false);
                txtFormaPagamento.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx";
                txtFormaPagamento.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtFormaPagamento.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // Leaving the payment field decides whether the instalment count is editable.
                txtFormaPagamento.DirectEvents.Blur.Event += txtFormaPagamento_Blur;

                PanelTitulo.Title = "Autorização de Crédito";

                // Only payment forms whose payment means is credit and that are marked for the
                // credit centre can be picked.
                txtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Credito);
                txtFormaPagamento.AddPreFilter(() => formaPagamento.IsCentralCredito, true);           

                var cartaoFidelidadeVO = new CartaoFidelidadeVO();
                // The card currently in the field adds one more payment filter: a convenio client
                // sees only convenio payment forms, any other client only non-convenio ones; with
                // no card selected neither filter is added.
                cartaoFidelidadeVO = txtCartaoFidelidade.GetEntity<CartaoFidelidadeVO>(ExpressionList.New(() => cartaoFidelidadeVO.Cliente.Id));
                txtFormaPagamento.IsRefreshPreFilters = true;
                if (cartaoFidelidadeVO != null)
                {
                    bool isConvenio = ClienteBusiness.IsConvenio(cartaoFidelidadeVO.Cliente);
                    if (isConvenio)
                    {
                        txtFormaPagamento.AddPreFilter(() => formaPagamento.IsConvenio, true);
                    }
                    else
                    {
                        txtFormaPagamento.AddPreFilter(() => formaPagamento.IsConvenio, false);
                    }
                }

                // The access check runs only on the first load; postbacks keep the field state it
                // set.
                if (!Page.IsPostBack)
                {
                    var usuario = PageUtils.GetUsuarioLogado(Page);

                    // Users with the any-accredited-party preference choose freely; otherwise the
                    // user must be linked to an accredited party.
                    var usaQualquerCredenciado = PreferenciaUsuarioCentralCreditoBusiness.IsUsaQualquerCredenciado(PageUtils.GetEmpresaLogada(Page), usuario);

                    credenciado = CredenciadoBusiness.GetCredenciado(usuario);

                    // Case table: no preference and no linked party shows a message and closes the
                    // parent; no preference with a linked party fills and locks the field; with
                    // the preference the field stays empty and editable.
                    if (!usaQualquerCredenciado && credenciado == null)
                    {
                        ControlUtils.ShowMessageBox("Usuário não tem permissão de acesso ou não é credênciado.");
                        // The early return also skips the Disabled assignment below.
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                        return;
                    }
                    else if (!usaQualquerCredenciado)
                    {
                        // Fills the field from the already loaded entity instead of running a
                        // lookup.
                        txtCredenciado.SearchEntityWithoutSearch(credenciado);
                    }

                    // atualiza componente
                    txtCredenciado.Disabled = !usaQualquerCredenciado;
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

        }

        #region Métodos de evento

        /// <summary>
        /// Runs after a service lookup; a null service or a service without a price sets the value
        /// field to 0.
        /// </summary>
        private void txtServico_SearchComplete(Veltatec.Domain.Contracts.Contracts.IEntity obj)
        {
            try
            {
                var servico = (ServicoCentralCreditoVO)obj;

                txtValor.SetTextValue(servico?.Preco ?? 0, false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Confirma acesso do vendedor e libera a tela de autorigação para uso.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnConfirmarAcesso_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // GetVendedor loads the seller with Id, Senha and name; IsVendedorAutenticado
                // checks the password typed in txtSenha against that entity.
                var vendedor = GetVendedor();

                if (VendedorBusiness.IsVendedorAutenticado(vendedor, txtSenha.Text))
                {
                    // On success the login panel is hidden and collapsed and the work panel is
                    // shown; the seller chosen here is read again from txtVendedor by
                    // VerificarLiberacoes and ConfirmarLancamento.
                    pnlLogin.Hide();
                    pnlLogin.Collapse();
                    panelPrincipal.Show();

                    // Focus goes to the first field still to fill: the accredited party, unless
                    // Page_Load already filled it for a linked user.
                    if(StringUtils.IsEmpty(txtCredenciado.Text))
                    {
                        txtCredenciado.Focus();
                    }
                    else
                    {
                        txtCartaoFidelidade.Focus();
                    }
                }
                else
                {
                    // On a wrong password focus returns to txtSenha and the panels stay as they
                    // are.
                    txtSenha.Focus();
                    ControlUtils.ShowApplicationError($"Vendedor não autenticado, senha incorreta.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Exibe informações sobre o cartão.
        /// </summary>
        /// <param name="obj"></param>
        private void txtCartaoFidelidade_SearchComplete(object obj)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaLogada(Page);

                var cartaoFidelidade = (CartaoFidelidadeVO)obj;

                // Overall available credit is total minus used, not clamped here: total 1000 and
                // used 350 give 650, used 1200 gives -200.
                var limiteUsado = ClienteOperacaoBusiness.GetLimiteUsado(cartaoFidelidade.Cliente);
                var limiteTotal = ClienteOperacaoBusiness.GetLimiteTotal(cartaoFidelidade.Cliente);
                var limiteDisponivel = limiteTotal - limiteUsado;

                // The monthly figures are measured for the card's first due date, computed for the
                // logged-in company.
                var dataPrimeiroVencimento = CartaoFidelidadeBusiness.GetPrimeiroVencimento(empresa, cartaoFidelidade);

                var limiteMensalUsado = ClienteOperacaoBusiness.GetLimiteMensalUsado(PageUtils.GetEmpresaLogada(Page), cartaoFidelidade, dataPrimeiroVencimento);
                var limiteMensalDisponivel = ClienteOperacaoBusiness.GetLimiteMensalDisponivel(PageUtils.GetEmpresaLogada(Page), cartaoFidelidade, dataPrimeiroVencimento);
                var limiteMensalTotal = ClienteOperacaoBusiness.GetLimiteMensalTotal(cartaoFidelidade.Cliente);

                // The situation label shows Bloqueado or Liberado from the client's block flag.
                var isBloqueado = ClienteOperacaoBusiness.IsBloqueado(cartaoFidelidade.Cliente);

                lblLimiteUsado.Text = FormaterUtils.FormatDecimal(limiteUsado);
                lblLimiteDisponivel.Text = FormaterUtils.FormatDecimal(limiteDisponivel);
                lblLimiteTotal.Text = FormaterUtils.FormatDecimal(limiteTotal);
                lblLimiteMensalUsado.Text = FormaterUtils.FormatDecimal(limiteMensalUsado);
                lblLimiteMensalDisponivel.Text = FormaterUtils.FormatDecimal(limiteMensalDisponivel);
                lblLimiteMensalTotal.Text = FormaterUtils.FormatDecimal(limiteMensalTotal);
                lblClienteSituacao.Text = isBloqueado ? "Bloqueado" : "Liberado";

                var pessoaHistorico = new PessoaHistoricoVO();
                // Only the newest history note of the card holder's person is read: ordered by Id
                // descending with a limit of one, loading just Observacao.
                pessoaHistorico = EntityUtils.GetAll(pessoaHistorico, ExpressionList.New(() => pessoaHistorico.Observacao), DetachedCriteria.New(() => pessoaHistorico.Pessoa.Id == cartaoFidelidade.Cliente.Pessoa.Id), OrderByDesc.New(() => pessoaHistorico.Id), 1).FirstOrDefault();
                if(pessoaHistorico != null)
                {
                    lblHistorico.Text = pessoaHistorico.Observacao;
                }

                //limpa dados
                txtFormaPagamento.Clear();
            }
            catch (Exception ex)
            {
                // On any error the card field is cleared, so it does not keep a card whose figures
                // failed to load.
                txtCartaoFidelidade.ClearTexts();

                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void txtFormaPagamento_Blur(object sender, DirectEventArgs e)
        {
            try
            {
                // sender is the payment search field itself; the cast throws for any other
                // control.
                var txt = (PEntitySearchField)sender;
                var formaPagamento = txt.GetEntity<FinanceiroFormaPagamentoVO>();
                if (formaPagamento != null)
                {
                    // A form with UsaMaxParcelas lets the user type the count, later capped at
                    // QuantidadeParcelas in VerificarLiberacoes. Any other form fixes the count
                    // and locks the field; for example, a form with 3 instalments writes 3 and
                    // makes the field read-only.
                    if (formaPagamento.UsaMaxParcelas)
                    {
                        txtParcelas.ReadOnly = false;
                    }
                    else
                    {
                        txtParcelas.ReadOnly = true;
                        txtParcelas.Text = FormaterUtils.FormatInteger(formaPagamento.QuantidadeParcelas);
                        txtParcelas.SelectText();
                    }
                }
                else
                {
                    // With no form selected the field is left editable.
                    txtParcelas.ReadOnly = false;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region Salvar e lançar

        /// <summary>
        /// Manda verificar as possíveis liberações e chama o método de gravação no evente de aceite.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnLancar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Pending releases from an earlier attempt are cleared first, so only releases
                // found for the current input are listed.
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                // The control calls back into VerificarLiberacoes; saving happens only through the
                // LiberacaoAceita event wired to ConfirmarLancamento, not in this handler.
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Called by the release control for a supervisor trying to release an operation; false
        /// refuses. Only a client-limit release item is checked, so every other release type is
        /// allowed. Any error is shown and counts as a refusal.
        /// </summary>
        private bool SupervisorPodeLiberar(SupervisorOperacionalVO supervisor, SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            try
            {
                // Reloads the supervisor with ToleranciaLimiteCliente, the largest excess
                // percentage this supervisor may release.
                supervisor = supervisor.FillEntity(ExpressionList.New(() => supervisor.ToleranciaLimiteCliente));

                bool podeLiberar = true;

                var liberacoesItems = SupervisorOperacaoLiberacaoBusiness.GetOperacaoLiberacaoItems(operacaoLiberacao);

                //Caso possua item de liberação por tolarância de Limite excedente
                if (liberacoesItems.Any(x => x.SupervisorTipoLiberacaoItem.Id == SupervisorTipoOperacaoLiberacao.ClienteLimite.ToInteger()))
                {
                    // The card is reread from the field with its client Id, and the limits are
                    // fetched fresh rather than taken from the labels.
                    var cartaoFidelidade = new CartaoFidelidadeVO();
                    cartaoFidelidade = txtCartaoFidelidade.GetEntity<CartaoFidelidadeVO>(ExpressionList.New(() => cartaoFidelidade.Cliente.Id));

                    var limiteTotal = ClienteOperacaoBusiness.GetLimiteTotal(cartaoFidelidade.Cliente);
                    var limiteUsado = ClienteOperacaoBusiness.GetLimiteUsado(cartaoFidelidade.Cliente);

                    var valor = txtValor.GetDecimalValue();

                    // The excess is measured on usage after this charge: used 900 plus value 200
                    // gives 1100, set against the total.
                    var limiteUsadoValor = limiteUsado + valor;

                    // 100 is subtracted from the percentage returned for total and new usage. Only
                    // a result strictly above the tolerance refuses: a returned 110 gives 10,
                    // which a tolerance of 5 refuses and a tolerance of 10 allows.
                    var percentualExcedente = (FinancialsUtils.GetPercentualValue(limiteTotal, limiteUsadoValor, 10) - 100m);

                    if (percentualExcedente > supervisor.ToleranciaLimiteCliente)
                    {
                        // Both percentages are shown with two decimals.
                        ControlUtils.ShowApplicationError($"A tolerância máxima de limite excedente permitida para este supervisor é de {supervisor.ToleranciaLimiteCliente:0.00}%.\nPercentual excedente: {percentualExcedente:0.00}%.");

                        podeLiberar = false;
                    }
                }

                return podeLiberar;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Verifica possíveis liberações e popula as informações.
        /// </summary>
        protected void VerificarLiberacoes()
        {
            // Runs through the release control on each launch attempt. It reports invalid input by
            // throwing exceptions with user-facing messages and has no catch of its own. It
            // records conditions a supervisor may release by calling AddLiberacao instead of
            // throwing.
            var empresa = PageUtils.GetEmpresaLogada(Page);

            var cartaoFidelidade = new CartaoFidelidadeVO();
            // The card is loaded with the columns the checks below need: due day, client identity
            // and name, tolerance days and the restricted flag.
            cartaoFidelidade = txtCartaoFidelidade.GetEntity<CartaoFidelidadeVO>(ExpressionList.New(() => cartaoFidelidade.Id,
                                                                                                    () => cartaoFidelidade.DiaVencimento,
                                                                                                    () => cartaoFidelidade.Cliente.Id,
                                                                                                    () => cartaoFidelidade.Cliente.Pessoa.Id,
                                                                                                    () => cartaoFidelidade.Cliente.Pessoa.NomeRazao,
                                                                                                    () => cartaoFidelidade.Cliente.DiasTolerancia,
                                                                                                    () => cartaoFidelidade.Cliente.IsRestrito));
            var formaPagamento = txtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>();
            var valor = txtValor.GetDecimalValue();
            // An empty instalment field becomes -1, which is rejected below together with zero.
            var parcelas = txtParcelas.IsEmpty ? -1 : txtParcelas.GetIntegerValue();
            var dataPrimeiroVencimento = CartaoFidelidadeBusiness.GetPrimeiroVencimento(empresa, cartaoFidelidade);
            // A missing credit-centre cost center in the company preferences blocks every launch.
            var centroCusto = PreferenciaEmpresaCentralCreditoBusiness.GetCentroCustoCentralCredito(empresa);

            if (centroCusto == null) throw new Exception("É necessário configurar o centro de custo da central de crédito.");

            var credenciado = GetCredenciado();
            if (credenciado == null)
            {
                txtCredenciado.Focus();
                throw new Exception("É necessário selecionar um credenciado.");
            }
            // Checked before the other fields, so a user tied to one accredited party cannot
            // launch with another one.
            VerificarCredenciadoUsuario(credenciado);

            var vendedor = GetVendedor();
            if (vendedor == null)
            {
                throw new Exception("Vendedor inválido.");
            }
            if (cartaoFidelidade == null)
            {
                txtCartaoFidelidade.Focus();
                throw new Exception("É necessário selecionar um cartão.");
            }
            if (formaPagamento == null)
            {
                txtFormaPagamento.Focus();
                throw new Exception("É necessário selecionar uma forma de pagamento.");
            }

            // With UsaMaxParcelas the typed count may not exceed QuantidadeParcelas; for example,
            // 8 against a maximum of 6 is refused.
            if (formaPagamento.UsaMaxParcelas)
            {
                int parcela = txtParcelas.GetIntegerValue();

                if (parcela > formaPagamento.QuantidadeParcelas)
                {
                    txtParcelas.Focus();
                    throw new Exception($"Você não pode adicionar mais que {formaPagamento.QuantidadeParcelas} parcelas.");
                }
            }

            // Minimum instalment value: value 300 in 4 instalments gives 75, refused when
            // ValorMinimoParcela is 100. A zero minimum skips the check, and a zero count is
            // skipped to avoid a decimal division by zero.
            if (formaPagamento.ValorMinimoParcela > 0 && parcelas != 0)
            {
                decimal parcela = valor / parcelas;

                if (parcela < formaPagamento.ValorMinimoParcela)
                {
                    txtValor.Focus();
                    txtValor.SelectText();
                    throw new Exception($"O valor mínimo por parcela é de {FormaterUtils.FormatDecimal(formaPagamento.ValorMinimoParcela)}.");
                }
            }

            // A positive count and a positive value are both required; focus goes to the value
            // field in either case.
            if (parcelas <= 0)
            {
                txtValor.Focus();
                txtValor.SelectText();
                throw new Exception("A quantidade de parcelas deve ser maior que zero.");
            }

            if (valor <= 0)
            {
                txtValor.Focus();
                txtValor.SelectText();
                throw new Exception("O valor deve ser maio que zero.");
            }

            // Convenio-only payment forms are refused for non-convenio clients; convenio clients
            // are not limited by this check.
            if (!ClienteBusiness.IsConvenio(cartaoFidelidade.Cliente) && formaPagamento.IsConvenio)
            {
                throw new Exception("Este plano de pagamento só é permitido para clientes de convênios.");
            }

            #region Supervisor

            var usuario = PageUtils.GetUsuarioLogado(Page);
            // IsLiberaRestrito is loaded onto the logged-in user. Without it, restricted payment
            // forms and restricted clients are hard errors, not supervisor releases.
            usuario = usuario.FillEntity(ExpressionList.New(() => usuario.IsLiberaRestrito));

            if (!usuario.IsLiberaRestrito)
            {
                if (formaPagamento.IsRestrito)
                    throw new Exception("Apenas usuários com permissão podem autorizar esta forma de pagamento restrita.");

                if (cartaoFidelidade.Cliente.IsRestrito)
                    throw new Exception("Apenas usuários com permissão podem autorizar este cliente restrito.");
            }

            // From here on problems are queued on the release control instead of thrown: an
            // overdue balance computed with the client's tolerance days, a blocked client, a value
            // above the available limit and exceeded monthly limits.
            var saldoDevedor = ClienteBusiness.GetSaldoDevedor(cartaoFidelidade.Cliente, cartaoFidelidade.Cliente.DiasTolerancia);
            if (saldoDevedor > 0)
            {
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ClientInadimplente(cartaoFidelidade.Cliente, saldoDevedor));
            }

            var clienteBloquiado = ClienteOperacaoBusiness.IsBloqueado(cartaoFidelidade.Cliente);
            if (clienteBloquiado)
            {
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.BloqueioCliente(cartaoFidelidade.Cliente));
            }

            // The available overall limit comes from GetLimiteDisponivel, not from the labels; a
            // value equal to the available limit passes.
            var limiteDisponivel = ClienteOperacaoBusiness.GetLimiteDisponivel(cartaoFidelidade.Cliente);
            if (limiteDisponivel < valor)
            {
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.LimiteCliente(cartaoFidelidade.Cliente, valor));
            }

            // The schedule arguments copy the payment form's rules, with the count taken from the
            // field rather than from the form.
            var args = new FinanceiroFormaPagamentoArgs();
            args.Formula = formaPagamento.Formula;
            args.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
            args.QuantidadeParcelas = parcelas;
            args.Mensal = formaPagamento.Mensal;
            args.UsaMaxParcelas = formaPagamento.UsaMaxParcelas;

            // Due dates are built from now and the card's first due date, honouring the form's
            // Carencia; each date is then checked against that month's available limit.
            var listDate = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetDatas(args, DateTime.Now, dataPrimeiroVencimento, null, formaPagamento.Carencia);

            // meses starts null and grows by one sentence per month over the limit; concatenating
            // onto null yields just the appended text.
            string meses = null;
            foreach (var dataVencimento in listDate)
            {
                var limiteDisponivelMes = ClienteOperacaoBusiness.GetLimiteMensalDisponivel(empresa, cartaoFidelidade, dataVencimento);

                // The instalment is rounded to cents for the comparison. For example, 100 in 3
                // gives 33.33, so a month with 30 available is reported, with its month number as
                // two digits and the unrounded excess of about 3.33.
                if (limiteDisponivelMes < MathUtils.RoundD(valor / parcelas, 2))
                {
                    meses += string.Format(" Mês {0:MM} excedendo R${1}.", dataVencimento, FormaterUtils.FormatDecimal((valor / parcelas) - limiteDisponivelMes));
                }
            }

            // One monthly-limit release carries the text of all exceeding months.
            if (!StringUtils.IsEmpty(meses))
            {
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.LimiteClienteMensal(cartaoFidelidade.Cliente, valor, meses));
            }
            #endregion
        }

        /// <summary>
        /// Runs from the release control's LiberacaoAceita event and reads every field again; apart
        /// from the accredited-party check it does not repeat the validation. All records are saved
        /// in one transaction. On success the form is reset, keeping the seller and, for linked
        /// users, the accredited party. On failure the error is shown and the fields are not
        /// cleared.
        /// </summary>
        protected void ConfirmarLancamento()
        {
            try
            {
                lblNumeroAutorizacao.Text = string.Empty;

                var empresa = PageUtils.GetEmpresaLogada(Page);
                var usuario = PageUtils.GetUsuarioLogado(Page);

                var medico = GetMedico();
                var servico = GetServico();
                var cartaoFidelidade = txtCartaoFidelidade.GetEntity<CartaoFidelidadeVO>();
                var formaPagamento = txtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>();
                var valor = txtValor.GetDecimalValue();
                var parcelas = txtParcelas.IsEmpty ? -1 : txtParcelas.GetIntegerValue();
                var dataPrimeiroVencimento = CartaoFidelidadeBusiness.GetPrimeiroVencimento(empresa, cartaoFidelidade);
                var credenciado = GetCredenciado();
                VerificarCredenciadoUsuario(credenciado);
                var vendedor = GetVendedor();
                var centroCusto = PreferenciaEmpresaCentralCreditoBusiness.GetCentroCustoCentralCredito(empresa);

                // Instalments are built from the same count as VerificarLiberacoes, and from the
                // card's first due date.
                var documentoParcelas = ContaReceberDocumentoParcelaBusiness.GerarDocumentoParcelas(empresa, formaPagamento, valor, "", "", parcelas, dataPrimeiroVencimento);
                // The duplicate instalments are built from the generated document instalments
                // before the transaction opens; only saving happens inside it.
                var duplicataParcelas = ContaReceberDuplicataBusiness.GerarDuplicataParcelas(documentoParcelas);

                AutorizacaoCreditoVO autorizacaoCreditoVO;
                double? autorizacao;
                
                // Read again inside the transaction and used after it to decide which fields are
                // refilled and focused.
                var usaQualquerCredenciado = false;
                
                // Everything is saved through one entity manager; the using block disposes it on
                // both the commit and the rollback path.
                using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // The operation is saved first because the authorization, the receivable
                        // operation and each instalment reference it.
                        var operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        operacao.Descricao = "Inclusão de Duplicatas a Receber pela Central de Crédito";
                        operacao.Persisted = true;
                        em.Save(operacao);

                        autorizacaoCreditoVO = new AutorizacaoCreditoVO();
                        autorizacaoCreditoVO.Operacao = operacao;
                        autorizacaoCreditoVO.Credenciado = credenciado;
                        autorizacaoCreditoVO.Medico = medico;
                        autorizacaoCreditoVO.Vendedor = vendedor;
                        autorizacaoCreditoVO.CartaoFidelidade = cartaoFidelidade;
                        autorizacaoCreditoVO.ServicoCentralCredito = servico;
                        em.Save(autorizacaoCreditoVO);

                        // The authorization number shown to the user is the operation Id, read
                        // after the operation was saved.
                        autorizacao = autorizacaoCreditoVO.Operacao.Id;

                        // The receivable total is the sum of ValorCapitalTotal over the generated
                        // instalments, not the typed value.
                        var operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(operacao, formaPagamento, duplicataParcelas.Select(x => x.DocumentoParcelaReceber).Sum(x => x.ValorCapitalTotal), TipoOperacaoFinanceiraEnum.AutorizacaoCredito, TipoOperacaoFinanceiraEnum.InclusaoDuplicataReceber);

                        // Only forms with UsaMaxParcelas store the chosen count and spacing on the
                        // receivable operation.
                        if (formaPagamento.UsaMaxParcelas)
                        {
                            operacaoRecebimento.QuantidadeParcelas = parcelas;
                            operacaoRecebimento.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
                        }

                        operacaoRecebimento.Persisted = true;
                        em.Save(operacaoRecebimento);

                        var documentoSituacao = new DocumentoSituacaoVO();
                        // The contract document is saved with the Liquidado (settled) situation taken from the
                        // database inside this same transaction.
                        documentoSituacao = EntityUtils.GetEntityByCriteria(em, documentoSituacao, DetachedCriteria.New(() => documentoSituacao.Id == (double)DocumentoSituacaoEnum.Liquidado));

                        // The contract document groups all instalments for the card's client;
                        // empty reference and observation are set explicitly.
                        var documentoContratoReceber = ContaReceberDocumentoParcelaBusiness.GerarDocumento(duplicataParcelas.Select(x => x.DocumentoParcelaReceber).ToList(), operacaoRecebimento, empresa, cartaoFidelidade.Cliente);
                        documentoContratoReceber.Referencia = "";
                        documentoContratoReceber.Observacao = "";
                        documentoContratoReceber.Situacao = documentoSituacao;
                        documentoContratoReceber.Persisted = true;
                        em.Save(documentoContratoReceber);

                        // One duplicate contract is saved for the document and linked to every
                        // duplicate instalment below.
                        var duplicataContratoReceber = new DuplicataContratoReceberVO();
                        duplicataContratoReceber.DocumentoContratoReceber = documentoContratoReceber;
                        duplicataContratoReceber.Persisted = true;

                        em.Save(duplicataContratoReceber);

                        // For each instalment the document part is completed and saved before its
                        // duplicate record, which references it.
                        foreach (var docParcela in duplicataParcelas)
                        {
                            docParcela.DocumentoParcelaReceber.CentroCusto = centroCusto;
                            docParcela.DocumentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceber;
                            docParcela.DocumentoParcelaReceber.Tipo = DocumentoTipoEnum.Duplicata;
                            // The daily interest comes from the company's financial preferences
                            // and is read again for each instalment.
                            docParcela.DocumentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(empresa);
                            docParcela.DocumentoParcelaReceber.Persisted = true;
                            // The document number is generated after cost center, contract, type
                            // and interest are set on the instalment.
                            docParcela.DocumentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(docParcela.DocumentoParcelaReceber);
                            docParcela.DocumentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                            docParcela.DocumentoParcelaReceber.OperacaoGeradora = operacao;
                            docParcela.DocumentoParcelaReceber.Credenciado = credenciado;

                            // The financial record is attached through the same entity manager, so
                            // it takes part in this transaction.
                            FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, docParcela.DocumentoParcelaReceber);
                            
                            em.Save(docParcela.DocumentoParcelaReceber);

                            docParcela.DuplicataContratoReceber = duplicataContratoReceber;
                            docParcela.Persisted = true;

                            em.Save(docParcela);
                        }

                        usaQualquerCredenciado = PreferenciaUsuarioCentralCreditoBusiness.IsUsaQualquerCredenciado(empresa, usuario, em);

                        // Nothing is committed until all instalments are saved; any exception
                        // rolls everything back and is rethrown to the outer catch, which shows
                        // it.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();

                        throw;
                    }
                }

                // The seller and, for linked users, the accredited party are searched again below,
                // after the page's fields are cleared.
                ControlUtils.LimpaTodosOsCamposNoContainer(Page);

                lblNumeroAutorizacao.Text = string.Format("Última Autorização Nr. {0}", autorizacao);
                ControlUtils.ShowNotification(string.Format("Autorização {0} realizada com sucesso.", autorizacao), Icon.OK, 3500);

                lblLimiteUsado.Text = string.Empty;
                lblLimiteDisponivel.Text = string.Empty;
                lblLimiteTotal.Text = string.Empty;
                lblLimiteMensalUsado.Text = string.Empty;
                lblLimiteMensalDisponivel.Text = string.Empty;
                lblLimiteMensalTotal.Text = string.Empty;
                lblClienteSituacao.Text = string.Empty;

                // Restoring the seller lets the next authorization proceed without a new login.
                txtVendedor.SearchEntity(vendedor);

                // A linked user gets their accredited party back and starts at the card; a user
                // with the any-accredited-party preference starts at the accredited party field.
                if (!usaQualquerCredenciado)
                {
                    txtCredenciado.SearchEntity(credenciado);

                    txtCartaoFidelidade.Focus();
                }
                else
                {
                    txtCredenciado.Focus();
                }

                // The receipt print opens in the parent tab named by TabPanelId when the company
                // preference asks for printing.
                if (PreferenciaEmpresaFinanceiroBusiness.IsImprimirReciboNaBaixa(PageUtils.GetEmpresaLogada(Page)))
                {
                    AutorizacaoCreditoReportUtils.PrintAutorizacaoCreditoTab(Page, "parent." + this.TabPanelId, autorizacaoCreditoVO);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region Medodos privados

        /// <summary>
        /// Uses the ExpressionList set in Page_Load, so the entity carries Id, Senha and name.
        /// </summary>
        private VendedorVO GetVendedor()
        {
            return txtVendedor.GetEntity<VendedorVO>(txtVendedor.ExpressionList);
        }

        /// <summary>
        /// Loads the accredited party with the default text columns set in Page_Load.
        /// </summary>
        private CredenciadoVO GetCredenciado()
        {
            return txtCredenciado.GetEntity<CredenciadoVO>(txtCredenciado.ExpressionList);
        }

        /// <summary>
        /// Throws unless the user may use any accredited party, or the given party has the same Id
        /// as the user's own; a missing party on either side also throws.
        /// </summary>
        private void VerificarCredenciadoUsuario(CredenciadoVO credenciado)
        {
            var usuario = PageUtils.GetUsuarioLogado(Page);
            if (PreferenciaUsuarioCentralCreditoBusiness.IsUsaQualquerCredenciado(PageUtils.GetEmpresaLogada(Page), usuario))
                return;

            var credenciadoUsuario = CredenciadoBusiness.GetCredenciado(usuario);
            if (credenciadoUsuario == null || credenciado == null || credenciadoUsuario.Id != credenciado.Id)
            {
                txtCredenciado.Focus();
                throw new Exception("Usuário não tem permissão para utilizar este credenciado.");
            }
        }

        private MedicoPessoaFisicaVO GetMedico()
        {
            // The doctor is loaded with the doctor field's own expression list.
            return txtMedico.GetEntity<MedicoPessoaFisicaVO>(txtMedico.ExpressionList);
        }

        /// <summary>
        /// Loads the service without an explicit column list, unlike the seller, the accredited
        /// party and the doctor.
        /// </summary>
        private ServicoCentralCreditoVO GetServico()
        {
            return txtServico.GetEntity<ServicoCentralCreditoVO>();
        }
        #endregion
    }
}
