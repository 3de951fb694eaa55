/*
 * Declares the contract for a database session object. It exposes the connection, transaction and
 * connection info it works with, and methods to open and close the connection and to begin,
 * commit, flush or roll back a transaction. It runs raw scripts, procedures and embedded
 * resources, and saves, deletes and queries entities passed as IManagedEntity instances. Query
 * overloads take any mix of expression lists or string access paths, DetachedCriteria, single or
 * arrayed OrderBy, skip and max, and return lists, arrays, hash sets, dictionaries or a
 * QueryCommand. Extending IDisposable lets callers hold a manager in a using block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;

using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.SqlCommand;
using System.Data.Common;
using Veltatec.Data.Framework.Cfg;

namespace Veltatec.Data.Framework.Manager
{
    public interface IEntityManager : IDisposable
    {
        /// <summary>
        /// Get-only here, so the Configuration a manager holds cannot be replaced through this
        /// interface; every IEntityManagerFactory overload takes one when creating the manager.
        /// </summary>
        Configuration Configuration { get; }

        /// <summary>
        /// Connection and Transaction are both settable, so a caller can hand in an existing
        /// DbConnection and DbTransaction; keep them paired, since an ADO.NET DbTransaction belongs
        /// to the connection that began it.
        /// </summary>
        DbConnection Connection { get; set; }

        DbTransaction Transaction { get; set; }

        /// <summary>
        /// Settable as well; IEntityManagerFactory also accepts a DbConnectionInfo when creating a
        /// manager.
        /// </summary>
        DbConnectionInfo ConnectionInfo { get; set; }

        /// <summary>
        /// Nullable, so it can be left without a value; several GetAll, GetAllList and Query
        /// overloads also take their own int max argument.
        /// </summary>
        int? MaxRows { get; set; }

        void OpenConnection();

        void CloseConnection();

        void BeginTransaction();

        /// <summary>
        /// The parameterless overload names no isolation level; this one takes a
        /// System.Data.IsolationLevel such as ReadCommitted or Serializable.
        /// </summary>
        void BeginTransaction(IsolationLevel isolationLevel);

        void CommitTransaction();

        void FlushTransaction();

        void RollbackTransaction();

        bool TestConnection();

        /// <summary>
        /// Dispose the returned DbDataReader when done, since an open ADO.NET reader keeps its
        /// connection busy until it is closed.
        /// </summary>
        DbDataReader GetDataReader(string script);

        DataTable GetDataTable(string script);

        /// <summary>
        /// dataSetName defaults to null, so callers may pass only the script.
        /// </summary>
        DataSet GetDataSet(string script, string dataSetName = null);

        DbDataAdapter GetAdapter(string script);

        /// <summary>
        /// Takes an adapter such as the one GetAdapter returns; an ADO.NET DbCommandBuilder derives
        /// insert, update and delete commands from that adapter's select command.
        /// </summary>
        DbCommandBuilder GetCommandBuilder(DbDataAdapter dataAdapter);

        int ExecuteStatement(string script);

        int ExecuteStatement(string script, IEnumerable<DbParameter> parameters);

        /// <summary>
        /// The three overloads step up from a bare script to a parameter list and then an explicit
        /// CommandType, so a call that needs CommandType.StoredProcedure with parameters goes
        /// through this one.
        /// </summary>
        int ExecuteStatement(string script, IEnumerable<DbParameter> parameters, CommandType commandType);

        int ExecuteProcedure(string name);

        int ExecuteProcedure(string name, IEnumerable<DbParameter> parameters);

        /// <summary>
        /// column defaults to null, so a parameter can be built without a mapped ColumnAttribute;
        /// the returned DbParameter can go into the parameters argument of ExecuteStatement or
        /// ExecuteProcedure.
        /// </summary>
        DbParameter CreateParameter(string parameterName, DbType parameterType, object parameterValue, ColumnAttribute column = null);

        /// <summary>
        /// Takes the Assembly that holds the resource and the resource's name, and returns an int
        /// like ExecuteStatement.
        /// </summary>
        int ExecuteResource(Assembly assembly, string resourceName);

        int Insert(IManagedEntity entity);

        int Update(IManagedEntity entity);

        /// <summary>
        /// Each expression is a parameterless lambda returning object, such as () =&gt;
        /// order.Total, and params lets callers list several inline.
        /// </summary>
        int Update(IManagedEntity entity, params Expression<Func<object>>[] expressions);

        int Save(IManagedEntity entity);

        /// <summary>
        /// Save(entity) with no further arguments binds to the single-argument overload, because C#
        /// prefers a candidate that needs no params expansion.
        /// </summary>
        int Save(IManagedEntity entity, params Expression<Func<object>>[] expressions);

        /// <summary>
        /// A List of expressions binds here, while an array binds to the params overload, since its
        /// exact array type is the better match.
        /// </summary>
        int Save(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressions);

        /// <summary>
        /// Access paths name members as strings instead of lambdas.
        /// </summary>
        int Save(IManagedEntity entity, params string[] accessPathArray);

        /// <summary>
        /// This overload needs an ICollection of expressions together with a DetachedCriteria.
        /// </summary>
        int Save(IManagedEntity entity, ICollection<Expression<Func<object>>> expressions, DetachedCriteria criteria);

        int Save(IManagedEntity entity, Operation operation);

        int Delete(IManagedEntity entity);

        int Delete(IManagedEntity entity, DetachedCriteria criteria);

        int DeleteAll(IManagedEntity entity);

        /// <summary>
        /// Takes the same entity and optional Operation as Save but returns a string rather than an
        /// int.
        /// </summary>
        string SaveText(IManagedEntity entity);

        string SaveText(IManagedEntity entity, Operation operation);

        /// <summary>
        /// The non-generic GetAll overloads return IList&lt;IManagedEntity&gt;, so callers cast
        /// each item; the GetAllList&lt;T&gt; and GetAllArray&lt;T&gt; overloads return the
        /// entity's own type instead.
        /// </summary>
        IList<IManagedEntity> GetAll(IManagedEntity entity);

        IList<IManagedEntity> GetAll(IManagedEntity entity, DetachedCriteria criteria);

        IList<IManagedEntity> GetAll(IManagedEntity entity, OrderBy orderBy);

        IList<IManagedEntity> GetAll(IManagedEntity entity, OrderBy orderBy, DetachedCriteria criteria);

        IList<IManagedEntity> GetAll(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed);

        IList<IManagedEntity> GetAll(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria);

        IList<IManagedEntity> GetAll(IManagedEntity entity, IEnumerable<string> accessPaths);

        IList<IManagedEntity> GetAll(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria);

        IList<IManagedEntity> GetAll(IManagedEntity entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed);

        IList<IManagedEntity> GetAll(IManagedEntity entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria);

        /// <summary>
        /// This is the only GetAll overload that also takes an int max.
        /// </summary>
        IList<IManagedEntity> GetAll(IManagedEntity entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, int max);

        //=======================================================================

        IList<T> GetAllList<T>(T entity) where T : IManagedEntity;

        /// <summary>
        /// T is inferred from the entity argument, so GetAllList(customer, criteria) with a
        /// Customer instance returns IList&lt;Customer&gt; without naming the type.
        /// </summary>
        IList<T> GetAllList<T>(T entity, DetachedCriteria criteria) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, DetachedCriteria criteria, int max) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, OrderBy orderBy) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, OrderBy orderBy, DetachedCriteria criteria) where T : IManagedEntity;

        /// <summary>
        /// Taking an OrderBy array allows several sort orders in one call.
        /// </summary>
        IList<T> GetAllList<T>(T entity, OrderBy[] orderBy, DetachedCriteria criteria) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, OrderBy[] orderBy, DetachedCriteria criteria, int max) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed, int max) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, int max) where T : IManagedEntity;

        /// <summary>
        /// skip comes before max, so passing 20 then 10 gives skip 20 and max 10.
        /// </summary>
        IList<T> GetAllList<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, int skip, int max) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, IEnumerable<string> accessPaths) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, IEnumerable<string> accessPaths, DetachedCriteria criteria) where T : IManagedEntity;

        /// <summary>
        /// Same skip and max order as the expression-based overload, with string access paths in
        /// place of lambdas.
        /// </summary>
        IList<T> GetAllList<T>(T entity, IEnumerable<string> accessPaths, DetachedCriteria criteria, int skip, int max) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, OrderBy[] orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, int max) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, int max) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, OrderBy[] orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity;

        IList<T> GetAllList<T>(T entity, OrderBy[] orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, int max) where T : IManagedEntity;

        /// <summary>
        /// The GetAllArray overloads mirror GetAllList but return T[].
        /// </summary>
        T[] GetAllArray<T>(T entity) where T : IManagedEntity;

        T[] GetAllArray<T>(T entity, DetachedCriteria criteria) where T : IManagedEntity;

        T[] GetAllArray<T>(T entity, OrderBy orderBy) where T : IManagedEntity;

        T[] GetAllArray<T>(T entity, OrderBy orderBy, DetachedCriteria criteria) where T : IManagedEntity;

        T[] GetAllArray<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed) where T : IManagedEntity;

        T[] GetAllArray<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity;

        T[] GetAllArray<T>(T entity, IEnumerable<string> accessPaths) where T : IManagedEntity;

        T[] GetAllArray<T>(T entity, IEnumerable<string> accessPaths, DetachedCriteria criteria) where T : IManagedEntity;

        T[] GetAllArray<T>(T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed) where T : IManagedEntity;

        T[] GetAllArray<T>(T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity;

        /// <summary>
        /// Set membership relies on Equals and GetHashCode of the entity types, which
        /// IManagedEntity does not declare, so which items count as duplicates depends on those
        /// types.
        /// </summary>
        HashSet<IManagedEntity> GetAllHash(IManagedEntity entity);

        HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, DetachedCriteria criteria);

        HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, OrderBy orderBy);

        HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, OrderBy orderBy, DetachedCriteria criteria);

        HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed);

        HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria);

        HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, IEnumerable<string> accessPaths);

        HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria);

        //=======================================================================

        Dictionary<string, T> GetAllDictionary<T>(T entity) where T : IManagedEntity;

        /// <summary>
        /// Results are keyed by string; the key type matches IManagedEntity's GetId and PrimaryKey,
        /// which are strings too.
        /// </summary>
        Dictionary<string, T> GetAllDictionary<T>(T entity, DetachedCriteria criteria) where T : IManagedEntity;

        Dictionary<string, T> GetAllDictionary<T>(T entity, OrderBy orderBy) where T : IManagedEntity;

        Dictionary<string, T> GetAllDictionary<T>(T entity, OrderBy orderBy, DetachedCriteria criteria) where T : IManagedEntity;

        Dictionary<string, T> GetAllDictionary<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed) where T : IManagedEntity;

        Dictionary<string, T> GetAllDictionary<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity;

        Dictionary<string, T> GetAllDictionary<T>(T entity, OrderBy[] orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity;

        Dictionary<string, T> GetAllDictionary<T>(T entity, IEnumerable<string> accessPaths) where T : IManagedEntity;

        Dictionary<string, T> GetAllDictionary<T>(T entity, IEnumerable<string> accessPaths, DetachedCriteria criteria) where T : IManagedEntity;

        //=======================================================================

        QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, OrderBy[] orderBy, int skip, int max);

        /// <summary>
        /// Each Query overload returns a QueryCommand, which Count and CountPaging accept.
        /// </summary>
        QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, OrderBy orderBy, int skip, int max);

        QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, int skip, int max);

        QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria);

        QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, OrderBy[] orderBy, int max);

        QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, int skip, int max);

        QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, int max);

        QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed);

        QueryCommand Query(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria);

        QueryCommand Query(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria, int skip, int max);

        QueryCommand Query(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria, OrderBy[] orderBy, int skip, int max);

        QueryCommand Query(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria, OrderBy orderBy, int skip, int max);

        QueryCommand Query(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria, OrderBy orderBy);

        /// <summary>
        /// The Query overloads shorten step by step down to the entity alone; the expression,
        /// access-path and criteria-only families differ in what else they take.
        /// </summary>
        QueryCommand Query(IManagedEntity entity, DetachedCriteria criteria, OrderBy[] orderBy, int skip, int max);

        QueryCommand Query(IManagedEntity entity, DetachedCriteria criteria, OrderBy[] orderBy);

        QueryCommand Query(IManagedEntity entity, DetachedCriteria criteria, OrderBy orderBy, int skip, int max);

        QueryCommand Query(IManagedEntity entity, DetachedCriteria criteria, int skip, int max);

        QueryCommand Query(IManagedEntity entity, DetachedCriteria criteria);

        QueryCommand Query(IManagedEntity entity, OrderBy orderBy, int skip, int max);

        QueryCommand Query(IManagedEntity entity, int skip, int max);

        QueryCommand Query(IManagedEntity entity, int max);

        QueryCommand Query(IManagedEntity entity);

        // =======================================================

        int Count(QueryCommand queryCommand);

        /// <summary>
        /// Takes the entity directly instead of a QueryCommand.
        /// </summary>
        int Count<T>(T entity) where T : IManagedEntity;

        int CountPaging(QueryCommand queryCommand);

        // =======================================================

        IList<IManagedEntity> Get(IManagedEntity entity, DetachedCriteria criteria, OrderBy orderBy, int skip, int max);

        /// <summary>
        /// Every Get overload requires an OrderBy, skip and max.
        /// </summary>
        IList<IManagedEntity> Get(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, OrderBy orderBy, int skip, int max);

        IList<IManagedEntity> Get(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, OrderBy orderBy, int skip, int max);

        IList<IManagedEntity> Get(IManagedEntity entity, IEnumerable<string> accessPaths, OrderBy orderBy, int skip, int max);

        IList<IManagedEntity> Get(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria, OrderBy orderBy, int skip, int max);

        IManagedEntity GetByPrimaryKey(IManagedEntity entity, DetachedCriteria criteria);

        /// <summary>
        /// The generic form returns T rather than IManagedEntity.
        /// </summary>
        T GetByPrimaryKey<T>(T entity, DetachedCriteria criteria) where T : IManagedEntity;

        string GetEntityRowMd5<T>(T entity, params Expression<Func<object>>[] expressions) where T : IManagedEntity;

        string GetEntityMd5<T>(T entity, params Expression<Func<object>>[] expressions) where T : IManagedEntity;

        string GetPersistedEntityMd5<T>(T entity) where T : IManagedEntity;

        /// <summary>
        /// The optional bool comes before the params array, so a positional call must pass the bool
        /// before any expression; otherwise use the named argument expressions.
        /// </summary>
        void SetEntityRowMd5<T>(T entity, bool useEntity = false, params Expression<Func<object>>[] expressions) where T : IManagedEntity;

        /// <summary>
        /// isForceDb defaults to true and, as with SetEntityRowMd5, sits before the params
        /// expressions, so positional callers pass it first.
        /// </summary>
        bool ValidateEntityMd5<T>(T entity, bool isForceDb = true, params Expression<Func<object>>[] expressions) where T : IManagedEntity;

        /// <summary>
        /// save defaults to true; GetTableVerify takes only the entity, and both return a string.
        /// </summary>
        string ExecuteTableVerify<T>(T entity, bool save = true) where T : IManagedEntity;

        string GetTableVerify<T>(T entity) where T : IManagedEntity;
    }
}
