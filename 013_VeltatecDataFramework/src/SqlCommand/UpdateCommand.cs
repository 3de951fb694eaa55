/*
 * Builds and runs a SQL UPDATE for one managed entity. Update creates the command with "UPDATE
 * table SET" tokens and a WHERE conjunction with one equality term for each key field. The Set
 * overloads limit the SET list to chosen properties; otherwise InitFields fills it with the
 * secondary-key columns and every non-primary-key column. Where replaces the filter, while
 * WhereAnd and WhereOr pass to the base class. Execute runs the SQL, refreshes the MD5 column,
 * marks the entity loaded and logs. If the update fails, it rebuilds the SQL without parameters
 * for the error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Reflection;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Data;
using System.Data.Common;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.SqlCommand
{
    /// <summary>
    /// Represents an Update command.
    /// </summary>
    public class UpdateCommand : FilterableCommand
    {
        /// <summary>
        /// Leading tokens of the statement, which ToSqlString joins with ClauseListToString.
        /// </summary>
        private List<string> UpdateClause { get; set; }
        /// <summary>
        /// Set once any Set overload runs, even with an empty list. From then on, InitFields is
        /// skipped while FieldValueCollection is non-null.
        /// </summary>
        private bool usesSet = false;
        /// <summary>
        /// Only the non-generic Set overloads store these. GetLogCommand and the error path use
        /// them to rebuild the same SET list on a new command.
        /// </summary>
        private IEnumerable<Expression<Func<object>>> SetExpressions { get; set; }
        private string[] SetAccessPaths { get; set; }

        public UpdateCommand(IEntityManager entityManager, IManagedEntity entityInstance, bool isParameterized = true)
            : base(entityManager, entityInstance, isParameterized)
        {
            UpdateClause = new List<string>();
        }

        public static UpdateCommand Update(IEntityManager entityManager, IManagedEntity entityInstance, bool isParameterized = true)
        {
            try
            {
                UpdateCommand updateCommand = new UpdateCommand(entityManager, entityInstance, isParameterized);
                // The mapping is looked up by the runtime type. A view can only be updated when
                // its TableAttribute has AllowWrite.
                IMapping mapping = entityManager.Configuration.Mappings[entityInstance.GetType()];
                if (mapping.Table.IsView && !mapping.Table.AllowWrite)
                {
                    throw ExceptionHelper.ThrowException("The entity '{0}' is for Query only.", entityInstance.GetType().FullName);
                }
                // Each token except "UPDATE" carries its own leading space.
                updateCommand.UpdateClause.Add("UPDATE");
                updateCommand.UpdateClause.Add(string.Format(" {0}", mapping.Table.Name));
                updateCommand.UpdateClause.Add(" SET");
                updateCommand.WhereClause.Add(" WHERE ");
                // The key fields and their current values become the WHERE terms.
                FieldValueDictionary clauseFieldsDictionary = updateCommand.GetKeyFields(entityInstance, false);

                foreach (KeyValuePair<string, FieldValueItem> item in clauseFieldsDictionary)
                {
                    // The conjunction is created on the first key field only, so an entity with no
                    // key fields leaves it null.
                    if (updateCommand.WhereCriteria.Conjunction == null)
                    {
                        updateCommand.WhereCriteria.Conjunction = new Conjunction();
                    }
                    // The table name is the alias of each equality term, because the UPDATE gives
                    // the table no alias.
                    SimpleExpression sEx = Restrictions.Eq(entityInstance.TableAttribute.Name, item.Value.Name, item.Value.FieldValue);
                    sEx.EntityManager = entityManager;
                    updateCommand.WhereCriteria.Conjunction.Add(sEx);
                }
                return updateCommand;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The SET list is the secondary-key properties followed by the mapped non-primary-key
        /// columns. Primary-key columns never enter it. generatePk is not used.
        /// </summary>
        public override void InitFields(IMapping mapping, bool generatePk)
        {
            try
            {
                var skeyProps = mapping.SecondaryKeyColumns.Values.Select(x => x.Column.Property);
                var colProps = mapping.OnlyColumnProperties.Values.Select(x => x.Property);
                this.Fields(skeyProps.Concat(colProps).ToArray());
            }
            catch
            {
                throw;
            }
        }

        public UpdateCommand Set<T>(params Expression<Func<T, object>>[] expressions)
        {
            // Select turns the array into an IEnumerable, so the call reaches the IEnumerable
            // overload. Passing the array itself would pick this params overload again.
            return this.Set<T>(expressions.Select(x => x));
        }

        public UpdateCommand Set<T>(IEnumerable<Expression<Func<T, object>>> expressions)
        {
            usesSet = true;
            // Count() enumerates the sequence. An empty set of expressions still sets usesSet but
            // adds no fields.
            if (expressions.Count() > 0)
            {
                // Each expression is resolved to a PropertyInfo of the command's entity Type, and
                // those become the SET fields.
                PropertyInfo[] properties = ManagedEntityUtils.ExpressionsArrayToPropertyInfo<T>(Type, expressions);
                return (UpdateCommand)Fields(properties);
            }

            return this;
        }

        public UpdateCommand Set(params Expression<Func<object>>[] expressions)
        {
            return Set(expressions.Select(x => x));
        }

        public UpdateCommand Set(IEnumerable<Expression<Func<object>>> expressions)
        {
            usesSet = true;
            if (expressions.Count() > 0)
            {
                SetExpressions = expressions;
                PropertyInfo[] properties = ManagedEntityUtils.ExpressionsArrayToPropertyInfo(Type, expressions);
                return (UpdateCommand)Fields(properties);
            }

            return this;
        }

        /// <summary>
        /// T is not used, and SetAccessPaths is not stored, so rebuilt commands fall back to
        /// InitFields' full column list.
        /// </summary>
        public UpdateCommand Set<T>(params string[] accessPathArray)
        {
            usesSet = true;
            if (accessPathArray.Length > 0)
            {
                PropertyInfo[] properties = ManagedEntityUtils.ExpressionsArrayToPropertyInfo(Type, accessPathArray);
                return (UpdateCommand)Fields(properties);
            }

            return this;
        }

        public UpdateCommand Set(params string[] accessPathArray)
        {
            usesSet = true;
            if (accessPathArray.Length > 0)
            {
                SetAccessPaths = accessPathArray;
                PropertyInfo[] properties = ManagedEntityUtils.ExpressionsArrayToPropertyInfo(Type, accessPathArray);
                return (UpdateCommand)Fields(properties);
            }

            return this;
        }

        public UpdateCommand Where(params Expression<Func<bool>>[] expressions)
        {
            DetachedCriteria criteria = DetachedCriteria.New(expressions);
            Where(criteria);
            return this;
        }

        public UpdateCommand Where(DetachedCriteria criteria)
        {
            try
            {
                // A null criteria leaves an empty filter. In both cases the key-field terms built
                // by Update are replaced.
                if (criteria != null)
                {
                    criteria.SetEntityManager(EntityManager);
                    WhereCriteria = ResolveCriteriaAliases(criteria);
                }
                else
                {
                    WhereCriteria = new DetachedCriteria();
                }

                // Clearing first stops repeated Where calls from piling up " WHERE " tokens.
                WhereClause.Clear();
                WhereClause.Add(" WHERE ");

                return this;
            }
            catch
            {
                throw;
            }
        }

        public new UpdateCommand WhereAnd(params Expression<Func<bool>>[] expressions)
        {
            // The cast relies on the base method returning this instance. It lets calls on
            // UpdateCommand keep chaining.
            return (UpdateCommand)base.WhereAnd(expressions);
        }

        public new UpdateCommand WhereOr(params Expression<Func<bool>>[] expressions)
        {
            return (UpdateCommand)base.WhereOr(expressions);
        }

        public new UpdateCommand WhereOr(params AbstractExpression[] expressions)
        {
            return (UpdateCommand)base.WhereOr(expressions);
        }

        public new UpdateCommand WhereAnd(params AbstractExpression[] expressions)
        {
            return (UpdateCommand)base.WhereAnd(expressions);
        }

        /// <summary>
        /// Every term in both the conjunction and the disjunction gets the entity manager and the
        /// table name. This lets the filters refer to the updated table.
        /// </summary>
        public override DetachedCriteria ResolveCriteriaAliases(DetachedCriteria criteria)
        {
            if (criteria.Conjunction != null)
            {
                foreach (AbstractExpression expression in criteria.Conjunction.Criteria)
                {
                    expression.EntityManager = EntityManager;
                    expression.ResolveCriteriaAliases(EntityInstance.TableAttribute.Name);
                }
            }
            if (criteria.Disjunction != null)
            {
                foreach (AbstractExpression expression in criteria.Disjunction.Criteria)
                {
                    expression.EntityManager = EntityManager;
                    expression.ResolveCriteriaAliases(EntityInstance.TableAttribute.Name);
                }
            }

            return criteria;
        }

        public override void ResolveCriteriaAliases(AbstractExpression expression)
        {
            // A non-empty alias is replaced with the table name. A null or empty alias is left as
            // it is.
            if (!String.IsNullOrEmpty(expression.Alias))
            {
                expression.Alias = EntityInstance.TableAttribute.Name;
            }
        }

        public int Execute()
        {
            try
            {
                // The full column list is used unless Set has already filled the fields.
                if (!usesSet || FieldValueCollection == null)
                {
                    IMapping mapping = EntityManager.Configuration.Mappings[EntityInstance.GetType()];
                    InitFields(mapping, false);
                }

                // With no fields to set, nothing is sent to the database and 0 is returned.
                if (FieldValueCollection != null && FieldValueCollection.Count > 0)
                {
                    // The result is whatever ExecuteStatement returns. Parameter values are passed
                    // only when Parameters exists.
                    int result = DataModule.ExecuteStatement(EntityManager, ToSqlString(),
                        Parameters != null ? Parameters.Values : null);

                    IMapping mapping = EntityManager.Configuration.Mappings[this.Type];
                    // The MD5 refresh happens only when the configuration enables it and the
                    // mapping has a column named "MD5".
                    if (EntityManager.Configuration.IsApplyMd5 && mapping.ColumnNameToColumn.ContainsKey("MD5"))
                    {
                        EntityManager.SetEntityRowMd5<IManagedEntity>(EntityInstance, false);
                    }
                    // Set through reflection. GetProperty returns null when there is no such
                    // property, which makes this line throw.
                    EntityInstance.GetType().GetProperty("IsLoaded").SetValue(EntityInstance, true, null);

                    HandleLog();

                    return result;
                }
                return 0;
            }
            catch (Exception e)
            {
                // A fresh command with isParameterized false is built with the same SET list. Its
                // ToSqlString then shows literal values in the error text.
                var updateCommand = UpdateCommand.Update(EntityManager, EntityInstance, false);
                if (this.SetExpressions != null)
                {
                    updateCommand = updateCommand.Set(this.SetExpressions);
                }
                else if (this.SetAccessPaths != null)
                {
                    updateCommand = updateCommand.Set(this.SetAccessPaths);
                }

                // A key-violation message from the dialect is replaced with a message naming the
                // table. Any other error is rethrown with its message and the rebuilt SQL.
                if (EntityInstance.Configuration.Dialect.IsMessageErrorKeyViolated(e.Message))
                {
                    throw new Exception(string.Format("Um registro com o mesmo valor ja existe. Tabela: {0}", EntityInstance.TableAttribute.Name));
                }
                throw new Exception(string.Format("Erro: {0}\n{1}", e.Message, updateCommand.ToSqlString()));
            }
        }

        #region Implementation of AbstractFieldBasedCommand
        protected override void HandleField(ColumnAttribute attribute, IManagedEntity entityInstance, bool generatePk)
        {
            // Non-key fields go into the command's own SET collection.
            attribute.UpdateAddField(this, this.FieldValueCollection, entityInstance);
        }

        protected override void HandlePrimaryKeyField(FieldValueDictionary fieldsValuesClause, IncrementalKeyAttribute attribute, IManagedEntity entityInstance, bool generatePk)
        {
            // Key fields go into the dictionary the caller passes in, not into the SET collection.
            attribute.UpdateAddField(this, fieldsValuesClause, entityInstance);
        }

        protected override void HandleSecondaryKeyField(FieldValueDictionary fieldsValuesClause, CompositeKeyPartAttribute attribute, IManagedEntity entityInstance, bool generatePk)
        {
            attribute.UpdateAddField(this, fieldsValuesClause, entityInstance);
        }

        public override string GetFieldsValues()
        {
            var dialect = EntityManager.Configuration.Dialect;
            // This is the same fallback as in Execute, so ToSqlString works before Execute has
            // run.
            if (!usesSet || FieldValueCollection == null)
            {
                IMapping mapping = EntityManager.Configuration.Mappings[EntityInstance.GetType()];
                InitFields(mapping, false);
            }

            StringBuilder sb = new StringBuilder();
            // The separator is added after every item except the last. With three fields, it
            // follows items 1 and 2 only.
            int i = 1, count = FieldValueCollection.Count;
            foreach (KeyValuePair<string, FieldValueItem> item in FieldValueCollection)
            {
                sb.Append(EntityManager.Configuration.Dialect.GetColumnQuoted(item.Key));
                sb.Append(" = ");
                // FieldValue is appended exactly as UpdateAddField stored it, with no quoting
                // here.
                sb.Append(item.Value.FieldValue);

                if (i < count)
                {
                    sb.Append(dialect.ColumnSeparator);
                }
                i++;
            }
            return sb.ToString();
        }

        public override string ToSqlString()
        {
            try
            {
                // The result has the shape "UPDATE Table SET col = value … WHERE <criteria>". Each
                // clause list supplies its own spacing.
                return ClauseListToString(UpdateClause) + " " + GetFieldsValues() + ClauseListToString(WhereClause) + WhereCriteria.ToSqlString();
            }
            catch
            {
                throw;
            }
        }

        public override FieldBasedCommand GetLogCommand()
        {
            // The log command is a fresh, non-parameterized copy with the same SET list. The
            // filter is rebuilt from the key fields.
            var cmd = UpdateCommand.Update(this.EntityManager, EntityInstance, false);
            if (this.SetExpressions != null)
                return cmd.Set(this.SetExpressions);
            else if (this.SetAccessPaths != null)
                return cmd.Set(this.SetAccessPaths);
            return cmd;
        }
        #endregion
    }
}
