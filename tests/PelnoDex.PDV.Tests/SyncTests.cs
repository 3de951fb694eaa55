using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Helpers;
using Tests.Shared;
using Xunit;

namespace PelnoDex.PDV.Tests
{
    /// <summary>
    /// Sync with the back office (the PDV web server on an ERP database): the terminal's
    /// web-service URL set to it, as its settings screens save it; the terminal's database is put
    /// back after each test, as a receive replaces its registers.
    /// </summary>
    [Collection("pdv")]
    public class SyncTests : IClassFixture<BackOffice>, IDisposable
    {
        private const string Copia = PdvFixture.Database + "_sync";

        private readonly BackOffice backOffice;
        private readonly string urlAnterior;

        public SyncTests(BackOffice backOffice)
        {
            this.backOffice = backOffice;
            Copiar(PdvFixture.Database, Copia, true);
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            urlAnterior = preferencias.SistemaWebServiceUrl;
            preferencias.SistemaWebServiceUrl = backOffice.WebServiceUrl;
            preferencias.SavePreferences();
        }

        public void Dispose()
        {
            var preferencias = PreferencesHelper.GetGlobalPreferences();
            preferencias.SistemaWebServiceUrl = urlAnterior;
            preferencias.SavePreferences();
            Copiar(Copia, PdvFixture.Database, false);
            PreferencesHelper.AtualizarEmpresaPreferences();
        }

        /// <summary>Copies every table of one database into another (made anew when asked).</summary>
        private static void Copiar(string de, string para, bool criar)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                var tabelas = new List<string>();
                using (var command = new MySqlCommand("SELECT table_name FROM information_schema.tables WHERE table_schema = @db AND table_type = 'BASE TABLE'", connection))
                {
                    command.Parameters.AddWithValue("@db", de);
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                            tabelas.Add(reader.GetString(0));
                }
                var sql = new List<string> { "SET SESSION foreign_key_checks = 0" };
                if (criar)
                    sql.Add($"DROP DATABASE IF EXISTS `{para}`; CREATE DATABASE `{para}`");
                foreach (var tabela in tabelas)
                {
                    sql.Add(criar ? $"CREATE TABLE `{para}`.`{tabela}` LIKE `{de}`.`{tabela}`" : $"DELETE FROM `{para}`.`{tabela}`");
                    sql.Add($"INSERT INTO `{para}`.`{tabela}` SELECT * FROM `{de}`.`{tabela}`");
                }
                using (var command = new MySqlCommand(string.Join(";\n", sql), connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>The first column of the first row a query returns in the terminal's database.</summary>
        private static object Valor(string sql)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={PdvFixture.Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>A sync object as DataSyncHelper makes it: its errors are thrown to the caller.</summary>
        private static T Sync<T>(T sync) where T : DataSync
        {
            sync.SyncDataError += (_, e) => throw e.Error;
            return sync;
        }

        [Fact]
        public void Receive_TheBackOfficesCustomersReplaceTheTerminals()
        {
            backOffice.Execute(
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa, DataInclusao) VALUES (5, 'Maria Souza', '12345678909', 'F', '2026-01-01')",
                "INSERT INTO TbCad_Cliente (cCliente, cPessoa) VALUES (5, 5)");

            // The customers step of the full receive (FrmDataSync's ReceberTudo).
            Sync(new ReceiveData()).ReceberClientes(false);

            Assert.Equal("5 Maria Souza 12345678909, 60 CONSUMIDOR",
                Valor("SELECT GROUP_CONCAT(CONCAT_WS(' ', cCliente, NomeRazao, CpfCnpj) ORDER BY cCliente SEPARATOR ', ') FROM TbCad_Cliente"));
        }

        [Fact]
        public void PreSales_RefusedBehindTheContract()
        {
            // The pre-sale list (PreVendaHelper) needs the back office's contract, which it has not.
            var erro = Assert.Throws<InvalidOperationException>(() => Sync(new ReceiveData()).ReceberPreVendasDto(null, null, null, null, null));

            Assert.Contains("Contrato", erro.Message);
        }
    }
}
