/*
 * The class shares one SiteFixture across its tests. The constructor seeds
 * ConferenciaPaginasTests' registers plus person 12 as driver and vehicle 13. It restarts the site
 * once, after that first seeding. The first test walks the full flow: a sale is made, a
 * distribution is started from the list, saving without a sale is refused, then the sale is added
 * and the distribution saved finished. The second test writes a cancelled distribution straight to
 * the database and tries to finalise it from the list. It removes its rows afterwards so that the
 * first test's single-row queries still match.
 */
using System;
using System.Linq;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The load distribution through the started site: on the distributions' list
    /// (FrmDistribuicaoCarga) "Nova Distribuição" opens its operation page (FrmDistribuicaoCargaOperacao),
    /// where a distribution started for a driver and a vehicle is refused while it has no sale; a
    /// counter sale (made as ConferenciaPaginasTests makes it) put on it, it is saved finished and its
    /// print page (FrmDistribuicaoCargaImpressoes) opened.
    /// </summary>
    public class DistribuicaoCargaPaginasTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        /// <summary>
        /// This is static because xUnit builds a new instance for every test. The flag keeps
        /// Reiniciar to the first constructor call in the process.
        /// </summary>
        private static bool reiniciado;

        public DistribuicaoCargaPaginasTests(SiteFixture site)
        {
            this.site = site;
            // The sale's registers as ConferenciaPaginasTests has them, a driver and a vehicle.
            ConferenciaPaginasTests.Cadastrar();
            // An empty sql_mode lets these inserts omit columns that have no default. Person 12 is
            // also driver 12, which is the value typed into txtMotorista.
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (12, 'LUIS MOTORISTA', '87748248800', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (12)",
                "INSERT IGNORE INTO TbCad_Entregador (cEntregador, cPessoa) VALUES (12, 12)",
                "INSERT IGNORE INTO TbCad_Veiculo (cVeiculo, Descricao, Placa, Renavam, Chassi) VALUES (13, 'CAMINHAO BAU', 'ABC1D23', '', '')");
            // The restart comes after the inserts, so the site runs with these rows already
            // present.
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        [Fact]
        public void DistribuicaoSemVendaRecusadaEComVendaFinalizada()
        {
            var navegador = PaginaCadastro.Entrar(site.Url);
            // The sale id comes back as a string. It is typed into txtVenda later and expected in
            // the item row.
            string venda = ConferenciaPaginasTests.Vender(navegador);

            // the list's "Nova Distribuição": the driver, the vehicle and the date given, started
            var pagina = OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '~/Operacoes/Atendimento/Distribuidora/FrmDistribuicaoCarga.aspx'").Single();
            string lista = OperacoesPaginasTests.Endereco("~/Operacoes/Atendimento/Distribuidora/FrmDistribuicaoCarga.aspx", pagina[0]);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // Control names are looked up on the rendered page through Controle instead of being
            // written out. Each postback re-sends the page's current fields.
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuNovaDistribuicao"), PaginaCadastro.Campos(navegador));
            string operacao = ConferenciaPaginasTests.Aba(navegador);
            Assert.Contains("/Operacoes/Atendimento/Distribuidora/FrmDistribuicaoCargaOperacao.aspx", operacao);
            navegador.Abrir(operacao);
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtMotorista")] = "12";
            campos[PaginaCadastro.Controle(navegador, "txtVeiculo")] = "13";
            campos[PaginaCadastro.Controle(navegador, "txtData")] = DateTime.Today.ToString("dd/MM/yyyy");
            navegador.Clicar(operacao, PaginaCadastro.Controle(navegador, "btnIniciarDistribuicao"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // The query joins each row's values with "|". "0|12|13|1" means an open distribution
            // (Estado 0) for driver 12 and vehicle 13, started by user 1. The one-element array
            // also requires this to be the table's only distribution.
            Assert.Equal(new[] { "0|12|13|1" }, ConferenciaPaginasTests.Consultar("SELECT Estado, cEntregador, cVeiculo, cUsuarioDistribuicao FROM TbOpr_DistribuicaoCarga"));

            // saved without a sale: refused, still open
            navegador.Clicar(operacao, PaginaCadastro.Controle(navegador, "btnSalvar"), PaginaCadastro.Campos(navegador));
            Assert.Contains("Não é possível concluir uma distribuição de carga sem vendas.", navegador.Scripts);
            // The refusal leaves the distribution open.
            Assert.Equal(new[] { "0" }, ConferenciaPaginasTests.Consultar("SELECT Estado FROM TbOpr_DistribuicaoCarga"));

            // the sale put on the load, then saved finished
            campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtVenda")] = venda;
            navegador.Clicar(operacao, PaginaCadastro.Controle(navegador, "btnConfirmarItem"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // The column name is back-quoted because it contains a non-ASCII letter. "|1" is the
            // user who put the sale on the load.
            Assert.Equal(new[] { venda + "|1" }, ConferenciaPaginasTests.Consultar("SELECT cVenda, `cUsuarioDistribuição` FROM TbOpr_DistribuicaoCargaItem"));
            campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "chkFinalizar")] = "on";
            navegador.Clicar(operacao, PaginaCadastro.Controle(navegador, "btnSalvar"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // With chkFinalizar on, the same Salvar now sets Estado to 1.
            Assert.Equal(new[] { "1" }, ConferenciaPaginasTests.Consultar("SELECT Estado FROM TbOpr_DistribuicaoCarga"));
            // its print page opened
            Assert.Contains("/Operacoes/Impressoes/Distribuidora/FrmDistribuicaoCargaImpressoes.aspx", navegador.Html);
        }

        [Fact]
        public void DistribuicaoCanceladaNaoEFinalizadaPelaLista()
        {
            // a cancelled distribution with driver, vehicle and one sale, finalised from the list
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''", "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT INTO TbOpr_DistribuicaoCarga (cDistribuicaoCarga, cEmpresa, Estado, cVeiculo, cEntregador, Data) VALUES (90, 1, 2, 13, 12, '2026-01-05')",
                "INSERT INTO TbOpr_DistribuicaoCargaItem (cDistribuicaoCargaItem, cEmpresa, cDistribuicaoCarga, cVenda) VALUES (90, 1, 90, 90)");
            // The rows above are inserted with foreign key checks off, so sale 90 need not exist.
            // Estado 2 is the state the page reports as cancelled. The finally block deletes them
            // even if an assertion fails.
            try
            {
                var navegador = PaginaCadastro.Entrar(site.Url);
                var pagina = OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '~/Operacoes/Atendimento/Distribuidora/FrmDistribuicaoCarga.aspx'").Single();
                string lista = OperacoesPaginasTests.Endereco("~/Operacoes/Atendimento/Distribuidora/FrmDistribuicaoCarga.aspx", pagina[0]);
                navegador.Abrir(lista);
                var campos = PaginaCadastro.Campos(navegador);
                // The grid's row selection is posted as the distribution's id.
                campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl")] = "90";
                navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuFinalizarDistribuicao"), campos);
                Assert.Contains("Esta distribuição de carga está cancelada.", navegador.Scripts);
                // Both the state and the date stay as inserted. The date is formatted so it
                // compares as text.
                Assert.Equal(new[] { "2|2026-01-05 00:00:00" }, ConferenciaPaginasTests.Consultar("SELECT Estado, DATE_FORMAT(Data, '%Y-%m-%d %T') FROM TbOpr_DistribuicaoCarga WHERE cDistribuicaoCarga = 90"));
            }
            finally
            {
                // The item is deleted before the distribution it belongs to.
                OperacoesPaginasTests.Executar("DELETE FROM TbOpr_DistribuicaoCargaItem WHERE cDistribuicaoCargaItem = 90", "DELETE FROM TbOpr_DistribuicaoCarga WHERE cDistribuicaoCarga = 90");
            }
        }
    }
}
