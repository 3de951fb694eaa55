using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The fuel station's fills pages (Operacoes/PostoCombustivel/FrmPostoCombustivelAbastecimento and
    /// its detail page) as the menu entry opens them: the company's fills of the day listed (as the pump
    /// monitor writes them: the pages enter none) and one of them detailed through "Detalhar".
    /// </summary>
    [Collection("Operacoes")]
    public class AbastecimentoPaginasTests
    {
        private const string URL = "~/Operacoes/PostoCombustivel/FrmPostoCombustivelAbastecimento.aspx";

        private readonly SiteFixture site;

        public AbastecimentoPaginasTests(SiteFixture site)
        {
            this.site = site;
            // a nozzle of a petrol tank and its fill of 25 litres at 6,20 today
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, Ativo, IsCombustivel) VALUES (64, 'GASOLINA COMUM', 'GASOLINA COMUM', 1, 1)",
                "INSERT IGNORE INTO TbCad_PostoCombustivelTanque (cPostoTanque, cEmpresa, Descricao, cProduto, Capacidade) VALUES (64, 1, 'TANQUE GASOLINA', 64, 15000)",
                "INSERT IGNORE INTO TbCad_PostoCombustivelBomba (cPostoBomba, cEmpresa, Descricao, Serie, Fabricante, Modelo, TipoMedicao) VALUES (64, 1, 'BOMBA 2', 'B2', 'FABRICANTE', 'MODELO', 1)",
                "INSERT IGNORE INTO TbCad_PostoCombustivelBombaBico (cPostoBombaBico, cPostoTanque, cPostoBomba, Descricao, Bico) VALUES (64, 64, 64, 'BICO GASOLINA', '07')",
                "DELETE FROM TbOpr_Abastecimento WHERE cAbastecimento = 641",
                "INSERT INTO TbOpr_Abastecimento (cAbastecimento, cEmpresa, cPostoBombaBico, cPostoTanque, DataHora, PrecoTotal, VolumeTotal, Encerrante, PrecoUnitario, Estado, IsLancamentoManual) " +
                "VALUES (641, 1, 64, 64, NOW(), 155, 25, 2025, 6.2, 1, 0)");
        }

        private Navegador AbrirLista(out string lista)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            lista = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return navegador;
        }

        [Fact]
        public void AbastecimentoDoDiaListadoEDetalhado()
        {
            var navegador = AbrirLista(out string lista);

            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnDetalhar"), PaginaCadastro.Selecionar(navegador, "641"));
            var aba = Regex.Match(Regex.Unescape(navegador.Html), @"'[^']*(/Operacoes/PostoCombustivel/FrmPostoCombustivelAbastecimentoOperacao\.aspx\?[^']*)'");
            Assert.True(aba.Success, "the list opens the fill's detail");
            navegador.Abrir(WebUtility.HtmlDecode(aba.Groups[1].Value));
            Assert.Null(PaginaCadastro.Falha(navegador));

            var campos = PaginaCadastro.Campos(navegador);
            Assert.Equal(new[] { "641", "07", "2025", "25" }, new[] { "txtCodigo", "txtBico", "txtEncerrante", "txtVolumeTotal" }
                .Select(x => Regex.Replace(campos[PaginaCadastro.Controle(navegador, x)], @"[,.]0+$", "")));
        }

        [Fact]
        public void DetalharSemLinhaSelecionadaERecusado()
        {
            var navegador = AbrirLista(out string lista);

            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnDetalhar"), PaginaCadastro.Campos(navegador));

            Assert.Contains("É necessário selecionar uma linha do grid!", Regex.Unescape(navegador.Html));
            Assert.DoesNotContain("FrmPostoCombustivelAbastecimentoOperacao.aspx", navegador.Html);
        }
    }
}
