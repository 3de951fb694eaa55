/*
 * Lookups tied to one payment document. Each method creates an empty entity as a local, passes it
 * with lambdas that name property paths off it, and gets back every row of that type whose linked
 * operation matches the payment's operation on both its Id and its company (Empresa) Id. Overloads
 * that take an IEntityManager run the query through it, and some let the caller pick which paths
 * to load. Overloads without a manager call EntityUtils.GetAll with the two conditions only. No
 * state is shared between calls, so the methods can be called in any order.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using System.Collections.Generic;
using System.Linq;

using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using System.Linq.Expressions;
using System;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento
{
    public static partial class ContasPagarPagamentoBusiness
    {
        /// <summary>
        /// Finds the cash-office (Tesouraria) movements written for this payment's operation. The
        /// load list is fixed: the movement itself plus its OperacaoRecebimento and Tesouraria
        /// references.
        /// </summary>
        public static IList<TesourariaMovimentacaoEspecieVO> GetTesourariaMovimentacaoEspecie(IEntityManager em, DocumentoPagamentoVO pagamento)
        {
            // The lambdas below name their paths off this local, so it must be the same object
            // that is passed to GetAllList.
            TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();

            return em.GetAllList<TesourariaMovimentacaoEspecieVO>(movimentacao,
                    ExpressionList.New(
                        () => movimentacao,
                        () => movimentacao.OperacaoRecebimento,
                        () => movimentacao.Tesouraria),
                    DetachedCriteria.New(
                        () => movimentacao.Operacao.Id == pagamento.Operacao.Id, 
                        () => movimentacao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id));
        }
        /// <summary>
        /// Bank-account movements for the payment's operation, where the caller chooses what to
        /// load. Any extra criteria are appended with Concat after the two operation conditions.
        /// When the last argument is omitted, null is what gets passed to Concat.
        /// </summary>
        public static IList<ContaBancariaMovimentacaoEspecieVO> GetContaBancariaMovimentacaoEspecie(IEntityManager em, DocumentoPagamentoVO pagamento, Expression<Func<object>>[] expressionsList, DetachedCriteria detachedCriteriaExtra = null)
        {
            var movimentacao = new ContaBancariaMovimentacaoEspecieVO();

            // Reuses the caller's expression array as given. A caller that wants the same load as
            // the two-argument overload must list the entity, OperacaoRecebimento and
            // ContaBancaria itself.
            return em.GetAllList<ContaBancariaMovimentacaoEspecieVO>(movimentacao, expressionsList,
                    DetachedCriteria.New(
                        () => movimentacao.Operacao.Id == pagamento.Operacao.Id,
                        () => movimentacao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id).Concat(detachedCriteriaExtra));
        }
        /// <summary>
        /// Same filter as the overload above, but with a fixed load list: the movement, its
        /// OperacaoRecebimento and its ContaBancaria. There are no extra criteria.
        /// </summary>
        public static IList<ContaBancariaMovimentacaoEspecieVO> GetContaBancariaMovimentacaoEspecie(IEntityManager em, DocumentoPagamentoVO pagamento)
        {
            ContaBancariaMovimentacaoEspecieVO movimentacao = new ContaBancariaMovimentacaoEspecieVO();

            return em.GetAllList<ContaBancariaMovimentacaoEspecieVO>(movimentacao,
                    ExpressionList.New(
                        () => movimentacao,
                        () => movimentacao.OperacaoRecebimento, 
                        () => movimentacao.ContaBancaria), 
                    DetachedCriteria.New(
                        () => movimentacao.Operacao.Id == pagamento.Operacao.Id, 
                        () => movimentacao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id));
        }
        #region Duplicata

        /// <summary>
        /// Duplicata contracts posted by this payment. A contract reaches the operation through
        /// DocumentoContratoPagar, then that document's OperacaoPagamento, then Operacao.
        /// </summary>
        public static IList<DuplicataContratoPagarVO> GetDuplicataContratoLancados(IEntityManager em, DocumentoPagamentoVO pagamento)
        {
            DuplicataContratoPagarVO duplicataContratoVO = new DuplicataContratoPagarVO();

            // The load list names only the contract document's Id and its Empresa Id. A caller
            // that needs other fields of the contract must read them separately.
            IList<DuplicataContratoPagarVO> duplicataContratoLancados = em.GetAllList<DuplicataContratoPagarVO>(duplicataContratoVO,
                    ExpressionList.New(
                        () => duplicataContratoVO.DocumentoContratoPagar.Id,
                        () => duplicataContratoVO.DocumentoContratoPagar.Empresa.Id),
                    DetachedCriteria.New(
                        () => duplicataContratoVO.DocumentoContratoPagar.OperacaoPagamento.Operacao.Id == pagamento.Operacao.Id,
                        () => duplicataContratoVO.DocumentoContratoPagar.OperacaoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id));

            // The result is returned as the manager built it, with no filtering or sorting added
            // here.
            return duplicataContratoLancados;
        }

        #endregion

        #region Boleto
        /// <summary>
        /// Boleto contracts posted by this payment. The load list and the path to the operation are
        /// the same as in the Duplicata query: DocumentoContratoPagar, OperacaoPagamento, Operacao.
        /// </summary>
        public static IList<BoletoContratoPagarVO> GetBoletoContratoLancados(IEntityManager em, DocumentoPagamentoVO pagamento)
        {
            BoletoContratoPagarVO boletoContratoVO = new BoletoContratoPagarVO();

            // Only the document Id and Empresa Id are named in the load list, so two contracts on
            // the same document both appear but carry the same two keys.
            IList<BoletoContratoPagarVO> boletoContratoLancados = em.GetAllList<BoletoContratoPagarVO>(boletoContratoVO,
                    ExpressionList.New(
                        () => boletoContratoVO.DocumentoContratoPagar.Id,
                        () => boletoContratoVO.DocumentoContratoPagar.Empresa.Id),
                    DetachedCriteria.New(
                        () => boletoContratoVO.DocumentoContratoPagar.OperacaoPagamento.Operacao.Id == pagamento.Operacao.Id,
                        () => boletoContratoVO.DocumentoContratoPagar.OperacaoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id));

            return boletoContratoLancados;
        }

        #endregion

        #region Cheque

        /// <summary>
        /// Cheque contracts posted by this payment. The recebimento parameter is a
        /// DocumentoPagamentoVO and is used exactly as pagamento is in the other methods.
        /// </summary>
        public static IList<ChequeContratoPagarVO> GetChequeContratoLancados(IEntityManager em, DocumentoPagamentoVO recebimento)
        {
            ChequeContratoPagarVO chequeContratoVO = new ChequeContratoPagarVO();

            // The load list names only DocumentoContratoPagar.Id and its Empresa Id. The filter
            // walks OperacaoPagamento down to Operacao, as in the other contract queries.
            IList<ChequeContratoPagarVO> chequeContratoLancados = em.GetAllList<ChequeContratoPagarVO>(chequeContratoVO,
                    ExpressionList.New(
                        () => chequeContratoVO.DocumentoContratoPagar.Id,
                        () => chequeContratoVO.DocumentoContratoPagar.Empresa.Id),
                    DetachedCriteria.New(
                        () => chequeContratoVO.DocumentoContratoPagar.OperacaoPagamento.Operacao.Id == recebimento.Operacao.Id,
                        () => chequeContratoVO.DocumentoContratoPagar.OperacaoPagamento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id));
            return chequeContratoLancados;
        }

        #endregion

        #region ChequeParcela

        /// <summary>
        /// Cheque instalments for the payment. The path is one level deeper than for contracts:
        /// instalment, then ChequeContratoPagar, then DocumentoContratoPagar, OperacaoPagamento and
        /// Operacao. The caller decides what is loaded.
        /// </summary>
        public static IList<ChequeParcelaPagarVO> GetChequeParcelaLancados(IEntityManager em, DocumentoPagamentoVO pagamento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            ChequeParcelaPagarVO chequeParcela = new ChequeParcelaPagarVO();

            // The expression list is passed through untouched. What the returned instalments
            // contain depends entirely on what the caller supplied.
            return em.GetAllList<ChequeParcelaPagarVO>(chequeParcela, expressionsList,
                    DetachedCriteria.New(
                        () => chequeParcela.ChequeContratoPagar.DocumentoContratoPagar.OperacaoPagamento.Operacao.Id == pagamento.Operacao.Id,
                        () => chequeParcela.ChequeContratoPagar.DocumentoContratoPagar.OperacaoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id));
        }

        /// <summary>
        /// Manager-free overload: EntityUtils.GetAll receives the two operation conditions
        /// directly, with no expression list.
        /// </summary>
        public static IList<ChequeParcelaPagarVO> GetChequeParcelaLancados(DocumentoPagamentoVO pagamento)
        {
            ChequeParcelaPagarVO chequeParcela = new ChequeParcelaPagarVO();

            return EntityUtils.GetAll<ChequeParcelaPagarVO>(chequeParcela,
                        () => chequeParcela.ChequeContratoPagar.DocumentoContratoPagar.OperacaoPagamento.Operacao.Id == pagamento.Operacao.Id,
                        () => chequeParcela.ChequeContratoPagar.DocumentoContratoPagar.OperacaoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id);
        }

        #endregion ChequeParcela

        #region DuplicataParcela

        /// <summary>
        /// Duplicata instalments for the payment. The filter goes through DuplicataContratoPagar
        /// and then the contract's document, operation-of-payment and operation. The caller
        /// supplies the load list.
        /// </summary>
        public static IList<DuplicataParcelaPagarVO> GetDuplicataParcelaLancados(IEntityManager em, DocumentoPagamentoVO pagamento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            DuplicataParcelaPagarVO duplicataParcela = new DuplicataParcelaPagarVO();

            return em.GetAllList<DuplicataParcelaPagarVO>(duplicataParcela, expressionsList,
                    DetachedCriteria.New(
                        () => duplicataParcela.DuplicataContratoPagar.DocumentoContratoPagar.OperacaoPagamento.Operacao.Id == pagamento.Operacao.Id,
                        () => duplicataParcela.DuplicataContratoPagar.DocumentoContratoPagar.OperacaoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id));
        }

        #endregion DuplicataParcela

        #region BoletoParcela
        /// <summary>
        /// Boleto instalments for the payment. The filter goes through BoletoContratoPagar. The two
        /// conditions are built with ComparissonList.New instead of DetachedCriteria.New.
        /// </summary>
        public static IList<BoletoParcelaPagarVO> GetBoletoParcelaLancados(IEntityManager em, DocumentoPagamentoVO pagamento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            BoletoParcelaPagarVO boletoParcela = new BoletoParcelaPagarVO();

            return em.GetAllList<BoletoParcelaPagarVO>(boletoParcela, expressionsList,
                    ComparissonList.New(
                        () => boletoParcela.BoletoContratoPagar.DocumentoContratoPagar.OperacaoPagamento.Operacao.Id == pagamento.Operacao.Id,
                        () => boletoParcela.BoletoContratoPagar.DocumentoContratoPagar.OperacaoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id));
        }
        #endregion BoletoParcela

        #region CARTAO

        #region CartaoContrato

        /// <summary>
        /// Card contracts posted by this payment. The load list is the document Id and Empresa Id,
        /// and the conditions are built with ComparissonList. The recebimento parameter is the
        /// payment document.
        /// </summary>
        public static IList<CartaoContratoPagarVO> GetCartaoContratoLancados(IEntityManager em, DocumentoPagamentoVO recebimento)
        {
            CartaoContratoPagarVO cartaoContratoVO = new CartaoContratoPagarVO();

            // The conditions follow DocumentoContratoPagar, then OperacaoPagamento, then Operacao,
            // and compare both the Id and the company Id against the payment's operation.
            IList<CartaoContratoPagarVO> cartaoContratoLancados = em.GetAllList<CartaoContratoPagarVO>(cartaoContratoVO,
                ExpressionList.New(
                    () => cartaoContratoVO.DocumentoContratoPagar.Id,
                    () => cartaoContratoVO.DocumentoContratoPagar.Empresa.Id),
                ComparissonList.New(
                    () => cartaoContratoVO.DocumentoContratoPagar.OperacaoPagamento.Operacao.Id == recebimento.Operacao.Id,
                    () => cartaoContratoVO.DocumentoContratoPagar.OperacaoPagamento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id));

            return cartaoContratoLancados;
        }

        #endregion

        #region CartaoParcela
        /// <summary>
        /// Card instalments for the payment. The filter goes through CartaoContratoPagar, the
        /// caller chooses what is loaded, and the conditions are built with ComparissonList.
        /// </summary>
        public static IList<CartaoParcelaPagarVO> GetCartaoParcelaLancados(IEntityManager em, DocumentoPagamentoVO pagamento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            CartaoParcelaPagarVO cartaoParcela = new CartaoParcelaPagarVO();

            return em.GetAllList<CartaoParcelaPagarVO>(cartaoParcela, expressionsList,
                    ComparissonList.New(
                        () => cartaoParcela.CartaoContratoPagar.DocumentoContratoPagar.OperacaoPagamento.Operacao.Id == pagamento.Operacao.Id,
                        () => cartaoParcela.CartaoContratoPagar.DocumentoContratoPagar.OperacaoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id));
        }
        #endregion
        /// <summary>
        /// Manager-free overload of the card instalment query. EntityUtils.GetAll gets the two
        /// conditions and no load list.
        /// </summary>
        public static IList<CartaoParcelaPagarVO> GetCartaoParcelaLancados(DocumentoPagamentoVO pagamento)
        {
            CartaoParcelaPagarVO cartaoParcela = new CartaoParcelaPagarVO();

            return EntityUtils.GetAll<CartaoParcelaPagarVO>(cartaoParcela,
                        () => cartaoParcela.CartaoContratoPagar.DocumentoContratoPagar.OperacaoPagamento.Operacao.Id == pagamento.Operacao.Id,
                        () => cartaoParcela.CartaoContratoPagar.DocumentoContratoPagar.OperacaoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id);
        }

        #endregion


        #region OperacaoPagamento

        /// <summary>
        /// Payment operations that belong to the same operation as the payment document. The load
        /// list asks for the whole OperacaoPagamento entity.
        /// </summary>
        public static IList<OperacaoPagamentoVO> GetOperacoesPagamento(IEntityManager em, DocumentoPagamentoVO recebimento)
        {
            OperacaoPagamentoVO operacaoPagamento = new OperacaoPagamentoVO();

            // Unlike the contract queries, the filter compares Operacao directly on the
            // OperacaoPagamento, with no document in between.
            IList<OperacaoPagamentoVO> operacoesPagamento = em.GetAllList<OperacaoPagamentoVO>(operacaoPagamento,
                        ExpressionList.New(
                            () => operacaoPagamento),
                        ComparissonList.New(
                            () => operacaoPagamento.Operacao.Id == recebimento.Operacao.Id,
                            () => operacaoPagamento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id));
            
            return operacoesPagamento;
        }
        #endregion OperacaoPagamento

        #region ParcelasPagarRefaturadas

        /// <summary>
        /// Payable instalments created by refaturacao of this payment. Here the filter follows
        /// DocumentoPagamentoRefaturacao, not DocumentoPagamento, so an instalment that is only
        /// settled by the payment does not match.
        /// </summary>
        public static IList<DocumentoParcelaPagarVO> GetParcelasRefaturadasGeradasPeloPagamento(IEntityManager em, DocumentoPagamentoVO pagamento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            DocumentoParcelaPagarVO parcelaGeradaPeloPagamento = new DocumentoParcelaPagarVO();

            // The prototype and the caller's expression list go to GetAllList together, and the
            // two conditions are built with ComparissonList.
            IList<DocumentoParcelaPagarVO> parcelasGeradasPeloPagamento = em.GetAllList<DocumentoParcelaPagarVO>(
                        parcelaGeradaPeloPagamento,
                        expressionsList,
                        ComparissonList.New(
                            () => parcelaGeradaPeloPagamento.DocumentoPagamentoRefaturacao.Operacao.Id == pagamento.Operacao.Id,
                            () => parcelaGeradaPeloPagamento.DocumentoPagamentoRefaturacao.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id));

            return parcelasGeradasPeloPagamento;
        }
        #endregion

        #region PagamentoParcela
        /// <summary>
        /// Links between the payment document and its instalments, with the fields chosen by the
        /// caller. The match is on the linked DocumentoPagamento's operation.
        /// </summary>
        public static IList<DocumentoPagamentoParcelaVO> GetPagamentoParcelas(IEntityManager em, DocumentoPagamentoVO pagamento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            DocumentoPagamentoParcelaVO pagamentoParcelaVO = new DocumentoPagamentoParcelaVO();

            // The two conditions are built with DetachedCriteria here, while the neighbouring
            // refaturacao query uses ComparissonList.
            IList<DocumentoPagamentoParcelaVO> pagamentoParcelas =
                em.GetAllList<DocumentoPagamentoParcelaVO>(pagamentoParcelaVO, expressionsList,
            DetachedCriteria.New(
                    () => pagamentoParcelaVO.DocumentoPagamento.Operacao.Id == pagamento.Operacao.Id,
                    () => pagamentoParcelaVO.DocumentoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id));

            return pagamentoParcelas;
        }
        /// <summary>
        /// Manager-free overload: the same two conditions on DocumentoPagamento.Operacao are passed
        /// to EntityUtils.GetAll, with no expression list.
        /// </summary>
        public static IList<DocumentoPagamentoParcelaVO> GetPagamentoParcelas(DocumentoPagamentoVO pagamento)
        {
            DocumentoPagamentoParcelaVO pagamentoParcelaVO = new DocumentoPagamentoParcelaVO();

            IList<DocumentoPagamentoParcelaVO> pagamentoParcelas =
                EntityUtils.GetAll<DocumentoPagamentoParcelaVO>(pagamentoParcelaVO,
            () => pagamentoParcelaVO.DocumentoPagamento.Operacao.Id == pagamento.Operacao.Id,
            () => pagamentoParcelaVO.DocumentoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id);

            return pagamentoParcelas;
        }
        #endregion

        #region ParcelasPagarEnvolvidas

        /// <summary>
        /// Payable instalments linked to this payment through DocumentoPagamento. It differs from
        /// the refaturacao query, which follows DocumentoPagamentoRefaturacao. There is only a
        /// manager-free form, which calls EntityUtils.GetAll.
        /// </summary>
        public static IList<DocumentoParcelaPagarVO> GetParcelasEnvolvidas(DocumentoPagamentoVO pagamento)
        {
            DocumentoParcelaPagarVO parcelaEnvolvida = new DocumentoParcelaPagarVO();

            // Both the operation Id and the company Id must match, as in every other lookup here.
            IList<DocumentoParcelaPagarVO> parcelasEnvolvidas = EntityUtils.GetAll<DocumentoParcelaPagarVO>(parcelaEnvolvida,
                    () => parcelaEnvolvida.DocumentoPagamento.Operacao.Id == pagamento.Operacao.Id,
                    () => parcelaEnvolvida.DocumentoPagamento.Operacao.Empresa.Id == pagamento.Operacao.Empresa.Id);
            
            return parcelasEnvolvidas;
        }
        #endregion
    }
}
