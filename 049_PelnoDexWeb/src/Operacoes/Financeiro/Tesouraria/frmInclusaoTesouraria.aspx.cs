/*
 * Records a single cash credit or debit on a treasury, optionally attached to an existing
 * operation and printed as a receipt. Page_Load wires the treasury, person and cost-centre
 * lookups. It then reads the query string into the public properties, which decide the sign, the
 * operation, the back-button behaviour and the receipt tab, and titles the panel from the
 * registered page plus DÉBITO or CRÉDITO. btnConfirmar_Click validates the form, inserts the
 * movement through TesourariaBusiness, and then either hands control back to a parent button or
 * clears the form. The usuario and empresa fields are filled in Page_Load and read by the click
 * handler.
 */
#region Imports

using System;
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using PelnoDex.Web.Util;
using Veltatec.Data.Framework.Util;
using Ext.Net;

#endregion

namespace PelnoDex.Web.Operacoes.Financeiro.Tesouraria
{
    public class FrmInclusaoTesouraria : WPGenerica
    {
        #region Private Fields

        /// <summary>
        /// Set from the logged-in session on each load and read by btnConfirmar_Click, which runs
        /// after Page_Load in the same request.
        /// </summary>
        UsuarioVO usuario;
        EmpresaVO empresa;

        #endregion

        #region Controls

        protected PPanel PPanel1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PPanel formPanel;
        protected CompositeField CompositeField3;
        protected PEntitySearchField txtTesouraria;
        protected PTextBox txtTesourariaDescricao;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtCentroCusto;
        protected PTextBox txtCentroCustoDescricao;
        protected PDateBox txtData;
        protected PTextBox txtValor;
        protected PTextBox txtNumeroDocumento;
        protected PTextArea txtObservacao;
        protected PCheckBox chkImprimirRecibo;

        #endregion

        #region Public Properties

        /// <summary>
        /// Decrypted from the Operacao query parameter; when empty, the movement is inserted with
        /// no operation.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }

        /// <summary>
        /// Name of the client tab that hosts the receipt report; ImprimirRecibo uses it only when
        /// it matches a dotted identifier.
        /// </summary>
        public string TabId { get; set; }

        /// <summary>
        /// Decrypted from the optional ValorMaximo query parameter; stays null when that parameter
        /// is absent.
        /// </summary>
        public decimal? ValorMaximo { get; set; }

        /// <summary>
        /// Client id of a button on the parent page; when set, going back or confirming hides the
        /// window and clicks that button instead of destroying the window.
        /// </summary>
        public string ParentButton { get; set; }

        /// <summary>
        /// When true, btnConfirmar_Click negates the typed amount.
        /// </summary>
        public bool IsDebito { get; set; }

        #endregion

        #region Page Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                txtTesouraria.SetDataColumn(() => tesouraria);
                txtTesouraria.DefaultTextControl = txtTesourariaDescricao;
                txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true, false);
                txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                PessoaVO pessoa = new PessoaVO();
                txtPessoa.SetDataColumn(() => pessoa);
                txtPessoa.DefaultTextControl = txtPessoaDescricao;
                txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // These are plain auto-properties, so they are read again from the query string on
                // every request, including the one that runs btnConfirmar_Click; with no query
                // string they keep their defaults, such as IsDebito false and ParentButton null.
                if (Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection queryString = Page.Request.QueryString;
                    
                    // Convert.ToBoolean of a missing parameter gives false, so the page defaults
                    // to a credit.
                    IsDebito = Convert.ToBoolean(queryString["IsDebito"]);
                    PageId = Convert.ToInt32(queryString[QUERY_STRING_PAGE_ID]);
                    OperacaoPrimaryKey = EncryptUtils.Decrypt(queryString["Operacao"]);
                    TabId = queryString["TabId"];

                    if (queryString["ValorMaximo"] != null)
                    {
                        ValorMaximo = EncryptUtils.Decrypt(queryString["ValorMaximo"]).ToDecimal();
                    }

                    if (queryString["ParentButton"] != null)
                    {
                        ParentButton = EncryptUtils.Decrypt(queryString["ParentButton"]);
                        // With a parent button, the back button hides the window and then clicks
                        // that button; otherwise it destroys the window.
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    }
                    else
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                }

                empresa = PageUtils.GetEmpresaLogada(this.Page);
                usuario = PageUtils.GetUsuarioLogado(this.Page);

                // The title comes from the page registry keyed by PageId, then gets a DÉBITO or
                // CRÉDITO suffix depending on IsDebito.
                PageVO pagina = Repository.PaginasById[PageId];
                this.formPanel.Title = pagina.TituloPage;

                if (IsDebito)
                    this.formPanel.Title += " DÉBITO";
                else
                    this.formPanel.Title += " CRÉDITO";

