using System;
using System.Diagnostics;
using System.IO;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The ERP web site started as scripts/erpweb.sh starts it, on a test database: the schema by the
    /// database updater (scripts/erpweb.sh schema), one company (no contract) with one user (every menu and report granted, three unread notifications), and the site
    /// folder 049_PelnoDexWeb/src served by scripts/site.sh from a folder of links to it with its own
    /// config.json.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        public const string DATABASE = "test_pelnodex_web";

        public const int PORT = 8996;

        public const string LOGIN = "operador";

        public const string SENHA = "1234";

        public const string EMPRESA = "Loja Exemplo";

        public const string USUARIO = "Operador Teste";

        private readonly string repositorio;

        public SiteFixture()
        {
            repositorio = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repositorio, "PelnoDex.slnx")))
                repositorio = Path.GetDirectoryName(repositorio.TrimEnd('/'));

            // The schema by the README's script, in its own process: the updater's configuration is static.
            MariaDb.Recreate(DATABASE);
            Executar("bash", $"scripts/erpweb.sh schema {DATABASE}");
            Cadastrar();

            string pasta = Path.Combine(Path.GetTempPath(), "pelnodex-web-tests");
            if (Directory.Exists(pasta))
                Directory.Delete(pasta, true);
            Directory.CreateDirectory(pasta);
            string site = Path.Combine(repositorio, "049_PelnoDexWeb", "src");
            foreach (var item in Directory.GetFileSystemEntries(site))
            {
                string nome = Path.GetFileName(item);
                if (nome != "config.json" && nome != "Logs")
                    Executar("ln", $"-s \"{item}\" \"{Path.Combine(pasta, nome)}\"");
            }
            File.WriteAllText(Path.Combine(pasta, "config.json"),
                $"{{\n  \"ServerName\": \"{MariaDb.Server}\",\n  \"DataBaseName\": \"{DATABASE}\",\n  \"User\": \"{MariaDb.User}\",\n" +
                $"  \"Password\": \"{MariaDb.Password}\",\n  \"DataBaseDialectEnum\": \"MySql\"\n}}\n");

            Executar("bash", $"scripts/site.sh start \"{pasta}\" {PORT}");
        }

        public string Url => $"http://127.0.0.1:{PORT}";

        /// <summary>
        /// The company (its contract empty: no release was ever given) and its user, whose password is
        /// kept encrypted as the login compares it.
        /// </summary>
        private static void Cadastrar()
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={DATABASE};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                string sql = @"
                    INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, ApelidoFantasia, CpfCnpj, RgIe, TipoPessoa) VALUES (1, 'Comercio Exemplo Ltda', @empresa, '11222333000181', 'ISENTO', 'J');
                    INSERT INTO TbCad_PessoaJuridica (cPessoa) VALUES (1);
                    INSERT INTO TbCad_Empresa (cEmpresa, cPessoa, Contrato) VALUES (1, 1, '');
                    INSERT INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, cEmpresaPadrao, Ativo) VALUES (1, @usuario, @login, @senha, 1, 1);
                    INSERT INTO TbCad_UsuarioAcessoEmpresa (cUsuario, cEmpresa, Permissao) VALUES (1, 1, 1);
                    INSERT INTO TbCad_UsuarioAcessoMenu (cUsuario, cMenu, Permissao) SELECT 1, cMenu, 1 FROM TbSys_MenuPrincipal;
                    INSERT INTO TbCad_UsuarioAcessoRelatorio (cUsuario, cRelatorio, Permissao) SELECT 1, cRelatorio, 1 FROM TbSys_Relatorio;
                    INSERT INTO TbOpr_NotificacaoUsuario (cUsuario, Contador) VALUES (1, 3);";
                using (var command = new MySqlCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@empresa", EMPRESA);
                    command.Parameters.AddWithValue("@usuario", USUARIO);
                    command.Parameters.AddWithValue("@login", LOGIN);
                    command.Parameters.AddWithValue("@senha", EncryptUtils.Encrypt(SENHA));
                    command.ExecuteNonQuery();
                }
            }
        }

        private void Executar(string programa, string argumentos)
        {
            var info = new ProcessStartInfo(programa, argumentos) { WorkingDirectory = repositorio, UseShellExecute = false };
            using (var processo = Process.Start(info))
            {
                processo.WaitForExit();
                if (processo.ExitCode != 0)
                    throw new InvalidOperationException($"{programa} {argumentos}: saída {processo.ExitCode}");
            }
        }

        /// <summary>
        /// Starts the site again, as a new application: what it reads on start (the company's and the
        /// users' preferences) is read again from the database.
        /// </summary>
        public void Reiniciar()
        {
            string pid = File.ReadAllText($"/tmp/pelnodex-site-{PORT}/fcgi.pid").Trim();
            Executar("bash", $"scripts/site.sh stop {PORT}");
            // The old server lets its port go when it has ended.
            while (Directory.Exists("/proc/" + pid))
                System.Threading.Thread.Sleep(200);
            Executar("bash", $"scripts/site.sh start \"{Path.Combine(Path.GetTempPath(), "pelnodex-web-tests")}\" {PORT}");
        }

        public void Dispose()
        {
            Executar("bash", $"scripts/site.sh stop {PORT}");
        }
    }
}
