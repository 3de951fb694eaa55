/*
 * Pays the installments of a payment document out of a supplier's credit balance. Page_Load reads
 * the encrypted query-string values and sets up the cost-centre search field. On the first load it
 * also proposes a cost centre, taking the company preference or else the first installment's own,
 * and shows the person's current credit balance. btnConfirmar_Click checks the person, cost centre
 * and amount against the remaining value and the current balance. It then builds an observation
 * from the first installment and, in a transaction, saves a negative credit movement together with
 * a cash payment operation. Afterwards it either returns control to a parent button or clears the
 * form.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento;
using PelnoDex.Business.Operacoes.Financeiro.CreditoFornecedor;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar {
    public partial class FrmPagamentoCredito : WPGenerica {
        #region Properties

        /// <summary>
        /// Decrypted "Operacao" key, set on every request that has a query string; both Page_Load
        /// and btnConfirmar_Click reload the payment document from it.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }

        public string PessoaPrimaryKey { get; set; }

        /// <summary>
        /// Upper limit for one payment, decrypted from the query string; null means no limit is
        /// checked.
        /// </summary>
        public decimal? ValorMaximo { get; set; }

        public decimal? ValorPrePreenchido { get; set; }

        public string ParentButton { get; set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// Logged-in user and company, read on every Page_Load so the click handler, which runs on
        /// a postback, has them.
        /// </summary>
        private UsuarioVO usuario;
        private EmpresaVO empresa;

        #endregion

        #region Triggers e Events

        /// <summary>
        /// When the request has no query string, the keys stay null and PageId keeps its inherited
        /// value before the page title lookup.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e) {
            try {
                base.Page_Load(sender, e);
                SetControlsMaxLength();

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                // Binds the search field to the cost-centre entity, fills the description box on
                // selection and opens the cost-centre register page for lookups via trigger click
                // or special key.
                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                this.txtObservacao.MaxLength = 300;
                if (Page.Request.QueryString.Count > 0) {
                    NameValueCollection queryString = Page.Request.QueryString;
                    PageId = Convert.ToInt32(queryString[QUERY_STRING_PAGE_ID]);
                    OperacaoPrimaryKey = EncryptUtils.Decrypt(queryString["Operacao"]);
                    if (queryString["ValorMaximo"] != null) {
                        ValorMaximo = queryString["ValorMaximo"].Decrypt().ToDecimalPTBR();
                    }
                    if (queryString["ValorPrePreenchido"] != null) {
                        ValorPrePreenchido = queryString["ValorPrePreenchido"].Decrypt().ToDecimalPTBR();
                        // The prefilled value is written only on the first load, so a postback
                        // keeps whatever amount the user typed.
                        if (!IsPostBack) {
                            this.txtValor.SetTextValue(this.ValorPrePreenchido);
                        }
                    }
                    PessoaPrimaryKey = EncryptUtils.Decrypt(queryString["Pessoa"]);
                    if (queryString["ParentButton"] != null) {
                        ParentButton = EncryptUtils.Decrypt(queryString["ParentButton"]);
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl(string.Empty);
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    } else {
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                    }
                }

                this.empresa = PageUtils.GetEmpresaLogada(Page);
                this.usuario = PageUtils.GetUsuarioLogado(Page);

                PageVO pagina = Repository.PaginasById[PageId];
                this.formPanel.Title = pagina.TituloPage;

                if (!IsPostBack) {
                    DocumentoPagamentoVO pagamento = new DocumentoPagamentoVO();
                    pagamento = EntityUtils.GetEntityByKeys<DocumentoPagamentoVO>(
                        pagamento
                        ,this.OperacaoPrimaryKey);

                    // Installments are read inside a transaction with each installment's cost
                    // centre loaded, so the fallback below can read it.
                    IList<DocumentoPagamentoParcelaVO> pagamentos;
                    using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                        try {
                            em.BeginTransaction();
                            DocumentoPagamentoParcelaVO pagamentoAgregator = new DocumentoPagamentoParcelaVO();
                            pagamentos = ContasPagarPagamentoBusiness.GetPagamentoParcelas(
                                em, 
                                pagamento, 
                                ExpressionList.New(
                                    () => pagamentoAgregator.DocumentoParcelaPagar.CentroCusto)
                                    );
                            em.CommitTransaction();
                        } catch {
                            em.RollbackTransaction();
                            throw;
                        }
                    }

                    // The company's payment cost-centre preference wins; only when it is null does
                    // the field take the cost centre of the first installment.
                    FinanceiroCentroCustoVO centroCustoPagamentos = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoPagamentoDocumento(this.empresa);
                    this.txtCentroCusto.SearchEntity(centroCustoPagamentos);
                    if (centroCustoPagamentos == null) {
                        DocumentoPagamentoParcelaVO pagamentoParcela = pagamentos[0];
                        if(pagamentoParcela != null) {
                            this.txtCentroCusto.SearchEntity(pagamentoParcela.DocumentoParcelaPagar.CentroCusto);
                        }
                    }

                    // The balance is formatted in pt-BR culture with two decimals, so 1234.5 is
                    // shown with a comma before the cents.
                    decimal saldo = CreditoFornecedorBusiness.GetSaldo(null, pagamento.Pessoa);
                    this.lblSaldo.Text = FormaterUtils.FormatDecimal(saldo, CultureUtils.PT_BR, 2, true);
                }
            } catch (Exception ex) {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void btnConfirmar_Click(object sender, DirectEventArgs e) {
            try {
                decimal valor = this.txtValor.GetDecimalValue();
                decimal valor2 = this.txtValor.GetDecimalValue();
                FinanceiroCentroCustoVO centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();

                PessoaVO pessoa = new PessoaVO();
                pessoa = EntityUtils.GetEntityByCriteria<PessoaVO>(
                        pessoa,
                        ExpressionList.New(() => pessoa.Id),
                        DetachedCriteria.NewFromKeys<PessoaVO>(pessoa, PessoaPrimaryKey));
                // The person is loaded by the decrypted "Pessoa" key with only its Id; a missing
                // record stops the payment with a message.
                if (pessoa == null) {
                    ControlUtils.ShowMessageBox("Pessoa não válida.");
                    return;
                }
                if (centroCusto == null) {
                    ControlUtils.ShowMessageBox("Selecione um centro de custo.");
                    return;
                }
                // Zero and negative amounts are rejected here.
                if (valor2 <= 0) {
                    ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
                    return;
                }

                decimal adicionar = valor2;
                // With ValorMaximo null, the lifted comparison is false and any amount passes;
                // with ValorMaximo 100, an amount of 120 is rejected.
                if (adicionar > ValorMaximo) {
                    ControlUtils.ShowMessageBox("O valor não pode ser maior que o valor restante.");
                    return;
                }

                // The balance is read again at click time rather than reused from the label, so
                // the amount is checked against the current credit.
                decimal saldo = CreditoFornecedorBusiness.GetSaldo(
                    null, 
                    pessoa);

                if (valor2 > saldo) {
                    ControlUtils.ShowMessageBox("Crédito insuficiente para este valor.");
                    return;
                }

                DocumentoPagamentoVO pagamento = new DocumentoPagamentoVO();
                pagamento = EntityUtils.GetEntityByKeys<DocumentoPagamentoVO>(
                    pagamento, 
                    this.OperacaoPrimaryKey);

                // Reads the installments with the document number and the creditor's name loaded;
                // First() below throws when the list is empty, and the outer catch shows that
                // message.
                IList<DocumentoPagamentoParcelaVO> pagamentos;
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                    try {
                        em.BeginTransaction();
                        DocumentoPagamentoParcelaVO pagamentoOperacaoParcela = new DocumentoPagamentoParcelaVO();
                        pagamentos = ContasPagarPagamentoBusiness.GetPagamentoParcelas(
                            em,
                            pagamento,
                            ExpressionList.New(
                                () => pagamentoOperacaoParcela.DocumentoParcelaPagar.NumeroDocumento,
                                () => pagamentoOperacaoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.NomeRazao)
                                );
                        em.CommitTransaction();
                    } catch {
                        em.RollbackTransaction();
                        throw;
                    }
                }
                DocumentoPagamentoParcelaVO documentoPagamentoParcela = pagamentos.First();
                string observacao = this.txtObservacao.Text;
                string numeroDocumento = documentoPagamentoParcela.DocumentoParcelaPagar.NumeroDocumento;

                // The observation is prefixed with the document number and creditor name: number
                // 123 and typed text "obs" give "Pag. Doc.: 123 - <name> obs", or "Pag. Boleto:
                // ..." for boleto documents.
                if(documentoPagamentoParcela.DocumentoParcelaPagar.Tipo == DocumentoTipoEnum.Boleto) {
                    observacao = string.Format("Pag. Boleto: {0} - {1} ", documentoPagamentoParcela.DocumentoParcelaPagar.NumeroDocumento, documentoPagamentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.NomeRazao) + observacao;
                } else {
                    observacao = string.Format("Pag. Doc.: {0} - {1} ", documentoPagamentoParcela.DocumentoParcelaPagar.NumeroDocumento, documentoPagamentoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.NomeRazao) + observacao;
                }

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                    try {
                        em.BeginTransaction();


                        // Returning here leaves the using block without a commit, so nothing from
                        // this transaction is saved.
                        if (ValorMaximo != null && valor > ValorMaximo) {
                            ControlUtils.ShowMessageBox("Valor máximo do pagamento: " + FormaterUtils.FormatDecimal(valor) + ".");
                            return;
                        }

                        // The amount is negated so the movement lowers the credit: paying 50
                        // records -50 for the person, dated with the payment's date.
                        CreditoFornecedorMovimentacaoVO movimentacao = CreditoFornecedorBusiness.InserirMovimentacaoEspecie(
                            em,
                            this.empresa,
                            this.usuario,
                            pagamento.Operacao,
                            pessoa,
                            (valor2 * -1),                            
                            centroCusto,
                            observacao,
                            numeroDocumento,
                            false,
                            pagamento.DataPagamento                            
                            );

                        // Builds a cash payment operation for the same Operacao with the positive
                        // amount, typed as Pagamento and CreditoFornecedor, and attaches it to the
                        // movement.
                        movimentacao.OperacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamentoAVista(
                                pagamento.Operacao,
                                valor2,
                                TipoOperacaoFinanceiraEnum.Pagamento,
                                TipoOperacaoFinanceiraEnum.CreditoFornecedor
                                );

                        // The payment operation is saved before the movement that references it,
                        // and both go in the same commit or roll back together.
                        em.Save(movimentacao.OperacaoPagamento);
                        em.Save(movimentacao);

                        em.CommitTransaction();
                    } catch {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // With a parent button, the parent control is hidden and that button is clicked;
                // otherwise every field in formPanel is cleared for a new entry.
                if (ParentButton != null) {
                    ControlUtils.Call(ControlUtils.GetHideParentControl(""));
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
                } else {
                    ControlUtils.LimpaTodosOsCamposNoContainer(formPanel);
                }
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Limits the value and document-number inputs to the string sizes declared on the credit
        /// movement's Credito and NumeroDocumento column attributes.
        /// </summary>
        public void SetControlsMaxLength() {
            CreditoFornecedorMovimentacaoVO movimentacao = new CreditoFornecedorMovimentacaoVO();

            txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
            txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.NumeroDocumento).StringMaxSize;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the master page as WMGenericBase; the cast throws if the page uses another
        /// master type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }

        #endregion
    }
}
