/*
 * Drives the supplier invoice entry page over HTTP, as a browser would, and checks what each click
 * leaves in the database. The first test instance seeds a supplier, tax codes, a boxed product and
 * the company's tax regime, then restarts the site so that the regime is read; later instances
 * skip this through a static flag. Each test calls Iniciar to log in, open the page and post its
 * header, then reposts that header with every later button. Each test uses its own invoice number,
 * so the queries for one number find only that test's rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The supplier invoice entry page (Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorOperacao)
    /// as the site serves it: the invoice started from its header, an item confirmed in its item
    /// window and the invoice concluded, through the page's own buttons.
    /// </summary>
    [Collection("Operacoes")]
    public class NotaFiscalFornecedorPaginasTests
    {
        /// <summary>
        /// The page's application-relative address. Iniciar also looks up the page's row in
        /// TbSys_Page by this exact string, so the two have to match.
        /// </summary>
        private const string URL = "~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorOperacao.aspx";

        private readonly SiteFixture site;

        /// <summary>
        /// xUnit builds a new instance for each test, so the seeding and restart below are guarded
        /// by the static reiniciado flag and run once per process.
        /// </summary>
        public NotaFiscalFornecedorPaginasTests(SiteFixture site)
        {
            this.site = site;
            if (reiniciado)
                return;
            // Every insert is INSERT IGNORE with foreign key checks off, so rows whose keys
            // already exist are left as they are and parents and children can come in any order.
            // Checks are turned back on before the regime preference is replaced by a delete and
            // an insert.
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                // the supplier with its address, the invoice model and CFOP, the item's tax codes and a packaging of 12 with its tax rule
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, RgIe, TipoPessoa) VALUES (20, 'DISTRIBUIDORA SUL LTDA', '11222333000181', '1234567890', 'J')",
                "INSERT IGNORE INTO TbCad_PessoaJuridica (cPessoa) VALUES (20)",
                "INSERT IGNORE INTO TbCad_Pais (cPais, Nome) VALUES (1058, 'BRASIL')",
                "INSERT IGNORE INTO TbCad_UF (cUF, Nome, UF, Sistema) VALUES (41, 'PARANA', 'PR', 1)",
                "INSERT IGNORE INTO TbCad_Municipio (cMunicipio, Nome, UF, cUF, cPais, Sistema) VALUES (4106902, 'CURITIBA', 'PR', 41, 1058, 1)",
                "INSERT IGNORE INTO TbCad_Bairro (cBairro, Nome) VALUES (1, 'CENTRO')",
                "INSERT IGNORE INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES (20, 20, '80010000', 'RUA DAS FLORES', '200', 4106902, 1, 1)",
                "INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('01', 'NOTA FISCAL')",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (1102, 'COMPRA PARA COMERCIALIZACAO', 1)",
                "INSERT IGNORE INTO TbCad_EFD_CST_ICMS (cCstIcms, Data, IsSimplesNacional) VALUES ('102', '2026-01-01', 1)",
                "INSERT IGNORE INTO TbCad_EFD_CST_IPI (cCstIpi, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_PIS (cCstPis, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_COFINS (cCstCofins, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_RegimeFiscal (cRegimeFiscal, Descricao) VALUES (1, 'SIMPLES NACIONAL')",
                "INSERT IGNORE INTO TbCad_EFD_NCM (cNcm, Descricao) VALUES ('22021000', 'AGUAS')",
                "INSERT IGNORE INTO TbCad_RegraTributaria (cRegraTributaria, cEmpresa, Descricao) VALUES (50, 1, 'TRIBUTADO')",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Sigla, Descricao) VALUES (50, 'CX', 'CAIXA')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, cNcm) VALUES (50, 'REFRIGERANTE 2L', '22021000')",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, QtdeEmbalagem, Fator, Ean, cProdutoUnidade, cRegraTributaria, Descricao) VALUES (50, 50, 12, 100, '7891000100103', 50, 50, 'REFRIGERANTE 2L CX12')",
                "INSERT IGNORE INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa) VALUES (50, 1)",
                "SET FOREIGN_KEY_CHECKS = 1",
                // the company's tax regime (a preference, read when the site starts)
                "DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro WHERE C.cEmpresa = 1 AND P.`Key` = 'RegimeFiscal'",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, '1' FROM TbSys_EmpresaParametro WHERE `Key` = 'RegimeFiscal'");
            // The regime preference is read only when the site starts, so the site is restarted
            // after its row is replaced; without this the page would keep the earlier regime.
            site.Reiniciar();
            // Set only after the restart returns: if seeding or restarting throws, the next test's
            // instance tries again.
            reiniciado = true;
        }

        /// <summary>
        /// Static so that it outlives the per-test instances; nothing resets it, so a change to the
        /// seed needs a new process.
        /// </summary>
        private static bool reiniciado;

        /// <summary>The page as the menu's tab opens it, the supplier's invoice 'numero' started from its header.</summary>
        private Navegador Iniciar(int numero, out string pagina, out Dictionary<string, string> cabecalho)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            // The page's cPage is taken from the first column of the first row found for the URL,
            // and Endereco builds the address the menu's tab would open from it.
            pagina = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // The header fields the page needs to start an invoice. The dictionary is handed back
            // to the caller so that later clicks can post these fields again alongside the item or
            // distribution fields.
            cabecalho = new Dictionary<string, string>
            {
                ["txtPessoa"] = "20", ["txtModelo"] = "01", ["txtSerie"] = "1", ["txtNumero"] = numero.ToString(), ["txtCfop"] = "1102",
                ["txtDataEmissao"] = "2026-11-03", ["txtDataLancamento"] = "2026-11-04", ["txtDataSaida"] = "2026-11-03", ["txtHoraSaida"] = "08:00"
            };
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnIniciarNota", cabecalho);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        /// <summary>
        /// Reads the invoice's state and both totals, converted to decimal so that tests can
        /// compare them with decimal literals. Single throws when the number matches no row or more
        /// than one.
        /// </summary>
        private static object[] Nota(int numero) =>
            OperacoesPaginasTests.Consultar("SELECT Estado, TotalProdutosValor, TotalNotaValor FROM TbOpr_NotaFiscalFornecedor WHERE cPessoa = 20 AND Numero = " + numero)
                .Single().Select(x => (object)System.Convert.ToDecimal(x)).ToArray();

        [Fact]
        public void NotaDeFornecedorLancadaComItemEConcluida()
        {
            var navegador = Iniciar(701, out string pagina, out var cabecalho);
            // A just-started invoice is in state 0, with both totals at zero.
            Assert.Equal(new object[] { 0m, 0m, 0m }, Nota(701));

            // 5 boxes of 12 at 60,00 confirmed in the item window
            var item = new Dictionary<string, string>(cabecalho)
            {
                ["txtProdutoEmbalagem"] = "50", ["txtProdutoQuantidade"] = "5", ["txtProdutoPrecoUnitarioBruto"] = "60,00", ["txtProdutoPrecoUnitarioLiquido"] = "60,00",
                ["txtProdutoPrecoTotalLiquido"] = "300,00", ["txtProdutoCfop"] = "1102", ["txtProdutoCstIcms"] = "102", ["txtProdutoCstIpi"] = "50",
                ["txtProdutoCstPis"] = "50", ["txtProdutoCstCofins"] = "50"
            };
            // The item fields are added to a copy of the header. Prices use a decimal comma, and 5
            // × 60,00 gives the 300,00 total that is posted.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarProduto", item);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            // The packaging key is converted to int so that it equals the boxed 50; quantity and
            // total are compared as the query returns them, 5 and 300.
            Assert.Equal(new object[] { 50, 5m, 300m }, OperacoesPaginasTests.Consultar("SELECT cProdutoEmbalagem, Quantidade, ValorTotalLiquido FROM TbOpr_NotaFiscalFornecedorItem WHERE cPessoa = 20 AND Numero = 701")
                .Single().Select((x, i) => i == 0 ? System.Convert.ToInt32(x) : x));

            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", cabecalho);
            Assert.Contains("Nota fiscal concluída com sucesso.", Regex.Unescape(navegador.Html));
            // Concluding moves the invoice to state 1 and fills both totals from its single item:
            // 300 for the products and 300 for the invoice.
            Assert.Equal(new object[] { 1m, 300m, 300m }, Nota(701));
        }

        [Fact]
        public void NotaDeFornecedorSemProdutosNaoEConcluida()
        {
            var navegador = Iniciar(702, out string pagina, out var cabecalho);

            // No item was confirmed, so Confirmar has nothing to conclude.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", cabecalho);

            Assert.Contains("Não é possível concluir uma nota fiscal sem produtos.", Regex.Unescape(navegador.Html));
            // The refused invoice stays in state 0.
            Assert.Equal(0m, Nota(702)[0]);
        }

        /// <summary>
        /// Edits a fuel distribution that already exists for an item. A quantity over what may be
        /// distributed must be refused, and a valid one must replace the stored value.
        /// </summary>
        [Fact]
        public void DistribuicaoEditadaERecusadaEAtualizadaAoConfirmarDeNovo()
        {
            // petrol with its tank; the invoice's item of 1000 litres, 300 of them in the tank
            OperacoesPaginasTests.Executar("SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, cNcm, IsCombustivel) VALUES (51, 'GASOLINA COMUM', '22021000', 1)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, QtdeEmbalagem, Fator, Ean, cProdutoUnidade, cRegraTributaria, Descricao) VALUES (51, 51, 1, 1, '7891000100110', 50, 50, 'GASOLINA COMUM')",
                "INSERT IGNORE INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa) VALUES (51, 1)",
                "INSERT IGNORE INTO TbCad_PostoCombustivelTanque (cPostoTanque, cEmpresa, Descricao, cProduto, Capacidade) VALUES (51, 1, 'TANQUE GASOLINA', 51, 15000)",
                "SET FOREIGN_KEY_CHECKS = 1");
            var navegador = Iniciar(703, out string pagina, out var cabecalho);
            // The item is 1000 litres at 5,00 in a packaging of factor 1, giving 5000,00 in all.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarProduto", new Dictionary<string, string>(cabecalho)
            {
                ["txtProdutoEmbalagem"] = "51", ["txtProdutoQuantidade"] = "1000", ["txtProdutoPrecoUnitarioBruto"] = "5,00", ["txtProdutoPrecoUnitarioLiquido"] = "5,00",
                ["txtProdutoPrecoTotalLiquido"] = "5000,00", ["txtProdutoCfop"] = "1102", ["txtProdutoCstIcms"] = "102", ["txtProdutoCstIpi"] = "50",
                ["txtProdutoCstPis"] = "50", ["txtProdutoCstCofins"] = "50"
            });
            // Builds the item's key in the form the distribution window keeps it: the item id,
            // then number 703, supplier 20, model 01, series 1 and company 1, each followed by a
            // pipe.
            string item = OperacoesPaginasTests.Consultar("SELECT cNotaFiscalFornecedorItem FROM TbOpr_NotaFiscalFornecedorItem WHERE cPessoa = 20 AND Numero = 703").Single()[0] + "|703|20|01|1|1|";
            // The existing 300-litre distribution into tank 51 is written straight to the table,
            // with the item id taken from the first field of that key.
            OperacoesPaginasTests.Executar("INSERT INTO TbOpr_PostoCombustivelDistribuicaoTanque (cNotaFiscalFornecedorItem, Numero, cPessoa, cNotaFiscalModelo, Serie, cEmpresa, cPostoTanque, Quantidade, DtInclusao) " +
                "VALUES (" + item.Split('|')[0] + ", 703, 20, '01', '1', 1, 51, 300, NOW())");

            // the distribution edited (its key kept by the window): 1500 refused, then 200 confirmed
            var edicao = new Dictionary<string, string>(cabecalho) { ["hiddenProdutoItemDistribuicao"] = item, ["hiddenDistribuirCombustivelPrimaryKey"] = item + "51|", ["txtDestribuicaoTanque"] = "51", ["txtDestribuicaoTanqueQuantidade"] = "1500" };
            // The posted primary key is the item key with tank 51 appended, so the post edits that
            // row. 1500 is more than the item's 1000 litres, so the edit is refused.
            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmarDistribuirCombustivel", edicao);
            Assert.Contains("Quantidade superior a quantidade disponível para distribuição.", Regex.Unescape(navegador.Html));
            // The second post takes every field back from the refused page, so the hidden keys the
            // window kept are sent unchanged; only the quantity is changed, to 200.
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtDestribuicaoTanqueQuantidade")] = "200";
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmarDistribuirCombustivel"), campos);

            // Single asserts that exactly one distribution row remains, so the edit changed the
            // 300-litre row to 200 instead of adding a second row.
            Assert.Equal(new object[] { 200m }, OperacoesPaginasTests.Consultar("SELECT Quantidade FROM TbOpr_PostoCombustivelDistribuicaoTanque WHERE Numero = 703").Single());
        }
    }
}
