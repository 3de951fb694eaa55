/*
 * Keeps the monitor's settings in a config.json beside the executing assembly, built once from the
 * legacy appSettings of the exe configuration and read through a lazily cached instance. At
 * startup LoadConfig creates the JSON if it is missing, removes the legacy settings, and then
 * syncs the exe's runtime section with an embedded copy, telling the caller to close when the file
 * had to be rewritten. Create gathers the legacy keys, gets the company list either from the
 * database or as one default company, copies the shared print and certificate settings onto each
 * company, and saves. ConfigJsonExtension turns the stored SistemaGestor name into an
 * ApplicationType.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Xml;
using Veltatec.Base.Utils;
using Veltatec.Integrator.Lib.Enums;
using Veltatec.NFe.Monitor.Helpers;
using Veltatec.NFe.Monitor.Utils;
using Veltatec.Util.Lib.Windows.Extensions;
using log4net;
using Newtonsoft.Json;


namespace Veltatec.NFe.Monitor.Config
{
    public class ConfigJson
    {
        /// <summary>
        /// Starts as an empty list, so Create can add to it directly and a new instance never has a
        /// null Empresas.
        /// </summary>
        public IList<Empresa> Empresas { get; private set; } = new List<Empresa>();
        public string ServidorBancoDados { get; set; }
        /// <summary>
        /// Name of a DatabaseTypeEnum member (MssqlServer or MySql); empty means SQL Server.
        /// </summary>
        public string TipoBancoDados { get; set; }
        public string UsuarioBancoDados { get; set; }
        public string SenhaBancoDados { get; set; }
        public string SistemaGestor { get; set; }
        /// <summary>
        /// Nullable; Create writes false, and Preferences.IsServico reads a missing value as false.
        /// </summary>
        public bool? Servico { get; set; }

        private const string CONFIG_JSON_FILENAME = "config.json";
        /// <summary>
        /// Used when the JSON leaves ServidorBancoDados empty, and as the default for the legacy
        /// server key.
        /// </summary>
        private const string DEFAULT_SERVER_NAME = ".";

        private static ILog _logger;
        /// <summary>
        /// Set on the first GetInstance call; after that the same object is returned and the file
        /// is not read again.
        /// </summary>
        private static ConfigJson instance;

        internal static ConfigJson GetInstance()
        {
            return instance ?? (instance = LoadInstance());
        }

        private static ConfigJson LoadInstance()
        {
            var jsonFilePath = GetJsonFileName();

            // A missing file is built from the legacy appSettings and written first, so the read
            // below finds it.
            if (!System.IO.File.Exists(path: jsonFilePath))
            {
                Create();
            }

            var textJson = System.IO.File.ReadAllText(jsonFilePath);
            ConfigJson configJson = JsonConvert.DeserializeObject<ConfigJson>(value: textJson);
            // A null or empty server falls back to "."; for example, {"ServidorBancoDados": ""}
            // loads as ".".
            if (string.IsNullOrEmpty(value: configJson.ServidorBancoDados))
            {
                configJson.ServidorBancoDados = DEFAULT_SERVER_NAME;
            }
            return configJson;
        }

        internal static void LoadConfig(out bool closeApplication)
        {
            // Called so that config.json is created from the legacy settings; this must come
            // before RemoveAllSettingsAppConfig, because Create reads those keys. The object it
            // returns is not stored in instance, so GetInstance loads the file again on first use.
            LoadInstance();
            RemoveAllSettingsAppConfig();

            UpdateAppConfig(closeApplication: out closeApplication);
        }

        private static void RemoveAllSettingsAppConfig()
        {
            // ConfigurationUserLevel.None opens the exe's own configuration file rather than a
            // per-user one.
            var config = ConfigurationManager.OpenExeConfiguration(userLevel: ConfigurationUserLevel.None);
            config.RemoveAllSettings();
        }

        private static void UpdateAppConfig(out bool closeApplication)
        {
            // Compares the runtime section of the embedded configuration resource with the one in
            // the running exe's config file. If the file lacks the section, has fewer child nodes,
            // or its MD5 of OuterXml differs, the whole file is overwritten with the embedded
            // document and closeApplication is set, so the caller can restart with the new file.
            closeApplication = false;
            try
            {
                using (var stream = MonitorResourceUtils.GetConfigurationFile())
                {
                    XmlDocument myAppConfigFile = new XmlDocument();
                    myAppConfigFile.Load(stream);

                    var runtimeCongigNode = myAppConfigFile.SelectSingleNode("configuration//runtime");

                    var configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                    var outsideXml = new XmlDocument();
                    outsideXml.Load(configFile);

                    var outsideNode = outsideXml.SelectSingleNode("configuration//runtime");
                    if (outsideNode == null)
                    {
                        myAppConfigFile.Save(configFile);
                        closeApplication = true;
                        return;
                    }

                    // A quick check before hashing: fewer children cannot match, for example 2
                    // child nodes outside against 3 inside.
                    if (outsideNode.ChildNodes.Count < runtimeCongigNode.ChildNodes.Count)
                    {
                        myAppConfigFile.Save(configFile);
                        closeApplication = true;
                        return;
                    }

                    // Hashing the outer XML catches sections with the same count but different
                    // content; a difference in attribute values or their order also counts as a
                    // change.
                    var hashOutSideRuntime = EncryptUtils.EncryptMd5(input: outsideNode.OuterXml);
                    var hashInsideRuntime = EncryptUtils.EncryptMd5(input: runtimeCongigNode.OuterXml);

                    if (hashOutSideRuntime != hashInsideRuntime)
                    {
                        myAppConfigFile.Save(configFile);
                        closeApplication = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while reading, comparing or saving surfaces as
                // InvalidOperationException, with the original exception kept as the inner
                // exception.
                throw new InvalidOperationException(message: "Falha ao remover configurações legadas.", innerException: e);
            }
        }

        /// <summary>
        /// Any exception from GetValue yields defaultValue, so one unreadable legacy key does not
        /// stop Create.
        /// </summary>
        private static T GetValueFromAppConfig<T>(Configuration config, string key, T defaultValue)
        {
            try
            {
                return config.GetValue(key: key, defaltValue: defaultValue);
            }
            catch
            {
                return defaultValue;
            }
        }
        
        private static string GetServidorBancoDadosFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "IntegratorServerName", defaultValue: DEFAULT_SERVER_NAME);
        private static string GetBancoDadosFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "IntegratorDataBaseName", defaultValue: string.Empty);
        /// <summary>
        /// The user and password defaults go through Encrypt, so the values written to the JSON are
        /// in the same encrypted form that Preferences falls back to.
        /// </summary>
        private static string GetUsuarioBancoDadosFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "IntegratorUsername", defaultValue: "sa".Encrypt());
        private static string GetSenhaBancoDadosFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "IntegratorPassword", defaultValue: "<senha-padrao>".Encrypt());
        private static string GetSistemaGestorFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "ApplicationType", defaultValue: "SafeApplication");
        private static string GetCertificadoDigitalFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "CertificadoDigital", defaultValue: string.Empty);
        private static string GetCertificadoDigitalPinFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "CertificadoDigitalPin", defaultValue: string.Empty);
        private static string GetModeloPapelDanfeFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "ModeloPapelDanfe", defaultValue: "Padrao");
        private static string GetImpressoraDanfeFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "ImpressoraDanfe", defaultValue: string.Empty);
        private static int GetLinhasEntreCuponsFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "LinhasEntreCupons", defaultValue: 0);
        private static string GetUsuarioReceptorMensagensFomAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "UsuarioReceptorMensagens", defaultValue: string.Empty);
        private static string GetERPPathFomAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "ERPPath", defaultValue: string.Empty);
        private static bool GetImprimirDPLFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "ImprimirDPL", defaultValue: false);
        private static bool GetImprimirControleEntregaFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "ImprimirControleEntrega", defaultValue: false);
        private static bool GetImprimirCupomFPopularFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "ImprimirCupomFPopular", defaultValue: false);
        private static bool GetGravarNFeLogFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "GravarNFeLog", defaultValue: false);
        private static bool GetRequerResponsavelTecnicoFromAppConfig(Configuration config) => GetValueFromAppConfig(config: config, key: "RequerResponsavelTecnico", defaultValue: false);
        /// <summary>
        /// Parses a ';'-separated list of company ids: empty pieces are skipped and the HashSet
        /// drops repeats, so "3;1;;3" yields the two ids 3 and 1. A piece that is not an integer
        /// makes Convert.ToInt32 throw, and this method does not catch that.
        /// </summary>
        private static IList<int> GetEmpresasMarcadasFromAppConfig(Configuration config)
        {
            var emp = GetValueFromAppConfig(config: config, key: "EmpresasMarcadas", defaultValue: string.Empty).Split(';');
            HashSet<int> result = new HashSet<int>();
            foreach (var str in System.Linq.Enumerable.Where(emp, value => !string.IsNullOrEmpty(value: value)))
            {
                result.Add(Convert.ToInt32(str));
            }
            var returnValue = System.Linq.Enumerable.ToArray(result);
            return returnValue;
        }

        private static void Create()
        {
            // Every legacy key is read before the object is built; each getter returns its default
            // when the key cannot be read.
            var config = ConfigurationManager.OpenExeConfiguration(userLevel: ConfigurationUserLevel.None);
            string servidorBancoDados = GetServidorBancoDadosFromAppConfig(config);
            string bancoDados = GetBancoDadosFromAppConfig(config);
            string usuarioBancoDados = GetUsuarioBancoDadosFromAppConfig(config);
            string senhaBancoDados = GetSenhaBancoDadosFromAppConfig(config);
            string sistemaGestor = GetSistemaGestorFromAppConfig(config);
            string certificadoDigital = GetCertificadoDigitalFromAppConfig(config);
            string certificadoDigitalPin = GetCertificadoDigitalPinFromAppConfig(config);
            string modeloPapelDanfe = GetModeloPapelDanfeFromAppConfig(config);
            string impressoraDanfe = GetImpressoraDanfeFromAppConfig(config);
            int linhasEntreCupons = GetLinhasEntreCuponsFromAppConfig(config);
            string usuarioReceptorMensagens = GetUsuarioReceptorMensagensFomAppConfig(config);
            string erpPath = GetERPPathFomAppConfig(config);
            bool imprimirDPL = GetImprimirDPLFromAppConfig(config);
            bool imprimirControleEntrega = GetImprimirControleEntregaFromAppConfig(config);
            bool imprimirCupomFPopular = GetImprimirCupomFPopularFromAppConfig(config);
            bool gravarNFeLog = GetGravarNFeLogFromAppConfig(config);
            bool requerResponsavelTecnico = GetRequerResponsavelTecnicoFromAppConfig(config);
            IList<int> empresasMarcadas = GetEmpresasMarcadasFromAppConfig(config);
            // TipoBancoDados is left unset, so Preferences resolves it to SQL Server.
            var configJson = new ConfigJson
            {
                ServidorBancoDados = servidorBancoDados,
                UsuarioBancoDados = usuarioBancoDados,
                SenhaBancoDados = senhaBancoDados,
                SistemaGestor = sistemaGestor,
                Servico = false
            };
            // Companies come from the database only when at least one company was marked and the
            // system is Safe; otherwise one company with id 1 uses the legacy database name.
            if (empresasMarcadas.Count > 0 && configJson.IsSafeErp())
            {
                configJson.Empresas = GetEmpresasSafe(serverName: servidorBancoDados, databaseName: bancoDados, username: usuarioBancoDados, password: senhaBancoDados, empresasMarcadas: empresasMarcadas);
            }
            else
            {
                configJson.Empresas.Add(GetEmpresaPadrao(databaseName: bancoDados));
            }

            // The shared certificate, printing, path and log settings go onto every company, and
            // each company is marked active.
            foreach (var empresa in configJson.Empresas)
            {
                empresa.CertificadoDigital = certificadoDigital;
                empresa.CertificadoDigitalPin = certificadoDigitalPin;
                empresa.ModeloPapelDanfe = modeloPapelDanfe;
                empresa.ImpressoraDanfe = impressoraDanfe;
                empresa.LinhasEntreCupons = linhasEntreCupons;
                empresa.ImprimirDPL = imprimirDPL;
                empresa.ImprimirControleEntrega = imprimirControleEntrega;
                empresa.ImprimirCupomFPopular = imprimirCupomFPopular;
                empresa.ERPPath = erpPath;
                empresa.UsuarioReceptorMensagens = usuarioReceptorMensagens;
                empresa.GravarNFeLog = gravarNFeLog;
                empresa.RequerResponsavelTecnico = requerResponsavelTecnico;
                empresa.Ativa = true;
            }

            SaveConfigJson(configJson: configJson);
        }

        private static string GetJsonFileName()
        {
            // Resolved from the executing assembly's location rather than the current directory,
            // so the file is found whatever the working directory is.
            var configFile = Assembly.GetExecutingAssembly().Location;
            var directory = System.IO.Path.GetDirectoryName(path: configFile);
            return System.IO.Path.Combine(path1: directory, path2: CONFIG_JSON_FILENAME);
        }

        internal static void SaveConfigJson(ConfigJson configJson)
        {
            // Indented JSON replaces the whole file, and every public property is written,
            // including the Empresas list.
            var txtJson = JsonConvert.SerializeObject(value: configJson, formatting: Newtonsoft.Json.Formatting.Indented);

            var jsonFilePath = GetJsonFileName();
            System.IO.File.WriteAllText(path: jsonFilePath, contents: txtJson);
        }

        private static Empresa GetEmpresaPadrao(string databaseName) => new Empresa { EmpresaId = 1, BancoDados = databaseName };
        private static IList<Empresa> GetEmpresasSafe(string serverName, string databaseName, string username, string password, IList<int> empresasMarcadas)
        {
            try
            {
                return DatabaseHelper.GetEmpresasSafe(
                    serverName: serverName,
                    databaseName: databaseName,
                    username: username,
                    password: password,
                    empresasMarcadas: empresasMarcadas
                );
            }
            catch (Exception e)
            {
                LogError(e.Message);
                return new[] { GetEmpresaPadrao(databaseName: databaseName) };
            }
        }

        private static ILog GetLogger()
        {
            // The logger is created on first use.
            return _logger ?? (_logger = LoggerUtils.GetLogger(typeof(ConfigJson)));
        }

        private static void LogError(string message)
        {
            GetLogger().Error(message);
        }
    }

    public static class ConfigJsonExtension
    {
        /// <summary>
        /// Parses the stored name into ApplicationType through EnumUtils.GetEnumByName; each check
        /// below compares that result with one member.
        /// </summary>
        public static ApplicationType GetSistemaGestor(this ConfigJson configJson) => EnumUtils.GetEnumByName<ApplicationType>(configJson.SistemaGestor);
        public static bool IsZenteBex(this ConfigJson configJson) => configJson.GetSistemaGestor() == ApplicationType.PelnoDex;
        public static bool IsSafeErp(this ConfigJson configJson) => configJson.GetSistemaGestor() == ApplicationType.Safe;
    }
}
