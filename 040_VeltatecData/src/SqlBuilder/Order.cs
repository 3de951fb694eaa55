/*
 * Sort directions; Desc is the same value as Descending.
 */
namespace Veltatec.Data.SqlBuilder
{
    public enum Order
    {
        Ascending,
        Descending,

        Desc = Descending,
    }
}
