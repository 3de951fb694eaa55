/*
 * Lists the three database systems that scripts can target.
 */
namespace PelnoDex.PDV.Resources.Enums
{
    public enum DBResourceScriptType
    {
        FirebirdSql,
        PostgreSql,
        MySql,
    }
}
