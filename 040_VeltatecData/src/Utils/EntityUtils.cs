/*
 * Static helpers that run lookups, writes, validation and aggregate SQL for mapped entities
 * through an entity manager. Most helpers open a short-lived manager chosen from the entity or its
 * type, hand the work to it and dispose it when the using block ends; write helpers wrap the call
 * in begin and commit, and roll back then rethrow on failure. Lookups build DetachedCriteria from
 * boolean lambdas or from a pipe-separated key string such as "10|20|". Many lookups turn
 * NoEntityFoundException into default(T) but pass DuplicatedKeysException and other exceptions on.
 * Validation helpers read column attributes to throw InvalidOperationException or to trim strings,
 * and the aggregate helpers format raw SELECT text from table, column and rendered criteria.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Veltatec.Data.Utils
{
    /// <summary>
    /// A static class with no fields, so callers share no state through it; the only shared
    /// resources are the managers that callers pass in.
    /// </summary>
    public static class EntityUtils
    {
        /// <summary>
        /// The InitializeEntity overloads forward unchanged to ManagedEntityUtils and differ only
        /// in how the class to build is named: by T, by a Type, by a full class name, or by an
        /// assembly plus a full name.
        /// </summary>
        public static T InitializeEntity<T>()
        {
            return ManagedEntityUtils.InitializeEntity<T>();
        }

        public static T InitializeEntity<T>(this System.Type type)
        {
            return ManagedEntityUtils.InitializeEntity<T>(type);
        }

        public static T InitializeEntity<T>(this string entityFullName)
        {
            return ManagedEntityUtils.InitializeEntity<T>(entityFullName);
        }

        public static T InitializeEntity<T>(System.Reflection.Assembly assembly, string entityFullName)
        {
            return ManagedEntityUtils.InitializeEntity<T>(assembly, entityFullName);
        }

        /// <summary>
        /// Finds the class mapped to a table name and builds an instance of it typed as T, so T can
        /// be a base type or interface while the concrete class comes from the mapping.
        /// </summary>
        public static T InitializeEntityFromTableName<T>(string tableName)
        {
            // The configuration is looked up by the simple name of T's assembly, so the table must
            // be mapped in the configuration registered for the assembly that declares T, not for
            // the assembly that holds the calling code.
            var entityClass = ConfigurationEnvironment.ConfigurationsByAssembly[typeof(T).Assembly.GetName().Name].TableMappings[tableName].Type.FullName;

            // entityClass is a string, so this binds to the string extension overload and the
            // class is resolved by its full name rather than by T.
            return InitializeEntity<T>(entityClass);
        }

        /// <summary>
        /// Reads a property named by a lambda from the given entity through reflection.
        /// </summary>
        public static object GetPropertyValue(this IManagedEntity entity, Expression<Func<object>> expression)
        {
            // Only the PropertyInfo is taken from the lambda; the object captured in the lambda is
            // not read, so () => other.Name still reads Name from entity.
            var prop = ExpressionProcessor.GetPropertyInfo(expression);

            return prop.GetValue(entity, null);
        }

        /// <summary>
        /// Builds the key property names with a '|' after each one, so keys A and B give "A|B|" and
        /// an entity with no keys gives "".
        /// </summary>
        public static string GetKeyPropertyNames(IManagedEntity entity)
        {
            var sqlPrimaryKeys = "";
            MappedPropertyDictionary keys = Configuration.GetKeyProperties(entity);
            foreach (var k in keys)
            {
                // The trailing separator after the last name matches the serialized key format
                // that GetPreRequisitesCriteria splits, where a trailing '|' is required.
                sqlPrimaryKeys += k.Key + "|";
            }

            return sqlPrimaryKeys;
        }

        /// <summary>
        /// Turns a serialized composite key such as "10|20|" into AND-joined filters, one for each
        /// composite key property, with each value converted to the property's type.
        /// </summary>
        public static IList<AbstractExpression> GetPreRequisitesCriteria(IManagedEntity entity, string keyValuesSerialized)
        {
            MappedPropertyDictionary keys = Configuration.GetCompositeKeysProperties(entity);
            // Splitting "10|20|" gives "10", "20" and a trailing empty element, which is why the
            // count check below subtracts one.
            var values = keyValuesSerialized.Split('|');
            // Two keys need exactly three split parts; "10|20" has only two parts and throws here,
            // as does a string that holds an extra value.
            if (keys.Count != values.Length - 1)
            {
                throw new Exception("Fields and values arrays does not match the number of elements.");
            }

            // Filters are keyed by filter name; Dictionary.Add throws if two key filters report
            // the same Name.
            Dictionary<string, Filter> filters = new Dictionary<string, Filter>();
            int i = 0;
            // Values are matched to keys by the dictionary's enumeration order, so the serialized
            // string must list values in that same order.
            foreach (var k in keys)
            {
                // The column attribute of the key's child member supplies the property type and
                // the default operation for the filter.
                var att = ManagedEntityUtils.GetColumnAttribute(k.Value.Child);
                var path = k.Value.MemberAccessPath;
                // ParseDeclaringPath turns the key's member access path into the declarator form
                // the filter expects; the join to other filters is AND.
                var flt = new Filter("", ManagedEntityUtils.ParseDeclaringPath(path), att, FilterUtils.GetPropertyDefaultOperation(att.Property), JunctionEnum.AND);
                // The text part is converted to the property's CLR type, so "10" becomes 10 for an
                // int key, and is wrapped in a one-element value array.
                flt.Value = new object[] { ConvertUtils.ConvertType(values[i], att.Property.PropertyType) };
                filters.Add(flt.Name, flt);
                i++;
            }

            // The result is a list of the expressions built from the filters, which the
            // conjunction joins with AND.
            return Filter.GetConjunctionCriteria(filters);
        }

        /// <summary>
        /// Forwards to ManagedEntityUtils; the key string uses the same pipe-terminated format, for
        /// example "42|" for a single key.
        /// </summary>
        public static DetachedCriteria GetEntityKeysCriteria<T>(T entity, string keyValuesSerialized) where T : IManagedEntity
        {
            return ManagedEntityUtils.GetEntityKeysCriteria(entity, keyValuesSerialized);
        }

        /// <summary>
        /// Converts one or more boolean lambdas into one DetachedCriteria through
        /// ManagedEntityUtils.
        /// </summary>
        public static DetachedCriteria GetCriteria(params Expression<Func<bool>>[] expressions)
        {
            return ManagedEntityUtils.GetCriteria(expressions);
        }

        /// <summary>
        /// Builds a single filter expression from a lambda such as () =&gt; x.Code == value: the
        /// left side names the column and the right side is evaluated for the value.
        /// </summary>
        public static AbstractExpression GetCriteriaExpression(Expression<Func<bool>> expression)
        {
            // The body must be a BinaryExpression; any other lambda shape throws
            // InvalidCastException here.
            var tempLeftExp = ((BinaryExpression)expression.Body).Left;
            string declarator;

            // A plain member access takes the first branch; anything else is treated as a
            // UnaryExpression, such as the Convert node the compiler inserts when a value-type
            // property is compared against a nullable or boxed value.
            if (tempLeftExp is MemberExpression)
                declarator = ExpressionProcessor.GetFullQualifiedDeclarator((MemberExpression)tempLeftExp);
            else
                declarator = ExpressionProcessor.GetFullQualifiedDeclarator((UnaryExpression)tempLeftExp);

            // GetMemberExpression finds the member under either form, and the member must be a
            // property, since it is cast to PropertyInfo.
            var att = ManagedEntityUtils.GetColumnAttribute((PropertyInfo)ExpressionProcessor.GetMemberExpression(tempLeftExp).Member);

            // FindValue evaluates the right-hand side to its current value, so captured variables
            // are read at this moment rather than when the query runs.
            var val = ExpressionProcessor.FindValue(((BinaryExpression)(expression.Body)).Right);

            Dictionary<string, Filter> filters = new Dictionary<string, Filter>();
            // The lambda's operator is never read: only Left and Right are used, so () => x.Code >
            // 5 still gets the property's default operation rather than a greater-than test.
            Filter flt = new Filter("", declarator, att, FilterUtils.GetPropertyDefaultOperation(att.Property), JunctionEnum.AND);
            flt.Value = new object[] { ConvertUtils.ConvertType(val, att.Property.PropertyType) };
            filters.Add(flt.Name, flt);

            // Exactly one filter was added, so the conjunction list is expected to hold a single
            // expression and that one is returned.
            return Filter.GetConjunctionCriteria(filters)[0];
        }

        /// <summary>
        /// Looks up one entity with a ready-made criteria through the caller's manager, which keeps
        /// the call inside any transaction the caller has opened.
        /// </summary>
        public static T GetEntityByCriteria<T>(this IEntityManager em, T entity, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            // The same catch chain appears in the lookup overloads below: a missing row becomes
            // default(T), while DuplicatedKeysException and every other exception is rethrown
            // unchanged.
            try
            {
                // A null prototype is replaced by a fresh T so the manager has an instance to read
                // mapping and table information from.
                if (entity == null)
                {
                    entity = InitializeEntity<T>();
                }

                // GetByPrimaryKey applies the criteria; when it finds no row it raises
                // NoEntityFoundException, which is turned into default(T) below.
                return em.GetByPrimaryKey(entity, criteria);
            }
            catch (DuplicatedKeysException)
            {
                throw;
            }
            catch (NoEntityFoundException)
            {
                return default(T);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same as the criteria overload but builds the criteria from boolean lambdas; unlike that
        /// overload it does not replace a null entity.
        /// </summary>
        public static T GetEntityByCriteria<T>(this IEntityManager em, T entity, params Expression<Func<bool>>[] expressions)
            where T : IManagedEntity
        {
            try
            {
                return em.GetByPrimaryKey(entity, GetCriteria(expressions));
            }
            catch (DuplicatedKeysException)
            {
                throw;
            }
            catch (NoEntityFoundException)
            {
                return default(T);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Opens its own manager chosen from the entity, runs the manager-based overload with
        /// criteria built from the lambdas, and disposes the manager whether the lookup returns or
        /// throws.
        /// </summary>
        public static T GetEntityByCriteria<T>(this T entity, params System.Linq.Expressions.Expression<System.Func<bool>>[] expressions)
            where T : IManagedEntity
        {
            try
            {
                // The manager is created from the entity before the inner overload gets a chance
                // to replace a null entity.
                using (var em = EntityManagerHelper.CreateEntityManager(entity))
                {
                    return GetEntityByCriteria<T>(em, entity, GetCriteria(expressions));
                }
            }
            catch (DuplicatedKeysException)
            {
                throw;
            }
            catch (NoEntityFoundException)
            {
                return default(T);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Criteria variant of the overload above; the manager lives only for this single lookup.
        /// </summary>
        public static T GetEntityByCriteria<T>(this T entity, DetachedCriteria criteria)
           where T : IManagedEntity
        {
            try
            {
                using (var em = EntityManagerHelper.CreateEntityManager(entity))
                {
                    return GetEntityByCriteria<T>(em, entity, criteria);
                }
            }
            catch (DuplicatedKeysException)
            {
                throw;
            }
            catch (NoEntityFoundException)
            {
                return default(T);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a fresh T first so the caller needs no prototype, then runs the entity-based
        /// criteria lookup.
        /// </summary>
        public static T GetEntityByCriteria<T>(DetachedCriteria criteria)
            where T : IManagedEntity
        {
            T entity = InitializeEntity<T>();

            return GetEntityByCriteria<T>(entity, criteria);
        }

        /// <summary>
        /// Looks up by a serialized key string plus optional extra boolean lambdas that narrow the
        /// match.
        /// </summary>
        public static T GetEntityByKeys<T>(this T entity, string values, params System.Linq.Expressions.Expression<System.Func<bool>>[] expressions)
            where T : IManagedEntity
        {
            // A null or empty key string returns default(T) before any manager is opened or lambda
            // processed.
            if (string.IsNullOrEmpty(values))
            {
                return default(T);
            }

            try
            {
                // ProcessExpressions turns the lambdas into filter expressions, which the core
                // overload ANDs with the key filters.
                return GetEntityByKeys<T>(entity, values, ExpressionProcessor.ProcessExpressions(expressions));
            }
            catch (DuplicatedKeysException)
            {
                throw;
            }
            catch (NoEntityFoundException)
            {
                return default(T);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Opens a manager for one key lookup; a null entity is first replaced by a new T so the
        /// manager is created from a real instance.
        /// </summary>
        public static T GetEntityByKeys<T>(T entity, string values, IEnumerable<AbstractExpression> conjunction)
            where T : IManagedEntity
        {
            try
            {
                if (entity == null)
                {
                    entity = InitializeEntity<T>();
                }

                using (var em = EntityManagerHelper.CreateEntityManager(entity))
                {
                    return GetEntityByKeys<T>(em, entity, values, conjunction);
                }
            }
            catch (DuplicatedKeysException)
            {
                throw;
            }
            catch (NoEntityFoundException)
            {
                return default(T);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Core key lookup that the other GetEntityByKeys and GetEntityByFirstKey overloads reach:
        /// it builds key criteria, adds extra filters, and queries through the given manager.
        /// </summary>
        public static T GetEntityByKeys<T>(IEntityManager em, T entity, string values, IEnumerable<AbstractExpression> conjunction)
            where T : IManagedEntity
        {
            try
            {
                // When StringUtils.IsEmpty reports the key text empty, default(T) is returned
                // without querying.
                if (StringUtils.IsEmpty(values))
                {
                    return default(T);
                }

                if (entity == null)
                {
                    entity = InitializeEntity<T>();
                }

                // A null conjunction becomes an empty list so the Add below always receives a
                // collection.
                if (conjunction == null)
                {
                    conjunction = new List<AbstractExpression>();
                }

                // The key criteria come from the serialized text, for example "42|" for a
                // single-key entity or "10|20|" for a two-part key.
                DetachedCriteria criteria = GetEntityKeysCriteria<T>(entity, values);
                // Extra filters are added to the criteria's own conjunction, so they are ANDed
                // with the key match and can only narrow it.
                criteria.Conjunction.Add(conjunction);
                return em.GetByPrimaryKey<T>(entity, criteria);
            }
            catch (DuplicatedKeysException)
            {
                throw;
            }
            catch (NoEntityFoundException)
            {
                return default(T);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the instance from entityType's assembly and full name, so T may be a base type or
        /// interface while the concrete class comes from entityType.
        /// </summary>
        public static T GetEntityByKeys<T>(System.Type entityType, string values, IList<AbstractExpression> conjunction)
            where T : IManagedEntity
        {
            try
            {
                // A type that cannot be built fails here, before any manager is opened.
                T entity = InitializeEntity<T>(entityType.Assembly, entityType.FullName);

                return GetEntityByKeys<T>(entity, values, conjunction);
            }
            catch (DuplicatedKeysException)
            {
                throw;
            }
            catch (NoEntityFoundException)
            {
                return default(T);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same as above without extra filters; the call below binds to the params overload with no
        /// lambdas.
        /// </summary>
        public static T GetEntityByKeys<T>(System.Type entityType, string values)
            where T : IManagedEntity
        {
            try
            {
                T entity = InitializeEntity<T>(entityType.Assembly, entityType.FullName);

                return GetEntityByKeys<T>(entity, values);
            }
            catch (DuplicatedKeysException)
            {
                throw;
            }
            catch (NoEntityFoundException)
            {
                return default(T);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a new T and looks it up by the key string through the overload that opens its own
        /// manager.
        /// </summary>
        public static T GetEntityByKeys<T>(string values)
            where T : IManagedEntity
        {
            try
            {
                T entity = InitializeEntity<T>();

                return GetEntityByKeys<T>(entity, values);
            }
            catch (DuplicatedKeysException)
            {
                throw;
            }
            catch (NoEntityFoundException)
            {
                return default(T);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Passes a null conjunction, which the core overload replaces with an empty list.
        /// </summary>
        public static T GetEntityByKeys<T>(this IEntityManager em, T entity, string values)
            where T : IManagedEntity
        {
            try
            {
                return GetEntityByKeys(em, entity, values, null);
            }
            catch (DuplicatedKeysException)
            {
                throw;
            }
            catch (NoEntityFoundException)
            {
                return default(T);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a new T and looks it up by key through the caller's manager.
        /// </summary>
        public static T GetEntityByKeys<T>(this IEntityManager em, string values)
            where T : IManagedEntity
        {
            try
            {
                var entity = InitializeEntity<T>();
                return GetEntityByKeys(em, entity, values, null);
            }
            catch (DuplicatedKeysException)
            {
                throw;
            }
            catch (NoEntityFoundException)
            {
                return default(T);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The GetEntityByFirstKey overloads accept a single raw key value and serialize it with
        /// SerializeFirstKeyValue before the matching key lookup, so 42 becomes "42|".
        /// </summary>
        public static T GetEntityByFirstKey<T>(this IEntityManager em, T entity, object value)
            where T : IManagedEntity
        {
            return GetEntityByKeys(em, entity, SerializeFirstKeyValue(value));
        }

        public static T GetEntityByFirstKey<T>(this IEntityManager em, object value)
            where T : IManagedEntity
        {
            return GetEntityByKeys<T>(em, SerializeFirstKeyValue(value));
        }

        public static T GetEntityByFirstKey<T>(T entity, object value)
            where T : IManagedEntity
        {
            return GetEntityByKeys<T>(entity, SerializeFirstKeyValue(value));
        }

        public static T GetEntityByFirstKey<T>(Type entityType, object value)
            where T : IManagedEntity
        {
            return GetEntityByKeys<T>(entityType, SerializeFirstKeyValue(value));
        }

        /// <summary>
        /// Extension on any object: the receiver itself is the key value, so
        /// 42.GetEntityByFirstKey&lt;Order&gt;() looks up the Order keyed "42|".
        /// </summary>
        public static T GetEntityByFirstKey<T>(this object value)
            where T : IManagedEntity
        {
            return GetEntityByKeys<T>(SerializeFirstKeyValue(value));
        }

        /// <summary>
        /// Reloads an entity by key through a manager of its own, using primaryKey when given and
        /// the entity's own PrimaryKey otherwise.
        /// </summary>
        public static T FillEntity<T>(this T entity, string primaryKey = null)
            where T : IManagedEntity
        {
            // A null entity short-circuits to default(T) rather than throwing.
            if (entity == null)
            {
                return default(T);
            }

            // An explicit primaryKey wins even when empty, because only a null argument falls back
            // to entity.PrimaryKey.
            if ((primaryKey == null) && (string.IsNullOrEmpty(entity.PrimaryKey)))
            {
                throw new Exception("Entity PrimaryKey is Null or Empty. The PrimaryKey must be setted before the query.");
            }

            primaryKey = primaryKey ?? entity.PrimaryKey;
            // The variable is replaced by the lookup result, which is default(T) when no row
            // matches, so callers must use the returned value.
            entity = GetEntityByKeys(entity, primaryKey);
            return entity;
        }

        /// <summary>
        /// Converts the sequence to an array so the call binds to the params overload that reads
        /// the key from entity.PrimaryKey.
        /// </summary>
        public static T FillEntity<T>(this T entity, IEntityManager em, IEnumerable<Expression<Func<object>>> expressions)
            where T : IManagedEntity
        {
            return FillEntity<T>(entity, em, expressions.ToArray());
        }

        public static T FillEntity<T>(this T entity, string primaryKey, IEntityManager em, params Expression<Func<object>>[] expressions)
            where T : IManagedEntity
        {
            // The cast makes the call bind to the IEnumerable overload; passing the array as is
            // would bind back to this method and recurse without end.
            return FillEntity<T>(entity, primaryKey, em, (IEnumerable<Expression<Func<object>>>)expressions);
        }

        /// <summary>
        /// Fills an entity by key through the caller's manager, either loading only the columns
        /// named by the lambdas or doing a full key lookup.
        /// </summary>
        public static T FillEntity<T>(this T entity, string primaryKey, IEntityManager em, IEnumerable<Expression<Func<object>>> expressions)
            where T : IManagedEntity
        {
            // A fresh T normally has no PrimaryKey of its own, so after this replacement the
            // primaryKey argument must be supplied.
            if (entity == null)
            {
                entity = InitializeEntity<T>();
            }

            // Both sources of the key are checked; when both are missing a plain Exception is
            // thrown before any query.
            if (string.IsNullOrEmpty(entity.PrimaryKey) && primaryKey == null)
            {
                throw new Exception("Entity PrimaryKey is Null or Empty. The PrimaryKey must be setted before the query.");
            }

            primaryKey = primaryKey ?? entity.PrimaryKey;

            // With a lambda list the entity is loaded through GetAllList restricted by key
            // criteria.
            if (expressions != null)
            {
                DetachedCriteria criteria = EntityUtils.GetEntityKeysCriteria(entity, primaryKey);
                // First() throws InvalidOperationException when no row matches, so on this path a
                // missing row is an exception, not default(T).
                entity = em.GetAllList<T>(entity, expressions, criteria).First();
            }
            else
            {
                // Without lambdas the core key lookup is used with the criteria of a new
                // Restrictions conjunction as the extra filter, and a missing row yields
                // default(T).
                entity = EntityUtils.GetEntityByKeys<T>(em, entity, primaryKey, Restrictions.Conjunction().Criteria);
            }

            return entity;
        }

        /// <summary>
        /// Reads the key from entity.PrimaryKey and binds to the string-key overload, which recasts
        /// the array and reaches the IEnumerable version.
        /// </summary>
        public static T FillEntity<T>(this T entity, IEntityManager em, params Expression<Func<object>>[] expressions)
            where T : IManagedEntity
        {
            return FillEntity<T>(entity, entity.PrimaryKey, em, expressions);
        }

        /// <summary>
        /// The manager is chosen from typeof(T), not from the entity instance, unlike most helpers
        /// in this class.
        /// </summary>
        public static T FillEntity<T>(this T entity, IEnumerable<Expression<Func<object>>> expressions)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(T)))
            {
                return FillEntity<T>(entity, em, expressions.ToArray());
            }
        }

        /// <summary>
        /// The cast selects the IEnumerable overload; without it this call would bind to itself.
        /// </summary>
        public static T FillEntity<T>(this T entity, params Expression<Func<object>>[] expressions)
            where T : IManagedEntity
        {
            return FillEntity<T>(entity, (IEnumerable<Expression<Func<object>>>)expressions);
        }

        /// <summary>
        /// Opens a manager for T and fills through the string-key overload with the collection
        /// copied to an array.
        /// </summary>
        public static T FillEntity<T>(this T entity, string primaryKey, ICollection<Expression<Func<object>>> expressions)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(T)))
            {
                return FillEntity<T>(entity, primaryKey, em, expressions.ToArray());
            }
        }

        /// <summary>
        /// Each element is reloaded by its own PrimaryKey, each through a separate manager, and
        /// written back into the list at the same index.
        /// </summary>
        public static void FillEntities<T>(this List<T> entities)
            where T : IManagedEntity
        {
            for (int i = 0; i < entities.Count; i++)
            {
                // A null element stays null, an element with an empty key throws, and an element
                // with no matching row becomes default(T).
                entities[i] = EntityUtils.FillEntity<T>(entities[i]);
            }
        }

        /// <summary>
        /// Turns a single key value into the serialized key format, so 42 gives "42|" and "7|"
        /// stays "7|".
        /// </summary>
        public static string SerializeFirstKeyValue(object value)
        {
            // Any value already holding a pipe anywhere, such as "1|2", is passed on unchanged as
            // if it were a full serialized key; a null value throws on ToString.
            value = value.ToString().Contains("|") ? value : value + "|";
            return value.ToString();
        }

        /// <summary>
        /// Saves in a transaction of its own that is committed before returning; the count comes
        /// from em.Save.
        /// </summary>
        public static int Save(this IManagedEntity entity)
        {
            return SaveSingleOperation(entity);
        }

        /// <summary>
        /// Forwards the lambdas to the expressions overload of SaveSingleOperation, again inside a
        /// transaction of its own.
        /// </summary>
        public static int Save(this IManagedEntity entity, params System.Linq.Expressions.Expression<System.Func<object>>[] expressions)
        {
            return SaveSingleOperation(entity, expressions);
        }

        /// <summary>
        /// Saves inside the caller's manager and transaction. With an exceptions handler a failure
        /// goes to the handler instead of the caller, and 0 rows are reported.
        /// </summary>
        public static int Save(this IManagedEntity entity, IEntityManager em, Action<Exception> exceptions = null)
        {
            if (exceptions == null)
                return em.Save(entity);

            try
            {
                return em.Save(entity);
            }
            catch (Exception ex)
            {
                exceptions(ex);
                // The 0 returned after a handled failure looks like a save that touched no rows,
                // so the handler is the only way to know the save failed.
                return 0;
            }
        }

        /// <summary>
        /// The empty Expression array is passed explicitly so the call binds to the expressions
        /// overload; a bare SaveSingleOperation(entity) would bind to this method again.
        /// </summary>
        public static int SaveSingleOperation(this IManagedEntity entity)
        {
            return SaveSingleOperation(entity, new Expression<Func<object>>[0]);
        }

        /// <summary>
        /// Shared shape of the SingleOperation helpers: open a manager chosen from the entity,
        /// begin, run the write, commit, and on any exception roll back and rethrow, with the
        /// manager disposed in every case.
        /// </summary>
        public static int SaveSingleOperation(this IManagedEntity entity, params string[] accessPathList)
        {
            int affectedRows;
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    // The transaction is opened before the write so a failure partway through the
                    // save is undone by the rollback below.
                    em.BeginTransaction();
                    affectedRows = em.Save(entity, accessPathList);
                    em.CommitTransaction();
                }
                catch
                {
                    // The original exception is rethrown with throw; so its stack trace is kept
                    // after the rollback.
                    em.RollbackTransaction();
                    throw;
                }
            }

            return affectedRows;
        }

        /// <summary>
        /// Same begin, save, commit shape, with the lambdas passed on to em.Save.
        /// </summary>
        public static int SaveSingleOperation(this IManagedEntity entity, params Expression<Func<object>>[] expressions)
        {
            int affectedRows;
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    em.BeginTransaction();
                    affectedRows = em.Save(entity, expressions);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return affectedRows;
        }

        /// <summary>
        /// Saves with both a lambda collection and a criteria, in a transaction of its own.
        /// </summary>
        public static int SaveSingleOperation(this IManagedEntity entity, ICollection<Expression<Func<object>>> expressions, DetachedCriteria criteria)
        {
            int affectedRows;
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    em.BeginTransaction();
                    affectedRows = em.Save(entity, expressions, criteria);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return affectedRows;
        }

        /// <summary>
        /// Inserts through em.Insert in a transaction of its own and returns the affected row
        /// count.
        /// </summary>
        public static int InsertSingleOperation(IManagedEntity entity)
        {
            int affectedRows;
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    em.BeginTransaction();
                    affectedRows = em.Insert(entity);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return affectedRows;
        }

        /// <summary>
        /// Deletes through em.Delete with the given criteria in a transaction of its own.
        /// </summary>
        public static int DeleteSingleOperation(IManagedEntity entity, DetachedCriteria criteria)
        {
            int affectedRows;
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    em.BeginTransaction();
                    affectedRows = em.Delete(entity, criteria);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return affectedRows;
        }

        /// <summary>
        /// Deletes the entity through em.Delete with no criteria, in a transaction of its own.
        /// </summary>
        public static int DeleteSingleOperation(this IManagedEntity entity)
        {
            int affectedRows;
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    em.BeginTransaction();
                    affectedRows = em.Delete(entity);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return affectedRows;
        }

        /// <summary>
        /// Hands the entity to em.DeleteAll in a transaction of its own and returns the row count.
        /// </summary>
        public static int DeleteAllSingleOperation(IManagedEntity entity)
        {
            int affectedRows;
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    em.BeginTransaction();
                    affectedRows = em.DeleteAll(entity);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return affectedRows;
        }

        /// <summary>
        /// Updates through em.Update with the given lambdas in a transaction of its own.
        /// </summary>
        public static int UpdateSingleOperation(IManagedEntity entity, params System.Linq.Expressions.Expression<System.Func<object>>[] expressions)
        {
            int affectedRows;
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    em.BeginTransaction();
                    affectedRows = em.Update(entity, expressions);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return affectedRows;
        }

        /// <summary>
        /// Saves many entities in one transaction, so a failure on any item rolls back the saves
        /// made earlier in the same call.
        /// </summary>
        public static void SaveEntityCollection(IEnumerable<IManagedEntity> entities)
        {
            // A null or empty sequence returns at once, so no manager is opened.
            if (entities == null || !(entities.Count() > 0))
            {
                return;
            }

            // The sequence is turned into an array once so the saves below do not enumerate the
            // source again.
            var entityArray = entities as IManagedEntity[] ?? entities.ToArray();
            var entity = entityArray.First();
            // The manager is chosen from the first element and then used for every element.
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    em.BeginTransaction();

                    foreach (IManagedEntity item in entityArray)
                    {
                        em.Save(item);
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Saves through the caller's manager with no transaction handling, so committing or
        /// rolling back is left to the caller; the catch only rethrows.
        /// </summary>
        public static void SaveEntityCollection(this IEntityManager em, IEnumerable<IManagedEntity> entities)
        {
            try
            {
                foreach (IManagedEntity item in entities)
                {
                    em.Save(item);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs raw SQL text unchanged through a manager chosen by type and returns the result as a
        /// DataTable.
        /// </summary>
        public static DataTable GetDataTable(System.Type type, string sql)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(type))
            {
                try
                {
                    DataTable dataTable = em.GetDataTable(sql);
                    return dataTable;
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// The GetAll overloads open a manager chosen from the entity, pass the call to GetAllList
        /// or Query, and dispose the manager; their catch blocks rethrow unchanged.
        /// </summary>
        public static IList<T> GetAll<T>(this T entity, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllList<T>(entity, criteria);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static IList<T> GetAll<T>(this T entity, IEnumerable<Expression<Func<object>>> expressionList)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllList<T>(entity, expressionList);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static IList<T> GetAll<T>(this T entity, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria, int max)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    // The 0 and max here fill the same positions that the skip and max overload
                    // further below uses, so this returns the first page of at most max rows.
                    return em.Query(entity, expressionList, criteria, 0, max).ToList<T>();
                }
                catch
                {
                    throw;
                }
            }
        }

        public static IList<T> GetAll<T>(this T entity, IEnumerable<Expression<Func<object>>> expressionList, int max)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.Query(entity, expressionList, 0, max).ToList<T>();
                }
                catch
                {
                    throw;
                }
            }
        }

        public static IList<T> GetAll<T>(this T entity, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllList<T>(entity, expressionList, criteria);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static IList<T> GetAll<T>(this T entity, IEnumerable<string> accessPathList, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllList<T>(entity, accessPathList, criteria);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static IList<T> GetAll<T>(this T entity, OrderBy[] orderBy, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllList<T>(entity, orderBy, criteria);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static IList<T> GetAll<T>(this T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllList<T>(entity, orderBy, expressionList, criteria);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static IList<T> GetAll<T>(this T entity, OrderBy[] orderBy, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllList<T>(entity, orderBy, expressionList, criteria);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static IList<T> GetAll<T>(this T entity, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria, OrderBy orderBy, int max)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.Query(entity, expressionList, criteria, orderBy, 0, max).ToList<T>();
                }
                catch
                {
                    throw;
                }
            }
        }

        public static IList<T> GetAll<T>(this T entity, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria, OrderBy[] orderBy, int max)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.Query(entity, expressionList, criteria, orderBy, 0, max).ToList<T>();
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The only GetAll overload that lets the caller choose the starting row; the others fix it
        /// at 0.
        /// </summary>
        public static IList<T> GetAll<T>(this T entity, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria, OrderBy[] orderBy, int skip, int max)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.Query(entity, expressionList, criteria, orderBy, skip, max).ToList<T>();
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Passes no starting row at all, only the order list and the row cap.
        /// </summary>
        public static IList<T> GetAll<T>(this T entity, IEnumerable<Expression<Func<object>>> expressionList, OrderBy[] orderBy, int max)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.Query(entity, expressionList, orderBy, max).ToList<T>();
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Turns boolean lambdas into criteria and reuses the criteria-only overload.
        /// </summary>
        public static IList<T> GetAll<T>(this T entity, params System.Linq.Expressions.Expression<System.Func<bool>>[] expressions)
            where T : IManagedEntity
        {
            return GetAll(entity, GetCriteria(expressions));
        }

        /// <summary>
        /// Sorted variant of the lambda-based GetAll.
        /// </summary>
        public static IList<T> GetAll<T>(this T entity, OrderBy orderBy, params System.Linq.Expressions.Expression<System.Func<bool>>[] expressions)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllList<T>(entity, orderBy, GetCriteria(expressions));
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The GetAllSorted overloads are the same as GetAll with an order, but they are not
        /// extension methods, so they are called through the class name.
        /// </summary>
        public static IList<T> GetAllSorted<T>(T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressions, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllList<T>(entity, orderBy, expressions, criteria);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static IList<T> GetAllSorted<T>(T entity, OrderBy[] orderBy, IEnumerable<Expression<Func<object>>> expressions, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllList<T>(entity, orderBy, expressions, criteria);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static IList<T> GetAllSorted<T>(T entity, OrderBy orderBy, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllList<T>(entity, orderBy, criteria);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Uses the caller's manager; the untyped list from em.GetAll is cast element by element to
        /// T, throwing InvalidCastException on an element that is not a T.
        /// </summary>
        public static IList<T> GetAllSorted<T>(IEntityManager em, T entity, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressions, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            return em.GetAll(entity, orderBy, expressions, criteria).Cast<T>().ToList();
        }

        public static IList<T> GetAllSorted<T>(IEntityManager em, T entity, OrderBy orderBy, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            return em.GetAll(entity, orderBy, criteria).Cast<T>().ToList();
        }

        public static IList<T> GetAllSorted<T>(T entity, OrderBy orderBy, params Expression<Func<bool>>[] expressions)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllList<T>(entity, orderBy, GetCriteria(expressions));
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the rows as the string-keyed dictionary produced by em.GetAllDictionary, in a
        /// manager of its own.
        /// </summary>
        public static Dictionary<string, T> GetAllDictionary<T>(T entity, OrderBy[] orderBy, IEnumerable<Expression<Func<object>>> expressions, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllDictionary<T>(entity, orderBy, expressions, criteria);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static Dictionary<string, T> GetAllDictionary<T>(T entity, params Expression<Func<bool>>[] expressions)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllDictionary<T>(entity, GetCriteria(expressions));
                }
                catch
                {
                    throw;
                }
            }
        }

        public static Dictionary<string, T> GetAllDictionary<T>(T entity, IEnumerable<Expression<Func<object>>> expressions)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllDictionary<T>(entity, expressions);
                }
                catch
                {
                    throw;
                }
            }
        }

        public static Dictionary<string, T> GetAllDictionary<T>(T entity, IEnumerable<Expression<Func<object>>> expressions, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    return em.GetAllDictionary<T>(entity, expressions, criteria);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Counts the rows a query would return, in a transaction of its own that is committed
        /// after the count is read.
        /// </summary>
        public static int Count<T>(this T entity, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            int count;
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                try
                {
                    em.BeginTransaction();
                    count = EntityUtils.Count(em, entity, expressionList, criteria);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return count;
        }

        /// <summary>
        /// Builds the query with em.Query and lets the same manager count it.
        /// </summary>
        public static int Count<T>(IEntityManager em, T entity, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            return em.Count(em.Query(entity, expressionList, criteria));
        }

        /// <summary>
        /// Marks the entity persisted in memory and writes only that flag to its row through the
        /// caller's manager.
        /// </summary>
        public static void Persist(this IEntityManager em, IPersistable entity)
        {
            // The flag is set before the update is built, so the SET below writes true.
            entity.Persisted = true;

            // The lambda names the Persisted column as the only column in the SET clause; other
            // pending changes on the entity are not part of this statement.
            var command = UpdateCommand
                .Update(em, (IManagedEntity)entity, true)
                .Set(() => entity.Persisted);

            // The command runs at once on the caller's manager; no transaction is opened or
            // committed here.
            command.Execute();
        }

        /// <summary>
        /// Sets the persisted flag in memory only (nothing is written) and returns the entity, so
        /// it can close an object initializer.
        /// </summary>
        public static T SetPersisted<T>(this T entity, bool persisted) where T : IPersistable
        {
            entity.Persisted = persisted;
            return entity;
        }

        /// <summary>
        /// These message helpers format the texts of the InvalidOperationException thrown by the
        /// validation methods below.
        /// </summary>
        private static string FormatMsgCampoNaoPodeSerNulo(string name, string entityName)
        {
            return "O campo " + name + " da entidade " + entityName + " não pode ser nulo ou vázio.";
        }

        private static string FormatMsgCampoComInformacaoInvalida(string name, string entityName, object value)
        {
            return string.Format("O campo {0} da entidade {1} está com informação [{2}] inválida.", name, entityName, value);
        }

        private static string FormatMsCompoComInformacaoAcimadoPermitido(string name, string entityName, int length, int MaxLength)
        {
            return string.Format("O campo {0} da entidade {1} contêm {2} caractéres, está acima do máximo permitido [{3}].", name, entityName, length, MaxLength);
        }

        /// <summary>
        /// A non-null value gets the invalid-information message that shows the value; a null value
        /// gets the cannot-be-null message.
        /// </summary>
        private static InvalidOperationException CampoNaoPodeSeNuloOuEstarComInformacaoInvalidaException(string name, string entityName, object value)
        {
            if (value != null)
                return new InvalidOperationException(FormatMsgCampoComInformacaoInvalida(name, entityName, value));
            else
                return new InvalidOperationException(FormatMsgCampoNaoPodeSerNulo(name, entityName));
        }

        /// <summary>
        /// Labels an entity for messages as its class name with the table description in brackets,
        /// falling back to the table name, so a Customer class mapped to table CUST with no
        /// description gives "Customer [CUST]".
        /// </summary>
        private static string GetEntityFullName(IManagedEntity entity)
        {
            string tableName = entity.TableAttribute.Description;
            if (string.IsNullOrEmpty(tableName))
            {
                tableName = entity.TableAttribute.Name;
            }

            return entity.GetType().Name + " [" + tableName + "]";
        }

        /// <summary>
        /// Prefers the column's Header and falls back to its Name; a null attribute yields null.
        /// </summary>
        private static string GetColumnHeader(ColumnAttribute columnAttribute)
        {
            string columnName = columnAttribute?.Header;
            if (string.IsNullOrEmpty(columnName))
            {
                columnName = columnAttribute?.Name;
            }

            return columnName;
        }

        /// <summary>
        /// Compiles the lambda on every call and runs it against the entity, so each use pays the
        /// compile cost.
        /// </summary>
        private static TProp GetCompiledValue<TEntity, TProp>(TEntity entity, Expression<Func<TEntity, TProp>> expression)
            where TEntity : IManagedEntity
        {
            Func<TEntity, TProp> action = expression.Compile();

            return action(entity);
        }

        /// <summary>
        /// Throws InvalidOperationException when the property named by the lambda is null in memory
        /// and is a mapped column.
        /// </summary>
        public static void FieldIsNullOrEmptyException<T, TProp>(this T entity, Expression<Func<T, TProp>> expression)
            where T : IManagedEntity
        {
            TProp value = GetCompiledValue<T, TProp>(entity, expression);
            // Only null triggers the check; an empty string or a zero number returns here without
            // error.
            if (value != null)
            {
                return;
            }

            // A property without a column attribute is not validated, so the method returns
            // quietly.
            ColumnAttribute columnAttribute = ManagedEntityUtils.GetColumnAttribute(expression);
            if (columnAttribute == null)
            {
                return;
            }

            // The stored column value is read from the database by primary key, so the message
            // reports what the row holds rather than the in-memory null.
            var fieldValue = GetFieldValue(entity, columnAttribute.Name);

            throw CampoNaoPodeSeNuloOuEstarComInformacaoInvalidaException(ColumnHeader(), GetEntityFullName(entity), fieldValue);

            // Local function declared after the throw; C# local functions can be called before
            // their declaration.
            string ColumnHeader() => GetColumnHeader(columnAttribute);
        }

        /// <summary>
        /// Validates one mapped property against its column attribute and throws
        /// InvalidOperationException when the column disallows nulls and the value is missing, or
        /// when a string is too long.
        /// </summary>
        public static void CheckValue<TEntity, TProp>(this TEntity entity, Expression<Func<TEntity, TProp>> expression)
            where TEntity : IManagedEntity
        {
            // Properties with no column attribute are skipped.
            ColumnAttribute columnAttribute = ManagedEntityUtils.GetColumnAttribute(expression);
            if (columnAttribute == null)
            {
                return;
            }

            TProp value;
            System.Type type;
            // Properties that hold another entity are only checked for a null reference, and their
            // message uses the value stored in the database.
            if (DbTypeUtils.IsEntityClass(columnAttribute.Property.PropertyType))
            {
                // The value is read through the attribute's PropertyInfo, not by running the
                // lambda.
                IManagedEntity managedEntity = (IManagedEntity)columnAttribute.Property.GetValue(entity, null);
                if (managedEntity == null && !IsNullable())
                {
                    var fieldValue = GetFieldValue(entity, columnAttribute.Name);

                    throw CampoNaoPodeSeNuloOuEstarComInformacaoInvalidaException(ColumnHeader(), GetEntityFullName(entity), fieldValue);
                }
            }
            else
            {
                // The value is converted to TProp, so which branch below runs depends on TProp
                // rather than on the property's own type.
                value = ConvertTo<TProp>(columnAttribute.Property.GetValue(entity, null));
                type = typeof(TProp);

                // For strings, empty counts as missing on a non-nullable column; a length check
                // applies only when the column Length is positive.
                if (type == typeof(string))
                {
                    string text = value as string;

                    if (string.IsNullOrEmpty(text) && !IsNullable())
                    {
                        throw NullValueException();
                    }
                    else if (!string.IsNullOrEmpty(text) && columnAttribute.Length > 0 && columnAttribute.Length < text.Length)
                    {
                        // For a column of Length 10 holding 12 characters the message reports 12
                        // and the limit 10.
                        throw MaxLengthException(text.Length);
                    }
                }
                else if (type == typeof(short) || type == typeof(short?))
                {
                    // For the numeric branches zero is treated as missing, so a non-nullable int
                    // column holding 0 throws just as a null would.
                    if (((value as short?) ?? 0) == 0 && !IsNullable())
                    {
                        throw NullValueException();
                    }
                }
                else if (type == typeof(int) || type == typeof(int?))
                {
                    if (((value as int?) ?? 0) == 0 && !IsNullable())
                    {
                        throw NullValueException();
                    }
                }
                else if ((type == typeof(long)) || (type == typeof(long?)))
                {
                    if (((value as long?) ?? 0L) == 0L && !IsNullable())
                    {
                        throw NullValueException();
                    }
                }
                else if ((type == typeof(decimal)) || (type == typeof(decimal?)))
                {
                    if (((value as decimal?) ?? 0m) == 0m && !IsNullable())
                    {
                        throw NullValueException();
                    }
                }
                else if (type == typeof(double) || type == typeof(double?))
                {
                    if (((value as double?) ?? 0d) == 0d && !IsNullable())
                    {
                        throw NullValueException();
                    }
                }
                else if ((type == typeof(DateTime) || type == typeof(DateTime?)) && (value as DateTime?) == null && !IsNullable())
                {
                    // For dates only null counts as missing; DateTime.MinValue or any other value
                    // passes, and types not listed here, such as bool, are not checked at all.
                    throw NullValueException();
                }
            }

            // These local functions read columnAttribute and entity from the enclosing method, so
            // messages always name the column and entity being checked.
            string ColumnHeader() => GetColumnHeader(columnAttribute);

            // The IsNullable flag of the column attribute decides every missing-value check above.
            bool IsNullable() => columnAttribute.IsNullable;

            // Builds the cannot-be-null exception from the column header and entity label.
            InvalidOperationException NullValueException()
            {
                return new InvalidOperationException(FormatMsgCampoNaoPodeSerNulo(ColumnHeader(), GetEntityFullName(entity)));
            }

            // Builds the too-long exception, passing the actual length and the column limit.
            InvalidOperationException MaxLengthException(int length)
            {
                return new InvalidOperationException(FormatMsCompoComInformacaoAcimadoPermitido(ColumnHeader(), GetEntityFullName(entity), length, columnAttribute.Length));
            }
        }

        /// <summary>
        /// Normalizes the string properties named by the lambdas to their column rules: an empty
        /// string on a nullable column becomes null and a too-long string is cut down to the column
        /// length.
        /// </summary>
        public static void FormatValues<TEntity, TProp>(this TEntity entity, params Expression<Func<TEntity, TProp>>[] expressions)
            where TEntity : IManagedEntity
        {
            // A null entity or an empty lambda list does nothing.
            if (entity == null || expressions == null || expressions.Length == 0)
            {
                return;
            }

            foreach (Expression<Func<TEntity, TProp>> expression in expressions)
            {
                // Each lambda is compiled and run to get the current value; null values are
                // skipped.
                var value = GetCompiledValue<TEntity, TProp>(entity, expression);
                if (value == null)
                {
                    continue;
                }

                // Non-string values become null through the as cast and are then ignored inside
                // StrMax.
                StrMax(entity, ManagedEntityUtils.GetColumnAttribute(expression), value as string);
            }
        }

        /// <summary>
        /// Applies the same string normalization to every mapped column of the entity's runtime
        /// type.
        /// </summary>
        public static void FormatAllValues<T>(this T entity)
            where T : IManagedEntity
        {
            // Columns come from the configuration of entity.GetType(), so a derived class's extra
            // columns are included.
            ColumnAttributeDictionary columns = Configuration.GetColumns(entity.GetType());
            foreach (ColumnReference column in columns.Values)
            {
                // The attribute is looked up again by column name so StrMax can reach the property
                // to read and write.
                StrMax(entity, ManagedEntityUtils.GetColumnAttribute(column.Column.Name, entity));
            }
        }

        /// <summary>
        /// Reads the property's current value by reflection and forwards it to the string overload;
        /// a missing attribute or a null value is ignored.
        /// </summary>
        private static void StrMax<T>(this T entity, ColumnAttribute columnAttribute)
            where T : IManagedEntity
        {
            if (columnAttribute == null)
            {
                return;
            }

            object valueObj = columnAttribute.Property.GetValue(entity, null);
            if (valueObj == null)
            {
                return;
            }

            StrMax(entity, columnAttribute, valueObj as string);
        }

        /// <summary>
        /// Writes a normalized string back to the property; nulls, entity references and non-string
        /// properties are left alone.
        /// </summary>
        private static void StrMax<T>(this T entity, ColumnAttribute columnAttribute, string value)
            where T : IManagedEntity
        {
            if (columnAttribute == null || value == null)
            {
                return;
            }

            if (DbTypeUtils.IsEntityClass(columnAttribute.Property.PropertyType))
            {
                return;
            }

            System.Type type = columnAttribute.Property.PropertyType;
            if (type != typeof(string))
            {
                return;
            }

            string strValue = value;
            // An empty string on a nullable column is stored as null, so "" becomes null before
            // saving.
            if (strValue.Length == 0 && columnAttribute.IsNullable)
            {
                strValue = null;
            }

            // Strings longer than a positive column Length are passed to StringUtils.StrMax with
            // that length.
            if (!string.IsNullOrEmpty(strValue) && columnAttribute.Length > 0 && columnAttribute.Length < strValue.Length)
            {
                strValue = StringUtils.StrMax(strValue, columnAttribute.Length);
            }

            // String != compares contents, so the setter runs only when normalization changed the
            // value.
            if (strValue != value)
            {
                columnAttribute.Property.SetValue(entity, strValue, null);
            }
        }

        /// <summary>
        /// Opens a manager chosen from the entity and returns the maximum of one column through the
        /// manager-based overload.
        /// </summary>
        public static T GetMaxValue<T>(this IManagedEntity entity, Expression<Func<object>> expression, DetachedCriteria criteria = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                return GetMaxValue<T>(em, entity, expression, criteria);
            }
        }

        /// <summary>
        /// Returns the maximum of one column as T by formatting and running a raw SELECT; only
        /// double, short, int, long, decimal and string are accepted.
        /// </summary>
        public static T GetMaxValue<T>(this IEntityManager em, IManagedEntity entity, Expression<Func<object>> expression, DetachedCriteria criteria = null)
        {
            var type = typeof(T);
            // Any other T throws before any SQL is built.
            if (type != typeof(double) && type != typeof(short) && type != typeof(int) && type != typeof(long) && type != typeof(decimal) && type != typeof(string))
            {
                throw new InvalidOperationException(string.Format("Type {0} not suported", type.FullName));
            }

            // Without criteria the WHERE clause becomes "1=1", so the SQL stays valid and matches
            // every row.
            string criteriaSql = "1=1";
            if (criteria != null)
            {
                criteria.SetEntityManager(em);
                // The criteria is bound to this manager and set to print table names as aliases
                // before it is turned into SQL text.
                criteria = DetachedCriteria.SetPrintTableNameAsAlias(criteria, true);
                criteriaSql = criteria.ToSqlString();
            }

            // Table and column names are put into the SQL text unquoted, and the column name is
            // reused as the alias of the result.
            string tableName = entity.TableAttribute.Name;
            string fieldName = ManagedEntityUtils.GetColumnAttribute(expression).Name;

            string sqlGetMax;

            if (type == typeof(string))
            {
                // For string T the column is cast to DECIMAL(15) before MAX, so text values
                // compare as numbers ("10" beats "9"), and the result is cast back to VARCHAR(15);
                // an empty match gives "0".
                sqlGetMax = string.Format(@"SELECT CAST(COALESCE(MAX(CAST({0} AS DECIMAL(15))), 0) AS VARCHAR(15)) AS {0} FROM {1} WHERE {2}", fieldName, tableName, criteriaSql);
            }
            else
            {
                // COALESCE turns the NULL that MAX returns on no matching rows into 0.
                sqlGetMax = string.Format(@"SELECT COALESCE(MAX(CAST({0} AS DECIMAL(15))), 0) AS {0} FROM {1} WHERE {2}", fieldName, tableName, criteriaSql);
            }

            // The scalar is read and typed through DataUtils.ExecuteScalar on the same manager.
            return DataUtils.ExecuteScalar<T>(em, sqlGetMax);
        }

        public static T GetSumValue<T>(this IManagedEntity entity, Expression<Func<object>> expression, DetachedCriteria criteria = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                return GetSumValue<T>(em, entity, expression, criteria);
            }
        }

        /// <summary>
        /// Sums one column with the same SQL building as GetMaxValue; string is not accepted here,
        /// and no matching rows give 0 through COALESCE.
        /// </summary>
        public static T GetSumValue<T>(this IEntityManager em, IManagedEntity entity, Expression<Func<object>> expression, DetachedCriteria criteria = null)
        {
            var type = typeof(T);
            if (type != typeof(double) && type != typeof(short) && type != typeof(int) && type != typeof(long) && type != typeof(decimal))
            {
                throw new InvalidOperationException(string.Format("Type {0} not suported", type.FullName));
            }

            // Without criteria the WHERE clause is "1=1", which matches all rows.
            string criteriaSql = "1=1";
            if (criteria != null)
            {
                criteria.SetEntityManager(em);
                criteria = DetachedCriteria.SetPrintTableNameAsAlias(criteria, true);
                criteriaSql = criteria.ToSqlString();
            }

            string tableName = entity.TableAttribute.Name;
            string fieldName = ManagedEntityUtils.GetColumnAttribute(expression).Name;

            string sqlGetSum = string.Format(@"SELECT COALESCE(SUM({0}), 0) AS {0} FROM {1} WHERE {2}", fieldName, tableName, criteriaSql);
            return DataUtils.ExecuteScalar<T>(em, sqlGetSum);
        }

        public static int GetCountValue(this IManagedEntity entity, DetachedCriteria criteria = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                return GetCountValue(em, entity, criteria);
            }
        }

        /// <summary>
        /// Counts rows of the entity's table that match the criteria with a raw COUNT(*) query.
        /// </summary>
        public static int GetCountValue(this IEntityManager em, IManagedEntity entity, DetachedCriteria criteria = null)
        {
            string criteriaSql = "1=1";
            if (criteria != null)
            {
                criteria.SetEntityManager(em);
                criteria = DetachedCriteria.SetPrintTableNameAsAlias(criteria, true);
                criteriaSql = criteria.ToSqlString();
            }

            string tableName = entity.TableAttribute.Name;
            // COUNT(*) is cast to DECIMAL so the scalar can be read as a decimal.
            string sqlGetCount = string.Format(@"SELECT CAST(COALESCE(COUNT(*), 0) AS DECIMAL) AS Contador FROM {0} WHERE {1}", tableName, criteriaSql);
            var getCount = DataUtils.ExecuteScalar<decimal>(em, sqlGetCount);
            // Convert.ToInt32 turns the decimal into an int and throws OverflowException above
            // int.MaxValue.
            return Convert.ToInt32(getCount);
        }

        /// <summary>
        /// Reads one column straight from the database row matching the entity's PrimaryKey, not
        /// from the in-memory property.
        /// </summary>
        public static TProp GetFieldValue<T, TProp>(this T entity, Expression<Func<T, TProp>> expression)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                return GetFieldValue<T, TProp>(em, entity, expression);
            }
        }

        /// <summary>
        /// A lambda that names no mapped column yields default(TProp) without any query.
        /// </summary>
        public static TProp GetFieldValue<T, TProp>(this IEntityManager em, T entity, Expression<Func<T, TProp>> expression)
            where T : IManagedEntity
        {
            var column = ManagedEntityUtils.GetColumnAttribute(expression);
            if (column == null)
            {
                return default(TProp);
            }

            return GetFieldValue<TProp>(em, entity, column);
        }

        /// <summary>
        /// Private form used by the validation messages; it opens a manager of its own and returns
        /// the raw scalar.
        /// </summary>
        private static object GetFieldValue(this IManagedEntity entity, string columnName)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                return GetFieldValue(em, entity, columnName);
            }
        }

        /// <summary>
        /// Builds SELECT column FROM table WHERE key criteria for the entity's PrimaryKey and
        /// returns the first value of the result.
        /// </summary>
        private static object GetFieldValue(this IEntityManager em, IManagedEntity entity, string columnName)
        {
            string[] columns = new string[] { columnName };
            string sql = GetSelectQuery(em, entity, columns, DetachedCriteria.NewFromKeys(entity, entity.PrimaryKey));
            var getScalar = DataUtils.ExecuteScalar<object>(em, sql);
            return getScalar;
        }

        /// <summary>
        /// Reads the raw scalar and converts it with ConvertTo, so a database null becomes
        /// default(T).
        /// </summary>
        private static T GetFieldValue<T>(this IEntityManager em, IManagedEntity entity, ColumnAttribute columnAttribute)
        {
            var getScalar = GetFieldValue(em, entity, columnAttribute.Name);
            return ConvertTo<T>(getScalar);
        }

        /// <summary>
        /// Converts a raw value to T, mapping nullable targets to the conversion for their
        /// underlying type; null becomes default(T).
        /// </summary>
        private static T ConvertTo<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }

            System.Type type = typeof(T);
            // Each listed type uses the matching Convert call, so a decimal 5 read for an int T
            // becomes 5.
            if (type == typeof(string))
            {
                return (T)(object)Convert.ToString(value);
            }
            else if (type == typeof(short) || type == typeof(short?))
            {
                return (T)(object)Convert.ToInt16(value);
            }
            else if (type == typeof(int) || type == typeof(int?))
            {
                return (T)(object)Convert.ToInt32(value);
            }
            else if (type == typeof(long) || type == typeof(long?))
            {
                return (T)(object)Convert.ToInt64(value);
            }
            else if (type == typeof(decimal) || type == typeof(decimal?))
            {
                return (T)(object)Convert.ToDecimal(value);
            }
            else if (type == typeof(double) || type == typeof(double?))
            {
                return (T)(object)Convert.ToDouble(value);
            }
            else if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                return (T)(object)Convert.ToDateTime(value);
            }

            // Any other T is a direct cast and throws InvalidCastException when the value is not
            // already of that type.
            return (T)value;
        }

        /// <summary>
        /// Turns each lambda into its full access path and column name, then builds the SELECT text
        /// from those column names.
        /// </summary>
        public static string GetSelectQuery(this IEntityManager em, IManagedEntity entity, IEnumerable<Expression<Func<object>>> expressionsUsed, DetachedCriteria criteria = null)
        {
            List<string> columns = new List<string>();

            foreach (Expression<Func<object>> expression in expressionsUsed)
            {
                string accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
                ColumnAttribute columnAttribute = ManagedEntityUtils.GetColumnAttribute(accessPath);
                columns.Add(columnAttribute.Name);
            }

            return GetSelectQuery(em, entity, columns, criteria);
        }

        /// <summary>
        /// Formats SELECT text for the entity's table with the given columns and an optional WHERE
        /// clause rendered from the criteria.
        /// </summary>
        public static string GetSelectQuery(this IEntityManager em, IManagedEntity entity, IList<string> columns, DetachedCriteria criteria = null)
        {
            string tableName = entity.TableAttribute.Name;

            if (criteria != null)
            {
                criteria.SetEntityManager(em);
                // The criteria is bound to the manager and told to prefix columns with this
                // table's name.
                criteria.SetPrintTableName(true, tableName);
            }

            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // Each column is appended with a leading comma, so ["A","B"] builds ",A,B" before the
            // first comma is removed.
            if (columns != null)
            {
                foreach (string column in columns)
                {
                    result.Append(',').Append(column);
                }
            }

            if (result.Length > 0)
            {
                result.Remove(0, 1);
            }

            // A null or empty column list selects "*".
            string fields = result.Length == 0 ? "*" : result.ToString();

            string sql = string.Format(@"SELECT {1} FROM {0}", tableName, fields);
            if (criteria != null)
            {
                // The placeholders are in table, criteria, fields order, so columns A and B on
                // table T give "SELECT A,B FROM T WHERE <criteria>".
                sql = string.Format(@"SELECT {2} FROM {0} WHERE {1}", tableName, criteria.ToSqlString(), fields);
            }

            return sql;
        }

        public static string GetSelectQuery(this IEntityManager em, QueryCommand query)
        {
            return ManagedEntityUtils.GetSelectQuery(em, query);
        }

        /// <summary>
        /// Loads every matching row and returns one only when there is exactly one; more than one
        /// match gives default(T), the same as no match.
        /// </summary>
        public static T GetEntityByCriteria<T>(this IEntityManager em, T entity, IEnumerable<string> accessPaths, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            IList<T> allList = em.GetAllList<T>(entity, accessPaths, criteria);
            // Unlike the GetByPrimaryKey lookups, several matches give default(T) here rather than
            // an exception.
            if (allList.Count > 1)
            {
                return default(T);
            }

            return allList.FirstOrDefault();
        }

        public static T GetEntityByCriteria<T>(this IEntityManager em, T entity, IEnumerable<Expression<Func<object>>> expressions, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            IList<T> allList = em.GetAllList<T>(entity, expressions, criteria);
            if (allList.Count > 1)
            {
                return default(T);
            }

            return allList.FirstOrDefault();
        }

        /// <summary>
        /// Wraps the single lambda in an array and uses the lambda-list overload, which opens its
        /// own manager.
        /// </summary>
        public static T GetEntityByCriteria<T>(this T entity, Expression<Func<object>> expression, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            return GetEntityByCriteria<T>(entity, new[] { expression }, criteria);
        }

        /// <summary>
        /// Wraps the three lambdas in an array and forwards to the lambda-list GetAll with
        /// criteria.
        /// </summary>
        public static IList<T> GetAll<T>(this T entity, Expression<Func<object>> expression1, Expression<Func<object>> expression2, Expression<Func<object>> expression3, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            return GetAll<T>(entity, new[] { expression1, expression2, expression3 }, criteria);
        }

        /// <summary>
        /// Wraps the single lambda in an array and counts in a transaction of its own.
        /// </summary>
        public static int Count<T>(this T entity, Expression<Func<object>> expression, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            return Count<T>(entity, new[] { expression }, criteria);
        }

        /// <summary>
        /// ToList makes the call bind to the ICollection overload; the same IEnumerable argument
        /// would bind back to this method.
        /// </summary>
        public static T FillEntity<T>(this T entity, string primaryKey, IEnumerable<Expression<Func<object>>> expressions)
            where T : IManagedEntity
        {
            return FillEntity<T>(entity, primaryKey, expressions.ToList());
        }

        /// <summary>
        /// Takes the entity first and forwards to the manager-first overload, which returns
        /// default(T) on zero or many rows.
        /// </summary>
        public static T GetEntityByCriteria<T>(this T entity, IEntityManager em, IEnumerable<Expression<Func<object>>> expressions, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            return GetEntityByCriteria<T>(em, entity, expressions, criteria);
        }

        /// <summary>
        /// Forwards to the manager-first criteria overload, where a missing row becomes default(T).
        /// </summary>
        public static T GetEntityByCriteria<T>(this T entity, IEntityManager em, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            return GetEntityByCriteria<T>(em, entity, criteria);
        }

        /// <summary>
        /// Opens a manager chosen from the entity for a single exactly-one lookup with the listed
        /// lambdas.
        /// </summary>
        public static T GetEntityByCriteria<T>(this T entity, IEnumerable<Expression<Func<object>>> expressions, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                return GetEntityByCriteria<T>(em, entity, expressions, criteria);
            }
        }

        public static T GetEntityByCriteria<T>(this T entity, IEnumerable<string> accessPaths, DetachedCriteria criteria)
            where T : IManagedEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(entity))
            {
                return GetEntityByCriteria<T>(em, entity, accessPaths, criteria);
            }
        }

        /// <summary>
        /// Runs raw SQL text unchanged in a transaction of its own and returns the affected row
        /// count.
        /// </summary>
        public static int ExecuteStatement(System.Type type, string sql)
        {
            int affectedRows;
            using (var em = EntityManagerHelper.CreateEntityManager(type))
            {
                try
                {
                    em.BeginTransaction();
                    affectedRows = em.ExecuteStatement(sql);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return affectedRows;
        }

        /// <summary>
        /// Runs raw SQL text as a scalar in a transaction of its own, typed by
        /// DataUtils.ExecuteScalar.
        /// </summary>
        public static T ExecuteScalar<T>(System.Type type, string sql)
        {
            T value;
            using (var em = EntityManagerHelper.CreateEntityManager(type))
            {
                try
                {
                    em.BeginTransaction();
                    value = DataUtils.ExecuteScalar<T>(em, sql);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return value;
        }

        /// <summary>
        /// Sets the entity id from value and marks the entity with MakeLoaded, with no database
        /// read at all.
        /// </summary>
        public static T NewLoaded<T>(T entity, object value)
            where T : Domain.Contracts.Contracts.Entity
        {
            entity.SetEntityId(value);
            entity.MakeLoaded();
            return entity;
        }

        /// <summary>
        /// Builds a new T and marks it loaded with the given id.
        /// </summary>
        public static T NewLoaded<T>(object value)
            where T : Domain.Contracts.Contracts.Entity
        {
            var entity = InitializeEntity<T>();
            return NewLoaded<T>(entity, value);
        }

        /// <summary>
        /// Sets the key from its serialized string through ManagedEntityUtils and marks the entity
        /// with MakeLoaded, again with no database read.
        /// </summary>
        public static T NewLoadedByPrimaryKey<T>(T entity, string primaryKey)
            where T : Domain.Contracts.Contracts.Entity
        {
            ManagedEntityUtils.SetPrimaryKey(entity, primaryKey);
            entity.MakeLoaded();
            return entity;
        }

        public static T NewLoadedByPrimaryKey<T>(string primaryKey)
            where T : Domain.Contracts.Contracts.Entity
        {
            var entity = InitializeEntity<T>();
            return NewLoadedByPrimaryKey<T>(entity, primaryKey);
        }

        /// <summary>
        /// Negation of Equal, with the same null handling.
        /// </summary>
        public static bool NotEqual(this Entity entity, Entity secondEntity)
        {
            return !Equal(entity, secondEntity);
        }

        /// <summary>
        /// Two nulls are equal, exactly one null is unequal, and otherwise only PrimaryKey is
        /// compared with ==; the runtime types are never checked.
        /// </summary>
        public static bool Equal(this Entity entity, Entity secondEntity)
        {
            if (entity == null && secondEntity == null)
            {
                return true;
            }
            else if (entity == null)
            {
                return false;
            }
            else if (secondEntity == null)
            {
                return false;
            }
            else if (entity.PrimaryKey == secondEntity.PrimaryKey)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds an OR of per-key AND groups, so keys "1|" and "2|" give (key = 1) OR (key = 2);
        /// an empty key list gives an empty disjunction.
        /// </summary>
        public static Disjunction GetPrimaryKeyListDisjunction(IEntity entity, IEnumerable<string> selectedPrimaryKeyList)
        {
            var disjunction = new Disjunction();
            foreach (var selectedPrimaryKey in selectedPrimaryKeyList)
            {
                // Each selected key gets its own conjunction so that the parts of a composite key
                // stay together.
                var conjunction = new Conjunction();
                Dictionary<string, Filter> filterDictionary = ManagedEntityUtils.GetEntityKeysFilters(entity, selectedPrimaryKey);
                foreach (Filter filter in filterDictionary.Values)
                {
                    AbstractExpression expression = filter.GetExpression();
                    conjunction.Add(expression);
                }

                // The key's conjunction is added as one branch of the disjunction.
                disjunction.Add(conjunction);
            }

            return disjunction;
        }

        /// <summary>
        /// Opens a manager chosen from typeof(T) and returns the first matching entity with no
        /// ordering.
        /// </summary>
        public static T GetFirst<T>(T entity, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria detachedCriteria)
            where T : IEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(T)))
            {
                return GetFirst<T>(em, entity, expressionList, detachedCriteria);
            }
        }

        /// <summary>
        /// Passes a null order list to the full overload.
        /// </summary>
        public static T GetFirst<T>(this IEntityManager em, T entity, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria detachedCriteria)
            where T : IEntity
        {
            return GetFirst(em, entity, expressionList, detachedCriteria, null);
        }

        public static T GetFirst<T>(T entity, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria detachedCriteria, OrderBy[] orderByList)
            where T : IEntity
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(T)))
            {
                return GetFirst(em, entity, expressionList, detachedCriteria, orderByList);
            }
        }

        /// <summary>
        /// Requests the list with the order, lambdas, criteria and 1 as the final argument, then
        /// returns the first element or default(T) when the list is empty.
        /// </summary>
        public static T GetFirst<T>(this IEntityManager em, T entity, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria detachedCriteria, OrderBy[] orderByList)
            where T : IEntity
        {
            var result = em.GetAllList<T>(entity, orderByList, expressionList, detachedCriteria, 1);
            var first = result.FirstOrDefault();
            return first;
        }
    }
}
