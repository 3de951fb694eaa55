/*
 * Query helpers that, given a receipt document (DocumentoRecebimentoVO) or an operation, fetch the
 * installments, card contracts, card installments, DuplicataParcelaReceberVO rows and
 * OperacaoRecebimentoVO rows tied to it through the entity manager. Each query method except the
 * key-string GetRecebimentoParcelas follows one pattern. It creates an empty entity instance that
 * only roots the property paths in the lambdas, then calls GetAllList or GetAllArray with an
 * optional set of fields to load and criteria that match the operation on both its Id and its
 * company's Id. The overloads without an expression list either fix a small field set or pass
 * none. Only the key-string GetRecebimentoParcelas opens and disposes its own entity manager;
 * every other method runs on the caller's and leaves it open.
 */
using System;
using System.Collections.Generic;

using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using Veltatec.Data.Framework.Exceptions;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    /// <summary>
    /// Classe para operações em parcelas do documento de recebimento
    /// </summary>
    public static partial class ContasReceberRecebimentoBusiness
    {
        /// <summary>
        /// Reaches DuplicataParcelaReceberVO rows through
        /// DuplicataContratoReceber.DocumentoContratoReceber.OperacaoRecebimento to the receipt's
        /// operation. Both the operation Id and the company Id must match, so rows of another
        /// company that share the same operation Id are excluded. The criteria read
        /// recebimento.Operacao.Id and recebimento.Operacao.Empresa.Id, so the caller must pass a
        /// receipt whose operation and company are set. expressionsList is passed through
        /// unchanged.
        /// </summary>
        public static IList<DuplicataParcelaReceberVO> GetDuplicataParcelaLancados(IEntityManager em, DocumentoRecebimentoVO recebimento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            // Never filled here; it only roots the property paths written in the lambdas passed to
            // the entity manager.
            DuplicataParcelaReceberVO duplicataParcela = new DuplicataParcelaReceberVO();
            return em.GetAllList<DuplicataParcelaReceberVO>(duplicataParcela, expressionsList, ComparissonList.New(
                (() => duplicataParcela.DuplicataContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => duplicataParcela.DuplicataContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
        }

        /// <summary>
        /// Card contracts whose DocumentoContratoReceber belongs to an OperacaoRecebimento of the
        /// receipt's operation, matched on operation Id and company Id. The path is one hop shorter
        /// than the card installment query, which goes through CartaoContratoReceber first.
        /// </summary>
        public static IList<CartaoContratoReceberVO> GetCartaoContratoLancados(IEntityManager em, DocumentoRecebimentoVO recebimento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            CartaoContratoReceberVO cartaoContratoVO = new CartaoContratoReceberVO();
            IList<CartaoContratoReceberVO> reponse = em.GetAllList<CartaoContratoReceberVO>(cartaoContratoVO, expressionsList, ComparissonList.New(
                (() => cartaoContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => cartaoContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
            return reponse;
        }

        /// <summary>
        /// Same filter as the overload above, but the loaded fields are fixed to the Id and company
        /// Id of DocumentoContratoReceber instead of being taken from the caller.
        /// </summary>
        public static IList<CartaoContratoReceberVO> GetCartaoContratoLancados(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            CartaoContratoReceberVO cartaoContratoVO = new CartaoContratoReceberVO();
            IList<CartaoContratoReceberVO> reponse = em.GetAllList<CartaoContratoReceberVO>(cartaoContratoVO, ExpressionList.New(
                (() => cartaoContratoVO.DocumentoContratoReceber.Id),
                (() => cartaoContratoVO.DocumentoContratoReceber.Empresa.Id)), ComparissonList.New(
                (() => cartaoContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => cartaoContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
            return reponse;
        }

        /// <summary>
        /// Card installments, reached through CartaoContratoReceber and its
        /// DocumentoContratoReceber to the receipt's operation, with the caller choosing the loaded
        /// fields.
        /// </summary>
        public static IList<CartaoParcelaReceberVO> GetCartaoParcelaLancados(IEntityManager em, DocumentoRecebimentoVO recebimento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            CartaoParcelaReceberVO cartaoParcela = new CartaoParcelaReceberVO();
            return em.GetAllList<CartaoParcelaReceberVO>(cartaoParcela, expressionsList, ComparissonList.New(
                (() => cartaoParcela.CartaoContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => cartaoParcela.CartaoContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
        }

        /// <summary>
        /// Fixes the loaded field to DocumentoParcelaReceber.ValorCapitalTotal. A caller that reads
        /// other fields of the results should use the overload taking an expression list.
        /// </summary>
        public static IList<CartaoParcelaReceberVO> GetCartaoParcelaLancados(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            CartaoParcelaReceberVO cartaoParcela = new CartaoParcelaReceberVO();
            return em.GetAllList<CartaoParcelaReceberVO>(cartaoParcela, ExpressionList.New(
                (() => cartaoParcela.DocumentoParcelaReceber.ValorCapitalTotal)), ComparissonList.New(
                (() => cartaoParcela.CartaoContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => cartaoParcela.CartaoContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
        }

        /// <summary>
        /// OperacaoRecebimentoVO rows linked directly to the receipt's operation, with no contract
        /// in between; matched on operation Id and company Id.
        /// </summary>
        public static IList<OperacaoRecebimentoVO> GetOperacoesRecebimento(IEntityManager em, DocumentoRecebimentoVO recebimento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            OperacaoRecebimentoVO operacaoRecebimento = new OperacaoRecebimentoVO();
            return em.GetAllList<OperacaoRecebimentoVO>(operacaoRecebimento, expressionsList, ComparissonList.New(
                (() => operacaoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => operacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
        }

        /// <summary>
        /// Passes the entity itself as the single expression, rather than a list of its properties.
        /// </summary>
        public static IList<OperacaoRecebimentoVO> GetOperacoesRecebimento(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            OperacaoRecebimentoVO operacaoRecebimento = new OperacaoRecebimentoVO();
            return em.GetAllList<OperacaoRecebimentoVO>(operacaoRecebimento, ExpressionList.New((() => operacaoRecebimento)), ComparissonList.New(
                (() => operacaoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => operacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
        }

        /// <summary>
        /// Installments whose DocumentoRecebimento points at this receipt's operation. No field
        /// list is passed, so what gets loaded is left to that GetAllList overload.
        /// </summary>
        public static IList<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> GetParcelasEnvolvidas(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO parcelaEnvolvida = new Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO();
            return em.GetAllList<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO>(parcelaEnvolvida, ComparissonList.New(
                (() => parcelaEnvolvida.DocumentoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => parcelaEnvolvida.DocumentoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
        }

        /// <summary>
        /// Same criteria as the overload above, with the loaded fields chosen by the caller.
        /// </summary>
        public static IList<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> GetParcelasEnvolvidas(IEntityManager em, DocumentoRecebimentoVO recebimento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO parcelaEnvolvida = new Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO();
            return em.GetAllList<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO>(parcelaEnvolvida, expressionsList, ComparissonList.New(
                (() => parcelaEnvolvida.DocumentoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => parcelaEnvolvida.DocumentoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
        }

        /// <summary>
        /// Follows a different link from GetParcelasEnvolvidas: it goes through the installment's
        /// DocumentoContratoReceber.OperacaoRecebimento rather than its DocumentoRecebimento. The
        /// two lists can therefore differ for the same receipt.
        /// </summary>
        public static IList<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> GetParcelasGeradasPeloRecebimento(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO parcelaGeradaPeloRecebimento = new Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO();
            IList<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> parcelasGeradasPeloRecebimento = em.GetAllList<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO>(parcelaGeradaPeloRecebimento, ComparissonList.New(
                (() => parcelaGeradaPeloRecebimento.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => parcelaGeradaPeloRecebimento.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
            return parcelasGeradasPeloRecebimento;
        }

        /// <summary>
        /// Same path as the overload above, with the caller's field list.
        /// </summary>
        public static IList<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> GetParcelasGeradasPeloRecebimento(IEntityManager em, DocumentoRecebimentoVO recebimento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO parcelaGeradaPeloRecebimento = new Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO();
            IList<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> parcelasGeradasPeloRecebimento = em.GetAllList<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO>(parcelaGeradaPeloRecebimento, expressionsList, ComparissonList.New(
                (() => parcelaGeradaPeloRecebimento.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => parcelaGeradaPeloRecebimento.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
            return parcelasGeradasPeloRecebimento;
        }

        /// <summary>
        /// Takes an OperacaoVO rather than a receipt and matches OperacaoGeradora on Id and company
        /// Id. It uses GetAllArray with DetachedCriteria and returns the array as an IList. Callers
        /// therefore get a fixed-size list on which Add or Remove throw NotSupportedException.
        /// </summary>
        public static IList<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> GetParcelasGeradas(IEntityManager em, OperacaoVO operacao, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO parcelaVO = new Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO();
            Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO[] parcelasGeradas = em.GetAllArray<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO>(parcelaVO, expressionsList, DetachedCriteria.New(
                (() => parcelaVO.OperacaoGeradora.Id == operacao.Id),
                (() => parcelaVO.OperacaoGeradora.Empresa.Id == operacao.Empresa.Id)));
            return parcelasGeradas;
        }

        /// <summary>
        /// Filters on DocumentoRecebimentoRefaturacao, a third link between an installment and a
        /// receipt besides DocumentoRecebimento and DocumentoContratoReceber. It uses the same
        /// operation Id plus company Id match.
        /// </summary>
        public static IList<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> GetParcelasRefaturadasGeradasPeloRecebimento(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO parcelaGeradaPeloRecebimento = new Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO();
            IList<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> parcelasGeradasPeloRecebimento = em.GetAllList<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO>(parcelaGeradaPeloRecebimento, ComparissonList.New(
                (() => parcelaGeradaPeloRecebimento.DocumentoRecebimentoRefaturacao.Operacao.Id == recebimento.Operacao.Id),
                (() => parcelaGeradaPeloRecebimento.DocumentoRecebimentoRefaturacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
            return parcelasGeradasPeloRecebimento;
        }

        /// <summary>
        /// Same criteria as the overload above, with the loaded fields chosen by the caller.
        /// </summary>
        public static IList<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> GetParcelasRefaturadasGeradasPeloRecebimento(IEntityManager em, DocumentoRecebimentoVO recebimento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO parcelaGeradaPeloRecebimento = new Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO();
            IList<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> parcelasGeradasPeloRecebimento = em.GetAllList<Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO>(parcelaGeradaPeloRecebimento, expressionsList, ComparissonList.New(
                (() => parcelaGeradaPeloRecebimento.DocumentoRecebimentoRefaturacao.Operacao.Id == recebimento.Operacao.Id),
                (() => parcelaGeradaPeloRecebimento.DocumentoRecebimentoRefaturacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
            return parcelasGeradasPeloRecebimento;
        }

        /// <summary>
        /// Busca todas as parcelas relacionadas a um reeebimento
        /// </summary>
        /// <param name="operacaoPrimaryKey"></param>
        /// <returns></returns>
        public static IList<DocumentoRecebimentoParcelaVO> GetRecebimentoParcelas(string operacaoPrimaryKey, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            // This overload owns its entity manager: it is created here and disposed when the
            // using block ends, after the delegated query has returned.
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                DocumentoRecebimentoVO recebimentoOperacao = new DocumentoRecebimentoVO();
                // The empty instance is replaced by the lookup result. The key string is turned
                // into criteria by DetachedCriteria.NewFromKeys. Only the operation's Id and
                // company Id are requested, which are the two values the delegated query filters
                // on.
                recebimentoOperacao = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, recebimentoOperacao, ExpressionList.New(
                    (() => recebimentoOperacao.Operacao.Id),
                    (() => recebimentoOperacao.Operacao.Empresa.Id)), DetachedCriteria.NewFromKeys(recebimentoOperacao, operacaoPrimaryKey));
                // A key that matches no receipt leaves null here. That case returns an empty array
                // instead of null, so callers can enumerate the result without a check.
                if (recebimentoOperacao != null)
                {
                    return GetRecebimentoParcelas(em, recebimentoOperacao, expressionsList);
                }
                else
                {
                    return new DocumentoRecebimentoParcelaVO[0];
                }
            }
        }

        /// <summary>
        /// Retorna todas as parcelas de um recebimento
        /// </summary> 
        public static IList<DocumentoRecebimentoParcelaVO> GetRecebimentoParcelas(IEntityManager em, DocumentoRecebimentoVO recebimento, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            DocumentoRecebimentoParcelaVO recebimentoParcelaVO = new DocumentoRecebimentoParcelaVO();
            // Results are ordered by the installment's due date, with the installment Id as
            // tie-breaker, so installments due on the same date come back in a stable order. Rows
            // are selected through DocumentoRecebimentoParcelaVO.DocumentoRecebimento, matching
            // operation Id and company Id.
            return em.GetAllList<DocumentoRecebimentoParcelaVO>(recebimentoParcelaVO, OrderBy.NewArray(
                (() => recebimentoParcelaVO.DocumentoParcelaReceber.DataVencimento),
                (() => recebimentoParcelaVO.DocumentoParcelaReceber.Id)), expressionsList, DetachedCriteria.New((() => recebimentoParcelaVO.DocumentoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => recebimentoParcelaVO.DocumentoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
        }

        /// <summary>
        /// Busca as parcelas de um recebimento
        /// </summary>
        /// <param name="recebimento"></param>
        /// <returns></returns>
        public static IList<DocumentoRecebimentoParcelaVO> GetRecebimentoParcelas(IEntityManager em, DocumentoRecebimentoVO recebimento, params Expression<Func<object>>[] expressions)
        {
            DocumentoRecebimentoParcelaVO recebimentoParcelaVO = new DocumentoRecebimentoParcelaVO();
            // Same query and ordering as the IEnumerable overload. params lets callers list field
            // expressions inline, and a call with none passes an empty array. A call whose third
            // argument is typed as IEnumerable binds to the other overload instead.
            return em.GetAllList<DocumentoRecebimentoParcelaVO>(recebimentoParcelaVO, OrderBy.NewArray(
                (() => recebimentoParcelaVO.DocumentoParcelaReceber.DataVencimento),
                (() => recebimentoParcelaVO.DocumentoParcelaReceber.Id)), expressions, DetachedCriteria.New((() => recebimentoParcelaVO.DocumentoRecebimento.Operacao.Id == recebimento.Operacao.Id),
                (() => recebimentoParcelaVO.DocumentoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id)));
        }
    }
}
