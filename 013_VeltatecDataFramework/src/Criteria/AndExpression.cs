/*
 * Joins two criteria expressions with AND: it passes both operands to the LogicalExpression base
 * and supplies Op, the description text of CriteriaOperation.AND.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Enum;

namespace Veltatec.Data.Framework.Criteria
{
    [Serializable]
    public class AndExpression : LogicalExpression
    {
        protected override string Op
        {
            get { return EnumUtils.Description(CriteriaOperation.AND); }
        }

        public AndExpression(AbstractExpression left, AbstractExpression right)
            : base(left, right)
        {
        }
    }
}
