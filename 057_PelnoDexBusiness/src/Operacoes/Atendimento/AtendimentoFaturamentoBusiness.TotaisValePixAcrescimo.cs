/*
 * Computes, for one atendimento, how much has been posted in its faturamento rows under the Vale
 * and Pix types, split into product and service amounts, plus the sum of acréscimo values. It also
 * adds per-type totals into an overall total and a product-only total. Each query method builds a
 * SELECT with the SqlBuilder fluent API, renders it to SQL through the entity manager and reads
 * one decimal with DataUtils.ExecuteScalar. Overloads without an IEntityManager open one with
 * EntityManagerHelper, delegate to the overload that takes it, and dispose it once the result
 * returns. The optional isConfirmado and isGerado flags add equality filters only when they have a
 * value, and every summing method forwards them unchanged to each total it adds.
 */
using System;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoFaturamentoBusiness
    {
        /// <summary>
        /// Sums ValorPagoProduto over the faturamento rows of type Vale that belong to the given
        /// atendimento under its empresa. atendimento and atendimento.Empresa must be non-null,
        /// because their Id values are read to build the query constants. With no matching rows SUM
        /// yields NULL and COALESCE turns it into 0, so the result is never null. For example, two
        /// Vale rows paying 30 and 20 in product return 50.
        /// </summary>
        public static decimal GetTotalLancadoValeProduto(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Empty instance used only so the lambdas below can name its table and columns; every
            // filter value comes from atendimento or the enum, not from this object.
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // The inner join on both Id and Empresa.Id drops faturamento rows with no matching
            // atendimento row. The WHERE clauses then pin the rows to this atendimento's id and
            // empresa id as a pair, so a row with the same atendimento id under another empresa is
            // not counted.
            var dbSelect = DBQuery
            .Select()
            .Field(
                DBFunction.Function(Function.Coalesce,
                    DBAggregate.Aggregate(AggregateFunction.Sum,
                        DBField.Field(() => atendimentoFaturamento.ValorPagoProduto)),
                    DBConst.Decimal(0)))
                .From(atendimentoFaturamento)
                .InnerJoin(
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(
                            DBField.Field(() => atendimento.Id),
                            DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(
                            DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name),
                            DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))))
                .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Vale))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // A null flag adds no IsConfirmado condition, so confirmed and unconfirmed rows are
            // both counted; a value adds one more AND condition.
            if (isConfirmado.HasValue)
            {
                // The flag goes through DBConst.Int32, so the column is compared with an integer
                // constant built from the bool. The reassignment is needed to keep the extended
                // query.
                dbSelect = dbSelect.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado.HasValue)
            {
                dbSelect = dbSelect.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            // Renders the finished query as SQL text with the builder that the DatabaseSqlBuilder
            // extension returns for em. Any filter added after this line would not reach the
            // database.
            string sql = dbSelect.ToSQLString(em.DatabaseSqlBuilder());

            // The query yields one row with one column, which ExecuteScalar reads as a decimal on
            // em.
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Opens its own entity manager for the PelnoDexEntity model and delegates to the overload
        /// below. The using block disposes the manager once the total is returned, so a caller
        /// already holding a manager should call that overload to keep the query on it.
        /// </summary>
        public static decimal GetTotalLancadoPixProduto(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalLancadoPixProduto(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Same query as the Vale product total but filtered on FaturamentoTipoEnum.Pix. It sums
        /// ValorPagoProduto for the atendimento and empresa pair and returns 0 when nothing
        /// matches.
        /// </summary>
        public static decimal GetTotalLancadoPixProduto(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            var dbSelect = DBQuery
            .Select()
            .Field(
                DBFunction.Function(Function.Coalesce,
                    DBAggregate.Aggregate(AggregateFunction.Sum,
                        DBField.Field(() => atendimentoFaturamento.ValorPagoProduto)),
                    DBConst.Decimal(0)))
                .From(atendimentoFaturamento)
                .InnerJoin(
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(
                            DBField.Field(() => atendimento.Id),
                            DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(
                            DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name),
                            DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))))
                .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Pix))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // As in the Vale query, a null flag leaves the rows unfiltered on that column.
            if (isConfirmado.HasValue)
            {
                dbSelect = dbSelect.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado.HasValue)
            {
                dbSelect = dbSelect.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            string sql = dbSelect.ToSQLString(em.DatabaseSqlBuilder());

            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Wraps the service-side Vale total in a manager of its own, created and disposed the same
        /// way as in the Pix product wrapper.
        /// </summary>
        public static decimal GetTotalLancadoValeServico(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalLancadoValeServico(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Sums ValorPagoServico instead of ValorPagoProduto over the same Vale rows. A row
        /// carrying both amounts contributes its product part to the product total and its service
        /// part here. Returns 0 when no Vale rows match.
        /// </summary>
        public static decimal GetTotalLancadoValeServico(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            var dbSelect = DBQuery
            .Select()
            .Field(
                DBFunction.Function(Function.Coalesce,
                    DBAggregate.Aggregate(AggregateFunction.Sum,
                        DBField.Field(() => atendimentoFaturamento.ValorPagoServico)),
                    DBConst.Decimal(0)))
                .From(atendimentoFaturamento)
                .InnerJoin(
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(
                            DBField.Field(() => atendimento.Id),
                            DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(
                            DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name),
                            DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))))
                .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Vale))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // The flags narrow only the rows summed; they do not change which column is added.
            if (isConfirmado.HasValue)
            {
                dbSelect = dbSelect.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado.HasValue)
            {
                dbSelect = dbSelect.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            string sql = dbSelect.ToSQLString(em.DatabaseSqlBuilder());

            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Opens and disposes a manager around the Pix service total, in the same way as the other
        /// wrappers.
        /// </summary>
        public static decimal GetTotalLancadoPixServico(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalLancadoPixServico(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Pix counterpart of the service total: it sums ValorPagoServico over Pix rows of the
        /// atendimento and empresa pair, with COALESCE giving 0 for no rows.
        /// </summary>
        public static decimal GetTotalLancadoPixServico(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            var dbSelect = DBQuery
            .Select()
            .Field(
                DBFunction.Function(Function.Coalesce,
                    DBAggregate.Aggregate(AggregateFunction.Sum,
                        DBField.Field(() => atendimentoFaturamento.ValorPagoServico)),
                    DBConst.Decimal(0)))
                .From(atendimentoFaturamento)
                .InnerJoin(
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(
                            DBField.Field(() => atendimento.Id),
                            DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(
                            DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name),
                            DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))))
                .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Pix))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            if (isConfirmado.HasValue)
            {
                dbSelect = dbSelect.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado.HasValue)
            {
                dbSelect = dbSelect.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            string sql = dbSelect.ToSQLString(em.DatabaseSqlBuilder());

            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Opens and disposes a manager around the acréscimo total.
        /// </summary>
        public static decimal GetTotalLancadoAcrescimo(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalLancadoAcrescimo(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Sums AcrescimoValor over every faturamento row of the atendimento and empresa pair,
        /// whatever its Tipo, with no join to the atendimento table. For example, a Vale row with 5
        /// and a Pix row with 3 of acréscimo give 8.
        /// </summary>
        public static decimal GetTotalLancadoAcrescimo(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // Builds COALESCE(SUM(AcrescimoValor), 0) with the Coalesce and Sum helpers, so an
            // atendimento without faturamento rows yields 0 instead of NULL.
            var dbSelect = DBQuery
            .Select()
            .Field(
                DBFunction.Coalesce(
                            DBAggregate.Sum(
                                DBField.Field(() => atendimentoFaturamento.AcrescimoValor)),
                            DBConst.Decimal(0)))
                .From(atendimentoFaturamento)
            .WhereField(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
            .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id)); ;

            // The flags here filter rows of every type, because this query has no Tipo condition.
            if (isConfirmado.HasValue)
            {
                dbSelect = dbSelect.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado.HasValue)
            {
                dbSelect = dbSelect.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            string sql = dbSelect.ToSQLString(em.DatabaseSqlBuilder());

            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Adds eight per-type totals for the atendimento, all fetched with the same flags through
        /// the overloads that take no manager. The acréscimo total is not part of this sum. For
        /// example, Dinheiro 100, Cartao 50, Pix 25 and the rest 0 give 175.
        /// </summary>
        public static decimal GetTotalLancado(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var vlrTotalDinheiro = GetTotalLancadoDinheiro(atendimento, isConfirmado, isGerado);
            var vlrTotalDuplicata = GetTotalLancadoDuplicata(atendimento, isConfirmado, isGerado);
            var vlrTotalCheque = GetTotalLancadoCheque(atendimento, isConfirmado, isGerado);
            var vlrTotalBoleto = GetTotalLancadoBoleto(atendimento, isConfirmado, isGerado);
            var vlrTotalCartao = GetTotalLancadoCartao(atendimento, isConfirmado, isGerado);
            var vlrTotalCredito = GetTotalLancadoCredito(atendimento, isConfirmado, isGerado);
            var vlrTotalVale = GetTotalLancadoVale(atendimento, isConfirmado, isGerado);
            var vlrTotalPix = GetTotalLancadoPix(atendimento, isConfirmado, isGerado);

            // Decimal addition keeps money amounts exact and throws OverflowException instead of
            // wrapping if the total leaves decimal's range.
            var vlrTotalLancado = (vlrTotalDinheiro + vlrTotalDuplicata + vlrTotalCheque + vlrTotalBoleto + vlrTotalCartao + vlrTotalCredito + vlrTotalVale + vlrTotalPix);

            return vlrTotalLancado;
        }

        /// <summary>
        /// Same sum as the overload above, but all eight queries run on the caller's em and no
        /// manager is created here.
        /// </summary>
        public static decimal GetTotalLancado(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Each total is a separate query on em, so the eight values are read one after
            // another. Rows changed between these reads can make them disagree.
            var vlrTotalDinheiro = GetTotalLancadoDinheiro(em, atendimento, isConfirmado, isGerado);
            var vlrTotalDuplicata = GetTotalLancadoDuplicata(em, atendimento, isConfirmado, isGerado);
            var vlrTotalCheque = GetTotalLancadoCheque(em, atendimento, isConfirmado, isGerado);
            var vlrTotalBoleto = GetTotalLancadoBoleto(em, atendimento, isConfirmado, isGerado);
            var vlrTotalCartao = GetTotalLancadoCartao(em, atendimento, isConfirmado, isGerado);
            var vlrTotalCredito = GetTotalLancadoCredito(em, atendimento, isConfirmado, isGerado);
            var vlrTotalVale = GetTotalLancadoVale(em, atendimento, isConfirmado, isGerado);
            var vlrTotalPix = GetTotalLancadoPix(em, atendimento, isConfirmado, isGerado);

            var vlrTotalLancado = (vlrTotalDinheiro + vlrTotalDuplicata + vlrTotalCheque + vlrTotalBoleto + vlrTotalCartao + vlrTotalCredito + vlrTotalVale + vlrTotalPix);

            return vlrTotalLancado;
        }

        /// <summary>
        /// Product-only counterpart of GetTotalLancado: it adds the eight per-type product totals,
        /// including the Vale and Pix product totals from this file, with the same flags. It calls
        /// the overloads that take no manager; GetTotalLancadoPixProduto's, for one, opens and
        /// disposes its own.
        /// </summary>
        public static decimal GetTotalLancadoProduto(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var vlrTotalDinheiro = GetTotalLancadoDinheiroProduto(atendimento, isConfirmado, isGerado);
            var vlrTotalDuplicata = GetTotalLancadoDuplicataProduto(atendimento, isConfirmado, isGerado);
            var vlrTotalCheque = GetTotalLancadoChequeProduto(atendimento, isConfirmado, isGerado);
            var vlrTotalBoleto = GetTotalLancadoBoletoProduto(atendimento, isConfirmado, isGerado);
            var vlrTotalCartao = GetTotalLancadoCartaoProduto(atendimento, isConfirmado, isGerado);
            var vlrTotalCredito = GetTotalLancadoCreditoProduto(atendimento, isConfirmado, isGerado);
            var vlrTotalVale = GetTotalLancadoValeProduto(atendimento, isConfirmado, isGerado);
            var vlrTotalPix = GetTotalLancadoPixProduto(atendimento, isConfirmado, isGerado);

            // For example, Dinheiro product 40 plus Vale product 50 with all others 0 gives 90.
            // Service amounts and acréscimo are not included.
            var vlrTotalLancado = (vlrTotalDinheiro + vlrTotalDuplicata + vlrTotalCheque + vlrTotalBoleto + vlrTotalCartao + vlrTotalCredito + vlrTotalVale + vlrTotalPix);

            return vlrTotalLancado;
        }
    }
}
