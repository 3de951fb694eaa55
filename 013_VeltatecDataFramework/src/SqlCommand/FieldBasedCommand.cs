/*
 * Collects the columns and values for insert and update commands from an entity's mapping. Fields
 * resets FieldValueCollection and AttributesTree, merges in the key columns through GetKeyFields
 * and GetKeyAttributes, then passes each remaining mapped property to the HandleField hook.
 * Subclasses fill the collection by overriding HandleField, HandlePrimaryKeyField and
 * HandleSecondaryKeyField, which do nothing here. GetFieldsQuoted and GetFieldsValues then render
 * the collected names and values as two separator-joined lists that line up, because a
 * dictionary's keys and values enumerate in the same order. HandleLog can also write the SQL of a
 * subclass-supplied log command into a log table through InsertDataLog.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Dialect;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Util;
using System;
using System.Text;
using System.Data.Common;
using System.Collections.Generic;
using Veltatec.Data.Framework.Data;
using System.Reflection;
using System.Linq;

namespace Veltatec.Data.Framework.SqlCommand
{
    /// <summary>
    /// Class for define a SqlCommand with fields to insert/update.
    /// The fields are represented by a dynamic dictionary and are validated by primary key, secondary key and the ColumnAttribute.
    /// </summary>
    public abstract class FieldBasedCommand : BaseCommand
    {

        /// <summary>
        /// Backing store for FieldValueCollection. ResetFieldClauses assigns a new instance through
        /// the property, so a reference taken before a Fields call points to the old dictionary.
        /// </summary>
        private FieldValueDictionary fieldValueCollection;
        /// <summary>
        /// Dynamic dictionary of field values
        /// </summary>
        public virtual FieldValueDictionary FieldValueCollection {
            get {
                return fieldValueCollection;
            }
            set
            {
                fieldValueCollection = value;
            }
        }

        /// <summary>
        /// Column names of the key and non-key columns involved in the command, each mapped to a
        /// ColumnKey. It is filled alongside FieldValueCollection by Fields and
        /// AddKeyAttributesEnvolved.
        /// </summary>
        public AttributesTreeDictionary AttributesTree { get; set; }

        /// <summary>
        /// Created only by the constructor, and only when the command is parameterized. Otherwise
        /// it remains null.
        /// </summary>
        public IDictionary<string, DbParameter> Parameters { get; set; }

        /// <summary>
        /// Also gates HandleLog, which logs only when this is true.
        /// </summary>
        public bool IsParameterized { get; set; }

        /// <summary>
        /// When isParameterized is false the if body is skipped, so IsParameterized keeps its
        /// default of false and Parameters stays null.
        /// </summary>
        protected FieldBasedCommand(IEntityManager entityManager, IManagedEntity entityInstance, bool isParameterized = true) : base(entityManager, entityInstance)
		{
            if (isParameterized)
            {
                IsParameterized = isParameterized;
                Parameters = new Dictionary<string, DbParameter>();
            }
		}
		
        /// <summary>
        /// Called by the first Fields overload for each non-key column, and by the second for each
        /// selected column. The base version adds nothing, so AttributesTree still gets the column
        /// while FieldValueCollection does not.
        /// </summary>
        protected virtual void HandleField(ColumnAttribute attribute, IManagedEntity entityInstance, bool generatePk)
        {
        }

        /// <summary>
        /// Receives the fresh dictionary built in GetPrimaryKeyField and is expected to put the
        /// incremental key column into it. The base version leaves it empty.
        /// </summary>
        protected virtual void HandlePrimaryKeyField(FieldValueDictionary fieldsValuesClause, IncrementalKeyAttribute attribute, IManagedEntity entityInstance, bool generatePk)
        {
        }

        /// <summary>
        /// Called once for each composite key part, with the shared dictionary built in
        /// GetSecondaryKeyFields. The base version adds nothing.
        /// </summary>
        protected virtual void HandleSecondaryKeyField(FieldValueDictionary fieldsValuesClause, CompositeKeyPartAttribute attribute, IManagedEntity entityInstance, bool generatePk)
        {
        }

        /// <summary>
        /// Entries with the same column name overwrite those already in FieldValueCollection. The
        /// collection must already exist, which Fields ensures by calling ResetFieldClauses first.
        /// </summary>
        public virtual void AddKeyFields(IManagedEntity entityInstance, bool generatePk)
        {
            FieldValueDictionary.MergeFieldValueDictionaries(FieldValueCollection, GetKeyFields(entityInstance, generatePk));
        }

        /// <summary>
        /// The primary key is merged first and the secondary keys second, so a secondary entry with
        /// the same column name replaces the primary one.
        /// </summary>
        public virtual FieldValueDictionary GetKeyFields(IManagedEntity entityInstance, bool generatePk)
        {
            try
            {
                FieldValueDictionary fields = new FieldValueDictionary(FromEnum.Default);
                FieldValueDictionary.MergeFieldValueDictionaries(fields, GetPrimaryKeyField(entityInstance, generatePk));
                FieldValueDictionary.MergeFieldValueDictionaries(fields, GetSecondaryKeyFields(entityInstance, generatePk));
                return fields;
            }
            catch
            {
                throw;
            }
        }

        public virtual FieldValueDictionary GetPrimaryKeyField(IManagedEntity entityInstance, bool generatePk)
        {
            try
            {
                FieldValueDictionary primaryKeyField = new FieldValueDictionary(FromEnum.Default);

                // The mapping is looked up by the runtime type, so a derived entity uses its own
                // mapping rather than that of its declared type.
                IncrementalKeyAttribute incrementalKeyAttribute = ManagedEntityUtils.GetIncrementalKeyAttribute(
                    EntityManager.Configuration.Mappings[entityInstance.GetType()]);

                // An entity with no incremental key yields an empty dictionary.
                if (incrementalKeyAttribute != null)
                {
                    HandlePrimaryKeyField(primaryKeyField, incrementalKeyAttribute, entityInstance, generatePk);
                }

                return primaryKeyField;
            }
            catch 
            {
                throw;
            }
        }

        public virtual FieldValueDictionary GetSecondaryKeyFields(IManagedEntity entityInstance, bool generatePk)
        {
            try
            {
                FieldValueDictionary secondaryKeyField = new FieldValueDictionary(FromEnum.Default);
                // For an entity with no composite key parts the loop below does not run, and an
                // empty dictionary is returned.
                ICollection<CompositeKeyPartAttribute> secondaryKeyAttributes = EntityManager.Configuration.Mappings[entityInstance.GetType()].
                            SecondaryKeyColumns.Values;

                foreach (CompositeKeyPartAttribute attribute in secondaryKeyAttributes)
                {
                    HandleSecondaryKeyField(secondaryKeyField, attribute, entityInstance, generatePk);
                }

                return secondaryKeyField;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Merges key column descriptors into AttributesTree, so AttributesTree must already be
        /// set, as ResetFieldClauses does.
        /// </summary>
        protected void AddKeyAttributesEnvolved(IManagedEntity entityInstance)
        {
            try
            {
                AttributesTreeDictionary.MergeDictionaries(AttributesTree, GetKeyAttributes(entityInstance));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same order as GetKeyFields: primary first, then secondary, with later entries
        /// winning on equal names.
        /// </summary>
        protected AttributesTreeDictionary GetKeyAttributes(IManagedEntity entityInstance)
        {
            try
            {
                AttributesTreeDictionary keyFields = new AttributesTreeDictionary();
                AttributesTreeDictionary.MergeDictionaries(keyFields, GetPrimaryKeyAttributes(entityInstance));
                AttributesTreeDictionary.MergeDictionaries(keyFields, GetSecondaryKeyAttributes(entityInstance));
                return keyFields;
            }
            catch
            {
                throw;
            }
        }

        protected AttributesTreeDictionary GetPrimaryKeyAttributes(IManagedEntity entityInstance)
        {
            try
            {
                AttributesTreeDictionary primaryKeyField = new AttributesTreeDictionary();
                IncrementalKeyAttribute incrementalKeyAttribute = ManagedEntityUtils.GetIncrementalKeyAttribute(
                   EntityManager.Configuration.Mappings[entityInstance.GetType()]);

                if (incrementalKeyAttribute != null)
                {
                    // The dictionary is new, so this adds exactly one entry keyed by the key
                    // column's name.
                    primaryKeyField.AddUnique(incrementalKeyAttribute.Column.Name, new ColumnKey { Column = incrementalKeyAttribute.Column });
                }
               
                return primaryKeyField;
            }
            catch
            {
                throw;
            }
        }

        protected AttributesTreeDictionary GetSecondaryKeyAttributes(IManagedEntity entityInstance)
        {
            try
            {
                AttributesTreeDictionary secondaryKeyField = new AttributesTreeDictionary();
                ICollection<CompositeKeyPartAttribute> secondaryKeyAttributes = EntityManager.Configuration.Mappings[entityInstance.GetType()].
                            SecondaryKeyColumns.Values;

                foreach (CompositeKeyPartAttribute attribute in secondaryKeyAttributes)
                {
                    // AddUnique keeps the first entry, so if two key parts share a column name
                    // only the first descriptor is kept.
                    secondaryKeyField.AddUnique(attribute.Column.Name, new ColumnKey { Column = attribute.Column });
                }

                return secondaryKeyField;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Called at the start of both Fields overloads, so each call rebuilds the clauses instead
        /// of adding to earlier ones.
        /// </summary>
        protected virtual void ResetFieldClauses()
        {
            FieldValueCollection = new FieldValueDictionary(FromEnum.Default);
            AttributesTree = new AttributesTreeDictionary();
        }

        /// <summary>
        /// Passes every property mapped to a column, taken from the values of the mapping's
        /// column-to-property map.
        /// </summary>
        public virtual void InitFields(IMapping mapping, bool generatePk)
        {
            try
            {
                Fields(mapping.ColumnNameToProperty.Values.ToArray(), generatePk);                
            }
            catch
            {
                throw;
            } 
        }        

        /// <summary>
        /// Key columns are added first. A property is then handled only if its column is not
        /// already collected, is not a primary key and is not an identity column, so keys added by
        /// AddKeyFields are not handled again. HandleField is passed true here, while the
        /// generatePk argument reaches only the key hooks.
        /// </summary>
        protected virtual FieldBasedCommand Fields(PropertyInfo[] properties, bool generatePk)
        {
            try
            {
                // The mapping is looked up through the command's Type property, whereas the key
                // lookups use the runtime type of the entity instance.
                IMapping mapping = EntityManager.Configuration.Mappings[Type];
                ResetFieldClauses();
                AddKeyFields(EntityInstance, generatePk);
                AddKeyAttributesEnvolved(EntityInstance);   
                
                foreach (PropertyInfo propertyInfo in properties)
                {
                    ColumnAttribute columnAttribute = mapping.PropertyNameToColumn[propertyInfo.Name];

                    // Example: an identity Id column is skipped, and a composite key part already
                    // merged by AddKeyFields is skipped because its name is already in
                    // FieldValueCollection.
                    if (!FieldValueCollection.ContainsKey(columnAttribute.Name) && !columnAttribute.IsPrimaryKey && !columnAttribute.Identity)
                    {
                        HandleField(columnAttribute, EntityInstance, true);
                        AttributesTree.AddUnique(columnAttribute.Name, new ColumnKey { 
                            Column = columnAttribute});
                    }
                }
                return this;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Overload for a chosen set of properties, with no key fields added. Unlike the other
        /// overload, it skips only identity columns and names already collected, so primary key
        /// columns can be handled here.
        /// </summary>
        protected virtual FieldBasedCommand Fields(PropertyInfo[] properties)
        {
            try {

                // Returning before ResetFieldClauses leaves any earlier FieldValueCollection and
                // AttributesTree in place.
                if (properties == null || properties.Length == 0) return this;
                
                IMapping mapping = EntityManager.Configuration.Mappings[Type];
		        ResetFieldClauses();

		        foreach (PropertyInfo propertyInfo in properties) {
                    ColumnAttribute columnAttribute = mapping.PropertyNameToColumn[propertyInfo.Name];

            	    if (!FieldValueCollection.ContainsKey(columnAttribute.Name) && !columnAttribute.Identity){
                	    HandleField(columnAttribute, EntityInstance, true);
                        AttributesTree.AddUnique (columnAttribute.Name, new ColumnKey{ 
                            Column = columnAttribute});
			        }
		        }		
		        return this;
	        }
	        catch {
		        throw;
            }
        }

        /// <summary>
        /// Items are joined with no separator, so each item carries its own spacing. For example,
        /// the list " WHERE ", "a = 1" gives " WHERE a = 1".
        /// </summary>
        public string ClauseListToString(List<string> clause)
        {
            StringBuilder result = new StringBuilder();
            foreach (string item in clause)
                result.Append(item);
            return result.ToString();
        }

        /// <summary>
        /// Format all the fields to be insert/update 
        /// like 
        /// "[Field1],[Field2],[Field3],[Field4],[Field5]"
        /// </summary>
        public virtual string GetFieldsQuoted()
        {
            try
            {
                // The index starts at 1, so the separator follows every name except the last. With
                // three fields, separators follow only the first and second; an empty collection
                // gives an empty string.
                Dialect.Dialect dialect = EntityManager.Configuration.Dialect;
                StringBuilder sql = new StringBuilder();
                
                int index = 1;
                int totalCount = FieldValueCollection.Count;

                foreach (KeyValuePair<string, FieldValueItem> field in FieldValueCollection)
                {
                    sql.Append(dialect.GetColumnQuoted(field.Key));
                    if (index < totalCount)
                    {
                        sql.Append(dialect.ColumnSeparator);
                    }
                    index++;
                }

                return sql.ToString();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Values are enumerated in the same order as the keys in GetFieldsQuoted, so the value
        /// list lines up with the quoted column list.
        /// </summary>
        public virtual string GetFieldsValues()
        {
            try
            {
                Dialect.Dialect dialect = EntityManager.Configuration.Dialect;
                StringBuilder sql = new StringBuilder();
                int index = 1;
                int totalCount = FieldValueCollection.Count;

                foreach (FieldValueItem field in FieldValueCollection.Values)
                {                    
                    // A DbParameter value is written as its parameter name, giving a placeholder
                    // in place of a literal.
                    sql.Append(FieldValueString(field.FieldValue));
                    if (index < totalCount)
                    {
                        sql.Append(dialect.ColumnSeparator);
                    }
                    index++;
                }

                return sql.ToString();
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Return the correspondent string value for a field value
        /// </summary>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public string FieldValueString(object fieldValue)
        {
            try
            {
                // A null value gives the dialect's null literal, a DbParameter gives its
                // ParameterName, and any other value gives its ToString() result unchanged.
                if (fieldValue == null)
                    return EntityManager.Configuration.Dialect.GetNullValue;
                else if (fieldValue is DbParameter)
                    return ((DbParameter)fieldValue).ParameterName;
                else
                    return fieldValue.ToString();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Logs only when the configuration enables logging and the command is parameterized. The
        /// base GetLogCommand returns null, in which case this returns without writing anything.
        /// </summary>
        public void HandleLog()
        {
            try
            {
                if (EntityManager.Configuration.IsDoLog && IsParameterized)
                {
                    FieldBasedCommand logCommand = GetLogCommand();
                    if (logCommand == null)
                    {
                        return;
                    }

                    // The rendered SQL of the log command is stored, together with the table name
                    // from the entity's TableAttribute.
                    string sqlCommandForLog = logCommand.ToSqlString();
                    InsertDataLog(EntityManager, EntityInstance.TableAttribute.Name, sqlCommandForLog);
                }
            }
            catch
            {
                throw;
            }
        }

        public static void InsertDataLog(IEntityManager em, string tableName, string sqlCommandForLog)
        {
            // Uses the manager's connection and whatever transaction it holds, so the log row goes
            // into that same transaction.
            InsertDataLog(em.Connection, em.Transaction, tableName, sqlCommandForLog);
        }

        public static void InsertDataLog(DbConnection dbConnection, string tableName, string sqlCommandForLog)
        {
            // Writes the log row with no transaction.
            InsertDataLog(dbConnection, null, tableName, sqlCommandForLog);
        }

        public static void InsertDataLog(DbConnection dbConnection, DbTransaction transaction, string tableName, string sqlCommandForLog)
        {
            // Single quotes in the table name and command text are doubled to fit inside SQL
            // string literals, so it's becomes it''s. A null argument yields null through ?.,
            // which string concatenation treats as empty. The server fills the time with GETDATE()
            // and the identity with PROGRAM_NAME() and HOST_NAME(), and Dados is set to null.
            string insertSqlLog = @"INSERT INTO TbSys_DataLog (Tabela, DataHora, Identidade, Comando, Dados)
	                        VALUES (
			                        '" + tableName?.Replace("'", "''") + @"',
			                        GETDATE(),
			                        PROGRAM_NAME() + ' - ' + HOST_NAME(),
			                        '" + sqlCommandForLog?.Replace("'", "''") + @"',
			                        null);";

            DataModule.ExecuteStatement(dbConnection, transaction, insertSqlLog);
        }

        /// <summary>
        /// A subclass overrides this to supply the command whose SQL HandleLog stores. Returning
        /// null turns logging off.
        /// </summary>
        public virtual FieldBasedCommand GetLogCommand()
        {
            return null;
        }
    }
}
