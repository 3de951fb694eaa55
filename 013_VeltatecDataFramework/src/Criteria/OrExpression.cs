/*
 * Joins two sub-expressions with the OR operation text; the parentheses and the forwarding to both
 * children come from LogicalExpression.
 */
using System.Diagnostics.CodeAnalysis;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Enum;

namespace Veltatec.Data.Framework.Criteria
{
    [SuppressMessage("ReSharper", "InheritdocConsiderUsage")]
    public class OrExpression : LogicalExpression
    {
        protected override string Op
        {
            get { return CriteriaOperation.OR.Description(); }
        }

        public OrExpression(AbstractExpression left, AbstractExpression right)
            : base(left, right)
        {
        }
    }
}
