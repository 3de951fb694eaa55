/*
 * Seeds a water utility, the water bill model, two entry CFOPs, a consumption class, a unit and a
 * water product priced 8.5 per unit, then drives the water bill page through a logged-in
 * Navegador. Iniciar opens the page and starts bill 'numero' from a header dictionary it hands
 * back, which later posts resend so the header fields travel with every form. Each test uses its
 * own bill number and reads the bill back from TbOpr_NotaFiscalAgua: one concludes with
 * consumption, one with the CFOP changed after starting, one without a consumption code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The utility invoice pages as the site serves them, through the water bill's page
    /// (Operacoes/NotaFiscal/Agua, as Gas and Telecomunicacao do it): the bill started from its
    /// header, its consumption confirmed in the item window and the bill concluded, through the
    /// page's own buttons.
    /// </summary>
    [Collection("Operacoes")]
    public class NotaFiscalAguaPaginasTests
    {
        private const string URL = "~/Operacoes/NotaFiscal/Agua/FrmNotaFiscalAguaOperacao.aspx";

        private readonly SiteFixture site;

        public NotaFiscalAguaPaginasTests(SiteFixture site)
        {
            this.site = site;
            // INSERT IGNORE keeps rows already present, so the seed can run before every test;
            // foreign key checks are off while rows that refer to one another go in.
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                // the water utility, the water bill's model, the CFOP, the consumption class, and the water consumed by the cubic metre
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, RgIe, TipoPessoa) VALUES (62, 'COMPANHIA DE SANEAMENTO SA', '55666777000181', 'ISENTO', 'J')",
                "INSERT IGNORE INTO TbCad_PessoaJuridica (cPessoa) VALUES (62)",
                "INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('29', 'NOTA FISCAL DE FORNECIMENTO DE AGUA CANALIZADA')",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (1556, 'COMPRA DE MATERIAL PARA USO OU CONSUMO', 1)",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada, IsForaUF) VALUES (2556, 'COMPRA DE MATERIAL PARA USO OU CONSUMO', 1, 1)",
                "INSERT IGNORE INTO TbCad_CodigoConsumoAgua (cCodigoConsumoAgua, Descricao) VALUES (62, 'COMERCIAL')",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Sigla, Descricao) VALUES (62, 'M3', 'METRO CUBICO')",
                "INSERT IGNORE INTO TbCad_EFD_CST_ICMS (cCstIcms, Data, IsSimplesNacional) VALUES ('090', '2026-01-01', 0)",
                "INSERT IGNORE INTO TbCad_EFD_CST_PIS (cCstPis, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_COFINS (cCstCofins, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbOpr_AguaProduto (cAguaProduto, Descricao, cProdutoUnidade, ValorUnitario, cCfop, cCstIcms, cCstPis, cCstCofins) VALUES (62, 'CONSUMO DE AGUA', 62, 8.5, 1556, '090', '50', '50')",
                "SET FOREIGN_KEY_CHECKS = 1");
        }

        /// <summary>The page as the menu's tab opens it, the utility's bill 'numero' started from its header.</summary>
        private Navegador Iniciar(int numero, string codigoConsumo, out string pagina, out Dictionary<string, string> cabecalho)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            pagina = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // Header values are keyed by plain control names for OperacoesPaginasTests.Clicar;
            // codigoConsumo may be empty, which the conclusion later refuses.
            cabecalho = new Dictionary<string, string>
            {
                ["txtPessoa"] = "62", ["txtModelo"] = "29", ["txtSerie"] = "1", ["txtNumero"] = numero.ToString(), ["txtCfop"] = "1556",
                ["txtCodigoConsumo"] = codigoConsumo, ["txtNumeroCliente"] = "4455", ["txtDataEmissao"] = "2026-11-12", ["txtDataLancamento"] = "2026-11-13"
            };
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnIniciarNota", cabecalho);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        /// <summary>
        /// Single throws unless exactly one bill matches; each column goes through
        /// Convert.ToDecimal so it equals decimal literals such as 3m whatever numeric type the
        /// driver returns.
        /// </summary>
        private static object[] Nota(int numero) =>
            OperacoesPaginasTests.Consultar("SELECT Estado, TotalProdutosValor, TotalNotaValor FROM TbOpr_NotaFiscalAgua WHERE cPessoa = 62 AND Numero = " + numero)
                .Single().Select(System.Convert.ToDecimal).Cast<object>().ToArray();

        [Fact]
        public void ContaDeAguaLancadaComConsumoEConcluida()
        {
            var navegador = Iniciar(831, "62", out string pagina, out var cabecalho);

            // 10 cubic metres at 8,50, as the item window holds them after its fields' blur
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarProduto", new Dictionary<string, string>(cabecalho)
            {
                ["txtProdutoAgua"] = "62", ["txtProdutoCfop"] = "1556", ["txtProdutoUnidade"] = "62", ["txtProdutoQuantidade"] = "10", ["txtProdutoPreco"] = "8,50",
                ["txtProdutoPrecoLiquido"] = "85,00", ["txtProdutoIcms"] = "090", ["txtProdutoPis"] = "50", ["txtProdutoCofins"] = "50"
            });
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // 10 × 8,50 gives 85,00 for both the gross and the net total of the single item row,
            // which shows the comma is taken as the decimal separator.
            Assert.Equal(new object[] { 10m, 85m, 85m }, OperacoesPaginasTests.Consultar("SELECT Quantidade, ValorTotalBruto, ValorTotalLiquido FROM TbOpr_NotaFiscalAguaProdutoItem " +
                "WHERE cPessoa = 62 AND Numero = 831").Single().Select(System.Convert.ToDecimal).Cast<object>());

            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", cabecalho);
            Assert.Contains("Nota de Água concluída com sucesso.", Regex.Unescape(navegador.Html));
            // After conclusion the bill holds Estado 3 and both totals equal the item's 85.
            Assert.Equal(new object[] { 3m, 85m, 85m }, Nota(831));
        }

        /// <summary>10 cubic metres at 8,50 confirmed in the item window.</summary>
        private static void ConfirmarConsumo(Navegador navegador, string pagina, Dictionary<string, string> cabecalho)
        {
            // The item fields go into a copy of the header, so the caller's cabecalho keeps only
            // header fields for the later btnConfirmar post.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarProduto", new Dictionary<string, string>(cabecalho)
            {
                ["txtProdutoAgua"] = "62", ["txtProdutoCfop"] = "1556", ["txtProdutoUnidade"] = "62", ["txtProdutoQuantidade"] = "10", ["txtProdutoPreco"] = "8,50",
                ["txtProdutoPrecoLiquido"] = "85,00", ["txtProdutoIcms"] = "090", ["txtProdutoPis"] = "50", ["txtProdutoCofins"] = "50"
            });
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
        }

        [Fact]
        public void ContaDeAguaConcluidaComOCfopMudadoNoCabecalho()
        {
            var navegador = Iniciar(833, "62", out string pagina, out var cabecalho);
            ConfirmarConsumo(navegador, pagina, cabecalho);

            // the CFOP, still editable once the bill is started, changed before concluding
            cabecalho["txtCfop"] = "2556";
            // The changed header is sent with the conclusion, and the stored cCfop follows it.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", cabecalho);

            Assert.Contains("Nota de Água concluída com sucesso.", Regex.Unescape(navegador.Html));
            Assert.Equal(2556m, System.Convert.ToDecimal(OperacoesPaginasTests.Consultar("SELECT cCfop FROM TbOpr_NotaFiscalAgua WHERE cPessoa = 62 AND Numero = 833").Single()[0]));
        }

        [Fact]
        public void ContaDeAguaSemCodigoDeConsumoNaoEConcluida()
        {
            // An empty consumption code is sent in the header, so the bill starts without one.
            var navegador = Iniciar(832, "", out string pagina, out var cabecalho);

            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", cabecalho);

            Assert.Contains("Selecione um Codigo Consumo para a nota.", Regex.Unescape(navegador.Html));
            // Nota's Single needs exactly one row, so the started bill is stored even though its
            // conclusion was refused, and its Estado is still 0.
            Assert.Equal(0m, Nota(832)[0]);
        }
    }
}
