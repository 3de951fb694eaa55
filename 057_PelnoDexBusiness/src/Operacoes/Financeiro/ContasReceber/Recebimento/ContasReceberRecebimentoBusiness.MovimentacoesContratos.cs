/*
 * Query helpers that load the movement and contract records linked to one receipt operation. Each
 * query is scoped by the operation's Id and its Empresa Id. Each method builds a fresh entity
 * instance and uses it as the root of lambda expressions that name the properties to load and the
 * conditions to apply. It passes both to IEntityManager.GetAllList and returns that list
 * unchanged. Overloads taking expressionsList let the caller choose the loaded paths, while the
 * rest fix their own. Two bank-account queries split movements on a TipoOperacaoFinanceiraGerada
 * value of 107: one keeps only that value, the other excludes it.
 */
using System.Collections.Generic;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    public static partial class ContasReceberRecebimentoBusiness
    {
        //create methods for accessing basic entities needed many times
        public static IList<RegistradoraMovimentacaoDocumentoVO> GetRegistradoraMovimentacaoDocumento(IEntityManager em, OperacaoVO operacao, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> expressionsList)
        {
            // The new instance only serves as the alias that the lambdas below navigate from; its
            // own property values are never read as data.
            var movimentacao = new RegistradoraMovimentacaoDocumentoVO();
            // Both conditions must hold. For an operacao with Id 10 and Empresa Id 2, a register
            // movement under operation 10 of Empresa 3 is left out, so an operation Id is only
            // unique together with its company.
            return em.GetAllList(movimentacao, expressionsList, DetachedCriteria.New(
                                                                () => movimentacao.Operacao.Id == operacao.Id,
                                                                () => movimentacao.Operacao.Empresa.Id == operacao.Empresa.Id
                                                                ));
        }

        /// <summary>
        /// Same operation-and-company filter as the register query, but the keys come from
        /// recebimento.Operacao rather than a bare OperacaoVO, and the caller supplies the paths to
        /// load.
        /// </summary>
        public static IList<TesourariaMovimentacaoEspecieVO> GetTesourariaMovimentacaoEspecie(IEntityManager em, DocumentoRecebimentoVO recebimento, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> expressionsList)
        {
            // Used only as the expression root for the projection and filter; GetAllList receives
            // it as the query subject.
            var movimentacao = new TesourariaMovimentacaoEspecieVO();
            return em.GetAllList(movimentacao, expressionsList, DetachedCriteria.New(
                                                                () => movimentacao.Operacao.Id == recebimento.Operacao.Id,
                                                                () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                                ));
        }

        /// <summary>
        /// Fixed-projection overload: loads the movement itself plus its OperacaoRecebimento and
        /// Tesouraria associations, so callers can reach both without naming paths.
        /// </summary>
        public static IList<TesourariaMovimentacaoEspecieVO> GetTesourariaMovimentacaoEspecie(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            var movimentacao = new TesourariaMovimentacaoEspecieVO();
            // The three expressions all start from movimentacao, so the projection and the
            // DetachedCriteria conditions describe the same query root.
            return em.GetAllList(movimentacao, ExpressionList.New(
                                                () => movimentacao,
                                                () => movimentacao.OperacaoRecebimento,
                                                () => movimentacao.Tesouraria
                                               ), DetachedCriteria.New(
                                                                      () => movimentacao.Operacao.Id == recebimento.Operacao.Id,
                                                                      () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                                      ));
        }

        /// <summary>
        /// Identical to the recebimento overload except that the Id and Empresa keys come straight
        /// from an OperacaoVO, for callers that hold only the operation.
        /// </summary>
        public static IList<TesourariaMovimentacaoEspecieVO> GetTesourariaMovimentacaoEspecie(IEntityManager em, OperacaoVO operacao, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> expressionsList)
        {
            var movimentacao = new TesourariaMovimentacaoEspecieVO();
            return em.GetAllList(movimentacao, expressionsList, DetachedCriteria.New(
                                                                () => movimentacao.Operacao.Id == operacao.Id,
                                                                () => movimentacao.Operacao.Empresa.Id == operacao.Empresa.Id
                                                                ));
        }

        /// <summary>
        /// Bank-account counterpart of the fixed-projection treasury query. It loads the movement
        /// with its OperacaoRecebimento and ContaBancaria and applies no filter on
        /// TipoOperacaoFinanceiraGerada, so movements with the value 107 are included.
        /// </summary>
        public static IList<ContaBancariaMovimentacaoEspecieVO> GetContaBancariaMovimentacaoEspecie(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            var movimentacao = new ContaBancariaMovimentacaoEspecieVO();
            // The projection is built before the criteria only so it can be named; the order has
            // no effect on the query.
            var expressionsList = ExpressionList.New(
                                                    () => movimentacao,
                                                    () => movimentacao.OperacaoRecebimento,
                                                    () => movimentacao.ContaBancaria
                                                    );
            return em.GetAllList(movimentacao, expressionsList, DetachedCriteria.New(
                                                () => movimentacao.Operacao.Id == recebimento.Operacao.Id,
                                                () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                ));
        }

        /// <summary>
        /// Returns bank movements for the receipt's operation and company while leaving out those
        /// whose OperacaoRecebimento generated the value 107.
        /// GetContaBancariaPixMovimentacaoEspecie returns exactly that excluded set, so together
        /// the two cover every movement of the operation.
        /// </summary>
        public static IList<ContaBancariaMovimentacaoEspecieVO> GetContaBancariaMovimentacaoEspecie(IEntityManager em, DocumentoRecebimentoVO recebimento, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> expressionsList)
        {
            var movimentacao = new ContaBancariaMovimentacaoEspecieVO();

            // Starts from the usual two AND-ed conditions; the extra disjunction is appended to
            // the same conjunction below.
            DetachedCriteria DC = DetachedCriteria.New(
                                                    () => movimentacao.Operacao.Id == recebimento.Operacao.Id,
                                                    () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                    );

            // Either branch is enough for a movement to pass this group.
            Disjunction disjunction = new Disjunction();
            // Keeps movements that have no OperacaoRecebimento at all, so they are returned
            // alongside those whose generated type differs from 107 and are not dropped by the
            // inequality test.
            disjunction.Add(() => movimentacao.OperacaoRecebimento.Id == null);
            // The enum is cast to int so it can be compared with the literal 107. A movement whose
            // type is 107 fails this branch and is excluded unless it also matched the null test,
            // which cannot happen once it has an OperacaoRecebimento.
            disjunction.Add(() => (int)movimentacao.OperacaoRecebimento.TipoOperacaoFinanceiraGerada != 107);
            // Adding the disjunction to DC.Conjunction AND-s it with the operation and company
            // conditions: operation Id, and company Id, and (no receipt operation, or type not
            // 107).
            DC.Conjunction.Add(disjunction);
            // The caller's expressionsList controls which paths are loaded; the filter is
            // independent of it.
            return em.GetAllList(movimentacao, expressionsList, DC);
        }

        /// <summary>
        /// OperacaoVO variant with only the operation and company conditions, so unlike the
        /// recebimento overload with a caller list it keeps movements of every
        /// TipoOperacaoFinanceiraGerada, 107 included.
        /// </summary>
        public static IList<ContaBancariaMovimentacaoEspecieVO> GetContaBancariaMovimentacaoEspecie(IEntityManager em, OperacaoVO operacao, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> expressionsList)
        {
            var movimentacao = new ContaBancariaMovimentacaoEspecieVO();
            return em.GetAllList(movimentacao, expressionsList, DetachedCriteria.New(
                                                        () => movimentacao.Operacao.Id == operacao.Id,
                                                        () => movimentacao.Operacao.Empresa.Id == operacao.Empresa.Id
                                                        ));
        }

        /// <summary>
        /// Complement of the filtered overload above: returns only bank movements whose
        /// OperacaoRecebimento generated the value 107, for the receipt's operation and company.
        /// </summary>
        public static IList<ContaBancariaMovimentacaoEspecieVO> GetContaBancariaPixMovimentacaoEspecie(IEntityManager em, DocumentoRecebimentoVO recebimento, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> expressionsList)
        {
            var movimentacao = new ContaBancariaMovimentacaoEspecieVO();
            // All three conditions are AND-ed. The third reaches through OperacaoRecebimento, so a
            // movement with no OperacaoRecebimento cannot satisfy the equality.
            return em.GetAllList(movimentacao, expressionsList, DetachedCriteria.New(
                                       () => movimentacao.Operacao.Id == recebimento.Operacao.Id,
                                       () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id,
                                       () => (int)movimentacao.OperacaoRecebimento.TipoOperacaoFinanceiraGerada == 107
                                       ));
        }

        /// <summary>
        /// Loads the duplicata contracts whose DocumentoContratoReceber belongs to a receipt
        /// operation matching the receipt's operation and company.
        /// </summary>
        public static IList<DuplicataContratoReceberVO> GetDuplicataContratoLancados(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            var duplicataContratoVO = new DuplicataContratoReceberVO();
            // The projection loads only four Ids: the contract document, its Empresa, its
            // OperacaoRecebimento and the client's Pessoa. Other properties of the returned
            // objects are not requested by this query. The filter walks
            // DocumentoContratoReceber.OperacaoRecebimento.Operacao, one level deeper than the
            // movement queries.
            IList<DuplicataContratoReceberVO> objOpMovimentacoes = em.GetAllList(duplicataContratoVO, ExpressionList.New(
                                                                                        () => duplicataContratoVO.DocumentoContratoReceber.Id,
                                                                                        () => duplicataContratoVO.DocumentoContratoReceber.Empresa.Id,
                                                                                        () => duplicataContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Id,
                                                                                        () => duplicataContratoVO.DocumentoContratoReceber.Cliente.Pessoa.Id
                                                                                       ),
                                                                                       ComparissonList.New(
                                                                                                         () => duplicataContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id,
                                                                                                         () => duplicataContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                                                                         ));
            return objOpMovimentacoes;
        }

        /// <summary>
        /// Cheque-contract query with the same filter path as the duplicata query, letting the
        /// caller decide which paths to load.
        /// </summary>
        public static IList<ChequeContratoReceberVO> GetChequeContratoLancados(IEntityManager em, DocumentoRecebimentoVO recebimento, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> expressionsList)
        {
            var chequeContratoVO = new ChequeContratoReceberVO();
            IList<ChequeContratoReceberVO> objOpMovimentacoes = em.GetAllList(chequeContratoVO, expressionsList, ComparissonList.New(
                                                                                  () => chequeContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id,
                                                                                  () => chequeContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                                                                         ));
            return objOpMovimentacoes;
        }

        /// <summary>
        /// Fixed-projection cheque-contract query for the receipt's operation and company.
        /// </summary>
        public static IList<ChequeContratoReceberVO> GetChequeContratoLancados(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            // Only the contract document's Id and its Empresa association are requested. Code
            // needing other document fields should use the overload that takes expressionsList.
            var chequeContratoVO = new ChequeContratoReceberVO();
            //alterado para melhorar lentidao
            IList<ChequeContratoReceberVO> objOpMovimentacoes = em.GetAllList(chequeContratoVO, ExpressionList.New(
                                                                            () => chequeContratoVO.DocumentoContratoReceber.Id,
                                                                            () => chequeContratoVO.DocumentoContratoReceber.Empresa
                                                                           ),
                                                                           ComparissonList.New(
                                                                             () => chequeContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id,
                                                                             () => chequeContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                                            ));
            return objOpMovimentacoes;
        }

        /// <summary>
        /// Loads cheque installments by going one level further up: installment to
        /// ChequeContratoReceber to DocumentoContratoReceber to OperacaoRecebimento to Operacao,
        /// matched on both Id and Empresa Id.
        /// </summary>
        public static IList<ChequeParcelaReceberVO> GetChequeParcelaLancados(IEntityManager em, DocumentoRecebimentoVO recebimento, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> expressionsList)
        {
            var chequeParcela = new ChequeParcelaReceberVO();
            return em.GetAllList(chequeParcela, expressionsList, ComparissonList.New(
                                                                           () => chequeParcela.ChequeContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id,
                                                                           () => chequeParcela.ChequeContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                                         ));
        }

        /// <summary>
        /// Same installment filter as above, but GetAllList is called without any projection list,
        /// so what gets loaded is left to that overload.
        /// </summary>
        public static IList<ChequeParcelaReceberVO> GetChequeParcelaLancados(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            var chequeParcela = new ChequeParcelaReceberVO();
            // The receipt's Operacao Id and Empresa Id are both compared, so installments of the
            // same operation number under another company are excluded.
            return em.GetAllList(chequeParcela, ComparissonList.New(
                                                                   () => chequeParcela.ChequeContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id,
                                                                   () => chequeParcela.ChequeContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                                 ));
        }

        /// <summary>
        /// Boleto-contract query with a caller-supplied projection; the filter path matches the
        /// cheque and duplicata contract queries.
        /// </summary>
        public static IList<BoletoContratoReceberVO> GetBoletoContratoLancados(IEntityManager em, DocumentoRecebimentoVO recebimento, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> expressionsList)
        {
            var boletoContratoVO = new BoletoContratoReceberVO();
            IList<BoletoContratoReceberVO> objOpMovimentacoes = em.GetAllList(boletoContratoVO, expressionsList, ComparissonList.New(
                                                                                  () => boletoContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id,
                                                                                  () => boletoContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                                                                                    ));
            return objOpMovimentacoes;
        }

        /// <summary>
        /// Fixed-projection boleto-contract query for the receipt's operation and company.
        /// </summary>
        public static IList<BoletoContratoReceberVO> GetBoletoContratoLancados(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            // As with cheques, only DocumentoContratoReceber.Id and its Empresa are requested, so
            // other document fields should not be relied on from this result.
            var boletoContratoVO = new BoletoContratoReceberVO();
            //alterado para melhorar performance...
            IList<BoletoContratoReceberVO> objOpMovimentacoes = em.GetAllList(boletoContratoVO, ExpressionList.New(
                                                                    () => boletoContratoVO.DocumentoContratoReceber.Id,
                                                                    () => boletoContratoVO.DocumentoContratoReceber.Empresa
                                                                    ),
                                                                ComparissonList.New(
                                                                 () => boletoContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id,
                                                                 () => boletoContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                                 ));
            return objOpMovimentacoes;
        }

        /// <summary>
        /// Loads boleto installments through BoletoContratoReceber to its DocumentoContratoReceber
        /// and receipt operation, matched on operation Id and company Id, with the caller choosing
        /// the loaded paths.
        /// </summary>
        public static IList<BoletoParcelaReceberVO> GetBoletoParcelaLancados(IEntityManager em, DocumentoRecebimentoVO recebimento, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> expressionsList)
        {
            // The local named chequeParcela holds a BoletoParcelaReceberVO; it is only the root of
            // the lambda paths below.
            var chequeParcela = new BoletoParcelaReceberVO();
            return em.GetAllList(chequeParcela, expressionsList, ComparissonList.New(
                                                                           () => chequeParcela.BoletoContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id,
                                                                           () => chequeParcela.BoletoContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                                         ));
        }

        /// <summary>
        /// Boleto-installment query with the same two conditions but no projection list, mirroring
        /// the cheque-installment overload.
        /// </summary>
        public static IList<BoletoParcelaReceberVO> GetBoletoParcelaLancados(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            // The instance is passed as the query subject and referenced by both comparisons; any
            // type change here must be matched in those lambdas.
            var chequeParcela = new BoletoParcelaReceberVO();
            return em.GetAllList(chequeParcela, ComparissonList.New(
                                                                   () => chequeParcela.BoletoContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Id == recebimento.Operacao.Id,
                                                                   () => chequeParcela.BoletoContratoReceber.DocumentoContratoReceber.OperacaoRecebimento.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                                 ));
        }
    }
}