                if (!IsPostBack)
                {
                    // Length limits are set only on the first load.
                    SetControlsMaxLength();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Action Events

        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The sign is applied before validation: typing 150 as a debit gives -150, while
                // zero stays zero and is rejected below.
                int positivoNegativo = IsDebito ? -1 : 1;
                decimal valor = txtValor.GetDecimalValue() * positivoNegativo;

                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                tesouraria = txtTesouraria.GetEntity<FinanceiroTesourariaVO>(ExpressionList.New(() => tesouraria.Id, () => tesouraria.Empresa.Id));
                
                FinanceiroCentroCustoVO centroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();

                // Each failed check shows a message box and returns without inserting anything;
                // only unexpected exceptions reach the error handler.
                if (tesouraria == null)
                {
                    ControlUtils.ShowMessageBox("Selecione uma tesouraria.");
                    return;
                }

                if (centroCusto == null)
                {
                    ControlUtils.ShowMessageBox("Selecione um centro de custo.");
                    return;
                }

                if(valor == (decimal)0)
                {
                    ControlUtils.ShowMessageBox("O valor não pode ser zero.");
                    return;
                }

                // Relies on the company Id requested together with the treasury in the lookup
                // above.
                if (empresa.Id != tesouraria.Empresa.Id)
                {
                    ControlUtils.ShowMessageBox("Não é possível realizar uma inclusão em uma tesouraria de outra empresa.");

                    return;
                }

                OperacaoVO operacao = null;
                // Rebuilds the operation from the decrypted key string; without a key, operacao
                // stays null.
                if (!string.IsNullOrEmpty(OperacaoPrimaryKey))
                {
                    OperacaoVO opSubordinada = new OperacaoVO();
                    operacao = EntityUtils.GetEntityByKeys<OperacaoVO>(opSubordinada, OperacaoPrimaryKey);
                }

                PessoaVO pessoa = new PessoaVO();
                // The person is optional and is passed on as the lookup returns it, without a null
                // check.
                pessoa = txtPessoa.GetEntity<PessoaVO>(ExpressionList.New(() => pessoa.Id));

                // This overload takes no entity manager and receives the raw date box value, which
                // can be null when no date is entered.
                TesourariaMovimentacaoEspecieVO recibo = TesourariaBusiness.InserirMovimentacaoEspecie(empresa, usuario, operacao, pessoa, tesouraria, valor, centroCusto, txtObservacao.Text, txtNumeroDocumento.Text, true, txtData.GetDateTime());
                ControlUtils.ShowMessageBox("Inclusão realizada com sucesso.");

                // Receipt printing uses the returned movement's Id and its operation's company.
                if (chkImprimirRecibo.Checked)
                {
                    ImprimirRecibo(recibo);
                }

                // With a parent button, the window is hidden and the parent button clicked;
                // otherwise the form is cleared for another entry.
                if (ParentButton != null)
                {
                    ControlUtils.Call(ControlUtils.GetHideParentControl());
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
                }
                else
                {
                    ControlUtils.LimpaTodosOsCamposNoContainer(this.formPanel);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion        

        #region Private Methods

        /// <summary>
        /// Limits the amount, document number and observation boxes to the StringMaxSize of the
        /// matching movement columns; the new instance only serves the expressions.
        /// </summary>
        public void SetControlsMaxLength()
        {
            TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();
            this.txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
            this.txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.NumeroDocumento).StringMaxSize;
            this.txtObservacao.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Observacao).StringMaxSize;
        }

        /// <summary>
        /// Opens the receipt report in a new tab of the parent window, keyed by company and
        /// movement Id; does nothing when there is no movement or the tab id is not a plain name.
        /// </summary>
        public void ImprimirRecibo(TesourariaMovimentacaoEspecieVO reciboImpressao)
        {
            if (reciboImpressao == null)
                return;

            // TabId is concatenated into the client reference parent.TabId, so only dotted
            // identifiers such as tabs.main pass; tab-1 or an empty value skips printing.
            if (string.IsNullOrEmpty(this.TabId) || !Regex.IsMatch(this.TabId, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$"))
                return;

            Dictionary<string, PelnoDex.Business.Reports.ParameterItem> parameters = new Dictionary<string, PelnoDex.Business.Reports.ParameterItem>();
            // Both report parameters are passed as strings formatted from integer Ids.
            parameters.Add("cEmpresa", new PelnoDex.Business.Reports.ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(reciboImpressao.Operacao.Empresa.Id) });
            parameters.Add("cTesourariaMovimentacaoEspecie", new PelnoDex.Business.Reports.ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(reciboImpressao.Id) });

            RelatorioVO relatorioBanco = TesourariaBusiness.GetMovimentacaoReciboReport();

            // Opens the report in the parent's tab, titled with the movement Id, for example
            // Recibo - 42.
            ReportUtils.PrintReportTab(this.Page, "parent." + this.TabId, "Recibo - " + reciboImpressao.Id.ToString(), relatorioBanco, parameters, true);
        }

        #endregion

        #region Proxies

        /// <summary>
        /// Hides the base Master with a typed view; the as cast yields null when the master page is
        /// of another type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return base.Master as PelnoDex.Web.Gui.Master.Pages.WMGenericBase;
            }
        }

        #endregion
    }
}
