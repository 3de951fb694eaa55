/*
 * Shows a client's credit limit figures and average payment delay for the logged-in company. On
 * the first request, Page_Load decrypts the client key from the query string and loads the client
 * view. GetDadosDocumentosFechadosPagos and GetDocumentosAbertosAtrasado then query boleto,
 * duplicata and cheque installments and store counts and day totals in four fields.
 * CalculaMediaAtraso reads those fields, so it must run after both queries, while the three limit
 * labels come from ClienteOperacaoBusiness. Every installment query filters by the client Id and
 * by Empresa.Id, so Empresa has to be set before the queries run.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Widget.Cliente
{
    public class Widget_ClienteLimites : WPGenerica
    {
        #region Atributos

        //Data Object (Genereted)
        private EmpresaVO Empresa;
        /// <summary>
        /// Sum, over liquidated installments, of the days between receipt and due date.
        /// Installments paid early add negative values and lower it.
        /// </summary>
        private int TotalDiasDocumentoFechadoPago = 0;
        /// <summary>
        /// Number of liquidated installments of all three kinds, taken from queries separate from
        /// the ones that fill the day sum.
        /// </summary>
        private int TotalQuantidadeDocumentoFechadoPago = 0;
        /// <summary>
        /// Sum of whole days between now and the due date for open installments already past due,
        /// together with their count below.
        /// </summary>
        private int TotalDiasDocumentoAbertoAtrasado = 0;
        private int TotalQuantidadeDocumentoAbertoAtrasado = 0;

        //Controls
        protected global::Ext.Net.Viewport Viewport1;
        protected global::Ext.Net.Panel pnlPrincipal;
        /// <summary>
        /// These labels are written only on the first request: total, used and available limit,
        /// then average delay in whole days.
        /// </summary>
        protected PLabelBlock lblLimite;
        protected PLabelBlock lblLimiteUsado;
        protected PLabelBlock lblLimiteDisponivel;
        protected PLabelBlock lblMediaAtraso;
        #endregion

        #region Page_Load

        protected override void Page_Load( object sender, EventArgs e )
        {
            // Runs the base page setup before this widget reads the query string or the logged
            // company.
            base.Page_Load( sender, e );

            // Decrypted on every request, postbacks included, though paramsKey is only used inside
            // the first-load branch.
            string paramsKey = EncryptUtils.Decrypt( Request.QueryString[ "PrimaryKey" ] );

            // Must come before the query methods, whose criteria read Empresa.Id.
            Empresa = PageUtils.GetEmpresaLogada( Page );

            // All queries and label values are computed only on the initial request; a postback
            // skips them.
            if ( !Page.IsPostBack )
            {
                //Monta Document
                ClienteVW cliente = new ClienteVW();
                // Requests only the listed properties of the row whose keys match paramsKey; the
                // result replaces the empty instance that served to build the expressions.
                cliente = cliente.GetEntityByCriteria( ExpressionList.New( () => cliente.Id,
                                                                           () => cliente.Pessoa.NomeRazao,
                                                                           () => cliente.Pessoa.ApelidoFantasia,
                                                                           () => cliente.Pessoa.CpfCnpj,
                                                                           () => cliente.Endereco,
                                                                           () => cliente.Fone,
                                                                           () => cliente.Email ),
                                                       DetachedCriteria.NewFromKeys<ClienteVW>( cliente, paramsKey ) );

                // Both calls must precede CalculaMediaAtraso, which combines the four fields they
                // set.
                GetDadosDocumentosFechadosPagos(cliente);
                GetDocumentosAbertosAtrasado(cliente);

                //Set Control Values
                lblLimite.Text = FormaterUtils.FormatDecimal(ClienteOperacaoBusiness.GetLimiteTotal(cliente));
                lblLimiteUsado.Text = FormaterUtils.FormatDecimal(ClienteOperacaoBusiness.GetLimiteUsado(cliente));
                lblLimiteDisponivel.Text = FormaterUtils.FormatDecimal(ClienteOperacaoBusiness.GetLimiteDisponivel(cliente));
                // CalculaMediaAtraso already returns a truncated integer, so the label shows whole
                // days.
                lblMediaAtraso.Text = FormaterUtils.FormatInteger(CalculaMediaAtraso());
            }
        }

        /// <summary>
        /// Counts the client's liquidated installments of each kind, then runs a second set of
        /// queries with the same filters to sum receipt-minus-due days, and writes the totals into
        /// the shared fields.
        /// </summary>
        private void GetDadosDocumentosFechadosPagos(ClienteVW cliente)
        {
            //documentos e duplicatas 
            var boletoParcelaReceberDoc = new BoletoParcelaReceberVW();
            // Only the installment Id is projected because nothing but the number of rows is used
            // here.
            IList<BoletoParcelaReceberVW> boletoParcelaReceberDocs = EntityUtils.GetAll(boletoParcelaReceberDoc, ExpressionList.New(() => boletoParcelaReceberDoc.DocumentoParcelaReceber.Id), DetachedCriteria.New(() => boletoParcelaReceberDoc.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == cliente.Id,
                                                        () => boletoParcelaReceberDoc.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == Empresa.Id,
                                                        () => boletoParcelaReceberDoc.DocumentoParcelaReceber.Situacao.Id == (int)DocumentoSituacaoEnum.Liquidado));

            int TotalQtdBoletoFechadoPago = boletoParcelaReceberDocs.Count;

            var boletoDuplicataReceberDoc = new DuplicataParcelaReceberVW();
            IList<DuplicataParcelaReceberVW> duplicataParcelaReceberDocs = EntityUtils.GetAll(boletoDuplicataReceberDoc, ExpressionList.New(() => boletoDuplicataReceberDoc.DocumentoParcelaReceber.Id), DetachedCriteria.New(() => boletoDuplicataReceberDoc.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == cliente.Id,
                                                        () => boletoDuplicataReceberDoc.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == Empresa.Id,
                                                        () => boletoDuplicataReceberDoc.DocumentoParcelaReceber.Situacao.Id == (int)DocumentoSituacaoEnum.Liquidado));

            int TotalQtdDuplicataFechadoPago = duplicataParcelaReceberDocs.Count;

            //cheque
            var chequeDoc = new ChequeParcelaReceberVO();
            IList<ChequeParcelaReceberVO> chequeDocs = EntityUtils.GetAll(chequeDoc, ExpressionList.New(() => chequeDoc.DocumentoParcelaReceber.Id, () => chequeDoc.DocumentoParcelaReceber.DataVencimento, () => chequeDoc.DocumentoParcelaReceber.DataRecebimento), DetachedCriteria.New(() => chequeDoc.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == cliente.Id,
                                                    () => chequeDoc.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == Empresa.Id,
                                                    () => chequeDoc.DocumentoParcelaReceber.Situacao.Id == (int)DocumentoSituacaoEnum.Liquidado));

            int TotalQtdCheckFechadoPago = chequeDocs.Count;

            // Assigned before any day loop runs, so this count stays set even if a loop below
            // leaves the method early.
            TotalQuantidadeDocumentoFechadoPago = TotalQtdBoletoFechadoPago + TotalQtdDuplicataFechadoPago + TotalQtdCheckFechadoPago;


            // Calcula quantidade de dias entre o pagamento e o vencimento
            var boletoParcelaReceberDias = new BoletoParcelaReceberVW();
            // Projects only the two dates needed for the day difference.
            IList<BoletoParcelaReceberVW> boletoParcelaReceberDiasCollection = EntityUtils.GetAll(boletoParcelaReceberDias, ExpressionList.New(() => boletoParcelaReceberDias.DocumentoParcelaReceber.DataRecebimento, () => boletoParcelaReceberDias.DocumentoParcelaReceber.DataVencimento), DetachedCriteria.New(() => boletoParcelaReceberDias.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == cliente.Id,
                                                       () => boletoParcelaReceberDias.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == Empresa.Id,
                                                       () => boletoParcelaReceberDias.DocumentoParcelaReceber.Situacao.Id == (int)DocumentoSituacaoEnum.Liquidado));

            int TotalDiasBoletoFechadoPago = 0;
            foreach (BoletoParcelaReceberVW documento in boletoParcelaReceberDiasCollection)
            {
                // The return exits the whole method, not just the loop.
                // TotalDiasDocumentoFechadoPago is then never assigned and keeps its previous
                // value, 0 on a new page instance, while the count above is already set.
                if (!documento.DocumentoParcelaReceber.DataRecebimento.HasValue)
                    //documento nao pode ser recebido e nao ter datarecebimento preenchido
                    return;

                var dataPagamento = documento.DocumentoParcelaReceber.DataRecebimento.Value;
                var dataVencimento = documento.DocumentoParcelaReceber.DataVencimento;

                // TimeSpan.Days keeps the whole-day part, truncated toward zero. With a due date
                // on the 10th at midnight, a receipt on the 13th at midnight adds 3 and a receipt
                // on the 8th adds -2.
                TotalDiasBoletoFechadoPago += dataPagamento.Subtract(dataVencimento).Days;
            }

            var duplicataParcelaReceberDias = new DuplicataParcelaReceberVW();
            IList<DuplicataParcelaReceberVW> duplicataParcelaReceberDiasCollection = EntityUtils.GetAll(duplicataParcelaReceberDias, ExpressionList.New(() => duplicataParcelaReceberDias.DocumentoParcelaReceber.Id, () => duplicataParcelaReceberDias.DocumentoParcelaReceber.DataVencimento, () => duplicataParcelaReceberDias.DocumentoParcelaReceber.DataRecebimento), DetachedCriteria.New(() => duplicataParcelaReceberDias.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == cliente.Id,
                                                       () => duplicataParcelaReceberDias.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == Empresa.Id,
                                                       () => duplicataParcelaReceberDias.DocumentoParcelaReceber.Situacao.Id == (int)DocumentoSituacaoEnum.Liquidado));

            int TotalDiasDuplicataFechadoPago = 0;
            foreach (DuplicataParcelaReceberVW documento in duplicataParcelaReceberDiasCollection)
            {
                if (!documento.DocumentoParcelaReceber.DataRecebimento.HasValue)
                    //documento nao pode ser recebido e nao ter datarecebimento preenchido
                    return;

                var dataPagamento = documento.DocumentoParcelaReceber.DataRecebimento.Value;
                var dataVencimento = documento.DocumentoParcelaReceber.DataVencimento;

                // Same whole-day rule as for boletos; negative values come from receipts before
                // the due date.
                TotalDiasDuplicataFechadoPago += dataPagamento.Subtract(dataVencimento).Days;
            }

            var chequeParcelaReceberDias = new ChequeParcelaReceberVO();
            IList<ChequeParcelaReceberVO> chequeDocsCollection = EntityUtils.GetAll(chequeParcelaReceberDias, ExpressionList.New(() => chequeParcelaReceberDias.DocumentoParcelaReceber.Id, () => chequeParcelaReceberDias.DocumentoParcelaReceber.DataVencimento, () => chequeParcelaReceberDias.DocumentoParcelaReceber.DataRecebimento), DetachedCriteria.New(() => chequeParcelaReceberDias.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == cliente.Id,
                                                    () => chequeParcelaReceberDias.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == Empresa.Id,
                                                    () => chequeParcelaReceberDias.DocumentoParcelaReceber.Situacao.Id == (int)DocumentoSituacaoEnum.Liquidado));

            int TotalDiasChequeFechadoPago = 0;

            foreach (ChequeParcelaReceberVO documento in chequeDocsCollection)
            {
                if (!documento.DocumentoParcelaReceber.DataRecebimento.HasValue)
                    //documento nao pode ser recebido e nao ter datarecebimento preenchido
                    return;

                var dataPagamento = documento.DocumentoParcelaReceber.DataRecebimento.Value;
                var dataVencimento = documento.DocumentoParcelaReceber.DataVencimento;

                // Same difference for cheques, which are read from ChequeParcelaReceberVO, not
                // from a view type.
                TotalDiasChequeFechadoPago += dataPagamento.Subtract(dataVencimento).Days;
            }

            // Reached only when none of the three loops returned early.
            TotalDiasDocumentoFechadoPago = TotalDiasBoletoFechadoPago + TotalDiasDuplicataFechadoPago + TotalDiasChequeFechadoPago;
        }

        /// <summary>
        /// Counts open installments whose due date is before now, then sums how many whole days
        /// each is past due, and stores both totals for CalculaMediaAtraso.
        /// </summary>
        private void GetDocumentosAbertosAtrasado(ClienteVW cliente)
        {
            //documentos e duplicatas 
            var DataAtual = DateTime.Now;

            var boletoParcelaReceberDoc = new BoletoParcelaReceberVW();
            // The comparison is strict and DataAtual includes the current time, so an installment
            // whose DataVencimento is midnight today already matches.
            IList<BoletoParcelaReceberVW> boletoParcelaReceberDocs = EntityUtils.GetAll(boletoParcelaReceberDoc, ExpressionList.New(() => boletoParcelaReceberDoc.DocumentoParcelaReceber.Id), DetachedCriteria.New(() => boletoParcelaReceberDoc.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == cliente.Id,
                                                            () => boletoParcelaReceberDoc.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == Empresa.Id,
                                                            () => boletoParcelaReceberDoc.DocumentoParcelaReceber.Situacao.Id == (int)DocumentoSituacaoEnum.Aberto,
                                                            () => boletoParcelaReceberDoc.DocumentoParcelaReceber.DataVencimento < DataAtual));

            int TotalQtdBoletoAbertoAtrasado = boletoParcelaReceberDocs.Count;

            var boletoDuplicataReceberDoc = new DuplicataParcelaReceberVW();
            IList<DuplicataParcelaReceberVW> duplicataParcelaReceberDocs = EntityUtils.GetAll(boletoDuplicataReceberDoc, ExpressionList.New(() => boletoDuplicataReceberDoc.DocumentoParcelaReceber.Id), DetachedCriteria.New(() => boletoDuplicataReceberDoc.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == cliente.Id,
                                                        () => boletoDuplicataReceberDoc.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == Empresa.Id,
                                                        () => boletoDuplicataReceberDoc.DocumentoParcelaReceber.Situacao.Id == (int)DocumentoSituacaoEnum.Aberto,
                                                        () => boletoDuplicataReceberDoc.DocumentoParcelaReceber.DataVencimento < DataAtual));

            int TotalQtdDuplicataAbertoAtrasado = duplicataParcelaReceberDocs.Count;

            //cheque
            var chequeDoc = new ChequeParcelaReceberVO();
            IList<ChequeParcelaReceberVO> chequeDocs = EntityUtils.GetAll(chequeDoc, ExpressionList.New(() => chequeDoc.DocumentoParcelaReceber.Id), DetachedCriteria.New(() => chequeDoc.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == cliente.Id,
                                                    () => chequeDoc.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == Empresa.Id,
                                                    () => chequeDoc.DocumentoParcelaReceber.Situacao.Id == (int)DocumentoSituacaoEnum.Aberto,
                    () => chequeDoc.DocumentoParcelaReceber.DataVencimento < DataAtual));


            int TotalQtdCheckAbertoAtrasado = chequeDocs.Count;

            // Assigned before the day queries, with the same filters as those queries use.
            TotalQuantidadeDocumentoAbertoAtrasado = TotalQtdBoletoAbertoAtrasado + TotalQtdDuplicataAbertoAtrasado + TotalQtdCheckAbertoAtrasado;

            // Calcula quantidade de dias entre a data atual e o vencimento
            var boletoParcelaReceberDias = new BoletoParcelaReceberVW();
            // The projected DataRecebimento is not read below; only DataVencimento feeds the sum.
            IList<BoletoParcelaReceberVW> boletoParcelaReceberDiasCollection = EntityUtils.GetAll(boletoParcelaReceberDias, ExpressionList.New(() => boletoParcelaReceberDias.DocumentoParcelaReceber.DataRecebimento, () => boletoParcelaReceberDias.DocumentoParcelaReceber.DataVencimento), DetachedCriteria.New(() => boletoParcelaReceberDias.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == cliente.Id,
                                                       () => boletoParcelaReceberDias.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == Empresa.Id,
                                                       () => boletoParcelaReceberDias.DocumentoParcelaReceber.Situacao.Id == (int)DocumentoSituacaoEnum.Aberto,
                                             () => boletoParcelaReceberDias.DocumentoParcelaReceber.DataVencimento < DataAtual));

            int TotalDiasBoletoAbertoAtrasado = 0;
            foreach (BoletoParcelaReceberVW documento in boletoParcelaReceberDiasCollection)
            {
                var dataVencimento = documento.DocumentoParcelaReceber.DataVencimento;

                // Example: an installment due 5 days and 6 hours before DataAtual adds 5. One due
                // earlier today adds 0 but still counts in TotalQuantidadeDocumentoAbertoAtrasado,
                // which pulls the average down.
                TotalDiasBoletoAbertoAtrasado += DataAtual.Subtract(dataVencimento).Days;
            }

            var duplicataParcelaReceberDias = new DuplicataParcelaReceberVW();
            IList<DuplicataParcelaReceberVW> duplicataParcelaReceberDiasCollection = EntityUtils.GetAll(duplicataParcelaReceberDias, ExpressionList.New(() => duplicataParcelaReceberDias.DocumentoParcelaReceber.Id, () => duplicataParcelaReceberDias.DocumentoParcelaReceber.DataVencimento, () => duplicataParcelaReceberDias.DocumentoParcelaReceber.DataRecebimento), DetachedCriteria.New(() => duplicataParcelaReceberDias.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == cliente.Id,
                                                       () => duplicataParcelaReceberDias.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == Empresa.Id,
                                                       () => duplicataParcelaReceberDias.DocumentoParcelaReceber.Situacao.Id == (int)DocumentoSituacaoEnum.Aberto,
                                                       () => duplicataParcelaReceberDias.DocumentoParcelaReceber.DataVencimento < DataAtual));

            int TotalDiasDuplicataAbertoAtrasado = 0;
            foreach (DuplicataParcelaReceberVW documento in duplicataParcelaReceberDiasCollection)
            {
                var dataVencimento = documento.DocumentoParcelaReceber.DataVencimento;

                // Days are always zero or positive here, because the filter keeps only due dates
                // before DataAtual.
                TotalDiasDuplicataAbertoAtrasado += DataAtual.Subtract(dataVencimento).Days;
            }

            var chequeParcelaReceberDias = new ChequeParcelaReceberVO();
            IList<ChequeParcelaReceberVO> chequeDocsCollection = EntityUtils.GetAll(chequeParcelaReceberDias, ExpressionList.New(() => chequeParcelaReceberDias.DocumentoParcelaReceber.Id, () => chequeParcelaReceberDias.DocumentoParcelaReceber.DataVencimento, () => chequeParcelaReceberDias.DocumentoParcelaReceber.DataRecebimento), DetachedCriteria.New(() => chequeParcelaReceberDias.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == cliente.Id,
                                                    () => chequeParcelaReceberDias.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == Empresa.Id,
                                                    () => chequeParcelaReceberDias.DocumentoParcelaReceber.Situacao.Id == (int)DocumentoSituacaoEnum.Aberto,
                    () => chequeParcelaReceberDias.DocumentoParcelaReceber.DataVencimento < DataAtual));

            int TotalDiasChequeAbertoAtrasado = 0;

            foreach (ChequeParcelaReceberVO documento in chequeDocsCollection)
            {
                var dataVencimento = documento.DocumentoParcelaReceber.DataVencimento;
                // Same whole-day difference for overdue cheques.
                TotalDiasChequeAbertoAtrasado += DataAtual.Subtract(dataVencimento).Days;
            }

            // Unlike the paid-document method, this one has no early return, so the field is
            // always assigned once the queries finish.
            TotalDiasDocumentoAbertoAtrasado = TotalDiasBoletoAbertoAtrasado + TotalDiasDuplicataAbertoAtrasado + TotalDiasChequeAbertoAtrasado;
        }

        /// <summary>
        /// Returns the mean delay in days over paid and overdue installments together, mixing early
        /// payments (negative), late payments and days overdue in one integer.
        /// </summary>
        private int CalculaMediaAtraso()
        {
            // Calcular a média de atrasos, se não tem documentos fechados ou abertos, a média retorna 0
            int TotalQuantidadeDocumento = (TotalQuantidadeDocumentoAbertoAtrasado + TotalQuantidadeDocumentoFechadoPago);
            // Counts are never negative, so the sum is zero only when both are zero. The divisor
            // of 1 then prevents a DivideByZeroException, and with no rows the day sums are 0, so
            // the result is 0.
            if (TotalQuantidadeDocumentoFechadoPago == 0 && TotalQuantidadeDocumentoAbertoAtrasado == 0)
                TotalQuantidadeDocumento = 1;

            // Example: 3 paid installments totalling 6 days and 2 overdue ones totalling 10 days
            // give 16 days over 5 documents.
            int TotalDiasDocumento = (TotalDiasDocumentoAbertoAtrasado + TotalDiasDocumentoFechadoPago);

            // Integer division truncates toward zero: 16 / 5 gives 3, and a negative total such as
            // -7 over 2 gives -3.
            int MediaAtraso = (TotalDiasDocumento / TotalQuantidadeDocumento);

            return MediaAtraso;

        }

        #endregion Page_Load
    }
}
