using System.Linq;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Criteria;

/// <summary>
/// A group of criteria joined by the operator of the subclass (AND for Conjunction, OR for
/// Disjunction). Each Add returns the group itself, so groups can be nested as members of others.
/// </summary>
[Serializable]
public abstract class Junction : AbstractExpression
{
	protected readonly List<AbstractExpression> criteria = new List<AbstractExpression>();

	protected abstract string Op { get; }

	protected abstract string EmptyExpression { get; }

	public IList<AbstractExpression> Criteria => criteria;

	public int Count => criteria.Count;

	/// <summary>
	/// A null criterion adds nothing: callers pass optional groups (pre-filters, the search-all
	/// group) whether or not they were built.
	/// </summary>
	public Junction Add(AbstractExpression criterion)
	{
		if (criterion != null)
		{
			criteria.Add(criterion);
		}
		return this;
	}

	public Junction Add(params AbstractExpression[] criterions)
	{
		criteria.AddRange(criterions.Where(c => c != null));
		return this;
	}

	public Junction Add(IEnumerable<AbstractExpression> criterions)
	{
		criteria.AddRange(criterions.Where(c => c != null));
		return this;
	}

	public Junction Add(params Expression<Func<bool>>[] expressions)
	{
		foreach (Expression<Func<bool>> expression in expressions)
		{
			criteria.Add(ExpressionProcessor.ProcessExpression(expression));
		}
		return this;
	}

	public override void ResolveCriteriaAliases(FromDictionary fromDictionary)
	{
		foreach (AbstractExpression criterion in criteria)
		{
			criterion.EntityManager = EntityManager ?? criterion.EntityManager;
			criterion.ResolveCriteriaAliases(fromDictionary);
		}
	}

	public override void ResolveCriteriaAliases(string tableName)
	{
		foreach (AbstractExpression criterion in criteria)
		{
			criterion.EntityManager = EntityManager ?? criterion.EntityManager;
			criterion.ResolveCriteriaAliases(tableName);
		}
	}

	public override void GetTableNames(HashSet<string> tableHash)
	{
		foreach (AbstractExpression criterion in criteria)
		{
			criterion.GetTableNames(tableHash);
		}
	}

	public override void GetAccessPathAliases(HashSet<string> hashSet)
	{
		foreach (AbstractExpression criterion in criteria)
		{
			criterion.GetAccessPathAliases(hashSet);
		}
	}

	public override void SetEntityManager(IEntityManager em)
	{
		EntityManager = em;
		foreach (AbstractExpression criterion in criteria)
		{
			criterion.SetEntityManager(em);
		}
	}

	public override void SetPrintTableName(bool value, string tableName)
	{
		foreach (AbstractExpression criterion in criteria)
		{
			criterion.SetPrintTableName(value, tableName);
		}
	}
}
