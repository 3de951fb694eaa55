using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using PelnoDex.Domain.Contracts;
using PelnoDex.Update.Database.Forms.Config;
using PelnoDex.Update.Database.Updaters;
using Tests.Shared;
using Veltatec.Base.Logger;
using Veltatec.Base.Utils;
using Veltatec.Business.Cadastros.Seguranca;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Enum;
using Xunit;

namespace PelnoDex.PDV.Web.Tests
{
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }

    /// <summary>
    /// The PDV web server as scripts/pdvweb.sh starts it: the built site folder (a copy whose
    /// config.json names the test database) served by scripts/site.sh on a free port, over the ERP
    /// schema the database updater (007) creates; then the company the PDV works for.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        /// <summary>The test database: one per test run, as other runs share the server.</summary>
        public static readonly string Database = "test_pdvweb_site_" + Process.GetCurrentProcess().Id;

        public const int EmpresaId = 1;

        private readonly string repoRoot;
        private readonly string siteDir;

        public int Port { get; }

        /// <summary>The IIS application the site is served under (none: at the root).</summary>
        protected virtual string DiretorioVirtual => null;

        /// <summary>What the ERP must hold before the site starts (it caches the company parameters).</summary>
        protected virtual void Preparar() { }

        /// <summary>The back office the site serves (its config.json's ApplicationType), whose entities make its database.</summary>
        protected virtual string Gestor => "PelnoDex";

        protected virtual System.Reflection.Assembly Entidades => typeof(PelnoDexEntity).Assembly;

        /// <summary>The database the site and Execute work on.</summary>
        public virtual string Banco => Database;

        /// <summary>The PDV's Basic credential: user veltatec, the support password encrypted.</summary>
        public string Authorization { get; }

        private class ErrosDoUpdater : ILogWriter
        {
            public List<string> Erros { get; } = new List<string>();
            public void WriteLog(ILogItem log) { }
            public void WriteWarning(ILogItem log) { }
            public void WriteError(ILogItem log) => Erros.Add(log.LogMessage + " " + log.Command);
            public void WriteError(string log) => Erros.Add(log);
            public void Clear() => Erros.Clear();
        }

        public SiteFixture()
        {
            repoRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            if (!ConfigurationEnvironment.Configurations.ContainsKey(Banco))
                EntityManagerHelper.AddConfiguration(Banco, Entidades, MariaDb.Server, Banco,
                    DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
            CriarBanco();
            Cadastrar();

            Authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("veltatec:" + EncryptUtils.Encrypt(UsuarioBusiness.GetVeltatecPassword())));

            var configuration = AppDomain.CurrentDomain.BaseDirectory.Contains("/bin/Release/") ? "Release" : "Debug";
            siteDir = Path.Combine(Path.GetTempPath(), "pdvweb-site-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(repoRoot, "build/PelnoDex.PDV.Web/bin", configuration, "net48/site"), siteDir);
            var configJson = Path.Combine(siteDir, "config.json");
            var config = JObject.Parse(File.ReadAllText(configJson));
            config["ApplicationType"] = Gestor;
            config["DataBaseName"] = Banco;
            config["Username"] = MariaDb.User;
            config["Password"] = MariaDb.Password;
            File.WriteAllText(configJson, config.ToString());

            Preparar();
            Port = FreePort();
            Site("start", siteDir, Port.ToString(), DiretorioVirtual ?? "");
        }

        /// <summary>The ERP schema, as the database updater (007) makes it.</summary>
        protected virtual void CriarBanco()
        {
            MariaDb.Recreate(Banco);
            UpdaterConfig.Assembly = Entidades;
            var log = new ErrosDoUpdater();
            new DatabaseUpdater(log).Update().Wait();
            // The menu and page catalogue is the ERP web's; the PDV server reads none of it.
            Assert.DoesNotContain(log.Erros, x => !x.StartsWith("PAGINAS") && !x.StartsWith("MENUS"));
        }

        /// <summary>The company the PDV works for, in the ERP.</summary>
        protected virtual void Cadastrar()
        {
            Execute(
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, RgIe, TipoPessoa, DataInclusao) VALUES " +
                "(1, 'Mercado Exemplo Ltda', '11222333000181', '901234567', 'J', '2026-01-01')",
                "INSERT INTO TbCad_PessoaJuridica (cPessoa) VALUES (1)",
                $"INSERT INTO TbCad_Empresa (cEmpresa, cPessoa) VALUES ({EmpresaId}, 1)",
                // Its consumer client, a company parameter the site caches at its start
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa, DataInclusao) VALUES (60, 'CONSUMIDOR', '', 'F', '2026-01-01')",
                "INSERT INTO TbCad_PessoaFisica (cPessoa) VALUES (60)",
                "INSERT INTO TbCad_Cliente (cCliente, cPessoa) VALUES (60, 60)",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, " + EmpresaId + ", '60' " +
                "FROM TbSys_EmpresaParametro WHERE `Key` = 'ClienteConsumidorGeral'");
        }

        /// <summary>Runs statements in the test database, with no checks of the rows' parents.</summary>
        public void Execute(params string[] statements)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={Banco};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                foreach (var statement in new[] { "SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0" }.Concat(statements))
                    using (var command = new MySqlCommand(statement, connection))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>The first column of the first row a query returns in the test database.</summary>
        public object Value(string sql)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={Banco};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// A call to the site with the given headers (the PDV's credential and company unless
        /// given otherwise): the status code and the reply's text.
        /// </summary>
        public (HttpStatusCode Status, string Body) Send(HttpMethod method, string path, string json = null, IDictionary<string, string> headers = null)
        {
            headers = headers ?? new Dictionary<string, string> { { "Authorization", Authorization }, { "Empresa", EmpresaId.ToString() } };
            using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) })
            using (var request = new HttpRequestMessage(method, $"http://127.0.0.1:{Port}/{path}"))
            {
                foreach (var header in headers)
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                if (json != null)
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                using (var response = client.SendAsync(request).Result)
                    return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>A GET with the PDV's credential and company: the status and the reply's Data and Message.</summary>
        public (HttpStatusCode Status, string Data, string Message) Get(string path)
        {
            var (status, body) = Send(HttpMethod.Get, path);
            var reply = JObject.Parse(body);
            return (status, (string)reply["Data"], (string)reply["Message"]);
        }

        private void Site(params string[] arguments) => Bash("scripts/site.sh " + string.Join(" ", arguments));

        /// <summary>Runs a script of the repository: what it printed.</summary>
        protected string Bash(string arguments)
        {
            var start = new ProcessStartInfo("bash", arguments)
            {
                WorkingDirectory = repoRoot,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                var saida = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return saida;
            }
        }

        /// <summary>A port free on localhost with its FastCGI port (1000 above) free as well.</summary>
        private static int FreePort()
        {
            var random = new Random();
            while (true)
            {
                var port = random.Next(20000, 29000);
                if (IsFree(port) && IsFree(port + 1000))
                    return port;
            }
        }

        private static bool IsFree(int port)
        {
            try
            {
                var listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static void Copy(string source, string target)
        {
            foreach (var directory in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(directory.Replace(source, target));
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(source, target), true);
        }

        public void Dispose()
        {
            Site("stop", Port.ToString());
            Directory.Delete(siteDir, true);
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand($"DROP DATABASE IF EXISTS `{Banco}`", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
