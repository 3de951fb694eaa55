/*
 * Records a debit or credit movement on a bank account from a form. Page_Load rebuilds the page
 * state on every request. It wires the lookup fields for bank account, person and cost center,
 * reads the debit flag, page id, operation key, tab id, optional maximum and optional parent
 * button from the query string, decrypting the encrypted ones, then loads the logged-in company
 * and user and titles the form. btnConfirmar_Click validates the entries, signs the value,
 * enforces the maximum, inserts the movement through ContaBancariaBusiness and can print a receipt
 * through ImprimirRecibo. ASP.NET runs Page_Load before a postback's event handler, so the confirm
 * handler can rely on these members being set.
 */
using Veltatec.Base.Utils;
using Veltatec.Business;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using FastReport;
using FastReport.Utils;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace PelnoDex.Web.Operacoes.Financeiro.ContaBancaria
{
    public partial class FrmInclusaoContaBancaria : WPGenerica
    {
        /// <summary>
        /// Logged-in user and company, reloaded in every Page_Load and passed to the movement
        /// insert.
        /// </summary>
        private UsuarioVO usuario;
        private EmpresaVO empresa;

        public string OperacaoPrimaryKey { get; set; }
        public string TabId { get; set; }
        /// <summary>
        /// Upper bound for the absolute value of the movement, decrypted from the query string;
        /// when it is null, no limit is checked.
        /// </summary>
        public Decimal? ValorMaximo { get; set; }
        /// <summary>
        /// Decrypted id of a button in the parent window. When it is set, Back and a successful
        /// confirm hide the parent container and click that button instead of destroying the parent
        /// or clearing the form.
        /// </summary>
        public String ParentButton { get; set; }
        /// <summary>
        /// Chooses debit or credit, which sets the sign of the stored value and the title suffix.
        /// Convert.ToBoolean of a missing (null) parameter gives false, so the default is credit.
        /// </summary>
        public Boolean IsDebito { get; set; }

        #region Eventos
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                SetControlsMaxLength();

                FinanceiroContaBancariaVO financeiroContaBancaria = new FinanceiroContaBancariaVO();
                // Each lookup binds to a throwaway entity instance through an expression, which
                // gives the control the entity type for its search. The bank account lookup is
                // pre-filtered to active accounts.
                this.txtContaBancaria.SetDataColumn(() => financeiroContaBancaria);
                this.txtContaBancaria.DefaultTextControl = this.txtContaBancariaDescricao;
                this.txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                this.txtContaBancaria.AddPreFilter(() => financeiroContaBancaria.Ativo, true);
                this.txtContaBancaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtContaBancaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                PessoaVO pessoa = new PessoaVO();
                this.txtPessoa.SetDataColumn(() => pessoa);
                this.txtPessoa.DefaultTextControl = this.txtPessoaDescricao;
                this.txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                this.txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroCentroCustoVO financeiroCentroCusto = new FinanceiroCentroCustoVO();
                this.txtCentroCusto.SetDataColumn(() => financeiroCentroCusto);
                this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                this.txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Without any query string the properties keep their defaults: credit, no maximum,
                // no operation. PageId is not read here in that case.
                if (this.Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection coll = this.Page.Request.QueryString;
                    IsDebito = Convert.ToBoolean(coll["IsDebito"]);
                    this.PageId = Convert.ToInt32(coll[WPGenerica.QUERY_STRING_PAGE_ID]);
                    this.OperacaoPrimaryKey = EncryptUtils.Decrypt(coll["Operacao"]);
                    this.TabId = coll["TabId"];
                    if (coll["ValorMaximo"] != null)
                    {
                        ValorMaximo = EncryptUtils.Decrypt(coll["ValorMaximo"]).ToDecimal();
                    }
                    if (coll["ParentButton"] != null)
                    {
                        ParentButton = EncryptUtils.Decrypt(coll["ParentButton"]);
                        // With a parent button, Back hides the parent container and clicks that
                        // button. Otherwise it destroys the parent container.
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    }
                    else
                    {
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    }
                }

                empresa = this.Page.GetEmpresaLogada();
                usuario = this.Page.GetUsuarioLogado();

                // The title comes from the cached page definition for PageId, with DÉBITO or
                // CRÉDITO appended.
                PageVO page = Core.Repository.PaginasById[this.PageId];
                formPanel.Title = page.TituloPage;
                if (IsDebito)
                {
                    formPanel.Title += " DÉBITO";
                }
                else
                {
                    formPanel.Title += " CRÉDITO";
                }
                if (!IsPostBack)
                {
                    SetControlsMaxLength();
                }
            }
            catch (Exception ex)
            {
                // Any setup failure is shown to the user as an application error instead of
                // propagating.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region DropDownEvents


        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            // sinal is fixed at -1 and is used only by the debit maximum check, to compare against
            // the negative of ValorMaximo.
            int sinal = -1;
            try
            {
                Int32 sinalValor = IsDebito ? -1 : 1;
                // Debits are stored negative and credits positive. For example, entering 150 on a
                // debit gives valorMov = -150.
                decimal valorMov = (txtValor.GetDecimalValue() * sinalValor);
                FinanceiroContaBancariaVO contaBancaria = txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();
                FinanceiroCentroCustoVO financeiroCentroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                decimal outrosCreditos = 0;

                // Checks run in this order: account, cost center, then a nonzero value. The first
                // failure shows a message and returns without inserting.
                if (contaBancaria == null)
                {
                    ControlUtils.ShowMessageBox("Selecione uma conta bancária.");
                    return;
                }
                else if (financeiroCentroCusto == null)
                {
                    ControlUtils.ShowMessageBox("Selecione um centro de custo.");
                    return;
                }
                else if (valorMov == decimal.Zero)
                {
                    ControlUtils.ShowMessageBox("O valor não pode ser zero.");
                    return;
                }
                if (IsDebito)
                {
                    // For a debit, valorMov is negative, so it is compared with -ValorMaximo. With
                    // ValorMaximo 100 and 150 entered, -150 < -100, so outrosCreditos = (100 -
                    // 150) * -1 = 50, which is the excess.
                    if (ValorMaximo != null && valorMov < (ValorMaximo.Value * sinal))
                    {
                        outrosCreditos = (ValorMaximo.Value * (-sinal) - (valorMov * -1)) * -1;
                    }
                }
                else
                {
                    // For a credit, a null ValorMaximo makes the lifted comparison false, so no
                    // limit applies. With ValorMaximo 100 and 120 entered, outrosCreditos = (100 -
                    // 120) * -1 = 20.
                    if (valorMov > ValorMaximo)
                    {
                        outrosCreditos = (ValorMaximo.Value - valorMov) * -1;
                    }
                }
                // The excess over the maximum is refused, for debits and credits alike.
                if (outrosCreditos > 0)
                {
                    ControlUtils.ShowMessageBox(string.Format("Valor máximo: {0}.", FormaterUtils.FormatDecimal(ValorMaximo.Value)));
                    return;
                }

                OperacaoVO operacao = null;
                // The operation is optional. With an empty key, the movement is inserted with a
                // null operation.
                if (String.IsNullOrEmpty(OperacaoPrimaryKey) == false)
                {
                    operacao = new OperacaoVO();
                    operacao = operacao.GetEntityByKeys<OperacaoVO>(OperacaoPrimaryKey);
                }

                PessoaVO pessoa = new PessoaVO();
                // Fetches the selected person, passing an expression list that names only its Id
                // column.
                pessoa = txtPessoa.GetEntity<PessoaVO>(ExpressionList.New(() => pessoa.Id));

                // The signed valorMov is the amount stored, so a debit reaches the business layer
                // as a negative value.
                ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacao = ContaBancariaBusiness.InserirMovimentacaoEspecie(
                        empresa,
                        usuario,
                        operacao,
                        pessoa,
                        contaBancaria,
                        valorMov,
                        financeiroCentroCusto,
                        txtObservacao.Text,
                        txtNumeroDocumento.Text,
                        true,
                        this.txtData.GetDateTime()
                    );

                ControlUtils.ShowMessageBox("Inclusão realizada com sucesso.");

                // The receipt is printed only after the insert returned, using the entity it
                // produced.
                if (chkImprimirRecibo.Checked)
                    ImprimirRecibo(contaBancariaMovimentacao);

                // When the page was opened from a parent button, the parent is hidden and its
                // button clicked. Otherwise the form is cleared for another entry.
                if (ParentButton != null)
                {
                    ControlUtils.Call(ControlUtils.GetHideParentControl());
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
                }
                else
                {
                    ControlUtils.LimpaTodosOsCamposNoContainer(formPanel);
                }
            }
            catch (Exception ex)
            {
                // A failure in lookup or insert is shown as an application error. If the insert
                // threw, neither the success message nor the receipt follows.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets each input's length limit from the string size declared on the matching movement
        /// column. The value box takes its size from the Credito column.
        /// </summary>
        public void SetControlsMaxLength()
        {
            ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacao = new ContaBancariaMovimentacaoEspecieVO();
            this.txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => contaBancariaMovimentacao.Credito).StringMaxSize;
            this.txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => contaBancariaMovimentacao.NumeroDocumento).StringMaxSize;
            this.txtObservacao.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => contaBancariaMovimentacao.Observacao).StringMaxSize;
        }

        public void ImprimirRecibo(ContaBancariaMovimentacaoEspecieVO reciboImpressao)
        {
            if (reciboImpressao == null)
                return;

            // Both report parameters are strings holding integer-formatted ids: the company of the
            // receipt's operation and the movement id.
            Dictionary<String, ParameterItem> reportParameterList = new Dictionary<String, ParameterItem>();
            reportParameterList.Add("cEmpresa", new ParameterItem
            {
                Type = typeof(string).ToString(),
                Value = FormaterUtils.FormatInteger(reciboImpressao.Operacao.Empresa.Id)
            });
            reportParameterList.Add("cContaBancariaMovimentacaoEspecie", new ParameterItem
            {
                Type = typeof(string).ToString(),
                Value = FormaterUtils.FormatInteger(reciboImpressao.Id)
            });
            RelatorioVO relatorio = ContaBancariaBusiness.GetMovimentacaoReciboReport();

            // Opens the receipt report in a tab of the parent window selected by TabId. TabId
            // comes from the query string and sits inside a quoted script literal, so it is
            // JavaScript-string-encoded first.
            ReportUtils.PrintReportTab(this.Page, "parent['" + HttpUtility.JavaScriptStringEncode(TabId) + "']", "Recibo - " + reciboImpressao.Id.ToString(), relatorio, reportParameterList, true);
        }
        #endregion
    }
}
