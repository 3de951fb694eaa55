/*
 * Opens an Excel 8.0 workbook through a Jet OLE DB connection string. The provider name comes from
 * the app setting, then the environment variable, and otherwise System.Data.OleDb.
 */
using System;
using System.Configuration;

namespace Veltatec.Util.Lib.Data
{
    public class ExcelJetModule : DbModuleManager
    {
        /// <summary>
        /// App setting (or environment variable) with the invariant name of the provider that reads
        /// the file; unset, System.Data.OleDb (Jet).
        /// </summary>
        public const string ProviderSetting = "Veltatec.Util.Lib.Data.ExcelJetProvider";

        public string DataSource { get; }

        public ExcelJetModule(string dataSource)
        {
            if (string.IsNullOrEmpty(dataSource))
            {
                throw new Exception("É necessário informar o arquivo XLS.");
            }

            DataSource = dataSource;

            // HDR=Yes treats the first row as column names, and IMEX=1 reads mixed-type columns as
            // text.
            CreateConnection($"Provider=Microsoft.Jet.OLEDB.4.0; Data Source={DataSource}; Extended Properties=\"Excel 8.0;HDR=Yes; IMEX=1\"",
                ConfigurationManager.AppSettings[ProviderSetting] ?? Environment.GetEnvironmentVariable(ProviderSetting) ?? "System.Data.OleDb");
        }
    }
}
