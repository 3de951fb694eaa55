/*
 * Static helpers for the distribution of sales into a cargo load (DistribuicaoCarga): they count
 * and sum a load's sales through SQL built with DBQuery and run as scalars, and they link a sale
 * to a load as an item with a log record. When a sale comes from a reopened service record,
 * AjustarDistribuicaoCarga moves the item found for the origin record onto the new sale by logging
 * it, re-inserting it and then deleting the old row. No state is kept between calls; every method
 * that touches the database works through the IEntityManager it is given, except the overload that
 * opens its own and GetDistribuicaoCargaItemEstado. Each database filter pairs an Id with the
 * matching Empresa.Id, so records are always matched within one company.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Distribuidora;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Atendimento.Distribuidora;
using System;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Atendimento.Distribuidora
{
    public static class DistribuidoraBusiness
    {
        #region Métodos de Venda

        /// <summary>
        /// Return the count of total vendas
        /// </summary>
        /// <param name="distribuicaoCarga"></param>
        /// <returns></returns>
        public static int GetCountVendas(DistribuicaoCargaVO distribuicaoCarga)
        {
            // Opens a manager just for this count and disposes it when the count returns; callers
            // that already hold a manager should use the overload that takes one.
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetCountVendas(em, distribuicaoCarga);
        }

        /// <summary>
        /// Return the count of total vendas
        /// </summary>
        /// <param name="em"></param>
        /// <param name="distribuicaoCarga"></param>
        /// <returns></returns>
        public static int GetCountVendas(IEntityManager em, DistribuicaoCargaVO distribuicaoCarga)
        {
            // The empty item object only serves as a template: the query builder takes the table
            // name and the mapped column names from it and from the lambdas below.
            DistribuicaoCargaItemVO distribuicaoCargaItem = new DistribuicaoCargaItemVO();
            // Counts item rows of this load, one row per linked sale, matching the load by its Id
            // and company; a load with no items gives a count of 0.
            DBSelectQuery selectQuery = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => distribuicaoCargaItem.Id)))
                                                      .From(distribuicaoCargaItem)
                                                      .WhereField(distribuicaoCargaItem.TableAttribute.Name, () => distribuicaoCargaItem.DistribuicaoCarga.Id, Compare.Equal, DBConst.Int32(distribuicaoCarga.Id))
                                                      .AndWhere(distribuicaoCargaItem.TableAttribute.Name, () => distribuicaoCargaItem.DistribuicaoCarga.Empresa.Id, Compare.Equal, DBConst.Int32(distribuicaoCarga.Empresa.Id));

            // Renders the query as SQL text in the dialect of the manager's database before it is
            // executed.
            string selectQueryString = selectQuery.ToSQLString(em.DatabaseSqlBuilder());

            return Veltatec.Data.Utils.DataUtils.ExecuteScalar<int>(em, selectQueryString);
        }

        /// <summary>
        /// Return the count of total vendas cancelada
        /// </summary>
        /// <param name="distribuicaoCarga"></param>
        /// <returns></returns>
        public static int GetCountVendasCanceladas(IEntityManager em, DistribuicaoCargaVO distribuicaoCarga)
        {
            // Same count as GetCountVendas, but restricted through a join on the sale table to
            // sales whose Estado is Cancelada.
            DistribuicaoCargaItemVO distribuicaoCargaItem = new DistribuicaoCargaItemVO();
            VendaVO venda = new VendaVO();
            // In the join, the item table's sale column is addressed with the venda.Id expression
            // qualified by the item table name, so both sides use the column name mapped for
            // VendaVO.Id and VendaVO.Empresa.Id.
            DBSelectQuery selectQuery = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => distribuicaoCargaItem.Id)))
                                                      .From(distribuicaoCargaItem)
                                                      .InnerJoin(venda.TableAttribute.Name).On(DBField.Field(() => venda.Id, venda.TableAttribute.Name), Compare.Equal, DBField.Field(() => venda.Id, distribuicaoCargaItem.TableAttribute.Name)).And(DBField.Field(() => venda.Empresa.Id, venda.TableAttribute.Name), Compare.Equal, DBField.Field(() => venda.Empresa.Id, distribuicaoCargaItem.TableAttribute.Name))
                                                      .WhereField(distribuicaoCargaItem.TableAttribute.Name, () => distribuicaoCargaItem.DistribuicaoCarga.Id, Compare.Equal, DBConst.Int32(distribuicaoCarga.Id))
                                                      .AndWhere(distribuicaoCargaItem.TableAttribute.Name, () => distribuicaoCargaItem.DistribuicaoCarga.Empresa.Id, Compare.Equal, DBConst.Int32(distribuicaoCarga.Empresa.Id))
                                                      .AndWhere(venda.TableAttribute.Name, () => venda.Estado, Compare.Equal, DBConst.Int32(VendaEstadoEnum.Cancelada));

            string selectQueryString = selectQuery.ToSQLString(em.DatabaseSqlBuilder());

            return Veltatec.Data.Utils.DataUtils.ExecuteScalar<int>(em, selectQueryString);
        }

        /// <summary>
        /// Reports whether this sale is already an item of this load; the same sale linked to a
        /// different load gives false.
        /// </summary>
        public static bool IsVendaJaInserida(IEntityManager em, DistribuicaoCargaVO distribuicaoCarga, VendaVO venda)
        {
            DistribuicaoCargaItemVO distribuicaoCargaItem = new DistribuicaoCargaItemVO();
            DBSelectQuery selectQuery = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => distribuicaoCargaItem.Id)))
                                                      .From(distribuicaoCargaItem)
                                                      .WhereField(distribuicaoCargaItem.TableAttribute.Name, () => distribuicaoCargaItem.DistribuicaoCarga.Id, Compare.Equal, DBConst.Int32(distribuicaoCarga.Id))
                                                      .AndWhere(distribuicaoCargaItem.TableAttribute.Name, () => distribuicaoCargaItem.DistribuicaoCarga.Empresa.Id, Compare.Equal, DBConst.Int32(distribuicaoCarga.Empresa.Id))
                                                      .AndWhere(distribuicaoCargaItem.TableAttribute.Name, () => distribuicaoCargaItem.Venda.Id, Compare.Equal, DBConst.Int32(venda.Id))
                                                      .AndWhere(distribuicaoCargaItem.TableAttribute.Name, () => distribuicaoCargaItem.Venda.Empresa.Id, Compare.Equal, DBConst.Int32(venda.Empresa.Id));

            string selectQueryString = selectQuery.ToSQLString(em.DatabaseSqlBuilder());

            // Any count above zero means true, so duplicate rows already present still give true.
            return (Veltatec.Data.Utils.DataUtils.ExecuteScalar<int>(em, selectQueryString) > 0);
        }

        /// <summary>
        /// Return the sum of quantity vendas items
        /// </summary>
        /// <param name="em"></param>
        /// <param name="distribuicaoCarga"></param>
        /// <returns></returns>
        public static decimal GetCountVendasItems(IEntityManager em, DistribuicaoCargaVO distribuicaoCarga)
        {
            // Despite the name, this sums item quantities rather than counting rows: for a load
            // with two sales whose items have quantities 3 and 2.5, the result is 5.5.
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            AtendimentoVO atendimento = new AtendimentoVO();
            VendaVO venda = new VendaVO();
            DistribuicaoCargaItemVO distribuicaoCargaItem = new DistribuicaoCargaItemVO();
            // The join chain runs from service item to service record to sale to distribution
            // item, each step matched on Id and company, so only items of sales linked to this
            // load are summed, cancelled sales included.
            DBSelectQuery selectQuery = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoItem.Quantidade)))
                                                      .From(atendimentoItem)
                                                      .InnerJoin(atendimento.TableAttribute.Name).On(DBField.Field(() => atendimentoItem.Atendimento.Id, atendimento.TableAttribute.Name), Compare.Equal, DBField.Field(() => atendimentoItem.Atendimento.Id, atendimentoItem.TableAttribute.Name)).And(DBField.Field(() => atendimentoItem.Atendimento.Empresa.Id, atendimento.TableAttribute.Name), Compare.Equal, DBField.Field(() => atendimentoItem.Atendimento.Empresa.Id, atendimentoItem.TableAttribute.Name))
                                                      .InnerJoin(venda.TableAttribute.Name).On(DBField.Field(() => atendimento.Id, venda.TableAttribute.Name), Compare.Equal, DBField.Field(() => atendimento.Id, atendimento.TableAttribute.Name)).And(DBField.Field(() => atendimento.Empresa.Id, venda.TableAttribute.Name), Compare.Equal, DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name))
                                                      .InnerJoin(distribuicaoCargaItem.TableAttribute.Name).On(DBField.Field(() => venda.Id, distribuicaoCargaItem.TableAttribute.Name), Compare.Equal, DBField.Field(() => venda.Id, venda.TableAttribute.Name)).And(DBField.Field(() => venda.Empresa.Id, distribuicaoCargaItem.TableAttribute.Name), Compare.Equal, DBField.Field(() => venda.Empresa.Id, venda.TableAttribute.Name))
                                                      .WhereField(distribuicaoCargaItem.TableAttribute.Name, () => distribuicaoCargaItem.DistribuicaoCarga.Id, Compare.Equal, DBConst.Int32(distribuicaoCarga.Id))
                                                      .AndWhere(distribuicaoCargaItem.TableAttribute.Name, () => distribuicaoCargaItem.DistribuicaoCarga.Empresa.Id, Compare.Equal, DBConst.Int32(distribuicaoCarga.Empresa.Id));
                                                      
            string selectQueryString = selectQuery.ToSQLString(em.DatabaseSqlBuilder());

            return Veltatec.Data.Utils.DataUtils.ExecuteScalar<decimal>(em, selectQueryString);
        }

        /// <summary>
        /// Return the sum of total vendas
        /// </summary>
        /// <param name="em"></param>
        /// <param name="distribuicaoCarga"></param>
        /// <returns></returns>
        public static decimal GetValorTotalVendas(IEntityManager em, DistribuicaoCargaVO distribuicaoCarga)
        {
            // Sums ValorTotalLiquido of the service records behind the load's sales; sales of
            // 100.00 and 50.50 give 150.50.
            AtendimentoVO atendimento = new AtendimentoVO();
            VendaVO venda = new VendaVO();
            DistribuicaoCargaItemVO distribuicaoCargaItem = new DistribuicaoCargaItemVO();
            // No Estado filter is applied, so cancelled sales are included in the total; subtract
            // through GetCountVendasCanceladas-style filtering if that matters.
            DBSelectQuery selectQuery = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimento.ValorTotalLiquido)))
                                                      .From(atendimento)
                                                      .InnerJoin(venda.TableAttribute.Name).On(DBField.Field(() => atendimento.Id, venda.TableAttribute.Name), Compare.Equal, DBField.Field(() => atendimento.Id, atendimento.TableAttribute.Name)).And(DBField.Field(() => atendimento.Empresa.Id, venda.TableAttribute.Name), Compare.Equal, DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name))
                                                      .InnerJoin(distribuicaoCargaItem.TableAttribute.Name).On(DBField.Field(() => venda.Id, distribuicaoCargaItem.TableAttribute.Name), Compare.Equal, DBField.Field(() => venda.Id, venda.TableAttribute.Name)).And(DBField.Field(() => venda.Empresa.Id, distribuicaoCargaItem.TableAttribute.Name), Compare.Equal, DBField.Field(() => venda.Empresa.Id, venda.TableAttribute.Name))
                                                      .WhereField(distribuicaoCargaItem.TableAttribute.Name, () => distribuicaoCargaItem.DistribuicaoCarga.Id, Compare.Equal, DBConst.Int32(distribuicaoCarga.Id))
                                                      .AndWhere(distribuicaoCargaItem.TableAttribute.Name, () => distribuicaoCargaItem.DistribuicaoCarga.Empresa.Id, Compare.Equal, DBConst.Int32(distribuicaoCarga.Empresa.Id));

            string selectQueryString = selectQuery.ToSQLString(em.DatabaseSqlBuilder());

            return Veltatec.Data.Utils.DataUtils.ExecuteScalar<decimal>(em, selectQueryString);
        }

        #endregion Métodos de Venda

        /// <summary>
        /// Retorna o relatório da Distribuição de Carga
        /// </summary>
        /// <returns></returns>
        public static RelatorioVO GetRelatorioDistribuicaoCarga()
        {
            // Reads the report from the in-memory Repository dictionary keyed by the enum value
            // cast to double; no database query is made here.
            RelatorioVO relatorio = Repository.RelatoriosById[(double)RelatorioEnum.DistribuicaoCarga];

            return relatorio;
        }

        /// <summary>
        /// Links a sale to a load as a new item and logs its creation; the sale must be non-null
        /// and not yet in this load, otherwise an exception is thrown before anything is saved.
        /// </summary>
        public static void InserirDistribuicaoCargaItem(IEntityManager em, VendaVO venda, DistribuicaoCargaVO distribuicaoCarga, UsuarioVO usuario)
        {
            if (venda == null)
                throw new Exception("Selecione uma Venda.");

            // The duplicate check only looks inside this load, so it does not stop the same sale
            // from being linked to another load.
            if (IsVendaJaInserida(em, distribuicaoCarga, venda))
                throw new Exception("Venda já inserida.");

            DistribuicaoCargaItemVO distribuicaoCargaItem = new DistribuicaoCargaItemVO();
            // The item takes the company of the load, not of the sale.
            distribuicaoCargaItem.Empresa = distribuicaoCarga.Empresa;
            distribuicaoCargaItem.DistribuicaoCarga = distribuicaoCarga;
            distribuicaoCargaItem.Venda = venda;
            // Date and time of day are stored in two separate fields, both taken from the current
            // clock.
            distribuicaoCargaItem.DataDistribuicao = DateTime.Now;
            distribuicaoCargaItem.HoraDistribuicao = DateTime.Now.TimeOfDay;
            distribuicaoCargaItem.UsuarioDistribuicao = usuario;

            // Saved before the log is written, because the log copies its fields from this item.
            em.Save(distribuicaoCargaItem);

            GerarDistribuicaoCargaItemLog(em, distribuicaoCargaItem, usuario, DistribuicaoCargaItemOperacaoEnum.CriadoNaEmpresaFilial);
        }

        /// <summary>
        /// Looks up the load item of a sale without an entity manager, loading only the item Id and
        /// the load's Estado; returns null when the sale is in no load, and the first row returned
        /// when there are several.
        /// </summary>
        public static DistribuicaoCargaItemVO GetDistribuicaoCargaItemEstado(VendaVO venda)
        {
            DistribuicaoCargaItemVO distribuicaoCargaItem = new DistribuicaoCargaItemVO();

            var result = EntityUtils.GetAll(distribuicaoCargaItem,
                               ExpressionList.New(() => distribuicaoCargaItem.Id, () => distribuicaoCargaItem.DistribuicaoCarga.Estado),
                               DetachedCriteria.New(() => distribuicaoCargaItem.Venda.Id == venda.Id,
                                                          () => distribuicaoCargaItem.Venda.Empresa.Id == venda.Empresa.Id));

            if (result.Count == 0)
                return null;

            return result.First();
        }

        /// <summary>
        /// Finds the load item of the sale that this sale's service record was reopened from, by
        /// matching the item's service record to IdAtendimentoReabertoOrigem within the same
        /// company.
        /// </summary>
        public static DistribuicaoCargaItemVO GetDistribuicaoCargaItem(IEntityManager em, VendaVO venda)
        {
            DistribuicaoCargaItemVO distribuicaoCargaItem = new DistribuicaoCargaItemVO();

            var result = em.GetAllList(distribuicaoCargaItem,
                   ExpressionList.New(() => distribuicaoCargaItem.Id, () => distribuicaoCargaItem.Empresa, () => distribuicaoCargaItem.Venda.Id,
                       () => distribuicaoCargaItem.DataDistribuicao, () => distribuicaoCargaItem.HoraDistribuicao, () => distribuicaoCargaItem.UsuarioDistribuicao.Id,
                       () => distribuicaoCargaItem.DistribuicaoCarga.Id, () => distribuicaoCargaItem.DistribuicaoCarga.Empresa.Id, () => distribuicaoCargaItem.DistribuicaoCarga.Estado),
                   DetachedCriteria.New(() => distribuicaoCargaItem.Venda.Atendimento.Id == venda.Atendimento.IdAtendimentoReabertoOrigem,
                                              () => distribuicaoCargaItem.Venda.Atendimento.Empresa.Id == venda.Atendimento.Empresa.Id));

            // More than one item for the origin sale is treated as an error rather than picking
            // one.
            if (result.Count > 1)
                throw new Exception("Existe mais de uma distribuição de carga para a mesma venda");

            if (result.Count == 0)
                return null;

            return result.First();
        }

        /// <summary>
        /// Moves a load item from the sale of the origin record to the reopened sale; it does
        /// nothing when the origin sale is in no load.
        /// </summary>
        public static void AjustarDistribuicaoCarga(IEntityManager em, VendaVO venda, UsuarioVO usuario)
        {
            DistribuicaoCargaItemVO distribuicaoCargaItem = GetDistribuicaoCargaItem(em, venda);

            if (distribuicaoCargaItem == null)
                return;

            // The old item is logged before it changes, so its original distribution date, time
            // and user are kept in the log.
            GerarDistribuicaoCargaItemLog(em, distribuicaoCargaItem, usuario, DistribuicaoCargaItemOperacaoEnum.AntigaReaberturaDaVenda);

            // Re-inserts into the same load, which also runs the duplicate check and writes a
            // creation log; if that throws, the old item is not deleted, though its log was
            // already passed to em.Save.
            InserirDistribuicaoCargaItem(em, venda, distribuicaoCargaItem.DistribuicaoCarga, usuario);

            // Deleted last, so the old item is still readable while the log and the new item are
            // built.
            em.Delete(distribuicaoCargaItem);
        }

        /// <summary>
        /// Writes a snapshot of a load item with the operation kind, the operating user and the
        /// current date and time; the item's own distribution date, time and user are copied
        /// unchanged.
        /// </summary>
        public static void GerarDistribuicaoCargaItemLog(IEntityManager em, DistribuicaoCargaItemVO distribuicaoCargaItem, UsuarioVO usuario, DistribuicaoCargaItemOperacaoEnum operacao)
        {
            DistribuicaoCargaItemLogVO distribuicaoCargaItemLog = new DistribuicaoCargaItemLogVO();
            distribuicaoCargaItemLog.Empresa = distribuicaoCargaItem.Empresa;
            distribuicaoCargaItemLog.DistribuicaoCarga = distribuicaoCargaItem.DistribuicaoCarga;
            distribuicaoCargaItemLog.Venda = distribuicaoCargaItem.Venda;
            distribuicaoCargaItemLog.DataDistribuicao = distribuicaoCargaItem.DataDistribuicao;
            distribuicaoCargaItemLog.HoraDistribuicao = distribuicaoCargaItem.HoraDistribuicao;
            distribuicaoCargaItemLog.UsuarioDistribuicao = distribuicaoCargaItem.UsuarioDistribuicao;
            // The operation timestamp is the moment of logging, separate from the copied
            // distribution timestamp, so both moments stay recorded.
            distribuicaoCargaItemLog.DataOperacao = DateTime.Now;
            distribuicaoCargaItemLog.HoraOperacao = DateTime.Now.TimeOfDay;
            distribuicaoCargaItemLog.UsuarioOperacao = usuario;
            distribuicaoCargaItemLog.Operacao = operacao;

            em.Save(distribuicaoCargaItemLog);
        }
    }
}
