/*
 * Adds card-specific fields to the shared accounts-payable insertion master page, and saves card
 * installments as payable documents. On load the page hands the master some of its controls and
 * subscribes handlers to the master's events. Those handlers bind the bank and card-brand lookups,
 * fill the installment grid, copy a selected row into the edit fields and back, and run the
 * insertion. Insertion takes its installments from the grid and saves every related record inside
 * one entity-manager transaction. Any exception rolls the transaction back and is rethrown.
 * Because the work lives in handlers, nothing happens unless the master raises these events after
 * this page's load has subscribed them.
 */
namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cartao
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Veltatec.Base.Utils;
    using Veltatec.Data;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Framework.Util;
    using Veltatec.Data.Utils;
    using Veltatec.Domain.Contracts.Contracts;

    using PelnoDex.Business.Enums;
    using PelnoDex.Business.Operacoes.Financeiro;
    using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
    using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cartao;
    using PelnoDex.Business.Operacoes.Generic;
    using PelnoDex.Business.Preferencias.Empresa.Financeiro;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.Domain.Entities.Cadastro.Pessoa;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
    using PelnoDex.Domain.Entities.Operacao.Generic;
    using PelnoDex.Domain.Enums.Financeiro;
    using PelnoDex.Web.Arguments;
    using PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;

    using PPanel = PelnoDex.Web.UI.Entity.Controls.PPanel;

    #endregion

    /// <summary>
    /// All of its behaviour runs through handlers that Page_Load registers on the master, so the
    /// master decides when each one runs.
    /// </summary>
    public class FrmInserirCartoes : WPGenerica
    {
        #region Fields

        protected PPanel PPanel2;

        protected Ext.Net.CompositeField cpfBanco;

        protected PEntitySearchField txtBanco;

        protected PTextBox txtBancoDescricao;

        protected Ext.Net.CompositeField CompositeField2;

        protected PEntitySearchField txtBandeiraCartao;

        protected PTextBox txtBandeiraCartaoDescricao;

        protected PTextBox txtAutorizacao;

        protected PTextBox txtAgencia;

        protected PTextBox txtConta;

        protected Ext.Net.BorderLayout BorderLayout1;

        protected PPanel Panel3;

        /// <summary>
        /// This grid is where insertion reads its installments, so rows edited or removed here
        /// change what gets saved.
        /// </summary>
        protected UcCartaoParcelaPagar GridCartaoParcelasPagar;

        protected PPanel pnlBoleto;

        protected PTextBox txtValorParcela;

        protected PDateBox txtDataVencimento;

        protected PTextBox txtReferenciaParcela;

        protected PTextArea txtObservacoesParcela;

        protected PButton btnAlterar;

        #endregion

        #region Methods

        /// <summary>
        /// The base load runs first. After it, the max lengths are set and the master is given this
        /// page's value box, alter button and grid, which it then drives. The handlers are attached
        /// on every load, once for each request's page instance.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.SetControlsMaxLength();
            this.Master.PanelTitulo.Title = "CARTÃO";
            this.Master.TxtValorParcela = this.txtValorParcela;
            this.Master.BtnAlterar = this.btnAlterar;
            this.Master.GridParcelas = this.GridCartaoParcelasPagar;
            this.Master.PrepareControls += this.PrepareControls;
            this.Master.GridParcelasRowSelect += this.GridCartaoParcelas_RowSelect;
            this.Master.AlterarParcelaClick += this.GridCartaoParcelas_Alterar;
            this.Master.GridParcelasFillData += this.GridCartaoParcelas_FillData;
            this.Master.InserirPacelas += this.GridCartaoParcelas_InserirCartaos;

            // The empty instance is only a target for the expression that names a property path.
            // The pre-filter pairs the card flag with true, so the payment-method lookup is
            // narrowed by that flag.
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Cartao, true);
        }

        /// <summary>
        /// The master calls this through its PrepareControls event. A failure here is shown as an
        /// application error and does not reach the caller.
        /// </summary>
        protected void PrepareControls()
        {
            try
            {
                // An empty VO tells the search field which entity it returns. The description box
                // shows the chosen record's text, and ConsultaUrl is the registration page used
                // for searching.
                var banco = new FinanceiroBancoVO();
                this.txtBanco.SetDataColumn(() => banco);
                this.txtBanco.DefaultTextControl = this.txtBancoDescricao;
                this.txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx";

                // Clicking the trigger and pressing a special key both go to the same shared
                // consultation handlers.
                this.txtBanco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtBanco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The card-brand lookup is bound in the same way as the bank lookup above.
                var bandeira = new FinanceiroBandeiraCartaoVO();
                this.txtBandeiraCartao.SetDataColumn(() => bandeira);
                this.txtBandeiraCartao.DefaultTextControl = this.txtBandeiraCartaoDescricao;
                this.txtBandeiraCartao.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBandeiraCartao.aspx";

                this.txtBandeiraCartao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtBandeiraCartao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Copies the selected installment's reference, notes and due date into the edit fields.
        /// The cast assumes every grid row holds a CartaoParcelaPagarVO, and any other entity
        /// throws InvalidCastException.
        /// </summary>
        protected void GridCartaoParcelas_RowSelect(PelnoDexEntity argEntity)
        {
            var cartaoParcela = (CartaoParcelaPagarVO)argEntity;
            this.txtReferenciaParcela.Text = cartaoParcela.DocumentoParcelaPagar.Referencia;
            this.txtObservacoesParcela.Text = cartaoParcela.DocumentoParcelaPagar.Observacoes;
            this.txtDataVencimento.SetTextValue(cartaoParcela.DocumentoParcelaPagar.DataVencimento);
        }

        /// <summary>
        /// Does the reverse of RowSelect and writes the edit fields into the same row object. The
        /// grid entity changes only in memory, and nothing reaches storage until insertion saves
        /// it.
        /// </summary>
        private void GridCartaoParcelas_Alterar(PelnoDexEntity argEntity)
        {
            var cartaoParcela = (CartaoParcelaPagarVO)argEntity;
            cartaoParcela.DocumentoParcelaPagar.Referencia = this.txtReferenciaParcela.Text;
            cartaoParcela.DocumentoParcelaPagar.Observacoes = this.txtObservacoesParcela.Text;
            cartaoParcela.DocumentoParcelaPagar.DataVencimento = this.txtDataVencimento.Text.ToDateTime();  
        }

        /// <summary>
        /// Builds the payable installments from the master's arguments and wraps each one in a card
        /// installment row for the grid.
        /// </summary>
        protected void GridCartaoParcelas_FillData(ContasPagarParcelasEventArgs contasPagarParcelasArgs)
        {
            var parcelasPagar = ContaPagarDocumentoParcelaBusiness.GerarDocumentoParcelas(
                   contasPagarParcelasArgs.FormaPagamento,
                   contasPagarParcelasArgs.Valor,
                   contasPagarParcelasArgs.Referencia,
                   contasPagarParcelasArgs.Observacao,
                   contasPagarParcelasArgs.QuantidadeParcelas,
                   contasPagarParcelasArgs.PrimeiroVencimento,
                   contasPagarParcelasArgs.DataEmissao,
                   contasPagarParcelasArgs.Portador);

            var cartaoParcelas = ContaPagarCartaoBusiness.GerarCartaoParcelas(parcelasPagar);

            // Rows get string keys in generation order. For example, three generated installments
            // get the keys "1", "2" and "3".
            var rowId = 1;
            foreach (var cartaoParcela in cartaoParcelas)
            {
                this.GridCartaoParcelasPagar.EntityGridUnpersistent.AddGrid(Convert.ToString(rowId), cartaoParcela);
                rowId++;
            }
        }

        /// <summary>
        /// Returns the saved DocumentoParcelaPagar objects in grid order. The success message
        /// appears only after the commit.
        /// </summary>
        protected List<DocumentoParcelaPagarVO> GridCartaoParcelas_InserirCartaos(ContasPagarParcelasEventArgs contasPagarParcelasArgs)
        {
            OperacaoVO operacao = contasPagarParcelasArgs.Operacao;
            var formaPagamento = contasPagarParcelasArgs.FormaPagamento;
            var pessoa = contasPagarParcelasArgs.Pessoa;
            var empresa = contasPagarParcelasArgs.Empresa;
            var usuario = contasPagarParcelasArgs.Usuario;
            var centroCusto = contasPagarParcelasArgs.CentroCusto;
            var quantidadeParcelas = contasPagarParcelasArgs.QuantidadeParcelas;
            var referencia = contasPagarParcelasArgs.Referencia;
            var observacao = contasPagarParcelasArgs.Observacao;

            var banco = this.txtBanco.GetEntity<FinanceiroBancoVO>();
            var bandeira = this.txtBandeiraCartao.GetEntity<FinanceiroBandeiraCartaoVO>();

            List<DocumentoParcelaPagarVO> list = new List<DocumentoParcelaPagarVO>();
            var cartaoParcelas = this.GridCartaoParcelasPagar.GetEntityList<CartaoParcelaPagarVO>();

            // The count passed in the arguments is replaced by the number of grid rows. If the
            // arguments say 4 but the grid holds 3, then 3 is stored on the payment operation.
            quantidadeParcelas = cartaoParcelas.Count;

            // The using block disposes the manager whether the work commits or the exception is
            // rethrown.
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    manager.BeginTransaction();

                    // With no operation key on the master, a new operation is created and saved,
                    // and no payment origin is set. Otherwise the operation from the arguments is
                    // reused.
                    DocumentoPagamentoVO pagamentoOrigem = null;
                    var tipoOperacao = TipoOperacaoFinanceiraEnum.InclusaoCartaoPagar;
                    if (string.IsNullOrEmpty(this.Master.OperacaoPrimaryKey))
                    {
                        operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        operacao.Descricao = "Inclusão de Cartões a Pagar";
                        operacao.Persisted = contasPagarParcelasArgs.Persisted;
                        manager.Save(operacao);
                    }
                    else
                    {
                        // A payment document is looked up for that operation and company. If one
                        // is found, the operation type becomes Pagamento and each installment is
                        // linked to it as its origin.
                        pagamentoOrigem = new DocumentoPagamentoVO();
                        pagamentoOrigem = EntityUtils.GetEntityByCriteria<DocumentoPagamentoVO>(manager, pagamentoOrigem, () => pagamentoOrigem.Operacao.Id == operacao.Id, () => pagamentoOrigem.Operacao.Empresa.Id == operacao.Empresa.Id);
                        if (pagamentoOrigem != null)
                            tipoOperacao = TipoOperacaoFinanceiraEnum.Pagamento;
                    }

                    CartaoPagarOperacaoInclusaoVO operacaoInclusao = new CartaoPagarOperacaoInclusaoVO();
                    // An inclusion record is created only when none exists for this operation and
                    // company, so repeated inserts on the same operation do not add a second one.
                    // It is always marked Persisted, whatever the arguments say.
                    operacaoInclusao = EntityUtils.GetEntityByCriteria<CartaoPagarOperacaoInclusaoVO>(manager, operacaoInclusao, () => operacaoInclusao.Operacao.Id == operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id);
                    if (operacaoInclusao == null)
                    {
                        operacaoInclusao = new CartaoPagarOperacaoInclusaoVO();
                        operacaoInclusao.Operacao = operacao;
                        operacaoInclusao.Persisted = true;
                        manager.Save(operacaoInclusao);
                    }

                    // The total is the sum of ValorCapitalTotal over the grid rows, so rows of
                    // 100, 100 and 50 give a payment of 250.
                    var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(operacao, formaPagamento, cartaoParcelas.Select(x => x.DocumentoParcelaPagar).Sum(x => x.ValorCapitalTotal), tipoOperacao, TipoOperacaoFinanceiraEnum.InclusaoCartaoPagar);
                    // The count and the interval between installments are stored only when the
                    // payment method uses maximum installments.
                    if (formaPagamento.UsaMaxParcelas)
                    {
                        operacaoPagamento.QuantidadeParcelas = quantidadeParcelas;
                        operacaoPagamento.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
                    }
                    operacaoPagamento.Persisted = contasPagarParcelasArgs.Persisted;
                    manager.Save(operacaoPagamento);

                    DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
                    // The contract document opens in the situation whose Id equals the Aberto enum
                    // value.
                    documentoSituacao = EntityUtils.GetEntityByCriteria<DocumentoSituacaoVO>(documentoSituacao, () => documentoSituacao.Id == (int)DocumentoSituacaoEnum.Aberto);

                    var documentoContratoPagar = ContaPagarDocumentoParcelaBusiness.GerarDocumento(cartaoParcelas.Select(x => x.DocumentoParcelaPagar).ToList(), operacaoPagamento, empresa, pessoa);
                    documentoContratoPagar.Referencia = referencia;
                    documentoContratoPagar.Observacao = observacao;
                    documentoContratoPagar.Situacao = documentoSituacao;
                    documentoContratoPagar.Persisted = contasPagarParcelasArgs.Persisted;
                    // The contract is saved before the card contract and the installments that
                    // reference it.
                    manager.Save(documentoContratoPagar);

                    CartaoContratoPagarVO cartaContratoPagar = new CartaoContratoPagarVO();
                    cartaContratoPagar.DocumentoContratoPagar = documentoContratoPagar;
                    cartaContratoPagar.NumeroAutorizacao = this.txtAutorizacao.Text;
                    cartaContratoPagar.Agencia = this.txtAgencia.Text;
                    cartaContratoPagar.NumeroConta = this.txtConta.Text;
                    cartaContratoPagar.Banco = banco;
                    cartaContratoPagar.Persisted = contasPagarParcelasArgs.Persisted;
                    manager.Save(cartaContratoPagar);

                    // Each installment is linked to the payment operation, the generating
                    // operation, the cost center and the contract. It is typed as Cartao and given
                    // the company's daily interest rate.
                    foreach (var cartaoParcela in cartaoParcelas)
                    {
                        cartaoParcela.DocumentoParcelaPagar.DocumentoPagamentoOrigem = pagamentoOrigem;
                        cartaoParcela.DocumentoParcelaPagar.OperacaoPagamento = operacaoPagamento;
                        cartaoParcela.DocumentoParcelaPagar.OperacaoGeradora = operacaoPagamento.Operacao;
                        cartaoParcela.DocumentoParcelaPagar.CentroCusto = centroCusto;
                        cartaoParcela.DocumentoParcelaPagar.DocumentoContratoPagar = documentoContratoPagar;
                        cartaoParcela.DocumentoParcelaPagar.Tipo = DocumentoTipoEnum.Cartao;
                        cartaoParcela.DocumentoParcelaPagar.Persisted = contasPagarParcelasArgs.Persisted;
                        cartaoParcela.DocumentoParcelaPagar.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(empresa);
                        // The financial register is assigned through the same manager before the
                        // installment is saved.
                        FinanceiroBusiness.AtribuirRegistroFinanceiro(manager, empresa, cartaoParcela.DocumentoParcelaPagar);
                        manager.Save(cartaoParcela.DocumentoParcelaPagar);
                        // The document installment is saved before the card row that wraps it. The
                        // card row is then given the brand and the card contract.
                        list.Add(cartaoParcela.DocumentoParcelaPagar);

                        cartaoParcela.BandeiraCartao = bandeira;
                        cartaoParcela.CartaoContratoPagar = cartaContratoPagar;
                        cartaoParcela.Persisted = contasPagarParcelasArgs.Persisted;
                        manager.Save(cartaoParcela);
                    }

                    manager.CommitTransaction();
                }
                catch
                {
                    // Rolling back and rethrowing leaves no partial operation or installments
                    // behind, and the caller still receives the original exception.
                    manager.RollbackTransaction();
                    throw;
                }
            }

            ControlUtils.ShowMessageBox("Cartão(es) incluida(s) com sucesso!");
            return list;
        }

        /// <summary>
        /// Takes each text box's max length from the column attribute of the property it edits, so
        /// input cannot exceed the stored size. The empty VO is only an expression target.
        /// </summary>
        public void SetControlsMaxLength()
        {
            var cartaoParcela = new CartaoParcelaPagarVO();
            this.txtAgencia.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.CartaoContratoPagar.Agencia).StringMaxSize;
            this.txtAutorizacao.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.CartaoContratoPagar.NumeroAutorizacao).StringMaxSize;
            this.txtObservacoesParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.DocumentoParcelaPagar.Observacoes).StringMaxSize;
            this.txtConta.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.CartaoContratoPagar.NumeroConta).StringMaxSize;
            this.txtReferenciaParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.DocumentoParcelaPagar.Referencia).StringMaxSize;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The master is cast again on every access. A page hosted under any other non-null master
        /// throws InvalidCastException.
        /// </summary>
        public WMContaPagarInserir Master
        {
            get
            {
                return (WMContaPagarInserir)this.Page.Master;
            }
        }

        #endregion
    }
}
