using System;
using System.Collections.Generic;
using System.Diagnostics;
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
using Xunit;

namespace PelnoDex.Web.Tests
{
    [CollectionDefinition("Financeiro")]
    public class FinanceiroCollection : ICollectionFixture<FinanceiroFixture>
    {
    }

    /// <summary>
    /// The ERP schema on the local MariaDB as the database updater (007) makes it, with the ERP
    /// entities registered as the site registers them; then what the financial, table service and
    /// event pages work with: the company and its user, a customer, a supplier, two bank accounts,
    /// a treasury, a register, the cost centres and the company's financial preferences naming them.
    /// </summary>
    public class FinanceiroFixture : IDisposable
    {
        /// <summary>One database a test run: the worktrees' runs of these tests share the server.</summary>
        public static readonly string Database = "test_web_financeiro_" + Process.GetCurrentProcess().Id;

        public FinanceiroFixture()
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
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, ApelidoFantasia, CpfCnpj, TipoPessoa) VALUES " +
                "(1, 'EMPRESA TESTE LTDA', 'EMPRESA TESTE', '00000000000191', 'J'), (2, 'JOAO CLIENTE', '', '15877516663', 'F'), (3, 'ATACADO NORTE LTDA', '', '33444555000172', 'J')",
                "INSERT INTO TbCad_PessoaJuridica (cPessoa) VALUES (1), (3)",
                "INSERT INTO TbCad_PessoaFisica (cPessoa) VALUES (2)",
                "INSERT INTO TbCad_Empresa (cEmpresa, cPessoa) VALUES (1, 1)",
                "INSERT INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, cEmpresaPadrao, Ativo) VALUES (1, 'ADMINISTRADOR', 'admin', '', 1, 1)",
                "INSERT INTO TbCad_Cliente (cCliente, cPessoa) VALUES (2, 2)",
                "INSERT INTO TbCad_Fornecedor (cFornecedor, cPessoa) VALUES (3, 3)",
                "INSERT INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (10, 'TRANSFERENCIAS'), (11, 'RECEBIMENTOS'), (12, 'PAGAMENTOS'), (13, 'DESPESAS')",
                "INSERT INTO TbCad_FinanceiroContaBancaria (cContaBancaria, Descricao, Agencia, NumeroConta, cEmpresa, Ativo) VALUES " +
                "(1, 'BANCO A', '0001', '1000-1', 1, 1), (2, 'BANCO B', '0002', '2000-2', 1, 1)",
                "INSERT INTO TbCad_FinanceiroTesouraria (cTesouraria, cEmpresa, Descricao, Ativo) VALUES (1, 1, 'COFRE', 1)",
                "INSERT INTO TbCad_FinanceiroRegistradora (cRegistradora, cEmpresa, Descricao, IsPDV, Ativo) VALUES (1, 1, 'CAIXA 1', 0, 1), (2, 1, 'CAIXA 2', 0, 1)",
                // A register's movements: its cash and its documents (the view's SQL is not in the tree)
                "CREATE OR REPLACE VIEW VwOpr_FinanceiroRegistradoraMovimentacao AS " +
                "SELECT cRegistradoraMovimentacaoEspecie AS cRegistradoraMovimentacao, cEmpresa, cOperacao, Data, Hora, Credito, Debito, Saldo, 1 AS Tipo, cRegistradoraAbertura, cCentroCusto, cPessoa " +
                "FROM TbOpr_FinanceiroRegistradoraMovimentacaoEspecie UNION ALL " +
                "SELECT cRegistradoraMovimentacaoDocumento, cEmpresa, cOperacao, Data, Hora, Credito, Debito, Saldo, Tipo, cRegistradoraAbertura, cCentroCusto, cPessoa " +
                "FROM TbOpr_FinanceiroRegistradoraMovimentacaoDocumento");

            // The company's financial preferences name the cost centres of its transfers and settlements
            Preferencias(new Dictionary<string, string>
            {
                ["CentroCustoTransferenciaContaBancariaContaBancaria"] = "10",
            });
        }

        /// <summary>Sets the company's preferences (keys of TbSys_EmpresaParametro) and reloads them as the site does on start.</summary>
        public void Preferencias(IDictionary<string, string> valores)
        {
            foreach (var item in valores)
            {
                using (var connection = Conectar())
                using (var command = new MySqlCommand("DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro " +
                    "WHERE C.cEmpresa = 1 AND P.`Key` = @key; INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) " +
                    "SELECT cEmpresaParametro, 1, @value FROM TbSys_EmpresaParametro WHERE `Key` = @key AND @value IS NOT NULL", connection))
                {
                    command.Parameters.AddWithValue("@key", item.Key);
                    command.Parameters.AddWithValue("@value", item.Value);
                    command.ExecuteNonQuery();
                }
            }
            PreferenciaBusiness.InitParametros();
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

        /// <summary>The rows of a query, each row's columns joined by '|'.</summary>
        public string[] Consultar(string sql)
        {
            var linhas = new List<string>();
            using (var connection = Conectar())
            using (var command = new MySqlCommand(sql, connection))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    linhas.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
            return linhas.ToArray();
        }

        private static MySqlConnection Conectar()
        {
            var connection = new MySqlConnection($"Server={MariaDb.Server};Database={Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None;AllowUserVariables=true");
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
