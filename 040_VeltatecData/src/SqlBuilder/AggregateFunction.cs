/*
 * Aggregate functions; each upper-case name is the same value as its mixed-case twin.
 */
namespace Veltatec.Data.SqlBuilder
{
    public enum AggregateFunction
    {
        Sum,
        Count,
        CountDistinct,
        Max,
        Avg,

        SUM = Sum,
        COUNT = Count,
        COUNT_DISTINCT = CountDistinct,
        AVG = Avg,
    }
}
