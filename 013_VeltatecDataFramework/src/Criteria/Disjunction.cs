/*
 * Joins its criteria with OR inside one pair of parentheses, e.g. "(a OR b)"; with no criteria it
 * yields "1=1", so an empty OR group matches every row rather than none.
 */
using System;
using System.Text;

namespace Veltatec.Data.Framework.Criteria;

[Serializable]
public class Disjunction : Junction
{
	protected override string Op => " OR ";

	protected override string EmptyExpression => "1=1";

	public override string ToSqlString()
	{
		if (criteria.Count == 0)
		{
			return EmptyExpression;
		}
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("(");
		for (int i = 0; i < criteria.Count - 1; i++)
		{
			stringBuilder.Append(criteria[i].ToSqlString());
			stringBuilder.Append(Op);
		}
		stringBuilder.Append(criteria[criteria.Count - 1].ToSqlString());
		stringBuilder.Append(")");
		return stringBuilder.ToString();
	}
}
