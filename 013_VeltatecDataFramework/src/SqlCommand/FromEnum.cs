/*
 * Default is 0, so an unassigned FromEnum field reads as Default.
 */
namespace Veltatec.Data.Framework.SqlCommand
{
    public enum FromEnum
    {
        Default = 0,
        BelongsTo = 1
    }
}
