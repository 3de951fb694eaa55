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
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.Tests
{
    [Xunit.CollectionDefinition("Business")]
    public class BusinessCollection : Xunit.ICollectionFixture<BusinessFixture>
    {
    }

    /// <summary>
    /// The ERP schema on the local MariaDB, created by the database updater (007) from the entity
    /// mappings as an installation gets it, with the ERP entities registered as the web
    /// application does; then the company, its person and the fiscal tables the tests use.
    /// </summary>
    public class BusinessFixture : IDisposable
    {
        public const string Database = "test_pelnodex_business";

        /// <summary>Columns the tests fill of an own invoice and of its items.</summary>
        public const string NotaColunas = "(Numero, cEmpresa, cNotaFiscalModelo, Serie, Chave, DataEmissao, DataSaida, DataAutorizacao, " +
            "Estado, IsEntrada, cDestinatarioPessoa, TotalNotaValor, TotalProdutosValor, DescontoValor, FreteValor, SeguroValor, " +
            "OutrasDespesasValor, TipoPagamento, TransportadoraModalidadeFrete)";

        public const string ItemColunas = "(cNotaFiscalPropriaItem, Numero, cEmpresa, cNotaFiscalModelo, Serie, CodigoProduto, Descricao, " +
            "Quantidade, Unidade, ValorTotalLiquido, DescontoValor, FreteValor, SeguroValor, OutrasDespesas, Origem, cCstIcms, cCfop, " +
            "BaseCalculoIcms, IcmsPercentual, IcmsValor, ValorReducaoIcms, BaseCalculoIcmsSt, IcmsStValor, IpiValor, PisValor, CofinsValor, " +
            "cCstIpi, cCstPis, cCstCofins)";

        public Configuration Configuration { get; }

        private class ErrosDoUpdater : ILogWriter
        {
            public List<string> Erros { get; } = new List<string>();
            public void WriteLog(ILogItem log) { }
            public void WriteWarning(ILogItem log) { }
            public void WriteError(ILogItem log) => Erros.Add(log.LogMessage + " " + log.Command);
            public void WriteError(string log) => Erros.Add(log);
            public void Clear() => Erros.Clear();
        }

        public BusinessFixture()
        {
            MariaDb.Recreate(Database);
            Configuration = Registrar();

            UpdaterConfig.Assembly = typeof(PelnoDexEntity).Assembly;
            var log = new ErrosDoUpdater();
            new DatabaseUpdater(log).Update().Wait();
            if (log.Erros.Any())
                throw new InvalidOperationException("The updater failed: " + string.Join("\n", log.Erros));

            Execute(
                // The company and the person it is, the invoices' addressee
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, RgIe, TipoPessoa, DataInclusao) VALUES " +
                "(1, 'Mercado Exemplo Ltda', '11222333000181', '901234567', 'J', '2026-01-01'), (7, 'Maria Cliente', '', '', 'F', '2026-01-01')",
                "INSERT INTO TbCad_PessoaJuridica (cPessoa) VALUES (1)",
                "INSERT INTO TbCad_PessoaFisica (cPessoa) VALUES (7)",
                "INSERT INTO TbCad_Empresa (cEmpresa, cPessoa) VALUES (1, 1)",
                // Invoice models, CFOPs and tax situations the invoices point at
                "INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo) VALUES ('55'), ('65')",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop) VALUES (5102), (5405), (1102)",
                "INSERT IGNORE INTO TbCad_EFD_CST_ICMS (cCstIcms) VALUES ('00'), ('60')",
                "INSERT IGNORE INTO TbCad_EFD_CST_IPI (cCstIpi) VALUES ('50')",
                "INSERT IGNORE INTO TbCad_EFD_CST_PIS (cCstPis) VALUES ('01'), ('04')",
                "INSERT IGNORE INTO TbCad_EFD_CST_COFINS (cCstCofins) VALUES ('01'), ('04')",
                // Product brands (the grid lists them)
                "INSERT INTO TbCad_ProdutoMarca (cProdutoMarca, Descricao, ComissaoNaVendaPercentual) VALUES (1, 'Acme', 0), (2, 'Bom Sabor', 1.5), " +
                "(3, 'Camil', 2), (4, 'Bom Preço', 0), (5, 'Dona Benta', 3.25)");
        }

        /// <summary>
        /// The ERP entities mapped onto the test database (once per application domain).
        /// </summary>
        public static Configuration Registrar()
        {
            return ConfigurationEnvironment.Configurations.ContainsKey(Database)
                ? ConfigurationEnvironment.Configurations[Database]
                : EntityManagerHelper.AddConfiguration(Database, typeof(PelnoDexEntity).Assembly, MariaDb.Server, Database,
                    DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
        }

        /// <summary>
        /// Runs seeding statements in the test database: the columns a statement leaves out take
        /// their type's empty value and the rows are not checked against their parents.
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
