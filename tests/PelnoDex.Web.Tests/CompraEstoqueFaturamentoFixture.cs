using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using PelnoDex.Business.Preferencias;
using PelnoDex.Domain.Contracts;
using PelnoDex.Update.Database.Forms.Config;
using PelnoDex.Update.Database.Updaters;
using Tests.Shared;
using Veltatec.Base.Logger;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.Web.Tests
{
    [Xunit.CollectionDefinition("CompraEstoqueFaturamento")]
    public class CompraEstoqueFaturamentoCollection : Xunit.ICollectionFixture<CompraEstoqueFaturamentoFixture>
    {
    }

    /// <summary>
    /// The ERP schema on the local MariaDB made by the database updater (007), the ERP entities
    /// registered as the site does, and what the purchase, stock and billing pages read: the
    /// company and its user, a supplier, a product with its packaging.
    /// </summary>
    public class CompraEstoqueFaturamentoFixture : IDisposable
    {
        public const string Database = "test_web_compra";

        private class ErrosDoUpdater : ILogWriter
        {
            public List<string> Erros { get; } = new List<string>();
            public void WriteLog(ILogItem log) { }
            public void WriteWarning(ILogItem log) { }
            public void WriteError(ILogItem log) => Erros.Add(log.LogMessage + " " + log.Command);
            public void WriteError(string log) => Erros.Add(log);
            public void Clear() => Erros.Clear();
        }

        public CompraEstoqueFaturamentoFixture()
        {
            MariaDb.Recreate(Database);
            EntityManagerHelper.AddConfiguration(Database, typeof(PelnoDexEntity).Assembly, MariaDb.Server, Database,
                DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);

            UpdaterConfig.Assembly = typeof(PelnoDexEntity).Assembly;
            var log = new ErrosDoUpdater();
            new DatabaseUpdater(log).Update().Wait();
            if (log.Erros.Any())
                throw new InvalidOperationException("The updater failed: " + string.Join("\n", log.Erros));

            Execute(
                // The company, the person it is and its user; a supplier
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, RgIe, TipoPessoa) VALUES " +
                "(1, 'Mercado Exemplo Ltda', '11222333000181', '901234567', 'J'), (2, 'Distribuidora Sul Ltda', '33444555000172', '', 'J')",
                "INSERT INTO TbCad_PessoaJuridica (cPessoa) VALUES (1), (2)",
                "INSERT INTO TbCad_Empresa (cEmpresa, cPessoa, Persisted) VALUES (1, 1, 1)",
                "INSERT INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, Ativo) VALUES (1, 'Comprador', 'compras', '', 1)",
                "INSERT INTO TbCad_Fornecedor (cFornecedor, cPessoa) VALUES (1, 2)",
                // A product sold by the unit, whole quantities only
                "INSERT INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (1, 'Unidade', 'UN')",
                "INSERT INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, cNCM, Ativo, cProdutoEmbalagemTributavel) VALUES (10, 'Arroz Tipo 1', 'Arroz Tipo 1', '10063021', 1, 50)",
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Ean, cProdutoUnidade, QtdeEmbalagem, Fator, IsEstoqueFracionado) " +
                "VALUES (50, 10, '7891234567895', 1, 1, 100, 0)");

            // The companies and their preferences, as the site loads them when it starts
            PreferenciaBusiness.InitParametros();
        }

        /// <summary>
        /// Runs statements in the test database; the columns a statement leaves out take their
        /// type's empty value.
        /// </summary>
        public void Execute(params string[] statements)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                foreach (var statement in new[] { "SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0" }.Concat(statements))
                    using (var command = new MySqlCommand(statement, connection))
                        command.ExecuteNonQuery();
            }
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
    }
}
