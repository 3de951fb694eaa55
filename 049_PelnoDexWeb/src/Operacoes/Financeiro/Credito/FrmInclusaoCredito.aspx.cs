/*
 * Records one credit or debit movement for a client on an Ext.Net page. Page_Load sets up the
 * client and cost-centre search fields, then reads the query string for the debit flag, the page
 * id, an encrypted operation key, an optional maximum value and parent button, and a person id.
 * That person id prefills the client on first load. btnConfirmar_Click validates the form, signs
 * the amount by the debit flag and inserts the movement through CreditoBusiness. It then reloads
 * the movement to get its company id and opens a receipt report in a tab. Finally it either hands
 * control back to the parent button or clears the form for another entry.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace PelnoDex.Web.Operacoes.Financeiro.Credito
{
    public partial class FrmInclusaoCredito : WPGenerica
    {
        #region Propriedades

        /// <summary>
        /// Decrypted from the Operacao query value; when null or empty, the movement is inserted
        /// with no operation attached.
        /// </summary>
        protected string OperacaoPrimaryKey
        {
            get;
            set;
        }

        /// <summary>
        /// Decrypted and converted from the optional ValorMaximo query value; stays null when that
        /// value is absent.
        /// </summary>
        protected decimal? ValorMaximo
        {
            get;
            set;
        }

        protected string ParentButton
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the sign of the stored amount: 50 typed as a debit stays 50, and as a credit
        /// becomes -50.
        /// </summary>
        protected bool IsDebito
        {
            get;
            set;
        }

        /// <summary>
        /// Null when PessoaId is missing or not a number; otherwise drives the client prefill on
        /// first load and after each reset.
        /// </summary>
        protected double? PessoaId
        {
            get;
            set;
        }

        /// <summary>
        /// Casts the base master page, so reading it throws if the page runs under a master of
        /// another type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        #endregion

        /// <summary>
        /// Filled in Page_Load on each request and passed to the business calls in the click
        /// handler.
        /// </summary>
        private UsuarioVO usuario;
        private EmpresaVO empresa;

        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                ClienteVO cliente = new ClienteVO();
                txtCliente.SetDataColumn(() => cliente);
                txtCliente.DefaultTextControl = txtClienteDescricao;
                txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                // Adds a pre-filter on Inativo with the value false to the client search.
                txtCliente.AddPreFilter(() => cliente.Inativo, false, false);
                txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtObservacao.NextComponentFocus = btnConfirmar;

                // Without a query string, IsDebito stays false, so the title reads CRÉDITO and
                // PageId keeps its current value.
                if (Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection queryString = Page.Request.QueryString;

                    // Convert.ToBoolean returns false for a missing value; any text other than
                    // true or false throws, and the catch below shows it.
                    IsDebito = Convert.ToBoolean(queryString["IsDebito"]);
                    PageId = Convert.ToInt32(queryString[QUERY_STRING_PAGE_ID]);
                    OperacaoPrimaryKey = EncryptUtils.Decrypt(queryString["Operacao"]);

                    if (queryString["ValorMaximo"] != null)
                    {
                        ValorMaximo = ConvertibleUtils.ToDecimal(EncryptUtils.Decrypt(queryString["ValorMaximo"]));
                    }

                    // With a parent button, Voltar hides the parent and clicks that button;
                    // without one, it destroys the parent control.
                    if (queryString["ParentButton"] != null)
                    {
                        ParentButton = EncryptUtils.Decrypt(queryString["ParentButton"]);
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    }
                    else
                    {
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    }

                    double pessoaId;
                    // Convert.ToString turns a missing value into an empty string, TryParse fails,
                    // and PessoaId stays null.
                    if(double.TryParse(Convert.ToString(queryString["PessoaId"]), out pessoaId))
                    {
                        PessoaId = pessoaId;
                    }

                    // Limited to the first load so a client picked by the user is not overwritten
                    // on postback.
                    if (!IsPostBack && PessoaId.HasValue)
                    {
                        FillTxtPessoa();
                    }
                }

                this.empresa = PageUtils.GetEmpresaLogada(Page);
                this.usuario = PageUtils.GetUsuarioLogado(Page);

                PageVO paginaById = Repository.PaginasById[PageId];

                formPanel.Title = paginaById.TituloPage;
                if (IsDebito)
                    formPanel.Title += " DÉBITO";
                else
                    formPanel.Title += " CRÉDITO";

            }
            catch (Exception ex)
            {
                // Any setup failure is shown as an application error instead of breaking the page.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                int multiply = IsDebito ? 1 : -1;

                // Entering 100 with IsDebito false gives -100; a blank or zero entry is caught by
                // the zero check below.
                var valor = txtValor.GetDecimalValue() * multiply;

                ClienteVO cliente = new ClienteVO();
                // Asks for Pessoa.Id with the client so the person can be compared with the
                // default consumer below.
                cliente = txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => cliente.Pessoa.Id));

                if (cliente == null)
                {
                    ControlUtils.ShowMessageBox("Cliente inválido.");
                    return;
                }

                PessoaVO pessoa = cliente.Pessoa;
                if (pessoa == null)
                {
                    ControlUtils.ShowMessageBox("Cliente inválido.");
                    return;
                }

                FinanceiroCentroCustoVO centroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                if (centroCusto == null)
                {
                    ControlUtils.ShowMessageBox("Selecione um centro de custo.");
                    return;
                }

                if (valor == 0)
                {
                    ControlUtils.ShowMessageBox("O valor não pode ser zero.");
                    return;
                }

                ClienteVW consumidor = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(this.empresa);

                // This is thrown rather than returned, so it reaches the catch and appears as an
                // application error, not a message box.
                if (consumidor != null && pessoa.Id == consumidor.Pessoa.Id)
                    throw new Exception("Não é permitido incluir crédito para o cliente consumidor padrão.");

                OperacaoVO operacao = null;
                if (!string.IsNullOrEmpty(OperacaoPrimaryKey))
                {
                    operacao = new OperacaoVO();
                    // Loads the operation from its decrypted key; the business call receives null
                    // when no key was given.
                    operacao = EntityUtils.GetEntityByKeys(operacao, OperacaoPrimaryKey);
                }

                CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();
                CreditoMovimentacaoVO movimentacaoInserida = CreditoBusiness.InserirMovimentacao(this.empresa, this.usuario, operacao, pessoa, valor, centroCusto, txtObservacao.Text, txtNumeroDocumento.Text, true, txtData.GetDateTime());
                // Reloads the inserted row by primary key with Empresa.Id so the report parameters
                // below have the company id.
                movimentacao = EntityUtils.FillEntity(movimentacao, movimentacaoInserida.PrimaryKey, ExpressionList.New(() => movimentacao.Empresa.Id));

                ControlUtils.ShowNotification("Inclusão realizada com sucesso.", Icon.Tick);

                // Takes the receipt layout from the report registered under this fixed id.
                RelatorioVO relatorio = Repository.RelatoriosById[214];
                // Both report parameters are sent as strings holding the formatted integer ids.
                Dictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>
                {
                    { "cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(movimentacao.Empresa.Id) } },
                    { "cCreditoMovimentacao", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(movimentacao.Id) } }
                };
                ReportUtils.PrintReportTab(Page, "CreditoMov", "Comprovante de Movimentação de Credito - " + FormaterUtils.FormatInteger(movimentacao.Id), relatorio, parameters);

                // When opened from a parent button, hands control back to that parent, as Voltar
                // does; otherwise resets the form for another entry.
                if (ParentButton != null)
                {
                    ControlUtils.Call(ControlUtils.GetHideParentControl());
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
                }
                else
                {
                    // Clearing empties the client field too, so it is refilled below when a person
                    // id was given.
                    ControlUtils.LimpaTodosOsCamposNoContainer(formPanel);

                    if (PessoaId != null)
                    {
                        FillTxtPessoa();

                        txtCliente.SelectText();
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Takes each field's maximum length from the column attribute of the matching
        /// CreditoMovimentacaoVO property.
        /// </summary>
        public void SetControlsMaxLength()
        {
            CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();

            txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
            txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.NumeroDocumento).StringMaxSize;
        }

        private void FillTxtPessoa()
        {
            ClienteVO cliente = new ClienteVO();

            // Loads the client whose person id equals PessoaId, with its default text columns;
            // when none matches, the field stays empty.
            cliente = EntityUtils.GetEntityByCriteria(cliente, cliente.DefaultTextExpressions, DetachedCriteria.New(() => cliente.Pessoa.Id == PessoaId));
            if (cliente == null)
                return;

            // Puts the found client into the search field, which also fills its description box.
            txtCliente.SearchEntity(cliente);
        }

        #endregion
    }
}
