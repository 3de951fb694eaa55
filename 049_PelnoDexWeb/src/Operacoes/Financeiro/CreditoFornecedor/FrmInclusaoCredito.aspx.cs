/*
 * Enters one credit or debit movement for a person and cost centre through
 * CreditoFornecedorBusiness.InserirMovimentacaoEspecie. Page_Load runs on every request: it wires
 * the lookups, reads the mostly encrypted query parameters into properties, picks Voltar's client
 * behaviour and sets the title. btnConfirmar_Click relies on those properties being set again on
 * the same postback: IsDebito gives the sign, OperacaoPrimaryKey an optional operation,
 * ParentButton the behaviour after saving and PessoaId a person to pre-fill. After a save the page
 * either hands control back to a parent button or clears itself for the next entry.
 */
namespace PelnoDex.Web.Operacoes.Financeiro.CreditoFornecedor
{
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Util;
    using Veltatec.Data.Utils;
    using Ext.Net;
    using PelnoDex.Business.Operacoes.Financeiro.CreditoFornecedor;
    using PelnoDex.Core;
    using PelnoDex.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.Domain.Entities.Cadastro.Pessoa;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
    using PelnoDex.Domain.Entities.Operacao.Generic;
    using PelnoDex.Domain.Entities.Sistema;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Utils;
    using System;
    using System.Collections.Specialized;
    using System.Linq.Expressions;

    public partial class FrmInclusaoCredito : WPGenerica
    {
        #region Fields

        /// <summary>
        /// Read again in every Page_Load and passed to the business call; a page instance does not
        /// keep fields between requests.
        /// </summary>
        private UsuarioVO usuario;
        private EmpresaVO empresa;

        #endregion Fields

        #region Properties

        public WMGenericBase Master => (WMGenericBase)Page.Master;        

        /// <summary>
        /// Decrypted key of an OperacaoVO; when it is null or empty the movement is inserted with a
        /// null operation.
        /// </summary>
        protected string OperacaoPrimaryKey { get; set; }

        protected decimal? ValorMaximo { get; set; }

        /// <summary>
        /// When set, Voltar and a successful confirm both hide this page and click this button in
        /// the parent.
        /// </summary>
        protected string ParentButton { get; set; }

        /// <summary>
        /// Convert.ToBoolean returns false for a missing parameter, so a movement is a credit
        /// unless IsDebito is "true"; other text throws and is shown by the catch.
        /// </summary>
        protected bool IsDebito { get; set; }

        /// <summary>
        /// Stays null when PessoaId is absent or does not parse, and then the person is never
        /// pre-filled.
        /// </summary>
        protected double? PessoaId { get; set; }

        #endregion Properties

        #region Protected Methods

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Pessoa
                var pessoaVO = new PessoaVO();
                this.txtPessoa.SetDataColumn(() => pessoaVO);
                this.txtPessoa.DefaultTextControl = this.txtPessoaDescricao;
                this.txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                this.txtPessoa.TriggerClick += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtPessoa.SpecialKey += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Centro de Custo
                var centroCusto = new FinanceiroCentroCustoVO();
                this.txtCentroCusto.SetDataColumn(() => centroCusto);
                this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                this.txtCentroCusto.TriggerClick += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCentroCusto.SpecialKey += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                PageVO page;

                if (this.Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection queryString = this.Page.Request.QueryString;
                    this.IsDebito = Convert.ToBoolean(queryString["IsDebito"]);
                    this.PageId = Convert.ToInt32(queryString[QUERY_STRING_PAGE_ID]);
                    this.OperacaoPrimaryKey = EncryptUtils.Decrypt(queryString["Operacao"]);
                    if (queryString["ValorMaximo"] != null)
                    {
                        this.ValorMaximo = EncryptUtils.Decrypt(queryString["ValorMaximo"]).ToDecimal();
                    }

                    if (queryString["ParentButton"] != null)
                    {
                        this.ParentButton = EncryptUtils.Decrypt(queryString["ParentButton"]);
                        // Hosted from a parent button, Voltar hides the page rather than
                        // destroying it and then clicks that button, the same two scripts run
                        // after a successful save.
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(this.ParentButton);
                    }
                    else
                    {
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    }

                    // For example "15" sets PessoaId to 15, while a missing value or "abc" leaves
                    // it null.
                    if (double.TryParse(Convert.ToString(queryString["PessoaId"]), out double pessoaId))
                    {
                        this.PessoaId = pessoaId;
                    }

                    // The person is pre-filled only on the first request; after a save the click
                    // handler pre-fills it again itself.
                    if (!this.IsPostBack && this.PessoaId.HasValue)
                    {
                        this.FillTxtPessoa();
                    }
                }

