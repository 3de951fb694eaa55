/* A classe ManagedEntityUtils é responsável por retornar common operations, como:
 * Initialize Entity, Return Properties inof and others...
 */

using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Linq.Expressions;
using System.Data;
using System.Collections.Generic;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Base.Utils;
using Veltatec.Base.Enums;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Dialect;
using System.Text.RegularExpressions;
using System.Collections;
using System.Data.Common;

namespace Veltatec.Data.Framework.Util {
    public static class ManagedEntityUtils {
        
        #region Entity Methods

        /// <summary>
        /// Uses the generic type argument both as the type that is created and as the type the
        /// result is returned as.
        /// </summary>
        public static T InitializeEntity<T>() {
            return InitializeEntity<T>(typeof (T));
        }

        /// <summary>
        /// The type that is created comes from the argument, and T is only the type the result is
        /// returned as, so T can be a base such as IManagedEntity. GetAllAccessPaths relies on this
        /// to create nested entities of a type known only at run time.
        /// </summary>
        public static T InitializeEntity<T>(Type type) {
            return TypeUtils.New<T>(type);
        }

        public static T InitializeEntity<T>(String entityFullName) {
            return TypeUtils.New<T>(entityFullName);
        }

        public static T InitializeEntity<T>(Assembly assembly, String entityFullName) {
            return TypeUtils.New<T>(assembly, entityFullName);
        }

        public static IncrementalKeyAttribute GetIncrementalKeyAttribute(IMapping mapping) {
            return mapping.PrimaryKeyColumn;
        }

        /// <summary>
        /// Finds the configuration by the simple name of the type's assembly, then the mapping
        /// registered for that exact type, and returns its incremental primary key column.
        /// </summary>
        public static IncrementalKeyAttribute GetIncrementalKeyAttribute(Type type) {
            return ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].PrimaryKeyColumn;
        }

        /// <summary>
        /// Prefers the incremental key. When that dictionary is empty it falls back to the first
        /// composite key field. If both are empty, Enumerable.First throws
        /// InvalidOperationException.
        /// </summary>
        public static PropertyInfo GetFirstKeyProperty(this IManagedEntity entity) {
            var keyValues = Configuration.GetIncrementalKeyField(entity);

            if (keyValues.Count > 0) {
                return keyValues.First().Value.Property;
            }

            keyValues = Configuration.GetCompositeKeyFields(entity);
            return keyValues.First().Value.Property;
        }

        /// <summary>
        /// Same lookup order as the entity overload, but driven by the type alone, so no instance
        /// is needed.
        /// </summary>
        public static PropertyInfo GetFirstKeyProperty(Type type) {
            var keyValues = Configuration.GetIncrementalKeyField(type);

            if (keyValues.Count > 0) {
                return keyValues.First().Value.Property;
            }

            keyValues = Configuration.GetCompositeKeyFields(type);
            return keyValues.First().Value.Property;
        }

