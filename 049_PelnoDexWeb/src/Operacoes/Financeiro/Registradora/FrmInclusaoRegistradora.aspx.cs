/*
 * Records a manual credit or debit entry, a cash movement, in the logged-in company's open
 * registradora. Page_Load runs on every request: it sets up the person, registradora and
 * cost-centre lookups and reloads the page's settings from the encrypted query string.
 * btnConfirmar_Click checks the input and then goes through the UcOperacaoLiberacao control built
 * in OnInit, which can add a supervisor release. The control's LiberacaoAceita event runs
 * ConfirmarInclusao, which checks the input again, works out how far the value goes past
 * ValorMaximo, inserts the movement, can print a receipt, and hands control back to the parent
 * screen.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web.UI;

namespace PelnoDex.Web.Operacoes.Financeiro.Registradora
{
    public partial class FrmInclusaoRegistradora : WPGenerica
    {
        /// <summary>
        /// Created again on every request in OnInit, so the event handlers attached to it never
        /// carry over from one postback to the next.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        /// <summary>
        /// Decrypted from the "Operacao" query-string value. When it is present, ConfirmarInclusao
        /// loads that OperacaoVO and links the movement to it.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }
        public string PessoaPrimaryKey { get; set; }
        public string TabId { get; set; }
        /// <summary>
        /// Optional upper limit on the amount. ConfirmarInclusao passes any excess above it to the
        /// insert as the separate credito value.
        /// </summary>
        public decimal? ValorMaximo { get; set; }
        public decimal? ValorPrePreenchido { get; set; }
        public string ParentButton { get; set; }
        /// <summary>
        /// Set from the query string on every request. It makes the entered amount negative for a
        /// debit and adds the matching word to the panel title.
        /// </summary>
        public bool IsDebito { get; set; }

        #region Eventos

        #region Eventos de Página

        #region OnInit

        /// <summary>
        /// The release control is added here, during Init, so that it exists before postback data
        /// and events are processed. Its LiberacaoAceita event is the only route into
        /// ConfirmarInclusao.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            OperacaoLiberacaoControl.LiberacaoAceita += ConfirmarInclusao;

            pnlPrincipal.Controls.Add(OperacaoLiberacaoControl);
        }
        #endregion OnInit

        #region Page_Load

        /// <summary>
        /// Checks the entered data and then hands over to the release control instead of inserting
        /// directly. Here a missing cost centre shows a plain message box, while the other rules
        /// throw and are shown as application errors.
        /// </summary>
        protected void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
                FinanceiroRegistradoraVO registradora = GetRegistradora(usuario);

                // Debits are stored as negative amounts. For example, 50 entered on the debit page
                // becomes -50.
                int multiplicador = this.IsDebito ? -1 : 1;
                decimal valor = this.txtValor.GetDecimalValue() * multiplicador;
                FinanceiroCentroCustoVO centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                PessoaVO pessoa = this.txtPessoa.GetEntity<PessoaVO>();

                if (centroCusto == null)
                {
                    ControlUtils.ShowMessageBox("Selecione um centro de custo.");
                    return;
                }

                if (valor == decimal.Zero)
                {
                    throw new Exception("O valor não pode ser zero.");
                }
                if (empresaLogada.Id != registradora.Empresa.Id)
                {
                    throw new Exception("Não é possível realizar uma inclusão em uma registradora de outra empresa.");
                }

                // A supervisor release is requested only when the user's preference asks for one.
                // Otherwise nothing is registered on VerificarLiberacoes.
                if (PreferenciaUsuarioFinanceiroBusiness.IsPedirSupervisorInclusaoRegistradora(PageUtils.GetEmpresaLogada(Page), usuario))
                {
                    OperacaoLiberacaoControl.VerificarLiberacoes += () => VerificarLiberacoesEncerramento(registradora);
                }
                // Clears any releases left from an earlier attempt, then asks the control to
                // gather and check the releases the handler above may register.
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Called by the release control to fill in the release record. It only sets the note
        /// describing the operation.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Inclusão na Registradora";
        }

        /// <summary>
        /// Registers the release needed to add a movement to this registradora. It is subscribed
        /// only when the supervisor preference applies.
        /// </summary>
        private void VerificarLiberacoesEncerramento(FinanceiroRegistradoraVO registradora)
        {
            OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.InclusaoMovimentacaoRegistradora(registradora));
        }

        /// <summary>
        /// Runs on every request, postbacks included. The properties above are plain
        /// auto-properties, so they are rebuilt from the query string each time rather than kept
        /// between requests.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // Gives the release control the page's hidden fields, which it uses to keep its
                // keys and grid pre-filters.
                OperacaoLiberacaoControl.HiddenLiberacaoKey = this.hiddenLiberacaoKeys;
                OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.hiddenLiberacaoPreFilters;

                //Consulta de pessoa.
                PessoaVO pessoa = new PessoaVO();
                // Each lookup is bound to a throwaway entity instance so that the column can be
                // written as a lambda. The two DirectEvents let the trigger button or a special
                // key open the lookup page given in ConsultaUrl.
                this.txtPessoa.SetDataColumn(() => pessoa);
                txtPessoa.DefaultTextControl = this.txtPessoaDescricao;
                txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                this.txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Consulta de registradora.
                FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();
                this.txtRegistradora.SetDataColumn(() => registradora);
                this.txtRegistradora.DefaultTextControl = this.txtRegistradoraDescricao;
                this.txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
                // Only active registradoras can be picked in the lookup.
                this.txtRegistradora.AddPreFilter(() => registradora.Ativo, true);
                this.txtRegistradora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtRegistradora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Consulta de centro de custo.
                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                this.txtCentroCusto.SetDataColumn(() => centroCusto);
                this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                this.txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                PageVO pagina;

                if (Page.Request.QueryString.Count > 0)
                {
                    var queryString = Page.Request.QueryString;

                    this.IsDebito = Convert.ToBoolean(queryString["IsDebito"]);
                    this.PageId = Convert.ToInt32(queryString[QUERY_STRING_PAGE_ID]);
                    this.OperacaoPrimaryKey = EncryptUtils.Decrypt(queryString["Operacao"]);
                    this.TabId = queryString["TabId"];
                    if (queryString["ValorMaximo"] != null)
                    {
                        // ValorMaximo, ValorPrePreenchido, Pessoa and ParentButton are optional.
                        // Each is decrypted only if it appears in the query string.
                        this.ValorMaximo = EncryptUtils.Decrypt(queryString["ValorMaximo"]).ToDecimal();
                    }
                    if (queryString["ValorPrePreenchido"] != null)
                    {
                        this.ValorPrePreenchido = EncryptUtils.Decrypt(queryString["ValorPrePreenchido"]).ToDecimal();
                        // The pre-filled value is written only on the first load, so that a value
                        // the user has since typed is not overwritten on postback.
                        if (!IsPostBack)
                        {
                            txtValor.SetTextValue(ValorPrePreenchido);
                        }
                    }
                    if (queryString["Pessoa"] != null)
                    {
                        this.PessoaPrimaryKey = EncryptUtils.Decrypt(queryString["Pessoa"]);
                    }
                    if (queryString["ParentButton"] != null)
                    {
                        this.ParentButton = EncryptUtils.Decrypt(queryString["ParentButton"]);
                        // When the page was opened from a parent button, Voltar hides the parent
                        // container and clicks that button. Otherwise Voltar destroys the parent
                        // container.
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    }
                    else
                    {
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    }
                }

                // The title comes from the registered page for PageId, with " DÉBITO" or "
                // CRÉDITO" appended.
                pagina = Repository.PaginasById[PageId];
                this.formPanel.Title = pagina.TituloPage;
                if (this.IsDebito)
                {
                    this.formPanel.Title += " DÉBITO";
                }
                else
                {
                    this.formPanel.Title += " CRÉDITO";
                }

                if (!IsPostBack)
                {
                    SetControlsMaxLength();

                    //Caso o usuário tenha a preferência pode selecionar qualquer registradora.
                    bool todasAsRegistradoras = PreferenciaUsuarioFinanceiroBusiness.IsTodasRegistradoras(PageUtils.GetEmpresaLogada(Page), usuario);
                    // Users with the all-registradoras preference get the editable registradora
                    // lookup instead of the fixed label.
                    if (todasAsRegistradoras)
                    {
                        this.cmpRegistradora.Hidden = false;
                        this.lblRegistradoraDescricao.Hidden = true;
                    }

                    //Preenche a registradora do usuário.
                    registradora = RegistradoraBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
                    if (registradora != null)
                    {
                        if (todasAsRegistradoras)
                        {
                            txtRegistradora.SearchEntity(registradora);
                        }
                        // The label shows the description first and then the Id in brackets,
                        // because the format places argument 1 before argument 0.
                        lblRegistradoraDescricao.Text = string.Format("Registradora: {1} ({0})", registradora.Id, registradora.Descricao);
                        // When the caller passed a person, that person is loaded and locked. This
                        // happens only when a default registradora exists.
                        if (!StringUtils.IsEmpty(PessoaPrimaryKey))
                        {
                            txtPessoa.Disabled = true;
                            txtPessoa.SearchEntity<PessoaVO>(PessoaPrimaryKey);
                        }
                    }
                    else
                    {
                        // A user with no default registradora and no all-registradoras preference
                        // has nothing to post to, so every field in the page is disabled.
                        if (!todasAsRegistradoras)
                        {
                            ControlUtils.HabilitaTodosOsCamposNoContainer(Page, false);
                            lblRegistradoraDescricao.Text = string.Format("Este usuário não esta vínculado a nenhuma registradora.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion Page_Load

        #region Confirmar Inclusão

        /// <summary>
        /// Runs when the release control accepts the operation, which may be a later request than
        /// the click. For that reason the registradora is read again and every rule is checked
        /// again, and here a missing cost centre throws instead of only showing a message.
        /// </summary>
        protected void ConfirmarInclusao()
        {
            // Used only to negate ValorMaximo in the debit comparison below.
            int hit = -1;

            try
            {
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
                FinanceiroRegistradoraVO registradora = GetRegistradora(usuario);
                                
                if (registradora != null)
                {
                    //Inicialmente o crédito é no débito do valor.
                    int multiplicador = this.IsDebito ? -1 : 1;
                    decimal credito = 0;
                    decimal valor = this.txtValor.GetDecimalValue() * multiplicador;
                    FinanceiroCentroCustoVO centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                    PessoaVO pessoa = this.txtPessoa.GetEntity<PessoaVO>();

                    if (centroCusto == null)
                    {
                        throw new Exception("Selecione um centro de custo.");
                    }
                    if (valor == decimal.Zero)
                    {
                        throw new Exception("O valor não pode ser zero.");
                    }
                    if (empresaLogada.Id != registradora.Empresa.Id)
                    {
                        throw new Exception("Não é possível realizar uma inclusão em uma registradora de outra empresa.");
                    }

                    //Caso tenha um valor máximo é validado neste ponto.
                    if (this.IsDebito && (this.ValorMaximo != null) && (valor < (this.ValorMaximo * hit)))
                    {
                        credito = (this.ValorMaximo - (valor * -1)).Value * -1;
                    }
                    else if (!this.IsDebito && (this.ValorMaximo != null) && (valor > this.ValorMaximo))
                    {
                        credito = (this.ValorMaximo - valor).Value * -1;
                    }

                    //Inclusão em uma registradora "Aberta", fundo de caixa ou sangria.
                    RegistradoraAberturaVO registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(registradora);
                    // Movements are allowed only while the registradora has an open period.
                    // Without one, the user is told it is not open and nothing is inserted.
                    if (registradoraAbertura != null)
                    {
                        OperacaoVO operacao = null;

                        if (!string.IsNullOrEmpty(this.OperacaoPrimaryKey))
                        {
                            OperacaoVO operacaoFilter = new OperacaoVO();
                            operacao = EntityUtils.GetEntityByKeys<OperacaoVO>(operacaoFilter, this.OperacaoPrimaryKey);
                        }

                        // The insert gets the full signed value and the separate excess, and
                        // returns the created movement, which the receipt uses.
                        var movimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(empresaLogada, usuario,
                            operacao, pessoa, registradoraAbertura, valor, credito, centroCusto, this.txtObservacao.Text, this.txtNumeroDocumento.Text);

                        ControlUtils.ShowMessageBox("Inclusão realizada com sucesso.");

                        if (chkImprimirRecibo.Checked)
                        {
                            ImprimirRecibo(movimentacao);
                        }

                        // Clearing the form also empties the registradora lookup, so the same
                        // registradora is searched again right after, ready for another entry.
                        ControlUtils.LimpaTodosOsCamposNoContainer(this.formPanel);

                        txtRegistradora.SearchEntity(registradora);

                        // When opened from a parent button, a successful insert closes this screen
                        // and clicks that button, in the same way as Voltar.
                        if (this.ParentButton != null)
                        {
                            ControlUtils.Call(ControlUtils.GetHideParentControl());
                            ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
                        }
                    }
                    else
                    {
                        ControlUtils.ShowMessageBox("Esta registradora não está aberta.");
                    }
                }
                else
                {
                    throw new Exception("É necessário selecionar uma registradora ou configurar uma registradora padrão para o usuário.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region Métodos Auxiliares

        /// <summary>
        /// Dependendo da preferência do usuário pode setar uma nova registradora ou pegar a registradora do usuário.
        /// </summary>
        /// <param name="usuario">Usuário.</param>
        /// <returns>Registradora.</returns>
        private FinanceiroRegistradoraVO GetRegistradora(UsuarioVO usuario)
        {
            FinanceiroRegistradoraVO registradora = null;
            // With the all-registradoras preference, the registradora comes from the lookup, and
            // only its Id, Descricao and company Id are loaded. The company Id is what the
            // company-match rule compares. Without the preference, the user's default registradora
            // is used. ConfirmarInclusao treats a null result as having no registradora.
            if (PreferenciaUsuarioFinanceiroBusiness.IsTodasRegistradoras(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                // This instance exists only so the lambdas in the expression list can name the
                // columns to load. It is replaced by the result of GetEntity.
                registradora = new FinanceiroRegistradoraVO();
                registradora = txtRegistradora.GetEntity<FinanceiroRegistradoraVO>(ExpressionList.New(() => registradora.Id, () => registradora.Descricao, () => registradora.Empresa.Id));
            }
            else
            {
                registradora = RegistradoraBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
            }
            return registradora;
        }

        /// <summary>
        /// Setar o MaxLength do campo de acordo coma classe.
        /// </summary>
        public void SetControlsMaxLength()
        {
            RegistradoraMovimentacaoEspecieVO movimentacao = new RegistradoraMovimentacaoEspecieVO();
            // Field lengths come from the column attributes of the movement entity. The value box
            // allows one character more than the Credito column's size.
            txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize + 1;
            txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.NumeroDocumento).StringMaxSize;
            txtObservacao.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Observacao).StringMaxSize;
        }

        public void ImprimirRecibo(RegistradoraMovimentacaoEspecieVO reciboImpressao)
        {
            // A null movement prints nothing.
            if (reciboImpressao == null)
            {
                return;
            }

            Dictionary<string, ParameterItem> parametros = new Dictionary<string, ParameterItem>();
            // Both report parameters are sent as formatted integer strings: the company of the
            // movement's operation and the movement's Id.
            parametros.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(reciboImpressao.Operacao.Empresa.Id) });
            parametros.Add("cRegistradoraMovimentacaoEspecie", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(reciboImpressao.Id) });

            RelatorioVO movimentacaoReciboReport = RegistradoraBusiness.GetMovimentacaoReciboReport();

            // The report opens in the parent window's tab named by TabId from the query string,
            // titled with the movement Id.
            ReportUtils.PrintReportTab(Page, "parent." + TabId, "Recibo - " + reciboImpressao.Id.ToString(), movimentacaoReciboReport, parametros, true);
        }
        #endregion

        #endregion Eventos de Página

        #endregion Eventos

        /// <summary>
        /// Hides the base Master property behind a typed cast. This throws InvalidCastException if
        /// the page's master is not a WMGenericBase.
        /// </summary>
        public new WMGenericBase Master { get { return (WMGenericBase)base.Master; } }
    }
}
