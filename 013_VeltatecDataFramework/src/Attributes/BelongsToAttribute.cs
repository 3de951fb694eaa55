/*
 * Links an entity property to another mapped entity through that entity's key, and turns one link
 * into one or more foreign key columns. During mapping, FillAttribute resolves the referenced
 * table and gives the foreign key name a default. The insert, update and delete builders read the
 * referenced instance's key fields and rename the matched key to this column's Name before merging
 * them into the command's clause. The query builders grow a join tree one level per link, guarding
 * against recursion and a join budget. The schema helpers build DDL, column lists and metadata by
 * delegating to each key column of the referenced type.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Models;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Veltatec.Data.Framework.Attributes {
	/// <summary>
	/// <see cref="BelongsToAttribute"/> represents a foreign key for the Primary Key in other table (N-1 relationship).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property,AllowMultiple =false, Inherited = true)]
	public class BelongsToAttribute : ColumnAttribute {
		/// <summary>
		/// Foreign table name
		/// </summary>
		private string foreignTableName = null;

		/// <summary>
		/// When no explicit name was set, this reads ForeignTable.Name, so ForeignTable must
		/// already be assigned; FillAttribute assigns it from the property type.
		/// </summary>
		public string ForeignTableName { get { return foreignTableName ?? ForeignTable.Name; } set { foreignTableName = value; } }

		/// <summary>
		/// In QueryAddField, true overrides any existing tree entry and expands every mapped column
		/// of the referenced type; false keeps the first entry and expands only key and foreign key
		/// columns.
		/// </summary>
		public bool Lazy { get; set; }

		/// <summary>
		/// When left null, FillAttribute looks this up from the property's type.
		/// </summary>
		public TableAttribute ForeignTable { get; set; }

		/// <summary>
		/// Gets or sets the name of the foreing key.
		/// </summary>
		/// <value>
		/// The name of the foreing key.
		/// </value>
		public string ForeignKey { get; set; }
		
		/// <summary>
		/// Combined with the caller's flag into the new query args; when the caller's flag is set,
		/// a type whose primary key alias is already cached in KeyColumnsAdded reuses that alias
		/// instead of getting a new join.
		/// </summary>
		public bool HasSharedKeys { get; set; }

		/// <summary>
		/// Links default to eager loading and a non-nullable column.
		/// </summary>
		public BelongsToAttribute() {
			Lazy = false;
			IsNullable = false;
		}

		/// <summary>
		/// Name is the key under which this link appears in field, parameter, column and
		/// attribute-tree dictionaries throughout the builders below.
		/// </summary>
		public BelongsToAttribute(string name) : this() {
			Name = name;
		}

		/// <summary>
		/// Gets the foreign column.
		/// </summary>
		/// <returns></returns>
		public ColumnAttribute GetForeignBaseColumn() {
			// Follows ForeignKey into the referenced mapping and recurses while that column is
			// itself a link, so a chain A→B→C, where B's key column links to C, returns C's plain
			// key column.
			var column = Mapping.Configuration.Mappings[ForeignTable.Type].ColumnNameToColumn[ForeignKey];
			if (column is BelongsToAttribute) {
				return ((BelongsToAttribute)column).GetForeignBaseColumn();
			}

			return column;
		}

		/// <summary>
		/// Runs the base fill, then requires an entity-class property type and resolves
		/// ForeignTable from it when not given. ForeignKey defaults to ColumnName, so a link with
		/// no explicit key is matched to the referenced key of the same column name.
		/// </summary>
		public override void FillAttribute(IMapping mapping, PropertyInfo property) {
			try {
				base.FillAttribute(mapping, property);

				if (!DbTypeUtils.IsEntityClass(property))
					throw ExceptionHelper.ThrowException("The property '{0}' in entity '{1}' is not a class.",
							property.Name, property.DeclaringType.Name);

				if (ForeignTable == null) {
					// Look inside entities from the configuration
					ForeignTable = ManagedEntityUtils.GetTableAttribute(property.PropertyType);
				}

				if (ForeignKey == null) {
					ForeignKey = ColumnName;
				}
			} catch {
				throw;
			}
		}

		/// <summary>
		/// Expands the link into the referenced type's key properties. Each key is prefixed with
		/// this property's name and the dialect separator, e.g. "Id" under property "Customer"
		/// becomes "Customer" + separator + "Id". Father is set only where it is still empty, then
		/// the result is merged into the caller's dictionary.
		/// </summary>
		public override void GetMappedProperty(MappedPropertyDictionary mappedProperties, IManagedEntity entityInstance, string prefixName) {
			try {
				var mappedKeyProperties = Cfg.Configuration.GetKeyProperties(Property, prefixName + Mapping.Configuration.Dialect.InternalAliasSeparator + Property.Name);

				var propertyDictionary = new MappedPropertyDictionary();

				foreach (var item in mappedKeyProperties) {
					//Add father
					if (item.Value.Father == null)
						item.Value.Father = Property;

					propertyDictionary.Add(Property.Name + Mapping.Configuration.Dialect.InternalAliasSeparator + item.Key, item.Value);
				}

				MappedPropertyDictionary.MergeDictionaries(mappedProperties, propertyDictionary);
			} catch {
				throw;
			}
		}

		public override void GetForeignKeys(Dictionary<string, string> foreignKeys) {
			try {
				// Records the pair this column's Name → ForeignKey, the referenced key it points
				// to.
				Util.DictionaryUtils.AddUnique(foreignKeys, Name, ForeignKey);
			} catch {
				throw;
			}
		}

		public override void GetForeignSecondaryKey(Dictionary<string, string> foreignKeys) {
			try {		
				Cfg.Configuration.GetForeignKeys(foreignKeys, Property);
			} catch {
				throw;
			}
		}

		public override void GetFieldAndValue(FieldValueDictionary fieldsValuesClause, IManagedEntity entityInstance) {
			try {
				// A null reference is replaced by a fresh instance of the property type, so its
				// default key values still yield fields for this link.
				var foreignInstance = (IManagedEntity)Property.GetValue(entityInstance, null);

				if (foreignInstance == null) {
					foreignInstance = (IManagedEntity)Activator.CreateInstance(Property.PropertyType);
				}

				var fieldValues = Cfg.Configuration.GetKeyFields(foreignInstance);

				if (!fieldValues.ContainsKey(ForeignKey))
					throw new Exception(
						string.Format("Error on entity {0}. The Foreign Key [{1}] does not exists in entity {2}",
						Table.Type.FullName, ForeignKey, foreignInstance.TableAttribute.Type.FullName
						));

				// The same item moves from the referenced key's name to this link's name, e.g.
				// ForeignKey "Id" with Name "CustomerId": the entry under "Id" is re-added under
				// "CustomerId", while the other key fields keep their own names.
				var fieldName = fieldValues[ForeignKey];
				fieldValues.Remove(ForeignKey);
				fieldValues.Add(Name, fieldName);

				FieldValueDictionary.MergeFieldValueDictionaries(fieldsValuesClause, fieldValues);
			} catch {
				throw;
			}
		}

		/// <summary>
		/// A parameter with a real value goes through AddOverride, while a null or DBNull one goes
		/// only through AddUnique.
		/// </summary>
		public static void AddParameter(InsertCommand insertCommand, string name, System.Data.Common.DbParameter parameter) {
			if (parameter.Value == null || parameter.Value == DBNull.Value) {
				insertCommand.Parameters.AddUnique(name, parameter);
			} else {
				insertCommand.Parameters.AddOverride(name, parameter);
			}
		}

		public override void InsertAddField(InsertCommand insertCommand, FieldValueDictionary fieldsValuesClause, IManagedEntity entityInstance) {
			try {
				// Computed and app-computed links add nothing to an insert.
				if (IsComputed || IsAppComputed)
					return;

				var foreignInstance = (IManagedEntity)Property.GetValue(entityInstance, null);

				if (foreignInstance == null) {
					foreignInstance = (IManagedEntity)Activator.CreateInstance(Property.PropertyType);
				}
				// IsBelongsTo is raised only around GetKeyFields and cleared right after, so the
				// flag affects just that call.
				foreignInstance.IsBelongsTo = true;
				var fieldValues = insertCommand.GetKeyFields(foreignInstance, false);
				foreignInstance.IsBelongsTo = false;

				// The referenced type must expose ForeignKey among its key fields; the error names
				// both entity types.
				if (!fieldValues.ContainsKey(ForeignKey))
					throw new Exception(
						string.Format("Error on entity {0}. The Foreign Key [{1}] does not exists in entity {2}",
						Table.Type.FullName, ForeignKey, foreignInstance.TableAttribute.Type.FullName
						));

				// fieldValue ends up as a parameter object, a parameter name, or an inline SQL
				// literal built from the referenced key value with this column's Default and
				// DbType. Parameter mode needs a parameter list on the command and this entity to
				// be the command's own instance; nested entities get inline values.
				object fieldValue = null;
				var foreignFieldName = fieldValues[ForeignKey];

				fieldValues.Remove(ForeignKey);

				//Parameter
				if (insertCommand.Parameters != null && insertCommand.EntityInstance == entityInstance) {
					// The new "@" + ParameterName parameter copies the DbType and value of the
					// referenced key parameter and is registered under Name. The remaining key
					// parameters are registered under their own names.
					var parameter = insertCommand.EntityManager.CreateParameter(string.Format("@{0}", ParameterName),
						((System.Data.Common.DbParameter)foreignFieldName.FieldValue).DbType,
						((System.Data.Common.DbParameter)foreignFieldName.FieldValue).Value, this);

					AddParameter(insertCommand, Name, parameter);

					foreach (var item in fieldValues) {
						AddParameter(insertCommand, item.Value.Name, (System.Data.Common.DbParameter)item.Value.FieldValue);
					}

					//Check if is 1:1
					if (entityInstance.IsBelongsTo) {
						// An entity that is itself being written as a link target carries the
						// parameter object; otherwise only its name goes into the SQL text.
						fieldValue = parameter;
					} else {
						fieldValue = parameter.ParameterName;
					}
				} else { //Inline value
						 //Look for foreign value
					fieldValue = DbTypeUtils.GetSqlStringValue(foreignFieldName.FieldValue, this.Default, DbType);
				}

				// ForeignKey was removed above, so the merged clause holds this link's Name in
				// place of the referenced key name.
				fieldValues.Add(Name, new FieldValueItem(ManagedEntityUtils.GetDirectAccessPath(entityInstance, (ColumnAttribute)this))
					{ FieldValue = fieldValue, Property = Property, Column = this });

				FieldValueDictionary.MergeFieldValueDictionaries(fieldsValuesClause, fieldValues);					

				CheckConsistence(entityInstance);

			} catch {
				throw;
			}
		}

		public override void UpdateAddField(UpdateCommand updateCommand, FieldValueDictionary fieldsValuesClause, IManagedEntity entityInstance) {
			try {
				if (IsComputed || IsAppComputed) {
					return;
				}

				var foreignInstance = (IManagedEntity)Property.GetValue(entityInstance, null);

				if (foreignInstance == null) {
					// Unlike insert, a null reference writes an explicit SQL null for Name instead
					// of using a default instance's keys.
					fieldsValuesClause.AddUnique(Name, new FieldValueItem(ManagedEntityUtils.GetDirectAccessPath(entityInstance, this))
						{ FieldValue = DbTypeUtils.GetSqlStringValue(null, null, DbType.Object), Property = Property, Column = this });
				} else {
					//Belongs to foreign key names
					foreignInstance.IsBelongsTo = true;
					var fieldValues = updateCommand.GetKeyFields(foreignInstance, false);
					foreignInstance.IsBelongsTo = false;

					if (!fieldValues.ContainsKey(ForeignKey))
						throw new Exception(
							string.Format("Error on entity {0}. The Foreign Key [{1}] does not exists in entity {2}",
							Table.Type.FullName, ForeignKey, foreignInstance.TableAttribute.Type.FullName
							));

					object fieldValue = null;
					var foreignFieldName = fieldValues[ForeignKey];

					fieldValues.Remove(ForeignKey);
					//1:1

					//Parameter
					if (updateCommand.Parameters != null && updateCommand.EntityInstance == entityInstance) {

						// The other key fields of the referenced entity are reduced from parameter
						// objects to their parameter names, so the clause refers to them by name.
						var keyList = fieldValues.Keys.ToList();

						foreach (var item in keyList) {
							if (fieldValues[item].FieldValue is System.Data.Common.DbParameter) {
								fieldValues[item].FieldValue = ((System.Data.Common.DbParameter)fieldValues[item].FieldValue).ParameterName;
							}
						}

						// Unlike insert, the DbType comes from the runtime type of the referenced
						// key value itself, not from the copied parameter's DbType.
						var parameter = updateCommand.EntityManager.CreateParameter(string.Format("@{0}", ParameterName),
							DbTypeUtils.ReturnDbType(((System.Data.Common.DbParameter)foreignFieldName.FieldValue).Value.GetType()),
							((System.Data.Common.DbParameter)foreignFieldName.FieldValue).Value, this);

						// Registered with AddOverride whatever its value, unlike the insert path.
						updateCommand.Parameters.AddOverride(Name, parameter);

						if (entityInstance.IsBelongsTo) {
							fieldValue = parameter;
						} else {
							fieldValue = parameter.ParameterName;
						}
					} else { //Inline value
						fieldValue = DbTypeUtils.GetSqlStringValue(foreignFieldName.FieldValue, Default, DbType);
					}

					fieldValues.Add(Name, new FieldValueItem(ManagedEntityUtils.GetDirectAccessPath(entityInstance, this))
						{ FieldValue = fieldValue, Property = Property, Column = this });

					FieldValueDictionary.MergeFieldValueDictionaries(fieldsValuesClause, fieldValues);
				}
				CheckConsistence(entityInstance);
			} catch {
				throw;
			}
		}

		/// <summary>
		/// A null reference writes an SQL null for Name. Otherwise the referenced key item itself
		/// is reused: its Property, Column and AccessPath are retargeted to this link, and it is
		/// re-added under Name.
		/// </summary>
		public override void DeleteAddField(DeleteCommand deleteCommand, FieldValueDictionary fieldsValuesClause, IManagedEntity entityInstance) {
			try {
				var foreignInstance = (IManagedEntity)Property.GetValue(entityInstance, null);

				if (foreignInstance == null) {
					fieldsValuesClause.AddUnique(Name, new FieldValueItem(ManagedEntityUtils.GetDirectAccessPath(entityInstance, this))
						{ FieldValue = DbTypeUtils.GetSqlStringValue(null, null, DbType.Object), Property = Property, Column = this });
				} else {
					var fieldValues = deleteCommand.GetKeyFields(foreignInstance, false);
					var fieldName = fieldValues[ForeignKey];
					fieldName.Property = Property;
					fieldName.Column = this;
					fieldName.AccessPath = ManagedEntityUtils.GetDirectAccessPath(entityInstance, this);
					fieldValues.Remove(ForeignKey);
					fieldValues.Add(Name, fieldName);
					FieldValueDictionary.MergeFieldValueDictionaries(fieldsValuesClause, fieldValues);
				}
			} catch {
				throw;
			}
		}

		/// <summary>
		/// Walks up from the parent of the current tree node and returns true when any ancestor's
		/// table alias already has the referenced type, so a type joined higher up is not joined
		/// again.
		/// </summary>
		private bool CheckParentRecursion(Args.QueryCommandArgs commandArgs) {
			for (var parent = commandArgs.AttributesTree.Parent; parent != null; parent = parent.Parent) {
				if (parent.TableAlias.Type == Property.PropertyType) {
					return true;
				}
			}
			return false;
		}

		public override bool QueryAddField(Args.QueryCommandArgs commandArgs) {
			try {
				// Like an app-computed column, an app-computed link is filled by the application,
				// not read.
				if (IsAppComputed)
					return false;

				//Avoid a recursion where a belongsto add a collection that contains a belongsto of the first
				if (commandArgs.AttributesTree.TableAlias.Type == Property.PropertyType) {
					// The current node's type, the referenced type and the parent's type are all
					// the same, so returning true marks the field as handled without adding a
					// join.
					if (commandArgs.AttributesTree.Parent != null) {
						if (commandArgs.AttributesTree.TableAlias.Type == commandArgs.AttributesTree.Parent.TableAlias.Type) {
							return true;
						}
					}
				}
				if (CheckParentRecursion(commandArgs)) {
					return true;
				}
				
				var accessPath = commandArgs.AccessPath + Mapping.Configuration.Dialect.InternalAliasSeparator + Property.Name;

				//Add Column						
				var columnKey = new ColumnKey() {
					Column = this,
					AttributesTree = new AttributesTreeDictionary(),
					QueryCommandArgs = commandArgs
				};
				// The new node hangs under the current tree node and shares its Base.
				columnKey.AttributesTree.Parent = commandArgs.AttributesTree;
				columnKey.AttributesTree.Base = commandArgs.AttributesTree.Base;

				//Avoid a duplication on belongsto
				ICollection<ColumnAttribute> columns;
				if (Lazy) {
					//Add key column and the foreign key columns
					commandArgs.AttributesTree.AddOverride(Name, columnKey);
					columns = Mapping.Configuration.Mappings[Property.PropertyType].ColumnNameToColumn.Values;
				} else {
					commandArgs.AttributesTree.AddUnique(Name, columnKey);
					columns = Cfg.Configuration.GetKeyAndForeignKeyColumns(Property.PropertyType);
				}

				// The child args carry the new node, the extended access path and the same
				// command, and they point back to the caller's args.
				var newCommandArgs = new Args.QueryCommandArgs();
				newCommandArgs.AttributesTree = columnKey.AttributesTree;
				newCommandArgs.AccessPath = commandArgs.AccessPath + Mapping.Configuration.Dialect.InternalAliasSeparator + Property.Name;
				newCommandArgs.Command = commandArgs.Command;
				newCommandArgs.Parent = commandArgs;

				// Past the dialect's table limit the parent is not joined and holds only its key.
				if (commandArgs.Command.JoinsLeft == 0) {
					// Only the referenced key columns are selected. No args entry, alias or join
					// is added, so JoinsLeft stays at zero.
					QueryAddKeyFields(commandArgs, newCommandArgs, Property.PropertyType, Name);
					return true;
				}

				newCommandArgs.Command.QueryCommandArgsDictionary.AddUnique(newCommandArgs.AccessPath, newCommandArgs);

				newCommandArgs.HasSharedKeys = commandArgs.HasSharedKeys || HasSharedKeys;

				TableAlias tableAlias;

				// Only the caller's HasSharedKeys is tested here, not the value just combined with
				// this link's flag. On reuse, both access-path maps point this path at the cached
				// alias.
				if (commandArgs.Command.KeyColumnsAdded.ContainsKey(Property.PropertyType.Name) && commandArgs.HasSharedKeys) {
					tableAlias = commandArgs.Command.KeyColumnsAdded[Property.PropertyType.Name];

					newCommandArgs.Command.TableAliases.AccessPathKeyToAlias.AddOverride(accessPath, tableAlias.Alias);
					newCommandArgs.Command.TableAliases.AccessPathToAlias.AddOverride(accessPath, tableAlias.Alias);

					newCommandArgs.AttributesTree.TableAlias = tableAlias;
				} else {
					tableAlias = newCommandArgs.Command.TableAliases.Add(this, newCommandArgs);
					// Each new join spends one unit of JoinsLeft, and a reused alias spends none.
					// A null JoinsLeft never equals 0, so the limit never triggers, and the
					// decrement leaves it null.
					commandArgs.Command.JoinsLeft--;
				}				
								
				//Add to cache only primary keys (used to avoid a duplication with another columnAlias)
				if (IsPrimaryKey) {
					// Only primary-key links are cached by type name, so later shared-key links to
					// the same type can reuse this alias.
					commandArgs.Command.KeyColumnsAdded.AddUnique(Property.PropertyType.Name, tableAlias);
				}

				// Records the access path of this link in the command.
				commandArgs.Command.AccessPathsEnvolved.AddUnique(columnKey.AccessPath, this);

				// Recurses into the referenced type's columns with the new arguments, so the join
				// tree grows one level per link; breadth-first they wait until this level is done.
				if (commandArgs.Command.JoinsLeft != null)
					commandArgs.Command.ParentsToExpand.Enqueue(() => commandArgs.Command.GetPropertiesForQueryInit(columns, newCommandArgs));
				else
					commandArgs.Command.GetPropertiesForQueryInit(columns, newCommandArgs);

				return true;
			} catch {
				throw;
			}
		}

		/// <summary>
		/// Selects the key of a parent left unjoined from this table's foreign key columns: the
		/// first key column from columnName, the others from columns of their own names, as the
		/// join's ON clause pairs them.
		/// </summary>
		private void QueryAddKeyFields(Args.QueryCommandArgs commandArgs, Args.QueryCommandArgs keyCommandArgs, Type type, string columnName) {
			var keyColumns = Cfg.Configuration.GetKeyColumns(type);

			foreach (var keyColumn in keyColumns) {
				// The first key column takes the supplied column name, and the others keep their
				// own names. For example, link "CustomerId" to a type keyed by (Id, Branch)
				// selects CustomerId and Branch.
				var name = keyColumn == keyColumns[0] ? columnName : keyColumn.Name;
				var columnKey = new ColumnKey() { Column = keyColumn, QueryCommandArgs = keyCommandArgs };

				// A key column that is itself a link recurses into its own type, passing the
				// resolved name down until plain columns are reached.
				if (keyColumn is BelongsToAttribute) {
					columnKey.AttributesTree = new AttributesTreeDictionary();
					var innerCommandArgs = new Args.QueryCommandArgs() { AccessPath = columnKey.AccessPath, Command = commandArgs.Command, AttributesTree = columnKey.AttributesTree, Parent = keyCommandArgs };
					QueryAddKeyFields(commandArgs, innerCommandArgs, keyColumn.Property.PropertyType, name);
				} else {
					// The field sits on the caller's table alias, which is the table holding the
					// foreign key, with this link as its column attribute.
					var field = new Field() { TableAlias = commandArgs.AttributesTree.TableAlias, ColumnAttribute = this, Name = name };
					columnKey.FullColumnAlias = field.GetKey();
					field.AccessPath = columnKey.AccessPath;
					commandArgs.Command.SelectFieldsCollection.AddUnique(field.GetKey(), field);
				}

				// Each key column is registered in the key args tree under its own name, not the
				// resolved one.
				keyCommandArgs.AttributesTree.AddUnique(keyColumn.Name, columnKey);
			}
		}

		/// <summary>
		/// Like QueryAddField but narrower. There is no app-computed skip, ancestor walk, Lazy
		/// switch, join budget, access-path record or column expansion. Tree and args entries
		/// always override. The same-type recursion case returns false here, where QueryAddField
		/// returns true.
		/// </summary>
		public override bool QuerySelectAddField(Args.QueryCommandArgs commandArgs) {
			try {
				//Avoid a recursion where a belongsto add a collection that contains a belongsto of the first
				if (commandArgs.AttributesTree.TableAlias.Type == Property.PropertyType) {
					if (commandArgs.AttributesTree.Parent != null && commandArgs.AttributesTree.TableAlias.Type == commandArgs.AttributesTree.Parent.TableAlias.Type) {
						return false;
					}
				}

				var accessPath = commandArgs.AccessPath + Mapping.Configuration.Dialect.InternalAliasSeparator + Property.Name;

				//Add Column						
				var columnKey = new ColumnKey() {
					Column = this,
					AttributesTree = new AttributesTreeDictionary()
				};
				columnKey.AttributesTree.Parent = commandArgs.AttributesTree;
				columnKey.AttributesTree.Base = commandArgs.AttributesTree.Base;

				//Avoid a duplication on belongsto
				commandArgs.AttributesTree.AddOverride(Name, columnKey);

				var newCommandArgs = new Args.QueryCommandArgs();
				newCommandArgs.AttributesTree = columnKey.AttributesTree;
				newCommandArgs.AccessPath = commandArgs.AccessPath + Mapping.Configuration.Dialect.InternalAliasSeparator + Property.Name;
				newCommandArgs.Command = commandArgs.Command;
				newCommandArgs.Parent = commandArgs;

				newCommandArgs.Command.QueryCommandArgsDictionary.AddOverride(newCommandArgs.AccessPath, newCommandArgs);

				newCommandArgs.HasSharedKeys = commandArgs.HasSharedKeys || HasSharedKeys;

				TableAlias tableAlias;

				if (commandArgs.Command.KeyColumnsAdded.ContainsKey(Property.PropertyType.Name) && commandArgs.HasSharedKeys) {
					tableAlias = commandArgs.Command.KeyColumnsAdded[Property.PropertyType.Name];

					newCommandArgs.Command.TableAliases.AccessPathKeyToAlias.AddOverride(accessPath, tableAlias.Alias);
					newCommandArgs.Command.TableAliases.AccessPathToAlias.AddOverride(accessPath, tableAlias.Alias);

					newCommandArgs.AttributesTree.TableAlias = tableAlias;
				} else {
					tableAlias = newCommandArgs.Command.TableAliases.Add(this, newCommandArgs);
				}

				//Add to cache only primary keys (used to avoid a duplication with another columnAlias)
				if (IsPrimaryKey) {
					commandArgs.Command.KeyColumnsAdded.AddUnique(Property.PropertyType.Name, tableAlias);
				}

				return true;
			} catch {
				throw;
			}
		}

		public override bool ContainsAttribute(QueryCommand queryCommand, FieldDictionary fieldsCollection) {
			// The link counts as present when the collection holds its alias name computed from
			// ForeignTable and the command's table aliases.
			if (!fieldsCollection.ContainsKey(Field.GetFieldAliasName(this, ForeignTable, queryCommand.TableAliases)))
				return false;

			return true;
		}

		/// <summary>
		/// Concatenates the create scripts of every key column of the referenced type. This link is
		/// passed as the foreign key column unless a caller already passed one, so nested links
		/// keep the outermost link.
		/// </summary>
		public override string GetColumnCreateScript(ColumnReference columnReference, ColumnAttributeDictionary keyColumns = null, string name = null, ColumnAttribute foreingKeyColumn = null) {
			//ColumnName Reference TableName(ForeignKey)
			keyColumns = keyColumns ?? new ColumnAttributeDictionary();

			string columnScript = "";

			var columnKeyDictionary = Cfg.Configuration.GetKeyColumnsDictionary(Property.PropertyType);

			foreach (KeyValuePair<string, ColumnAttribute> item in columnKeyDictionary) {
				var key = item.Value.GetColumnCreateScript(columnReference, keyColumns, name, foreingKeyColumn ?? this);
				columnScript += key;
			}
			return columnScript;
		}

		/// <summary>
		/// Same scheme as the create script, for ALTER statements.
		/// </summary>
		public override string GetColumnAlterScript(ColumnReference columnReference, ColumnAttributeDictionary keyColumns = null, string name = null, ColumnAttribute foreingKeyColumn = null) {
			//ColumnName Reference TableName(ForeignKey)
			keyColumns = keyColumns ?? new ColumnAttributeDictionary();

			string columnScript = "";

			var columnKeyDictionary = Cfg.Configuration.GetKeyColumnsDictionary(Property.PropertyType);

			foreach (KeyValuePair<string, ColumnAttribute> item in columnKeyDictionary) {
				var key = item.Value.GetColumnAlterScript(columnReference, keyColumns, name, foreingKeyColumn ?? this);
				columnScript += key;
			}
			return columnScript;
		}

		/// <summary>
		/// The key column that is the ForeignKey is listed under the given name or this Name, and
		/// the other key columns keep their own names.
		/// </summary>
		public override string GetColumnNameListScript(ColumnAttributeDictionary keyColumns = null, string name = null) {
			keyColumns = keyColumns ?? new ColumnAttributeDictionary();

			string columnScript = "";

			var columnKeyList = Cfg.Configuration.GetKeyColumns(Property.PropertyType);

			foreach (var column in columnKeyList) {
				var columnName = column.Name;
				if (column.Name == ForeignKey)
					columnName = name ?? Name;

				columnScript += column.GetColumnNameListScript(keyColumns, columnName);
			}
			return columnScript;
		}

		public override void GetColumn(ColumnAttributeDictionary columns, string name = null, ColumnAttribute column = null, BelongsToAttribute fatherColumn = null) {
			//ColumnName Reference TableName(ForeignKey)
			var columnKeyList = Cfg.Configuration.GetKeyColumns(Property.PropertyType);

			foreach (var columnKey in columnKeyList) {
				// Each referenced key column adds itself under Name, and fatherColumn carries the
				// outermost link through nested calls.
				columnKey.GetColumn(columns, Name, columnKey, fatherColumn ?? this);

				//Breaks if fk = pk (inline 1:1)
				if (ForeignKey != Name && columns.ContainsKey(ForeignKey)) {
					if (Table.Name != columns[ForeignKey].Column.Table.Name) {
						//1:1
						if (this.Mapping.ColumnNameToColumn.ContainsKey(ForeignKey) && this.Mapping.ColumnNameToColumn[ForeignKey].Property.Name == Property.Name) {
							columns.AddUnique(Name, columns[ForeignKey]);
						} else {//n:1
							columns.AddUnique(Name, columns[ForeignKey]);
							columns.Remove(ForeignKey);
						}
					} else {
						//Inline 1:1 association, doesn't do anything
					}
				}
			}
		}

		/// <summary>
		/// Renames the ForeignKey column to the given name or Name, and extends the access path
		/// with this property's name for each key column.
		/// </summary>
		public override void GetField(FieldDictionary fields, string name = null, ColumnAttribute fatherColumn = null, string accessPathPart = "") {
			var columnKeyList = Cfg.Configuration.GetKeyColumns(Property.PropertyType);

			foreach (var columnKey in columnKeyList) {
				string columnName = columnKey.Name;
				if (columnKey.Name == ForeignKey) {
					columnName = name ?? Name;
				}
				columnKey.GetField(fields, columnName, this, accessPathPart + Mapping.Configuration.Dialect.InternalAliasSeparator + Property.Name);
			}
		}

		public override List<FieldMetadata> GetFieldMetadatList(string tableName, string columnName, bool isNullable, object defaultValue) {
			var names = new List<FieldMetadata>();

			// Only the first key column of the referenced type contributes metadata.
			var columnKeyDictionary = Cfg.Configuration.GetKeyColumnsDictionary(Property.PropertyType).First();

			var keyNames = columnKeyDictionary.Value.GetFieldMetadatList(
				tableName,
				null,
				isNullable,
				defaultValue);

			// When the first entry carries the referenced key name and that name differs from
			// ColumnName, it is renamed to ColumnName and refreshed through FillFieldChave.
			if (keyNames[0].FieldName == ForeignKey && ForeignKey != ColumnName) {
				keyNames[0].FieldName = ColumnName;
				keyNames[0].FillFieldChave();
			}

			names.AddRange(keyNames);

			return names;
		}

		/// <summary>
		/// Link columns contribute no identity clause.
		/// </summary>
		protected override string GetIdentityScript() {
			return "";
		}
	}
}
