/*
 * Lets the user enter the cheques that pay one payable account, as a content page inside a master
 * page that drives the general flow. Page_Load hands the page's controls to the master and
 * subscribes handlers to its events. The master then calls back to prepare the bank lookups, fill
 * the installment grid, copy a selected row into the edit fields and back, validate the rows, and
 * save them. The bank, agency, account and issuer fields are shared by the whole page rather than
 * kept per row, so the save step copies their values onto every cheque. The save writes all
 * records in a single transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cheque;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cheque;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;


namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cheque
{
    public partial class FrmInserirCheques : Gui.Web.Pages.WPGenerica
    {

        /// <summary>
        /// Runs on every request and subscribes the handlers again each time, so the master's
        /// events reach this page's methods whenever the master raises them.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Must run before the user types, so the text fields never accept more characters than
            // their database columns hold.
            SetControlsMaxLength();

            (Master.PanelTitulo as Ext.Net.PanelBase).Title = "CHEQUE";

            // The master reads and drives these controls itself, so it must receive them before it
            // raises any of the events below.
            Master.TxtValorParcela = txtValorParcela;
            Master.BtnAlterar = btnAlterar;



            Master.GridParcelas = GridChequeParcelasPagar;

            Master.PrepareControls += PrepareControls;
            Master.GridParcelasRowSelect += GridChequeParcelas_RowSelect;
            Master.AlterarParcelaClick += GridChequeParcelas_Alterar;
            Master.ConfirmarClick += GridChequeParcelas_Confirmar;
            Master.GridParcelasFillData += GridChequeParcelas_FillData;
            Master.InserirPacelas += GridChequeParcelas_InserirCheques;


            // The new instance only gives the lambda a property path to name. The prefilter limits
            // the payment method lookup to methods whose means of payment is Cheque.
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Cheque);
        }


        /// <summary>
        /// Raised by the master to configure the bank and bank account lookups. Any exception is
        /// shown as an application error instead of propagating to the master.
        /// </summary>
        protected void PrepareControls()
        {
            try
            {
                // As with the payment method, the instance only names the bound column for
                // SetDataColumn.
                var banco = new FinanceiroBancoVO();
                txtBanco.SetDataColumn(() => banco);
                txtBanco.DefaultTextControl = txtBancoDescricao;
                txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx";
                txtBanco.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtBanco.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;


                var finaceiroContaBancaria = new FinanceiroContaBancariaVO();
                txtContaBancaria.SetDataColumn(() => finaceiroContaBancaria);
                txtContaBancaria.DefaultTextControl = txtContaBancariaDescricao;
                txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                // Only bank accounts marked Ativo are offered in the lookup.
                txtContaBancaria.AddPreFilter(() => finaceiroContaBancaria.Ativo, true);
                txtContaBancaria.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtContaBancaria.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // Choosing an account, either through the lookup's search or through the button
                // attached after the search, fills the bank and issuer fields from that account.
                txtContaBancaria.SearchComplete += CarregarContaBancaria;
                txtContaBancaria.BtnAfterSearch = btnContaBancaria;
                btnContaBancaria.DirectClick += btnContaBancaria_Click;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Copies data from the chosen account into the page fields. Each text field is set only
        /// when the account's value is non-empty, so text the user already typed stays in place
        /// when the account lacks that data. An exception, such as a failed cast or a null link in
        /// the Empresa chain, ends the copy silently and keeps the fields set so far.
        /// </summary>
        private void CarregarContaBancaria(Veltatec.Domain.Contracts.Contracts.IEntity obj = null)
        {
            try
            {
                var contaBancaria = (FinanceiroContaBancariaVO)obj;

                if (contaBancaria != null)
                {
                    if (contaBancaria.Banco != null)
                    {
                        txtBanco.SearchEntityWithoutSearch(contaBancaria.Banco);
                    }

                    if (!StringUtils.IsEmpty(contaBancaria.Agencia))
                    {
                        txtAgencia.SetTextValue(contaBancaria.Agencia, false);
                    }

                    if (!StringUtils.IsEmpty(contaBancaria.NumeroConta))
                    {
                        txtConta.SetTextValue(contaBancaria.NumeroConta, false);
                    }

                    // This reads through Empresa, PessoaJuridica and Pessoa without null checks.
                    // If any link is null, the catch below skips both issuer fields.
                    if (!StringUtils.IsEmpty(contaBancaria.Empresa.PessoaJuridica.Pessoa.NomeRazao))
                    {
                        txtEmitente.SetTextValue(contaBancaria.Empresa.PessoaJuridica.Pessoa.NomeRazao, false);
                    }

                    if (!StringUtils.IsEmpty(contaBancaria.Empresa.PessoaJuridica.Pessoa.CpfCnpj))
                    {
                        txtEmitentePessoa.SetTextValue(contaBancaria.Empresa.PessoaJuridica.Pessoa.CpfCnpj, false);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reloads the fields from the entity the lookup currently holds. Nothing happens when the
        /// lookup holds no entity.
        /// </summary>
        private void btnContaBancaria_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var obj = txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();

                if (obj != null)
                {
                    CarregarContaBancaria(obj);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Raised when a grid row is selected. It fills the per-row edit fields from that
        /// installment and is the counterpart of GridChequeParcelas_Alterar, which writes the same
        /// fields back.
        /// </summary>
        protected void GridChequeParcelas_RowSelect(PelnoDexEntity argEntity)
        {
            var parcela = (ChequeParcelaPagarVO)argEntity;

            txtDataEmissao.SetTextValue(parcela.DocumentoParcelaPagar.DataEmissao);
            txtDataVencimento.SetTextValue(parcela.DocumentoParcelaPagar.DataVencimento);
            txtNumeroDocumento.SetTextValue(parcela.DocumentoParcelaPagar.NumeroDocumento, false);
            txtReferenciaParcela.Text = parcela.DocumentoParcelaPagar.Referencia;
            txtObservacoesParcela.Text = parcela.DocumentoParcelaPagar.Observacoes;


            txtNumeroCheque.Text = parcela.NumeroCheque;
        }

        /// <summary>
        /// Writes the edit fields into the installment entity that the master passes in. Nothing is
        /// saved here; the entity reaches the database only in GridChequeParcelas_InserirCheques.
        /// </summary>
        private void GridChequeParcelas_Alterar(PelnoDexEntity argEntity)
        {
            var parcela = (ChequeParcelaPagarVO)argEntity;

            parcela.NumeroCheque = txtNumeroCheque.Text;

            parcela.DocumentoParcelaPagar.DataEmissao = ConvertibleUtils.ToDateTime(txtDataEmissao.GetDateTime());
            parcela.DocumentoParcelaPagar.DataVencimento = ConvertibleUtils.ToDateTime(txtDataVencimento.GetDateTime());
            parcela.DocumentoParcelaPagar.NumeroDocumento = txtNumeroDocumento.Text;
            parcela.DocumentoParcelaPagar.Referencia = txtReferenciaParcela.Text;
            parcela.DocumentoParcelaPagar.Observacoes = txtObservacoesParcela.Text;
        }


        /// <summary>
        /// Returns false and shows a message naming the installment's Parcela number at the first
        /// row without a cheque number. It returns true when every row has one, and also when the
        /// list is empty.
        /// </summary>
        private bool GridChequeParcelas_Confirmar(List<PelnoDexEntity> entityList)
        {
            foreach (var item in entityList)
            {
                var parcela = (ChequeParcelaPagarVO)item;
                if (string.IsNullOrEmpty(parcela.NumeroCheque))
                {
                    ControlUtils.ShowMessageBox(string.Format("O campo 'Numero do Cheque' da parcela Nº {0}, é obrigatório!", parcela.DocumentoParcelaPagar.Parcela));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the generic payable installments from the master's arguments and wraps them as
        /// cheque installments. It then adds them to the unpersisted grid with keys counting from
        /// one in the order returned; three installments get the keys "1", "2" and "3".
        /// </summary>
        protected void GridChequeParcelas_FillData(ContasPagarParcelasEventArgs contasPagarParcelasArgs)
        {
            var documentoParcelaPagarList = ContaPagarDocumentoParcelaBusiness.GerarDocumentoParcelas(
                                                contasPagarParcelasArgs.FormaPagamento,
                                                contasPagarParcelasArgs.Valor,
                                                contasPagarParcelasArgs.Referencia,
                                                contasPagarParcelasArgs.Observacao,
                                                contasPagarParcelasArgs.QuantidadeParcelas,
                                                contasPagarParcelasArgs.PrimeiroVencimento,
                                                contasPagarParcelasArgs.DataEmissao,
                                                contasPagarParcelasArgs.Portador);

            var chequeParcelas = ContaPagarChequeBusiness.GerarChequeParcelas(documentoParcelaPagarList);

            var counter = 1;
            foreach (var chequeParcela in chequeParcelas)
            {
                GridChequeParcelasPagar.EntityGridUnpersistent.AddGrid(Convert.ToString(counter), chequeParcela);
                counter++;
            }
        }

        /// <summary>
        /// Saves the grid's cheques with their operation, payment operation, document, contract and
        /// installments. All saves share one transaction and either commit together or roll back
        /// and rethrow. The success message appears only after a commit. The method returns the
        /// saved DocumentoParcelaPagar entries in grid order.
        /// </summary>
        protected List<DocumentoParcelaPagarVO> GridChequeParcelas_InserirCheques(ContasPagarParcelasEventArgs contasPagarParcelasArgs)
        {
            OperacaoVO operacao;

            var formaPagamento = contasPagarParcelasArgs.FormaPagamento;

            var pessoa = contasPagarParcelasArgs.Pessoa;

            var empresa = contasPagarParcelasArgs.Empresa;
            var usuario = contasPagarParcelasArgs.Usuario;

            var centroCusto = contasPagarParcelasArgs.CentroCusto;

            var referencia = contasPagarParcelasArgs.Referencia;
            var observacao = contasPagarParcelasArgs.Observacao;

            operacao = contasPagarParcelasArgs.Operacao;

            var banco = txtBanco.GetEntity<FinanceiroBancoVO>();

            var documentoParcelaPaga = new List<DocumentoParcelaPagarVO>();

            // These are the grid's own entity objects; the loop below modifies them in place and
            // saves them.
            var chequeParcelasList = GridChequeParcelasPagar.GetEntityList<ChequeParcelaPagarVO>();
            var chequeParcelasCount = chequeParcelasList.Count;

            // Checked before the entity manager is created, so a missing bank throws without
            // opening a transaction.
            if (banco == null)
            {
                throw new Exception("O banco precisa ser preenchido.");
            }

            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    manager.BeginTransaction();

                    // Stays null for a new operation, so each saved installment then gets a null
                    // DocumentoPagamentoOrigem.
                    DocumentoPagamentoVO pagamentoOrigem = null;

                    var documentoTipo = TipoOperacaoFinanceiraEnum.InclusaoChequePagar;

                    // With no operation key, a new operation is generated and saved, replacing the
                    // one from the arguments. Otherwise the existing operation is kept, and a
                    // payment document found for it switches the document type from
                    // InclusaoChequePagar to Pagamento.
                    if (string.IsNullOrEmpty(Master.OperacaoPrimaryKey))
                    {
                        operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        operacao.Descricao = "Inclusão de Cheques a Pagar";
                        operacao.Persisted = contasPagarParcelasArgs.Persisted;
                        manager.Save(operacao);
                    }
                    else
                    {
                        pagamentoOrigem = new DocumentoPagamentoVO();
                        // The lookup matches on both the operation Id and the company Id of the
                        // operation.
                        pagamentoOrigem = EntityUtils.GetEntityByCriteria(manager, pagamentoOrigem, () => pagamentoOrigem.Operacao.Id == operacao.Id, () => pagamentoOrigem.Operacao.Empresa.Id == operacao.Empresa.Id);
                        if (pagamentoOrigem != null)
                        {
                            documentoTipo = TipoOperacaoFinanceiraEnum.Pagamento;
                        }
                    }

                    // Cria a OperacaoVO do ChequePagar
                    var operacaoInclusao = new ChequePagarOperacaoInclusaoVO();
                    // Reuses an inclusion record already tied to this operation, so a repeated
                    // save on the same operation creates no second one. Only a newly created
                    // record is saved.
                    operacaoInclusao = EntityUtils.GetEntityByCriteria(manager, operacaoInclusao, () => operacaoInclusao.Operacao.Id == operacao.Id, () => operacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id);
                    if (operacaoInclusao == null)
                    {
                        operacaoInclusao = new ChequePagarOperacaoInclusaoVO();
                        operacaoInclusao.Operacao = operacao;

                        operacaoInclusao.Persisted = true; //Gravar sempre pois serve pra conciliar com o ChequeVO e manter a relacao com a operacaoGeradora
                        manager.Save(operacaoInclusao);
                    }

                    // The total is the sum of ValorCapitalTotal over all grid rows; rows of 100
                    // and 250 give 350. The row count is applied only when the payment method sets
                    // UsaMaxParcelas, and then it overrides the quantity; three rows give 3.
                    var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(operacao, formaPagamento, chequeParcelasList.Select(x => x.DocumentoParcelaPagar).Sum(x => x.ValorCapitalTotal), documentoTipo, TipoOperacaoFinanceiraEnum.InclusaoChequePagar);
                    if (formaPagamento.UsaMaxParcelas)
                    {
                        operacaoPagamento.QuantidadeParcelas = chequeParcelasCount;
                        operacaoPagamento.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
                    }
                    operacaoPagamento.Persisted = contasPagarParcelasArgs.Persisted;
                    manager.Save(operacaoPagamento);

                    var documentoSituacao = new DocumentoSituacaoVO();
                    // Every document saved here gets the situation whose Id is 1.
                    documentoSituacao = EntityUtils.GetEntityByCriteria(documentoSituacao, () => documentoSituacao.Id == 1);

                    // One document is built from the installments of all grid rows and then
                    // receives the shared reference, observation and situation.
                    var documentoContaPagar = ContaPagarDocumentoParcelaBusiness.GerarDocumento(chequeParcelasList.Select(x => x.DocumentoParcelaPagar).ToList(), operacaoPagamento, empresa, pessoa);
                    documentoContaPagar.Referencia = referencia;
                    documentoContaPagar.Observacao = observacao;
                    documentoContaPagar.Situacao = documentoSituacao;
                    documentoContaPagar.Persisted = contasPagarParcelasArgs.Persisted;
                    manager.Save(documentoContaPagar);

                    var fornecedor = new FornecedorVO();
                    // Loads only the Id and Juros columns of the supplier whose person is the
                    // payee. When no supplier is found, the installments keep their daily interest
                    // percentage unchanged.
                    fornecedor = EntityUtils.GetEntityByCriteria(manager, fornecedor, ExpressionList.New(() => fornecedor.Id, () => fornecedor.Juros), DetachedCriteria.New(() => fornecedor.Pessoa.Id == pessoa.Id));

                    var chequeContratoPagar = new ChequeContratoPagarVO();
                    chequeContratoPagar.DocumentoContratoPagar = documentoContaPagar;
                    // DocumentoContratoPagar is the same object as documentoContaPagar, so this
                    // sets the flag that was already assigned above.
                    chequeContratoPagar.DocumentoContratoPagar.Persisted = contasPagarParcelasArgs.Persisted;
                    manager.Save(chequeContratoPagar);

                    // For each row, the installment is linked to the payment operation, the
                    // generating operation, the cost center and the contract document, and is
                    // typed as Cheque. It is saved before its cheque row so the cheque refers to a
                    // saved installment. The page-level bank fields are then copied to the cheque.
                    foreach (var chequeParcela in chequeParcelasList)
                    {
                        chequeParcela.DocumentoParcelaPagar.DocumentoPagamentoOrigem = pagamentoOrigem;
                        chequeParcela.DocumentoParcelaPagar.OperacaoPagamento = operacaoPagamento;
                        chequeParcela.DocumentoParcelaPagar.OperacaoGeradora = operacaoPagamento.Operacao;
                        chequeParcela.DocumentoParcelaPagar.CentroCusto = centroCusto;
                        chequeParcela.DocumentoParcelaPagar.DocumentoContratoPagar = documentoContaPagar;
                        chequeParcela.DocumentoParcelaPagar.Tipo = DocumentoTipoEnum.Cheque;
                        if (fornecedor != null)
                        {
                            chequeParcela.DocumentoParcelaPagar.PercentualJurosDiario = fornecedor.Juros;
                        }
                        chequeParcela.DocumentoParcelaPagar.Persisted = contasPagarParcelasArgs.Persisted;
                        // Runs before Save, so whatever it assigns to the installment is part of
                        // the saved row.
                        FinanceiroBusiness.AtribuirRegistroFinanceiro(manager, empresa, chequeParcela.DocumentoParcelaPagar);
                        manager.Save(chequeParcela.DocumentoParcelaPagar);
                        documentoParcelaPaga.Add(chequeParcela.DocumentoParcelaPagar);

                        // Agency, bank, account, issuer and phone are the same for every cheque.
                        // Only the cheque number and the installment data differ between rows.
                        chequeParcela.Agencia = txtAgencia.Text;
                        chequeParcela.Banco = banco;
                        chequeParcela.ChequeContratoPagar = chequeContratoPagar;
                        chequeParcela.CpfCnpjEmitente = txtEmitentePessoa.Text;
                        chequeParcela.Emitente = txtEmitente.Text;
                        chequeParcela.Fone = txtFone.Text;
                        chequeParcela.NumeroConta = txtConta.Text;
                        chequeParcela.Persisted = contasPagarParcelasArgs.Persisted;
                        manager.Save(chequeParcela);
                    }

                    manager.CommitTransaction();
                }
                catch
                {
                    // On any failure, the saves so far are undone and the exception is rethrown,
                    // so the caller sees the error and no success message is shown.
                    manager.RollbackTransaction();
                    throw;
                }
            }

            ControlUtils.ShowMessageBox("Cheque(s) incluido(s) com sucesso!");

            return documentoParcelaPaga;
        }


        /// <summary>
        /// Each length comes from the StringMaxSize of the mapped column, so the limits follow the
        /// entity mapping. The instance exists only to name the property paths.
        /// </summary>
        public void SetControlsMaxLength()
        {
            var chequeParcela = new ChequeParcelaPagarVO();

            txtAgencia.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.Agencia).StringMaxSize;
            txtEmitente.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.Emitente).StringMaxSize;
            txtEmitentePessoa.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.CpfCnpjEmitente).StringMaxSize;
            txtFone.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.Fone).StringMaxSize;
            txtNumeroCheque.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.NumeroCheque).StringMaxSize;
            txtConta.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.NumeroConta).StringMaxSize;
            txtObservacoesParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.DocumentoParcelaPagar.Observacoes).StringMaxSize;
            txtReferenciaParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.DocumentoParcelaPagar.Referencia).StringMaxSize;
        }

        /// <summary>
        /// Casts the page's master on each access. Hosting the page in a master of another type
        /// makes the cast throw.
        /// </summary>
        public WMContaPagarInserir Master
        {
            get { return ((WMContaPagarInserir)this.Page.Master); }
        }




    }
}
