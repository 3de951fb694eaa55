/*
 * Base class for commands that select columns over aliased tables. ResetFieldClauses rebuilds the
 * per-query state: key columns already added, the FROM aliases with the main table, the select
 * fields, the per-path command arguments and an attributes tree rooted at itself. GetKeyFields
 * gathers the primary key and then the secondary keys, and subclasses decide through abstract
 * handlers how each key becomes a field. GetFieldsQuoted renders the select list and expands
 * subquery columns into nested QueryCommands.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Text;

using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Args;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Dialect;

using System.Xml.Serialization;
using Veltatec.Data.Framework.SqlCommand;
using Newtonsoft.Json;

namespace Veltatec.Data.Framework.SqlCommand {

    public abstract class QueryableCommand : FilterableCommand {
        public string AliasPrefix = "_";

        protected QueryableCommand(IEntityManager entityManager, IManagedEntity entityInstance)
            : base(entityManager, entityInstance) {
            KeyColumnsAdded = new Dictionary<string, TableAlias>();
        }

        /// <summary>
        /// Null until assigned. GetFieldsQuoted treats null as "fields not yet initialised" and
        /// calls InitFields, expecting it to fill this collection.
        /// </summary>
        private FieldDictionary selectFieldsCollection;
        public Dictionary<string, QueryCommandArgs> QueryCommandArgsDictionary {
            get;
            set;
        }

        public Dictionary<string, TableAlias> KeyColumnsAdded {
            get;
            set;
        }

        public FieldDictionary SelectFieldsCollection {
            get {
                return selectFieldsCollection;
            }
            set {
                selectFieldsCollection = value;
            }
        }

        /// <summary>
        /// TableAliases must be rebuilt before the tree, because the tree takes the main table
        /// alias from it. The tree's Base points to itself, which marks it as the root.
        /// </summary>
        protected override void ResetFieldClauses() {

            KeyColumnsAdded = new Dictionary<string, TableAlias>();
            TableAliases = new FromDictionary(EntityInstance.GetType(), this);

            SelectFieldsCollection = new FieldDictionary();
            QueryCommandArgsDictionary = new Dictionary<string, QueryCommandArgs>();
            AttributesTree = new AttributesTreeDictionary();

            AttributesTree.Base = AttributesTree;
            AttributesTree.TableAlias = TableAliases.MainTableAlias;
        }

        public virtual void AddKeyFields(IManagedEntity entityInstance, bool generatePk) {
            FieldDictionary.MergeDictionaries(SelectFieldsCollection, GetKeyFields(entityInstance, generatePk));
        }

        /// <summary>
        /// Primary key fields are merged first and secondary key fields second; both are built
        /// through the subclass handlers with the same generatePk flag.
        /// </summary>
        public virtual FieldDictionary GetKeyFields(IManagedEntity entityInstance, bool generatePk) {

            try {
                FieldDictionary fields = new FieldDictionary();

                // PK
                FieldDictionary.MergeDictionaries(fields, GetPrimaryKeyField(entityInstance, generatePk));

                // Foreign Keys
                FieldDictionary.MergeDictionaries(fields, GetSecondaryKeyFields(entityInstance, generatePk));

                return fields;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Returns an empty dictionary when the mapping has no incremental key.
        /// </summary>
        public virtual FieldDictionary GetPrimaryKeyField(IManagedEntity entityInstance, bool generatePk) {

            try {
                FieldDictionary fields = new FieldDictionary();

                IncrementalKeyAttribute incrementalKeyAttribute = ManagedEntityUtils.GetIncrementalKeyAttribute(EntityManager.Configuration.Mappings[entityInstance.GetType()]);
                if (incrementalKeyAttribute != null) {
                    HandlePrimaryKeyField(fields, incrementalKeyAttribute, entityInstance, generatePk);
                }

                return fields;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Calls the handler once for each composite key part in the mapping; with no parts the
        /// result is empty.
        /// </summary>
        public virtual FieldDictionary GetSecondaryKeyFields(IManagedEntity entityInstance, bool generatePk) {
            try {
                FieldDictionary fields = new FieldDictionary();

                ICollection<CompositeKeyPartAttribute> keyParts = EntityManager.Configuration.Mappings[entityInstance.GetType()].SecondaryKeyColumns.Values;

                foreach (CompositeKeyPartAttribute part in keyParts) {
                    HandleSecondaryKeyField(fields, part, entityInstance, generatePk);
                }

                return fields;
            } catch {
                throw;
            }
        }

        protected abstract void HandleField(ColumnAttribute attribute, QueryCommandArgs commandArgs);

        protected abstract void HandlePrimaryKeyField(FieldDictionary fieldsValuesClause, IncrementalKeyAttribute attribute, IManagedEntity entityInstance, bool generatePk);

        protected abstract void HandleSecondaryKeyField(FieldDictionary fieldsValuesClause, CompositeKeyPartAttribute attribute, IManagedEntity entityInstance, bool generatePk);

        /// <summary>
        /// Example: three plain fields with a ", " separator render "A, B, C", because the
        /// separator is added only while i is below the field count. The count is taken before the
        /// loop, so subquery columns take up positions like any other field.
        /// </summary>
        public override string GetFieldsQuoted() {
            try {
                Dialect.Dialect dialect = EntityManager.Configuration.Dialect;
                if (SelectFieldsCollection == null) {
                    IMapping mapping = EntityManager.Configuration.Mappings[EntityInstance.GetType()];
                    InitFields(mapping, false);
                }

                StringBuilder fields = new StringBuilder();

                int i = 1;
                int size = SelectFieldsCollection.Count;
                foreach (KeyValuePair<string, Field> keyValuePair in SelectFieldsCollection) {
                    // Plain fields render through the Field's own ToString.
                    if (! keyValuePair.Value.IsSubQuery ) {
                        fields.Append(keyValuePair.Value);
                    }
                    else {
                        // For a subquery column, a public method named SubQueryFuncName is looked
                        // up on the column's table type. A new instance of that type is created
                        // through its assembly, which needs a public parameterless constructor.
                        // The method is then invoked with this command and the field's access path
                        // and must return a QueryCommand.
                        string funcName = keyValuePair.Value.ColumnAttribute.SubQueryFuncName;
                        MethodInfo method = keyValuePair.Value.ColumnAttribute.Table.Type.GetMethod(funcName);
                        IManagedEntity modelItem = (IManagedEntity)keyValuePair.Value.ColumnAttribute.Table.Type.Assembly.CreateInstance(keyValuePair.Value.ColumnAttribute.Table.Type.FullName);
                        QueryCommand o = (QueryCommand)method.Invoke(modelItem, new object[] { this, keyValuePair.Value.AccessPath });
                        // The nested command is given this command's EntityManager before it
                        // renders, so it uses the same configuration. It is emitted as "(<sql>) AS
                        // <column alias>", the alias that OrderBy uses for subquery columns.
                        o.EntityManager = this.EntityManager;

                        fields.Append($"({o.ToSqlString()}) AS {keyValuePair.Value.GetColumnAlias()}");
                    }
                    if (i < size) {
                        fields.Append(dialect.ColumnSeparator);
                    }

                    i++;
                }

                return fields.ToString();
            }
            catch
            {
                throw;
            }
        }
    }
}
