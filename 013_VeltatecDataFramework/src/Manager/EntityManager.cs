/*
 * Wraps one ADO.NET DbConnection and at most one current DbTransaction behind an entity-oriented
 * API. Raw SQL work goes to the static DataModule helpers, and entity SQL is built by
 * InsertCommand, UpdateCommand, DeleteCommand and QueryCommand, each given this manager. Writes
 * through Insert, Update, Save and Delete need BeginTransaction first. CommitTransaction or
 * RollbackTransaction then ends the transaction and closes the connection. Reads chain
 * QueryCommand.Of with optional Select, Where, OrderBy, Skip and Max, then build a list, array,
 * set or dictionary. MD5 helpers hash entity values or stored rows, compare them with an MD5
 * column, and keep per-table verification hashes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.Text;
using System.Linq.Expressions;
using System.Reflection;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Veltatec.Data.Framework.Manager
{
    /// <summary>
    /// Holds the state every method here reads. Configuration supplies mappings, dialect, MD5
    /// switch and isolation conversion. ConnectionInfo supplies the connection string and isolation
    /// text. OpenConnection, BeginTransaction and the commit and rollback methods manage the
    /// Connection and Transaction properties. Dispose closes and releases the connection.
    /// </summary>
    public class EntityManager : IEntityManager, IDisposable
    {
        /// <summary>
        /// Uses the given connection string but takes isolation text, provider factory and command
        /// timeout from the configuration properties database.isolation and
        /// database.command_timeout. ConnectionInfo is assigned before CreateConnection receives
        /// this manager, so it is already in place if that call reads it. The connection string is
        /// then set on the created connection explicitly.
        /// </summary>
        public EntityManager(Configuration configuration, string connectionString)
        {
            this.Configuration = configuration;
            this.ConnectionInfo = new DbConnectionInfo
            {
                DatabaseConnectionString = connectionString,
                DatabaseIsolation = configuration.GetProperty("database.isolation"),
                DbProviderFactory = configuration.DbProviderFactory,
                DatabaseCommandTimeout = configuration.GetProperty("database.command_timeout"),
            };
            this.Connection = this.Configuration.CreateConnection(this);
            this.Connection.ConnectionString = ConnectionInfo.DatabaseConnectionString;
        }


        /// <summary>
        /// With no connectionInfo, builds one from the configuration's own connection string plus
        /// the same isolation, provider and timeout properties as the other constructor; a supplied
        /// connectionInfo is used exactly as given. The same assign-then-create order follows, and
        /// the connection string set on the connection always comes from the chosen ConnectionInfo.
        /// </summary>
        public EntityManager(Configuration configuration, DbConnectionInfo connectionInfo = null)
        {
            this.Configuration = configuration;
            if (connectionInfo == null)
            {
                connectionInfo = new DbConnectionInfo
                {
                    DatabaseConnectionString = Configuration.GetConnectionString(),
                    DatabaseIsolation = configuration.GetProperty("database.isolation"),
                    DbProviderFactory = configuration.DbProviderFactory,
                    DatabaseCommandTimeout = configuration.GetProperty("database.command_timeout"),
                };
            }
            this.ConnectionInfo = connectionInfo;
            this.Connection = this.Configuration.CreateConnection(this);
            this.Connection.ConnectionString = ConnectionInfo.DatabaseConnectionString;
        }

        /// <summary>
        /// 全局参数
        /// </summary>
        public int? MaxRows { get; set; }


        /// <summary>
        /// 连接对象
        /// </summary>
        public DbConnection Connection { get; set; }

        /// <summary>
        /// 事务
        /// </summary>
        public DbTransaction Transaction { get; set; }

        public DbConnectionInfo ConnectionInfo { get; set; }

        /// <summary>
        /// 配置文件
        /// </summary>
        public Configuration Configuration { get; set; }

        /// <summary>
        /// 打开连接
        /// </summary>
        public void OpenConnection()
        {
            // Opens only from the Closed state. A null Connection, or one that is Open, Connecting
            // or Broken, is left as it is, so calling this before each operation does not reopen
            // an open connection.
            if (this.Connection?.State == ConnectionState.Closed)
            {
                this.Connection.Open();
            }
        }


        /// <summary>
        /// 关闭连接
        /// </summary>
        public void CloseConnection()
        {
            // Only an Open connection is closed. Any exception from Close is swallowed, so this
            // can run inside finally blocks and Dispose without replacing an exception already in
            // flight.
            try
            {
                if (this.Connection?.State == ConnectionState.Open)
                {
                    this.Connection.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 开始事务
        /// </summary>
        public void BeginTransaction()
        {
            // The isolation level comes from the DatabaseIsolation text in ConnectionInfo,
            // converted by Configuration.GetIsolationLevel. The connection has to be open before
            // DbConnection.BeginTransaction, hence OpenConnection first. Any earlier Transaction
            // reference is overwritten, not committed or rolled back.
            OpenConnection();
            this.Transaction = this.Connection.BeginTransaction(Configuration.GetIsolationLevel(this.ConnectionInfo.DatabaseIsolation));
        }

        /// <summary>
        /// 开始事务
        /// </summary>
        public void BeginTransaction(IsolationLevel isolationLevel)
        {
            // Same as the parameterless form, but with the caller's isolation level instead of the
            // configured one.
            OpenConnection();
            this.Transaction = this.Connection.BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        public void CommitTransaction()
        {
            // With no pending transaction nothing is committed, yet the finally block still closes
            // the connection. Transaction is cleared only after Commit returns. If Commit throws,
            // the reference stays set and the exception propagates after the connection is closed.
            try
            {
                if (this.Transaction != null)
                {
                    OpenConnection();
                    this.Transaction.Commit();
                    this.Transaction = null;
                }
            }
            finally
            {
                // Every commit path ends with the connection closed, so the next BeginTransaction
                // reopens it through OpenConnection.
                CloseConnection();
            }
        }

        /// <summary>
        /// 提交并开启新事务
        /// </summary>
        public void FlushTransaction()
        {
            // Commit closes the connection and BeginTransaction reopens it. The new transaction
            // therefore uses the configured isolation level even if the previous one was started
            // with an explicit level.
            this.CommitTransaction();
            BeginTransaction();
        }

        /// <summary>
        /// 事务回滚
        /// </summary>
        public void RollbackTransaction()
        {
            // Rollback runs only when a transaction is pending and the connection is not Closed.
            // In every case, the finally block then calls CloseConnection.
            try
            {
                if (this.Transaction != null)
                {
                    if (this.Connection?.State == System.Data.ConnectionState.Closed)
                    {
                        return;
                    }
                    this.Transaction.Rollback();
                    this.Transaction = null;
                }
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// 测试链接
        /// </summary>
        public bool TestConnection()
        {
            // Reports whether the connection can be opened; any exception from Open becomes false.
            // If the connection was already open, OpenConnection does nothing and CloseConnection
            // still closes it.
            try
            {
                this.OpenConnection();
                this.CloseConnection();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 数据模块 - 获取DbDataReader对象
        /// </summary>
        /// <param name="script">SQL语句</param>
        public DbDataReader GetDataReader(string script)
        {
            // The data-module methods from here on pass this manager to the matching static
            // DataModule method together with their own arguments, and return its result
            // unchanged.
            return DataModule.GetDataReader(this, script);
        }

        /// <summary>
        /// 数据模块 - 获取DbDataAdapter对象
        /// </summary>
        /// <param name="script">SQL语句</param>
        public DbDataAdapter GetAdapter(string script)
        {
            return DataModule.GetAdapter(this, script);
        }

        /// <summary>
        /// 数据模块 - 获取DbCommandBuilder对象
        /// </summary>
        /// <param name="dataAdapter">数据适配对象</param>
        public DbCommandBuilder GetCommandBuilder(DbDataAdapter dataAdapter)
        {
            return DataModule.GetCommandBuilder(this, dataAdapter);
        }

        /// <summary>
        /// 数据模块 - 获取DataSet对象
        /// </summary>
        /// <param name="script">SQL语句</param>
        /// <param name="dataSetName">数据集名称</param>
        public DataSet GetDataSet(string script, string dataSetName = null)
        {
            return DataModule.GetDataSet(this, script, dataSetName);
        }

        /// <summary>
        /// 数据模块 - 获取DataTable对象
        /// </summary>
        /// <param name="script">SQL语句</param>
        public DataTable GetDataTable(string script)
        {
            return DataModule.GetDataTable(this, script);
        }

        /// <summary>
        /// 数据模块 - 运行脚本
        /// </summary>
        /// <param name="script">SQL语句</param>
        public int ExecuteStatement(string script)
        {
            return DataModule.ExecuteStatement(this, script);
        }

        /// <summary>
        /// -  运行脚本
        /// </summary>
        public int ExecuteStatement(string script, IEnumerable<DbParameter> parameters)
        {
            return DataModule.ExecuteStatement(this, script, parameters);
        }

        /// <summary>
        /// -  运行脚本
        /// </summary>
        public int ExecuteStatement(string script, IEnumerable<DbParameter> parameters, CommandType commandType) {
            // Only this overload lets the caller choose the CommandType. It also passes a fixed
            // false as the final DataModule argument.
            return DataModule.ExecuteStatement(this, script, parameters, commandType, false);
        }

        /// <summary>
        /// 数据模块 - 执行存储过程
        /// </summary>
        /// <param name="name">存储过程名称</param>
        public int ExecuteProcedure(string name)
        {
            // A procedure without parameters is sent with a null parameter list.
            return DataModule.ExecuteProcedure(this, name, null);
        }

        /// <summary>
        /// 数据模块 - 执行存储过程
        /// </summary>
        /// <param name="name">存储过程名称</param>
        /// <param name="parameters">存储过程参数</param>
        public int ExecuteProcedure(string name, IEnumerable<DbParameter> parameters)
        {
            return DataModule.ExecuteProcedure(this, name, parameters);
        }

        /// <summary>
        /// 数据模块 - 创建参数
        /// </summary>
        /// <param name="parameterName">参数名称</param>
        /// <param name="parameterType">参数类型</param>
        /// <param name="parameterValue">参数值</param>
        /// <param name="column">字段属性</param>
        public DbParameter CreateParameter(string parameterName, DbType parameterType, object parameterValue, ColumnAttribute column = null)
        {
            // column is optional and forwarded as given, null when omitted.
            return DataModule.CreateParameter(this, parameterName, parameterType, parameterValue, column);
        }

        /// <summary>
        /// 数据模块 - 执行资源文件中语句
        /// </summary>
        /// <param name="assembly">Assembly对象</param>
        /// <param name="resourceName">资源名称</param>
        public int ExecuteResource(Assembly assembly, string resourceName)
        {
            return DataModule.ExecuteResource(this, assembly, resourceName);
        }

        /// <summary>
        /// Guard used by the write methods. It throws the exception returned by
        /// ExceptionHelper.ThrowException when Transaction is null: BeginTransaction was never
        /// called, or the last transaction was committed or rolled back successfully.
        /// </summary>
        public void CheckTransaction()
        {
            if (this.Transaction == null)
            {
                throw ExceptionHelper.ThrowException("There is no transaction started.");
            }
        }

        /// <summary>
        /// Each Insert and Update overload calls CheckTransaction first, so without a transaction
        /// no command is built or executed. The int returned is whatever the command's Execute
        /// reports.
        /// </summary>
        public int Insert(IManagedEntity entity)
        {
            this.CheckTransaction();
            var insertCommand = InsertCommand.Into(this, entity, true);
            return insertCommand.Execute();
        }

        public int Update(IManagedEntity entity)
        {
            this.CheckTransaction();
            var updateCommand = UpdateCommand.Update(this, entity, true);
            return updateCommand.Execute();
        }

        /// <summary>
        /// Same as the single-argument Update, except the member-access lambdas are handed to the
        /// command's Set before it runs.
        /// </summary>
        public int Update(IManagedEntity entity, params Expression<Func<object>>[] expressions)
        {
            this.CheckTransaction();
            var updateCommand = UpdateCommand.Update(this, entity, true).Set(expressions);
            return updateCommand.Execute();
        }

        /// <summary>
        /// 保存实体
        /// </summary>
        /// <param name="entity">托管实体</param>
        public int Save(IManagedEntity entity, ICollection<Expression<Func<object>>> expressions, DetachedCriteria criteria)
        {
            this.CheckTransaction();
            if (entity.IsLoaded == false)
            {
                var insertCommand = InsertCommand.Into(this, entity, true);
                if (expressions != null)
                {
                    insertCommand = insertCommand.Values(expressions.ToArray());
                }
                return insertCommand.Execute();
            }
            else
            {
                var updateCommand = UpdateCommand.Update(this, entity, true);
                if (expressions != null)
                {
                    updateCommand = updateCommand.Set(expressions.ToArray());
                }
                updateCommand.Where(criteria);
                return updateCommand.Execute();
            }
        }





        /// <summary>
        /// Here the caller picks the statement instead of IsLoaded: Operation.Insert inserts, and
        /// every other Operation value updates.
        /// </summary>
        public int Save(IManagedEntity entity, Operation operation)
        {
            this.CheckTransaction();
            if (operation.Equals(Operation.Insert))
            {
                var insertCommand = InsertCommand.Into(this, entity, true);
                return insertCommand.Execute();
            }
            else
            {
                var updateCommand = UpdateCommand.Update(this, entity, true);
                return updateCommand.Execute();
            }
        }

        /// <summary>
        /// Forwards an empty expression array. That call binds to the params overload, which passes
        /// it on as a sequence to the IEnumerable overload, so Values or Set receive an empty,
        /// non-null sequence on this path.
        /// </summary>
        public int Save(IManagedEntity entity)
        {
            return this.Save(entity, new Expression<Func<object>>[] { });
        }

        public int Save(IManagedEntity entity, params Expression<Func<object>>[] expressions)
        {
            return this.Save(entity, expressions.AsEnumerable());
        }

        /// <summary>
        /// Same IsLoaded choice as the criteria overload, but the expressions go straight to Values
        /// or Set with no null check, and no WHERE criteria is added here.
        /// </summary>
        public int Save(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressions)
        {
            this.CheckTransaction();
            if (entity.IsLoaded == false)
            {
                var insertCommand = InsertCommand.Into(this, entity, true).Values(expressions);
                return insertCommand.Execute();
            }
            else
            {
                var updateCommand = UpdateCommand.Update(this, entity, true).Set(expressions);
                return updateCommand.Execute();
            }
        }

        /// <summary>
        /// Variant taking member access paths as strings instead of lambdas, with the same IsLoaded
        /// choice between Values and Set.
        /// </summary>
        public int Save(IManagedEntity entity, params string[] accessPathArray)
        {
            this.CheckTransaction();
            if (entity.IsLoaded == false)
            {
                var insertCommand = InsertCommand.Into(this, entity, true).Values(accessPathArray);
                return insertCommand.Execute();
            }
            else
            {
                var updateCommand = UpdateCommand.Update(this, entity, true).Set(accessPathArray);
                return updateCommand.Execute();
            }
        }

        /// <summary>
        /// Builds the same insert-or-update command as Save, chosen by IsLoaded, but returns its
        /// ToSqlString text instead of executing it. Nothing runs, so no transaction is checked.
        /// </summary>
        public string SaveText(IManagedEntity entity)
        {
            if (entity.IsLoaded == false)
            {
                var insertCommand = InsertCommand.Into(this, entity, true);
                return insertCommand.ToSqlString();
            }
            else
            {
                var updateCommand = UpdateCommand.Update(this, entity, true);
                return updateCommand.ToSqlString();
            }
        }

        /// <summary>
        /// Text counterpart of Save(entity, Operation): Operation.Insert yields INSERT text, any
        /// other value UPDATE text.
        /// </summary>
        public string SaveText(IManagedEntity entity, Operation operation)
        {
            if (operation.Equals(Operation.Insert))
            {
                var insertCommand = InsertCommand.Into(this, entity, true);
                return insertCommand.ToSqlString();
            }
            else
            {
                var updateCommand = UpdateCommand.Update(this, entity, true);
                return updateCommand.ToSqlString();
            }
        }

        /// <summary>
        /// CheckTransaction runs before the null test, so a null entity still throws when no
        /// transaction is open. With a transaction, a null entity returns 0 without touching the
        /// database.
        /// </summary>
        public int Delete(IManagedEntity entity)
        {
            this.CheckTransaction();
            if (entity == null)
            {
                return 0;
            }
            var deleteCommand = DeleteCommand.Delete(this, entity);
            return deleteCommand.Execute();
        }

        /// <summary>
        /// Deletes rows matching an explicit criteria, added through Where on the command built for
        /// the entity.
        /// </summary>
        public int Delete(IManagedEntity entity, DetachedCriteria criteria)
        {
            this.CheckTransaction();
            var deleteCommand = DeleteCommand.Delete(this, entity).Where(criteria);
            return deleteCommand.Execute();
        }

        /// <summary>
        /// Passes a null criteria to Where explicitly, whereas Delete(entity) does not call Where
        /// at all. DeleteCommand decides what SQL a null criteria produces.
        /// </summary>
        public int DeleteAll(IManagedEntity entity)
        {
            this.CheckTransaction();
            var deleteCommand = DeleteCommand.Delete(this, entity).Where(null);
            return deleteCommand.Execute();
        }

        /// <summary>
        /// Every read overload from here starts with QueryCommand.Of(this, entity), chains only the
        /// clauses its parameters name, and then materializes. None calls CheckTransaction.
        /// Wherever both appear, Skip comes before Max, and both follow Where and OrderBy.
        /// </summary>
        public IList<IManagedEntity> GetAll(IManagedEntity entity)
        {
            return QueryCommand.Of(this, entity).ToList();
        }

        public IList<IManagedEntity> GetAll(IManagedEntity entity, DetachedCriteria criteria)
        {
            return QueryCommand.Of(this, entity).Where(criteria).ToList();
        }

        public IList<IManagedEntity> GetAll(IManagedEntity entity, OrderBy orderBy)
        {
            return QueryCommand.Of(this, entity).OrderBy(orderBy).ToList();
        }

        public IList<IManagedEntity> GetAll(IManagedEntity entity, OrderBy orderBy, DetachedCriteria criteria)
        {
            return QueryCommand.Of(this, entity).Where(criteria).OrderBy(orderBy).ToList();
        }

        /// <summary>
        /// expressionsUsed lambdas, for example () =&gt; entity.Name, are handed to Select. The
        /// string overloads pass access paths to Select instead.
        /// </summary>
        public IList<IManagedEntity> GetAll(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).ToList();
        }

        public IList<IManagedEntity> GetAll(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).ToList();
        }

        public IList<IManagedEntity> GetAll(IManagedEntity entity, IEnumerable<string> accessPaths)
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).ToList();
        }

        public IList<IManagedEntity> GetAll(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria)
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).Where(criteria).ToList();
        }

        public IList<IManagedEntity> GetAll(IManagedEntity entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).OrderBy(orderBy).ToList();
        }

        public IList<IManagedEntity> GetAll(IManagedEntity entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).OrderBy(orderBy).ToList();
        }

        public IList<IManagedEntity> GetAll(IManagedEntity entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, int max)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).OrderBy(orderBy).Max(max).ToList();
        }

        /// <summary>
        /// Generic forms return T directly through ToList&lt;T&gt;, ToArray&lt;T&gt; or
        /// ToDictionary&lt;T&gt;, so callers need no cast from IManagedEntity. The entity argument
        /// both roots the query and fixes T.
        /// </summary>
        public IList<T> GetAllList<T>(T entity) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Where(criteria).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, DetachedCriteria criteria, int max) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Where(criteria).Max(max).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, OrderBy orderBy) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).OrderBy(orderBy).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, OrderBy orderBy, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Where(criteria).OrderBy(orderBy).ToList<T>();
        }

        /// <summary>
        /// Array forms of OrderBy pass several orderings at once; the single-OrderBy overloads pass
        /// one.
        /// </summary>
        public IList<T> GetAllList<T>(T entity, OrderBy[] orderBy, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Where(criteria).OrderBy(orderBy).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, OrderBy[] orderBy, DetachedCriteria criteria, int max) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Where(criteria).OrderBy(orderBy).Max(max).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed, int max) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Max(max).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed,
            DetachedCriteria criteria, int max) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).Max(max).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed,
            DetachedCriteria criteria, int skip, int max) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).Skip(skip).Max(max).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, IEnumerable<string> accessPaths) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, IEnumerable<string> accessPaths, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).Where(criteria).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, IEnumerable<string> accessPaths, DetachedCriteria criteria, int skip, int max) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).Where(criteria).Skip(skip).Max(max).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).OrderBy(orderBy).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, OrderBy[] orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, int max) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).OrderBy(orderBy).Max(max).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).OrderBy(orderBy).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, int max) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).OrderBy(orderBy).Max(max).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, OrderBy[] orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).OrderBy(orderBy).ToList<T>();
        }

        public IList<T> GetAllList<T>(T entity, OrderBy[] orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, int max) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).OrderBy(orderBy).Max(max).ToList<T>();
        }

        public T[] GetAllArray<T>(T entity) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).ToArray<T>();
        }

        public T[] GetAllArray<T>(T entity, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Where(criteria).ToArray<T>();
        }

        public T[] GetAllArray<T>(T entity, OrderBy orderBy) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).OrderBy(orderBy).ToArray<T>();
        }

        public T[] GetAllArray<T>(T entity, OrderBy orderBy, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Where(criteria).OrderBy(orderBy).ToArray<T>();
        }

        public T[] GetAllArray<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).ToArray<T>();
        }

        public T[] GetAllArray<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).ToArray<T>();
        }

        public T[] GetAllArray<T>(T entity, IEnumerable<string> accessPaths) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).ToArray<T>();
        }

        public T[] GetAllArray<T>(T entity, IEnumerable<string> accessPaths, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).Where(criteria).ToArray<T>();
        }

        public T[] GetAllArray<T>(T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).OrderBy(orderBy).ToArray<T>();
        }

        public T[] GetAllArray<T>(T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).OrderBy(orderBy).ToArray<T>();
        }

        /// <summary>
        /// Set-returning reads, built with the same clause chains as GetAll but ending in
        /// QueryCommand.ToHashSet.
        /// </summary>
        public HashSet<IManagedEntity> GetAllHash(IManagedEntity entity)
        {
            return QueryCommand.Of(this, entity).ToHashSet();
        }

        public HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, DetachedCriteria criteria)
        {
            return QueryCommand.Of(this, entity).Where(criteria).ToHashSet();
        }

        public HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, OrderBy orderBy)
        {
            return QueryCommand.Of(this, entity).OrderBy(orderBy).ToHashSet();
        }

        public HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, OrderBy orderBy, DetachedCriteria criteria)
        {
            return QueryCommand.Of(this, entity).Where(criteria).OrderBy(orderBy).ToHashSet();
        }

        public HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).ToHashSet();
        }

        public HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).ToHashSet();
        }

        public HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, IEnumerable<string> accessPaths)
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).ToHashSet();
        }

        public HashSet<IManagedEntity> GetAllHash(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria)
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).Where(criteria).ToHashSet();
        }

        /// <summary>
        /// Dictionary-returning reads keyed by string. QueryCommand.ToDictionary&lt;T&gt; chooses
        /// the key.
        /// </summary>
        public Dictionary<string, T> GetAllDictionary<T>(T entity) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).ToDictionary<T>();
        }

        public Dictionary<string, T> GetAllDictionary<T>(T entity, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Where(criteria).ToDictionary<T>();
        }

        public Dictionary<string, T> GetAllDictionary<T>(T entity, OrderBy orderBy) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).OrderBy(orderBy).ToDictionary<T>();
        }

        public Dictionary<string, T> GetAllDictionary<T>(T entity, OrderBy orderBy, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Where(criteria).OrderBy(orderBy).ToDictionary<T>();
        }

        public Dictionary<string, T> GetAllDictionary<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).ToDictionary<T>();
        }

        public Dictionary<string, T> GetAllDictionary<T>(T entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).ToDictionary<T>();
        }

        public Dictionary<string, T> GetAllDictionary<T>(T entity, OrderBy[] orderBy, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).OrderBy(orderBy).Where(criteria).ToDictionary<T>();
        }

        public Dictionary<string, T> GetAllDictionary<T>(T entity, IEnumerable<string> accessPaths) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).ToDictionary<T>();
        }

        public Dictionary<string, T> GetAllDictionary<T>(T entity, IEnumerable<string> accessPaths, DetachedCriteria criteria) where T : IManagedEntity
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).Where(criteria).ToDictionary<T>();
        }

        /// <summary>
        /// Query overloads return the configured QueryCommand without running it. Callers can chain
        /// further clauses, materialize it themselves, or pass it to Count or CountPaging.
        /// </summary>
        public QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, OrderBy[] orderBy, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).OrderBy(orderBy).Skip(skip).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, OrderBy orderBy, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).OrderBy(orderBy).Skip(skip).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).Skip(skip).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, OrderBy[] orderBy, int max)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).OrderBy(orderBy).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Skip(skip).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, int max)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria)
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).Where(criteria);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).Where(criteria).Skip(skip).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<string> accessPaths)
        {
            return QueryCommand.Of(this, entity).Select(accessPaths);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria, OrderBy[] orderBy, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).Where(criteria).OrderBy(orderBy).Skip(skip).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria, OrderBy orderBy, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).Where(criteria).OrderBy(orderBy).Skip(skip).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria, OrderBy orderBy)
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).Where(criteria).OrderBy(orderBy);
        }

        public QueryCommand Query(IManagedEntity entity, DetachedCriteria criteria, OrderBy[] orderBy, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Where(criteria).OrderBy(orderBy).Skip(skip).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, DetachedCriteria criteria, OrderBy[] orderBy)
        {
            return QueryCommand.Of(this, entity).Where(criteria).OrderBy(orderBy);
        }

        public QueryCommand Query(IManagedEntity entity, DetachedCriteria criteria, OrderBy orderBy, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Where(criteria).OrderBy(orderBy).Skip(skip).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, DetachedCriteria criteria, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Where(criteria).Skip(skip).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, DetachedCriteria criteria)
        {
            return QueryCommand.Of(this, entity).Where(criteria);
        }

        public QueryCommand Query(IManagedEntity entity, OrderBy orderBy, int skip, int max)
        {
            return QueryCommand.Of(this, entity).OrderBy(orderBy).Skip(skip).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Skip(skip).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity, int max)
        {
            return QueryCommand.Of(this, entity).Max(max);
        }

        public QueryCommand Query(IManagedEntity entity)
        {
            return QueryCommand.Of(this, entity);
        }

        /// <summary>
        /// Runs the command's ToCountSqlString as a scalar query. Convert.ToInt32 accepts whatever
        /// numeric type the provider returns, such as long or decimal, and throws OverflowException
        /// above int.MaxValue.
        /// </summary>
        public int Count(QueryCommand queryCommand)
        {
            return Convert.ToInt32(DataModule.ExecuteScalar(this, queryCommand.ToCountSqlString()));
        }

        /// <summary>
        /// Counts through a query that selects only the access paths of the entity's key
        /// properties, taken from Configuration.GetKeyProperties. No Where clause is added.
        /// </summary>
        public int Count<T>(T entity) where T : IManagedEntity
        {
            var accessPaths = Configuration.GetKeyProperties(entity).Select(x => x.Value.MemberAccessPath);
            return Convert.ToInt32(DataModule.ExecuteScalar(this, Query(entity, accessPaths).ToCountSqlString()));
        }

        /// <summary>
        /// Unlike Count, the scalar SQL comes from the configured dialect's CountPagingCommand for
        /// the given command, not from the command's own ToCountSqlString.
        /// </summary>
        public int CountPaging(QueryCommand queryCommand)
        {
            return Convert.ToInt32(DataModule.ExecuteScalar(this, Configuration.Dialect.CountPagingCommand(queryCommand)));
        }

        /// <summary>
        /// Get overloads are paged reads: each ends with Skip(skip).Max(max) and returns a list of
        /// IManagedEntity.
        /// </summary>
        public IList<IManagedEntity> Get(IManagedEntity entity, DetachedCriteria criteria, OrderBy orderBy, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Where(criteria).OrderBy(orderBy).Skip(skip).Max(max).ToList();
        }

        public IList<IManagedEntity> Get(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, OrderBy orderBy, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).OrderBy(orderBy).Skip(skip).Max(max).ToList();
        }

        public IList<IManagedEntity> Get(IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria, OrderBy orderBy, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Select(expressionsUsed).Where(criteria).OrderBy(orderBy).Skip(skip).Max(max).ToList();
        }


        public IList<IManagedEntity> Get(IManagedEntity entity, IEnumerable<string> accessPaths, OrderBy orderBy, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).OrderBy(orderBy).Skip(skip).Max(max).ToList();
        }

        public IList<IManagedEntity> Get(IManagedEntity entity, IEnumerable<string> accessPaths, DetachedCriteria criteria, OrderBy orderBy, int skip, int max)
        {
            return QueryCommand.Of(this, entity).Select(accessPaths).Where(criteria).OrderBy(orderBy).Skip(skip).Max(max).ToList();
        }

        /// <summary>
        /// Looks rows up through GetAll with the given criteria. Exactly one match is returned. Two
        /// or more throw DuplicatedKeysException. None throws NoEntityFoundException with the
        /// entity's runtime type.
        /// </summary>
        public IManagedEntity GetByPrimaryKey(IManagedEntity entity, DetachedCriteria criteria)
        {
            var list = this.GetAll(entity, criteria);
            if (list.Count == 1)
            {
                return list[0];
            }
            else if (list.Count > 1)
            {
                throw new DuplicatedKeysException(entity);
            }
            else
            {
                throw new NoEntityFoundException(entity.GetType());
            }
        }

        public T GetByPrimaryKey<T>(T entity, DetachedCriteria criteria) where T : IManagedEntity
        {
            // Casts through IManagedEntity to reuse the non-generic lookup. The row returned must
            // be a T, or the cast throws InvalidCastException.
            return (T)GetByPrimaryKey((IManagedEntity)entity, criteria);
        }

        /// <summary>
        /// Hashes the row as stored: it selects the chosen columns of the entity's row by primary
        /// key and MD5-hashes their values joined together. Returns null when MD5 support is off,
        /// the entity is null, or no row matches.
        /// </summary>
        public string GetEntityRowMd5<T>(T entity, params Expression<Func<object>>[] expressions) where T : IManagedEntity
        {
            if (!Configuration.IsApplyMd5)
            {
                return null;
            }
            if (entity == null)
            {
                return null;
            }
            var persistedTableName = entity.TableAttribute.Name;
            // The key criteria is built from entity.PrimaryKey, linked to this manager and given
            // the table name before its SQL text is produced for the WHERE clause below.
            var criteria = ManagedEntityUtils.GetEntityKeysCriteria(entity, entity.PrimaryKey);
            criteria.SetEntityManager(this);
            criteria.SetPrintTableName(true, persistedTableName);

            #region 处理返回的实体字段
            StringBuilder stringBuilder = new StringBuilder();
            // Columns come from the given expressions, or from every mapped field when none are
            // given. Names are uppercased first, so MD5 and IDENTITY are skipped whatever their
            // letter case.
            foreach (var expression in expressions)
            {
                var fullPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
                var fieldName = ManagedEntityUtils.GetColumnAttribute(fullPath).ColumnName.ToUpper();
                if (fieldName == "MD5"
                    || fieldName == "Identity".ToUpper())
                {
                    continue;
                }
                stringBuilder.Append("," + fieldName);
            }
            if (expressions.Length == 0)
            {
                var fieldDictionary = Configuration.GetFields(entity.GetType());
                foreach (var item in fieldDictionary)
                {
                    var fieldName = item.Value.ColumnName.ToUpper();
                    if (fieldName == "MD5"
                     || fieldName == "Identity".ToUpper())
                    {
                        continue;
                    }
                    stringBuilder.Append("," + fieldName);
                }
            }
            // Each name was appended with a leading comma, so only the first comma is dropped.
            // Example: fields Id, Name and Md5 build ",ID,NAME", which becomes "ID,NAME".
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Remove(0, 1);
            }
            #endregion
            // Placeholders are filled out of order: {0} is the table, {1} the key criteria and {2}
            // the column list, giving SELECT ID,NAME FROM table WHERE plus the key condition.
            var script = string.Format("SELECT {2} FROM {0} WHERE {1}", persistedTableName, criteria.ToSqlString(), stringBuilder);
            DataTable dataTable = GetDataTable(script);
            // No stored row means no hash: null is returned rather than the hash of an empty
            // string.
            if (dataTable.Rows.Count == 0)
            {
                return null;
            }
            // Only the first row is hashed. Values are appended in result-column order with no
            // separator, skipping MD5 and IDENTITY by result column name as well. DBNull appends
            // as an empty string, since its ToString is empty.
            var dataRow = dataTable.Rows[0];
            StringBuilder sb = new StringBuilder();
            foreach (DataColumn col in dataTable.Columns)
            {
                var fieldName = col.ColumnName.ToUpper();
                if (fieldName == "MD5"
                   || fieldName == "Identity".ToUpper())
                {
                    continue;
                }
                sb.Append(dataRow[col.ColumnName]);
            }

            return Md5Utils.EncryptMd5(sb.ToString());
        }


        /// <summary>
        /// Hashes the in-memory entity instead of the database row, reading each chosen field's
        /// value through its access path. With no expressions every mapped field of the entity's
        /// type is used, otherwise only the expressions' columns.
        /// </summary>
        public string GetEntityMd5<T>(T entity, params Expression<Func<object>>[] expressions) where T : IManagedEntity
        {
            if (!Configuration.IsApplyMd5)
            {
                return null;
            }

            if (entity == null)
            {
                return null;
            }
            StringBuilder stringBuilder = new StringBuilder();
            FieldDictionary fieldDictionary = new FieldDictionary();
            if (expressions.Length != 0)
            {
                foreach (var expression in expressions)
                {
                    var column = ManagedEntityUtils.GetColumnAttribute(expression);
                    // Each column registers its field into the local fieldDictionary through
                    // GetField, with the entity's type name as the last argument. That dictionary
                    // is what the loop below walks.
                    column.GetField(fieldDictionary, null, null, entity.GetType().Name);
                }
            }
            else
            {
                fieldDictionary = Configuration.GetFields(entity.GetType());
            }

            foreach (var item in fieldDictionary)
            {
                var fieldName = item.Value.ColumnName.ToUpper();
                if (fieldName == "MD5"
                    || fieldName == "Identity".ToUpper())
                {
                    continue;
                }
                var value = ManagedEntityUtils.GetPropertyValue(entity, item.Value.AccessPath);
                // Booleans are appended through Convert.ToInt16, so true contributes "1" and false
                // "0" rather than "True" or "False". Other values use their default string form,
                // and a null value appends nothing.
                if (value is bool)
                {
                    stringBuilder.Append(Convert.ToInt16(value));
                }
                else
                    stringBuilder.Append(value);
            }
            return Md5Utils.EncryptMd5(stringBuilder.ToString());


        }

        /// <summary>
        /// Reads the MD5 value stored for the entity's row, selected by primary key. Returns null
        /// when MD5 support is off, the entity is null, the mapping has no column keyed "MD5", no
        /// row matches, or the stored value is DBNull.
        /// </summary>
        public string GetPersistedEntityMd5<T>(T entity) where T : IManagedEntity
        {
            if (!Configuration.IsApplyMd5)
            {
                return null;
            }
            if (entity == null)
            {
                return null;
            }
            // The mapping is found by the entity's runtime type; its ColumnNameToColumn map
            // decides whether an MD5 column exists.
            IMapping mapping = Configuration.Mappings[entity.GetType()];
            if (Configuration.IsApplyMd5)
            {
                if (mapping.ColumnNameToColumn.ContainsKey("MD5"))
                {
                    var persistedTableName = entity.TableAttribute.Name;
                    var criteria = ManagedEntityUtils.GetEntityKeysCriteria(entity, entity.PrimaryKey);
                    criteria.SetEntityManager(this);
                    criteria.SetPrintTableName(true, persistedTableName);
                    var script = string.Format("SELECT {0} FROM {1} WHERE {2}", "MD5", persistedTableName, criteria.ToSqlString());
                    DataTable dataTable = GetDataTable(script);
                    if (dataTable.Rows.Count == 0)
                    {
                        return null;
                    }
                    var dataRow = dataTable.Rows[0];
                    // A non-null stored value is cast straight to string, so the provider has to
                    // return the MD5 column as a string.
                    return dataRow[0] is System.DBNull ? null :  (string)dataRow[0];
                }
            }
            return null;
        }



        /// <summary>
        /// Computes a hash and writes it into the row's MD5 column. useEntity true hashes the
        /// in-memory values through GetEntityMd5; false re-reads the stored row through
        /// GetEntityRowMd5. Both take the same optional expressions. The write is a plain
        /// ExecuteStatement with no CheckTransaction call.
        /// </summary>
        public void SetEntityRowMd5<T>(T entity, bool useEntity = false, params Expression<Func<object>>[] expressions) where T : IManagedEntity
        {
            if (!Configuration.IsApplyMd5)
            {
                return;
            }
            var md5 = useEntity ? GetEntityMd5(entity, expressions) : this.GetEntityRowMd5(entity, expressions);
            var persistedTableName = entity.TableAttribute.Name;
            var criteria = ManagedEntityUtils.GetEntityKeysCriteria(entity, entity.PrimaryKey);
            criteria.SetEntityManager(this);
            criteria.SetPrintTableName(true, persistedTableName);
            // The hash is placed between single quotes in the SET clause. The WHERE clause is the
            // same table-qualified key criteria the read methods use.
            var script = string.Format("UPDATE {0} SET {1} = '{2}' WHERE {3}", entity.TableAttribute.Name, "MD5", md5, criteria.ToSqlString());
            this.ExecuteStatement(script);
        }

        /// <summary>
        /// Returns true when MD5 support is off. Returns false for a null entity or an entity with
        /// no MD5 column. Otherwise a freshly obtained hash is compared with the stored MD5 by
        /// ordinary string equality.
        /// </summary>
        public bool ValidateEntityMd5<T>(T entity, bool isForceDb = true, params Expression<Func<object>>[] expressions) where T : IManagedEntity
        {
            if (!Configuration.IsApplyMd5)
            {
                return true;
            }
            if (entity == null)
            {
                return false;
            }
            // Looks the MD5 column up on the entity; the access path read below is derived from
            // this column.
            var column = ManagedEntityUtils.GetColumnAttribute("MD5", entity);
            if (column == null)
            {
                return false;
            }

            string newMd5 = null;
            // isForceDb true recomputes from the stored row, limited to the expressions if any are
            // given. false takes the MD5 value held on the entity itself and, only when that is
            // null or empty, computes one from all of the entity's mapped fields, without the
            // expressions.
            if (isForceDb)
            {
                newMd5 = GetEntityRowMd5(entity, expressions);
            }
            else
            {
                var md5Path = ManagedEntityUtils.GetDirectAccessPath(entity, column);
                newMd5 = (string)ManagedEntityUtils.GetPropertyValue(entity, md5Path);
                if (string.IsNullOrEmpty(newMd5))
                {
                    newMd5 = GetEntityMd5(entity);
                }
            }
            var oldMd5 = this.GetPersistedEntityMd5(entity);
            var result = (newMd5 == oldMd5);
            return result;
        }

        /// <summary>
        /// Builds a table-level checksum: the MD5 of the row count and the dialect's field-sum
        /// value, kept in a SysTableVerifyVO named after the entity's table. Returns null when MD5
        /// support is off or the entity's type has no mapping.
        /// </summary>
        public string ExecuteTableVerify<T>(T entity, bool save = true) where T : IManagedEntity
        {
            if (!Configuration.IsApplyMd5)
            {
                return null;
            }
            if (!Configuration.Mappings.ContainsKey(entity.GetType()))
            {
                return null;
            }
            var verify = new SysTableVerifyVO(entity.Configuration);
            verify.TableName = entity.TableAttribute.Name;
            // The count query is rooted at the given entity. The lambdas naming verify's TableName
            // and MD5Hash are what it passes to Select.
            var queryCommand = Query(entity, (IEnumerable<Expression<Func<object>>>)ExpressionList.New(new Expression<Func<object>>[] {
                () => verify.TableName,
                () => verify.MD5Hash }));

            var count = this.Count(queryCommand);
            var script = entity.Configuration.Dialect.GetFieldSumScript(verify.TableName);
            // The unboxing cast needs the field-sum script to return a boxed decimal. Another
            // numeric type or DBNull throws InvalidCastException, and a null result throws
            // NullReferenceException.
            decimal result = (decimal)DataModule.ExecuteScalar(this, script);
            // Both numbers are zero-padded to ten digits and joined before hashing. Example: count
            // 42 and sum 1234 give "0000000042" + "0000001234". Longer values are written in full,
            // and the format rounds a fractional sum to a whole number.
            verify.MD5Hash = Md5Utils.EncryptMd5(string.Format("{0:0000000000}", count) + string.Format("{0:0000000000}", result));
            // Insert is tried first, and any exception from it falls back to Update. Both call
            // CheckTransaction, so saving needs an open transaction; without one, Update's
            // exception escapes.
            if (save)
            {
                try
                {
                    this.Insert(verify);
                }
                catch
                {
                    this.Update(verify);
                }
            }
            return verify.MD5Hash;
        }


        /// <summary>
        /// Returns the stored verification hash for the entity's table, found in SysTableVerifyVO
        /// by table name with only TableName and MD5Hash selected. When none is stored, it computes
        /// one through ExecuteTableVerify with save left true, so that path needs an open
        /// transaction.
        /// </summary>
        public string GetTableVerify<T>(T entity) where T : IManagedEntity
        {
            if (!Configuration.IsApplyMd5)
            {
                return null;
            }

            SysTableVerifyVO verify = new SysTableVerifyVO(entity.Configuration);
            // Only the first matching verify row is used. FirstOrDefault yields null when the
            // table has none stored, which sends control to ExecuteTableVerify.
            verify = this.GetAllArray(verify,
                (IEnumerable<Expression<Func<object>>>)ExpressionList.New(new Expression<Func<object>>[] { () => verify.TableName, () => verify.MD5Hash }),
                ManagedEntityUtils.GetCriteria(() => verify.TableName == entity.TableAttribute.Name)).FirstOrDefault();
            if (verify == null)
            {
                string md5 = this.ExecuteTableVerify(entity);
                return md5;
            }
            return verify.MD5Hash;


        }

        /// <summary>
        /// Closes and then disposes the connection. Any exception from either step is swallowed, so
        /// Dispose does not throw from here.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.CloseConnection();
                this.Connection?.Dispose();
            }
            catch
            {
            }
        }

    }
}
