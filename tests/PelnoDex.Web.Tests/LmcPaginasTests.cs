/*
 * Drives the fuel station's LMC page through a logged-in Navegador and checks the books it writes
 * to the database. The constructor seeds a diesel product, tank 71, a pump and nozzle, the closed
 * book of 31 October (5000 litres) and two fuellings on 2 November. Recalcular opens the page at
 * its menu address and posts the fuel and period with "Recalcular LMC". Tanque reads tank 71's
 * book rows back as strings that the tests compare whole.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The fuel station's LMC page (Operacoes/PostoCombustivel/FrmPostoCombustivelLmc) as its menu entry
    /// opens it, behind the login: "Recalcular LMC" for a fuel and a period builds the book of each day
    /// (PostoCombustivelBusiness.InserirLmcPeriodo: each tank opens with the day before's closing, its
    /// sales are its nozzles' totaliser movement) and lists the days; a period over two months is refused.
    /// </summary>
    [Collection("Operacoes")]
    public class LmcPaginasTests
    {
        private const string URL = "~/Operacoes/PostoCombustivel/FrmPostoCombustivelLmc.aspx";

        private readonly SiteFixture site;

        public LmcPaginasTests(SiteFixture site)
        {
            this.site = site;
            // Every row is written with INSERT IGNORE, so when a later test's constructor runs the
            // same seeds, the rows already there are kept and no duplicate-key error stops the
            // test.
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, Ativo, IsCombustivel) VALUES (71, 'DIESEL S10', 'DIESEL S10', 1, 1)",
                "INSERT IGNORE INTO TbCad_PostoCombustivelTanque (cPostoTanque, cEmpresa, Descricao, cProduto, Capacidade) VALUES (71, 1, 'TANQUE DIESEL', 71, 15000)",
                "INSERT IGNORE INTO TbCad_PostoCombustivelBomba (cPostoBomba, cEmpresa, Descricao, Serie, Fabricante, Modelo, TipoMedicao) VALUES (71, 1, 'BOMBA 1', 'B1', 'FABRICANTE', 'MODELO', 1)",
                "INSERT IGNORE INTO TbCad_PostoCombustivelBombaBico (cPostoBombaBico, cPostoTanque, cPostoBomba, Descricao, Bico) VALUES (71, 71, 71, 'BICO DIESEL', '01')",
                // the book of the day before: the tank closed with 5000 litres
                "INSERT IGNORE INTO TbOpr_PostoCombustivelLmc (cProduto, DataInclusao, cEmpresa) VALUES (71, '2026-10-31', 1)",
                "INSERT IGNORE INTO TbOpr_PostoCombustivelLmcTanque (cPostoTanque, cProduto, DataInclusao, cEmpresa, EstoqueAbertura, EstoqueEscritural, EstoqueFechamento, Entrada, Saida, Perca, Ganho, MedicaoRegua) " +
                "VALUES (71, 71, '2026-10-31', 1, 5000, 5000, 5000, 0, 0, 0, 0, 0)",
                // two fuellings on the 2nd: the nozzle's totaliser from 1000 to 1080
                "INSERT IGNORE INTO TbOpr_Abastecimento (cAbastecimento, cEmpresa, cPostoBombaBico, cPostoTanque, DataHora, PrecoTotal, VolumeTotal, Encerrante, PrecoUnitario, Estado, IsLancamentoManual) " +
                "VALUES (711, 1, 71, 71, '2026-11-02 10:00:00', 180, 30, 1030, 6, 1, 0), (712, 1, 71, 71, '2026-11-02 15:00:00', 300, 50, 1080, 6, 1, 0)");
        }

        /// <summary>The page as the menu opens it, its fuel and period posted with "Recalcular LMC".</summary>
        private void Recalcular(Navegador navegador, string dataInicial, string dataFinal)
        {
            // The address is built from the page's cPage in TbSys_Page, as the menu entry builds
            // it; the URL constant is the stored Url value, tilde included.
            string pagina = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnRecalcularLmc", new Dictionary<string, string> { ["txtProduto"] = "71", ["txtDataInicial"] = dataInicial, ["txtDataFinal"] = dataFinal });
        }

        private static string[] Tanque(string condicao)
        {
            // Each row's columns are joined with "|" in the invariant culture, so decimals print
            // with a point, e.g. "2026-11-02|5000.000|0.000|80.000|4920.000|4920.000". The
            // condition is pasted into the SQL as given.
            return OperacoesPaginasTests.Consultar("SELECT DATE_FORMAT(DataInclusao, '%Y-%m-%d'), EstoqueAbertura, Entrada, Saida, EstoqueEscritural, EstoqueFechamento FROM TbOpr_PostoCombustivelLmcTanque " +
                "WHERE cPostoTanque = 71 AND " + condicao + " ORDER BY DataInclusao").Select(x => string.Join("|", x.Select(v => System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))).ToArray();
        }

        [Fact]
        public void RecalcularLmcGeraOLivroDeCadaDiaDoTanqueEListaOsDias()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);

            Recalcular(navegador, "2026-11-01", "2026-11-02");

            Assert.Null(PaginaCadastro.Falha(navegador));
            // Traced: the 1st opens with the 31st's closing of 5000 and has no fuelling, so it
            // closes at 5000; the 2nd opens at 5000 and its sales are the totaliser's movement, 30
            // + 50 = 80 litres, so the book balance is 5000 - 80 = 4920, which is also its
            // closing.
            Assert.Equal(new[] { "2026-11-01|5000.000|0.000|0.000|5000.000|5000.000", "2026-11-02|5000.000|0.000|80.000|4920.000|4920.000" },
                Tanque("DataInclusao BETWEEN '2026-11-01' AND '2026-11-02'"));
            Assert.Equal("80.000", System.Convert.ToString(OperacoesPaginasTests.Consultar("SELECT Venda FROM TbOpr_PostoCombustivelLmcBico WHERE cPostoBombaBico = 71 AND DataInclusao = '2026-11-02'")[0][0], System.Globalization.CultureInfo.InvariantCulture));
            // The listed days are read from the page's addBulkGrid call up to its first semicolon;
            // dates there are day/month/year, and 4920 may carry a thousands point, hence the
            // optional dot.
            string dias = Regex.Match(navegador.Html, @"addBulkGrid\([^;]*;").Value;
            Assert.Contains("01/11/2026", dias);
            Assert.Contains("02/11/2026", dias);
            Assert.Matches(@"4\.?920", dias);
        }

        [Fact]
        public void AfericaoDoDiaEntraNoBicoENaoNaVenda()
        {
            // a test dispensing of 20 litres at 11:00 on the 3rd, stored as the importer stores it (Estado Afericao)
            OperacoesPaginasTests.Executar("INSERT IGNORE INTO TbOpr_Abastecimento (cAbastecimento, cEmpresa, cPostoBombaBico, cPostoTanque, DataHora, PrecoTotal, VolumeTotal, Encerrante, PrecoUnitario, Estado, IsLancamentoManual) " +
                "VALUES (713, 1, 71, 71, '2026-11-03 11:00:00', 120, 20, 1100, 6, 3, 0)");
            var navegador = OperacoesPaginasTests.Entrar(site);

            Recalcular(navegador, "2026-11-03", "2026-11-03");

            Assert.Null(PaginaCadastro.Falha(navegador));
            // The fuelling with Estado 3 moved the nozzle's totaliser by 20 litres, and the book
            // counts all of it as Afericao and none as Venda.
            var bico = OperacoesPaginasTests.Consultar("SELECT Venda, Afericao FROM TbOpr_PostoCombustivelLmcBico WHERE cPostoBombaBico = 71 AND DataInclusao = '2026-11-03'")[0];
            Assert.Equal("0.000|20.000", string.Join("|", bico.Select(v => System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))));
        }

        [Fact]
        public void PeriodoDeDoisMesesERecusado()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);

            // 30 October to 2 November crosses a month boundary; besides the message, no book row
            // may exist for the 30th, showing the refusal came before anything was written.
            Recalcular(navegador, "2026-10-30", "2026-11-02");

            Assert.Contains("O período deve ser do mesmo mês.", navegador.Scripts);
            Assert.Empty(Tanque("DataInclusao = '2026-10-30'"));
        }
    }
}
