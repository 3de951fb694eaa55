/*
 * Code-behind for a page that builds duplicate-type installments for accounts payable and saves
 * them, working inside the WMContaPagarInserir master page. On each load it hands its own controls
 * to the master and attaches handlers to the master's events. The master then calls back to fill
 * the installment grid, to copy a selected row into the edit fields, to write those fields back
 * into the row, and to persist every row. The grid's entity list is the state those handlers
 * share: FillData adds rows, the edit handlers change them in place, and InserirDuplicatas reads
 * them all and saves them in one transaction. IsRenegociada comes from the query string and marks
 * the saved installments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Duplicata
{
    public partial class FrmInserirDuplicatas : WPGenerica
    {
        /// <summary>
        /// Set from the "IsRenegociada" query-string value during Page_Load and left false when
        /// that parameter is absent; InserirDuplicatas reads it to flag each saved installment.
        /// </summary>
        public bool IsRenegociada { get; set; }

        /// <summary>
        /// A new page object is built for each request, so the master's references and handlers are
        /// assigned again on every load, postbacks included, after the base load has run.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            SetControlsMaxLength();

            this.Master.PanelTitulo.Title = "DUPLICATA";

            // The master is given this page's value box, change button and grid, so that its own
            // code can work with them.
            this.Master.TxtValorParcela = this.txtValorParcela;
            this.Master.BtnAlterar = this.btnAlterar;
            this.Master.GridParcelas = this.GridDuplicataParcelasPagar;

            // eventos da grid
            this.Master.GridParcelasRowSelect += new Action<PelnoDexEntity>(GridDuplicataParcelas_RowSelect);
            this.Master.AlterarParcelaClick += new Action<PelnoDexEntity>(GridDuplicataParcelas_Alterar);

            // eventos para montagem das parcelas
            this.Master.GridParcelasFillData += new Action<ContasPagarParcelasEventArgs>(GridDuplicataParcelas_FillData);
            this.Master.InserirPacelas += new Func<ContasPagarParcelasEventArgs, List<DocumentoParcelaPagarVO>>(GridDuplicataParcelas_InserirDuplicatas);

            // forçar criterio de FP somente para duplicata
            FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
            // Restricts the payment-method lookup to entries whose MeioPagamento.Id equals
            // Duplicata; the new formaPagamento instance only supplies the property path for the
            // expression.
            this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Duplicata, false);

            // A missing parameter leaves the property at its default of false; a present one is
            // converted to a boolean by ConvertibleUtils.
            var isRenegociada = Page.Request.QueryString["IsRenegociada"];
            if (isRenegociada != null)
            {
                this.IsRenegociada = ConvertibleUtils.ToBoolean(isRenegociada);
            }
        }

        /// <summary>
        /// Invoked by the master when a grid row is selected: copies that row's due date, document
        /// number, reference and notes into the edit fields. The cast throws if the row holds any
        /// other entity type.
        /// </summary>
        protected void GridDuplicataParcelas_RowSelect(PelnoDexEntity argEntity)
        {
            DuplicataParcelaPagarVO duplicata = (DuplicataParcelaPagarVO)argEntity;

            this.txtDataVencimento.SetTextValue(duplicata.DocumentoParcelaPagar.DataVencimento);
            this.txtNumeroDocumento.SetTextValue(duplicata.DocumentoParcelaPagar.NumeroDocumento);
            this.txtReferenciaParcela.Text = duplicata.DocumentoParcelaPagar.Referencia;
            this.txtObservacoesParcela.Text = duplicata.DocumentoParcelaPagar.Observacoes;
        }

        /// <summary>
        /// Reverse of RowSelect: writes the four edit fields back onto the same row entity when the
        /// master's change button is clicked, so the grid list changes in place before any insert.
        /// </summary>
        private void GridDuplicataParcelas_Alterar(PelnoDexEntity argEntity)
        {
            DuplicataParcelaPagarVO duplicata = (DuplicataParcelaPagarVO)argEntity;

            duplicata.DocumentoParcelaPagar.DataVencimento = this.txtDataVencimento.GetDateTime().ToDateTime(); ;
            duplicata.DocumentoParcelaPagar.NumeroDocumento = this.txtNumeroDocumento.Text;
            duplicata.DocumentoParcelaPagar.Referencia = this.txtReferenciaParcela.Text;
            duplicata.DocumentoParcelaPagar.Observacoes = this.txtObservacoesParcela.Text;
        }

        /// <summary>
        /// Builds generic payable documents from the arguments, wraps each one as a duplicate
        /// installment, and adds those installments to the unpersisted grid.
        /// </summary>
        protected void GridDuplicataParcelas_FillData(ContasPagarParcelasEventArgs contasPagarParcelasArgs)
        {
            try
            {
                List<DocumentoParcelaPagarVO> documentos =
                    ContaPagarDocumentoParcelaBusiness.GerarDocumentoParcelas(contasPagarParcelasArgs.FormaPagamento,
                                                                             contasPagarParcelasArgs.Valor,
                                                                             contasPagarParcelasArgs.Referencia,
                                                                             contasPagarParcelasArgs.Observacao,
                                                                             contasPagarParcelasArgs.QuantidadeParcelas,
                                                                             contasPagarParcelasArgs.PrimeiroVencimento,
                                                                             contasPagarParcelasArgs.DataEmissao,
                                                                             contasPagarParcelasArgs.Portador);
                List<DuplicataParcelaPagarVO> duplicatasParcelas = ContaPagarDuplicataBusiness.GerarDuplicataParcelas(documentos);
                // Grid keys are sequential strings starting at 1, so three generated installments
                // are stored as "1", "2" and "3".
                int idEntity = 1;
                foreach (DuplicataParcelaPagarVO duplicatasParcela in duplicatasParcelas)
                {
                    GridDuplicataParcelasPagar.EntityGridUnpersistent.AddGrid(Convert.ToString(idEntity), duplicatasParcela);
                    idEntity++;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Saves every installment currently in the grid within one entity-manager transaction and
        /// returns their payable documents in grid order. The master's handler signature hands the
        /// list back to the master.
        /// </summary>
        protected List<DocumentoParcelaPagarVO> GridDuplicataParcelas_InserirDuplicatas(ContasPagarParcelasEventArgs contasPagarParcelasArgs)
        {
            OperacaoVO operacao = contasPagarParcelasArgs.Operacao;
            PessoaVO pessoa = contasPagarParcelasArgs.Pessoa;
            EmpresaVO empresa = contasPagarParcelasArgs.Empresa;
            UsuarioVO usuario = contasPagarParcelasArgs.Usuario;
            FinanceiroFormaPagamentoVO formaPagamento = contasPagarParcelasArgs.FormaPagamento;
            FinanceiroCentroCustoVO centroCusto = contasPagarParcelasArgs.CentroCusto;
            int quantidadeParcelas = contasPagarParcelasArgs.QuantidadeParcelas;
            string referencia = contasPagarParcelasArgs.Referencia;
            string observacoes = contasPagarParcelasArgs.Observacao;
            OperacaoPagamentoVO operacaoPagamento;
            bool persisted = contasPagarParcelasArgs.Persisted;
            List<DocumentoParcelaPagarVO> documentosParcelaPagar = new List<DocumentoParcelaPagarVO>();
            List<DuplicataParcelaPagarVO> duplicatasParcelaPagar = this.GridDuplicataParcelasPagar.GetEntityList<DuplicataParcelaPagarVO>();
            // The number of grid rows replaces the count carried in the arguments, so later steps
            // use the rows that actually exist.
            quantidadeParcelas = duplicatasParcelaPagar.Count;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // Each following Save goes through this manager, so the commit or rollback
                    // below covers every entity this method writes.
                    em.BeginTransaction();
                    DocumentoPagamentoVO pagamentoOrigem = null;
                    var tipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.InclusaoDuplicataPagar;

                    // With no operation key on the master, a new operation is created and saved
                    // first so that later entities can reference it; otherwise the operation from
                    // the arguments is used, and any payment document already linked to it becomes
                    // the installments' origin.
                    if (string.IsNullOrEmpty(this.Master.OperacaoPrimaryKey))
                    {
                        operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        operacao.Descricao = "Inclusão de Duplicatas a Pagar";

                        operacao.Persisted = persisted;
                        em.Save(operacao);
                    }
                    else
                    {
                        pagamentoOrigem = new DocumentoPagamentoVO();
                        pagamentoOrigem = EntityUtils.GetEntityByCriteria(em, pagamentoOrigem, () => pagamentoOrigem.Operacao.Id == operacao.Id, () => pagamentoOrigem.Operacao.Empresa.Id == operacao.Empresa.Id);

                        if (pagamentoOrigem != null)
                        {
                            // This sets the same value the variable already holds, so the payment
                            // type is InclusaoDuplicataPagar whether or not a source payment is
                            // found.
                            tipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.InclusaoDuplicataPagar;
                        }

                        // This runs only when the lookup above found a payment document.
                        if (pagamentoOrigem != null)
                            em.Save(pagamentoOrigem);
                    }

                    DuplicataPagarOperacaoInclusaoVO operacaoInclusao = new DuplicataPagarOperacaoInclusaoVO();
                    // Reuses the inclusion record already stored for this operation and company;
                    // if there is none, one is created with Persisted forced to true, whatever the
                    // incoming flag says.
                    operacaoInclusao = EntityUtils.GetEntityByCriteria(em, operacaoInclusao, () => operacaoInclusao.Operacao.Id == operacao.Id,
                                                                       () => operacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id);

                    if (operacaoInclusao == null)
                    {
                        operacaoInclusao = new DuplicataPagarOperacaoInclusaoVO();
                        operacaoInclusao.Operacao = operacao;
                        operacaoInclusao.Persisted = true;
                        em.Save(operacaoInclusao);
                    }

                    // The payment total is the sum of ValorCapitalTotal across the grid rows; for
                    // example, three rows of 100.00 produce 300.00.
                    operacaoPagamento =
                        OperacaoPagamentoBusiness.GerarOperacaoPagamento(operacao, formaPagamento, duplicatasParcelaPagar.Select(x => x.DocumentoParcelaPagar).Sum(x => x.ValorCapitalTotal),
                                                                                tipoOperacaoFinanceiraEnum, TipoOperacaoFinanceiraEnum.InclusaoDuplicataPagar);

                    // Only payment methods that use a maximum number of installments receive the
                    // grid row count and the method's days between installments.
                    if (formaPagamento.UsaMaxParcelas)
                    {
                        operacaoPagamento.QuantidadeParcelas = quantidadeParcelas;
                        operacaoPagamento.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
                    }

                    operacaoPagamento.Persisted = persisted;
                    em.Save(operacaoPagamento);

                    DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
                    // Loads the document situation whose Id matches DocumentoSituacaoEnum.Aberto
                    // and assigns it to the contract.
                    documentoSituacao = EntityUtils.GetEntityByCriteria(documentoSituacao, () => documentoSituacao.Id == (int)DocumentoSituacaoEnum.Aberto);

                    // The contract document is built from the grid's payable documents and saved
                    // before the installments, because each installment refers to it.
                    DocumentoContratoPagarVO documentoContratoPagar =
                        ContaPagarDocumentoParcelaBusiness.GerarDocumento(duplicatasParcelaPagar.Select(x => x.DocumentoParcelaPagar).ToList(),
                                                                          operacaoPagamento, empresa, pessoa);
                    documentoContratoPagar.Referencia = referencia;
                    documentoContratoPagar.Observacao = observacoes;
                    documentoContratoPagar.Situacao = documentoSituacao;

                    documentoContratoPagar.Persisted = persisted;
                    em.Save(documentoContratoPagar);

                    FornecedorVO fornecedor = new FornecedorVO();
                    // Fetches only the Id and Juros columns of the supplier tied to the person.
                    // When no supplier is found, the installments keep their existing daily
                    // interest rate.
                    fornecedor = EntityUtils.GetEntityByCriteria(em, fornecedor, ExpressionList.New<FornecedorVO>(() => fornecedor.Id, () => fornecedor.Juros), 
                        DetachedCriteria.New<FornecedorVO>(() => fornecedor.Pessoa.Id == pessoa.Id));

                    //criação de Duplicata

                    DuplicataContratoPagarVO duplicataContratoPagar = new DuplicataContratoPagarVO();

                    duplicataContratoPagar.DocumentoContratoPagar = documentoContratoPagar;
                    duplicataContratoPagar.Persisted = persisted;
                    em.Save(duplicataContratoPagar);

                    // For each row, the payable document is linked to its origin payment, which is
                    // null for a new operation, and to the payment operation, cost center and
                    // contract. It is given a financial register and saved, and then the duplicate
                    // row that points to the shared duplicate contract is saved.
                    foreach (var duplicata in duplicatasParcelaPagar)
                    {
                        duplicata.DocumentoParcelaPagar.DocumentoPagamentoOrigem = pagamentoOrigem;
                        duplicata.DocumentoParcelaPagar.OperacaoPagamento = operacaoPagamento;
                        duplicata.DocumentoParcelaPagar.OperacaoGeradora = operacaoPagamento.Operacao;
                        duplicata.DocumentoParcelaPagar.CentroCusto = centroCusto;
                        duplicata.DocumentoParcelaPagar.DocumentoContratoPagar = documentoContratoPagar;
                        duplicata.DocumentoParcelaPagar.Tipo = DocumentoTipoEnum.Duplicata;

                        if (fornecedor != null)
                            duplicata.DocumentoParcelaPagar.PercentualJurosDiario = fornecedor.Juros;

                        duplicata.DocumentoParcelaPagar.Persisted = persisted;

                        // Sets the flag only to true; when the page is not in renegotiation mode
                        // the document keeps whatever value it already has.
                        if (IsRenegociada)
                        {
                            duplicata.DocumentoParcelaPagar.IsRenegociada = true;
                        }
                        
                        // The financial register is assigned before the payable document is saved,
                        // so the document is stored with it.
                        FinanceiroBusiness.AtribuirRegistroFinanceiro(em, empresa, duplicata.DocumentoParcelaPagar);
                        em.Save(duplicata.DocumentoParcelaPagar);

                        documentosParcelaPagar.Add(duplicata.DocumentoParcelaPagar);

                        duplicata.DuplicataContratoPagar = duplicataContratoPagar;
                        duplicata.Persisted = persisted;
                        em.Save(duplicata);
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure undoes every save in this method and rethrows; the success
                    // message below is therefore shown only after a commit.
                    em.RollbackTransaction();
                    throw;
                }
            }

            ControlUtils.ShowMessageBox("Duplicata(s) incluida(s) com sucesso!");
            
            return documentosParcelaPagar;
        }

        /// <summary>
        /// Limits the notes and reference boxes to the string sizes declared on the mapped columns.
        /// The new entity instance only serves to build the property expressions.
        /// </summary>
        public void SetControlsMaxLength()
        {
            DuplicataParcelaPagarVO cartaoParcela = new DuplicataParcelaPagarVO();
            this.txtObservacoesParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.DocumentoParcelaPagar.Observacoes).StringMaxSize;
            this.txtReferenciaParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => cartaoParcela.DocumentoParcelaPagar.Referencia).StringMaxSize;
        }

        /// <summary>
        /// Hides the base Master property with a typed cast; the cast throws if the page runs under
        /// a master of any other type.
        /// </summary>
        public new WMContaPagarInserir Master
        {
            get { return ((WMContaPagarInserir)base.Master); }
        }
    }
}
