/*
 * Creates operation records for the point of sale and reads back the payments attached to an
 * operation. Most entry points come in pairs: one overload opens its own entity manager, and for
 * saves its own transaction, and the other takes the caller's manager so it can join a wider unit
 * of work. GerarOperacao and GerarOperacaoPagamento only build objects in memory, and nothing is
 * stored until GerarGravarOperacao or a caller's em.Save runs. Payment reads query each concrete
 * payment type separately and concatenate the results, while the TEF helpers look only at card
 * payments flagged IsTef.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Business.Operacoes.Generic
{
    /// <summary>
    /// Holds no state: each method works only on its arguments and on a manager that is either
    /// created for the call or passed in.
    /// </summary>
    public static class OperacaoBusiness
    {
        /// <summary>
        /// Uses the operator's Nome as the user name, so a null operador throws
        /// NullReferenceException before anything is built.
        /// </summary>
        public static OperacaoVO GerarOperacao(OperadorVO operador, String descricao)
        {
            return GerarOperacao(operador.Nome, descricao);
        }

        /// <summary>
        /// The timestamp is the local clock at build time, not at save time; the returned object is
        /// not persisted.
        /// </summary>
        public static OperacaoVO GerarOperacao(String usuario, String descricao)
        {
            return new OperacaoVO() {
                DataHora = DateTime.Now,
                Descricao = descricao,
                Usuario = usuario
            };
        }

        /// <summary>
        /// Same null rule as the first overload: operador.Nome is read before any database work
        /// starts.
        /// </summary>
        public static OperacaoVO GerarGravarOperacao(OperadorVO operador, String descricao)
        {
            return GerarGravarOperacao(operador.Nome, descricao);
        }

        /// <summary>
        /// Owns both the manager and the transaction: the commit happens only after Save succeeds,
        /// and the using block disposes the manager on both the success and the failure path.
        /// </summary>
        public static OperacaoVO GerarGravarOperacao(String usuario, String descricao)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    OperacaoVO operacao = GerarOperacao(usuario, descricao);
                    em.Save(operacao);

                    em.CommitTransaction();

                    return operacao;
                }
                catch
                {
                    // Any failure in begin, build, save or commit undoes the work before the
                    // exception leaves.
                    em.RollbackTransaction();
                    // A bare throw rethrows the original exception with its stack trace, so
                    // callers see the real cause rather than a wrapper.
                    throw;
                }
            }
        }

        /// <summary>
        /// Begins and commits nothing itself, so the record becomes durable only when the caller
        /// commits, and it disappears if the caller rolls back.
        /// </summary>
        public static OperacaoVO GerarGravarOperacao(IEntityManager em, String usuario, String descricao)
        {
            OperacaoVO operacao = GerarOperacao(usuario, descricao);
            em.Save(operacao);

            return operacao;
        }

        /// <summary>
        /// The list is fully built inside GetOperacaoPagamentoCollection before the using block
        /// disposes the manager, so the caller gets loaded objects.
        /// </summary>
        public static IList<OperacaoPagamentoGenericVO> GetOperacaoPagamentoCollection(Double operacaoId)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetOperacaoPagamentoCollection(em, operacaoId);
            }
        }

        /// <summary>
        /// Runs six queries in a fixed order: cash, card, cheque, Vale, Prazo and Pix. Results come
        /// back grouped by type in that order, and an operation with no payments yields an empty
        /// list. A payment type that has no block here is never returned.
        /// </summary>
        public static IList<OperacaoPagamentoGenericVO> GetOperacaoPagamentoCollection(IEntityManager em, Double operacaoId)
        {
            List<OperacaoPagamentoGenericVO> list = new List<OperacaoPagamentoGenericVO>();

            // The fresh instance is only a template that the lambdas refer to when naming the
            // columns and joins to load. Each block loads the payment, its form and means, the
            // parent payment with its form and means, and filters on the operation id.
            OperacaoPagamentoDinheiroVO operacaoPagamentoDinheiroVO = new OperacaoPagamentoDinheiroVO();
            list.AddRange(em.GetAllArray(operacaoPagamentoDinheiroVO,
                ExpressionList.New(() => operacaoPagamentoDinheiroVO,
                                   () => operacaoPagamentoDinheiroVO.FormaPagamento,
                                   () => operacaoPagamentoDinheiroVO.FormaPagamento.MeioPagamento,
                                   () => operacaoPagamentoDinheiroVO.OperacaoPagamento,
                                   () => operacaoPagamentoDinheiroVO.OperacaoPagamento.Operacao.Id,
                                   () => operacaoPagamentoDinheiroVO.OperacaoPagamento.FormaPagamento,
                                   () => operacaoPagamentoDinheiroVO.OperacaoPagamento.FormaPagamento.MeioPagamento),
                DetachedCriteria.New(() => operacaoPagamentoDinheiroVO.Operacao.Id == operacaoId)));

            // Card payments also load network, brand and administrator data, which the other
            // payment types do not have.
            OperacaoPagamentoCartaoVO operacaoPagamentoCartaoVO = new OperacaoPagamentoCartaoVO();
            list.AddRange(em.GetAllArray(operacaoPagamentoCartaoVO,
                ExpressionList.New(() => operacaoPagamentoCartaoVO,
                                   () => operacaoPagamentoCartaoVO.FormaPagamento,
                                   () => operacaoPagamentoCartaoVO.FormaPagamento.MeioPagamento,
                                   () => operacaoPagamentoCartaoVO.OperacaoPagamento,
                                   () => operacaoPagamentoCartaoVO.OperacaoPagamento.Operacao.Id,
                                   () => operacaoPagamentoCartaoVO.OperacaoPagamento.FormaPagamento,
                                   () => operacaoPagamentoCartaoVO.OperacaoPagamento.FormaPagamento.MeioPagamento,
                                   () => operacaoPagamentoCartaoVO.RedeCartao.Descricao,
                                   () => operacaoPagamentoCartaoVO.RedeCartao.Rede,
                                   () => operacaoPagamentoCartaoVO.Rede,
                                   () => operacaoPagamentoCartaoVO.BandeiraCartao.Descricao,
                                   () => operacaoPagamentoCartaoVO.BandeiraCartao.Bandeira,
                                   () => operacaoPagamentoCartaoVO.Administradora),
                DetachedCriteria.New(() => operacaoPagamentoCartaoVO.Operacao.Id == operacaoId)));

            OperacaoPagamentoChequeVO operacaoPagamentoChequeVO = new OperacaoPagamentoChequeVO();
            list.AddRange(em.GetAllArray(operacaoPagamentoChequeVO,
                ExpressionList.New(() => operacaoPagamentoChequeVO,
                                   () => operacaoPagamentoChequeVO.FormaPagamento,
                                   () => operacaoPagamentoChequeVO.FormaPagamento.MeioPagamento,
                                   () => operacaoPagamentoChequeVO.OperacaoPagamento,
                                   () => operacaoPagamentoChequeVO.OperacaoPagamento.Operacao.Id,
                                   () => operacaoPagamentoChequeVO.OperacaoPagamento.FormaPagamento,
                                   () => operacaoPagamentoChequeVO.OperacaoPagamento.FormaPagamento.MeioPagamento),
                DetachedCriteria.New(() => operacaoPagamentoChequeVO.Operacao.Id == operacaoId)));

            OperacaoPagamentoValeVO operacaoPagamentoValeVO = new OperacaoPagamentoValeVO();
            list.AddRange(em.GetAllArray(operacaoPagamentoValeVO,
                ExpressionList.New(() => operacaoPagamentoValeVO,
                                   () => operacaoPagamentoValeVO.FormaPagamento,
                                   () => operacaoPagamentoValeVO.FormaPagamento.MeioPagamento,
                                   () => operacaoPagamentoValeVO.OperacaoPagamento,
                                   () => operacaoPagamentoValeVO.OperacaoPagamento.Operacao.Id,
                                   () => operacaoPagamentoValeVO.OperacaoPagamento.FormaPagamento,
                                   () => operacaoPagamentoValeVO.OperacaoPagamento.FormaPagamento.MeioPagamento),
                DetachedCriteria.New(() => operacaoPagamentoValeVO.Operacao.Id == operacaoId)));

            OperacaoPagamentoPrazoVO operacaoPagamentoPrazoVO = new OperacaoPagamentoPrazoVO();
            list.AddRange(em.GetAllArray(operacaoPagamentoPrazoVO,
                ExpressionList.New(() => operacaoPagamentoPrazoVO,
                                   () => operacaoPagamentoPrazoVO.FormaPagamento,
                                   () => operacaoPagamentoPrazoVO.FormaPagamento.MeioPagamento,
                                   () => operacaoPagamentoPrazoVO.OperacaoPagamento,
                                   () => operacaoPagamentoPrazoVO.OperacaoPagamento.Operacao.Id,
                                   () => operacaoPagamentoPrazoVO.OperacaoPagamento.FormaPagamento,
                                   () => operacaoPagamentoPrazoVO.OperacaoPagamento.FormaPagamento.MeioPagamento),
                DetachedCriteria.New(() => operacaoPagamentoPrazoVO.Operacao.Id == operacaoId)));

            OperacaoPagamentoPixVO operacaoPagamentoPixVO = new OperacaoPagamentoPixVO();
            list.AddRange(em.GetAllArray(operacaoPagamentoPixVO,
                ExpressionList.New(() => operacaoPagamentoPixVO,
                                   () => operacaoPagamentoPixVO.FormaPagamento,
                                   () => operacaoPagamentoPixVO.FormaPagamento.MeioPagamento,
                                   () => operacaoPagamentoPixVO.OperacaoPagamento,
                                   () => operacaoPagamentoPixVO.OperacaoPagamento.Operacao.Id,
                                   () => operacaoPagamentoPixVO.OperacaoPagamento.FormaPagamento,
                                   () => operacaoPagamentoPixVO.OperacaoPagamento.FormaPagamento.MeioPagamento),
                DetachedCriteria.New(() => operacaoPagamentoPixVO.Operacao.Id == operacaoId)));

            return list;
        }

        /// <summary>
        /// Builds an unsaved payment. The ?? operator reads formaPagamento.QuantidadeParcelas only
        /// when no count is given. For example, passing 3 stores 3 whatever the form's default is,
        /// while passing null against a form default of 6 stores 6.
        /// </summary>
        public static OperacaoPagamentoVO GerarOperacaoPagamento(OperacaoVO operacao, FinanceiroFormaPagamentoVO formaPagamento, Decimal valor, Int32? quantidadeParcelas = null)
        {
            return new OperacaoPagamentoVO()
            {
                Operacao = operacao,
                FormaPagamento = formaPagamento,
                Valor = valor,
                QuantidadeParcelas = quantidadeParcelas ?? formaPagamento.QuantidadeParcelas
            };
        }

        /// <summary>
        /// A null id returns an empty array without opening a database connection.
        /// </summary>
        public static IList<OperacaoPagamentoCartaoVO> GerarOperacaoPagamentoTefCollection(Double? operacaoId, IEnumerable<System.Linq.Expressions.Expression<Func<Object>>> expressionsUsed = null)
        {
            if (!operacaoId.HasValue)
                return new OperacaoPagamentoCartaoVO[0];

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GerarOperacaoPagamentoTefCollection(em, operacaoId, expressionsUsed);
            }
        }

        /// <summary>
        /// The expressionsUsed argument goes straight to GetAllArray unchanged, and the query
        /// filters on both the operation id and IsTef being true.
        /// </summary>
        public static IList<OperacaoPagamentoCartaoVO> GerarOperacaoPagamentoTefCollection(IEntityManager em, Double? operacaoId, IEnumerable<System.Linq.Expressions.Expression<Func<Object>>> expressionsUsed = null)
        {
            // Repeated here because callers that supply their own manager skip the wrapper's
            // check.
            if (!operacaoId.HasValue)
                return new OperacaoPagamentoCartaoVO[0];

            OperacaoPagamentoCartaoVO operacaoPagamentoCartaoVO = new OperacaoPagamentoCartaoVO();
            return em.GetAllArray(operacaoPagamentoCartaoVO, expressionsUsed,
                DetachedCriteria.New(() => operacaoPagamentoCartaoVO.Operacao.Id == operacaoId,
                                     () => operacaoPagamentoCartaoVO.IsTef == true));
        }

        /// <summary>
        /// Fetches only the two receipt image columns of TEF card payments instead of whole
        /// entities. The return value says whether such a payment row exists, and the out flags say
        /// whether each receipt copy is stored.
        /// </summary>
        public static Boolean ContemOperacaoPagamentoTef(IEntityManager em, Double? operacaoId, out Boolean contem1aVia, out Boolean contem2aVia)
        {
            // Out parameters must be assigned on every path, including the early return for a null
            // id.
            contem1aVia = false;
            contem2aVia = false;

            if (!operacaoId.HasValue)
                return false;

            Boolean contem = false;
            OperacaoPagamentoCartaoVO operacaoPagamentoVO = new OperacaoPagamentoCartaoVO();
            String query = EntityUtils.GetSelectQuery(em, operacaoPagamentoVO,
                ExpressionList.New(() => operacaoPagamentoVO.ImagemComprovante1aVia,
                                   () => operacaoPagamentoVO.ImagemComprovante2aVia),
                DetachedCriteria.New(() => operacaoPagamentoVO.Operacao.Id == operacaoId,
                                     () => operacaoPagamentoVO.IsTef == true));

            String imagemComprovante1aVia = null;
            String imagemComprovante2aVia = null;

            using (System.Data.Common.DbDataReader dr = em.GetDataReader(query))
            {
                // Only the first row is read, so when an operation has several TEF payments the
                // flags describe only the first row the reader returns.
                if (dr.HasRows && dr.Read())
                {
                    contem = true;
                    // Convert.ToString turns a DBNull column into an empty string, so a null image
                    // and an empty image are both treated as missing below.
                    imagemComprovante1aVia = Convert.ToString(dr[0]);
                    imagemComprovante2aVia = Convert.ToString(dr[1]);
                }
            }

            // For example, a row with an empty first image and a filled second image gives contem
            // true, contem1aVia false and contem2aVia true. With no row, both images stay null and
            // all three results are false.
            contem1aVia = !String.IsNullOrEmpty(imagemComprovante1aVia);
            contem2aVia = !String.IsNullOrEmpty(imagemComprovante2aVia);
            // True whenever a TEF row exists, even if neither receipt image is stored.
            return contem;
        }
    }
}
