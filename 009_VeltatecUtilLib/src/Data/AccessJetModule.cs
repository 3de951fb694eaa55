/*
 * Opens a Jet 4.0 OLE DB connection to an Access MDB file through System.Data.OleDb; a null or
 * empty path throws before any connection is created.
 */
using System;

namespace Veltatec.Util.Lib.Data
{
    public class AccessJetModule : DbModuleManager
    {
        public string DataSource { get; }

        public AccessJetModule(string dataSource)
        {
            if (string.IsNullOrEmpty(dataSource))
            {
                throw new Exception("É necessário informar o arquivo MDB.");
            }

            DataSource = dataSource;

            CreateConnection($"Provider=Microsoft.Jet.OLEDB.4.0; Data Source={DataSource};",
                "System.Data.OleDb");
        }
    }
}
