// Stand-in for FastReport's data dictionary: the template's parameters and its data connections
// with their tables and command parameters.
using System.Collections.Generic;
using System.Linq;

namespace FastReport.Data
{
    public class Parameter : Base
    {
        public object Value { get; set; }

        public string Expression { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Forgets the value and the expression.
        /// </summary>
        public void Clear()
        {
            Value = null;
            Expression = null;
        }
    }

    public class ParameterCollection : List<Parameter>
    {
        public Parameter FindByName(string name)
            => this.FirstOrDefault(p => string.Equals(p.Name, name, System.StringComparison.OrdinalIgnoreCase));
    }

    public class CommandParameter : Base
    {
        public string DefaultValue { get; set; }
    }

    /// <summary>
    /// A table of a connection: the command that fills it and the command's parameters.
    /// </summary>
    public class TableDataSource : Base
    {
        public string SelectCommand { get; set; }

        public List<CommandParameter> Parameters { get; } = new List<CommandParameter>();
    }

    public class DataConnectionBase : Base
    {
        public string ConnectionString { get; set; }

        public int CommandTimeout { get; set; } = 30;

        public List<TableDataSource> Tables { get; } = new List<TableDataSource>();
    }

    public class XmlDataConnection : DataConnectionBase
    {
    }

    public class Dictionary
    {
        public List<DataConnectionBase> Connections { get; } = new List<DataConnectionBase>();
    }
}
