/*
 * Handles entry of payable boleto installments inside a shared accounts-payable insertion master
 * page. Page_Load hands the page's controls to the master and subscribes to its events. When the
 * master raises them, FillData generates installments into an unsaved grid, RowSelect copies the
 * chosen row into the edit fields, and Alterar writes those fields back to the row. InserirBoletos
 * then saves the operation, the contract and every grid row in one transaction. The grid's entity
 * list, the fee box txtTaxaValor and IsRenegociada carry state between these steps.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Boleto;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Boleto
{
    /// <summary>
    /// Holds only boleto-specific behaviour; the shared insertion steps reach it through the events
    /// of the master returned by the Master property.
    /// </summary>
    public class FrmInserirBoletos : WPGenerica
    {
        protected PPanel PPanel1;
        /// <summary>
        /// Boleto fee value: OnBeginValidateForm adds it to the validated total, and InserirBoletos
        /// stores it as BoletoContratoPagarVO.TaxaValor.
        /// </summary>
        protected PTextBox txtTaxaValor;
        protected Ext.Net.BorderLayout BorderLayout1;
        protected PPanel panelBoletoParcela;
        /// <summary>
        /// Keeps the generated installments before they are saved; FillData adds rows to it and
        /// InserirBoletos reads them back with GetEntityList.
        /// </summary>
        protected Gui.UserControls.Operacoes.Financeiro.UcBoletoParcelaPagar GridBoletoParcelasPagar;
        protected PPanel pnlBoleto;
        protected PTextBox txtValorParcela;
        protected PDateBox txtDataVencimento;
        protected PTextBox txtLinhaDigitavel;
        protected PTextBox txtNossoNumero;
        protected PTextBox txtReferenciaParcela;
        protected PTextArea txtObservacoesParcela;
        protected PButton btnAlterar;

        /// <summary>
        /// Read from the query string in Page_Load and false when the parameter is absent; when
        /// true, InserirBoletos marks every saved installment as renegotiated.
        /// </summary>
        public bool IsRenegociada { get; set; }

        /// <summary>
        /// The base load runs first, then the master gets this page's controls and handlers; the
        /// subscriptions are repeated on each request because a new master instance serves every
        /// request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Limits the edit boxes to the column sizes declared on the entities, so typed text
            // cannot exceed what the database column holds.
            SetControlsMaxLength();

            this.Master.PanelTitulo.Title = "BOLETO";
            this.Master.TxtValorParcela = txtValorParcela;
            this.Master.BtnAlterar = btnAlterar;
            this.Master.GridParcelas = GridBoletoParcelasPagar;
            this.Master.GridParcelasRowSelect += GridBoletoParcelas_RowSelect;
            this.Master.AlterarParcelaClick += GridBoletoParcelas_Alterar;
            this.Master.GridParcelasFillData += GridBoletoParcelas_FillData;
            this.Master.InserirPacelas += GridBoletoParcelas_InserirBoletos;
            this.Master.BeginValidateForm += OnBeginValidateForm;

            // The VO instance serves only as the target of the property-path lambda, which
            // restricts the payment-form lookup to the Boleto payment means.
            var formaPagamento = new FinanceiroFormaPagamentoVO();
            this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Boleto, false);

            var requests = Page.Request.QueryString;
            // Only the presence of ValorMaximo is checked; the maximum assigned comes from the fee
            // box, not from the query string value.
            if (requests["ValorMaximo"] != null)
            {
                this.Master.ValorMaximo = txtTaxaValor.GetDecimalValue();
            }

            var isRenegociada = Page.Request.QueryString["IsRenegociada"];
            // ConvertibleUtils converts the raw string; without the parameter the property keeps
            // its default of false.
            if (isRenegociada != null)
            {
                IsRenegociada = ConvertibleUtils.ToBoolean(isRenegociada);
            }
        }

        /// <summary>
        /// Adds the boleto fee to the amount the master is validating, through the ref parameter.
        /// If the master passes 500.00 and the fee box holds 3.50, validation continues with
        /// 503.50.
        /// </summary>
        private void OnBeginValidateForm(ref decimal valor)
        {
            valor += txtTaxaValor.GetDecimalValue();
        }

        /// <summary>
        /// The cast expects grid rows to be BoletoParcelaPagarVO; any other entity type throws
        /// InvalidCastException. Due date, reference and notes come from the linked document
        /// installment.
        /// </summary>
        protected void GridBoletoParcelas_RowSelect(PelnoDexEntity argEntity)
        {
            var parcela = (BoletoParcelaPagarVO)argEntity;

            txtDataVencimento.SetTextValue(parcela.DocumentoParcelaPagar.DataVencimento);
            txtLinhaDigitavel.SetTextValue(parcela.LinhaDigitavel, false);
            txtNossoNumero.Text = parcela.NossoNumero;
            txtReferenciaParcela.Text = parcela.DocumentoParcelaPagar.Referencia;
            txtObservacoesParcela.Text = parcela.DocumentoParcelaPagar.Observacoes;
        }

        /// <summary>
        /// Copies the edit fields back into the selected row; each empty text box becomes null, so
        /// the entity stores null rather than an empty string.
        /// </summary>
        private void GridBoletoParcelas_Alterar(PelnoDexEntity argEntity)
        {
            var parcela = (BoletoParcelaPagarVO)argEntity;
            parcela.NossoNumero = txtNossoNumero.Text == "" ? null : txtNossoNumero.Text;
            parcela.LinhaDigitavel = txtLinhaDigitavel.Text == "" ? null : txtLinhaDigitavel.Text;
            parcela.DocumentoParcelaPagar.Referencia = txtReferenciaParcela.Text == "" ? null : txtReferenciaParcela.Text;
            parcela.DocumentoParcelaPagar.Observacoes = txtObservacoesParcela.Text == "" ? null : txtObservacoesParcela.Text;
            parcela.DocumentoParcelaPagar.DataVencimento = ConvertibleUtils.ToDateTime(txtDataVencimento.Text);
        }

        /// <summary>
        /// Generates the document installments from the master's form values and wraps them as
        /// boleto installments. The boleto installments are then added to the unsaved grid in the
        /// order the business method returns them.
        /// </summary>
        protected void GridBoletoParcelas_FillData(ContasPagarParcelasEventArgs contasPagarParcelasArgs)
        {
            var parcelasGeradas = ContaPagarDocumentoParcelaBusiness.GerarDocumentoParcelas(contasPagarParcelasArgs.FormaPagamento, contasPagarParcelasArgs.Valor, contasPagarParcelasArgs.Referencia,
                contasPagarParcelasArgs.Observacao, contasPagarParcelasArgs.QuantidadeParcelas, contasPagarParcelasArgs.PrimeiroVencimento, contasPagarParcelasArgs.DataEmissao, contasPagarParcelasArgs.Portador);

            var boleto = ContaPagarBoletoBusiness.GerarBoletoParcelas(parcelasGeradas);
            // Row keys are 1-based strings in generation order; for example, three installments
            // get keys "1", "2" and "3".
            var idx = 1;
            foreach (var bolet in boleto)
            {
                GridBoletoParcelasPagar.EntityGridUnpersistent.AddGrid(Convert.ToString(idx), bolet);
                idx++;
            }
        }

        /// <summary>
        /// Saves, in order, the operation, the inclusion record, the payment operation, the
        /// contract document and the boleto contract. Each grid installment and its boleto row
        /// follow, all in one transaction. Returns the saved document installments to the master.
        /// </summary>
        protected List<DocumentoParcelaPagarVO> GridBoletoParcelas_InserirBoletos(ContasPagarParcelasEventArgs contasPagarParcelasArgs)
        {
            OperacaoVO operacao = null;
            PessoaVO pessoa = null;
            DocumentoPagamentoVO pagamentoOrigem = null;

            var documentoSituacaoVO = new DocumentoSituacaoVO();

            FinanceiroFormaPagamentoVO formaPagamento = contasPagarParcelasArgs.FormaPagamento;
            pessoa = contasPagarParcelasArgs.Pessoa;
            EmpresaVO empresa = contasPagarParcelasArgs.Empresa;
            var usuario = contasPagarParcelasArgs.Usuario;
            FinanceiroCentroCustoVO centroCusto = contasPagarParcelasArgs.CentroCusto;
            int quantidadeParcelas = contasPagarParcelasArgs.QuantidadeParcelas;
            string referencia = contasPagarParcelasArgs.Referencia;
            string observacao = contasPagarParcelasArgs.Observacao;
            operacao = contasPagarParcelasArgs.Operacao;

            List<DocumentoParcelaPagarVO> parcelasResultado = new List<DocumentoParcelaPagarVO>();

            // The installment count comes from the grid rows and replaces the count in the event
            // arguments, so the saved count matches what the user sees.
            var parcelasGeradas = GridBoletoParcelasPagar.GetEntityList<BoletoParcelaPagarVO>();
            quantidadeParcelas = parcelasGeradas.Count;

            // Any exception rolls the transaction back and is rethrown, so nothing is committed
            // partially and the caller sees the failure; the success message is shown only after a
            // commit.
            using (var manager = EntityManagerHelper.CreateEntityManager())
            {
                try
                {
                    manager.BeginTransaction();

                    // The default type applies to a new operation; it changes to Pagamento only
                    // when a payment document is found for an existing operation.
                    var tipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.InclusaoBoletoPagar;

                    // An empty key on the master means no existing operation, so a new one is
                    // created and saved; otherwise the operation from the event arguments is used.
                    if (string.IsNullOrEmpty(this.Master.OperacaoPrimaryKey))
                    {
                        operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        operacao.Descricao = "Inclusão de Boletos a Pagar";

                        manager.Save(operacao);

                    }
                    else
                    {
                        pagamentoOrigem = new DocumentoPagamentoVO();
                        // Looks up the payment document of the same operation and company; the
                        // result may be null, and null is what each installment later receives as
                        // its origin.
                        pagamentoOrigem = EntityUtils.GetEntityByCriteria<DocumentoPagamentoVO>(manager, pagamentoOrigem,
                                                () => pagamentoOrigem.Operacao.Id == operacao.Id,
                                                () => pagamentoOrigem.Operacao.Empresa.Id == operacao.Empresa.Id);

                        if (pagamentoOrigem != null)
                        {
                            tipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.Pagamento;
                        }

                        if (pagamentoOrigem != null)
                            manager.Save(pagamentoOrigem);
                    }

                    var operacaoInclusao = new BoletoPagarOperacaoInclusaoVO();
                    // Reuses an existing inclusion record for this operation and company, so
                    // repeating the insert for the same operation adds no second record.
                    operacaoInclusao = EntityUtils.GetEntityByCriteria<BoletoPagarOperacaoInclusaoVO>(manager, operacaoInclusao, () => operacaoInclusao.Operacao.Id == operacao.Id,
                        () => operacaoInclusao.Operacao.Empresa.Id == operacao.Empresa.Id);

                    if (operacaoInclusao == null)
                    {
                        operacaoInclusao = new BoletoPagarOperacaoInclusaoVO();
                        operacaoInclusao.Operacao = operacao;
                        operacaoInclusao.Persisted = true;
                        manager.Save(operacaoInclusao);
                    }

                    // The payment total is the sum of ValorCapitalTotal over the grid's
                    // installments; for example, three installments of 100.00 give 300.00.
                    var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(operacao, formaPagamento, parcelasGeradas.Select(x => x.DocumentoParcelaPagar).Sum(x => x.ValorCapitalTotal),
                                                                                       tipoOperacaoFinanceiraEnum, TipoOperacaoFinanceiraEnum.InclusaoBoletoPagar);

                    // Installment count and spacing are copied only for payment forms that use a
                    // maximum number of installments.
                    if (formaPagamento.UsaMaxParcelas)
                    {
                        operacaoPagamento.QuantidadeParcelas = quantidadeParcelas;
                        operacaoPagamento.DiasEntreParcelas = formaPagamento.DiasEntreParcelas;
                    }

                    operacaoPagamento.Persisted = contasPagarParcelasArgs.Persisted;
                    manager.Save(operacaoPagamento);

                    // Every contract document created here starts in the Aberto status.
                    documentoSituacaoVO = EntityUtils.GetEntityByCriteria<DocumentoSituacaoVO>(documentoSituacaoVO, () => documentoSituacaoVO.Id == (int)DocumentoSituacaoEnum.Aberto);

                    var documentoContratoPagar = ContaPagarDocumentoParcelaBusiness.GerarDocumento(parcelasGeradas.Select(x => x.DocumentoParcelaPagar).ToList(), operacaoPagamento, empresa, pessoa);
                    documentoContratoPagar.Referencia = referencia;
                    documentoContratoPagar.Observacao = observacao;
                    documentoContratoPagar.Situacao = documentoSituacaoVO;
                    documentoContratoPagar.Persisted = contasPagarParcelasArgs.Persisted;
                    manager.Save(documentoContratoPagar);

                    var fornecedor = new FornecedorVO();
                    // Loads only the Id and Juros columns of the supplier whose Pessoa matches;
                    // the result is null when the person has no supplier record.
                    fornecedor = EntityUtils.GetEntityByCriteria<FornecedorVO>(manager, fornecedor, ExpressionList.New(() => fornecedor.Id, () => fornecedor.Juros), DetachedCriteria.New(() => fornecedor.Pessoa.Id == pessoa.Id));

                    var boletoContratoPagar = new BoletoContratoPagarVO();
                    boletoContratoPagar.DocumentoContratoPagar = documentoContratoPagar;
                    boletoContratoPagar.TaxaValor = txtTaxaValor.GetDecimalValue();
                    boletoContratoPagar.Persisted = contasPagarParcelasArgs.Persisted;
                    manager.Save(boletoContratoPagar);

                    // Each document installment is linked to the objects saved above before it is
                    // saved itself, so its references point to rows already written in this
                    // transaction.
                    foreach (var parcela in parcelasGeradas)
                    {
                        //associando os documentos ao pagamento gerado acima
                        parcela.DocumentoParcelaPagar.DocumentoPagamentoOrigem = pagamentoOrigem;
                        parcela.DocumentoParcelaPagar.OperacaoPagamento = operacaoPagamento;
                        parcela.DocumentoParcelaPagar.OperacaoGeradora = operacaoPagamento.Operacao;
                        parcela.DocumentoParcelaPagar.CentroCusto = centroCusto;
                        parcela.DocumentoParcelaPagar.DocumentoContratoPagar = documentoContratoPagar;
                        parcela.DocumentoParcelaPagar.Tipo = DocumentoTipoEnum.Boleto;
                        // Daily interest comes from the supplier only when one was found;
                        // otherwise the generated value is kept.
                        if (fornecedor != null) { parcela.DocumentoParcelaPagar.PercentualJurosDiario = fornecedor.Juros; }
                        parcela.DocumentoParcelaPagar.Persisted = contasPagarParcelasArgs.Persisted;

                        if (IsRenegociada)
                        {
                            parcela.DocumentoParcelaPagar.IsRenegociada = true;
                        }

                        // Runs before Save, so whatever it sets on the installment is saved with
                        // it.
                        FinanceiroBusiness.AtribuirRegistroFinanceiro(manager, empresa, parcela.DocumentoParcelaPagar);
                        manager.Save(parcela.DocumentoParcelaPagar);

                        parcelasResultado.Add(parcela.DocumentoParcelaPagar);

                        //associando o contrato de boleto as parcelas salvas acima
                        parcela.BoletoContratoPagar = boletoContratoPagar;
                        // The boleto row is saved after its document installment and the contract
                        // it references.
                        parcela.Persisted = contasPagarParcelasArgs.Persisted;
                        manager.Save(parcela);
                    }

                    manager.CommitTransaction();
                }
                catch
                {
                    manager.RollbackTransaction();
                    throw;
                }
            }

            ControlUtils.ShowMessageBox("Boletos(s) incluida(s) com sucesso!");
            return parcelasResultado;
        }
        
        /// <summary>
        /// The fresh VO only supplies the target for the lambdas, from which the column attributes
        /// and their maximum string sizes are read.
        /// </summary>
        public void SetControlsMaxLength()
        {
            var boletoParcela = new BoletoParcelaPagarVO();
            txtLinhaDigitavel.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => boletoParcela.LinhaDigitavel).StringMaxSize;
            txtNossoNumero.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => boletoParcela.NossoNumero).StringMaxSize;
            txtObservacoesParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => boletoParcela.DocumentoParcelaPagar.Observacoes).StringMaxSize;
            txtReferenciaParcela.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => boletoParcela.DocumentoParcelaPagar.Referencia).StringMaxSize;
        }

        /// <summary>
        /// Hides the base Master with a typed cast; a page placed under a different master type
        /// throws InvalidCastException on access.
        /// </summary>
        public new Master.Pages.WMContaPagarInserir Master
        {
            get { return (WMContaPagarInserir)base.Master; }
        }    
    }
}
