/*
 * Computes a client's overdue open balance, loads or builds ClienteVW records, and answers two
 * yes-or-no questions about a client. Both GetSaldoDevedor overloads build one SELECT with the
 * Veltatec SqlBuilder fluent API over the receivable parcel and contract views. They render it
 * with the entity manager's SQL builder and read back a single decimal. The lookups hand a lambda
 * criterion to EntityUtils, some inside an IEntityManager whose lifetime stays with the caller.
 * The class keeps no state, so its methods can be called in any order.
 */
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.CRM;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using Veltatec.Data.SqlBuilder;

namespace PelnoDex.Business.Cadastros.Cliente
{
  public static class ClienteBusiness
  {
    /// <summary>
    /// Sums ValorCapitalTotal of parcels of type Duplicata, Boleto or Confissao that are past due
    /// and still Aberto, on contracts whose Cliente.Id equals cliente.Id. The query runs on its own
    /// entity manager, which the using block disposes, so it shares nothing with a caller's
    /// manager.
    /// </summary>
    public static decimal GetSaldoDevedor(ClienteVO cliente)
    {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager((System.Type) typeof (PelnoDexEntity), (DbConnectionInfo) null))
      {
        DocumentoContratoReceberVW documento = new DocumentoContratoReceberVW();
        DocumentoParcelaReceberVW documentoParcela = new DocumentoParcelaReceberVW();
        DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
        // The contract join matches both the contract Id and the Empresa Id, so a parcel only
        // counts against its own company's contract. All joins are inner joins, so a row with no
        // matching client or situation drops out. The client id is compared as a double made from
        // cliente.Id. The due date is compared with DateTime.Now from the application clock.
        DBSelectQuery dbSelectQuery = DBQuery.Select().Field((DBClause) DBFunction.Function(Function.IsNull, DBAggregate.Aggregate(AggregateFunction.Sum, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.ValorCapitalTotal), (string) null)), DBConst.Decimal(0M))).From((IManagedEntity) documentoParcela).InnerJoin(documento.TableAttribute.Name).On((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.DocumentoContratoReceber.Id), (IManagedEntity) documento), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.DocumentoContratoReceber.Id), (IManagedEntity) documentoParcela)).And((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.DocumentoContratoReceber.Empresa.Id), (IManagedEntity) documento), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.DocumentoContratoReceber.Empresa.Id), (IManagedEntity) documentoParcela)).InnerJoin(cliente.TableAttribute.Name, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) cliente.Id), (IManagedEntity) cliente), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documento.Cliente.Id), (IManagedEntity) documento)).InnerJoin(documentoSituacao.TableAttribute.Name, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.Situacao.Id), (IManagedEntity) documentoSituacao), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.Situacao.Id), (IManagedEntity) documentoParcela)).WhereField((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.DataVencimento), Compare.LessThan, (DBClause) DBConst.Date(System.DateTime.Now)).AndWhere((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.Tipo), Compare.In, (DBClause) DBValueGroup.All((DBClause) DBConst.Int32((object) DocumentoTipoEnum.Duplicata), (DBClause) DBConst.Int32((object) DocumentoTipoEnum.Boleto), (DBClause) DBConst.Int32((object) DocumentoTipoEnum.Confissao))).AndWhere((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.Situacao.Id), Compare.Equal, (DBClause) DBConst.Int32((object) DocumentoSituacaoEnum.Aberto)).AndWhere(cliente.TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => (object) documento.Cliente.Id), Compare.Equal, (DBClause) DBConst.Double(ConvertibleUtils.ToDouble((object) cliente.Id)));
        string sql = ((DBStatement) dbSelectQuery).ToSQLString(em.DatabaseSqlBuilder(), false);
        // The SUM is wrapped in ISNULL with 0, so a client with no matching parcels gets 0 back
        // instead of a database null.
        return DataUtils.ExecuteScalar<decimal>(em, sql);
      }
    }

    /// <summary>
    /// Grace-period variant. It drops the document-type filter and joins contracts on the contract
    /// Id alone. It also requires at least diasTolerancia days between the due date and today.
    /// </summary>
    public static decimal GetSaldoDevedor(ClienteVO cliente, int diasTolerancia)
    {
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager((System.Type) typeof (PelnoDexEntity), (DbConnectionInfo) null))
      {
        DocumentoContratoReceberVW documento = new DocumentoContratoReceberVW();
        DocumentoParcelaReceberVW documentoParcela = new DocumentoParcelaReceberVW();
        DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
        // Two date rules apply together. DataVencimento must be before DateTime.Now from the
        // application, and the day DATEDIFF from DataVencimento to the database's GETDATE must
        // reach diasTolerancia. With diasTolerancia 5, a parcel due 3 days ago gives 3 and is left
        // out, while one due 7 days ago gives 7 and is summed. With 0 or less, only the first rule
        // filters anything.
        DBSelectQuery dbSelectQuery = DBQuery.Select().Field((DBClause) DBFunction.Function(Function.IsNull, DBAggregate.Aggregate(AggregateFunction.Sum, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.ValorCapitalTotal), (string) null)), DBConst.Decimal(0M))).From((IManagedEntity) documentoParcela).InnerJoin(documento.TableAttribute.Name, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.DocumentoContratoReceber.Id), (IManagedEntity) documento), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.DocumentoContratoReceber.Id), (IManagedEntity) documentoParcela)).InnerJoin(cliente.TableAttribute.Name, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) cliente.Id), (IManagedEntity) cliente), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documento.Cliente.Id), (IManagedEntity) documento)).InnerJoin(((ManagedEntity) documentoSituacao).TableAttribute.Name, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.Situacao.Id), (IManagedEntity) documentoSituacao), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.Situacao.Id), (IManagedEntity) documentoParcela)).WhereField((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.DataVencimento), Compare.LessThan, (DBClause) DBConst.Date(System.DateTime.Now)).AndWhere((DBClause) DBFunction.DateDiff(DBConst.Day(), (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.DataVencimento), (string) null), (DBClause) DBFunction.GetDate()), Compare.GreaterOrEqual, (DBClause) DBConst.Int32((object) diasTolerancia)).AndWhere((System.Linq.Expressions.Expression<Func<object>>) (() => (object) documentoParcela.Situacao.Id), Compare.Equal, (DBClause) DBConst.Int32((object) DocumentoSituacaoEnum.Aberto)).AndWhere(cliente.TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => (object) documento.Cliente.Id), Compare.Equal, (DBClause) DBConst.Double(ConvertibleUtils.ToDouble((object) cliente.Id)));
        string sql = ((DBStatement) dbSelectQuery).ToSQLString(em.DatabaseSqlBuilder(), false);
        return DataUtils.ExecuteScalar<decimal>(em, sql);
      }
    }

    /// <summary>
    /// Finds the ClienteVW whose Pessoa.Id equals pessoa.Id, with no entity manager passed to
    /// EntityUtils.
    /// </summary>
    public static ClienteVW GetClienteByPessoa(PessoaVO pessoa)
    {
      ClienteVW clienteVW = new ClienteVW();
      return EntityUtils.GetEntityByCriteria<ClienteVW>(clienteVW, (System.Linq.Expressions.Expression<Func<bool>>) (() => clienteVW.Pessoa.Id == pessoa.Id));
    }

    /// <summary>
    /// Same lookup inside the caller's entity manager. expressions goes straight to EntityUtils and
    /// may be null.
    /// </summary>
    public static ClienteVW GetClienteByPessoa(IEntityManager em, PessoaVO pessoa, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
    {
      ClienteVW clienteVW = new ClienteVW();
      return EntityUtils.GetEntityByCriteria<ClienteVW>(em, clienteVW, expressions, DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>) (() => clienteVW.Pessoa.Id == pessoa.Id)));
    }

    /// <summary>
    /// Loads one client view by numeric id. The criterion is built with EntityUtils.GetCriteria,
    /// not DetachedCriteria.New as in the other lookups.
    /// </summary>
    public static ClienteVW GetCliente(double id, IEntityManager em, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
    {
      ClienteVW clienteVW = new ClienteVW();
      return EntityUtils.GetEntityByCriteria<ClienteVW>(em, clienteVW, expressions, EntityUtils.GetCriteria((System.Linq.Expressions.Expression<Func<bool>>) (() => clienteVW.Id == id)));
    }

    /// <summary>
    /// Re-reads the view for an existing ClienteVO by its Id, in the caller's entity manager.
    /// </summary>
    public static ClienteVW GetClienteVW(IEntityManager em, ClienteVO cliente, System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
    {
      ClienteVW clienteVW = new ClienteVW();
      return EntityUtils.GetEntityByCriteria<ClienteVW>(em, clienteVW, expressions, DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>) (() => clienteVW.Id == cliente.Id)));
    }

    /// <summary>
    /// Builds a view without any query. Only cliente's Id and Pessoa are carried over, and the view
    /// is flagged as loaded. Callers that need other fields should use an overload that reads from
    /// the database.
    /// </summary>
    public static ClienteVW GetClienteVW(ClienteVO cliente)
    {
      ClienteVW vw = new ClienteVW();
      ((Veltatec.Domain.Contracts.Contracts.Entity) vw).SetEntityId((object) cliente.Id);
      ((ManagedEntity) vw).MakeLoaded();
      ((ClienteVO) vw).Pessoa = cliente.Pessoa;
      return vw;
    }

    public static ClienteVW GetClienteVW(
      ClienteVO cliente,
      System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions)
    {
      // Opens its own entity manager and delegates to the overload that takes one. Creating the
      // manager sits outside the try, so a failure there still throws. Any exception from the
      // lookup itself is swallowed and null is returned, so callers must expect null.
      using (IEntityManager em = EntityManagerHelper.CreateEntityManager((System.Type) typeof (PelnoDexEntity), (DbConnectionInfo) null))
      {
        try
        {
          return ClienteBusiness.GetClienteVW(em, cliente, expressions);
        }
        catch
        {
          return (ClienteVW) null;
        }
      }
    }

    /// <summary>
    /// Counts ConvenioClienteVO rows whose Cliente.Id equals cliente.Id, selecting only that
    /// column. Any count above zero gives true, so duplicate links still give true.
    /// </summary>
    public static bool IsConvenio(ClienteVO cliente)
    {
      ConvenioClienteVO convenioCliente = new ConvenioClienteVO();
      return EntityUtils.Count<ConvenioClienteVO>(convenioCliente, ExpressionList.New((System.Linq.Expressions.Expression<Func<object>>) (() => (object) convenioCliente.Cliente.Id)), DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>) (() => convenioCliente.Cliente.Id == cliente.Id))) > 0;
    }

    public static bool IsClienteConsumidor(
      ClienteVO cliente,
      ClienteVO clienteConsumidor)
    {
      // A null cliente is never a match, whatever clienteConsumidor is.
      if ((object) cliente == null)
        return false;
      double? id1 = cliente.Id;
      double? id2 = clienteConsumidor?.Id;
      // Compares two nullable ids with lifted semantics: the result is true when both are present
      // and equal, or when both are absent. For example, 5 and 5 give true, and 5 against a null
      // clienteConsumidor gives false. A cliente without an Id against a null clienteConsumidor
      // gives true.
      return id1.GetValueOrDefault() == id2.GetValueOrDefault() & id1.HasValue == id2.HasValue;
    }
  }
}
