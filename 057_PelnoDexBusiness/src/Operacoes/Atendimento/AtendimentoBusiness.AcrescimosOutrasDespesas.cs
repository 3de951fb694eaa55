using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Atendimento;


using System;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    /// <summary>
    /// Classe responsável pela manipulação da entidade
    /// Atendimento.
    /// </summary>
    public static partial class AtendimentoBusiness
    {
        /// <summary>
        /// Retorna o valor total do acréscimo nos itens de Serviço final. Esse acréscimo é gerado
        /// através do acrescimo final feito no atendimento.
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total de serviço</returns>
        public static decimal GetTotalAcrescimoServicoFinal(AtendimentoVO atendimento)
        {
            // This overload opens its own entity manager and disposes of it on return. Inside an
            // existing unit of work, call the overload that takes em so the same manager is used.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalAcrescimoServicoFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Retorna o valor total do acréscimo nos itens de Serviço final. Esse acréscimo é gerado
        /// através do acrescimo final feito no atendimento.
        /// </summary>
        /// <param name="em">Gerenciador das entidades</param>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total de serviço</returns>
        public static decimal GetTotalAcrescimoServicoFinal(IEntityManager em, AtendimentoVO atendimento)
        {

            // This instance is never saved or filled. It only serves as the source for the table
            // name and the field expressions that the query builder reads from the lambdas below.
            ServicoItemVO servicoItem = new ServicoItemVO();

            // COALESCE turns the NULL that SUM returns for an order with no matching rows into 0.
            // ExecuteScalar<decimal> therefore always gets a number, and an order with no active
            // service items yields 0.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Coalesce(
                    DBAggregate.Sum(DBField.Field(() => servicoItem.AcrescimoValor)),
                    DBConst.Decimal(0)
                ))
                .From(servicoItem)
                .WhereField(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Estado, Compare.Equal, DBConst.Int32(ServicoItemEstadoEnum.Valido));

            // The SQL text comes from the dialect of the given manager, so the same query runs on
            // whichever database that manager is bound to.
            string sql = query.ToSQLString(em.DatabaseSqlBuilder());

            // The query filters on both the order id and the company id of atendimento.Empresa, so
            // atendimento.Empresa must not be null. Only items in the Ativo state count. This
            // method sums AcrescimoValor, while GetTotalAcrescimoServicoItem sums
            // AcrescimoProdutoValor on the same rows.
            return DataUtils.ExecuteScalar<decimal>(em, sql);

        }

        /// <summary>
        /// Retorna o valor total do acréscimo nos itens de Serviço
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total de Acréscimo de Serviço</returns>
        public static decimal GetTotalAcrescimoServicoItem(AtendimentoVO atendimento)
        {
            // This overload opens a manager of its own and disposes of it after the single query.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalAcrescimoServicoItem(em, atendimento);
            }
        }

        /// <summary>
        /// Retorna o valor total do acréscimo nos itens de Serviço
        /// </summary>
        /// <param name="em">Gerenciador das entidades</param>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total de Acréscimo de Serviço</returns>
        public static decimal GetTotalAcrescimoServicoItem(IEntityManager em, AtendimentoVO atendimento)
        {

            // This instance only supplies the table name and field expressions for the query
            // builder.
            ServicoItemVO servicoItem = new ServicoItemVO();

            // The query has the same shape as GetTotalAcrescimoServicoFinal: same table, same
            // filters, same COALESCE to 0. Only the summed column differs, AcrescimoProdutoValor
            // here.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Coalesce(
                    DBAggregate.Sum(DBField.Field(() => servicoItem.AcrescimoProdutoValor)),
                    DBConst.Decimal(0)
                ))
                .From(servicoItem)
                .WhereField(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Estado, Compare.Equal, DBConst.Int32(ServicoItemEstadoEnum.Valido));

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());

            // This returns 0 when no active service item exists for the order and company.
            return DataUtils.ExecuteScalar<decimal>(em, sql);

        }

        /// <summary>
        /// Retorna o valor total do acréscimo no Produto. Esse acréscimo é gerado
        /// através dos dos itens ou do final.
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total de Produto</returns>
        public static decimal GetTotalAcrescimoProduto(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // Both partial sums run on the one manager opened here, so the two queries share
                // it. Each one is COALESCEd to 0, so the addition never meets a missing value. For
                // example, an item surcharge of 15.00 plus a final surcharge of 5.00 returns
                // 20.00.
                return GetTotalAcrescimoProdutoItem(em, atendimento) + GetTotalAcrescimoProdutoFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Retorna o valor total do acréscimo no Produto. Esse acréscimo é gerado
        /// através dos dos itens ou do final.
        /// </summary>
        /// <param name="em">Gerenciador das entidades</param>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total de Acréscimo de Produto</returns>
        public static decimal GetTotalAcrescimoProduto(IEntityManager em, AtendimentoVO atendimento)
        {
            // This is the same sum as the overload above but on the caller's manager. The item
            // part comes from AcrescimoProdutoValor and the final part from AcrescimoValor, both
            // on active order items.
            return GetTotalAcrescimoProdutoItem(em, atendimento) + GetTotalAcrescimoProdutoFinal(em, atendimento);
        }

        /// <summary>
        /// Retorna o valor total do acréscimo nos itens de Produto final. Esse acréscimo é gerado
        /// através do acrescimo final feito no atendimento.
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total de Produto</returns>
        public static decimal GetTotalAcrescimoProdutoFinal(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalAcrescimoProdutoFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Retorna o valor total do acréscimo nos itens de Produto final. Esse acréscimo é gerado
        /// através do acrescimo final feito no atendimento.
        /// </summary>
        /// <param name="em">Gerenciador das entidades</param>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total de Produto</returns>
        public static decimal GetTotalAcrescimoProdutoFinal(IEntityManager em, AtendimentoVO atendimento)
        {

            // Product totals read the order-item table, while service totals read the service-item
            // table. Here the state filter uses AtendimentoItemEstadoEnum instead of
            // ServicoItemEstadoEnum.
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Coalesce(
                    DBAggregate.Sum(DBField.Field(() => atendimentoItem.AcrescimoValor)),
                    DBConst.Decimal(0)
                ))
                .From(atendimentoItem)
                .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());

            // This sums AcrescimoValor over active order items of this order and company, and
            // returns 0 when there are none.
            return DataUtils.ExecuteScalar<decimal>(em, sql);

        }

        /// <summary>
        /// Retorna o valor total do acréscimo em itens de produto. Esse acréscimo é gerado
        /// através dos dos itens.
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total de Produto</returns>
        public static decimal GetTotalAcrescimoProdutoItem(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalAcrescimoProdutoItem(em, atendimento);
            }
        }

        /// <summary>
        /// Retorna o valor total do acréscimo em itens de produto. Esse acréscimo é gerado
        /// através dos dos itens.
        /// </summary>
        /// <param name="em">Gerenciador das entidades</param>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total de Produto</returns>
        public static decimal GetTotalAcrescimoProdutoItem(IEntityManager em, AtendimentoVO atendimento)
        {

            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Coalesce(
                    DBAggregate.Sum(DBField.Field(() => atendimentoItem.AcrescimoProdutoValor)),
                    DBConst.Decimal(0)
                ))
                .From(atendimentoItem)
                .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());

            // This sums AcrescimoProdutoValor over the same active order items and returns 0 when
            // there are none.
            return DataUtils.ExecuteScalar<decimal>(em, sql);

        }

        /// <summary>
        /// Retorna o percentual das outras despesas final serviço em relação ao valor bruto do atendimento final
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feito o cálculo</param>
        /// <returns>Percentual de outras despesas em serviço final</returns>
        public static decimal GetOutrasDespesasPercentualServicoFinal(AtendimentoVO atendimento)
        {
            // Each of these two calls opens and disposes of its own manager, so the numerator and
            // the denominator come from separate database reads.
            decimal outrasDespesas = GetTotalOutrasDespesasServicoFinal(atendimento);
            decimal valorBruto = GetValorTotalLiquidoSemDescontoFinalServico(atendimento);


            // Decimal division by zero throws DivideByZeroException, so an order with no value
            // yields 0 percent instead. Only exactly zero is caught here. Any other value,
            // negative included, goes on to the division.
            if (valorBruto == 0)
            {
                return 0;
            }

            // The method multiplies by 100 before dividing, so the result is a percentage rather
            // than a fraction. For example, 30.00 of expenses over a value of 400.00 gives 3000 /
            // 400 = 7.5.
            return (outrasDespesas * 100) / valorBruto;

        }

        /// <summary>
        /// Retorna o percentual das outras despesas final produto em relação ao valor bruto do atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feito o cálculo</param>
        /// <returns>Percentual de outras despesas em produto</returns>
        public static decimal GetOutrasDespesasPercentualProdutoFinal(AtendimentoVO atendimento)
        {
            // The product figures come from the order-item table. Each call uses its own manager.
            decimal outrasDespesas = GetTotalOutrasDespesasProdutoFinal(atendimento);
            decimal valorBruto = GetValorTotalLiquidoSemDescontoFinalProduto(atendimento);

            // This returns 0 instead of throwing when the product value is zero.
            if (valorBruto == 0)
            {
                return 0;
            }

            // For example, 12.00 of expenses over 240.00 gives 1200 / 240 = 5.
            return (outrasDespesas * 100) / valorBruto;

        }

        /// <summary>
        /// Retorna o percentual das outras despesas em relação ao valor bruto do atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feito o cálculo</param>
        /// <returns>Percentual de outras despesas em serviço</returns>
        public static decimal GetOutrasDespesasPercentualServico(AtendimentoVO atendimento)
        {
            // Unlike the Final variants, this one reads no item rows. It adds the two values
            // already held in the atendimento object, so the result reflects that object's current
            // state.
            decimal outrasDespesas = atendimento.OutrasDespesasServicoValor + atendimento.OutrasDespesasServicoValorFinal;
            // The denominator here is the gross value of the whole order, not a service-only
            // value.
            decimal valorBruto = GetValorTotalBruto(atendimento);

            // This is the same zero guard, which avoids a DivideByZeroException when the gross
            // total is 0.
            if (valorBruto == 0)
            {
                return 0;
            }

            // For example, 10.00 + 5.00 of expenses over a gross value of 300.00 gives 1500 / 300
            // = 5.
            return (outrasDespesas * 100) / valorBruto;

        }

        /// <summary>
        /// Retorna o percentual das outras despesas em relação ao valor bruto do atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feito o cálculo</param>
        /// <returns>Percentual de outras despesas em produto</returns>
        public static decimal GetOutrasDespesasPercentualProduto(AtendimentoVO atendimento)
        {
            // This uses the product fields held in memory on atendimento, with no database read.
            decimal outrasDespesas = atendimento.OutrasDespesasProdutoValor + atendimento.OutrasDespesasProdutoValorFinal;
            decimal valorBruto = GetValorTotalBruto(atendimento);

            if (valorBruto == 0)
            {
                return 0;
            }

            // For example, 8.00 + 2.00 over 500.00 gives 1000 / 500 = 2.
            return (outrasDespesas * 100) / valorBruto;


        }
        /// <summary>
        /// Recupera o total de outras despesas (serviço e itens) que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas</returns>
        public static decimal GetTotalOutrasDespesas(AtendimentoVO atendimento)
        {
            // The service and product subtotals each run two queries, all on this one manager.
            // Each query is COALESCEd, so the total is 0 for an order with no active items.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalOutrasDespesasServico(em, atendimento) +
                    GetTotalOutrasDespesasProduto(em, atendimento);
            }
        }

        /// <summary>
        /// Recupera o total de outras despesas (serviço e itens) que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="em">Gerenciador de entidade</param>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas</returns>
        public static decimal GetTotalOutrasDespesas(IEntityManager em, AtendimentoVO atendimento)
        {
            // This is the same total on the caller's manager, which lets the four reads take part
            // in the caller's unit of work.
            return GetTotalOutrasDespesasServico(em, atendimento) +
                    GetTotalOutrasDespesasProduto(em, atendimento);
        }

        /// <summary>
        /// Recupera o total de outras despesas final (serviço e produto) que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas</returns>
        public static decimal GetTotalOutrasDespesasFinal(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // This delegates to the em overload so both final reads share one manager that is
                // disposed of here.
                return GetTotalOutrasDespesasFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Recupera o total de outras despesas final (serviço e produto) que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="em">Gerenciador de entidade</param>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas</returns>
        public static decimal GetTotalOutrasDespesasFinal(IEntityManager em, AtendimentoVO atendimento)
        {
            // The product-final part (OutrasDespesasValor on order items) and the service-final
            // part (OutrasDespesasValor on service items) are added. Order does not matter for the
            // sum.
            return GetTotalOutrasDespesasProdutoFinal(em, atendimento) +
                    GetTotalOutrasDespesasServicoFinal(em, atendimento);
        }

        /// <summary>
        /// Recupera o total de outras despesas de serviço (atendimento e itens) que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas de serviço</returns>
        public static decimal GetTotalOutrasDespesasServico(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // The item part and the final part are both read from service-item rows in two
                // queries on this manager.
                return GetTotalOutrasDespesasServicoItem(em, atendimento) +
                        GetTotalOutrasDespesasServicoFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Recupera o total de outras despesas de serviço (atendimento e itens) que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="em">Gerenciador de entidade</param>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas de serviço</returns>
        public static decimal GetTotalOutrasDespesasServico(IEntityManager em, AtendimentoVO atendimento)
        {
            // This sums OutrasDespesasProdutoValor and OutrasDespesasValor over active service
            // items for this order and company.
            return GetTotalOutrasDespesasServicoItem(em, atendimento) +
                    GetTotalOutrasDespesasServicoFinal(em, atendimento);
        }

        /// <summary>
        /// Recupera o total de outras despesas de serviço (atendimento e itens) que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento final
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas de serviço</returns>
        public static decimal GetTotalOutrasDespesasServicoFinal(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalOutrasDespesasServicoFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Recupera o total de outras despesas de serviço (atendimento e itens) que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento final
        /// </summary>
        /// <param name="em">Gerenciador de entidade</param>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas de serviço</returns>
        public static decimal GetTotalOutrasDespesasServicoFinal(IEntityManager em, AtendimentoVO atendimento)
        {

            // This instance only provides the table and field expressions for the builder.
            ServicoItemVO servicoItem = new ServicoItemVO();

            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Coalesce(
                    DBAggregate.Sum(DBField.Field(() => servicoItem.OutrasDespesasValor)),
                    DBConst.Decimal(0)
                ))
                .From(servicoItem)
                .WhereField(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Estado, Compare.Equal, DBConst.Int32(ServicoItemEstadoEnum.Valido));

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());

            // This sums OutrasDespesasValor over active service items and returns 0 when there are
            // none.
            return DataUtils.ExecuteScalar<decimal>(em, sql);

        }

        /// <summary>
        /// Recupera o total de outras despesas de serviço do item (que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas de serviço do item</returns>
        public static decimal GetTotalOutrasDespesasServicoItem(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalOutrasDespesasServicoItem(em, atendimento);
            }
        }

        /// <summary>
        /// Recupera o total de outras despesas de serviço do item (que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="em">Gerenciador da entidade</param>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas de serviço do item</returns>
        public static decimal GetTotalOutrasDespesasServicoItem(IEntityManager em, AtendimentoVO atendimento)
        {

            // The column summed here is OutrasDespesasProdutoValor on the service-item table.
            ServicoItemVO servicoItem = new ServicoItemVO();

            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Coalesce(
                    DBAggregate.Sum(DBField.Field(() => servicoItem.OutrasDespesasProdutoValor)),
                    DBConst.Decimal(0)
                ))
                .From(servicoItem)
                .WhereField(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Estado, Compare.Equal, DBConst.Int32(ServicoItemEstadoEnum.Valido));

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());

            // This returns 0 when the order has no active service items.
            return DataUtils.ExecuteScalar<decimal>(em, sql);

        }

        /// <summary>
        /// Recupera o total de outras despesas de produto do atendimento e de seus itens  que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas de produto</returns>
        public static decimal GetTotalOutrasDespesasProduto(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // Item and final product expenses both come from order-item rows and are read in
                // two queries on the manager opened here.
                return GetTotalOutrasDespesasProdutoItem(em, atendimento) +
                        GetTotalOutrasDespesasProdutoFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Recupera o total de outras despesas de produto do atendimento e de seus itens  que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="em">Gerenciador da entidade</param>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas de produto</returns>
        public static decimal GetTotalOutrasDespesasProduto(IEntityManager em, AtendimentoVO atendimento)
        {
            // This is the same sum on the caller's manager.
            return GetTotalOutrasDespesasProdutoItem(em, atendimento) +
                    GetTotalOutrasDespesasProdutoFinal(em, atendimento);
        }

        /// <summary>
        /// Recupera o total de outras despesas de produto do atendimento final que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas de produto</returns>
        public static decimal GetTotalOutrasDespesasProdutoFinal(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalOutrasDespesasProdutoFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Recupera o total de outras despesas de produto do atendimento final que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="em">Gerenciador da entidade</param>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas de produto</returns>
        public static decimal GetTotalOutrasDespesasProdutoFinal(IEntityManager em, AtendimentoVO atendimento)
        {

            // The order-item table is the source of the product-final expenses. The state filter
            // is AtendimentoItemEstadoEnum.Ativo.
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Coalesce(
                    DBAggregate.Sum(DBField.Field(() => atendimentoItem.OutrasDespesasValor)),
                    DBConst.Decimal(0)
                ))
                .From(atendimentoItem)
                .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());

            // This sums OutrasDespesasValor over active order items and returns 0 when there are
            // none.
            return DataUtils.ExecuteScalar<decimal>(em, sql);

        }

        /// <summary>
        /// Recupera o total de outras despesas de produto dos itens do atendimento que serão rateadas na baixa
        /// de movimento, para poder distribuir esse valor entre os itens do atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento onde será feita a consulta</param>
        /// <returns>Valor total das despesas de produto</returns>
        public static decimal GetTotalOutrasDespesasProdutoItem(AtendimentoVO atendimento)
        {
            // This overload opens its own manager, disposes of it after the read and passes the
            // order through unchanged. atendimento.Empresa must still be set, because the read
            // filters on the company id.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalOutrasDespesasProdutoItem(em, atendimento);
            }
        }
    }
}
