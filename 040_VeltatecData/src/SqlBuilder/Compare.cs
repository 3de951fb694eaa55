namespace Veltatec.Data.SqlBuilder
{
    /// <summary>
    /// Comparison operators of the SQL builder. The callers spell some operators in several ways;
    /// each spelling is an alias of the same value.
    /// </summary>
    public enum Compare
    {
        Equal,
        NotEqual,
        Greater,
        GreaterEqual,
        Less,
        LessEqual,
        Like,
        Is,
        IsNot,
        In,

        Equals = Equal,
        EQUALS = Equal,
        EqualTo = Equal,
        EQUAL = Equal,
        Different = NotEqual,
        Not = IsNot,
        GreaterThan = Greater,
        GREATERTHAN = Greater,
        GreaterOrEqual = GreaterEqual,
        GreaterThanOrEqual = GreaterEqual,
        GreatEqual = GreaterEqual,
        LessThan = Less,
        LesserThan = Less,
        LESS_THAN = Less,
        LesserEqual = LessEqual,
        LessOrEqual = LessEqual,
        LessEquals = LessEqual,
        LessThanOrEqual = LessEqual,
    }
}
