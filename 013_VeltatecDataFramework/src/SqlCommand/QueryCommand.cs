/*
 * Builds and runs SQL SELECT queries for one mapped entity type and turns the result rows back
 * into entity objects. InitFields walks the mapping's columns to fill the select fields, table
 * aliases and the attributes tree. If the dialect's join limit is reached, it rebuilds the graph
 * breadth-first. Select, SelectAdd, Where and OrderBy then narrow the columns, pull in the joins
 * that restrictions need and resolve sort fields, all through QueryCommandArgsDictionary,
 * TableAliases and AccessPathsEnvolved. The materializers first run InitFields and the default
 * ordering if these are still missing, then render SQL through the dialect registered for the
 * entity's assembly. They build one entity per row from AttributesTree, recursing into parent
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

using Veltatec.Data.Framework.Args;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Dialect;

namespace Veltatec.Data.Framework.SqlCommand
{
	public class QueryCommand : QueryableCommand
	{
		/// <summary>
		/// Row offset stored by Skip; it starts at 0 and Skip does not check it.
		/// </summary>
		public int SkipRows;
		/// <summary>
		/// Row limit stored by Max(int); when positive, the materializers also use it as the
		/// starting capacity of the list or dictionary they fill.
		/// </summary>
		public int? MaxRows;

		/// <summary>
		/// Set only by the three-argument OfSub overload.
		/// </summary>
		public QueryCommand FatherQuery { get; set; }
		/// <summary>
		/// Requested paths, each mapped to itself; BuildAccessPathHashSet checks it so that a
		/// parent object that was itself requested gets all its plain columns, not just its keys.
		/// Because it is built with ToDictionary, a path requested twice throws ArgumentException.
		/// </summary>
		public Dictionary<string, string> LastAccessPathsRequested { get; set; }
		/// <summary>
		/// Path to column for everything resolved into the select so far; parent paths that have
		/// been expanded are stored with a null column, so Where still sees them as present and
		/// does not add them again.
		/// </summary>
		public Dictionary<string, ColumnAttribute> AccessPathsEnvolved { get; set; }

		public DetachedCriteria Criteria { get; set; }

		public List<string> SelectClause { get; set; }
		public List<string> FromClause { get; set; }
		public List<string> InnerJoins { get; set; }
		/// <summary>
		/// Cleared by OrderBy and replaced by InitOrderBy, so Select or a default ordering discards
		/// any sort order set earlier.
		/// </summary>
		public OrderByCollection OrderByCollection { get; set; }
		/// <summary>
		/// Set by OfSub for sub-selects.
		/// </summary>
		public bool IsNotPrintOrderBy { get; set; }
		/// <summary>
		/// When set, GetPropertiesForQuerySelect adds no key columns on its own, and Where takes
		/// out of the select the fields it had to add only for a restriction's joins.
		/// </summary>
		public bool IsNotPrintSelectKeys { get; set; }

		/// <summary>
		/// Set while InitFields builds a graph breadth-first: the joins left under the dialect's
		/// table limit. A parent met when none is left holds only its key.
		/// </summary>
		public int? JoinsLeft { get; set; }

		/// <summary>
		/// The columns of parents joined breadth-first, waiting their turn.
		/// </summary>
		public Queue<Action> ParentsToExpand { get; } = new Queue<Action>();

		/// <summary>
		/// Private, so instances come only from the Of and OfSub factories; every collection starts
		/// empty so the select methods can add to it without null checks.
		/// </summary>
		private QueryCommand(IEntityManager entityManager, IManagedEntity entityInstance) : base(entityManager, entityInstance)
		{
			SelectClause = new List<string>();
			FromClause = new List<string>();
			InnerJoins = new List<string>();
			OrderByCollection = new OrderByCollection();
			AccessPathsEnvolved = new Dictionary<string, ColumnAttribute>();
			
			KeyColumnsAdded = new Dictionary<string, TableAlias>();
		}

		/// <summary>
		/// Sub-select with no entity manager: no ORDER BY, no automatic key columns, and an alias
		/// prefix so its table aliases stay apart from those of the outer query. A caller using
		/// this overload must set EntityManager before calling OrderBy, Where or any materializer,
		/// because they read its Configuration or Connection.
		/// </summary>
		public static QueryCommand OfSub(IManagedEntity entityInstance)
		{
			QueryCommand query = QueryCommand.Of(entityInstance);
			
			query.IsNotPrintOrderBy = true;
			query.IsNotPrintSelectKeys = true;
			query.AliasPrefix = "_SUB";

			return query;
		}

		/// <summary>
		/// Same as OfSub(entityInstance), with the entity manager attached.
		/// </summary>
		public static QueryCommand OfSub(IEntityManager entityManager, IManagedEntity entityInstance)
		{
			QueryCommand query = QueryCommand.OfSub(entityInstance);
			query.EntityManager = entityManager;

			return query;
		}

		/// <summary>
		/// Same as the two-argument OfSub, and also records the enclosing query in FatherQuery.
		/// </summary>
		public static QueryCommand OfSub(IEntityManager entityManager, IManagedEntity entityInstance, QueryCommand fatherQuery)
		{
			QueryCommand query = QueryCommand.OfSub(entityInstance);
			query.EntityManager = entityManager;
			query.FatherQuery = fatherQuery;

			return query;
		}

		public static QueryCommand Of(IEntityManager entityManager, IManagedEntity entityInstance)
		{
			return new QueryCommand(entityManager, entityInstance);
		}

		/// <summary>
		/// Passes a null entity manager; EntityManager has to be assigned before anything reads its
		/// Configuration or Connection.
		/// </summary>
		public static QueryCommand Of(IManagedEntity entityInstance)
		{
			return new QueryCommand(null, entityInstance);
		}

		/// <summary>
		/// Clears the field clauses and AccessPathsEnvolved, then registers the root args under the
		/// entity type's name, which is the first segment of every access path. The lookups in
		/// OrderBy and Select later stop at this root entry.
		/// </summary>
		private QueryCommandArgs InitCommandAndArgs()
		{
			this.ResetFieldClauses();
			this.AccessPathsEnvolved = new Dictionary<string, ColumnAttribute>();
			
			var commandArgs =
				new QueryCommandArgs
				{
					AttributesTree = this.AttributesTree,
					AccessPath = this.Type.Name,
					Command = this,
					Parent = null
				};

			DictionaryUtils.AddUnique(this.QueryCommandArgsDictionary, commandArgs.AccessPath, commandArgs);

			return commandArgs;
		}

		/// <summary>
		/// The first pass joins the whole graph. If the aliases it produced reach MaxJoinTables, a
		/// second pass runs with JoinsLeft one below the limit and then drains ParentsToExpand in
		/// FIFO order; an expansion may queue more expansions, so the loop runs until the queue is
		/// empty. Example: a limit of 5 and a graph that produced 7 aliases gives a rebuild with
		/// JoinsLeft = 4. JoinsLeft goes back to null afterwards so later calls are not capped.
		/// </summary>
		public override void InitFields(IMapping mapping, bool generatePk)
		{
			try
			{
				this.GetPropertiesForQueryInit(mapping.ColumnNameToColumn.Values.ToArray(), this.InitCommandAndArgs());

				// A graph past the dialect's table limit is built again breadth-first: the nearest
				// parents are joined while the limit allows, the farther ones hold only their keys.
				int? maxJoinTables = mapping.Configuration.Dialect.MaxJoinTables;
				if (maxJoinTables != null && this.TableAliases.Count >= maxJoinTables)
				{
					this.JoinsLeft = maxJoinTables - 1;
					this.GetPropertiesForQueryInit(mapping.ColumnNameToColumn.Values.ToArray(), this.InitCommandAndArgs());
					while (this.ParentsToExpand.Count > 0)
						this.ParentsToExpand.Dequeue()();
					this.JoinsLeft = null;
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Default ordering: ascending on the first primary-key field found in
		/// SelectFieldsCollection; the break means only one key column is used even for composite
		/// keys. With no key field selected, the collection stays empty.
		/// </summary>
		private void InitOrderBy()
		{
			//Limpa caso tenha
			this.OrderByCollection = new OrderByCollection();

			foreach (Field field in SelectFieldsCollection.Values)
			{
				if (field.ColumnAttribute.IsPrimaryKey)
				{
					OrderBy orderBy = new OrderBy(field.GetFieldString())
					{
						Order = OrderByEnum.ASC,
						Field = field
					};

					this.OrderByCollection.Add(orderBy);
					break;
				}
			}
		}

		/// <summary>
		/// Resolves each OrderBy to a Field on the right table alias. The first order with an empty
		/// AccessPath switches to the default ordering and returns at once; the default replaces
		/// the collection, so orders added earlier in the same call are lost. Each order's
		/// AccessPath is rewritten to the rendered field string.
		/// </summary>
		public QueryCommand OrderBy(params OrderBy[] orders)
		{
			try
			{
				this.OrderByCollection.Clear();		//Limpa caso tenha

				if (this.SelectFieldsCollection == null)
				{
					IMapping mapping = this.EntityManager.Configuration.Mappings[this.EntityInstance.GetType()];
					this.InitFields(mapping, false);
				}

				// Calling OrderBy with no arguments falls back to the primary-key ordering.
				if (orders == null || orders.Length == 0)
				{
					InitOrderBy();
				}
				else
				{
					foreach (OrderBy order in orders)
					{
						if (String.IsNullOrEmpty(order.AccessPath))
						{
							InitOrderBy();
							return this;
						}

						ColumnAttribute parentColumn = null;
						// Example: for "Order.Customer.Name" this is "Order.Customer"; when it is
						// just the root type name, the column belongs to the main table and there
						// is no parent column.
						string parentAccessPath = ManagedEntityUtils.ParseDeclaringPath(order.AccessPath);

						if (parentAccessPath != this.EntityInstance.GetType().Name)
						{
							parentColumn = ManagedEntityUtils.GetColumnAttribute(parentAccessPath, this.EntityManager.Configuration);
						}

						ColumnAttribute columnAttribute = ManagedEntityUtils.GetColumnAttribute(order.AccessPath, this.EntityManager.Configuration);

						string parentAccessPathKey = ManagedEntityUtils.ParseDeclaringPath(order.AccessPath);
						string parentAlias = null;

						TableAlias parentalTableAlias = null;

						// The parent path is not joined yet:
						// ResolveCommandArgUntilReachRootCommandArg adds the joins from the
						// nearest registered ancestor down to it. A root-level column uses the
						// main table alias.
						if (!this.TableAliases.AccessPathKeyToAlias.ContainsKey(parentAccessPathKey))
						{
							if (parentColumn != null)
							{
								QueryCommandArgs parentCommand = ResolveCommandArgUntilReachRootCommandArg(parentColumn, parentAccessPath);

								parentalTableAlias = parentCommand.AttributesTree.TableAlias;

								parentAlias = parentalTableAlias.Alias;
							}
							else
							{
								parentalTableAlias = this.TableAliases.MainTableAlias;
							}
						}
						else
						{
							parentAlias = this.TableAliases.AccessPathKeyToAlias[parentAccessPathKey];

							parentalTableAlias = this.TableAliases.AliasToTableAlias[parentAlias];
						}

						// The field name comes from the column attribute, and the alias from the
						// table that declares it.
						order.Field = new Field
						{
							Name = columnAttribute.Name,
							TableAlias = parentalTableAlias,
							ColumnAttribute = columnAttribute
						};

						order.AccessPath = order.Field.GetFieldString();
						this.OrderByCollection.Add(order);
					}
				}

				return this;
			}
			catch
			{
				throw;
			}
		}

		//Resolve os QueryCommandArgs onde estão os paths da clausula OrderBy
		private QueryCommandArgs ResolveCommandArgUntilReachRootCommandArg(ColumnAttribute column, string accessPath)
		{
			string parentAccessPath = ManagedEntityUtils.ParseDeclaringPath(accessPath);

			if (this.QueryCommandArgsDictionary.ContainsKey(accessPath))
			{
				return this.QueryCommandArgsDictionary[accessPath];
			}
			else
			{
				ColumnAttribute parentColumnAttribute = ManagedEntityUtils.GetColumnAttribute(parentAccessPath, this.EntityManager.Configuration);
				QueryCommandArgs parentAttributesTree = ResolveCommandArgUntilReachRootCommandArg(parentColumnAttribute, parentAccessPath);

				ColumnKey columnKey = new ColumnKey()
				{
					Column = column,
					AttributesTree = new AttributesTreeDictionary(),
					QueryCommandArgs = parentAttributesTree
				};
				columnKey.AttributesTree.Parent = parentAttributesTree.AttributesTree;
				columnKey.AttributesTree.Base = parentAttributesTree.AttributesTree.Base;	//O Root

				parentAttributesTree.AttributesTree.AddUnique(column.Name, columnKey);

				QueryCommandArgs commandArgs =
					new QueryCommandArgs
					{
						AccessPath = accessPath,
						Command = this,
						AttributesTree = columnKey.AttributesTree,
						Parent = parentAttributesTree
					};

				DictionaryUtils.AddUnique(commandArgs.Command.QueryCommandArgsDictionary, commandArgs.AccessPath, commandArgs);

				commandArgs.Command.TableAliases.Add((BelongsToAttribute) column, commandArgs);

				return commandArgs;
			}
		}

		/// <summary>
		/// Skips sub-query columns; each remaining column's QueryAddField decides how it joins the
		/// select.
		/// </summary>
		public void GetPropertiesForQueryInit(ColumnAttribute[] columns, QueryCommandArgs commandArgs)
		{
			foreach (ColumnAttribute attribute in columns)
			{
				if (!attribute.IsSubQuery)
				{
					this.HandleField(attribute, commandArgs);
				}
			}
		}

		public void GetPropertiesForQueryInit(IEnumerable<ColumnAttribute> columns, QueryCommandArgs commandArgs)
		{
			this.GetPropertiesForQueryInit(columns.ToArray(), commandArgs);
		}

		/// <summary>
		/// Records requested paths into every given dictionary. The root type name expands into all
		/// of the entity's primitive and foreign-key paths. Any other path must resolve to a
		/// column, or it throws. A parent-object column is not recorded itself but is replaced by
		/// its key paths, and by all its plain column paths if the parent was itself requested.
		/// Example: requesting "Order.Customer" records "Order.Customer.Id" and, since it was
		/// requested, also the other Customer columns.
		/// </summary>
		private void BuildAccessPathHashSet(bool isAddSelectFieldCollection, IEnumerable<string> accessPaths, IManagedEntity entityInstance,
												params Dictionary<string, ColumnAttribute>[] dictionaries)
		{
			foreach (string accessPath in accessPaths)
			{
				if (accessPath == entityInstance.GetType().Name)
				{
					//Todos os primitivos da main table
					this.BuildAccessPathHashSet(isAddSelectFieldCollection, ManagedEntityUtils.GetAccessPathsPrimitive(entityInstance), entityInstance, dictionaries);
					this.BuildAccessPathHashSet(isAddSelectFieldCollection, ManagedEntityUtils.GetAccessPathsForeignKey(entityInstance), entityInstance, dictionaries);
				}
				else
				{
					ColumnAttribute column = ManagedEntityUtils.GetColumnAttribute(accessPath);
					if (column == null)
						throw new Exception(string.Format("Invalid property.\nClass: {0}\nProperty Requested: {1}", entityInstance.GetType().Name, accessPath));

					QueryCommandArgs commandArgs = null;
					string parentAccessPath = ManagedEntityUtils.ParseDeclaringPath(accessPath);
					// The select field is added only when the declaring path already has args; the
					// path is still recorded in the dictionaries either way.
					if (this.QueryCommandArgsDictionary.ContainsKey(parentAccessPath))
						commandArgs = this.QueryCommandArgsDictionary[parentAccessPath];

					if (commandArgs != null)
					{
						commandArgs.IsAddSelectFieldCollection = isAddSelectFieldCollection;
						column.QuerySelectAddField(commandArgs);
					}

					var parentalColumn = column as BelongsToAttribute;
					if (parentalColumn != null)
					{
						foreach (var dictionary in dictionaries)
						{
							//A property does objeto tem que adicionar primeiramente pra depois expandi-la
							dictionary.Remove(accessPath);
						}

						List<string> keyProperties = new List<string>();
						keyProperties.AddRange(
							Configuration.GetProperties(
								Configuration.GetKeyColumns(parentalColumn.Property.PropertyType),
								entityInstance,
								accessPath)
								.Select(x => x.Value.MemberAccessPath));

						// Only a parent named directly in the request gets all of its plain
						// columns; a parent reached on the way to a deeper path gets only its
						// keys.
						if (LastAccessPathsRequested != null && LastAccessPathsRequested.ContainsKey(accessPath))
						{
							keyProperties.AddRange(
								Configuration.GetProperties(
									Configuration.GetMapping(parentalColumn).OnlyColumnProperties.Values,
									entityInstance,
									accessPath)
									.Select(x => x.Value.MemberAccessPath));
						}

						var proccessingAccessPaths = new HashSet<string>(keyProperties);

						this.BuildAccessPathHashSet(isAddSelectFieldCollection, proccessingAccessPaths, 
							entityInstance, dictionaries);
					}
					else
					{
						foreach (var dictionary in dictionaries)
							DictionaryUtils.AddUnique(dictionary, accessPath, column);
					}
				}
			}
		}
		/// <summary>
		/// Unless select keys are suppressed, the root entity's key paths are added first so each
		/// row can be identified, and then the requested paths are processed.
		/// </summary>
		public void GetPropertiesForQuerySelect(string[] accessPathsArrayRequested)
		{
			this.LastAccessPathsRequested = accessPathsArrayRequested.ToDictionary(x => x);

			if (!IsNotPrintSelectKeys)
			{
				MappedPropertyDictionary properties = Configuration.GetKeyProperties(this.EntityInstance.GetType());
				this.BuildAccessPathHashSet(true,
											 properties.Select(x => x.Value.MemberAccessPath),
											 this.EntityInstance,
											 this.AccessPathsEnvolved);
			}
			
			this.ProccessAccessPaths(true, accessPathsArrayRequested);
		}
		/// <summary>
		/// After recording the requested paths, it walks the list ParseAccessPathIncremental
		/// returns for each recorded path, minus the first entry. It adds each intermediate parent
		/// to the select, and for a parent object it swaps the path for the parent's key paths.
		/// removeProperties makes sure each parent is expanded once even when several paths share
		/// it.
		/// </summary>
		private void ProccessAccessPaths(bool isAddSelectFieldCollection, string[] accessPathsArrayRequested)
		{
			this.BuildAccessPathHashSet(isAddSelectFieldCollection,
										 accessPathsArrayRequested,
										 this.EntityInstance,
										 this.AccessPathsEnvolved);

			var removeProperties = new HashSet<string>();

			// Iterates a snapshot because AccessPathsEnvolved is changed inside the loop.
			var currentForHasRemoval = new Dictionary<string, ColumnAttribute>(this.AccessPathsEnvolved);
			var deepProcessRoot = new Dictionary<string, ColumnAttribute>(this.AccessPathsEnvolved);

			foreach (var current in currentForHasRemoval)
			{
				var accessPathParents = ManagedEntityUtils.ParseAccessPathIncremental(current.Key);
				accessPathParents = accessPathParents.Skip(1).ToList();

				foreach (var accessPathParent in accessPathParents)
				{
					if (removeProperties.Contains(accessPathParent))
						continue;

					var column = ManagedEntityUtils.GetColumnAttribute(accessPathParent);
					QueryCommandArgs commandArgs = null;

					string parentAccessPath = ManagedEntityUtils.ParseDeclaringPath(accessPathParent);
					if (this.QueryCommandArgsDictionary.ContainsKey(parentAccessPath))
						commandArgs = this.QueryCommandArgsDictionary[parentAccessPath];

					bool currentAddProceed = true;

					// QuerySelectAddField's result decides whether a parent object goes on to have
					// its keys expanded; without args for the declaring path, expansion goes
					// ahead.
					if (column != null && commandArgs != null)
					{
						commandArgs.IsAddSelectFieldCollection = isAddSelectFieldCollection;
						currentAddProceed = column.QuerySelectAddField(commandArgs);
					}

					var parentalColumn = column as BelongsToAttribute;
					
					if (parentalColumn != null && currentAddProceed)
					{
						//A property does objeto tem que adicionar primeiramente pra depois expandi-la
						deepProcessRoot.Remove(accessPathParent);
						this.AccessPathsEnvolved.Remove(accessPathParent);

						List<string> keyProperties = new List<string>();
						keyProperties.AddRange(
							Configuration.GetProperties(
								Configuration.GetKeyColumns(parentalColumn.Property.PropertyType),
								this.EntityInstance,
								accessPathParent)
								.Select(x => x.Value.MemberAccessPath));

						var proccessingAccessPaths = new HashSet<string>(keyProperties);

						this.BuildAccessPathHashSet(isAddSelectFieldCollection, proccessingAccessPaths, 
							this.EntityInstance, this.AccessPathsEnvolved, deepProcessRoot);
						
						removeProperties.Add(accessPathParent);
					}
				}
			}

			// Expanded parents go back in with a null column so Where treats them as already
			// joined.
			foreach (var removeProperty in removeProperties)
			{
				if (!AccessPathsEnvolved.ContainsKey(removeProperty))
					AccessPathsEnvolved.Add(removeProperty, null);
			}
		}
		/// <summary>
		/// Turns each lambda into its fully qualified path and hands the list to the string
		/// overload. Two lambdas yielding the same path make ToDictionary throw.
		/// </summary>
		public void GetPropertiesForQuerySelect(Expression<Func<object>>[] expressions)
		{
			try
			{
				LinkedList<string> accessPathsArrayRequested = new LinkedList<string>();

				foreach (Expression<Func<object>> expression in expressions)
				{
					string accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
					accessPathsArrayRequested.AddLast(accessPath);
				}

				LastAccessPathsRequested = accessPathsArrayRequested.ToDictionary(x => x);

				this.GetPropertiesForQuerySelect(accessPathsArrayRequested.ToArray());
			}
			catch
			{
				throw;
			}
		}
		/// <summary>
		/// Unlike GetPropertiesForQueryInit, this does not skip sub-query columns: QueryAddField
		/// runs for every column given.
		/// </summary>
		public void GetPropertiesForQuerySelect(ColumnAttribute[] columns, QueryCommandArgs commandArgs)
		{
			foreach (ColumnAttribute column in columns)
			{
				column.QueryAddField(commandArgs);
			}
		}
		public void GetPropertiesForQuerySelect(IEnumerable<ColumnAttribute> columns, QueryCommandArgs commandArgs)
		{
			this.GetPropertiesForQuerySelect(columns.ToArray(), commandArgs);
		}
		/// <summary>
		/// Adds to the current selection without resetting it and without touching the ordering; a
		/// null array leaves the query unchanged.
		/// </summary>
		public QueryCommand SelectAdd(params Expression<Func<object>>[] expressions)
		{
			if (expressions == null)
				return this;

			this.ProccessAccessPaths(true, ExpressionProcessor.GetFullQualifiedAccessPaths(expressions));
		
			return this;
		}
		/// <summary>
		/// The flag is stored on each args before QuerySelectAddField; Where passes false for
		/// sub-selects so restriction joins stay out of their column list.
		/// </summary>
		public QueryCommand SelectAdd(bool isAddSelectFieldCollection, params string[] accessPaths)
		{
			if (accessPaths == null)
				return this;

			this.ProccessAccessPaths(isAddSelectFieldCollection, accessPaths);

			return this;
		}
		/// <summary>
		/// Starts the selection over, since InitCommandAndArgs wipes earlier fields and
		/// AccessPathsEnvolved, then installs the primary-key ordering. Call OrderBy after Select,
		/// or the custom order is replaced. An empty or null array leaves the query unchanged.
		/// </summary>
		public QueryCommand Select(params Expression<Func<object>>[] expressions)
		{
			if (expressions == null || expressions.Length == 0)
				return this;

			this.InitCommandAndArgs();
			this.GetPropertiesForQuerySelect(expressions);
			this.InitOrderBy();

			return this;
		}
		public QueryCommand Select(params string[] accessPaths)
		{
			if (accessPaths == null || accessPaths.Length == 0)
				return this;

			this.InitCommandAndArgs();
			this.GetPropertiesForQuerySelect(accessPaths);
			this.InitOrderBy();

			return this;
		}
		/// <summary>
		/// A null sequence leaves the query unchanged; an empty one reaches the array overload and
		/// does nothing there either.
		/// </summary>
		public QueryCommand Select(IEnumerable<Expression<Func<object>>> expressions)
		{
			if (expressions == null)
				return this;

			return this.Select(expressions.ToArray());
		}
		public QueryCommand Select(IEnumerable<string> accessPaths)
		{
			if (accessPaths == null)
				return this;

			return this.Select(accessPaths.ToArray());
		}
		/// <summary>
		/// Applies a criteria only once: a null or already processed criteria returns the query as
		/// it is, keeping any earlier WHERE. Restriction paths missing from AccessPathsEnvolved are
		/// added through SelectAdd so their joins exist before aliases are resolved. The criteria
		/// is then marked processed, so the same instance passed to another query is skipped there.
		/// </summary>
		public QueryCommand Where(DetachedCriteria criteria)
		{
			if (criteria != null && !criteria.IsProcessed)
			{
				if (this.SelectFieldsCollection == null)
				{
					IMapping mapping = this.EntityManager.Configuration.Mappings[this.EntityInstance.GetType()];
					this.InitFields(mapping, false);
				}

				//Arranca os exigidos
				var restrictionAccessPaths = new HashSet<string>();
				criteria.GetAccessPathAliases(restrictionAccessPaths);
				
				if (this.AccessPathsEnvolved != null)
				{
					foreach (var accessPath in restrictionAccessPaths)
					{
						//Lembrar que tanto a SelectAccessPaths quanto os caminhos da restrição iniciam com o tipo da classe!
						if (!AccessPathsEnvolved.ContainsKey(accessPath) && accessPath != EntityInstance.GetType().Name)
						{
							// Keys are selected only for outer queries; a sub-select adds the path
							// just for its join.
							SelectAdd(!this.IsNotPrintSelectKeys, accessPath);

							if (this.IsNotPrintSelectKeys)
							{
								// ToList copies the entries so removing from
								// SelectFieldsCollection inside the loop is allowed; fields at the
								// path itself or directly under it leave the select, while their
								// joins stay.
								foreach (var key in this.SelectFieldsCollection.ToList())
								{
									if (key.Value.AccessPath == accessPath)
									{
										this.SelectFieldsCollection.Remove(key.Key);
									}
									else if (ManagedEntityUtils.ParseDeclaringPath(key.Value.AccessPath) == accessPath)
									{
										this.SelectFieldsCollection.Remove(key.Key);
									}
								}
							}
						}
					}
				}
				
				this.WhereCriteria = this.ResolveCriteriaAliases(criteria);
			}
			else
			{
				return this;
			}

			// WhereClause holds only this keyword; WhereString appends the criteria SQL after it.
			this.WhereClause.Clear();
			this.WhereClause.Add(" WHERE ");

			criteria.IsProcessed = true;
			this.Criteria = criteria;
			return this;
		}
		public QueryCommand Where(params Expression<Func<bool>>[] expressions)
		{
			DetachedCriteria criteria = DetachedCriteria.New(expressions);

			return this.Where(criteria);
		}
		/// <summary>
		/// Gives each top-level expression of the conjunction and the disjunction the entity
		/// manager and this query's aliases. The same criteria instance is returned, changed in
		/// place.
		/// </summary>
		public override DetachedCriteria ResolveCriteriaAliases(DetachedCriteria criteria)
		{
			if (criteria.Conjunction != null)
				foreach (AbstractExpression expression in criteria.Conjunction.Criteria)
				{
					expression.EntityManager = EntityManager;
					expression.ResolveCriteriaAliases(TableAliases);
				}

			if (criteria.Disjunction != null)
				foreach (AbstractExpression expression in criteria.Disjunction.Criteria)
				{
					expression.EntityManager = EntityManager;
					expression.ResolveCriteriaAliases(TableAliases);
				}

			return criteria;
		}

		protected override void HandleField(ColumnAttribute attribute, QueryCommandArgs commandArgs)
		{
			attribute.QueryAddField(commandArgs);
		}

		/// <summary>
		/// Reading never creates keys, so this and HandleSecondaryKeyField throw if the base class
		/// calls them.
		/// </summary>
		protected override void HandlePrimaryKeyField(FieldDictionary fieldsValuesClause, IncrementalKeyAttribute attribute, IManagedEntity entityInstance, bool generatePk)
		{
			throw new NotSupportedException();
		}

		protected override void HandleSecondaryKeyField(FieldDictionary fieldsValuesClause, CompositeKeyPartAttribute attribute, IManagedEntity entityInstance, bool generatePk)
		{
			throw new NotSupportedException();
		}

		public QueryCommand Skip(int numRows)
		{
			this.SkipRows = numRows;
			return this;
		}

		public QueryCommand Max(int maxRows)
		{
			this.MaxRows = maxRows;
			return this;
		}

		/// <summary>
		/// Selects the greatest value of each selected column (SQL MAX) instead of the rows, as a
		/// sub-select that compares against one value.
		/// </summary>
		public QueryCommand Max()
		{
			this.IsSelectMax = true;
			return this;
		}

		public bool IsSelectMax { get; set; }

		/// <summary>
		/// With IsSelectMax, each select field becomes MAX(field), joined by the dialect's column
		/// separator. Example: fields a.ID and a.VAL give "MAX(a.ID)", the separator, then
		/// "MAX(a.VAL)". The dialect here comes from EntityManager.Configuration rather than the
		/// per-assembly configuration.
		/// </summary>
		public override string GetFieldsQuoted()
		{
			if (!IsSelectMax)
				return base.GetFieldsQuoted();

			return string.Join(EntityManager.Configuration.Dialect.ColumnSeparator, SelectFieldsCollection.Values.Select(field => "MAX(" + field.GetFieldString() + ")"));
		}

		/// <summary>
		/// Opens the connection if it is closed and leaves it open. It builds the fields and
		/// default ordering if they are still missing. Any failure is rethrown as a new exception
		/// whose message has the SQL text appended.
		/// </summary>
		public DataTable ToDataTable()
		{
			try
			{
				if (EntityManager.Connection.State == ConnectionState.Closed)
					EntityManager.Connection.Open();

				if (SelectFieldsCollection == null)
				{
					IMapping mapping = EntityManager.Configuration.Mappings[EntityInstance.GetType()];
					InitFields(mapping, false);
				}

				if (this.OrderByCollection == null || this.OrderByCollection.Count == 0)
				{
					this.InitOrderBy();
				}

				return DataModule.GetDataTable(EntityManager, ToSqlString());
			}
			catch (Exception error)
			{
				throw new Exception(string.Format("Erro: {0}\n\n{1}", error.Message, ToSqlString()));
			}
		}

		public IList<IManagedEntity> ToList() 
		{ 
			return ToList<IManagedEntity>();
		}
		/// <summary>
		/// Each row makes a new instance of the query's Type through its assembly, so the type
		/// needs a public parameterless constructor, and the cast to T throws if Type is not
		/// assignable to T. A positive MaxRows only presizes the list.
		/// </summary>
		public IList<T> ToList<T>() where T : IManagedEntity
		{
			try
			{
				if (EntityManager.Connection.State == ConnectionState.Closed)
					EntityManager.Connection.Open();

				IList<T> entities;

				if (SelectFieldsCollection == null)
				{
					IMapping mapping = EntityManager.Configuration.Mappings[EntityInstance.GetType()];
					InitFields(mapping, false);
				}

				if (this.OrderByCollection == null || this.OrderByCollection.Count == 0)
				{
					this.InitOrderBy();
				}

				string sql = ToSqlString();

				using (DataTable dataTable = DataModule.GetDataTable(EntityManager, sql))
				{
					if (MaxRows.HasValue && MaxRows > 0)
						entities = new List<T>(Convert.ToInt32(MaxRows));
					else
						entities = new List<T>();

					foreach (DataRow row in dataTable.Rows)
					{
						T entityInstance = (T)Type.Assembly.CreateInstance(Type.FullName);

						// Top-level keys of the attributes tree: entity-typed properties are
						// filled recursively from the same row, and plain ones straight from their
						// column.
						foreach (ColumnKey attributeKey in AttributesTree.Values)
						{
							try
							{
								if (DbTypeUtils.IsEntityClass(attributeKey.Column.Property.PropertyType))
								{
									RecursiveSetPropertiesFromDataRow(entityInstance, attributeKey, row);
								}
								else
								{
									// The dialect is found through the entity's assembly simple
									// name, which is the key into ConfigurationsByAssembly.
									string prefix = entityInstance.GetType().Assembly.GetName().Name;

									string columnAlias = ConfigurationEnvironment.ConfigurationsByAssembly[prefix].Dialect.GetTableAliasUnQuoted(attributeKey.FullColumnAlias);

									// Columns absent from the result are skipped, so properties
									// that were not selected keep their default values.
									if (row.Table.Columns.Contains(columnAlias))
									{
										ManagedEntityUtils.SetPropertyValue(EntityManager, entityInstance, attributeKey.Column.Property, row[columnAlias]);
									}
								}
							}
							catch (Exception e)
							{
								throw new Exception(string.Format("Row Proccess Error:\n{0}\nVO: [{1}] Property: [{2}] Campo SQL: [{3}]", e.Message, EntityInstance.GetType().Name, attributeKey.Column.Property.Name, attributeKey.Column.Name));
							}
						}

						// Found by reflection, so every entity type must have a public settable
						// IsLoaded property.
						entityInstance.GetType().GetProperty("IsLoaded").SetValue(entityInstance, true, null);

						entities.Add(entityInstance);
					}
				}

				return entities;
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Erro: {0}\n\n{1}", ex.Message, ToSqlString()));
			}
		}

		/// <summary>
		/// Reads only the first table; a DataSet with no tables throws.
		/// </summary>
		public IList<T> FromDataSet<T>(DataSet dataSet) where T : IManagedEntity
		{
			return FromDataTable<T>(dataSet.Tables[0]);
		}

		/// <summary>
		/// Maps a DataTable obtained elsewhere, without touching the connection. Its column names
		/// must match the unquoted aliases this query would produce. The table passed in is
		/// disposed once every row is mapped.
		/// </summary>
		public IList<T> FromDataTable<T>(DataTable dataTable) where T : IManagedEntity
		{
			try
			{
				IList<T> entities;

				if (MaxRows.HasValue && MaxRows > 0)
					entities = new List<T>(Convert.ToInt32(MaxRows));
				else
					entities = new List<T>();

				// AttributesTree is filled by InitFields, so it must run before the rows are read.
				if (SelectFieldsCollection == null)
				{
					IMapping mapping = EntityManager.Configuration.Mappings[EntityInstance.GetType()];
					InitFields(mapping, false);
				}

				if (this.OrderByCollection == null || this.OrderByCollection.Count == 0)
				{
					this.InitOrderBy();
				}

				foreach (DataRow row in dataTable.Rows)
				{
					T entityInstance = (T)Type.Assembly.CreateInstance(Type.FullName);

					foreach (ColumnKey attributeKey in AttributesTree.Values)
					{
						try
						{
							if (DbTypeUtils.IsEntityClass(attributeKey.Column.Property.PropertyType))
							{
								RecursiveSetPropertiesFromDataRow(entityInstance, attributeKey, row);
							}
							else
							{
								string prefix = entityInstance.GetType().Assembly.GetName().Name;

								string columnAlias = ConfigurationEnvironment.ConfigurationsByAssembly[prefix].Dialect.GetTableAliasUnQuoted(attributeKey.FullColumnAlias);

								if (row.Table.Columns.Contains(columnAlias))
								{
									ManagedEntityUtils.SetPropertyValue(EntityManager, entityInstance, attributeKey.Column.Property, row[columnAlias]);
								}
							}
						}
						catch (Exception e)
						{
							throw new Exception(string.Format("Row Proccess Error:\n{0}\nVO: [{1}] Property: [{2}] Campo SQL: [{3}]", e.Message, EntityInstance.GetType().Name, attributeKey.Column.Property.Name, attributeKey.Column.Name));
						}
					}

					entityInstance.GetType().GetProperty("IsLoaded").SetValue(entityInstance, true, null);

					entities.Add(entityInstance);
				}

				dataTable.Dispose();

				return entities;
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Erro: {0}\n\n{1}", ex.Message, ToSqlString()), ex);
			}
		}

		public IManagedEntity[] ToArray() { return this.ToArray<IManagedEntity>(); }
		/// <summary>
		/// The array is sized to the row count; a MaxRows value plays no part here.
		/// </summary>
		public T[] ToArray<T>() where T : IManagedEntity
		{
			try
			{
				if (EntityManager.Connection.State == ConnectionState.Closed)
					EntityManager.Connection.Open();

				if (SelectFieldsCollection == null)
				{
					IMapping mapping = EntityManager.Configuration.Mappings[EntityInstance.GetType()];
					InitFields(mapping, false);
				}

				if (this.OrderByCollection == null || this.OrderByCollection.Count == 0)
				{
					this.InitOrderBy();
				}

				using (DataTable dataTable = DataModule.GetDataTable(EntityManager, ToSqlString()))
				{
					T[] entities = new T[dataTable.Rows.Count];
					int i = 0;

					foreach (DataRow row in dataTable.Rows)
					{
						T entityInstance = (T)Type.Assembly.CreateInstance(Type.FullName);
						
						foreach (ColumnKey attributeKey in AttributesTree.Values)
						{
							try
							{
								if (DbTypeUtils.IsEntityClass(attributeKey.Column.Property.PropertyType))
								{
									RecursiveSetPropertiesFromDataRow(entityInstance, attributeKey, row);
								}
								else
								{
									string prefix = entityInstance.GetType().Assembly.GetName().Name;

									string columnAlias = ConfigurationEnvironment.ConfigurationsByAssembly[prefix].Dialect.GetTableAliasUnQuoted(attributeKey.FullColumnAlias);

									if (row.Table.Columns.Contains(columnAlias))
									{
										ManagedEntityUtils.SetPropertyValue(EntityManager, entityInstance, attributeKey.Column.Property, row[columnAlias]);
									}
								}
							}
							catch (Exception e)
							{
								throw new Exception(string.Format("Row Proccess Error:\n{0}\nVO: [{1}] Property: [{2}] Campo SQL: [{3}]", e.Message, EntityInstance.GetType().Name, attributeKey.Column.Property.Name, attributeKey.Column.Name));
							}
						}

						entityInstance.GetType().GetProperty("IsLoaded").SetValue(entityInstance, true, null);

						entities[i] = entityInstance;

						i++;
					}

					return entities;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Erro: {0}\n\n{1}", ex.Message, ToSqlString()), ex);
			}
		}

		public HashSet<IManagedEntity> ToHashSet() { return this.ToHashSet<IManagedEntity>(); }
		/// <summary>
		/// Rows that T's own Equals and GetHashCode treat as equal end up as a single element.
		/// </summary>
		public HashSet<T> ToHashSet<T>() where T : IManagedEntity
		{
			try
			{
				if (EntityManager.Connection.State == ConnectionState.Closed)
					EntityManager.Connection.Open();

				if (SelectFieldsCollection == null)
				{
					IMapping mapping = EntityManager.Configuration.Mappings[EntityInstance.GetType()];
					InitFields(mapping, false);
				}

				if (this.OrderByCollection == null || this.OrderByCollection.Count == 0)
				{
					this.InitOrderBy();
				}

				using (DataTable dataTable = DataModule.GetDataTable(EntityManager, ToSqlString()))
				{
					var entities = new HashSet<T>();

					foreach (DataRow row in dataTable.Rows)
					{
						T entityInstance = (T)Type.Assembly.CreateInstance(Type.FullName);

						foreach (ColumnKey attributeKey in AttributesTree.Values)
						{
							try
							{
								if (DbTypeUtils.IsEntityClass(attributeKey.Column.Property.PropertyType))
								{
									RecursiveSetPropertiesFromDataRow(entityInstance, attributeKey, row);
								}
								else
								{
									string prefix = entityInstance.GetType().Assembly.GetName().Name;

									string columnAlias = ConfigurationEnvironment.ConfigurationsByAssembly[prefix].Dialect.GetTableAliasUnQuoted(attributeKey.FullColumnAlias);

									if (row.Table.Columns.Contains(columnAlias))
									{
										ManagedEntityUtils.SetPropertyValue(EntityManager, entityInstance, attributeKey.Column.Property, row[columnAlias]);
									}
								}
							}
							catch (Exception e)
							{
								throw new Exception(string.Format("Row Proccess Error:\n{0}\nVO: [{1}] Property: [{2}] Campo SQL: [{3}]", e.Message, EntityInstance.GetType().Name, attributeKey.Column.Property.Name, attributeKey.Column.Name));
							}
						}

						entityInstance.GetType().GetProperty("IsLoaded").SetValue(entityInstance, true, null);

						entities.Add(entityInstance);
					}

					return entities;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Erro: {0}\n\n{1}", ex.Message, ToSqlString()));
			}
		}

		/// <summary>
		/// Keyed by each entity's PrimaryKey; Dictionary.Add throws when two rows share a key, for
		/// example rows repeated by a join, and that error is rethrown with the SQL.
		/// </summary>
		public Dictionary<string, T> ToDictionary<T>() where T : IManagedEntity
		{
			try
			{
				if (EntityManager.Connection.State == ConnectionState.Closed)
					EntityManager.Connection.Open();

				if (SelectFieldsCollection == null)
				{
					IMapping mapping = EntityManager.Configuration.Mappings[EntityInstance.GetType()];
					InitFields(mapping, false);
				}

				if (this.OrderByCollection == null || this.OrderByCollection.Count == 0)
				{
					this.InitOrderBy();
				}

				using (DataTable dataTable = DataModule.GetDataTable(EntityManager, ToSqlString()))
				{
					Dictionary<string, T> entities;

					if (MaxRows.HasValue && MaxRows > 0)
						entities = new Dictionary<string, T>(Convert.ToInt32(MaxRows));
					else
						entities = new Dictionary<string, T>();

					foreach (DataRow row in dataTable.Rows)
					{
						T entityInstance = (T)Type.Assembly.CreateInstance(Type.FullName);

						foreach (ColumnKey attributeKey in AttributesTree.Values)
						{
							try
							{
								if (DbTypeUtils.IsEntityClass(attributeKey.Column.Property.PropertyType))
								{
									RecursiveSetPropertiesFromDataRow(entityInstance, attributeKey, row);
								}
								else
								{
									// Like the other materializers, this passes FullColumnAlias
									// through the dialect's GetTableAliasUnQuoted.
									string prefix = entityInstance.GetType().Assembly.GetName().Name;

									string columnAlias = ConfigurationEnvironment.ConfigurationsByAssembly[prefix].Dialect.GetTableAliasUnQuoted(attributeKey.FullColumnAlias);

									if (row.Table.Columns.Contains(columnAlias))
									{
										ManagedEntityUtils.SetPropertyValue(EntityManager, entityInstance, attributeKey.Column.Property, row[columnAlias]);
									}
								}
							}
							catch (Exception e)
							{
								throw new Exception(string.Format("Row Proccess Error:\n{0}\nVO: [{1}] Property: [{2}] Campo SQL: [{3}]", e.Message, EntityInstance.GetType().Name, attributeKey.Column.Property.Name, attributeKey.Column.Name));
							}
						}

						entityInstance.GetType().GetProperty("IsLoaded").SetValue(entityInstance, true, null);

						entities.Add(entityInstance.PrimaryKey, entityInstance);
					}

					return entities;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Erro: {0}\n\n{1}", ex.Message, ToSqlString()));
			}
		}

		/// <summary>
		/// Builds the parent object held in one entity-typed property and returns how many values
		/// were set in it and in all of its nested parents. The object is assigned only when that
		/// count is above zero. So a parent whose columns are all absent, or for which
		/// SetPropertyValue returned false every time, is left unset rather than set to an empty
		/// object. Example: Address sets 2 values and Customer sets 1 directly, so the Customer
		/// call returns 3.
		/// </summary>
		public int RecursiveSetPropertiesFromDataRow(IManagedEntity entityInstance, ColumnKey attributeKey, DataRow row)
		{
			IManagedEntity instance = (IManagedEntity)attributeKey.Column.Property.PropertyType.Assembly.CreateInstance(attributeKey.Column.Property.PropertyType.FullName);
			AttributesTreeDictionary innerAttributes = attributeKey.AttributesTree;

			instance.GetType().GetProperty("IsLoaded").SetValue(instance, true, null);

			int result = 0;

			foreach (var innerAttributeKey in innerAttributes)
			{
				try
				{
					if (DbTypeUtils.IsEntityClass(innerAttributeKey.Value.Column.Property.PropertyType))
					{
						result += RecursiveSetPropertiesFromDataRow(instance, innerAttributeKey.Value, row);
					}
					else
					{
						string prefix = instance.GetType().Assembly.GetName().Name;

						string columnAlias = ConfigurationEnvironment.ConfigurationsByAssembly[prefix].Dialect.GetTableAliasUnQuoted(innerAttributeKey.Value.FullColumnAlias);

						if (row.Table.Columns.Contains(columnAlias))
						{
							// Only a successful set counts toward the result that decides whether
							// the parent gets assigned.
							if (ManagedEntityUtils.SetPropertyValue(EntityManager, instance, innerAttributeKey.Value.Column.Property, row[columnAlias]))
							{
								result++;
							}
						}
					}
				}
				catch (Exception e)
				{
					// The alias is worked out again so the error message can include the raw value
					// that failed.
					string prefix = instance.GetType().Assembly.GetName().Name;
					string columnAlias = ConfigurationEnvironment.ConfigurationsByAssembly[prefix].Dialect.GetTableAliasUnQuoted(innerAttributeKey.Value.FullColumnAlias);

					throw new Exception(string.Format("Inner Property Error: {0}\nVO: [{1}] Property: [{2}] Campo SQL: [{3}] Valor: [{4}]", 
						e.Message, instance.GetType().Name, innerAttributeKey.Value.Column.Property.Name, 
						innerAttributeKey.Value.Column.Name, row[columnAlias]));
				}
			}

			if (result > 0)
			{
				attributeKey.Column.Property.SetValue(entityInstance, instance, null);
			}

			return result;
		}

		/// <summary>
		/// Empty until Where has run; Where fills WhereClause and WhereCriteria together, so they
		/// are read as a pair here.
		/// </summary>
		public string WhereString()
		{
			if (WhereClause.Count > 0)
			{
				return ClauseListToString(WhereClause) + WhereCriteria.ToSqlString();
			}
			else
				return "";
		}

		/// <summary>
		/// Builds the fields if they are still missing, then lets the dialect registered for the
		/// entity's assembly name lay out the full query from this command.
		/// </summary>
		public override string ToSqlString()
		{
			try
			{
				if (SelectFieldsCollection == null)
				{
					IMapping mapping = EntityManager.Configuration.Mappings[EntityInstance.GetType()];
					InitFields(mapping, false);
				}

				string entityProjectName = EntityInstance.GetType().Assembly.GetName().Name;

				Dialect.Dialect dialect =
						ConfigurationEnvironment.ConfigurationsByAssembly[entityProjectName].Dialect;

				return dialect.QueryStructure(this);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Same preparation as ToSqlString; the layout comes from the dialect's
		/// SimpleSelectStructure.
		/// </summary>
		public string ToSqlSimpleString()
		{
			try
			{
				if (SelectFieldsCollection == null)
				{
					IMapping mapping = EntityManager.Configuration.Mappings[EntityInstance.GetType()];
					InitFields(mapping, false);
				}

				string entityProjectName = EntityInstance.GetType().Assembly.GetName().Name;

				Dialect.Dialect dialect =
						ConfigurationEnvironment.ConfigurationsByAssembly[entityProjectName].Dialect;

				return dialect.SimpleSelectStructure(this);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Same preparation; the SQL text comes from the dialect's CountCommand for this command.
		/// </summary>
		public string ToCountSqlString()
		{
			try
			{
				if (SelectFieldsCollection == null)
				{
					IMapping mapping = EntityManager.Configuration.Mappings[EntityInstance.GetType()];
					InitFields(mapping, false);
				}

				string entityProjectName = EntityInstance.GetType().Assembly.GetName().Name;

				Dialect.Dialect dialect =
						ConfigurationEnvironment.ConfigurationsByAssembly[entityProjectName].Dialect;

				return dialect.CountCommand(this);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Writes "FROM ", the main alias of the given dictionary and then each join of this
		/// query's TableAliases, using their string forms and a trailing space after each.
		/// </summary>
		public string FromToString(FromDictionary tableAliases)
		{
			StringBuilder tablesStringBuilder = new StringBuilder("FROM ");
			tablesStringBuilder.Append(tableAliases.MainTableAlias);
			tablesStringBuilder.Append(" ");

			foreach (Join join in TableAliases.Values)
			{
				tablesStringBuilder.Append(join + " ");
			}

			return tablesStringBuilder.ToString();
		}
	}
}
