/*
 * Reads and writes a single config.json in a caller-given folder, holding database connection
 * settings and a few feature flags. GetInstance deserializes the file on first use and caches it
 * in a static field. Create serializes new values as indented JSON and overwrites the file, but
 * never updates that cache.
 */
using System.IO;
using Newtonsoft.Json;

namespace PelnoDex.PDV.Web.Config
{
    public class ConfigJson
    {
        private const string CONFIG_JSON_FILENAME = "config.json";

        /// <summary>
        /// Stays null while the file is missing, so every GetInstance call retries the load until
        /// one succeeds.
        /// </summary>
        private static ConfigJson instance;

        public string ServerName { get; set; }
        public string DataBaseName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ApplicationType { get; set; }
        public bool GravarTraceLog { get; set; }

        public bool UsarEmpresasInterSafe { get; set; }
        public bool EstoqueFilaSafe { get; set; }
        public bool ValidarAberturaRegistradoraSafe { get; set; }

        public static ConfigJson GetInstance(string path)
        {
            // Once an instance is cached, later calls return it and ignore their path, even if
            // Create has since rewritten the file.
            return instance ?? (instance = LoadInstance(path));
        }

        private static ConfigJson LoadInstance(string path)
        {
            string jsonFileName = GetJsonFileName(path);

            if (!File.Exists(jsonFileName))
            {
                // Callers get null rather than an exception or a default file.
                return null;
            }
            else
            {
                // Carregar configurações que tem no arquivo
                string textJson = File.ReadAllText(jsonFileName);
                // Keys absent from the JSON leave properties at their type defaults, so missing
                // flags read as false, unlike Create's defaults of true for UsarEmpresasInterSafe
                // and EstoqueFilaSafe.
                return JsonConvert.DeserializeObject<ConfigJson>(textJson);
            }
        }

        public static ConfigJson Create(string path, string serverName, string dataBaseName, string username, string password, string applicationType, bool gravarTraceLog = false, bool usarEmpresasInterSafe = true, bool estoqueFilaSafe = true, bool validarAberturaRegistradoraSafe = false)
        {
            ConfigJson config = new ConfigJson()
            {
                ServerName = serverName,
                DataBaseName = dataBaseName,
                Username = username,
                Password = password,
                ApplicationType = applicationType,
                GravarTraceLog = gravarTraceLog,
                UsarEmpresasInterSafe = usarEmpresasInterSafe,
                EstoqueFilaSafe = estoqueFilaSafe,
                ValidarAberturaRegistradoraSafe = validarAberturaRegistradoraSafe,
            };

            string textJson = JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.Indented);

            string jsonFileName = GetJsonFileName(path);

            // Any existing config.json in that folder is replaced.
            File.WriteAllText(jsonFileName, textJson);

            return config;
        }

        private static string GetJsonFileName(string path)
        {
            return Path.Combine(path, CONFIG_JSON_FILENAME);
        }
    }
}
