using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using PelnoDex.Domain.Contracts;
using PelnoDex.Update.Database.Forms.Config;
using PelnoDex.Update.Database.Updaters;
using Tests.Shared;
using Veltatec.Base.Logger;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelnoDex.Web.Tests
{
    [CollectionDefinition("Cadastro")]
    public class CadastroCollection : ICollectionFixture<CadastroFixture>
    {
    }

    /// <summary>
    /// The ERP schema on the local MariaDB as the database updater (007) makes it, with the ERP
    /// entities registered as the site registers them; then the company the register pages and
    /// the mobile services work for, a comanda of its restaurant and two products.
    /// </summary>
    public class CadastroFixture : IDisposable
    {
        public const string Database = "test_web_cadastros";

        public CadastroFixture()
        {
            MariaDb.Recreate(Database);
            var assembly = typeof(PelnoDexEntity).Assembly;
            UpdaterConfig.Assembly = assembly;
            // The other fixtures of this assembly register the same entities on their own database.
            EntityManagerHelper.ClearAllConfigurations();
            EntityManagerHelper.AddConfiguration(assembly.GetName().Name, assembly, MariaDb.Server, Database, DatabaseTypeEnum.MySql,
                MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
            var log = new ErrosDoUpdater();
            new DatabaseUpdater(log).Update().Wait();
            if (log.Erros.Any())
                throw new InvalidOperationException("The updater failed: " + string.Join("\n", log.Erros));

            Executar(
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, ApelidoFantasia, CpfCnpj, TipoPessoa) VALUES (1, 'EMPRESA TESTE LTDA', 'EMPRESA TESTE', '00000000000191', 'J')",
                "INSERT INTO TbCad_Empresa (cEmpresa, cPessoa) VALUES (1, 1)",
                "INSERT INTO TbCad_Comanda (cComanda, cEmpresa, Descricao, Numero, IsBloqueado) VALUES (7, 1, 'COMANDA 7', '7', 0)",
                "INSERT INTO TbCad_Produto (cProduto, Descricao) VALUES (10, 'CERVEJA'), (11, 'REFRIGERANTE')",
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Ean, QtdeEmbalagem, Fator) VALUES (100, 10, '7890000000100', 1, 100), (110, 11, '7890000000110', 1, 100)");
        }

        /// <summary>
        /// Runs statements in the test database: columns left out take their type's empty value and
        /// rows are not checked against their parents.
        /// </summary>
        public void Executar(params string[] statements)
        {
            using (var connection = Conectar())
                foreach (var sql in new[] { "SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0" }.Concat(statements))
                    using (var command = new MySqlCommand(sql, connection))
                        command.ExecuteNonQuery();
        }

        public object Valor(string sql)
        {
            using (var connection = Conectar())
            using (var command = new MySqlCommand(sql, connection))
                return command.ExecuteScalar();
        }

        private static MySqlConnection Conectar()
        {
            var connection = new MySqlConnection($"Server={MariaDb.Server};Database={Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None");
            connection.Open();
            return connection;
        }

        public void Dispose()
        {
            EntityManagerHelper.ClearAllConfigurations();
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand($"DROP DATABASE IF EXISTS `{Database}`", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private sealed class ErrosDoUpdater : ILogWriter
        {
            public List<string> Erros { get; } = new List<string>();
            public void WriteLog(ILogItem log) { }
            public void WriteWarning(ILogItem log) { }
            public void WriteError(ILogItem log) => Erros.Add(log.LogMessage + " " + log.Command);
            public void WriteError(string log) => Erros.Add(log);
            public void Clear() => Erros.Clear();
        }
    }
}
