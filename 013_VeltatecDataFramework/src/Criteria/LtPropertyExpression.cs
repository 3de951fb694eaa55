/*
 * Strict less-than comparison of two aliased properties; only the operator text is defined here,
 * and rendering and alias resolution come from PropertyExpression.
 */
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Criteria
{
    public class LtPropertyExpression : PropertyExpression
    {
        public LtPropertyExpression(string lhsAlias, string lhsPropertyName, string rhsAlias, string rhsPropertyName)
            : base(lhsAlias, lhsPropertyName, rhsAlias, rhsPropertyName)
        {
        }

        protected override string Op
        {
            get
            {
                return " < ";
            }
        }
    }
}
