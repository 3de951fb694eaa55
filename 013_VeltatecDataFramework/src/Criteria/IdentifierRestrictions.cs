/*
 * Factory methods for comparisons between two fields and for negation. Each one only builds the
 * matching expression object, which then renders and resolves itself.
 */
namespace Veltatec.Data.Framework.Criteria
{
    /// <summary>
    /// Column-to-column restrictions built from two mapped field names, as the expression
    /// processor gives them.
    /// </summary>
    public static class IdentifierRestrictions
    {
        public static AbstractExpression IdentifierEq(string propertyName, string otherPropertyName)
        {
            // Both aliases are null here, so only the two field names are fixed at creation.
            return new EqPropertyExpression(null, propertyName, null, otherPropertyName);
        }

        public static AbstractExpression IdentifierLt(string propertyName, string otherPropertyName)
        {
            return new LtPropertyExpression(null, propertyName, null, otherPropertyName);
        }

        public static AbstractExpression IdentifierLe(string propertyName, string otherPropertyName)
        {
            return new LePropertyExpression(null, propertyName, null, otherPropertyName);
        }

        public static AbstractExpression Not(AbstractExpression expression)
        {
            return new NotExpression(expression);
        }
    }
}
