/*
 * Wraps one expression and negates it in SQL while forwarding everything else, so the wrapper can
 * stand wherever an AbstractExpression is expected. It keeps no table or alias state of its own:
 * reads and writes go to the wrapped expression. Expression must not be null, since every member
 * dereferences it.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Criteria;

/// <summary>
/// Negates the wrapped expression: renders " NOT (expression)". Every other call passes through
/// to the wrapped expression.
/// </summary>
[Serializable]
public class NotExpression : AbstractExpression
{
	public AbstractExpression Expression { get; set; }

	public NotExpression(AbstractExpression expression)
	{
		Expression = expression;
	}

	public override string TableName
	{
		get { return Expression.TableName; }
		set { Expression.TableName = value; }
	}

	public override string TypeAlias
	{
		get { return Expression.TypeAlias; }
		set { Expression.TypeAlias = value; }
	}

	public override string ToSqlString()
	{
		// The parentheses make NOT apply to the whole inner text, even when that text joins
		// several conditions with OR.
		return CriteriaOperation.NOT.Description() + "(" + Expression.ToSqlString() + ")";
	}

	public override void ResolveCriteriaAliases(FromDictionary fromDictionary)
	{
		// When the wrapper has an EntityManager, it is pushed down before resolving; otherwise the
		// inner expression keeps its own.
		Expression.EntityManager = EntityManager ?? Expression.EntityManager;
		Expression.ResolveCriteriaAliases(fromDictionary);
	}

	public override void ResolveCriteriaAliases(string tableName)
	{
		Expression.EntityManager = EntityManager ?? Expression.EntityManager;
		Expression.ResolveCriteriaAliases(tableName);
	}

	public override void GetTableNames(HashSet<string> tableHash)
	{
		Expression.GetTableNames(tableHash);
	}

	public override void GetAccessPathAliases(HashSet<string> hashSet)
	{
		Expression.GetAccessPathAliases(hashSet);
	}

	public override void SetEntityManager(IEntityManager em)
	{
		EntityManager = em;
		Expression.SetEntityManager(em);
	}

	public override void SetPrintTableName(bool value, string tableName)
	{
		Expression.SetPrintTableName(value, tableName);
	}
}
