/*
 * Shows one payable installment and, when opened for editing, lets the user change some of its
 * fields and save them. On every request with a query string, Page_Load reads the tab, operation
 * and key parameters, wires the four lookup fields, and rebuilds the toolbar buttons. Only on the
 * first request does it load the installment through the FillForm subscriber and fill the form.
 * btnConfirmar_Click depends on Page_Load having already set PrimaryKey and TabPanelId on the same
 * postback. It then reloads the installment, copies the form values, lets the FillEntity
 * subscriber work on the same manager, and commits everything in one transaction.
 */
using System;
using Ext.Net;
using System.Collections.Generic;
using System.Collections.Specialized;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Enumeradores;
using Veltatec.Base.Utils;
using PelnoDex.Business.Enums;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data;
using PelnoDex.Web.Gui.Controls;
using System.Linq.Expressions;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Master.Pages;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages
{
    public partial class WMContaPagarDetalhar : WMGenericClass
    {
        /// <summary>
        /// Id of the tab that hosts this page, used to build the script that closes it after a save
        /// or a refused edit.
        /// </summary>
        public string TabPanelId { get; set; }

        public string GridPanelId { get; set; }

        /// <summary>
        /// Key of the installment, taken from the query string. It is passed to FillForm and
        /// FillEntity and used to reload the row on confirm.
        /// </summary>
        public string PrimaryKey { get; set; }

        /// <summary>
        /// Must have a subscriber: it is invoked without a null check on the first request, and its
        /// result is dereferenced right away.
        /// </summary>
        public event Func<string, DocumentoParcelaPagarVO> FillForm;

        /// <summary>
        /// Optional hook. It runs inside the open transaction before the save, so its work commits
        /// or rolls back together with the installment.
        /// </summary>
        public event Action<IEntityManager, string> FillEntity;

        /// <summary>
        /// Optional hook. It receives the loaded installment only in edit mode, and only after the
        /// open-status check passes and the editable fields are enabled.
        /// </summary>
        public event Action<DocumentoParcelaPagarVO> PrepareFormEditar;

        /// <summary>
        /// Optional hook, called right after PrepareFormEditar under the same conditions.
        /// </summary>
        public event Action EditarVisible;

        /// <summary>
        /// Parsed from the Operacao parameter. Editar decides both which fields are enabled and
        /// whether the Confirmar button exists.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipoEnum { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Runs on every request, before the query-string check, so the length limits apply
                // even when the page has no parameters.
                SetControlsMaxLength();

                // Without a query string nothing is wired, nothing is loaded and no buttons are
                // added.
                if (Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection queryStrings = Page.Request.QueryString;

                    DocumentoParcelaPagarVO documentoParcela = null;

                    TabPanelId = queryStrings["TabId"];
                    GridPanelId = queryStrings["GridId"];
                    // Enum.Parse is case-sensitive here. It throws when Operacao is missing or is
                    // not a member name, and the rethrowing catch below lets that escape.
                    OperacaoTipoEnum = (OperacaoTipoEnum)Enum.Parse(typeof(OperacaoTipoEnum), queryStrings["Operacao"]);
                    PrimaryKey = Convert.ToString(queryStrings["EntityPrimaryKey"]);

                    // The new instance is only the target of the expression given to
                    // SetDataColumn; its values are never read here.
                    PessoaVO pessoa = new PessoaVO();
                    txtPessoa.SetDataColumn(() => pessoa);
                    txtPessoa.DefaultTextControl = txtPessoaDescricao;
                    txtPessoa.ConsultaUrl = @"~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                    // Handlers are attached on every request, not only the first, so lookup clicks
                    // and special keys raised on a postback still find a handler.
                    txtPessoa.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                    txtPessoa.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                    FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                    txtCentroCusto.SetDataColumn(() => centroCusto);
                    txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                    txtCentroCusto.ConsultaUrl = @"~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                    txtCentroCusto.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                    txtCentroCusto.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                    FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
                    txtFormaPagamento.SetDataColumn(() => formaPagamento);
                    txtFormaPagamento.DefaultTextControl = txtFormaPagamentoDescricao;
                    // Adds a pre-filter on IsInativo with the value false to the payment-method
                    // lookup.
                    txtFormaPagamento.AddPreFilter(() => formaPagamento.IsInativo, false, false);
                    txtFormaPagamento.ConsultaUrl = @"~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx";
                    txtFormaPagamento.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                    txtFormaPagamento.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                    FinanceiroPortadorVO portador = new FinanceiroPortadorVO();
                    txtPortador.SetDataColumn(() => portador);
                    txtPortador.DefaultTextControl = txtPortadorDescricao;
                    txtPortador.ConsultaUrl = @"~/Cadastros/Financeiro/FrmCad_FinanceiroPortador.aspx";
                    txtPortador.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                    txtPortador.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                    if (!this.IsPostBack)
                    {
                        // First request only. The returned installment drives everything below,
                        // and on postbacks the fields keep their posted values instead.
                        documentoParcela = this.FillForm(PrimaryKey);

                        DocumentoContratoPagarVO documentoContratoPagar = new DocumentoContratoPagarVO();

                        // Fills the contract with just the five members read further down: person
                        // id and name, payment-method id and description, and installment count.
                        documentoParcela.DocumentoContratoPagar = EntityUtils.FillEntity(documentoParcela.DocumentoContratoPagar, ExpressionList.New(
                            () => documentoContratoPagar.Pessoa.Id,
                            () => documentoContratoPagar.Pessoa.NomeRazao,
                            () => documentoContratoPagar.OperacaoPagamento.FormaPagamento.Id,
                            () => documentoContratoPagar.OperacaoPagamento.FormaPagamento.Descricao,
                            () => documentoContratoPagar.QuantidadeParcelas
                        ));

                        portador = new FinanceiroPortadorVO();

                        // An installment without a portador stays null rather than being filled.
                        documentoParcela.Portador = documentoParcela.Portador == null
                            ? null
                            : EntityUtils.FillEntity(documentoParcela.Portador, ExpressionList.New(
                                () => portador.Id,
                                () => portador.Descricao
                            ));

                        // Disables every field on the page, so view mode is read-only. Edit mode
                        // then re-enables only the fields that btnConfirmar_Click saves.
                        ControlUtils.HabilitaTodosOsCamposNoContainer(this.Page, false);

                        if (OperacaoTipoEnum == OperacaoTipoEnum.Editar)
                        {
                            // Verifica se o documento está em aberto. Caso contrário, nenhuma opção de edição poderá ser oferecida ao usuário.
                            if (documentoParcela.Situacao.Id != ConvertibleUtils.ToInteger(DocumentoSituacaoEnum.Aberto))
                            {
                                // The return leaves Page_Load entirely, so neither the fields nor
                                // the toolbar buttons are filled for a non-open installment.
                                ControlUtils.ShowApplicationError("Apenas parcelas abertas podem ser alteradas.");
                                ControlUtils.Call(CadastroUtils.GetCloseTabPanelScript(Page, TabPanelId, true));
                                return;
                            }

                            // These match the values read back in btnConfirmar_Click. Person and
                            // payment method stay disabled because the save never writes them.
                            txtPortador.Disabled = false;
                            txtCentroCusto.Disabled = false;
                            txtValor.Disabled = false;
                            txtNumeroDocumento.Disabled = false;
                            txtReferencia.Disabled = false;
                            txtObservacao.Disabled = false;
                            txtDataVencimento.Disabled = false;
                            this.chkAgendada.Disabled = false;

                            if (PrepareFormEditar != null)
                            {
                                this.PrepareFormEditar(documentoParcela);
                            }

                            if (EditarVisible != null)
                            {
                                this.EditarVisible();
                            }
                        }

                        txtCodigo.Text = FormaterUtils.FormatInteger(documentoParcela.Id);
                        txtPessoa.Text = FormaterUtils.FormatInteger(documentoParcela.DocumentoContratoPagar.Pessoa.Id);
                        txtPessoaDescricao.Text = documentoParcela.DocumentoContratoPagar.Pessoa.NomeRazao;
                        txtCentroCusto.SearchEntityWithoutSearch<FinanceiroCentroCustoVO>(documentoParcela.CentroCusto);
                        txtFormaPagamento.Text = FormaterUtils.FormatInteger(documentoParcela.DocumentoContratoPagar.OperacaoPagamento.FormaPagamento.Id);
                        txtFormaPagamentoDescricao.Text = documentoParcela.DocumentoContratoPagar.OperacaoPagamento.FormaPagamento.Descricao;
                        txtPortador.SearchEntityWithoutSearch<FinanceiroPortadorVO>(documentoParcela.Portador);
                        // Installment 2 of a contract with 5 installments displays as "2 de 5".
                        txtParcelas.Text = string.Format("{0} de {1}", FormaterUtils.FormatInteger(documentoParcela.Parcela), FormaterUtils.FormatInteger(documentoParcela.DocumentoContratoPagar.QuantidadeParcelas));
                        txtNumeroDocumento.Text = documentoParcela.NumeroDocumento;
                        txtReferencia.Text = documentoParcela.Referencia;
                        txtObservacao.Text = documentoParcela.Observacoes;
                        txtValor.Text = FormaterUtils.FormatNumber(documentoParcela.ValorCapitalTotal, 2, 0, true);
                        txtValorLiquidado.Text = FormaterUtils.FormatNumber(documentoParcela.ValorLiquidado, 2, 0, true);
                        txtValorRestante.Text = FormaterUtils.FormatNumber(documentoParcela.ValorRestante, 2, 0, true);
                        txtDataEmissao.Text = FormaterUtils.FormatDate(documentoParcela.DataEmissao);
                        txtDataVencimento.Text = FormaterUtils.FormatDate(documentoParcela.DataVencimento);
                        txtDataPagamento.Text = FormaterUtils.FormatDate(documentoParcela.DataPagamento);
                        lblSituacao.Text = documentoParcela.Situacao.Descricao;
                        chkAgendada.Checked = documentoParcela.IsAgendada;

                        // Turns the label green only when the stored description equals the
                        // upper-cased text for Aberto. Any other description, including one with
                        // different casing, turns it red.
                        if (documentoParcela.Situacao.Descricao.Equals(FormaterUtils.FormatString(DocumentoSituacaoEnum.Aberto).ToUpper()))
                        {
                            lblSituacao.RemoveClass("css-class-TextRed15px");
                            lblSituacao.AddClass("css-class-TextGreen15px ");
                        }
                        else
                        {
                            lblSituacao.RemoveClass("css-class-TextGreen15px");
                            lblSituacao.AddClass("css-class-TextRed15px");
                        }
                    }

                    // Habilitando botão de confirmação.
                    if (OperacaoTipoEnum == OperacaoTipoEnum.Editar)
                    {
                        // Created on every request in edit mode, outside the IsPostBack block,
                        // with a fixed ID. Without that, the click on a postback would not reach
                        // btnConfirmar_Click.
                        PButton btnConfirmar = new PButton();
                        
                        btnConfirmar.ID = "btnConfirmar";
                        btnConfirmar.Text = "Confirmar";
                        btnConfirmar.IconCls = "css-class-btnConfirmar";
                        btnConfirmar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.btnConfirmar_Click);

                        toolbarDetalhar.Items.Add(btnConfirmar);
                    }

                    // Botão de voltar está sempre visível.
                    PButton btnVoltar = new PButton();

                    // Volta closes through a client-side listener that destroys the parent
                    // control, with no server round trip.
                    btnVoltar.ID = "btnVoltar";
                    btnVoltar.Text = "Voltar";
                    btnVoltar.IconCls = "css-class-btnVoltar";
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl(string.Empty);

                    toolbarDetalhar.Items.Add(btnVoltar);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Any failure, whether validation, load or save, ends in the outer catch as an error
        /// message, and the tab stays open.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                FinanceiroCentroCustoVO centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                FinanceiroPortadorVO portador = this.txtPortador.GetEntity<FinanceiroPortadorVO>();

                string numeroDocumento = this.txtNumeroDocumento.Text;

                // The cost center is required; the portador is not checked and is written as it
                // comes back from the lookup.
                if (centroCusto == null)
                {
                    // Thrown before any manager exists, so nothing needs rolling back.
                    throw new Exception("Centro de custo não pode ser vazio.");
                }

                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();

                        // The same list names the columns that are loaded and the columns that are
                        // saved. Adding a member here makes it both read and written.
                        List<Expression<Func<object>>> columns = ExpressionList.NewList(
                            () => documentoParcela.Id,
                            () => documentoParcela.CentroCusto,
                            () => documentoParcela.Portador,
                            () => documentoParcela.DataVencimento,
                            () => documentoParcela.ValorCapitalTotal,
                            () => documentoParcela.ValorRestante,
                            () => documentoParcela.NumeroDocumento,
                            () => documentoParcela.Referencia,
                            () => documentoParcela.Observacoes,
                            () => documentoParcela.IsAgendada
                        );

                        // Reloads the installment by PrimaryKey with only the listed columns, so
                        // the save starts from the stored row rather than a blank entity.
                        documentoParcela = EntityUtils.GetEntityByCriteria(documentoParcela, columns, DetachedCriteria.NewFromKeys(documentoParcela, this.PrimaryKey));

                        documentoParcela.Portador = portador;
                        documentoParcela.CentroCusto = centroCusto;
                        documentoParcela.ValorCapitalTotal = this.txtValor.GetDecimalValue();
                        // Remaining value is reset to the new total: entering 150.00 sets both
                        // ValorCapitalTotal and ValorRestante to 150.00, whatever ValorRestante
                        // held before.
                        documentoParcela.ValorRestante = this.txtValor.GetDecimalValue();
                        documentoParcela.NumeroDocumento = numeroDocumento;
                        documentoParcela.Referencia = txtReferencia.Text;
                        documentoParcela.Observacoes = txtObservacao.Text;
                        documentoParcela.DataVencimento = ConvertibleUtils.ToDateTime(txtDataVencimento.Text);
                        documentoParcela.IsAgendada = this.chkAgendada.Checked;
                        documentoParcela.UsuarioAlteracao = PageUtils.GetUsuarioLogado(Page);
                        documentoParcela.DataHoraAlteracao = DateTime.Now;

                        if (FillEntity != null)
                        {
                            // The subscriber gets the manager and key, not this entity, so it
                            // loads and saves its own data within the same transaction.
                            this.FillEntity(manager, PrimaryKey);
                        }

                        // The audit columns are appended only after the load because they were
                        // never read, but they must be written.
                        columns.Add(() => documentoParcela.UsuarioAlteracao);
                        columns.Add(() => documentoParcela.DataHoraAlteracao);

                        // Passes exactly the loaded columns plus the two audit columns to Save.
                        manager.Save(documentoParcela, columns.ToArray());
                        manager.CommitTransaction();

                        ControlUtils.ShowMessageBox("Edição realizada com sucesso.");
                        ControlUtils.Call(CadastroUtils.GetCloseTabPanelScript(Page, TabPanelId, true));
                    }
                    catch (Exception)
                    {
                        // Rolls back, including any FillEntity work, then rethrows so the outer
                        // catch shows the message.
                        manager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Limits come from StringMaxSize on the mapped column attributes, so text-box lengths
        /// follow the entity mapping instead of fixed numbers.
        /// </summary>
        public void SetControlsMaxLength()
        {
            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();

            txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.NumeroDocumento).StringMaxSize;
            txtObservacao.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.Observacoes).StringMaxSize;
            txtParcelas.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.Parcela).StringMaxSize;
            txtReferencia.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.Referencia).StringMaxSize;
            txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.ValorCapitalTotal).StringMaxSize;
            txtValorLiquidado.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.ValorLiquidado).StringMaxSize;
            txtValorRestante.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.ValorRestante).StringMaxSize;
        }

        public new WMGenericBase Master
        {
            // The cast throws InvalidCastException when the page's master is not a WMGenericBase.
            get { return (WMGenericBase)base.Master; }
        }
    }
}
