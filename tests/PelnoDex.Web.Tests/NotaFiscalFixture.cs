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

namespace PelnoDex.Web.Tests
{
    [CollectionDefinition("NotaFiscal")]
    public class NotaFiscalCollection : ICollectionFixture<NotaFiscalFixture>
    {
    }

    /// <summary>
    /// The ERP schema on the local MariaDB as the database updater (007) makes it, with the ERP
    /// entities registered as the site registers them; then the company, its user, a supplier and
    /// a product packaging the invoice pages work with.
    /// </summary>
    public class NotaFiscalFixture : IDisposable
    {
        public const string Database = "test_web_notafiscal";

        public NotaFiscalFixture()
        {
            MariaDb.Recreate(Database);
            var assembly = typeof(PelnoDexEntity).Assembly;
            UpdaterConfig.Assembly = assembly;
            EntityManagerHelper.AddConfiguration(assembly.GetName().Name, assembly, MariaDb.Server, Database, DatabaseTypeEnum.MySql,
                MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
            var log = new ErrosDoUpdater();
            new DatabaseUpdater(log).Update().Wait();
            if (log.Erros.Any())
                throw new InvalidOperationException("The updater failed: " + string.Join("\n", log.Erros));

            Executar(
                // The company, its user and the supplier, each with a default address in Curitiba
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, ApelidoFantasia, CpfCnpj, RgIe, TipoPessoa) VALUES " +
                "(1, 'EMPRESA TESTE LTDA', 'EMPRESA TESTE', '00000000000191', '9012345678', 'J'), (2, 'DISTRIBUIDORA SUL LTDA', 'DISTRIBUIDORA SUL', '11222333000181', '1234567890', 'J')",
                "INSERT INTO TbCad_PessoaJuridica (cPessoa) VALUES (1), (2)",
                "INSERT INTO TbCad_Empresa (cEmpresa, cPessoa) VALUES (1, 1)",
                "INSERT INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, cEmpresaPadrao, Ativo) VALUES (1, 'ADMINISTRADOR', 'admin', '', 1, 1)",
                "INSERT INTO TbCad_UF (cUF, Nome, UF, Sistema) VALUES (41, 'PARANA', 'PR', 1)",
                "INSERT INTO TbCad_Municipio (cMunicipio, Nome, UF, cUF, Sistema) VALUES (4106902, 'CURITIBA', 'PR', 41, 1)",
                "INSERT INTO TbCad_Bairro (cBairro, Nome) VALUES (1, 'CENTRO')",
                "INSERT INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES " +
                "(1, 1, '80020310', 'RUA XV DE NOVEMBRO', '100', 4106902, 1, 1), (2, 2, '80010000', 'RUA DAS FLORES', '200', 4106902, 1, 1)",
                // A person's view joins its default address (the view's SQL is not in the tree)
                "CREATE OR REPLACE VIEW VwCad_Pessoa AS SELECT p.*, (SELECT MIN(en.cEndereco) FROM TbCad_PessoaEndereco en " +
                "WHERE en.cPessoa = p.cPessoa AND en.Padrao = 1) AS cEndereco, NULL AS cFone, NULL AS cEmail FROM TbCad_Pessoa p",
                // The models and the purchase CFOP, and a box of 12 units of a product
                "INSERT INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('55', 'NOTA FISCAL ELETRONICA'), ('01', 'NOTA FISCAL')",
                "INSERT INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (1102, 'COMPRA PARA COMERCIALIZACAO', 1)",
                "INSERT INTO TbCad_EFD_CST_ICMS (cCstIcms) VALUES ('00')",
                "INSERT INTO TbCad_EFD_CST_IPI (cCstIpi) VALUES ('50')",
                "INSERT INTO TbCad_EFD_CST_PIS (cCstPis) VALUES ('50')",
                "INSERT INTO TbCad_EFD_CST_COFINS (cCstCofins) VALUES ('50')",
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, QtdeEmbalagem, Fator) VALUES (50, 12, 100)",
                "INSERT INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa) VALUES (50, 1)");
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
