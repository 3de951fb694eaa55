/*
 * A criterion that renders the always-false "1 != 1" and has no alias or table, so the alias
 * methods have nothing to change or report.
 */
using System;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Criteria;

[Serializable]
public class ConstantDifferentExpression : AbstractExpression
{
	public override string ToSqlString()
	{
		try
		{
			return "1 != 1";
		}
		catch
		{
			throw;
		}
	}

	public override void ResolveCriteriaAliases(FromDictionary fromDictionary)
	{
	}

	public override void ResolveCriteriaAliases(string tableName)
	{
	}

	public override void GetAccessPathAliases(global::System.Collections.Generic.HashSet<string> hashSet)
	{
	}
}