                this.empresa = this.Page.GetEmpresaLogada();
                this.usuario = this.Page.GetUsuarioLogado();

                // Titulo do formulario
                page = Repository.PaginasById[this.PageId];
                // The page's stored title gets a suffix, so a title "X" becomes "X DÉBITO" or "X
                // CRÉDITO".
                this.formPanel.Title = page.TituloPage;
                if (this.IsDebito)
                {
                    this.formPanel.Title += " DÉBITO";
                }
                else
                {
                    this.formPanel.Title += " CRÉDITO";
                }
            }

            catch (Exception ex)
            {
                // Load errors are shown in an error dialog instead of propagating, so the page
                // still renders.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The sign turns the typed amount into a signed one: 150.00 with IsDebito true
                // becomes -150.00 before it reaches the business call.
                int sinal = IsDebito ? -1 : 1;
                var valor = this.txtValor.GetDecimalValue() * sinal;
                var pessoa = this.txtPessoa.GetEntity<PessoaVO>();
                var entidadeFiscal = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                if (pessoa is null)
                {
                    ControlUtils.ShowMessageBox("Selecione uma pessoa.");
                    return;
                }

                if (entidadeFiscal is null)
                {
                    ControlUtils.ShowMessageBox("Selecione um centro de custo.");
                    return;
                }

                // Checked after signing, and zero stays zero either way; each failed check shows a
                // message and returns before anything is written.
                if (valor == 0)
                {
                    ControlUtils.ShowMessageBox("O valor não pode ser zero.");
                    return;
                }

                OperacaoVO operacao = null;
                // The operation is loaded only when a key came in the query string; otherwise null
                // is passed.
                if (!string.IsNullOrEmpty(this.OperacaoPrimaryKey))
                {
                    var operacaoVo = new OperacaoVO();
                    operacao = EntityUtils.GetEntityByKeys(operacaoVo, this.OperacaoPrimaryKey);
                }

                CreditoFornecedorBusiness.InserirMovimentacaoEspecie(empresa, usuario, operacao, pessoa, valor, entidadeFiscal, txtObservacao.Text,
                    txtNumeroDocumento.Text, persisted: true, this.txtData.GetDateTime());
                ControlUtils.ShowNotification("Inclusão realizada com sucesso.", Icon.Information, 3500);

                // Inside a parent the page closes back to it; standalone, it stays open for
                // another entry.
                if (!(this.ParentButton is null))
                {
                    ControlUtils.Call(ControlUtils.GetHideParentControl());
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(this.ParentButton));
                }
                else
                {
                    // Clearing also empties the person lookup, so a fixed PessoaId is restored and
                    // its text selected for the next entry.
                    this.formPanel.LimpaTodosOsCamposNoContainer();
                    if (PessoaId.HasValue)
                    {
                        this.FillTxtPessoa();
                        this.txtPessoa.SelectText();
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        public void SetControlsMaxLength()
        {
            var movimentacao = new CreditoFornecedorMovimentacaoVO();
            // txtValor takes the length of the Credito column, and that limit applies to debits
            // too.
            this.txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
            this.txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.NumeroDocumento).StringMaxSize;
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Loads only NomeRazao for the person whose key comes from PessoaId, and shows its Id as
        /// formatted integer text alongside the name.
        /// </summary>
        private void FillTxtPessoa()
        {
            var pessoaVO = new PessoaVO();
            var pessoa = EntityUtils.GetEntityByCriteria(pessoaVO, ExpressionList.New(() => pessoaVO.NomeRazao), DetachedCriteria.NewFromKeys(pessoaVO, EntityUtils.SerializeFirstKeyValue(this.PessoaId)));
            
            this.txtPessoa.Text = FormaterUtils.FormatInteger(pessoa.Id);
            this.txtPessoaDescricao.Text = pessoa.NomeRazao;
        }
        #endregion Private Methods
    }
}
