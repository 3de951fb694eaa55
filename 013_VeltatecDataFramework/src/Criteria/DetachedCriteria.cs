/*
 * Holds a query's criteria as an AND group and an OR group, renders them as one SQL condition, and
 * builds them from lambda conditions. The factories turn each Expression<Func<bool>> into one
 * criterion through ManagedEntityUtils or ExpressionProcessor and place it in a group. The static
 * ResolveCriteriaAliases overloads descend through nested junction, logical, NOT and sub-select
 * expressions to flag leaves, while the instance walkers call each top-level criterion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.Criteria;

[Serializable]
public class DetachedCriteria
{
	public bool IsProcessed { get; set; }

	/// <summary>
	/// Only matters when both groups are set: true joins them with AND, false with OR.
	/// </summary>
	public bool IsAndBetweenJunctions { get; set; }

	public Conjunction Conjunction { get; set; }

	public Disjunction Disjunction { get; set; }

	public DetachedCriteria()
	{
	}

	public string ToSqlString()
	{
		try
		{
			string result = "1=1";
			if (Disjunction != null || Conjunction != null)
			{
				// Neither group gives "1=1", and a single group gives its own SQL. With both,
				// conjunction "(a AND b)", disjunction "(c OR d)" and the flag false, the result
				// is "((a AND b) OR (c OR d))".
				result = ((Disjunction == null) ? ((Conjunction == null) ? result : Conjunction.ToSqlString()) : ((Conjunction == null) ? Disjunction.ToSqlString() : (IsAndBetweenJunctions ? ("(" + Conjunction.ToSqlString() + " AND " + Disjunction.ToSqlString() + ")") : ("(" + Conjunction.ToSqlString() + " OR " + Disjunction.ToSqlString() + ")"))));
			}
			return result;
		}
		catch
		{
			throw;
		}
	}

	public override string ToString()
	{
		return ToSqlString();
	}

	/// <summary>
	/// Same as ResolveCriteriaAliases; the criteria object is changed in place and returned.
	/// </summary>
	public static DetachedCriteria SetPrintTableNameAsAlias(DetachedCriteria criteria, bool printTableNameAsAlias = true)
	{
		return ResolveCriteriaAliases(criteria, printTableNameAsAlias);
	}

	public static DetachedCriteria ResolveCriteriaAliases(DetachedCriteria criteria, bool printTableNameAsAlias = true)
	{
		if (criteria.Conjunction != null)
		{
			foreach (AbstractExpression criterion in criteria.Conjunction.Criteria)
			{
				ResolveCriteriaAliases(criterion, printTableNameAsAlias);
			}
		}
		if (criteria.Disjunction != null)
		{
			foreach (AbstractExpression criterion2 in criteria.Disjunction.Criteria)
			{
				ResolveCriteriaAliases(criterion2, printTableNameAsAlias);
			}
		}
		return criteria;
	}

	public static void ResolveCriteriaAliases(InSubSelectExpression subSelectExpression, bool printTableNameAsAlias = true)
	{
		ResolveCriteriaAliases(subSelectExpression.Query.Criteria, printTableNameAsAlias);
	}

	public static void ResolveCriteriaAliases(Junction junction, bool printTableNameAsAlias = true)
	{
		foreach (AbstractExpression criterion in junction.Criteria)
		{
			ResolveCriteriaAliases(criterion, printTableNameAsAlias);
		}
	}

	public static void ResolveCriteriaAliases(LogicalExpression expression, bool printTableNameAsAlias = true)
	{
		ResolveCriteriaAliases(expression.Left, printTableNameAsAlias);
		ResolveCriteriaAliases(expression.Right, printTableNameAsAlias);
	}

	public static void ResolveCriteriaAliases(NotExpression expression, bool printTableNameAsAlias = true)
	{
		ResolveCriteriaAliases(expression.Expression, printTableNameAsAlias);
	}

	/// <summary>
	/// Overloads bind by static type, so every node reached as AbstractExpression is re-dispatched
	/// here by its runtime type; only nodes that are not a junction, logical, NOT or sub-select
	/// expression get PrintTableNameAsAlias set.
	/// </summary>
	public static void ResolveCriteriaAliases(AbstractExpression expression, bool printTableNameAsAlias = true)
	{
		if (expression is Junction)
		{
			ResolveCriteriaAliases((Junction)expression, printTableNameAsAlias);
		}
		else if (expression is LogicalExpression)
		{
			ResolveCriteriaAliases((LogicalExpression)expression, printTableNameAsAlias);
		}
		else if (expression is NotExpression)
		{
			ResolveCriteriaAliases((NotExpression)expression, printTableNameAsAlias);
		}
		else if (expression is InSubSelectExpression)
		{
			ResolveCriteriaAliases((InSubSelectExpression)expression, printTableNameAsAlias);
		}
		else
		{
			expression.PrintTableNameAsAlias = printTableNameAsAlias;
		}
	}

	/// <summary>
	/// Every leaf criterion whose Alias is not one of the entities' table names gets its TableName
	/// set to the first name the set yields; with no entities and such a leaf, First throws
	/// InvalidOperationException.
	/// </summary>
	public void ResolveTableAlias(params IManagedEntity[] entities)
	{
		HashSet<string> tableHash = new HashSet<string>();
		foreach (IManagedEntity managedEntity in entities)
		{
			tableHash.Add(managedEntity.TableAttribute.Name);
		}
		if (Conjunction != null)
		{
			foreach (AbstractExpression criterion in Conjunction.Criteria)
			{
				ResolveTableAliasRecursive(criterion, tableHash);
			}
		}
		if (Disjunction != null)
		{
			foreach (AbstractExpression criterion2 in Disjunction.Criteria)
			{
				ResolveTableAliasRecursive(criterion2, tableHash);
			}
		}
	}

	public void ResolveTableAliasRecursive(Junction junction, HashSet<string> tableHash)
	{
		foreach (AbstractExpression criterion in junction.Criteria)
		{
			ResolveTableAliasRecursive(criterion, tableHash);
		}
	}

	public void ResolveTableAliasRecursive(LogicalExpression expression, HashSet<string> tableHash)
	{
		ResolveTableAliasRecursive(expression.Left, tableHash);
		ResolveTableAliasRecursive(expression.Right, tableHash);
	}

	private void ResolveTableAliasRecursive(AbstractExpression expression, HashSet<string> tableHash)
	{
		// Only junctions are descended into here; any other node, a logical expression included,
		// is treated as one leaf.
		if (expression is Junction)
		{
			ResolveTableAliasRecursive((Junction)expression, tableHash);
		}
		else if (!tableHash.Contains(expression.Alias))
		{
			expression.TableName = tableHash.First();
		}
	}

	public HashSet<string> GetTableNames()
	{
		HashSet<string> tableHash = new HashSet<string>();
		return GetTableNames(tableHash);
	}

	public HashSet<string> GetTableNames(HashSet<string> tableHash)
	{
		if (Conjunction != null)
		{
			foreach (AbstractExpression criterion in Conjunction.Criteria)
			{
				criterion.GetTableNames(tableHash);
			}
		}
		if (Disjunction != null)
		{
			foreach (AbstractExpression criterion2 in Disjunction.Criteria)
			{
				criterion2.GetTableNames(tableHash);
			}
		}
		return tableHash;
	}

	/// <summary>
	/// Only the direct criteria of each group are called; any nesting is left to each criterion.
	/// </summary>
	public void SetEntityManager(IEntityManager em)
	{
		if (Conjunction != null)
		{
			foreach (AbstractExpression criterion in Conjunction.Criteria)
			{
				criterion.SetEntityManager(em);
			}
		}
		if (Disjunction != null)
		{
			foreach (AbstractExpression criterion2 in Disjunction.Criteria)
			{
				criterion2.SetEntityManager(em);
			}
		}
	}

	public void SetPrintTableName(bool value, string tableName)
	{
		if (Conjunction != null)
		{
			foreach (AbstractExpression criterion in Conjunction.Criteria)
			{
				criterion.SetPrintTableName(value, tableName);
			}
		}
		if (Disjunction != null)
		{
			foreach (AbstractExpression criterion2 in Disjunction.Criteria)
			{
				criterion2.SetPrintTableName(value, tableName);
			}
		}
	}

	public void GetAccessPathAliases(HashSet<string> hashSet)
	{
		if (Conjunction != null)
		{
			foreach (AbstractExpression criterion in Conjunction.Criteria)
			{
				criterion.GetAccessPathAliases(hashSet);
			}
		}
		if (Disjunction != null)
		{
			foreach (AbstractExpression criterion2 in Disjunction.Criteria)
			{
				criterion2.GetAccessPathAliases(hashSet);
			}
		}
	}

	/// <summary>
	/// Each group of the other criteria becomes one nested criterion of the matching group here; a
	/// group that is null on this side receives nothing.
	/// </summary>
	public DetachedCriteria Concat(DetachedCriteria detachedCriteria)
	{
		Conjunction?.Add((AbstractExpression)detachedCriteria?.Conjunction);
		Disjunction?.Add((AbstractExpression)detachedCriteria?.Disjunction);
		return this;
	}

	/// <summary>
	/// Appends to the AND group, which must already exist; Conjunction is not created here.
	/// </summary>
	public DetachedCriteria Add(params Expression<Func<bool>>[] expressions)
	{
		Conjunction.Add(expressions);
		return this;
	}

	public DetachedCriteria Add(params AbstractExpression[] criterions)
	{
		Conjunction.Add(criterions);
		return this;
	}

	public static DetachedCriteria New(params Expression<Func<bool>>[] expressions)
	{
		return ManagedEntityUtils.GetCriteria(expressions);
	}

	/// <summary>
	/// T only names the entity the criteria are about; the criteria are the same as New's.
	/// </summary>
	public static DetachedCriteria New<T>(params Expression<Func<bool>>[] expressions)
	{
		return New(expressions);
	}

	/// <summary>
	/// The criteria of a condition over the members of the lambda's parameter (a => a.X == y &amp;&amp;
	/// a.Z != w): the parameter is read as an entity instance held by the expression, as New's
	/// conditions read a captured one, and each operand of the &amp;&amp; chain is one condition.
	/// </summary>
	public static DetachedCriteria New<T>(Expression<Func<T, bool>> expression) where T : new()
	{
		// The lambda's parameter is replaced by a field read on a constant holder of a fresh T, so
		// the conditions read an entity member the way New's conditions read a captured variable;
		// this is why T needs a parameterless constructor.
		var entity = Expression.Field(Expression.Constant(new EntityHolder<T> { Entity = new T() }), nameof(EntityHolder<T>.Entity));
		var body = new ParameterReplacer(expression.Parameters[0], entity).Visit(expression.Body);
		var conditions = new List<Expression<Func<bool>>>();
		// An && chain nests to the left, so walking left and inserting each right operand at the
		// front keeps source order: a.X==1 && a.Y==2 && a.Z==3 is ((X && Y) && Z), giving [Z],
		// then [Y, Z], then [X, Y, Z] once the remaining left operand is added. An && in
		// parentheses on the right, and any ||, stay one condition.
		for (; body is BinaryExpression and && and.NodeType == ExpressionType.AndAlso; body = and.Left)
		{
			conditions.Insert(0, Expression.Lambda<Func<bool>>(and.Right));
		}
		conditions.Insert(0, Expression.Lambda<Func<bool>>(body));
		return New(conditions.ToArray());
	}

	private sealed class EntityHolder<T>
	{
		/// <summary>
		/// Must stay a field with this name, since New&lt;T&gt; reads it through Expression.Field
		/// and nameof.
		/// </summary>
		public T Entity;
	}

	private sealed class ParameterReplacer : ExpressionVisitor
	{
		private readonly ParameterExpression parameter;
		private readonly Expression replacement;

		public ParameterReplacer(ParameterExpression parameter, Expression replacement)
		{
			this.parameter = parameter;
			this.replacement = replacement;
		}

		/// <summary>
		/// Swaps only the lambda's own parameter; any other parameter, such as one of a nested
		/// lambda, is left as is.
		/// </summary>
		protected override Expression VisitParameter(ParameterExpression node) => node == parameter ? replacement : node;
	}

	public static DetachedCriteria NewAnd(params Expression<Func<bool>>[] expressions)
	{
		DetachedCriteria criteria = ManagedEntityUtils.GetCriteria(expressions);
		// Makes ToSqlString join the AND and OR groups with AND instead of OR.
		criteria.IsAndBetweenJunctions = true;
		return criteria;
	}

	/// <summary>
	/// An empty AND group, to be filled with Add.
	/// </summary>
	public static DetachedCriteria And()
	{
		return NewAnd();
	}

	public static DetachedCriteria NewFromKeys<T>(T entityInstance, string keyValuesSerialized) where T : IManagedEntity
	{
		return ManagedEntityUtils.GetEntityKeysCriteria(entityInstance, keyValuesSerialized);
	}

	public static DetachedCriteria NewOr(params Expression<Func<bool>>[] expressions)
	{
		// Only the OR group is set, so with no expressions the criteria render as "1=1".
		DetachedCriteria detachedCriteria = new DetachedCriteria();
		detachedCriteria.Disjunction = Restrictions.Disjunction();
		foreach (Expression<Func<bool>> fieldValues in expressions)
		{
			AbstractExpression value = ExpressionProcessor.ProcessExpression(fieldValues);
			detachedCriteria.Disjunction.Add(value);
		}
		return detachedCriteria;
	}

	public DetachedCriteria AndDisjunction(ref Disjunction disjunction, params Expression<Func<bool>>[] expressions)
	{
		// Creates both groups when null, adds one criterion per expression to the OR group, then
		// adds that group as a single criterion of the AND group. Through ref the caller keeps the
		// same Disjunction, so criteria it adds later still show in the SQL; passing it again adds
		// it to the AND group a second time.
		Conjunction = Conjunction ?? Restrictions.Conjunction();
		disjunction = disjunction ?? Restrictions.Disjunction();
		foreach (Expression<Func<bool>> fieldValues in expressions)
		{
			AbstractExpression value = ExpressionProcessor.ProcessExpression(fieldValues);
			disjunction.Add(value);
		}
		Conjunction.Add((AbstractExpression)disjunction);
		return this;
	}

	public DetachedCriteria AndDisjunction(params Expression<Func<bool>>[] expressions)
	{
		Disjunction disjunction = Restrictions.Disjunction();
		return AndDisjunction(ref disjunction, expressions);
	}

	public DetachedCriteria Or(params Expression<Func<bool>>[] expressions)
	{
		// Created on first use; later calls append to the same top-level OR group.
		Disjunction = Disjunction ?? Restrictions.Disjunction();
		foreach (Expression<Func<bool>> fieldValues in expressions)
		{
			AbstractExpression value = ExpressionProcessor.ProcessExpression(fieldValues);
			Disjunction.Add(value);
		}
		return this;
	}
}
