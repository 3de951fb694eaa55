/*
 * Reads the NFesPendentes SQL from the web assembly's embedded resources and runs it with Dapper
 * against a throwaway MariaDB database holding one table. The constructor recreates the database
 * with invoices dated relative to today, so the day counts stay fixed whenever the suite runs.
 * Dispose drops the database afterwards.
 */
using System;
using System.IO;
using System.Linq;
using Dapper;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Xunit;

namespace PelnoDex.PDV.Web.Tests
{
    /// <summary>
    /// The ERP repository's pending NF-e query (the PDV warns at login of invoices of its series
    /// left pending in the back office): own PDV invoices of the company and model not yet
    /// authorised, cancelled, voided or denied, counted per series with the days since the oldest.
    /// </summary>
    public class SelectResourceTests : IDisposable
    {
        private static readonly string Database = "test_pdvweb_select_" + System.Diagnostics.Process.GetCurrentProcess().Id;

        public SelectResourceTests()
        {
            var hoje = DateTime.Today;
            MariaDb.Recreate(Database,
                "CREATE TABLE TbOpr_NotaFiscalPropria (cEmpresa INT, cNotaFiscalModelo VARCHAR(2), Serie VARCHAR(3), Numero INT, " +
                "DataEmissao DATETIME, IsPDV TINYINT(1), Estado INT)",
                "INSERT INTO TbOpr_NotaFiscalPropria VALUES " +
                $"(1, '65', '1', 10, '{hoje.AddDays(-4):yyyy-MM-dd}', 1, 0), (1, '65', '1', 11, '{hoje.AddDays(-1):yyyy-MM-dd}', 1, 4), " +
                $"(1, '65', '1', 12, '{hoje:yyyy-MM-dd}', 1, 3), (1, '65', '2', 5, '{hoje.AddDays(-2):yyyy-MM-dd}', 1, 7), " +
                $"(1, '65', '3', 1, '{hoje.AddDays(-9):yyyy-MM-dd}', 0, 0), (1, '55', '1', 1, '{hoje.AddDays(-9):yyyy-MM-dd}', 1, 0), " +
                $"(2, '65', '1', 1, '{hoje.AddDays(-9):yyyy-MM-dd}', 1, 0)");
        }

        [Fact]
        public void NFesPendentes_CountsThePdvsUnfinishedInvoicesPerSeries()
        {
            string sql;
            // The resource name must match exactly; an unknown name yields a null stream, and the
            // reader then throws.
            using (var stream = typeof(Data.Query<>).Assembly.GetManifestResourceStream("PelnoDex.PDV.Web.Repositories.PelnoDex.Resouces.Selects.NFesPendentes.sql"))
            using (var reader = new StreamReader(stream))
                sql = reader.ReadToEnd();

            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                // Only rows of company 1, model 65 and IsPDV are candidates, which drops series 3,
                // the model 55 invoice and company 2's invoice. Series 1 keeps two of its three
                // invoices, and its days come from number 10, four days back. Series 2's single
                // invoice gives 1 in 2d.
                var rows = connection.Query(sql, new { cEmpresa = 1, cNotaFiscalModelo = "65" })
                    .Select(r => $"{r.Modelo}/{r.Serie}: {r.QuantidadeNotas} in {r.TotalDias}d").ToArray();

                Assert.Equal(new[] { "65/1: 2 in 4d", "65/2: 1 in 2d" }, rows);
            }
        }

        public void Dispose()
        {
            // Connects with no default database, so the drop still runs if creating the database
            // failed.
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand($"DROP DATABASE IF EXISTS `{Database}`", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
