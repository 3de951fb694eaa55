/*
 * Declares how a per-company database connection is created, exposed and tested, and how to ask
 * whether configuration exists.
 */
using System.Data.Common;

namespace PelnoDex.PDV.Web.Data
{
    public interface IDbContext
    {
        DbConnection Connection { get; }
        bool HasConfiguration();
        void CreateConnection(int empresaId);
        bool TestConnection();
    }
}
