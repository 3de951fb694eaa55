/*
 * Totals what has already been entered for one receipt operation in each payment kind and gathers
 * the credit and cash-register movements recorded against it. Cheque and boleto totals are SQL
 * sums of parcel capital joined to the kind's own table, the duplicata total is summed in memory,
 * and Pix is delegated. GetTotalLancado opens one entity manager, hands it to every per-kind total
 * in turn and rounds their sum. The credit and register lookups share one filter, operation id
 * plus company id, and differ only in which fields they load and in whether the key comes from a
 * receipt or an OperacaoVO.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    public static partial class ContasReceberRecebimentoBusiness
    {
        /// <summary>
        /// Sums ValorCapitalTotal of receivable parcels that have a cheque row, keeping parcels
        /// whose OperacaoGeradora is the receipt's operation id and whose receiving operation
        /// belongs to the same company. COALESCE turns the NULL that SUM gives over zero rows into
        /// 0, so ExecuteScalar&lt;decimal&gt; always receives a number.
        /// </summary>
        public static decimal GetTotalLancadoCheque(IEntityManager entityManager, DocumentoRecebimentoVO recebimento)
        {
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            ChequeParcelaReceberVO cheque = new ChequeParcelaReceberVO();

            // The inner join drops every parcel without a matching cheque row, and the filter
            // columns are qualified with the parcel table's name so they are not read from the
            // joined table.
            DBSelectQuery query = DBQuery
                .Select()
                .Field(DBFunction.Function(Function.COALESCE,
                       DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0)))
                .From(documentoParcela)
                   .InnerJoin(cheque.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal,
                              DBField.Field(() => cheque.DocumentoParcelaReceber.Id, cheque.TableAttribute.Name))
                .Where(DBField.Field(() => documentoParcela.OperacaoGeradora, documentoParcela.TableAttribute.Name), Compare.Equal,
                       DBConst.Int32(recebimento.Operacao.Id))
                   .AndWhere(DBField.Field(() => documentoParcela.OperacaoRecebimento.Operacao.Empresa.Id, documentoParcela.TableAttribute.Name), Compare.Equal,
                             DBConst.Int32(recebimento.Operacao.Empresa.Id));

            // The query is rendered as text in the SQL dialect of the entity manager's database
            // and then run as a single scalar.
            String sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false);

            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        /// <summary>
        /// Unlike the cheque and boleto totals, this sums each parcel's remaining value rather than
        /// its capital total, in memory, loading only that field; parcels of 100.50 and 49.25 give
        /// 149.75, and an empty list gives 0.
        /// </summary>
        public static decimal GetTotalLancadoDuplicata(IEntityManager entityManager, DocumentoRecebimentoVO recebimento)
        {
            DuplicataParcelaReceberVO duplicata = new DuplicataParcelaReceberVO();
            IList<DuplicataParcelaReceberVO> lancados = GetDuplicataParcelaLancados(entityManager, recebimento, ExpressionList.New(() => duplicata.DocumentoParcelaReceber.ValorRestante));
            // Rounded to two places here, so the figure this method returns is already rounded
            // before GetTotalLancado adds it.
            return MathUtils.Round(lancados.Sum(x => x.DocumentoParcelaReceber.ValorRestante), 2);
        }

        /// <summary>
        /// Same query shape as the cheque total, joined to the boleto table instead, so only
        /// parcels with a boleto row are summed and zero rows still give 0.
        /// </summary>
        public static decimal GetTotalLancadoBoleto(IEntityManager entityManager, DocumentoRecebimentoVO recebimento)
        {
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            BoletoParcelaReceberVO boleto = new BoletoParcelaReceberVO();

            DBSelectQuery query = DBQuery
                .Select()
                .Field(DBFunction.Function(Function.COALESCE,
                       DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0)))
                .From(documentoParcela)
                   .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal,
                              DBField.Field(() => boleto.DocumentoParcelaReceber.Id, boleto.TableAttribute.Name))
                .Where(DBField.Field(() => documentoParcela.OperacaoGeradora, documentoParcela.TableAttribute.Name), Compare.Equal,
                       DBConst.Int32(recebimento.Operacao.Id))
                   .AndWhere(DBField.Field(() => documentoParcela.OperacaoRecebimento.Operacao.Empresa.Id, documentoParcela.TableAttribute.Name), Compare.Equal,
                             DBConst.Int32(recebimento.Operacao.Empresa.Id));

            String sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false);

            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        /// <summary>
        /// Pix has no query of its own; its total is whatever GetTotalContaBancariaPix returns for
        /// the same manager and receipt.
        /// </summary>
        public static decimal GetTotalLancadoPix(IEntityManager entityManager, DocumentoRecebimentoVO recebimento)
        {
            return GetTotalContaBancariaPix(entityManager, recebimento);
        }

        /// <summary>
        /// Adds the seven per-kind totals for the receipt; with 50 in cash, 100 in boletos and
        /// nothing else it returns 150.00. It creates and disposes its own entity manager, so
        /// callers holding one cannot share it here.
        /// </summary>
        public static decimal GetTotalLancado(DocumentoRecebimentoVO recebimento)
        {
            decimal onTotalLancado = 0;

            // Every per-kind total below runs on this one manager, which is disposed when the
            // block ends, after the last query.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                onTotalLancado += GetTotalLancadoDinheiro(entityManager, recebimento);
                onTotalLancado += GetTotalLancadoBoleto(entityManager, recebimento);
                onTotalLancado += GetTotalLancadoCartao(entityManager, recebimento);
                onTotalLancado += GetTotalLancadoCheque(entityManager, recebimento);
                onTotalLancado += GetTotalLancadoCredito(entityManager, recebimento);
                onTotalLancado += GetTotalLancadoDuplicata(entityManager, recebimento);
                onTotalLancado += GetTotalLancadoPix(entityManager, recebimento);
            }

            // Rounding is applied once more to the combined sum, after all seven amounts have been
            // added.
            return MathUtils.Round(onTotalLancado, 2);
        }

        #region Crédito
        /// <summary>
        /// Credit movements of the receipt's operation and company that are not tied to a
        /// ValeCredito, loading the movement, its receiving operation, the person's NomeRazao and
        /// the observation.
        /// </summary>
        public static IList<CreditoMovimentacaoVO> GetCreditoMovimentacaoSemVale(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();
            return em.GetAllList(movimentacao, ExpressionList.New(() => movimentacao, () => movimentacao.OperacaoRecebimento,
                () => movimentacao.Pessoa.NomeRazao, () => movimentacao.Observacao), DetachedCriteria.New(() => movimentacao.Operacao.Id == recebimento.Operacao.Id,
                () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id, () => movimentacao.ValeCredito == null));
        }

        /// <summary>
        /// Same filter as the overload above, but the caller chooses which fields are loaded.
        /// </summary>
        public static IList<CreditoMovimentacaoVO> GetCreditoMovimentacaoSemVale(IEntityManager em, DocumentoRecebimentoVO recebimento, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsList)
        {
            CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();
            return em.GetAllList(movimentacao, expressionsList,
                DetachedCriteria.New(() => movimentacao.Operacao.Id == recebimento.Operacao.Id,
                () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id, () => movimentacao.ValeCredito == null));
        }

        /// <summary>
        /// Same filter keyed directly by an OperacaoVO, for callers that have the operation but no
        /// receipt; its Empresa must be set, since the company id is read from it.
        /// </summary>
        public static IList<CreditoMovimentacaoVO> GetCreditoMovimentacaoSemVale(IEntityManager em, OperacaoVO operacao, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsList)
        {
            CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();
            return em.GetAllList(movimentacao, expressionsList,
                DetachedCriteria.New(() => movimentacao.Operacao.Id == operacao.Id,
                () => movimentacao.Operacao.Empresa.Id == operacao.Empresa.Id, () => movimentacao.ValeCredito == null));
        }

        /// <summary>
        /// Complement of the movements without a vale: only rows with a ValeCredito, also loading
        /// the vale id and its PessoaDestino id. Together with the method above it splits the
        /// operation's credit movements by whether a vale is present.
        /// </summary>
        public static IList<CreditoMovimentacaoVO> GetCreditoMovimentacaoComVale(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();
            return em.GetAllList(movimentacao, ExpressionList.New(() => movimentacao, () => movimentacao.OperacaoRecebimento,
                () => movimentacao.Pessoa.NomeRazao, () => movimentacao.Observacao, () => movimentacao.ValeCredito.Id, () => movimentacao.ValeCredito.PessoaDestino.Id),
                DetachedCriteria.New(() => movimentacao.Operacao.Id == recebimento.Operacao.Id, () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id,
                () => movimentacao.ValeCredito != null));
        }

        /// <summary>
        /// Vale-linked movements with fields chosen by the caller, filtered by the receipt's
        /// operation and company.
        /// </summary>
        public static IList<CreditoMovimentacaoVO> GetCreditoMovimentacaoComVale(IEntityManager em, DocumentoRecebimentoVO recebimento, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsList)
        {
            CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();
            return em.GetAllList(movimentacao, expressionsList,
                DetachedCriteria.New(() => movimentacao.Operacao.Id == recebimento.Operacao.Id, () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id,
                () => movimentacao.ValeCredito != null));
        }

        /// <summary>
        /// Vale-linked movements keyed by an OperacaoVO, which must carry its Empresa for the
        /// company filter.
        /// </summary>
        public static IList<CreditoMovimentacaoVO> GetCreditoMovimentacaoComVale(IEntityManager em, OperacaoVO operacao, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsList)
        {
            CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();
            return em.GetAllList(movimentacao, expressionsList,
                DetachedCriteria.New(() => movimentacao.Operacao.Id == operacao.Id, () => movimentacao.Operacao.Empresa.Id == operacao.Empresa.Id,
                () => movimentacao.ValeCredito != null));
        }
        #endregion Credito

        #region Registradora
        /// <summary>
        /// Cash movements (especie) of the receipt's operation and company, loading the fields the
        /// caller lists; no filter on movement type is applied.
        /// </summary>
        public static IList<RegistradoraMovimentacaoEspecieVO> GetRegistradoraMovimentacaoEspecie(IEntityManager em, DocumentoRecebimentoVO recebimento,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsList)
        {
            RegistradoraMovimentacaoEspecieVO movimentacao = new RegistradoraMovimentacaoEspecieVO();
            return em.GetAllList(movimentacao, expressionsList,
                DetachedCriteria.New(() => movimentacao.Operacao.Id == recebimento.Operacao.Id, () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id));
        }

        /// <summary>
        /// Default load for cash movements: the movement, its receiving operation, the register
        /// opening and the register of that opening, so callers can reach the register without
        /// another query.
        /// </summary>
        public static IList<RegistradoraMovimentacaoEspecieVO> GetRegistradoraMovimentacaoEspecie(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            RegistradoraMovimentacaoEspecieVO movimentacao = new RegistradoraMovimentacaoEspecieVO();
            return em.GetAllList(movimentacao, ExpressionList.New(() => movimentacao, () => movimentacao.OperacaoRecebimento,
                () => movimentacao.RegistradoraAbertura, () => movimentacao.RegistradoraAbertura.Registradora), DetachedCriteria.New(() => movimentacao.Operacao.Id == recebimento.Operacao.Id,
                () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id));
        }

        /// <summary>
        /// Document movements of the register for the receipt's operation and company, loading the
        /// fields the caller lists.
        /// </summary>
        public static IList<RegistradoraMovimentacaoDocumentoVO> GetRegistradoraMovimentacaoDocumento(IEntityManager em, DocumentoRecebimentoVO recebimento,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsList)
        {
            RegistradoraMovimentacaoDocumentoVO movimentacao = new RegistradoraMovimentacaoDocumentoVO();
            return em.GetAllList(movimentacao, expressionsList,
                DetachedCriteria.New(() => movimentacao.Operacao.Id == recebimento.Operacao.Id, () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id));
        }

        /// <summary>
        /// Default load for document movements, mirroring the cash-movement default: movement,
        /// receiving operation, register opening and its register.
        /// </summary>
        public static IList<RegistradoraMovimentacaoDocumentoVO> GetRegistradoraMovimentacaoDocumento(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            RegistradoraMovimentacaoDocumentoVO movimentacao = new RegistradoraMovimentacaoDocumentoVO();
            return em.GetAllList(movimentacao, ExpressionList.New(() => movimentacao, () => movimentacao.OperacaoRecebimento,
                () => movimentacao.RegistradoraAbertura, () => movimentacao.RegistradoraAbertura.Registradora), DetachedCriteria.New(() => movimentacao.Operacao.Id == recebimento.Operacao.Id,
                () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id));
        }

        /// <summary>
        /// Reads RegistradoraMovimentacaoVW rows of the operation and company whose Tipo is
        /// Dinheiro, loading only date, time, balance, register id and description, and the
        /// observation, so other payment types are left out.
        /// </summary>
        public static IList<RegistradoraMovimentacaoVW> GetRegistradoraMovimentacao(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            RegistradoraMovimentacaoVW movimentacao = new RegistradoraMovimentacaoVW();

            return em.GetAllList(movimentacao, ExpressionList.New(() => movimentacao.Data, () => movimentacao.Hora, () => movimentacao.Saldo, () => movimentacao.RegistradoraAbertura.Registradora.Id,
                () => movimentacao.RegistradoraAbertura.Registradora.Descricao, () => movimentacao.Observacao),
                DetachedCriteria.New(() => movimentacao.Operacao.Id == recebimento.Operacao.Id, () => movimentacao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id,
                () => movimentacao.Tipo == FaturamentoTipoEnum.Dinheiro));
        }

        /// <summary>
        /// Cash movements keyed by an OperacaoVO rather than a receipt; the operation's Empresa
        /// must be set because the company filter reads its id.
        /// </summary>
        public static IList<RegistradoraMovimentacaoEspecieVO> GetRegistradoraMovimentacaoEspecie(IEntityManager em, OperacaoVO operacao,
            IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsList)
        {
            RegistradoraMovimentacaoEspecieVO movimentacao = new RegistradoraMovimentacaoEspecieVO();
            return em.GetAllList(movimentacao, expressionsList,
                DetachedCriteria.New(() => movimentacao.Operacao.Id == operacao.Id, () => movimentacao.Operacao.Empresa.Id == operacao.Empresa.Id));
        }
        #endregion Registradora
    }
}
