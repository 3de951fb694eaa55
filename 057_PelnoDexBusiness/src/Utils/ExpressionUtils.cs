namespace System.Linq.Expressions
{
    /// <summary>
    /// Gives lambdas their expression type where they are written inline, so a member path and a
    /// condition can be handed to the criteria and expression lists as they are.
    /// </summary>
    public static class ExpressionUtils
    {
        public static Expression<Func<object>> Expr(Expression<Func<object>> expression)
        {
            return expression;
        }

        public static Expression<Func<bool>> Expr(Expression<Func<bool>> expression)
        {
            return expression;
        }

        public static Expression<Func<object>> GetPropertyFromExpression(Expression<Func<object>> expression)
        {
            return expression;
        }
    }
}
