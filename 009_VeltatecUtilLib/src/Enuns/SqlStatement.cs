/*
 * Names the four SQL statement kinds: insert, update, delete, select.
 */
namespace Veltatec.Util.Lib.Enuns
{
    public enum SqlStatement
    {
        Insert,
        Update,
        Delete,
        Select
    }
}
