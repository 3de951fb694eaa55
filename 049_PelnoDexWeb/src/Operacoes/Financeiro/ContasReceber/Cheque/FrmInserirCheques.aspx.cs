/*
 * Collects the details of cheques received and saves them as receivable installments, working as a
 * content page inside the master page that handles accounts receivable. On every request,
 * Page_Load hands the master this page's controls and subscribes its handlers. The master then
 * calls them to build the installment grid, load a selected row into the edit boxes, write edits
 * back, validate the form, confirm the grid and insert. The grid GridChequeParcelasReceber holds
 * the unsaved cheque entities. Bank, agency, account and issuer are typed once and copied onto
 * every cheque. The insert saves the operation, an inclusion record, the receipt operation, the
 * contract, the cheque contract and each installment in one transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cheque
{
    public partial class FrmInserirCheques : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base page load runs first, so the master and the page are set up before anything
            // is attached to them.
            base.Page_Load(sender, e);

            // Field limits come from the entity's column metadata, so typed text cannot be longer
            // than the column that stores it.
            this.SetControlsMaxLength();

            this.Master.PanelTitulo.Title = "CHEQUE";

            // These assignments give the master this page's buttons, value box and grid, so the
            // master's shared logic acts on the cheque-specific controls.
            this.Master.BtnAlterar = this.btnAlterar;
            this.Master.BtnAlterarTodos = this.btnAlterarTodos;
            this.Master.TxtValorParcela = this.txtValorParcela;
            this.Master.GridParcelas = this.GridChequeParcelasReceber;
            // Subscriptions are made on every request, including postbacks, because the master
            // object and its event handlers are created again for each request.
            this.Master.PrepareControls += PrepareControls;
            this.Master.GridParcelasRowSelect += GridChequeParcelas_RowSelect;
            this.Master.AlterarParcelaClick += GridChequeParcelas_Alterar;
            // Both "alter" and "alter all" go to the same handler, which writes into whichever
            // entity it is given. Any difference between the two comes from how the master calls
            // it.
            this.Master.AlterarTodosParcelaClick += GridChequeParcelas_Alterar;
            this.Master.ConfirmarClick += GridChequeParcelas_Confirmar;
            this.Master.GridParcelasFillData += GridChequeParcelas_FillData;
            this.Master.InserirPacelas += GridChequeParcelas_InserirCheques;
            this.Master.ValidateForm += GridChequeParcelas_ValidateForm;

            // This empty instance only provides the property path for the filter expression below.
            FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
            // Limits the payment-method search to methods whose payment means is cheque.
            Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Cheque, false);

            // The steps below run only on the first load, so values the user picks are not reset
            // on postbacks.
            if (!IsPostBack)
            {
                var reqQueryStr = Page.Request.QueryString;
                // Any value for the key, even an empty one, switches the page into receipt mode.
                if (reqQueryStr["IsRecebimento"] != null)
                {
                    this.Master.IsRecebimento = true;
                }

                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);

                // In receipt mode, the cost center is filled in ahead of time with the logged-in
                // company's preferred cost center for cheque receipts.
                if (this.Master.IsRecebimento)
                {
                    FinanceiroCentroCustoVO centroCustoRecebimentoCheque = PelnoDex.Business.Preferencias.Empresa.Financeiro.PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoCheque(empresaLogada);
                    this.Master.txtCentroCusto.SearchEntity(centroCustoRecebimentoCheque);
                }
            }

        }

        /// <summary>
        /// A missing bank is reported by throwing, with the message for the user, rather than by
        /// returning false. This method only ever returns true.
        /// </summary>
        private bool GridChequeParcelas_ValidateForm()
        {
            FinanceiroBancoVO banco = txtBanco.GetEntity<FinanceiroBancoVO>();

            if (banco == null)
            {
                throw new Exception("O banco não pode ser vazio.");
            }

            return true;
        }

        /// <summary>
        /// Binds the cheque-level fields to their entity columns. The bank field is bound to the
        /// whole bank entity, and its description box shows the chosen record. Errors here are
        /// shown to the user and not thrown.
        /// </summary>
        protected void PrepareControls()
        {
            try
            {
                ChequeParcelaReceberVO cheque = new ChequeParcelaReceberVO();

                FinanceiroBancoVO banco = new FinanceiroBancoVO();

                this.txtBanco.SetDataColumn(() => banco);
                this.txtBanco.DefaultTextControl = this.txtBancoDescricao;
                this.txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx";
                // A click on the trigger or a special key opens the bank lookup page given above.
                this.txtBanco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtBanco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                this.txtAgencia.SetDataColumn(() => cheque.Agencia);
                this.txtConta.SetDataColumn(() => cheque.NumeroConta);
                this.txtEmitente.SetDataColumn(() => cheque.Emitente);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The master must pass a ChequeParcelaReceberVO whose DocumentoParcelaReceber is set.
        /// Otherwise the cast or the property access throws.
        /// </summary>
        protected void GridChequeParcelas_RowSelect(PelnoDexEntity argEntity)
        {
            ChequeParcelaReceberVO chequeParcelaReceber = (ChequeParcelaReceberVO)argEntity;

            this.txtNumeroCheque.Text = chequeParcelaReceber.NumeroCheque;
            this.txtDataVencimento.SetTextValue(chequeParcelaReceber.DocumentoParcelaReceber.DataVencimento);
            this.txtReferenciaParcela.Text = chequeParcelaReceber.DocumentoParcelaReceber.Referencia;
            this.txtObservacoesParcela.Text = chequeParcelaReceber.DocumentoParcelaReceber.Observacoes;
        }

        /// <summary>
        /// Does the reverse of RowSelect: the edit boxes are written onto the entity object that
        /// was passed in, so the grid's entity changes directly.
        /// </summary>
        private void GridChequeParcelas_Alterar(PelnoDexEntity argEntity)
        {
            ChequeParcelaReceberVO chequeParcelaReceber = (ChequeParcelaReceberVO)argEntity;
            chequeParcelaReceber.NumeroCheque = this.txtNumeroCheque.Text;
            chequeParcelaReceber.DocumentoParcelaReceber.DataVencimento = this.txtDataVencimento.GetDateTime().ToDateTime();
            chequeParcelaReceber.DocumentoParcelaReceber.Referencia = this.txtReferenciaParcela.Text;
            chequeParcelaReceber.DocumentoParcelaReceber.Observacoes = this.txtObservacoesParcela.Text;
        }

        /// <summary>
        /// Stops at the first cheque with an empty number, shows which installment it is and
        /// returns false. An empty list returns true.
        /// </summary>
        private bool GridChequeParcelas_Confirmar(List<PelnoDexEntity> entityList)
        {
            foreach (ChequeParcelaReceberVO chequeParcelaReceber in entityList)
            {
                if (string.IsNullOrEmpty(chequeParcelaReceber.NumeroCheque))
                {
                    ControlUtils.ShowMessageBox($"O campo 'Numero do Cheque' da parcela Nº {chequeParcelaReceber.DocumentoParcelaReceber.Parcela}, é obrigatório!");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates the installments from the form's arguments and wraps each one in a cheque. The
        /// cheques are added to the grid with keys counting up from 1. For example, three
        /// installments get the keys "1", "2" and "3". The method returns the installment
        /// documents, not the cheques. Cliente must not be null, because its due day is read.
        /// </summary>
        protected List<DocumentoParcelaReceberVO> GridChequeParcelas_FillData(ContasReceberParcelasEventArgs contasReceberParcelasArgs)
        {
            List<DocumentoParcelaReceberVO> listaDocumentoParcelaReceber =
                ContaReceberDocumentoParcelaBusiness.GerarDocumentoParcelas(
                    contasReceberParcelasArgs.Empresa,
                    contasReceberParcelasArgs.FormaPagamento,
                    contasReceberParcelasArgs.Valor,
                    contasReceberParcelasArgs.Referencia,
                    contasReceberParcelasArgs.Observacao,
                    contasReceberParcelasArgs.QuantidadeParcelas,
                    contasReceberParcelasArgs.PrimeiroVencimento,
                    contasReceberParcelasArgs.DataEmissao,
                    contasReceberParcelasArgs.Cliente.DiaVencimento,
                    contasReceberParcelasArgs.Portador);

            List<ChequeParcelaReceberVO> listaChequeParcelaReceber = ContaReceberChequeBusiness.GerarChequeParcelas(listaDocumentoParcelaReceber);

            int chequeCounter = 1;


            foreach (ChequeParcelaReceberVO chequeParcelaReceber in listaChequeParcelaReceber)
            {
                this.GridChequeParcelasReceber.EntityGridUnpersistent.AddGrid(
                    Convert.ToString(chequeCounter), chequeParcelaReceber);

                chequeCounter++;
            }

            return listaDocumentoParcelaReceber;
        }

        /// <summary>
        /// The bank check comes before the transaction opens, so a missing bank saves nothing. The
        /// installment count is the number of rows in the grid at insert time.
        /// </summary>
        protected void GridChequeParcelas_InserirCheques(ContasReceberParcelasEventArgs contasReceberParcelasArgs)
        {
            OperacaoVO operacao = contasReceberParcelasArgs.Operacao;
            FinanceiroFormaPagamentoVO formaPagamento = contasReceberParcelasArgs.FormaPagamento;
            ClienteVW cliente = contasReceberParcelasArgs.Cliente;
            EmpresaVO empresa = contasReceberParcelasArgs.Empresa;
            UsuarioVO usuario = contasReceberParcelasArgs.Usuario;
            FinanceiroCentroCustoVO centroCusto = contasReceberParcelasArgs.CentroCusto;
            string referencia = contasReceberParcelasArgs.Referencia;
            string observacao = contasReceberParcelasArgs.Observacao;

            FinanceiroBancoVO banco = this.txtBanco.GetEntity<FinanceiroBancoVO>();

            List<ChequeParcelaReceberVO> listaCheque = GridChequeParcelasReceber.GetEntityList<ChequeParcelaReceberVO>();
            int qtdeParcelas = listaCheque.Count;

            if (banco == null)
            {
                ControlUtils.ShowMessageBox("O banco precisa ser preenchido.");
                return;
            }


            // Every save below uses this one entity manager. Any exception rolls the whole insert
            // back and is thrown again, so the success message is shown only after a commit.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    entityManager.BeginTransaction();

                    DocumentoRecebimentoVO recebimentoOrigem = null;

                    // The default type is a cheque inclusion. It becomes Recebimento only when the
                    // existing operation already has a receipt document.
                    TipoOperacaoFinanceiraEnum tipoOperacaoFinanceira = TipoOperacaoFinanceiraEnum.InclusaoChequeReceber;

                    // With no operation key in the master, a new operation is generated and saved.
                    // Otherwise the operation from the arguments is used, and its receipt document
                    // is looked up by operation and company.
                    if (String.IsNullOrEmpty(this.Master.OperacaoPrimaryKey))
                    {
                        operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        operacao.Descricao = "Inclusão de Cheques a Receber";
                        operacao.Persisted = contasReceberParcelasArgs.Persisted;
                        entityManager.Save(operacao);
                    }
                    else
                    {
                        recebimentoOrigem = new DocumentoRecebimentoVO();
                        recebimentoOrigem = EntityUtils.GetEntityByCriteria<DocumentoRecebimentoVO>(entityManager, recebimentoOrigem, 
                            () => recebimentoOrigem.Operacao.Id == operacao.Id,
                            () => recebimentoOrigem.Operacao.Empresa.Id == operacao.Empresa.Id);
                        if (recebimentoOrigem != null)
                        {
                            tipoOperacaoFinanceira = TipoOperacaoFinanceiraEnum.Recebimento;
                        }
                    }

                    ChequeReceberOperacaoInclusaoVO operacaoInclusao = new ChequeReceberOperacaoInclusaoVO();
                    // An inclusion record that already exists for the operation is reused, so this
                    // code adds at most one per operation. A new one is always marked persisted,
                    // whatever the arguments say.
                    operacaoInclusao = EntityUtils.GetEntityByCriteria<ChequeReceberOperacaoInclusaoVO>(entityManager, operacaoInclusao, () => operacaoInclusao.Operacao.Id == operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id);
                    if (operacaoInclusao == null)
                    {
                        operacaoInclusao = new ChequeReceberOperacaoInclusaoVO();
                        operacaoInclusao.Operacao = operacao;
                        operacaoInclusao.Persisted = true;
                        entityManager.Save(operacaoInclusao);
                    }

                    // The amount is the sum of ValorCapitalTotal over the installments in the
                    // grid. For example, cheques of 100, 150 and 250 give 500.
                    OperacaoRecebimentoVO operacaoRecebimentoVO = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(
                         operacao, formaPagamento, listaCheque.Select(x => x.DocumentoParcelaReceber).Sum(x => x.ValorCapitalTotal),
                         tipoOperacaoFinanceira, TipoOperacaoFinanceiraEnum.InclusaoChequeReceber);

                    // Only payment methods that use the maximum-installments setting get the count
                    // taken from the grid and the days between installments taken from the payment
                    // method.
                    if (formaPagamento.UsaMaxParcelas)
                    {
                        operacaoRecebimentoVO.QuantidadeParcelas = qtdeParcelas;
                        operacaoRecebimentoVO.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
                    }

                    operacaoRecebimentoVO.Persisted = contasReceberParcelasArgs.Persisted;
                    entityManager.Save(operacaoRecebimentoVO);

                    DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
                    // The contract's status is the record with Id 1.
                    documentoSituacao = EntityUtils.GetEntityByCriteria<DocumentoSituacaoVO>(documentoSituacao, () => documentoSituacao.Id == 1);

                    List<DocumentoParcelaReceberVO> listaDocumentoParcelaReceber = listaCheque.Select(x => x.DocumentoParcelaReceber).ToList();
                    // The contract is built from the grid's installments. Reference, notes, status
                    // and the persisted flag are then set before it is saved, so the cheque
                    // contract below points to a saved contract.
                    DocumentoContratoReceberVO documentoContratoReceber = ContaReceberDocumentoParcelaBusiness.GerarDocumento(listaDocumentoParcelaReceber, operacaoRecebimentoVO, empresa, cliente);
                    documentoContratoReceber.Referencia = referencia;
                    documentoContratoReceber.Observacao = observacao;
                    documentoContratoReceber.Situacao = documentoSituacao;
                    documentoContratoReceber.Persisted = contasReceberParcelasArgs.Persisted;
                    entityManager.Save(documentoContratoReceber);


                    ChequeContratoReceberVO chequeContratoReceber = new ChequeContratoReceberVO();
                    chequeContratoReceber.DocumentoContratoReceber = documentoContratoReceber;
                    chequeContratoReceber.DocumentoContratoReceber.Persisted = contasReceberParcelasArgs.Persisted;
                    entityManager.Save(chequeContratoReceber);


                    // For each cheque, the installment document is saved first, because the cheque
                    // refers to it. The cheque's own number and due date come from the grid, and
                    // the bank and account details come from the shared form fields.
                    foreach (ChequeParcelaReceberVO chequeParcelaReceber in listaCheque)
                    {
                        chequeParcelaReceber.DocumentoParcelaReceber.DocumentoRecebimentoOrigem = recebimentoOrigem;
                        chequeParcelaReceber.DocumentoParcelaReceber.OperacaoRecebimento = operacaoRecebimentoVO;
                        chequeParcelaReceber.DocumentoParcelaReceber.OperacaoGeradora = operacaoRecebimentoVO.Operacao;
                        chequeParcelaReceber.DocumentoParcelaReceber.CentroCusto = centroCusto;
                        chequeParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceber;
                        chequeParcelaReceber.DocumentoParcelaReceber.Tipo = DocumentoTipoEnum.Cheque;
                        // The daily interest rate is read from the company's preferences again for
                        // each installment.
                        chequeParcelaReceber.DocumentoParcelaReceber.PercentualJurosDiario = PelnoDex.Business.Preferencias.Empresa.Financeiro.PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(empresa);
                        chequeParcelaReceber.DocumentoParcelaReceber.Persisted = contasReceberParcelasArgs.Persisted;
                        // The document number is generated after the links and type are set,
                        // because it is built from this installment document.
                        chequeParcelaReceber.DocumentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(chequeParcelaReceber.DocumentoParcelaReceber);

                        // The financial record is assigned inside the same transaction, before the
                        // document is saved.
                        FinanceiroBusiness.AtribuirRegistroFinanceiro(entityManager, empresa, chequeParcelaReceber.DocumentoParcelaReceber);

                        entityManager.Save(chequeParcelaReceber.DocumentoParcelaReceber);

                        chequeParcelaReceber.Agencia = this.txtAgencia.Text;
                        chequeParcelaReceber.Banco = banco;
                        chequeParcelaReceber.ChequeContratoReceber = chequeContratoReceber;
                        chequeParcelaReceber.CpfCnpjEmitente = this.txtEmitentePessoa.Text;
                        chequeParcelaReceber.Emitente = this.txtEmitente.Text;
                        chequeParcelaReceber.Fone = this.txtFone.Text;
                        chequeParcelaReceber.NumeroConta = this.txtConta.Text;
                        chequeParcelaReceber.Persisted = contasReceberParcelasArgs.Persisted;

                        entityManager.Save(chequeParcelaReceber);
                    }

                    entityManager.CommitTransaction();
                }
                catch
                {
                    // The bare throw keeps the original stack trace after the rollback.
                    entityManager.RollbackTransaction();
                    throw;
                }
            }

            ControlUtils.ShowMessageBox("Cheque(s) incluido(s) com sucesso!");
        }

        /// <summary>
        /// Casts the base master page to the accounts-receivable master page, so its controls and
        /// events can be used with their real type.
        /// </summary>
        public PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages.WMContaReceberInserir Master
        {
            get { return (PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages.WMContaReceberInserir)base.Master; }
        }

        public void SetControlsMaxLength()
        {
            ChequeParcelaReceberVO chequeParcela = new ChequeParcelaReceberVO();

            this.txtAgencia.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.Agencia).StringMaxSize;
            this.txtEmitente.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.Emitente).StringMaxSize;
            this.txtEmitentePessoa.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.CpfCnpjEmitente).StringMaxSize;
            this.txtFone.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.Fone).StringMaxSize;
            this.txtNumeroCheque.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.NumeroCheque).StringMaxSize;
            this.txtConta.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.NumeroConta).StringMaxSize;

            // Reference and notes are limited by the installment document's columns, not the
            // cheque's.
            this.txtReferenciaParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.DocumentoParcelaReceber.Referencia).StringMaxSize;
            this.txtObservacoesParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.DocumentoParcelaReceber.Observacoes).StringMaxSize;
        }
    }
}
