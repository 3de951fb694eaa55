/*
 * Builds and runs an INSERT for one managed entity, then writes the resulting key back into it.
 * Into creates the command, rejects read-only views and fills the INTO clause and the initial
 * field set. The Values overloads then narrow the fields through the base Fields method.
 * ToSqlString joins the dialect's fragments around the quoted field list and the values. Execute
 * runs the statement and takes the key from an output parameter, the scalar result or a follow-up
 * max or identity query. It sets the primary key, refreshes MD5 or verification data, marks the
 * entity loaded and logs. On failure it clears the key and rethrows with the SQL text.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Enum;

namespace Veltatec.Data.Framework.SqlCommand {

    public class InsertCommand : FieldBasedCommand {

        /// <summary>
        /// The constructor alone leaves IntoClause empty; Into is what fills it, so a command built
        /// directly renders no INTO part.
        /// </summary>
        public InsertCommand(IEntityManager entityManager, IManagedEntity entityInstance, bool isParameterized = true)
            : base(entityManager, entityInstance, isParameterized) {
            IntoClause = new List<string>();
        }

        /// <summary>
        /// Holds the dialect's INTO keyword followed by " &lt;table name&gt;". ToSqlString joins
        /// these fragments through ClauseListToString.
        /// </summary>
        private List<string> IntoClause {
            get;
            set;
        }

        /// <summary>
        /// Order matters here: the view check runs before any clause is built, and
        /// InitFields(mapping, true) runs last so the field set is complete for the mapped table.
        /// </summary>
        public static InsertCommand Into(IEntityManager entityManager, IManagedEntity entityInstance, bool isParameterized = true) {
            try {

                InsertCommand insertCommand = new InsertCommand(entityManager, entityInstance, isParameterized);
                IMapping mapping = entityManager.Configuration.Mappings[entityInstance.GetType()];

                // A view can be inserted into only when its mapping sets AllowWrite.
                // ExceptionHelper.ThrowException builds the exception, and the throw here raises
                // it.
                if (mapping.Table.IsView && !mapping.Table.AllowWrite) {
                    throw ExceptionHelper.ThrowException("The entity '{0}' is for Query only.", entityInstance.GetType().FullName);
                }

                Dialect.Dialect dialect = entityManager.Configuration.Dialect;

                insertCommand.IntoClause.Add(dialect.GetIntoClause());
                insertCommand.IntoClause.Add(string.Format(" {0}", mapping.Table.Name));

                insertCommand.InitFields(mapping, true);

                return insertCommand;
            } catch {
                throw;
            }
        }

        public InsertCommand Values<T>(params Expression<Func<T, object>>[] expressions) {
            return this.Values<T>((IEnumerable<Expression<Func<T, object>>>)expressions);
        }

        /// <summary>
        /// The lambdas are resolved to properties of the command's entity Type and handed to
        /// Fields. The cast is needed because Fields is declared to return the base
        /// FieldBasedCommand.
        /// </summary>
        public InsertCommand Values<T>(IEnumerable<Expression<Func<T, object>>> expressions) {
            PropertyInfo[] properties = ManagedEntityUtils.ExpressionsArrayToPropertyInfo(Type, expressions);

            return (InsertCommand)Fields(properties, true);
        }

        public InsertCommand Values(params Expression<Func<object>>[] expressions) {
            return Values((IEnumerable<Expression<Func<object>>>)expressions);
        }

        /// <summary>
        /// An empty list returns the command unchanged and keeps the fields set by Into. The
        /// generic and string-path Values&lt;T&gt; overloads pass their input straight to Fields
        /// without this check.
        /// </summary>
        public InsertCommand Values(IEnumerable<Expression<Func<object>>> expressions) {
            if (expressions.Count() > 0) {
                PropertyInfo[] properties = ManagedEntityUtils.ExpressionsArrayToPropertyInfo(Type, expressions);

                return (InsertCommand)Fields(properties, true);
            } else {
                return this;
            }
        }

        /// <summary>
        /// T is not used; the paths are resolved against the command's own entity Type.
        /// </summary>
        public InsertCommand Values<T>(params string[] accessPathArray) {
            PropertyInfo[] properties = ManagedEntityUtils.ExpressionsArrayToPropertyInfo(Type, accessPathArray);

            return (InsertCommand)Fields(properties, true);
        }

        public InsertCommand Values(params string[] accessPathArray) {
            if (accessPathArray.Length > 0) {
                PropertyInfo[] properties = ManagedEntityUtils.ExpressionsArrayToPropertyInfo(Type, accessPathArray);

                return (InsertCommand)Fields(properties, true);
            } else {
                return this;
            }
        }

        /// <summary>
        /// An explicit key already set on the entity wins. Otherwise Max and any unknown method
        /// read the highest key, and Identity reads the dialect's identity query. Returns null when the entity
        /// has no incremental key.
        /// </summary>
        private object GetIncrementalKeyValue() {
            try {
                IncrementalKeyAttribute incrementalKeyAttribute = ManagedEntityUtils.GetIncrementalKeyAttribute(EntityManager.Configuration.Mappings[Type]);

                if (incrementalKeyAttribute != null) {
                    if (incrementalKeyAttribute.Column.Property.GetValue(EntityInstance, null) != null) {
                        return incrementalKeyAttribute.Column.Property.GetValue(EntityInstance, null);
                    }

                    switch (incrementalKeyAttribute.GenerationMethod) {
                        case IdGenerationMethodEnum.Max:
                            // GetMaxId returns the current highest key. Because this runs after
                            // the insert, it reads the key of the row just written among rows with
                            // the same secondary key values.
                            return IdGenerationMethod.GetMaxId(EntityManager, EntityInstance);
                        case IdGenerationMethodEnum.Identity:
                            return IdGenerationMethod.GetIdentityId(EntityManager, EntityInstance);
                        default:
                            return IdGenerationMethod.GetMaxId(EntityManager, EntityInstance);
                    }
                }

                return null;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// prop stays null until a key has been written into the entity, so the catch block clears
        /// the key only when this call set it.
        /// </summary>
        public int Execute() {
            PropertyInfo prop = null;
            try {
                IMapping mapping = EntityManager.Configuration.Mappings[Type];
                int num;
                object value = null;

                ICollection<DbParameter> parameters = null;

                // Parameters is null for a non-parameterized command, and the statement is then
                // run with null parameters.
                if (Parameters != null) {
                    parameters = Parameters.Values;
                }

                Dialect.Dialect dialect = EntityInstance.Configuration.Dialect;
                IncrementalKeyAttribute incrementalKeyAttribute = ManagedEntityUtils.GetIncrementalKeyAttribute(mapping);

                // Output-parameter path: the key comes back through a parameter named exactly
                // after the incremental key column.
                if (incrementalKeyAttribute != null && dialect.HasOutputParameter) {
                    string parameterName = string.Format("{0}", incrementalKeyAttribute.Column.Name);

                    DbParameter pm = null;
                    // If the key was already bound as an input value, that parameter becomes
                    // InputOutput so the database can still return the key. Otherwise an
                    // output-only parameter is added with the DbType of the key property.
                    if (Parameters.ContainsKey(parameterName)) {
                        pm = Parameters[parameterName];
                        pm.Direction = ParameterDirection.InputOutput;
                    } else {
                        pm = DataModule.CreateParameter(EntityManager, parameterName, DbTypeUtils.ReturnDbType(incrementalKeyAttribute.Column.Property.PropertyType), null, null);
                        pm.Direction = ParameterDirection.Output;
                        Parameters.Add(parameterName, pm);
                    }

                    // For Identity keys the value is read from the output parameter after
                    // execution and converted to the key property's type.
                    if (Parameters.Count > 0 && incrementalKeyAttribute.GenerationMethod == IdGenerationMethodEnum.Identity) {
                        num = DataModule.ExecuteStatement(EntityManager, ToSqlString(), parameters, EntityManager.Configuration.Dialect.IsInsertUsingScalar);
                        value = ConvertUtils.ConvertType(Parameters[parameterName].Value, incrementalKeyAttribute.Column.Property.PropertyType);
                    } else {
                        num = DataModule.ExecuteStatement(EntityManager, ToSqlString(), parameters, EntityManager.Configuration.Dialect.IsInsertUsingScalar);

                        // A scalar-insert dialect reports the key as the number ExecuteStatement
                        // returns. That number is both the key and this method's return value.
                        if (EntityManager.Configuration.Dialect.IsInsertUsingScalar) {
                            value = num;
                        } else {
                            value = ConvertUtils.ConvertType(Parameters[parameterName].Value, incrementalKeyAttribute.Column.Property.PropertyType);
                        }
                    }
                } else {
                    // No incremental key, or a dialect without output parameters: insert first,
                    // then compute the key afterwards. GetIncrementalKeyValue returns null when
                    // the entity has no incremental key.
                    string sqlToPrint = ToSqlString();
                    num = DataModule.ExecuteStatement(EntityManager, sqlToPrint, parameters, EntityManager.Configuration.Dialect.IsInsertUsingScalar);
                    value = GetIncrementalKeyValue();
                }

                // The value goes into the mapping's PrimaryKeyColumn property, and prop is
                // recorded so a later failure can undo it.
                if (value != null) {
                    prop = mapping.PrimaryKeyColumn.Column.Property;

                    // Scalar results are converted to the property type here; the output-parameter
                    // values were already converted above.
                    if (EntityManager.Configuration.Dialect.IsInsertUsingScalar) {
                        object propValue = ConvertUtils.ConvertType(value, prop.PropertyType);
                        prop.SetValue(EntityInstance, propValue, null);
                    } else {
                        prop.SetValue(EntityInstance, value, null);
                    }
                }

                // Row MD5 is refreshed only when the configuration enables it and the table has a
                // column named "MD5". Table verification follows when it is enabled and there is a
                // column named "Identity".
                if (EntityManager.Configuration.IsApplyMd5 && mapping.ColumnNameToColumn.ContainsKey("MD5")) {
                    EntityManager.SetEntityRowMd5<IManagedEntity>(EntityInstance, false);
                }

                if (EntityManager.Configuration.IsApplyMd5 && mapping.ColumnNameToColumn.ContainsKey("Identity")) {
                    EntityManager.ExecuteTableVerify<IManagedEntity>(EntityInstance, true);
                }

                // The lookup is by name, so the entity type needs a writable public IsLoaded
                // property, or GetProperty returns null and this line throws.
                EntityInstance.GetType().GetProperty("IsLoaded").SetValue(EntityInstance, true, null);
                HandleLog();
                return num;
            } catch (Exception ex) {
                // The key written by this call is reset to null, so the entity does not keep a key
                // from an insert that failed.
                try {
                    if (prop != null) {
                        prop.SetValue(EntityInstance, null, null);
                    }

                    // A non-parameterized copy is built only for its SQL text, which shows literal
                    // values in the error message. Building it can itself throw.
                    InsertCommand command = InsertCommand.Into(EntityManager, EntityInstance, false);

                    // The dialect decides from the database message whether a key was violated.
                    // That case becomes a ConflictingKeysException naming the table's description
                    // and name; every other error is wrapped with its message and the SQL.
                    if (EntityInstance.Configuration.Dialect.IsMessageErrorKeyViolated(ex.Message)) {
                        throw new ConflictingKeysException(EntityInstance, string.Format("Um registro com o mesmo código ja existe. Tabela: {0}({1})\n{2}", new object[] { EntityInstance.TableAttribute.Description, EntityInstance.TableAttribute.Name, ex.Message }));
                    }

                    throw new Exception(string.Format("Erro: {0}\n{1}", ex.Message, command.ToSqlString()));
                } catch {
                    throw;
                }
            }
        }

        /// <summary>
        /// generatePk is ignored for ordinary columns; the column attribute adds itself to
        /// FieldValueCollection.
        /// </summary>
        protected override void HandleField(ColumnAttribute attribute, IManagedEntity entityInstance, bool generatePk) {
            attribute.InsertAddField(this, FieldValueCollection, entityInstance);
        }

        /// <summary>
        /// Key columns receive generatePk, so the attribute itself decides whether a generated key
        /// value enters the values list.
        /// </summary>
        protected override void HandlePrimaryKeyField(FieldValueDictionary fieldsValuesClause, IncrementalKeyAttribute attribute, IManagedEntity entityInstance, bool generatePk) {
            attribute.InsertAddField(this, fieldsValuesClause, entityInstance, generatePk);
        }

        protected override void HandleSecondaryKeyField(FieldValueDictionary fieldsValuesClause, CompositeKeyPartAttribute attribute, IManagedEntity entityInstance, bool generatePk) {
            attribute.InsertAddField(this, fieldsValuesClause, entityInstance, generatePk);
        }

        /// <summary>
        /// Result shape: &lt;dialect insert prefix for the key column&gt; INTO &lt;table&gt;
        /// (&lt;quoted fields&gt;)&lt;dialect values clause&gt; (&lt;values&gt;) &lt;dialect return
        /// statement&gt;. Without an incremental key, both the key column and identityParamName are
        /// passed as null.
        /// </summary>
        public override string ToSqlString() {
            try {
                IMapping mapping = EntityManager.Configuration.Mappings[Type];

                Dialect.Dialect dialect = EntityManager.Configuration.Dialect;
                string identityParamName = null;
                IncrementalKeyAttribute IncrementalKeyAttribute = ManagedEntityUtils.GetIncrementalKeyAttribute(mapping);
                if (IncrementalKeyAttribute != null) {
                    identityParamName = string.Format("{0}", IncrementalKeyAttribute.Column.Name);
                }
                string text = dialect.GetInsertClause(IncrementalKeyAttribute?.Column) + ClauseListToString(IntoClause) + " (" + GetFieldsQuoted() + ")" + dialect.GetValuesClause(identityParamName) + " (" + GetFieldsValues() + ") " + dialect.InsertReturnStatement(EntityManager, EntityInstance, IncrementalKeyAttribute, identityParamName);

                return text;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// The log copy is non-parameterized, so its SQL carries literal values instead of
        /// parameter names.
        /// </summary>
        public override FieldBasedCommand GetLogCommand() {
            InsertCommand insertCommand = InsertCommand.Into(EntityManager, EntityInstance, false);

            return insertCommand;
        }
    }
}
