/*
 * Runs the pump controller classes against local servers that share one Forecourt and a freshly
 * built MariaDB database. BombasFixture recreates the database from pdv-bombas.sql, starts the
 * CompanyTec and EZ servers, and points the monitor's static Preferences at them and at the
 * database. Each test queues deliveries with Forecourt.Abastecer, opens a controller, reads, and
 * closes it in finally. It then checks the events and the rows of TbOpr_AbastecimentoLeitura. The
 * fixture lives for the whole class, so the queue and the rows build up. Each test therefore uses
 * its own nozzle to find its rows, and tests that change Preferences put them back in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MySql.Data.MySqlClient;
using PumpControllers;
using Tests.Shared;
using Veltatec.Bombas.Monitor.Args;
using Veltatec.Bombas.Monitor.Config;
using Veltatec.Bombas.Monitor.Integrator.TecnologiaIntegrator;
using Veltatec.Integrator.Lib.Enums;
using Xunit;

namespace Veltatec.Bombas.Monitor.Tests
{
    /// <summary>
    /// The pump controllers' stand-in on localhost over one forecourt, and the PDV database on the
    /// local MariaDB (the monitor's MySQL target), both set in the monitor's settings.
    /// </summary>
    public class BombasFixture : IDisposable
    {
        public const string Database = "test_bombas";

        /// <summary>
        /// Every reading below is priced at 5.89; the rows read it back as the unit price 5.890.
        /// </summary>
        public Forecourt Forecourt { get; } = new Forecourt(4, 5.89m);
        public CompanyTecServer CompanyTec { get; }
        public EZServer EZ { get; }

        public BombasFixture()
        {
            var sql = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdv-bombas.sql"));
            // The script is split on every semicolon and the blank pieces are dropped, so no
            // statement may hold a semicolon inside it.
            MariaDb.Recreate(Database, sql.Split(';').Where(s => !string.IsNullOrWhiteSpace(s)).ToArray());

            CompanyTec = new CompanyTecServer(Forecourt);
            CompanyTec.Start();
            // The monitor takes the EZ ports as short.
            EZ = Enumerable.Range(21000, 1000).Select(NovoEZ).First(s => s != null);

            // Preferences is static, so these settings reach every controller the tests create.
            Preferences.Aplicacao = ApplicationType.Pdv;
            Preferences.ServerName = MariaDb.Server;
            Preferences.DataBaseName = Database;
            Preferences.DataBaseUser = MariaDb.User;
            Preferences.DataBasePassword = MariaDb.Password;
            Preferences.PortaSerial = "";
            // Both controller servers listen on loopback, at the ports they were given.
            Preferences.SocketTCP = "127.0.0.1";
            Preferences.PortaSocketTCP = CompanyTec.Port;
            Preferences.EZTechServer = "127.0.0.1";
            Preferences.EZTechCallPort = EZ.Port;
            Preferences.CompanytecUsaIdentFid = false;
        }

        /// <summary>
        /// Returns null when the port can't be taken, so the scan moves on to the next one. Select
        /// is lazy, so First stops starting servers at the first one that binds, and throws if none
        /// of the 1000 ports do.
        /// </summary>
        private EZServer NovoEZ(int port)
        {
            try
            {
                var ez = new EZServer(Forecourt, port);
                ez.Start();
                return ez;
            }
            catch (SocketException)
            {
                return null;
            }
        }

        /// <summary>
        /// Waits for the controller to take the last &amp;I, which the monitor sends without waiting.
        /// </summary>
        public bool Tomados() => SpinWait.SpinUntil(() => { lock (Forecourt.Sync) return Forecourt.Pendentes.Count == 0; }, 5000);

        /// <summary>
        /// Reads the rows matching a condition in insertion order, each as an object array in the
        /// SELECT's column order: index 1 is volume, 3 total price, 4 totaliser and 5 card. The
        /// condition is pasted into the SQL as it stands.
        /// </summary>
        public List<object[]> Leituras(string where)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand("SELECT Bico, VolumeTotal, PrecoUnitario, PrecoTotal, Encerrante, CartaoID, RegistroID, Estado FROM TbOpr_AbastecimentoLeitura WHERE " + where + " ORDER BY cLeitura", connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    var linhas = new List<object[]>();
                    while (reader.Read())
                    {
                        var linha = new object[reader.FieldCount];
                        reader.GetValues(linha);
                        linhas.Add(linha);
                    }
                    return linhas;
                }
            }
        }

        /// <summary>
        /// Stops both servers, then drops the database over a connection that names no database.
        /// </summary>
        public void Dispose()
        {
            CompanyTec.Dispose();
            EZ.Dispose();
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand($"DROP DATABASE `{Database}`", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }

    public class BombasMonitorTests : IClassFixture<BombasFixture>
    {
        private readonly BombasFixture fixture;

        public BombasMonitorTests(BombasFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void CompanyTecReadsDeliveriesWithTheTotaliserIntoTheDatabase()
        {
            // Two deliveries on nozzle 3: the totaliser reaches 20.5 after the first and 20.5 +
            // 10.25 = 30.75 after the second.
            fixture.Forecourt.Abastecer(3, 20.5m);
            fixture.Forecourt.Abastecer(3, 10.25m);
            var lidos = new List<LeituraAbastecimentoEventArgs>();
            var companyTec = new CompanyTec(null);
            // The handler is subscribed before reading, so both deliveries are seen, one for each
            // LerAbastecimento.
            companyTec.RespostaAbastecimentoFinally += (s, e) => lidos.Add(e);
            companyTec.AbrirConexao();
            try
            {
                companyTec.LerAbastecimento();
                companyTec.LerAbastecimento();
            }
            finally
            {
                companyTec.FecharConexao();
            }

            Assert.Equal(new[] { 20.5m, 30.75m }, lidos.Select(l => l.Encerrante));
            // This also shows that both deliveries were acknowledged.
            Assert.True(fixture.Tomados());
            var linhas = fixture.Leituras("Bico = '03'");
            Assert.Equal(2, linhas.Count);
            // 20.5 × 5.89 = 120.745, stored as 120.75; with the ident setting off the card is
            // empty, and RegistroID is the event's NumeroAbastecimento.
            Assert.Equal(new object[] { "03", 20.500m, 5.890m, 120.75m, 20.50m, "", lidos[0].NumeroAbastecimento, 4 }, linhas[0]);
            // 10.25 × 5.89 = 60.3725, stored as 60.37, with the totaliser at 30.75.
            Assert.Equal(new object[] { 10.250m, 60.37m, 30.75m }, new[] { linhas[1][1], linhas[1][3], linhas[1][4] });
        }

        [Fact]
        public void HiroReadsTheAttendantCardOfTheDelivery()
        {
            fixture.Forecourt.Abastecer(4, 12m, "0000000000001234");
            // Turns card reading on; it is set back in finally because Preferences is shared by
            // all of the class's tests.
            Preferences.CompanytecUsaIdentFid = true;
            var hiro = new Hiro(null);
            hiro.AbrirConexao();
            try
            {
                hiro.LerAbastecimento();
            }
            finally
            {
                hiro.FecharConexao();
                Preferences.CompanytecUsaIdentFid = false;
            }

            var linha = Assert.Single(fixture.Leituras("Bico = '04'"));
            Assert.Equal("0000000000001234", linha[5]);
            // 12 × 5.89 = 70.68.
            Assert.Equal(70.68m, linha[3]);
        }

        [Fact]
        public void DeliverySentAgainIsNotSavedTwice()
        {
            var abastecimento = fixture.Forecourt.Abastecer(2, 8m);
            var companyTec = new CompanyTec(null);
            companyTec.AbrirConexao();
            try
            {
                companyTec.LerAbastecimento();
                // Once the first acknowledgment is taken the queue is empty, so the delivery put
                // back is the only one the second read gets.
                Assert.True(fixture.Tomados());
                // The controller missed the &I and sends the same delivery again.
                lock (fixture.Forecourt.Sync)
                    fixture.Forecourt.Pendentes.Add(abastecimento);
                companyTec.LerAbastecimento();
            }
            finally
            {
                companyTec.FecharConexao();
            }

            // The repeated delivery leaves a single row, and it is acknowledged again, so the
            // queue empties.
            Assert.Single(fixture.Leituras("Bico = '02'"));
            Assert.True(fixture.Tomados());
        }

        [Fact]
        public void EZTechReadsAndClearsTheDelivery()
        {
            fixture.Forecourt.Abastecer(1, 15m);
            // The nozzle row is added without IGNORE, so this relies on the freshly recreated
            // database not yet holding that key.
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={BombasFixture.Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand("INSERT INTO TbCad_AbastecimentoBico VALUES (5, 'EZ BICO 1', '1', NULL, 1)", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            var ezTech = new EZTech(null);
            ezTech.AbrirConexao();
            try
            {
                ezTech.LerAbastecimento();
            }
            finally
            {
                ezTech.FecharConexao();
            }

            var linha = Assert.Single(fixture.Leituras("Bico = '1'"));
            // 15 × 5.89 = 88.35; the volume and the totaliser are both 15.
            Assert.Equal(new object[] { 15.000m, 88.35m, 15.00m }, new[] { linha[1], linha[3], linha[4] });
            Assert.Empty(fixture.Forecourt.Pendentes);
        }

        [Fact]
        public void ControllerThatDoesNotAnswerFailsTheConnection()
        {
            // Binding port 0 takes a free port, and stopping the listener leaves nothing listening
            // there, so the connection is refused rather than left waiting.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var porta = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Preferences.PortaSocketTCP = porta;
            try
            {
                var companyTec = new CompanyTec(null);
                var erro = Assert.Throws<SocketException>(() => companyTec.AbrirConexao());
                Assert.Equal(SocketError.ConnectionRefused, erro.SocketErrorCode);
                // A failed opening leaves the controller not communicating.
                Assert.False(companyTec.IsComunicando);
            }
            finally
            {
                // Points the shared setting back at the CompanyTec server for the other tests.
                Preferences.PortaSocketTCP = fixture.CompanyTec.Port;
            }
        }
    }
}
