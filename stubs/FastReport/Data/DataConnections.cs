// Stand-in for FastReport's data connections: the connection entries of a template's dictionary,
// with the connection string the caller points at its database.
using System.Collections.Generic;

namespace FastReport.Data
{
    public class DataConnectionBase : Base
    {
        public string ConnectionString { get; set; }
    }

    public class MySqlDataConnection : DataConnectionBase
    {
    }

    public class FirebirdDataConnection : DataConnectionBase
    {
    }

    /// <summary>
    /// The connections and parameters a template declares.
    /// </summary>
    public class Dictionary
    {
        public List<DataConnectionBase> Connections { get; } = new List<DataConnectionBase>();
    }

    public class Parameter : Base
    {
        public string FullName => Name;
        public string Expression { get; set; }
    }
}
