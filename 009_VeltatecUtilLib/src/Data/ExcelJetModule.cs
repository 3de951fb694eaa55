using System;

namespace Veltatec.Util.Lib.Data
{
    public class ExcelJetModule : DbModuleManager
    {
        public string DataSource { get; }

        public ExcelJetModule(string dataSource)
        {
            if (string.IsNullOrEmpty(dataSource))
            {
                throw new Exception("É necessário informar o arquivo XLS.");
            }

            DataSource = dataSource;

            CreateConnection($"Provider=Microsoft.Jet.OLEDB.4.0; Data Source={DataSource}; Extended Properties=\"Excel 8.0;HDR=Yes; IMEX=1\"",
                "System.Data.OleDb");
        }
    }
}
