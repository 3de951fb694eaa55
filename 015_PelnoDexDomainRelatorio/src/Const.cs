/*
 * Holds the database name constant used by the report domain.
 */
namespace PelnoDex.Domain.Relatorio
{
    public static class Const
    {
        public const string VeltatecRelatorioDatabaseName = "VeltatecRelatorio";
    }
}
