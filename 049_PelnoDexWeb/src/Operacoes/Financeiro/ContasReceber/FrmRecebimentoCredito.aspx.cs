/*
 * Records a customer receipt paid from that customer's credit balance and links it to an existing
 * receipt document. On every request, Page_Load decrypts the document key, customer key, limits
 * and parent-button id from the query string into properties, and btnConfirmar_Click depends on
 * those values. On the first load it also picks a default cost center and shows the current credit
 * balance. On confirmation the handler checks the input, builds the observation text from the
 * first installment, then inserts a credit movement and a cash receipt operation in one
 * transaction. Afterwards it either returns control to the parent window or clears the form.
 */
namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
    using Veltatec.Base.Utils;
    using Veltatec.Data;
    using Veltatec.Data.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Ext.Net;
    using PelnoDex.Business.Operacoes.Financeiro.Credito;
    using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
    using PelnoDex.Business.Operacoes.Generic;
    using PelnoDex.Business.Preferencias.Empresa.Financeiro;
    using PelnoDex.Core;
    using PelnoDex.Domain.Entities.Cadastro.Cliente;
    using PelnoDex.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
    using PelnoDex.Domain.Entities.Sistema;
    using PelnoDex.Domain.Enums.Financeiro;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Veltatec.Data.Framework.Manager;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// Classe responsável pela manipulação do controle de recebimento por utilização de crédito
    /// </summary>
    public partial class FrmRecebimentoCredito : WPGenerica
    {
        /// <summary>
        /// Filled from the logged-in session on every Page_Load and passed to
        /// CreditoBusiness.InserirMovimentacao when the movement is created.
        /// </summary>
        private UsuarioVO usuario;
        private EmpresaVO empresa;

        /// <summary>
        /// Decrypted key of the receipt document, which is reloaded by both handlers; it stays null
        /// when the page is opened without a query string.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }
        public string ClientePrimaryKey { get; set; }
        /// <summary>
        /// Upper limit for the amount. When it is null, the lifted comparison "valor &gt;
        /// ValorMaximo" is false, so no limit applies.
        /// </summary>
        public decimal? ValorMaximo { get; set; }
        /// <summary>
        /// Used only to prefill txtValor on the first load.
        /// </summary>
        public decimal? ValorPrePreenchido { get; set; }
        /// <summary>
        /// When set, closing or finishing hides the parent control and clicks this button in it,
        /// instead of destroying the parent control.
        /// </summary>
        public string ParentButton { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                // Binds the search field to the cost center entity, so GetEntity in the confirm
                // handler returns a FinanceiroCentroCustoVO.
                this.txtCentroCusto.SetDataColumn(() => centroCusto);
                this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                // Clicking the trigger or pressing a special key opens the lookup page given in
                // ConsultaUrl.
                this.txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                this.txtObservacao.MaxLength = 300;

                // The parameters are read on postbacks too, because the properties are not kept
                // between requests and the confirm handler needs them.
                if (Page.Request.QueryString.Count > 0)
                {
                    System.Collections.Specialized.NameValueCollection queryString = Page.Request.QueryString;

                    // Convert.ToInt32 turns a missing value (null) into 0.
                    this.PageId = Convert.ToInt32(queryString[QUERY_STRING_PAGE_ID]);

                    this.OperacaoPrimaryKey = EncryptUtils.Decrypt(queryString["Operacao"]);
                    // Each optional parameter arrives encrypted and is decrypted before it is
                    // converted to a decimal.
                    if (queryString["ValorMaximo"] != null)
                        this.ValorMaximo = ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(queryString["ValorMaximo"]));

                    if (queryString["ValorPrePreenchido"] != null)
                    {
                        this.ValorPrePreenchido = ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(queryString["ValorPrePreenchido"]));

                        // The prefill happens only on the first load, so an amount the user edited
                        // is not overwritten on a postback.
                        if (!IsPostBack)
                        {
                            this.txtValor.SetTextValue(this.ValorPrePreenchido);
                        }
                    }


                    this.ClientePrimaryKey = EncryptUtils.Decrypt(queryString["Cliente"]);

                    if (queryString["ParentButton"] != null)
                    {
                        this.ParentButton = EncryptUtils.Decrypt(queryString["ParentButton"]);
                        // These append client-side script to the back button: hide the parent,
                        // then click the named parent button. Otherwise the parent control is
                        // destroyed.
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(this.ParentButton);
                    }
                    else
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                }

                this.empresa = PageUtils.GetEmpresaLogada(this.Page);
                this.usuario = PageUtils.GetUsuarioLogado(this.Page);
                PageVO page = Core.Repository.PaginasById[this.PageId];

                this.formPanel.Title = page.TituloPage;

                // Defaults are set once, so that later postbacks keep what the user chose.
                if (!IsPostBack)
                {
                    DocumentoRecebimentoVO documentoRecebimento = new DocumentoRecebimentoVO();
                    documentoRecebimento = documentoRecebimento.GetEntityByKeys<DocumentoRecebimentoVO>(this.OperacaoPrimaryKey);

                    IList<DocumentoRecebimentoParcelaVO> recebimentoParcelas;
                    // The installments are read in their own short transaction, eager-loading the
                    // cost center of each installment's receivable so the fallback below can use
                    // it.
                    using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            em.BeginTransaction();

                            DocumentoRecebimentoParcelaVO recebimentoOperacaoParcela = new DocumentoRecebimentoParcelaVO();                            
                            recebimentoParcelas = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(em, documentoRecebimento,
                                ExpressionList.New(() => recebimentoOperacaoParcela.DocumentoParcelaReceber.CentroCusto));

                            em.CommitTransaction();
                        }
                        catch
                        {
                            em.RollbackTransaction();
                            throw;
                        }
                    }

                    // The company's financial preference comes first. SearchEntity runs even when
                    // that preference is null, and then the first installment's cost center is
                    // used instead.
                    FinanceiroCentroCustoVO centroCustoReceberCredito = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoCredito(this.empresa);
                    this.txtCentroCusto.SearchEntity(centroCustoReceberCredito);
                    if (centroCustoReceberCredito == null)
                    {
                        // Indexing assumes at least one installment. An empty list throws here,
                        // and the outer catch shows the error.
                        DocumentoRecebimentoParcelaVO recebimentoOperacaoParcela = recebimentoParcelas[0];
                        if (recebimentoOperacaoParcela != null)
                            this.txtCentroCusto.SearchEntity(recebimentoOperacaoParcela.DocumentoParcelaReceber.CentroCusto);
                    }


                    // The balance is only shown here. The confirm handler computes it again before
                    // it writes anything.
                    decimal saldo = CreditoBusiness.GetSaldo(null, pessoa: documentoRecebimento.Cliente.Pessoa);
                    this.lblSaldo.Text = FormaterUtils.FormatDecimal(saldo);
                 
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading is reported in the page rather than propagated.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }               

        /// <summary>
        /// Confirma a operação
        /// </summary>
        protected void btnConfirmar_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                // The checks run in this order: customer, cost center, amount above zero, maximum,
                // credit balance. The first one that fails shows a message and stops.
                decimal valor = this.txtValor.GetDecimalValue();
                FinanceiroCentroCustoVO centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();

                ClienteVO cliente = new ClienteVO();
                // The customer is loaded by its decrypted key, fetching only the person id, which
                // is needed for the balance query and the movement.
                cliente = cliente.GetEntityByCriteria(ExpressionList.New(() => cliente.Pessoa.Id), DetachedCriteria.NewFromKeys(cliente, ClientePrimaryKey));

                if (cliente == null)
                {
                    ControlUtils.ShowMessageBox("Cliente não válido.");
                    return;
                }
                else if (centroCusto == null)
                {
                    ControlUtils.ShowMessageBox("Selecione um centro de custo.");
                    return;
                }
                else if (valor <= 0)
                {
                    ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
                    return;
                }

                // Example: ValorMaximo 150 and an amount of 200 are rejected; with no ValorMaximo,
                // any positive amount passes this check.
                if (valor > this.ValorMaximo)
                {
                    ControlUtils.ShowMessageBox("O valor não pode ser maior que o valor restante.");
                    return;
                }

                // The balance is read fresh, so credit used since the page loaded counts. Example:
                // balance 100 and amount 120 are rejected.
                decimal saldo = CreditoBusiness.GetSaldo(null, pessoa: cliente.Pessoa);
                if (valor > saldo)
                { 
                    ControlUtils.ShowMessageBox("Crédito insuficiente para este valor.");
                    return;
                }

                DocumentoRecebimentoVO documentoRecebimento = new DocumentoRecebimentoVO();
                documentoRecebimento = documentoRecebimento.GetEntityByKeys<DocumentoRecebimentoVO>(OperacaoPrimaryKey);

                // Recupera as parcelas da operação; a primeira fornece o número do documento
                IList<DocumentoRecebimentoParcelaVO> operacaoParcelas;
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        DocumentoRecebimentoParcelaVO recebimentoOperacaoParcela = new DocumentoRecebimentoParcelaVO();
                        // The document number and the customer's name are eager-loaded because the
                        // observation prefix below uses them.
                        operacaoParcelas = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(em, documentoRecebimento,
                            ExpressionList.New(() => recebimentoOperacaoParcela.DocumentoParcelaReceber.NumeroDocumento,
                                               () => recebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao
                            ));

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
                
            

                string observacoes = this.txtObservacao.Text;
                string numeroDocumento;

                // First() throws on an empty list, and the outer catch reports it as a message.
                DocumentoRecebimentoParcelaVO operacaoParcela = operacaoParcelas.First();

                numeroDocumento = operacaoParcela.DocumentoParcelaReceber.NumeroDocumento;

                // The prefix depends on the document type. Example: a Boleto numbered 123 for
                // "Name", with the user's text "x", becomes "Rec. Boleto: 123 - Name x". Any other
                // type uses "Rec. Doc.:".
                if (operacaoParcela.DocumentoParcelaReceber.Tipo == DocumentoTipoEnum.Boleto)
                {
                    observacoes = string.Format("Rec. Boleto: {0} - {1} ", operacaoParcela.DocumentoParcelaReceber.NumeroDocumento,
                                                                           operacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao) + observacoes;
                }
                else
                {
                    observacoes = string.Format("Rec. Doc.: {0} - {1} ", operacaoParcela.DocumentoParcelaReceber.NumeroDocumento,
                                                                           operacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao) + observacoes;
                }


                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // Valida se o valor foi alterado após o carregamento da tela
                        if(ValorMaximo != null && valor > ValorMaximo)
                        {
                            ControlUtils.ShowMessageBox($"Valor máximo do recebimento: {FormaterUtils.FormatDecimal(valor)}.");
                            return;
                        }


                        // The movement is built with the receipt document's operation, the
                        // customer's person, the cost center, the prefixed observations and the
                        // first installment's document number.
                        CreditoMovimentacaoVO creditoMovimentacao = CreditoBusiness.InserirMovimentacao(em, this.empresa, this.usuario,
                           documentoRecebimento.Operacao, cliente.Pessoa, valor, centroCusto, observacoes, numeroDocumento);


                        // A cash receipt operation of type Recebimento/Credito for the same amount
                        // is attached to the movement. It is saved first, so the movement that
                        // points to it is saved after it.
                        creditoMovimentacao.OperacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimentoAVista(documentoRecebimento.Operacao, valor,
                              TipoOperacaoFinanceiraEnum.Recebimento, TipoOperacaoFinanceiraEnum.Credito);
                        // Salva a operacao de recebimento
                        em.Save(creditoMovimentacao.OperacaoRecebimento);

                        // Salva a movimentação de crédito
                        em.Save(creditoMovimentacao);

                        // Both records are committed together. Any exception rolls both back and
                        // reaches the outer catch.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Limpa o form
                if (this.ParentButton != null)
                {
                    // Runs the same scripts the back button uses, so the parent takes over after a
                    // successful receipt.
                    ControlUtils.Call(ControlUtils.GetHideParentControl());
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(this.ParentButton));

                }
                else
                    ControlUtils.LimpaTodosOsCamposNoContainer(this.formPanel);

            }
            catch (Exception ex)
            {
                // Validation and persistence errors are shown as a message box.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Hides the inherited Master property with a typed one. The cast throws
        /// InvalidCastException if the page uses a different master type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
