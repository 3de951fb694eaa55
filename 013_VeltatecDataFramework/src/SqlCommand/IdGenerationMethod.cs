/*
 * Builds and runs the SQL that yields a key for a newly inserted entity. GetMaxIdCommand reads the
 * primary key column and table name from the entity's mapping. It collects the entity's secondary
 * key values through an InsertCommand that is never executed, and turns them into AND filters on a
 * COALESCE(MAX(key), 0) select. GetMaxId runs that select and takes one off the result, so it
 * returns the highest existing key rather than the next one. GetIdentityId instead runs the
 * dialect's own identity query as a scalar.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Text;

using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Dialect;
using Veltatec.Data.Framework.Enum;

using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Veltatec.Data.Framework.SqlCommand {

    public class IdGenerationMethod {

        /// <summary>
        /// The query text comes only from the dialect's IdentityCommand. The entity still has to be
        /// mapped, because the mapping lookup runs first and fails for an unmapped type.
        /// </summary>
        public static double GetIdentityId(IEntityManager entityManager, IManagedEntity entityInstance) {
            try {
                IMapping mapping = entityManager.Configuration.Mappings[entityInstance.GetType()];
                string primaryKeyFieldName = mapping.PrimaryKeyColumn.Column.Name;
                string tableName = mapping.Table.Name;

                string commandStr = entityManager.Configuration.Dialect.IdentityCommand;

                return Convert.ToDouble(DataModule.ExecuteScalar(entityManager, commandStr));

            } catch {
                throw;
            }
        }

        /// <summary>
        /// Wraps the max-id select in parentheses so it can be embedded as a scalar subquery inside
        /// another statement.
        /// </summary>
        public static string GetMaxIdCommandSubSelect(IEntityManager entityManager, IManagedEntity entityInstance) {
            try {
                return $"({GetMaxIdCommand(entityManager, entityInstance)})";
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Example: key ID, table ORDERS and one secondary key COMPANY holding 3 give "SELECT
        /// M.MAXID FROM (SELECT COALESCE(MAX(ID), 0) + 1 AS MAXID FROM ORDERS WHERE 1=1 AND COMPANY
        /// = &lt;literal of 3&gt; ) AS M". An empty table or filter yields 1, or 0 when isIncrement
        /// is false.
        /// </summary>
        public static string GetMaxIdCommand(IEntityManager entityManager, IManagedEntity entityInstance, string parameterName = null, bool isIncrement = true) {
            try {
                IMapping mapping = entityManager.Configuration.Mappings[entityInstance.GetType()];
                string primaryKeyFieldName = mapping.PrimaryKeyColumn.Column.Name;
                string tableName = mapping.Table.Name;

                StringBuilder where = new StringBuilder();

                // This command is only a source of secondary key fields and their parameter
                // values; nothing runs it.
                InsertCommand command = new InsertCommand(entityManager, entityInstance);

                FieldValueDictionary secondaryKeys = command.GetSecondaryKeyFields(entityInstance, false);
                // Each secondary key adds one "AND column = literal" filter. The value is taken
                // from the command's parameter of the same name and rendered as SQL text by
                // DbTypeUtils according to its runtime type. WHERE 1=1 lets every filter start
                // with AND.
                foreach (KeyValuePair<string, FieldValueItem> keyValuePair in secondaryKeys) {
                    object value;
                    if (command.Parameters != null) {
                        value = command.Parameters[keyValuePair.Key].Value;
                    } else {
                        value = keyValuePair.Key;
                    }
                    where.Append($"AND {keyValuePair.Key} = {DbTypeUtils.GetSqlStringValue(value, null, DbTypeUtils.ReturnDbType(value.GetType()))} ");
                }

                string commandStr;
                // Dialects that insert using a scalar get a plain select. The others may prefix
                // the select with "<parameterName> = ", which assigns the result to a variable or
                // parameter instead of returning a row.
                if (entityManager.Configuration.Dialect.IsInsertUsingScalar) {
                    commandStr = string.Format(
                                  $"SELECT M.MAXID FROM (SELECT COALESCE(MAX({primaryKeyFieldName}), 0) {(isIncrement ? "+ 1 " : "")}AS MAXID FROM {tableName} WHERE 1=1 {where}) AS M",
                                  new object[] { });
                } else {
                    commandStr = string.Format(
                                  $"SELECT {(parameterName == null ? string.Empty : parameterName + " = ")} M.MAXID FROM " +
                                  $"(SELECT COALESCE(MAX({primaryKeyFieldName}), 0) {(isIncrement ? "+ 1 " : "")}" +
                                  $"AS MAXID FROM {tableName} WHERE 1=1 {where}) AS M",
                                  new object[] { });
                }

                return commandStr;

            } catch {
                throw;
            }
        }

        /// <summary>
        /// The command's "+ 1" and the "- 1" here cancel out. A table whose highest matching key is
        /// 41 gives 42 - 1 = 41, and an empty one gives 1 - 1 = 0.
        /// </summary>
        public static double GetMaxId(IEntityManager entityManager, IManagedEntity entityInstance) {
            return Convert.ToDouble(DataModule.ExecuteScalar(entityManager, GetMaxIdCommand(entityManager, entityInstance))) - 1d;
        }

        /// <summary>
        /// A property whose type is an entity class yields the incremental key of the referenced
        /// entity. A null reference fails at parent.GetType(). Any other property yields its own
        /// value on entityInstance.
        /// </summary>
        private static object GetKeyId(IEntityManager entityManager, IManagedEntity entityInstance, PropertyInfo property) {
            try {
                IMapping mapping;
                if (DbTypeUtils.IsEntityClass(property.PropertyType)) {
                    object parent = property.GetValue(entityInstance, null);
                    mapping = entityManager.Configuration.Mappings[parent.GetType()];
                    PropertyInfo property2 = ManagedEntityUtils.GetIncrementalKeyAttribute(mapping).Column.Property;
                    return property2.GetValue(parent, null);
                }
                mapping = entityManager.Configuration.Mappings[entityInstance.GetType()];
                return property.GetValue(entityInstance, null);
            } catch {
                throw;
            }
        }
    }
}
