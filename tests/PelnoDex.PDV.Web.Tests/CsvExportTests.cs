/*
 * Builds the card-brand CSV with the web repository's query builder against a throwaway MariaDB
 * database and compares the exact text. The constructor creates the database, with a table under
 * the view's name and two rows chosen to hit the export rules. The test reads the CSV through a
 * small repository subclass, and Dispose drops the database again.
 */
using System;
using MySql.Data.MySqlClient;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using Tests.Shared;
using Xunit;

namespace PelnoDex.PDV.Web.Tests
{
    /// <summary>
    /// The CSV every catalogue route sends to the PDV: the server's query builder over a PDV view
    /// (columns read under the model's property names) and the repository's export rules.
    /// </summary>
    public class CsvExportTests : IDisposable
    {
        /// <summary>
        /// Suffixing the process id gives each run its own database, so concurrent runs against the
        /// same server don't collide.
        /// </summary>
        private static readonly string Database = "test_pdvweb_" + System.Diagnostics.Process.GetCurrentProcess().Id;
        private const string View = "VwCad_FinanceiroBandeiraCartaoPDV";

        private sealed class BandeiraRepository : Repositories.Contracts.Repository
        {
            // As BandeiraCartaoRepositoryExtensions builds the card-brand query.
            public CsvResult Bandeiras() => GetCsvResult(new BandeiraCartao().Of(View)
                .Select(m => (object)m.Id, m => m.Descricao, m => m.Bandeira, m => (object)m.IsDebito, m => (object)m.IsCredito, m => (object)m.RedeCartaoId)
                .OrderBy(m => m.Id));
        }

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a freshly recreated
        /// database, which Dispose then drops.
        /// </summary>
        public CsvExportTests()
        {
            // Id 2 is inserted before id 1 so that only the OrderBy can put them in order; the
            // escaped \r\n in the SQL literal becomes a real line break in the stored value, and
            // 'Visa; Débito' carries a semicolon.
            MariaDb.Recreate(Database,
                $"CREATE TABLE {View} (cBandeiraCartao DOUBLE NOT NULL, Descricao VARCHAR(60), Bandeira VARCHAR(20), " +
                "IsDebito TINYINT(1), IsCredito TINYINT(1), cRedeCartao DOUBLE)",
                $"INSERT INTO {View} VALUES (2, 'Master\\r\\nCard', 'MASTER', 0, 1, 3), (1, 'Visa; Débito', 'VISA', 1, 0, NULL)");
        }

        [Fact]
        public void CatalogueCsv_HeaderByColumn_RowsInThePdvFormat()
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var repository = new BandeiraRepository())
            {
                repository.Configure(connection, 1);

                var result = repository.Bandeiras();

                // The header uses the view's column names (cBandeiraCartao, cRedeCartao) even
                // though the selectors name the properties Id and RedeCartaoId, while Name comes
                // from the model.
                Assert.Equal("BandeiraCartao", result.Name);
                Assert.Equal(2, result.Count);
                // Ordered by id; ';' inside a value becomes '|', line breaks go, flags are 0/1, null is empty.
                Assert.Equal("cBandeiraCartao;Descricao;Bandeira;IsDebito;IsCredito;cRedeCartao\r\n" +
                             "1;Visa| Débito;VISA;1;0;\r\n" +
                             "2;MasterCard;MASTER;0;1;3\r\n", result.Csv);
            }
        }

        public void Dispose()
        {
            // Connects without naming a database, since the one being dropped may be gone; IF
            // EXISTS keeps the drop from failing.
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand($"DROP DATABASE IF EXISTS `{Database}`", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
