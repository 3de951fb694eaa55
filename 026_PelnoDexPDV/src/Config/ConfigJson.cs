/*
 * Keeps database connection settings in a config.json in the working directory, seeding that file
 * from App.config the first time it is missing. GetInstance parses the file once and caches the
 * result, filling blank server and database names with defaults. The startup path LoadInstance(out
 * bool) makes sure the JSON file exists and passes the executable's configuration to a
 * settings-removal extension. It then compares the runtime section of the installed App.config
 * with that of a packaged configuration resource, overwriting App.config and asking the
 * application to close when they differ.
 */
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Extensions;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using PelnoDex.PDV.Resources.Utils;
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace PelnoDex.PDV.Config
{
    /// <summary>
    /// Classe para persistir as configurações no arquivo config.json
    /// </summary>
    public class ConfigJson
    {
        private const string CONFIG_JSON_FILENAME = "config.json";
        private const string DEFAULT_SERVER_NAME = "localhost";
        private const string DEFAULT_DATABASE_NAME = "PDV";
        private const string DEFAULT_DATABASE_TYPE = "MySql";
        /// <summary>
        /// Cached result of the first GetInstance call; later calls return it without rereading the
        /// file.
        /// </summary>
        private static ConfigJson instance;

        /// <summary>
        /// Nome do servidor do banco de dados
        /// </summary>
        public string ServerName { get; set; }
        /// <summary>
        /// Nome do banco de dados
        /// </summary>
        public string DataBaseName { get; set; }
        /// <summary>
        /// Tipo do Banco de Dados
        /// </summary>
        public String DatabaseType { get; set; }
        /// <summary>
        /// Gravar Log Arquivos TXT
        /// </summary>
        public bool GravarLog { get; set; } 

        /// <summary>
        /// Lazy and cached, so only the first call touches the disk.
        /// </summary>
        internal static ConfigJson GetInstance() => instance ??= LoadInstance();

        /// <summary>
        /// A missing file is first created from App.config values. After parsing, only ServerName
        /// and DataBaseName are defaulted; DatabaseType and GravarLog keep whatever the JSON holds.
        /// </summary>
        private static ConfigJson LoadInstance()
        {
            var file = GetJsonFileName();

            if (!System.IO.File.Exists(file))
            {
                Create();
            }

            var json = System.IO.File.ReadAllText(file);
            var instanceLocal = JsonConvert.DeserializeObject<ConfigJson>(json);

            if (string.IsNullOrEmpty(instanceLocal.ServerName))
            {
                instanceLocal.ServerName = DEFAULT_SERVER_NAME;
            }

            if (string.IsNullOrEmpty(instanceLocal.DataBaseName))
            {
                instanceLocal.DataBaseName = DEFAULT_DATABASE_NAME;
            }

            return instanceLocal;
        }

        /// <summary>
        /// Carregar a configuração do arquivo JSON, remover as confihurações no App.config e atualizar o arquivo App.config
        /// </summary>
        /// <param name="closeApplication">Indica se o App.config foi atualizado e a aplicação deve ser fechada</param>
        internal static void LoadInstance(out bool closeApplication)
        {
            // Runs before RemoveAllSettingsAppConfig, so when config.json is absent, Create reads
            // the App.config values before that step touches the configuration. The parsed object
            // is not stored here.
            LoadInstance();
            RemoveAllSettingsAppConfig();

            UpdateAppConfig(out closeApplication);
        }

        private static void RemoveAllSettingsAppConfig()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            ConfigurationExtension.RemoveAllSettings(config);
        }

        private static void UpdateAppConfig(out bool closeApplication)
        {
            // Stays false unless one of the three comparisons below rewrites App.config.
            closeApplication = false;
            try
            {
                using (var streamConfigReturn = PdvResourceUtils.GetConfigurationFile())
                {
                    XmlDocument mainXMLdoc = new XmlDocument();
                    mainXMLdoc.Load(streamConfigReturn);

                    // The runtime section of the packaged configuration is the reference that the
                    // installed App.config is checked against.
                    var node = mainXMLdoc.SelectSingleNode("configuration//runtime");

                    string configPath = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                    var configDoc = new XmlDocument();
                    configDoc.Load(configPath);
                    var nodeConfig = configDoc.SelectSingleNode("configuration//runtime");

                    // With no runtime section in the installed file, the packaged document
                    // replaces the whole App.config, not just that section.
                    if (nodeConfig == null)	// Antes existia <configSections> e Case não tinha um <configuration> 
                    {
                        mainXMLdoc.Save(configPath);
                        closeApplication = true;
                    }
                    else if (nodeConfig.ChildNodes.Count < node.ChildNodes.Count)
                    {
                        // The installed runtime section has fewer child nodes, for example 2
                        // against 3 in the packaged one, so the file is overwritten.
                        mainXMLdoc.Save(configPath);
                        closeApplication = true;
                    }
                    else
                    {
                        // With the same number of children or more, the sections are compared by
                        // the MD5 of their OuterXml, so any difference in the serialized markup,
                        // such as an attribute value, triggers a rewrite.
                        var xmlNodesConfigMd5 = EncryptUtils.EncryptMd5(nodeConfig.OuterXml);
                        var xmlNodesMd5 = EncryptUtils.EncryptMd5(node.OuterXml);

                        if (xmlNodesConfigMd5 != xmlNodesMd5)
                        {
                            mainXMLdoc.Save(configPath);
                            closeApplication = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading, comparing or saving surfaces as an
                // InvalidOperationException, with the original as its inner exception.
                throw new InvalidOperationException("Falha ao remover configurações legadas.", ex);
            }
        }

        /// <summary>
        /// Any exception from the lookup is swallowed, and the supplied default is returned
        /// instead.
        /// </summary>
        private static T GetValueFromAppConfig<T>(Configuration config, string key, T defaultValue)
        {
            try
            {
                return config.GetValue<T>(key, defaultValue);
            }
            catch
            {
                return defaultValue;
            }
        }

        private static string GetServerNameFromAppConfig(Configuration config) => GetValueFromAppConfig(config, "ServerName", DEFAULT_SERVER_NAME);

        private static string GetDatabaseNameFromAppConfig(Configuration config) => GetValueFromAppConfig(config, "DataBaseName", DEFAULT_DATABASE_NAME);

        private static string GetDatabaseTypeFromAppConfig(Configuration config) => GetValueFromAppConfig(config, "DatabaseType", DEFAULT_DATABASE_TYPE);

        private static bool GetGravarLogFromAppConfig(Configuration config) => GetValueFromAppConfig(config, "GravarLog", false);

        /// <summary>
        /// Values come from App.config through GetValueFromAppConfig, with the defaults localhost,
        /// PDV, MySql and false. The object is written as indented JSON, replacing any existing
        /// file.
        /// </summary>
        private static void Create()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            var serverName = GetServerNameFromAppConfig(config);
            var databaseName = GetDatabaseNameFromAppConfig(config);
            var databaseType = GetDatabaseTypeFromAppConfig(config);
            var gravarLog = GetGravarLogFromAppConfig(config);

            var configJson = new ConfigJson
            {
                ServerName = serverName,
                DataBaseName = databaseName,
                DatabaseType = databaseType,
                GravarLog = gravarLog,
            };

            var configFileContent = JsonConvert.SerializeObject(configJson, Newtonsoft.Json.Formatting.Indented);

            var file = GetJsonFileName();
            
            System.IO.File.WriteAllText(file, configFileContent);
        }

        /// <summary>
        /// Resolved against the process working directory, not the executable's folder, so starting
        /// the program from another directory reads or creates a different config.json.
        /// </summary>
        private static string GetJsonFileName()
            => Path.Combine(Directory.GetCurrentDirectory(), CONFIG_JSON_FILENAME);
    }
}
