/*
 * Creates and queries the checks (conferências) of a sale through the Veltatec entity manager.
 * Each public operation has an overload that opens its own entity manager, plus an overload that
 * takes a caller's manager so several steps can share one connection or transaction. A check is
 * keyed by the operation generated for it, so every lookup of a check's items filters on that
 * operation's Id and company Id. The expected quantity comes from the sale's items, while the
 * totals and the divergence count come from the check's own items.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Conferencia;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Atendimento.Conferencia
{
    public static class ConferenciaBusiness
    {

        public static ConferenciaVO NovaConferencia(AtendimentoVO atendimento, UsuarioVO usuario, EmpresaVO empresa)
        {
            ConferenciaVO conferencia;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // The transaction covers both saves in the overload, so an operation is never
                    // committed without its check.
                    em.BeginTransaction();
                    conferencia = NovaConferencia(em, atendimento, usuario, empresa);
                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure rolls back the operation and check saved so far, then rethrows
                    // the original exception unchanged.
                    em.RollbackTransaction();
                    throw;
                }
            }
            return conferencia;
        }

        public static ConferenciaVO NovaConferencia(IEntityManager em, AtendimentoVO atendimento, UsuarioVO usuario, EmpresaVO empresa)
        {
            // && binds tighter than ||, so this reloads the keys when a non-null sale has no Id,
            // or when the sale or its company (or the company's Id) is missing. A null sale also
            // enters this branch.
            if (atendimento != null && atendimento.Id == null
                || atendimento?.Empresa == null || atendimento.Empresa.Id == null)
            {
                AtendimentoVO _atendimento = new AtendimentoVO();
                // Only the sale's Id and company Id are requested, which are the only values this
                // method reads from it.
                atendimento = EntityUtils.FillEntity(atendimento, em, ExpressionList.New(
                    () => _atendimento.Id,
                    () => _atendimento.Empresa.Id
                    ));
            }

            OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
            // The sale Id is placed inside the brackets, so sale 42 gives "Conferência da
            // venda[42]".
            operacao.Descricao = string.Format("Conferência da venda[{0}]", atendimento.Id);

            ConferenciaVO conferencia = new ConferenciaVO
            {
                Operacao = operacao,
                Atendimento = atendimento,
                IsConfirmada = false,
                IsDivergente = false
            };

            // The operation is saved before the check that points to it.
            em.Save(operacao);

            // Only the listed members are persisted. A new check always starts unconfirmed and
            // without divergence.
            em.Save(conferencia,
                () => conferencia.Operacao,
                () => conferencia.Atendimento,
                () => conferencia.IsConfirmada,
                () => conferencia.IsDivergente
                );

            return conferencia;
        }

        public static ConferenciaVO GetConferenciaAberta(AtendimentoVO atendimento, ConferenciaVO conferencia = null, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetConferenciaAberta(em, atendimento, conferencia, expressions);
            }
        }

        /// <summary>
        /// With no check given, this finds the unconfirmed check of the sale within the sale's
        /// company. With a check given, it matches by operation and company only, without the
        /// IsConfirmada filter, so it can also return a confirmed check.
        /// </summary>
        public static ConferenciaVO GetConferenciaAberta(IEntityManager em, AtendimentoVO atendimento, ConferenciaVO conferencia = null, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            // This empty instance is only a template that the criteria and field lambdas refer to.
            // It is not the returned entity.
            ConferenciaVO conferenciaVO = new ConferenciaVO();

            DetachedCriteria criteria;
            if (conferencia == null)
            {
                criteria = DetachedCriteria.New(
                    () => conferenciaVO.Atendimento.Id == atendimento.Id,
                    () => conferenciaVO.Atendimento.Empresa.Id == atendimento.Empresa.Id,
                    () => conferenciaVO.IsConfirmada == false
                    );
            }
            else
            {
                criteria = DetachedCriteria.New(
                    () => conferenciaVO.Operacao.Id == conferencia.Operacao.Id,
                    () => conferenciaVO.Operacao.Empresa.Id == conferencia.Operacao.Empresa.Id
                    );
            }

            if (expressions == null)
            {
                // By default only the key columns are loaded. Callers that need other members pass
                // their own expression list.
                expressions = ExpressionList.New(
                    () => conferenciaVO.Operacao.Id,
                    () => conferenciaVO.Operacao.Empresa.Id,
                    () => conferenciaVO.Atendimento.Id,
                    () => conferenciaVO.Atendimento.Empresa.Id
                );
            }

            return EntityUtils.GetEntityByCriteria(em, conferenciaVO, expressions, criteria);
        }

        public static decimal QuantidadeEsperada(IEntityManager em, ConferenciaVO conferencia, ProdutoEmbalagemVO produtoEmbalagem)
        {
            AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();
            // Only Quantidade is loaded. The filter selects every item of the check's sale with
            // the given product packaging, because the same packaging can appear on several lines.
            AtendimentoItemVO[] atendimentoItens = em.GetAllArray<AtendimentoItemVO>(atendimentoItemVO, ExpressionList.New(() => atendimentoItemVO.Quantidade), DetachedCriteria.New(
                () => atendimentoItemVO.Atendimento.Id == conferencia.Atendimento.Id,
                () => atendimentoItemVO.Atendimento.Empresa.Id == conferencia.Atendimento.Empresa.Id,
                () => atendimentoItemVO.ProdutoEmbalagem.Id == produtoEmbalagem.Id
            ));


            // Lines with quantities 2 and 3 give 5. No matching lines gives 0, because LINQ's Sum
            // on an empty decimal sequence returns zero.
            return atendimentoItens.Sum(x => x.Quantidade);
        }

        public static int DivergenciaConferenciaCount(ConferenciaVO conferencia)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return DivergenciaConferenciaCount(em, conferencia);
            }
        }

        public static int DivergenciaConferenciaCount(IEntityManager em, ConferenciaVO conferencia)
        {
            ConferenciaItemVO conferenciaItemVO = new ConferenciaItemVO();
            // Only the Id of each item marked divergent is fetched, and the rows are then counted
            // in memory rather than with a SQL COUNT.
            IList<IManagedEntity> conferencias = em.GetAll(conferenciaItemVO, ExpressionList.New(() => conferenciaItemVO.Id), DetachedCriteria.New(
                () => conferenciaItemVO.Conferencia.Operacao.Id == conferencia.Operacao.Id,
                () => conferenciaItemVO.Conferencia.Operacao.Empresa.Id == conferencia.Operacao.Empresa.Id,
                () => conferenciaItemVO.IsDivergente == true
            ));


            return conferencias.Count;
        }


        public static decimal GetTotalQuantidadeRegistrada(IEntityManager em, ConferenciaVO conferencia)
        {
            ConferenciaItemVO conferenciaItem = new ConferenciaItemVO();

            // Builds a SUM over QuantidadeRegistrada for the rows whose check operation Id and
            // company Id match the given check. Both keys are sent as 32-bit integer constants.
            DBSelectQuery query = DBQuery.Select()
                   .Field(DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => conferenciaItem.QuantidadeRegistrada)))
                   .From(conferenciaItem)
                   .WhereField(conferenciaItem.TableAttribute.Name, () => conferenciaItem.Conferencia.Operacao.Id, Compare.EQUAL, DBConst.Int32(conferencia.Operacao.Id))
                   .AndWhere(conferenciaItem.TableAttribute.Name, () => conferenciaItem.Conferencia.Operacao.Empresa.Id, Compare.EQUAL, DBConst.Int32(conferencia.Operacao.Empresa.Id));

            // The query is turned into SQL text for the connected database's dialect and then run
            // as a scalar.
            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            return em.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Calcula o somatório das quantidades esperadas pelo cliente.
        /// </summary>
        /// <param name="em">
        /// Instância do <see cref="IEntityManager"/>.
        /// </param>
        /// <param name="conferencia">
        /// <see cref="ConferenciaVO"/>.
        /// </param>
        /// <returns>
        /// Total de itens na conferência referente a quantidade da embalagem do produto.
        /// </returns>
        public static decimal GetTotalQuantidadeEsperada(IEntityManager em, ConferenciaVO conferencia)
        {
            ConferenciaItemVO conferenciaItem = new ConferenciaItemVO();

            // This is the same query shape as the registered total, but it sums
            // QuantidadeEsperada, so the two totals can be compared for the same check.
            DBSelectQuery query = DBQuery.Select()
                    .Field(DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => conferenciaItem.QuantidadeEsperada)))
                    .From(conferenciaItem)
                    .WhereField(conferenciaItem.TableAttribute.Name, () => conferenciaItem.Conferencia.Operacao.Id, Compare.EQUAL, DBConst.Int32(conferencia.Operacao.Id))
                    .AndWhere(conferenciaItem.TableAttribute.Name, () => conferenciaItem.Conferencia.Operacao.Empresa.Id, Compare.EQUAL, DBConst.Int32(conferencia.Operacao.Empresa.Id));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            return em.ExecuteScalar<decimal>(sql);
        }

    }
}
