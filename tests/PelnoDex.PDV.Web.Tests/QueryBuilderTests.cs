/*
 * Builds a query over a one-table view of pre-sales and runs it through the repository against a
 * throwaway MariaDB database. The constructor recreates the database with five rows and Dispose
 * drops it, so each test instance starts from the same data. The database name carries the process
 * id, so concurrent runs of the suite don't share it.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Web.Data;
using Tests.Shared;
using Xunit;

namespace PelnoDex.PDV.Web.Tests
{
    /// <summary>
    /// The pre-sale list's date filter: the server compares the date part of DataHora
    /// (model.DataHora.AsDate()), so a pre-sale made late on the last day is still listed; a
    /// second order key follows the first (Then).
    /// </summary>
    public class QueryBuilderTests : IDisposable
    {
        private static readonly string Database = "test_pdvweb_query_" + System.Diagnostics.Process.GetCurrentProcess().Id;
        private const string View = "VwOpr_PreVendaPDV";

        public QueryBuilderTests()
        {
            MariaDb.Recreate(Database,
                $"CREATE TABLE {View} (cEmpresa INT, cAtendimento DOUBLE, DataHora DATETIME)",
                $"INSERT INTO {View} VALUES (1, 7, '2024-03-05 23:10:00'), (1, 3, '2024-03-05 08:00:00'), " +
                "(1, 5, '2024-03-04 12:00:00'), (1, 9, '2024-03-06 00:00:00'), (2, 4, '2024-03-05 09:00:00')");
        }

        [Fact]
        public void DateRange_ComparesTheDatePart_ThenAddsAnOrderKey()
        {
            var model = new PreVendaDto();
            // Of the seeded rows, 4 belongs to another company, 5 falls the day before and 9 falls
            // at midnight the day after. Row 7, at 23:10, is kept only because both bounds compare
            // the date part; a plain DATETIME compared with the bound's midnight would drop it.
            var query = model.Of(View)
                .Select(m => m.Id, m => m.DataHora)
                .WhereAnd(m => m.EmpresaId, 1)
                .WhereAndGe(() => model.DataHora.AsDate(), new DateTime(2024, 3, 5))
                .WhereAndLe(() => model.DataHora.AsDate(), new DateTime(2024, 3, 5))
                .OrderBy(m => m.EmpresaId).Then(m => m.Id);

            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var repository = new Repositories.Contracts.Repository())
            {
                repository.Configure(connection, 1);

                var ids = repository.GetEntities(query).Select(p => p.Id).ToArray();

                // Row 7 was inserted before row 3, so this order shows the second key is applied.
                Assert.Equal(new[] { 3d, 7d }, ids);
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
