using Veltatec.Data.Framework.Enum;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace PelnoDex.Web.Config
{
    /// <summary>
    /// Database connection settings kept in a JSON file in the site root (config.json, the file the
    /// database updater writes there).
    /// </summary>
    public class ConfigJson
    {        
        /// <summary>
        /// The app-relative path is resolved through HostingEnvironment.MapPath, so it needs an
        /// ASP.NET hosting environment.
        /// </summary>
        private const string CONFIG_JSON_FILENAME = "~/config.json";        

        public string ServerName            { get; set; }
        public string DataBaseName          { get; set; }
        public string AnalysisServerName    { get; set; }
        public string AnalysisServerCatalog   { get; set; }

        /// <summary>
        /// The credentials may come from the JSON file; the password file, when it holds one,
        /// gives the password.
        /// </summary>
        public string User                  { get; set; }
        public string Password              { get; set; }
        [JsonIgnore]
        public string DataBaseDialect       { get; set; }

        /// <summary>
        /// MSSQLSERVER unless the file names another dialect (the updater writes it there).
        /// </summary>
        public DatabaseTypeEnum DataBaseDialectEnum { get; set; } = DatabaseTypeEnum.MssqlServer;

        private static string GetJsonFileName()
        {
            return HostingEnvironment.MapPath(CONFIG_JSON_FILENAME);
        }
        
        /// <summary>
        /// Throws if the file is missing or either the server or the database name is empty; the
        /// user and password come from outside the JSON.
        /// </summary>
        public static ConfigJson LoadInstance()
        {
            var jsonFilePath = GetJsonFileName();

            if (!File.Exists(jsonFilePath))
                throw new Exception("O arquivo de configuração não foi criado. Execute o atualizador novamente e realize a configuração.");
            
            var json = File.ReadAllText(jsonFilePath);
            // Deserialization can return null for an empty or "null" file, and the next check
            // would then throw NullReferenceException.
            ConfigJson configJson = JsonConvert.DeserializeObject<ConfigJson>(json);

            if (string.IsNullOrEmpty(configJson.ServerName))
                throw new Exception("Servidor de Banco de dados não configurado");

            if (string.IsNullOrEmpty(configJson.DataBaseName))
                throw new Exception("Banco de dados não configurado");

            string filepath = HostingEnvironment.MapPath($"~/9b4de87e1553fc2d783f77fedf0e31eb.egp");
            // OpenOrCreate combined with FileAccess.Read throws ArgumentException when the file is
            // missing, because creating it needs write access.
            using (var fileStream = new FileStream(filepath, FileMode.OpenOrCreate, FileAccess.Read))
            {
                using(var reader = new StreamReader(fileStream))
                {
                    var senha = Veltatec.Base.Utils.EncryptUtils.Decrypt(reader.ReadToEnd());
                    if (!Veltatec.Base.Utils.StringUtils.IsEmpty(senha))
                        configJson.Password = senha;
                    reader.Close();
                }
            }

            // With neither the password file nor the JSON giving one, the built-in password is
            // used, so loading does not fail here.
            if (Veltatec.Base.Utils.StringUtils.IsEmpty(configJson.Password))
            {
                configJson.Password = "<DEFAULT_DB_PASSWORD>";
            }

            // Without a user in the file, the server's administrator user.
            if (Veltatec.Base.Utils.StringUtils.IsEmpty(configJson.User))
                configJson.User = "sa";

            return configJson;
        }

        /// <summary>
        /// Overwrites the whole config file with the given values; credentials are not saved, and
        /// the returned instance has an empty User and Password.
        /// </summary>
        public static ConfigJson Create(   string serverName, string dataBaseName, 
                                            string analysisServerName, string analysisServerCatalog, 
                                            DatabaseTypeEnum dataBaseDialectEnum)
        {
            ConfigJson configJson = new ConfigJson
            {
                ServerName = serverName,
                DataBaseName = dataBaseName,
                AnalysisServerName = analysisServerName,
                AnalysisServerCatalog = analysisServerCatalog,
                DataBaseDialectEnum = dataBaseDialectEnum
            };

            // The dialect is marked JsonIgnore, so the dialectEnum argument is not written to the
            // file and only lives in the returned object.
            var json = JsonConvert.SerializeObject(configJson);
            var jsonFileName = GetJsonFileName();

            File.WriteAllText(jsonFileName, json);

            return configJson;
        }       
    }
}
