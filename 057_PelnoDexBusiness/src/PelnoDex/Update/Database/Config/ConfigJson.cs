using System;

using Newtonsoft.Json;

using Veltatec.Data.Framework.Enum;

using System.IO;
using Veltatec.Base.Utils;

namespace PelnoDex.Update.Database.Config
{
    /// <summary>
    /// Connection settings for the database updater, stored as config.json inside the given ERP
    /// folder. User, Password and DataBaseDialect are never written to that file.
    /// </summary>
    public class ConfigJson
    {
        #region Public

        #region Constants

        /// <summary>
        /// Joined with the folder passed to LoadInstance or Create, so each folder has its own
        /// settings file.
        /// </summary>
        private const string CONFIG_JSON_FILENAME = "config.json";
        /// <summary>
        /// Separate file holding the encrypted password, kept in the same folder as config.json.
        /// </summary>
        private const string PASSWORD_FILENAME = "9b4de87e1553fc2d783f77fedf0e31eb.egp";

        #endregion

        /// <summary>
        /// Nome do servidor de Banco de Dados.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Nome do Banco de Dados.
        /// </summary>
        public string DataBaseName { get; set; }

        /// <summary>
        /// Nome do servidor de Analises (SSAS).
        /// </summary>
        public string AnalysisServerName { get; set; }

        /// <summary>
        /// Catalogo do Analises da instancia do Sistema.
        /// </summary>
        public string AnalysisServerCatalog { get; set; }

        /// <summary>
        /// Usuário do Banco de Dados.
        /// </summary>
        [JsonIgnore]
        public string User { get; set; }

        /// <summary>
        /// Senha do Banco de Dados.
        /// </summary>
        [JsonIgnore]
        public string Password { get; set; }

        /// <summary>
        /// Propriedade interna de controle do Banco de Dados.
        /// </summary>
        [JsonIgnore]
        public string DataBaseDialect { get; set; }

        /// <summary>
        /// Controla o Tipo de Banco de Dados que essa aplicação web utiliza.
        /// </summary>
        public DatabaseTypeEnum DataBaseDialectEnum { get; set; } = DatabaseTypeEnum.MssqlServer;
        #endregion

        #region Private

        #region Methods

        /// <summary>
        /// Obtem o nome do arquivo json.
        /// </summary>
        /// <returns></returns>
        private static string GetJsonFileName(string zenteBexPath)
        {
            return Path.Combine(zenteBexPath, CONFIG_JSON_FILENAME);
        }

        #endregion

        #endregion

        #region Public

        #region Methods

        /// <summary>
        /// Carrega o arquivo json para aplicação.
        /// </summary>
        /// <returns></returns>
        public static ConfigJson LoadInstance(string zenteBexPath)
        {
            // Both loading and creating go through GetJsonFileName, so they always point at the
            // same file.
            string fileName = GetJsonFileName(zenteBexPath);

            // A missing file means the updater was never configured. The exception carries the
            // full path so the user can see which folder was searched.
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("O arquivo de configuração não foi criado." + Environment.NewLine + "Execute o atualizador novamente e realize a configuração.", fileName);
            }

            string json = File.ReadAllText(fileName);

            ConfigJson configJson = JsonConvert.DeserializeObject<ConfigJson>(json);

            // Server and database are required. The analysis settings may stay empty.
            if (String.IsNullOrEmpty(configJson.ServerName))
            {
                throw new Exception("Servidor de Banco de dados não configurado.");
            }

            if (String.IsNullOrEmpty(configJson.DataBaseName))
            {
                throw new Exception("Banco de dados não configurado.");
            }

            // The password is read only after the JSON has passed validation. It replaces whatever
            // Password held, which is JsonIgnore and so never comes from the JSON.
            using (FileStream fileStreamPassword = new FileStream(Path.Combine(zenteBexPath, PASSWORD_FILENAME), FileMode.OpenOrCreate, FileAccess.Read))
            {
                using (StreamReader streamReaderPassword = new StreamReader(fileStreamPassword))
                {
                    configJson.Password = Veltatec.Base.Utils.EncryptUtils.Decrypt(streamReaderPassword.ReadToEnd());
                }
            }

            if (StringUtils.IsEmpty(configJson.Password))
                configJson.Password = "CHANGE_ME_PASSWORD";

            configJson.User = "sa";

            return configJson;
        }

        /// <summary>
        /// Cria um objeto do tipo ConfigJson, e cria o arquivo Json.
        /// </summary>
        public static ConfigJson Create(string zenteBexPath, string serverName, string dataBaseName, string analysisServerName, string analysisServerCatalog, DatabaseTypeEnum dataBaseDialectEnum)
        {
            // Password and User are not set here, and neither is written by this method. Any
            // existing password file is left as it is.
            ConfigJson configJson = new ConfigJson()
            {
                ServerName = serverName,
                DataBaseName = dataBaseName,
                AnalysisServerName = analysisServerName,
                AnalysisServerCatalog = analysisServerCatalog,
                DataBaseDialectEnum = dataBaseDialectEnum
            };

            string json = JsonConvert.SerializeObject(configJson, Newtonsoft.Json.Formatting.Indented);

            string fileName = GetJsonFileName(zenteBexPath);

            // Overwrites any existing config.json in the folder.
            File.WriteAllText(fileName, json);

            return configJson;
        }

        #endregion

        #endregion
    }
}
