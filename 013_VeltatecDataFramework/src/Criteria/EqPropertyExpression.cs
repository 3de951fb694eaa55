/*
 * An equality criterion that compares a property with another alias's property or with a value,
 * using the EQUAL operation's description as its operator.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Enum;

namespace Veltatec.Data.Framework.Criteria;

public class EqPropertyExpression : PropertyExpression
{
	protected override string Op => EnumUtils.Description(CriteriaOperation.EQUAL);

	public EqPropertyExpression(string lhsAlias, string lhsPropertyName, string rhsAlias, string rhsPropertyName)
		: base(lhsAlias, lhsPropertyName, rhsAlias, rhsPropertyName)
	{
	}

	public EqPropertyExpression(string lhsAlias, string lhsPropertyName, object value)
		: base(lhsAlias, lhsPropertyName, value)
	{
	}
}