        public static TableAttribute GetTableAttribute(this Type type) {
            // Resolves the mapping through the assembly's simple name and the exact type, as the
            // other type-based lookups do.
            return ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].Table;
        }

        public static TableAttribute GetTableAttribute(IMapping mapping) {
            return mapping.Table;
        }

        /// <summary>
        /// Walks the path one segment at a time. The first segment names the root entity mapping,
        /// and each later segment is a property whose property type name selects the next mapping.
        /// The returned table belongs to the type reached last. Any lookup that throws makes the
        /// method return null.
        /// </summary>
        public static TableAttribute GetTableAttribute(this string accessPath) {
            if (string.IsNullOrEmpty(accessPath)) return null;

            try {
                var declaringPropertyName = ParseDeclaringProperty(accessPath);
                var accessPathList = ParseAccessPath(accessPath);

                var configuration = ConfigurationEnvironment.FindEntityConfiguration(declaringPropertyName);

                // EntityNameMappings is keyed by entity type name, which is why the loop below
                // passes PropertyType.Name and not the property name.
                var mappingEntityClass = configuration.EntityNameMappings[accessPathList[0]];

                // Unlike GetColumnAttribute, this loop runs through the final segment as well. The
                // path must therefore end on an entity-typed property, and its type is the table
                // returned.
                for (var i = 1; i < accessPathList.Count; ++i) {
                    var key = mappingEntityClass.PropertyNameToColumn[accessPathList[i]].Property.PropertyType.Name;
                    declaringPropertyName = ParseDeclaringProperty(accessPath);
                    configuration = ConfigurationEnvironment.FindEntityConfiguration(declaringPropertyName);
                    mappingEntityClass = configuration.EntityNameMappings[key];
                }

                return GetTableAttribute(mappingEntityClass);
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Resolves the lambda's property and looks it up in the mapping of the type declaring that
        /// property. Null input or any failure yields null.
        /// </summary>
        public static ColumnAttribute GetColumnAttribute(LambdaExpression lambdaExpression) {
            if (lambdaExpression == null) return null;

            try {
                var propertyInfo = ExpressionProcessor.GetPropertyInfo(lambdaExpression);
                return GetColumnAttribute(propertyInfo);
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Converts the expression into a fully qualified access path and resolves it through the
        /// string overload. That overload finds the configuration from the path's first segment.
        /// </summary>
        public static ColumnAttribute GetColumnAttribute(this Expression<Func<object>> expression) {
            if (expression == null) return null;

            try {
                string accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);

                return GetColumnAttribute(accessPath);
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Same as the extension overload, but uses the configuration it is given instead of
        /// searching for one.
        /// </summary>
        public static ColumnAttribute GetColumnAttribute(Expression<Func<object>> expression, Configuration configuration) {
            if (expression == null) return null;

            try {
                string accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);

                return GetColumnAttribute(accessPath, configuration);
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// The configuration is chosen from the first path segment, the declaring entity, before
        /// the column is resolved.
        /// </summary>
        public static ColumnAttribute GetColumnAttribute(this String accessPath) {
            if (string.IsNullOrEmpty(accessPath)) return null;

            try {
                var declaringPropertyName = ParseDeclaringProperty(accessPath);
                var configuration = ConfigurationEnvironment.FindEntityConfiguration(declaringPropertyName);

                return GetColumnAttribute(accessPath, configuration);
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Walks every segment except the first and last, replacing the mapping with the one for
        /// each intermediate property's type. The last segment is then looked up as a property
        /// name. For segments A, B, C, this resolves mapping A, then the mapping named by the type
        /// of property B, then returns column C. An unmapped final name returns null rather than
        /// throwing.
        /// </summary>
        public static ColumnAttribute GetColumnAttribute(String accessPath, Configuration configuration) {
            if (string.IsNullOrEmpty(accessPath)) return null;

            try {
                var propertyName = ParsePropertyName(accessPath);
                var accessPathList = ParseAccessPath(accessPath);
                var mappingEntityClass = configuration.EntityNameMappings[accessPathList[0]];

                // The loop stops before the last segment because that segment is the column
                // itself, not a step to another entity.
                for (int i = 1; i < accessPathList.Count - 1; ++i) {
                    string key = mappingEntityClass.PropertyNameToColumn[accessPathList[i]].Property.PropertyType.Name;
                    mappingEntityClass = configuration.EntityNameMappings[key];
                }

                return !mappingEntityClass.PropertyNameToColumn.ContainsKey(propertyName)
                                    ? null
                                    : mappingEntityClass.PropertyNameToColumn[propertyName];
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// The mapping used is that of the type that declares the property. For an inherited
        /// property, that is the base type, not the runtime type.
        /// </summary>
        public static ColumnAttribute GetColumnAttribute(PropertyInfo property) {
            return GetColumnAttribute(property, property.DeclaringType);
        }

        /// <summary>
        /// Lookup is by property name within the given type's mapping. A missing assembly, type or
        /// property yields null.
        /// </summary>
        public static ColumnAttribute GetColumnAttribute(PropertyInfo property, Type type) {
            try {
                return ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].PropertyNameToColumn[property.Name];
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Looks the column up by its database column name, not its property name, in the mapping
        /// of the instance's runtime type.
        /// </summary>
        public static ColumnAttribute GetColumnAttribute(String columnName, IManagedEntity entityInstance) {
            try {
                var type = entityInstance.GetType();

                return ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].ColumnNameToColumn[columnName];
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Unlike GetColumnAttribute, no exception is caught here, so an unmapped type or property
        /// propagates the dictionary lookup failure.
        /// </summary>
        public static ColumnAttribute GetColumnAttributeByPropertyName(String propertyName, Type type) {
            return ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].PropertyNameToColumn[propertyName];
        }

        public static ColumnAttribute GetQualifiedColumnAttribute(Expression<Func<object>> expression) {
            // Uses the member's own declaring type for the lookup, with no access path, so the
            // column is resolved regardless of how deep the expression is.
            var memberInfo = ExpressionProcessor.FindMemberExpressionProperty(expression);
            return GetColumnAttribute(memberInfo, memberInfo.DeclaringType);
        }

        public static String GetColumnName(LambdaExpression lambdaExpression) {
            var columnAttribute = GetColumnAttribute(lambdaExpression);
            return columnAttribute?.Name;
        }

        /// <summary>
        /// Builds one filter per key column and combines them into the default criteria that Filter
        /// provides.
        /// </summary>
        public static DetachedCriteria GetEntityKeysCriteria<T>(T entityInstance, string keyValuesSerialized) where T : IManagedEntity {
            var entityKeysFilters = GetEntityKeysFilters(entityInstance, keyValuesSerialized);
            return Filter.GetDefaultCriteria(entityKeysFilters);
        }

        /// <summary>
        /// The serialized key holds one value per key column, in the order of the entity's key
        /// properties, separated by '|'. A trailing '|' is ensured so that Split always yields one
        /// extra final element. For example, "5|7" becomes "5|7|" and splits into "5", "7", "",
        /// giving length 3 for two keys. A null or empty key gives an array of nulls of the same
        /// length, so every key becomes an IS_NULL filter.
        /// </summary>
        public static Dictionary<String, Filter> GetEntityKeysFilters<T>(T entityInstance, string keyValuesSerialized) where T : IManagedEntity {
            var entityKeys = Configuration.GetKeyProperties(entityInstance);
            string[] keyValues;

            if (keyValuesSerialized == null) {
                keyValues = new string[entityKeys.Count + 1];
            }
            else if (keyValuesSerialized == "") {
                keyValues = new string[entityKeys.Count + 1];
            }
            else {
                // Without this, "5|7" would split into only two elements, and the length check at
                // the end would be off by one.
                if (!keyValuesSerialized.Last().Equals('|')) {
                    keyValuesSerialized += '|'.ToString();
                }

                keyValues = keyValuesSerialized.Split('|');
            }

            Dictionary<String, Filter> dictFilters = new Dictionary<string, Filter>();
            int idx = 0;

            foreach (var entityKeyPair in entityKeys) {
                var icol = GetColumnAttribute(entityKeyPair.Value.Child);

                if (!dictFilters.ContainsKey(icol.Name)) {
                    var pathKey = entityKeyPair.Value.MemberAccessPath;
                    OperatorEnum condition = OperatorEnum.EQUAL;

                    // A null slot, from a null or empty serialized key, turns the comparison into
                    // IS_NULL instead of EQUAL.
                    if (keyValues[idx] == null) {
                        condition = OperatorEnum.IS_NULL;
                    }

                    // The filter's path is the key's member access path with its last segment
                    // removed, so it names the entity that owns the column.
                    var filter = new Filter(string.Empty, ManagedEntityUtils.ParseDeclaringPath(pathKey), icol, condition, JunctionEnum.AND, MatchModeEnum.START);

                    // Each value must be convertible to the key property's type before it is
                    // stored. Otherwise EntityKeyTypeException reports the column and the
                    // offending value.
                    if (!ConvertUtils.CanConvertType(icol.Property.PropertyType, keyValues[idx])) {
                        throw new EntityKeyTypeException(String.Format("Key: {0} Value: {1}", icol.Name, keyValues[idx]));
                    }

                    filter.Value = new[] { ConvertUtils.ConvertType(keyValues[idx], icol.Property.PropertyType) };
                    dictFilters.Add(pathKey, filter);
                    idx++;
                }
            }

            // Checks that the number of filters built equals the number of values supplied. This
            // excludes the empty element created by the trailing '|'. Too many or too few values
            // cause an exception naming the key and the entity type.
            if (dictFilters.Count != (keyValues.Length - 1)) {
                throw new Exception(String.Format("A PrimaryKey utilizada[{0}] não confere com a PrimaryKey da entidade [{1}].", keyValuesSerialized, entityInstance.GetType().Name));
            }

            return dictFilters;
        }

        /// <summary>
        /// This gets the property of the object above the entity
        ///   A         - Entity returned is of type A with sub classes B and C
        /// B  C        - 
        ///   D E       - 
        ///    G
        /// 
        /// accessPath = A.B.D.E.G
        /// 
        /// </summary>
        public static PropertyInfo GetFatherProperty(string accessPath) {
            // Returns null for an empty path or one with two or fewer segments. A path of only the
            // root and one property has no intermediate parent.
            try {
                if(string.IsNullOrEmpty(accessPath))
                    return null;

                List<string> accessPathList = ParseAccessPath(accessPath);
                if(accessPathList.Count <= 2)
                    return null;

                // The starting configuration is found through the assembly of the table that owns
                // the path's final column.
                string ns = GetColumnAttribute(accessPath).Table.Type.Assembly.GetName().Name;
                IMapping entityClassConfig = ConfigurationEnvironment.ConfigurationsByAssembly[ns].EntityNameMappings[accessPathList[0]];

                // Stops two segments short of the end, so that the index left in i after the loop
                // points at the parent property, the segment just before the column.
                int sz = accessPathList.Count - 2;
                int i = 1;
                for(; i < sz; ++i) {
                    string key = entityClassConfig.PropertyNameToColumn[accessPathList[i]].Property.PropertyType.Name;
                    ns = GetColumnAttribute(accessPath).Table.Type.Assembly.GetName().Name;
                    entityClassConfig = ConfigurationEnvironment.ConfigurationsByAssembly[ns].EntityNameMappings[key];
                }

                // Uses the last mapping reached to fetch that parent property. Any failed lookup
                // on the way makes the method return null.
                return entityClassConfig.PropertyNameToProperty[accessPathList[i]];
            }
            catch {
                return null;
            }
        }

        public static PropertyInfo GetPropertyInfo(LambdaExpression lambdaExpression) {
            return ExpressionProcessor.GetPropertyInfo(lambdaExpression);
        }

        /// <summary>
        /// Uses the configuration carried by the entity instance rather than the assembly lookup.
        /// The property is found by name in the mapping of the runtime type.
        /// </summary>
        public static PropertyInfo GetPropertyInfo(string propertyName, IManagedEntity entityInstance) {
            Type type = entityInstance.GetType();
            IMapping mapping = entityInstance.Configuration.Mappings[type];
            return mapping.PropertyNameToProperty[propertyName];
        }

        /// <summary>
        /// Looks up the property by database column name in the mapping of the instance's runtime
        /// type.
        /// </summary>
        public static PropertyInfo GetPropertyInfoByColumnName(string columnName, IManagedEntity entityInstance) {
            Type type = entityInstance.GetType();

            return ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].ColumnNameToProperty[columnName];
        }

        /// <summary>
        /// Each access path is resolved to its mapped column, and that column's property is
        /// returned, in the same order as the input. ToArray runs these lookups before the type
        /// check below.
        /// </summary>
        public static PropertyInfo[] AccessPathListToPropertyInfo<T>(Type type, params String[] accessPathArray) {
            var result = from exp in accessPathArray
                         select GetColumnAttribute(exp).Property;

            var propertyInfoList = result.ToArray();

            // The generic argument must be exactly the given type. Subclasses do not match.
            if (typeof(T) != type)
                throw ExceptionHelper.ThrowException("The type used is wrong. Type used: '{0}'. Type required '{1}'.", typeof(T).Name, type);

            return propertyInfoList;
        }

        /// <summary>
        /// Same resolution as the generic version, without the type check. The type argument is not
        /// used in the lookup.
        /// </summary>
        public static PropertyInfo[] ExpressionsArrayToPropertyInfo(Type type, params String[] accessPathArray) {
            var result = from exp in accessPathArray
                         select GetColumnAttribute(exp).Property;

            return result.ToArray();
        }

        public static PropertyInfo[] ExpressionsArrayToPropertyInfo<T>(Type type, params Expression<Func<T, object>>[] expressions) {
            return ExpressionsArrayToPropertyInfo<T>(type, expressions.AsEnumerable());
        }

        /// <summary>
        /// Each lambda body is either a member access or a Convert wrapping one. The Convert
        /// appears when a value-type property is returned as object. The wrapper is unwrapped to
        /// get the member, and Cast throws if that member is a field rather than a property.
        /// </summary>
        public static PropertyInfo[] ExpressionsArrayToPropertyInfo<T>(Type type, IEnumerable<Expression<Func<T, object>>> expressions) {
            var result = from member in (from exp in expressions select exp.Body)
                         select member is UnaryExpression ? ((MemberExpression)((UnaryExpression)member).Operand).Member : ((MemberExpression)member).Member;

            var propertyInfoList = Enumerable.Cast<PropertyInfo>(result).ToArray();

            if (typeof(T) != type)
                throw ExceptionHelper.ThrowException("The type used is wrong. Type used: '{0}'. Type required '{1}'.", typeof(T).Name, type);

            return propertyInfoList;
        }

        public static PropertyInfo[] ExpressionsArrayToPropertyInfo(Type type, params Expression<Func<object>>[] expressions) {
            return ExpressionsArrayToPropertyInfo(type, expressions.AsEnumerable());
        }

        /// <summary>
        /// Same unwrapping as the generic overload, for closures that capture the entity instead of
        /// taking it as a parameter. No type check is made.
        /// </summary>
        public static PropertyInfo[] ExpressionsArrayToPropertyInfo(Type type, IEnumerable<Expression<Func<object>>> expressions) {
            var result = from member in (from exp in expressions select exp.Body)
                         select member is UnaryExpression ? ((MemberExpression)((UnaryExpression)member).Operand).Member : ((MemberExpression)member).Member;
            
            return Enumerable.Cast<PropertyInfo>(result).ToArray();
        }

        /// <summary>
        /// Using Reflection, this method sets the Entity Property  with a value (Base on the accessPath).
        /// </summary>
        /// <param name="entity">Entity whose properties you want to set</param>
        /// <param name="accessPath">Property Path. E.g.: Car.Person.Name</param>
        /// <param name="value">Value</param>
        public static object SetPropertyValue(IManagedEntity entity, string accessPath, object value) {
            // The first segment is the root entity itself, so the walk starts at index 1. It stops
            // before the last segment, which is the property to set. If any intermediate reference
            // is null, null is returned and nothing is set.
            var accessPathList = ParseAccessPath(accessPath);
            var fatherEntity = entity;
            var childEntity = entity;

            for (int i = 1; i < accessPathList.Count - 1; i++) {
                string propertyName = accessPathList[i];

                childEntity = (IManagedEntity)GetPropertyInfo(propertyName, fatherEntity).GetValue(fatherEntity, null);
                fatherEntity = childEntity;

                if (childEntity == null)
                    return null;
            }

            // Otherwise returns the boxed bool from the PropertyInfo overload.
            var obj = SetPropertyValue(childEntity, GetPropertyInfo(accessPathList.Last(), childEntity), value);
            return obj;
        }

        /// <summary>
        /// Null is assigned directly and counts as success. For an entity-typed property, a new
        /// instance of that type is created with only its primary key set to the value, and it is
        /// attached in place of any existing reference. Other values are converted to the
        /// property's type. False is returned only when the property's type code maps to DBNull in
        /// DbTypeUtils.
        /// </summary>
        public static bool SetPropertyValue(IManagedEntity fatherEntity, PropertyInfo property, object value) {
            if (value == null) {
                property.SetValue(fatherEntity, null, null);
                return true;
            }

            if (property.PropertyType.IsEntityClass()) {
                var type = property.PropertyType;
                IMapping mapping = ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type];

                var entity = (IManagedEntity)property.PropertyType.Assembly.CreateInstance(property.PropertyType.FullName);

                var primaryKeyPropertyInfo = mapping.PrimaryKeyColumn.Column.Property;
                // The target type for the key is derived from the supplied value's type code, not
                // from the key property's declared type.
                var convertType = DbTypeUtils.ReturnType(Type.GetTypeCode(value.GetType()));

                primaryKeyPropertyInfo.SetValue(entity, Convert.ChangeType(value, convertType), null);
                property.SetValue(fatherEntity, entity, null);
            }
            else {
                if (DbTypeUtils.ReturnType(Type.GetTypeCode(property.PropertyType)).Equals(TypeCode.DBNull)) return false;
                
                // The conversion targets the type returned by GetPureType, so enum and TimeSpan
                // checks apply to that type.
                var type = property.PropertyType.GetPureType();

                if (type.IsEnum) {
                    // Enum.ToObject accepts the underlying numeric value, so enums can be set from
                    // integers read from the database.
                    property.SetValue(fatherEntity, System.Enum.ToObject(type, value), null);
                }
                else if (type == typeof (TimeSpan)) {
                    property.SetValue(fatherEntity, Convert.ChangeType(value, type), null);
                }
                else {
                    property.SetValue(fatherEntity, Convert.ChangeType(value, Type.GetTypeCode(type)), null);
                }
            }

            return true;
        }

        /// <summary>
        /// Works like the overload without a manager, with two differences. The DBNull check looks
        /// at the value's type code, not the property's. A byte[] property receives the value
        /// unchanged.
        /// </summary>
        public static bool SetPropertyValue(IEntityManager entityManager, IManagedEntity fatherEntity, PropertyInfo property, object value) {
            if (value == null) {
                property.SetValue(fatherEntity, null, null);
                return true;
            }

            if (property.PropertyType.IsEntityClass()) {
                var type = property.PropertyType;
                Mapping.IMapping mapping = Cfg.ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type];

                var entity = (IManagedEntity)property.PropertyType.Assembly.CreateInstance(property.PropertyType.FullName);

                var primaryKeyPropertyInfo = mapping.PrimaryKeyColumn.Column.Property;
                var convertType = DbTypeUtils.ReturnType(Type.GetTypeCode(value.GetType()));

                primaryKeyPropertyInfo.SetValue(entity, Convert.ChangeType(value, convertType), null);
                property.SetValue(fatherEntity, entity, null);
            }
            else {
                // Compared with the overload above, a value whose own type code maps to DBNull is
                // skipped, so the property keeps its previous value.
                if (DbTypeUtils.ReturnType(Type.GetTypeCode(value.GetType())).Equals(TypeCode.DBNull)) {
                    return false;
                }

                var type = property.PropertyType.GetPureType();

                if (type.IsEnum) {
                    property.SetValue(fatherEntity, System.Enum.ToObject(type, value), null);
                }
                else if (type == typeof(TimeSpan)) {
                    property.SetValue(fatherEntity, Convert.ChangeType(value, type), null);
                }
                else if (type == typeof(byte[])) {
                    // Assigned without conversion, because Convert.ChangeType by type code does
                    // not handle arrays.
                    property.SetValue(fatherEntity, value, null);
                }
                else {
                    property.SetValue(fatherEntity, Convert.ChangeType(value, Type.GetTypeCode(type)), null);
                }
            }

            return true;
        }

        /// <summary>
        /// Normalizes the value according to its declared data type, then converts it to the
        /// property type and assigns it. Null skips normalization and is converted and assigned
        /// directly.
        /// </summary>
        public static void SetEntityValueByDataType(this ColumnAttribute column, IManagedEntity entityInstance, object value, DataType tipoDeDado) {
            if (value == null) {
                SetPropertyValue(entityInstance, column.Property, ExpressionProcessor.ConvertType(value, column.Property.PropertyType));
                return;
            }

            switch (tipoDeDado) {
                case DataType.Decimal:
                case DataType.CPF:
                    // Only digits are kept, so formatting characters in the input are removed
                    // before conversion.
                    value = StringUtils.OnlyNumericChars(value.FormatString());
                    break;
                case DataType.Cnpj:
                case DataType.CEP:
                case DataType.PlacaVeiculo:
                    // Only letters and digits are kept.
                    value = StringUtils.OnlyAlphaNumericChars(value.FormatString());
                    break;
                // The entity serializer's own data types (Veltatec.Serialization DataTypeUtils)
                // carry the value already typed: it is converted as it is.
                case DataType.FLOAT:
                case DataType.INTEGER:
                case DataType.BOOLEAN:
                case DataType.DATETIME:
                case DataType.TIME:
                case DataType.Integer:
                case DataType.NegativeInteger:
                case DataType.ValorNegativo:
                case DataType.Currency:
                case DataType.CPFAntigo:
                    break;
                case DataType.Date:
                case DataType.DateAndTime:
                    // Dates are parsed into DateTime before the final conversion to the property
                    // type.
                    value = ConvertibleUtils.ToDateTime(value);
                    break;
                case DataType.Time:
                case DataType.TimeDuration:
                    // TimeSpan.Parse throws a FormatException on text that is not a valid time
                    // span; nothing here catches it.
                    value = TimeSpan.Parse(value.FormatString());
                    break;
                case DataType.Memo:
                    value = value.FormatString();
                    break;
                default:
                    // Other types are treated as text and cut to the column's Length. If the
                    // column is alphanumeric, only letters and digits are then kept.
                    value = StringUtils.StrMax(value.FormatString(), column.Length);
                    if (column.IsAlphaNumeric) {
                        value = StringUtils.OnlyAlphaNumericChars(value.FormatString());
                    }
                    break;
            }

            SetPropertyValue(entityInstance, column.Property, ExpressionProcessor.ConvertType(value, column.Property.PropertyType));
        }

        /// <summary>
        /// For a lambda returning a.B.C, this returns the column of property B, the member that
        /// holds the final property. A Convert wrapper, present for value types, is unwrapped
        /// first. Null is returned when that owner is not a property.
        /// </summary>
        public static ColumnAttribute GetDeclaringColumn(Expression<Func<object>> expression) {
            if (expression.Body is MemberExpression) {
                var memberExpression = (MemberExpression)((MemberExpression)expression.Body).Expression;

                if (memberExpression.Member is PropertyInfo)
                    return GetColumnAttribute((PropertyInfo)memberExpression.Member);
            }
            else if (expression.Body is UnaryExpression) {
                var memberExpression = (MemberExpression)((MemberExpression)((UnaryExpression)expression.Body).Operand).Expression;
                if (memberExpression.Member is PropertyInfo)
                    return GetColumnAttribute((PropertyInfo)memberExpression.Member);
            }
            return null;
        }

        /// <summary>
        /// Counts the member-access hops from the lambda body toward its root and fails once more
        /// than two are seen. A captured variable is itself a member access on a constant. So for a
        /// captured entity e, () =&gt; e.Name takes two hops and returns true, while () =&gt;
        /// e.Person.Name needs a third hop and returns false.
        /// </summary>
        public static bool IsBaseEntity(Expression<Func<object>> rawExpression) {
            var currentExpression = rawExpression.Body;
            var distance = 1;

            while (currentExpression is MemberExpression || currentExpression is UnaryExpression) {
                if (distance > 2)
                    return false;

                if (currentExpression is MemberExpression) {
                    currentExpression = ((MemberExpression)currentExpression).Expression;
                }
                else {
                    currentExpression = ((MemberExpression)((UnaryExpression)currentExpression).Operand).Expression;
                }

                distance++;
            }
            return true;
        }

        /// <summary>
        /// Drops the first segment and joins the rest with the delimiter, which defaults to the
        /// dialect's TableAliasSeparator. For segments A, B, C the result is B, delimiter, C. A
        /// path with no separator is returned unchanged.
        /// </summary>
        public static string ParseServerMapping(string accessPath, string delimiter = null) {
            delimiter = delimiter ?? ConfigurationEnvironment.UniversalDialect.TableAliasSeparator;

            // The separator is passed to Regex.Split as a pattern, not as literal text. The same
            // applies to every Parse method below.
            var parse = Regex.Split(accessPath, ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator);

            if (parse.Length > 1)
                return parse.Skip(1).Aggregate((i, j) => i + delimiter + j);
            else
                return parse[0];
        }

        /// <summary>
        /// Parse and return Declaring Property (First Property)
        /// </summary>
        /// <param name="accessPath"></param>
        public static string ParseDeclaringProperty(string accessPath) {
            // Returns the first segment. When the separator is absent, the whole path is that
            // segment.
            var delimiter = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;
            var parse = Regex.Split(accessPath, delimiter);

            if (parse.Length > 1)
                return parse.Take(1).Aggregate((i, j) => i + delimiter + j);
            else
                return accessPath;
        }

        /// <summary>
        /// Returns every segment but the last, rejoined with the separator. For segments A, B, C
        /// this gives the path to A.B. A single segment gives an empty string.
        /// </summary>
        public static string ParseDeclaringPath(this string accessPath) {
            var delimiter = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;
            var parse = Regex.Split(accessPath, delimiter);

            if (parse.Length > 1)
                return parse.Take(parse.Length - 1).Aggregate((i, j) => i + delimiter + j);
            else return "";
        }

        /// <summary>
        /// Returns the second segment only, or an empty string when the path has a single segment.
        /// </summary>
        public static string ParseProperty(string accessPath) {
            var delimiter = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;
            var parse = Regex.Split(accessPath, delimiter);

            if (parse.Length > 1)
                return parse.Skip(1).Take(1).Aggregate((i, j) => i + delimiter + j);
            else
                return "";
        }

        /// <summary>
        /// Returns the last segment, or the whole path when it has none.
        /// </summary>
        public static string ParsePropertyName(string accessPath) {
            var delimiter = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator;
            var parse = Regex.Split(accessPath, delimiter);

            if (parse.Length > 1)
                return parse.Skip(parse.Length - 1).Aggregate((i, j) => i + delimiter + j);
            else
                return parse[0];
        }

        /// <summary>
        /// Splits with the separator of the configuration that owns the path's first segment,
        /// rather than the universal dialect used by the other Parse methods.
        /// </summary>
        public static List<String> ParseAccessPath(string accessPath) {
            List<String> parseStr = new List<string>();

            var declaringPropertyName = ParseDeclaringProperty(accessPath);
            Configuration configuration = ConfigurationEnvironment.FindEntityConfiguration(declaringPropertyName);

            string delimiter = configuration.Dialect.InternalAliasSeparator;
            var parse = Regex.Split(accessPath, delimiter);

            foreach (var str in parse) {
                parseStr.Add(str);
            }

            return parseStr;
        }

        /// <summary>
        /// Returns every prefix of the path, built with a fresh UniversalDialect's separator. For
        /// segments A, B, C this gives A, then A joined to B, then all three.
        /// </summary>
        public static List<String> ParseAccessPathIncremental(string accessPath) {
            List<String> parseStr = new List<string>();

            UniversalDialect univDialect = new UniversalDialect();
            {
                string delimiter = univDialect.InternalAliasSeparator;
                var parse = Regex.Split(accessPath, delimiter);

                StringBuilder accessPathBuilder = new StringBuilder();
                foreach (var str in parse) {
                    accessPathBuilder.Append(str);
                    parseStr.Add(accessPathBuilder.ToString());
                    accessPathBuilder.Append(delimiter);
                }
            }

            return parseStr;
        }

        /// <summary>
        /// Reads the value at the end of an access path, walking the middle segments from the root.
        /// It returns null as soon as an intermediate reference is null.
        /// </summary>
        public static object GetPropertyValue(this IManagedEntity entity, string accessPath) {
            List<string> propertyPath = ParseAccessPath(accessPath);
            IManagedEntity fatherEntity = entity;
            IManagedEntity childEntity = entity;

            // iterating the access path list and validating the property value equal to null
            // ex.: Carro.Cadastrador.EntidadeDominio.Usuario
            // if Carro != null, then set father = Carro, (Carro == Child);
            // if Cadastrador != null, children = Cadastrador;
            // So on...
            for (int i = 1; i < propertyPath.Count - 1; i++) {
                string propertyName = propertyPath[i];

                childEntity = (IManagedEntity)GetPropertyInfo(propertyName, fatherEntity).GetValue(fatherEntity, null);
                fatherEntity = childEntity;

                if (childEntity == null)
                    return null;
            }

            // Getting the last value of the list. With that we got the attribute name to pass to getValue of reflection func.
            string propertyNameFinal = propertyPath.Last();
            // A one-segment path, just the root type name, leaves the loop unrun. This check then
            // returns the entity itself instead of looking the name up as a property.
            if (propertyNameFinal == entity.GetType().Name) { // return the entity itself
                return entity;
            }

            try {
                // Tries the mapped property first. If the name is not mapped, the catch falls back
                // to plain reflection on the runtime type.
                return GetPropertyInfo(propertyNameFinal, childEntity).GetValue(childEntity, null);
            }
            catch {
                var propertyInfo = childEntity.GetType().GetProperty(propertyNameFinal);
                return propertyInfo.GetValue(childEntity, null);
            }
        }

        public static string GetDirectAccessPath(IManagedEntity entityInstance, ColumnAttribute columnAttribute) {
            return GetDirectAccessPath(entityInstance.GetType(), columnAttribute);
        }

        /// <summary>
        /// Builds a two-segment path: the type's short name, the universal separator, then the
        /// column's property name.
        /// </summary>
        public static string GetDirectAccessPath(Type type, ColumnAttribute columnAttribute) {
            return type.Name + ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + columnAttribute.Property.Name;
        }

        /// <summary>
        /// Builds growing prefixes from the root, first the root plus segment two, and so on. Each
        /// prefix must resolve to a primary-key column. For A, B, C it checks A-B, then A-B-C. A
        /// single segment is treated as a key.
        /// </summary>
        public static bool IsPrimaryKey(string accessPath) {
            var parse = Regex.Split(accessPath, ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator);
            if (parse.Length < 1) {
                throw new Exception("Invalid AccessPath.");
            }

            var accessPathBuilder = new StringBuilder(parse[0]);
            foreach (var str in parse.Skip(1)) {
                accessPathBuilder.Append(ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator).Append(str);
                var columnAttribute = GetColumnAttribute(accessPathBuilder.ToString());

                if (!columnAttribute.IsPrimaryKey) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same check as the overload above, but every prefix is resolved against the given
        /// configuration.
        /// </summary>
        public static bool IsPrimaryKey(string accessPath, Configuration configuration) {
            var parse = Regex.Split(accessPath, ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator);
            if (parse.Length < 1) {
                throw new Exception("Invalid AccessPath.");
            }

            var accessPathBuilder = new StringBuilder(parse[0]);
            foreach (var str in parse.Skip(1)) {
                accessPathBuilder.Append(ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator).Append(str);
                var columnAttribute = GetColumnAttribute(accessPathBuilder.ToString(), configuration);

                if (!columnAttribute.IsPrimaryKey) {
                    return false;
                }
            }

            return true;
        }

        public static String[] GetAccessPaths(IManagedEntity entityInstance) {
            // Produces one two-segment path per mapped column of the entity's runtime type.
            return GetAccessPaths(entityInstance, entityInstance.Configuration.Mappings[entityInstance.GetType()].ColumnNameToColumn.Values);
        }

        public static String[] GetAccessPathsPrimaryKey(this IManagedEntity entityInstance) {
            return GetAccessPaths(entityInstance, Configuration.GetKeyColumnsDictionary(entityInstance.GetType()).Values);
        }

        public static string[] GetAccessPathsPrimaryKeyPrimitive(this IManagedEntity entityInstance) {
            var entityKeyProperties = Configuration.GetKeyProperties(entityInstance.GetType());
            // Uses the member access paths stored with the key properties. These can run deeper
            // than the two-segment paths built by GetAccessPaths.
            return entityKeyProperties.AsEnumerable().Select(x => x.Value.MemberAccessPath).ToArray();
        }

        public static String[] GetAccessPathsPrimitive(IManagedEntity entityInstance) {
            return GetAccessPaths(entityInstance, entityInstance.Configuration.Mappings[entityInstance.GetType()].PrimitiveColumns.Values);
        }

        public static String[] GetAccessPathsForeignKey(IManagedEntity entityInstance) {
            return GetAccessPaths(entityInstance, entityInstance.Configuration.Mappings[entityInstance.GetType()].ForeignKeys);
        }

        /// <summary>
        /// Counts the columns first to size the array, so the sequence is enumerated twice. The
        /// order follows the enumeration of the columns.
        /// </summary>
        public static String[] GetAccessPaths(IManagedEntity entityInstance, IEnumerable<ColumnAttribute> columns) {
            string[] columnNames = new string[columns.Count()];

            int i = 0;
            foreach (var column in columns) {
                columnNames[i] = GetDirectAccessPath(entityInstance, column);
                i++;
            }

            return columnNames;
        }

        public static String[] GetAccessPaths(IManagedEntity entityInstance, IDictionary<String, BelongsToAttribute> columns) {
            String[] columnNames = new String[columns.Count];

            int i = 0;
            foreach (var column in columns.Values) {
                columnNames[i] = GetDirectAccessPath(entityInstance, column);
                i++;
            }

            return columnNames;
        }

        public static T SetPrimaryKey<T>(this T entity, string primaryKey) where T : IManagedEntity {
            return SetPrimaryKey<T>(entity, primaryKey, false);
        }

        /// <summary>
        /// Collects the paths of every primary-key column, descending into key-typed nested
        /// entities, and splits the key on '|'. The literal text "null" becomes a null value.
        /// Values are assigned to the paths in the order the set enumerates them. makeLoaded then
        /// marks the entity as loaded.
        /// </summary>
        public static T SetPrimaryKey<T>(this T entity, string primaryKey, bool makeLoaded) where T : IManagedEntity {
            var columns = new HashSet<string>();
            // This call also creates and attaches any missing nested key entities, so the walk
            // below finds them non-null.
            GetAllAccessPaths(entity, columns, x => x.IsPrimaryKey);

            string[] key = primaryKey.Split('|');
            for (int i = 0; i < key.Length; i++) {
                if (key[i] == "null") {
                    key[i] = null;
                }
            }

            int j = 0;
            foreach (string column in columns) {
                var accessPathList = ParseAccessPath(column);
                IManagedEntity fatherEntity = entity;
                IManagedEntity entityChild = entity;

                // Walks from the root to the entity that owns the key column, as SetPropertyValue
                // does. Here a null link throws instead of returning.
                for (int i = 1; i < accessPathList.Count - 1; i++) {
                    string propertyName = accessPathList[i];

                    entityChild = (IManagedEntity)GetPropertyInfo(propertyName, fatherEntity).GetValue(fatherEntity, null);
                    fatherEntity = entityChild;

                    if (entityChild == null)
                        throw new Exception("Entity instance is null, impossible to set primary key.");
                }

                var si = GetPropertyInfo(accessPathList.Last(), entityChild);
                // Each value is converted to the key property's type before the assignment.
                SetPropertyValue(entityChild, si, ConvertUtils.ConvertType(key[j], si.PropertyType));
                j++;
            }

            if (makeLoaded) {
                entity.MakeLoaded();
            }

            return entity;
        }

        /// <summary>
        /// Collects access paths for the entity's columns, rooted at the runtime type name, into
        /// the given set or a new one. By default every column is included.
        /// </summary>
        public static HashSet<string> GetAllAccessPaths(this IManagedEntity entity, HashSet<string> accessPaths = null, Predicate<ColumnAttribute> predicate = null) {
            if (entity == null) {
                throw new Exception("Can't get all access paths from a null entity.");
            }

            if (accessPaths == null) {
                accessPaths = new HashSet<string>();
            }

            if (predicate == null) {
                predicate = (x) => true;
            }

            GetAllAccessPaths(entity, accessPaths, entity.GetType().Name, predicate);

            return accessPaths;
        }

        /// <summary>
        /// For each column that passes the predicate, an entity-typed property is descended into,
        /// and any other property is added as a path. Descending creates and attaches a new
        /// instance when the property is null, so the walk changes the entity graph. An
        /// entity-typed column that fails the predicate is skipped entirely.
        /// </summary>
        private static void GetAllAccessPaths(this IManagedEntity entity, HashSet<string> accessPaths, string accessPath, Predicate<ColumnAttribute> predicate) {
            var name = entity.GetType();
            IMapping table = entity.Configuration.Mappings[name];

            foreach (var column in table.ColumnNameToColumn.Values) {
                string name2 = column.Property.Name;
                string fullAccessPath = accessPath + ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + name2;

                if (column.Property.PropertyType.IsEntityClass() && predicate(column)) {
                    var newEntity = (IManagedEntity)column.Property.GetValue(entity, null);
                    if (newEntity == null) {
                        newEntity = ManagedEntityUtils.InitializeEntity<IManagedEntity>(column.Property.PropertyType);
                        column.Property.SetValue(entity, newEntity, null);
                    }
                    GetAllAccessPaths(newEntity, accessPaths, fullAccessPath, predicate);
                }
                else if (predicate(column)) {
                    accessPaths.Add(fullAccessPath);
                }
            }
        }

        /// <summary>
        /// Each boolean expression is processed into a criterion and added to a single conjunction.
        /// With no expressions, the result holds an empty conjunction.
        /// </summary>
        public static DetachedCriteria GetCriteria(params Expression<Func<bool>>[] expressions) {
            DetachedCriteria result = new DetachedCriteria();
            result.Conjunction = Restrictions.Conjunction();

            foreach (var exp in expressions) {
                AbstractExpression expCollection = ExpressionProcessor.ProcessExpression(exp);
                result.Conjunction.Add(expCollection);
            }

            return result;
        }

        #endregion

        #region QueryObject Methods

        /// <summary>
        /// Builds a plain SELECT over the query's selected column names and the entity's table
        /// name. The WHERE clause comes from the criteria when present.
        /// </summary>
        public static string GetSelectQuery(this IEntityManager entityManager, QueryCommand query) {
            // ToSqlString is called before SelectFieldsCollection is read, and its returned string
            // is discarded.
            query.ToSqlString();

            var columnString = new StringBuilder();
            foreach (KeyValuePair<string, Field> kvp in query.SelectFieldsCollection) {
                columnString.Append(String.Format("{0},", kvp.Value.ColumnName));
            }
            // Removes the trailing comma. With no fields, the column list is left empty.
            if (columnString.Length > 0) {
                columnString.Remove(columnString.Length - 1, 1);
            }

            StringBuilder select = new StringBuilder();
                          select.Append(String.Format("SELECT {0} FROM {1}", columnString, query.EntityInstance.TableAttribute.Name));
            if (query.Criteria != null) { 
                // The criteria are rendered from a copy made with table names printed as aliases,
                // and that copy supplies the WHERE text.
                var clone = DetachedCriteria.SetPrintTableNameAsAlias(query.Criteria, true);

                select.Append(" WHERE " + clone.ToSqlString());
            }

            return select.ToString();
        }

        #endregion
    }

}
