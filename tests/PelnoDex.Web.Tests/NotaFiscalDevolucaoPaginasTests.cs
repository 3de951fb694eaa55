/*
 * Seeds, once per test run, a company with its NF-e preferences, a supplier, a customer, purchase,
 * sale and return CFOPs, a tax rule pointing at its return rule, and boxes of 12 and 6 with 60
 * units each in stock, then restarts the site. Each test inserts its own invoice straight into the
 * database and drives the pages: menuDevolucao answers with a tab-opening script whose address Aba
 * extracts, the return page opened there returns an item and is confirmed, and the own NF-e page
 * it names is sent. Results are read from the database and the SefazServer's Documentos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The returns of invoices through the pages as the site serves them. The return of a supplier
    /// invoice through the pages as the site serves them: "Devolução" on the
    /// invoice's row of the supplier invoices' list (FrmNotaFiscalFornecedor) opens the return
    /// (FrmNotaFiscalFornecedorDevolucaoOperacao), an item is returned in its window and the return
    /// confirmed, which makes the own NF-e of return and opens it (FrmNotaFiscalPropriaOperacao), where
    /// it is authorised at the SEFAZ stand-in: the boxes returned leave the stock. The customer's return
    /// of an own NF-e the same way, from "Devolução" of the own invoices' list
    /// (FrmNotaFiscalPropriaDevolucaoOperacao): the boxes returned come back into the stock.
    /// </summary>
    [Collection("NotaFiscal")]
    public class NotaFiscalDevolucaoPaginasTests : IClassFixture<SiteFixture>, IClassFixture<NotaFiscalPaginasTests.SefazDoSite>
    {
        private const string FORNECEDOR = "/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedor.aspx?Q=1&TabId=tabPanelPrincipal";

        private readonly SiteFixture site;
        /// <summary>
        /// Taken from the SefazDoSite class fixture's Servidor; its Documentos are checked after
        /// each send.
        /// </summary>
        private readonly Sefaz.SefazServer sefaz;

        /// <summary>
        /// xUnit makes a new instance for every test, so the constructor runs each time; site and
        /// sefaz are assigned before the early return so every instance has them, while the seeding
        /// below runs only in the first.
        /// </summary>
        public NotaFiscalDevolucaoPaginasTests(NotaFiscalFixture notaFiscal, SiteFixture site, NotaFiscalPaginasTests.SefazDoSite sefaz)
        {
            this.site = site;
            this.sefaz = sefaz.Servidor;
            if (reiniciado)
                return;
            // Each UPDATE after an INSERT IGNORE forces the CFOP flags even when rows with those
            // codes already existed; the company's preference rows are deleted and reinserted
            // through the CASE so only the listed keys are set, with the certificate row's serial
            // taken from notaFiscal's certificate.
            Executar(
                // The company (its CNPJ the certificate's) and the supplier, each with its address in Curitiba
                "UPDATE TbCad_Pessoa SET CpfCnpj = '00000000000191', RgIe = '9012345678' WHERE cPessoa = 1",
                "INSERT IGNORE INTO TbCad_Pais (cPais, Nome) VALUES (1058, 'BRASIL')",
                "INSERT IGNORE INTO TbCad_UF (cUF, Nome, UF, Sistema) VALUES (41, 'PARANA', 'PR', 1)",
                "INSERT IGNORE INTO TbCad_Municipio (cMunicipio, Nome, UF, cUF, cPais, Sistema) VALUES (4106902, 'CURITIBA', 'PR', 41, 1058, 1)",
                "INSERT IGNORE INTO TbCad_Bairro (cBairro, Nome) VALUES (1, 'CENTRO')",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, RgIe, TipoPessoa) VALUES (20, 'DISTRIBUIDORA SUL LTDA', '11222333000181', '1234567890', 'J')",
                "INSERT IGNORE INTO TbCad_PessoaJuridica (cPessoa) VALUES (20)",
                "INSERT IGNORE INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES " +
                "(1, 1, '80020310', 'RUA XV DE NOVEMBRO', '100', 4106902, 1, 1), (20, 20, '80010000', 'RUA DAS FLORES', '200', 4106902, 1, 1)",
                "INSERT IGNORE INTO TbCad_PessoaFone (cFone, cPessoa, Fone, Padrao) VALUES (1, 1, '4133334444', 1)",
                // The model, the purchase CFOP and the CFOP of the return of a purchase, the tax codes
                "INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('55', 'NOTA FISCAL ELETRONICA')",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada, IsDevolucao) VALUES (1102, 'COMPRA PARA COMERCIALIZACAO', 1, 0), (5202, 'DEVOLUCAO DE COMPRA PARA COMERCIALIZACAO', 0, 1), " +
                "(5102, 'VENDA DE MERCADORIA', 0, 0), (1202, 'DEVOLUCAO DE VENDA DE MERCADORIA', 1, 1)",
                "UPDATE TbCad_EFD_CFOP SET IsDevolucao = cCfop IN (5202, 1202), IsEntrada = cCfop IN (1102, 1202) WHERE cCfop IN (1102, 5202, 5102, 1202)",
                "INSERT IGNORE INTO TbCad_EFD_CST_ICMS (cCstIcms, Data, IsSimplesNacional) VALUES ('102', '2026-01-01', 1)",
                "INSERT IGNORE INTO TbCad_EFD_CST_IPI (cCstIpi, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_PIS (cCstPis, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_COFINS (cCstCofins, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_RegimeFiscal (cRegimeFiscal, Descricao) VALUES (1, 'SIMPLES NACIONAL')",
                "INSERT IGNORE INTO TbCad_EFD_NCM (cNcm, Descricao) VALUES ('22021000', 'AGUAS')",
                // A box of 12 whose tax rule names the rule of its return (CFOP 5202), 60 units in stock
                "INSERT IGNORE INTO TbCad_RegraTributaria (cRegraTributaria, cEmpresa, Descricao, IdRegraTributariaDevolucao) VALUES (50, 1, 'TRIBUTADO', 51)",
                "INSERT IGNORE INTO TbCad_RegraTributaria (cRegraTributaria, cEmpresa, Descricao, cCfopSaida, cCfopSaidaFora, cCstIcmsSaida, cCstIcmsSaidaFora, cCstIpiSaida, cCstIpiSaidaFora, " +
                "cCstPisSaida, cCstPisSaidaFora, cCstCofinsSaida, cCstCofinsSaidaFora, cCfopEntrada, cCfopEntradaFora, cCstIcmsEntrada, cCstIpiEntrada, cCstPisEntrada, cCstCofinsEntrada) " +
                "VALUES (51, 1, 'DEVOLUCAO', 5202, 5202, '102', '102', '50', '50', '50', '50', '50', '50', 1202, 1202, '102', '50', '50', '50')",
                "UPDATE TbCad_RegraTributaria SET DataUltimaAlteracao = NOW() WHERE cRegraTributaria IN (50, 51)",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Sigla, Descricao) VALUES (1, 'CX', 'CAIXA')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, cNcm) VALUES (1, 'REFRIGERANTE 2L', '22021000')",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, QtdeEmbalagem, Fator, Ean, cProdutoUnidade, cRegraTributaria) VALUES (50, 1, 12, 100, '7891000100103', 1, 50)",
                "INSERT IGNORE INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EntradasNFe, EstoqueAtual) VALUES (50, 1, 60, 60)",
                // A box of 6 of the same rule, 60 units in stock, sold to a customer with her address
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, QtdeEmbalagem, Fator, Ean, cProdutoUnidade, cRegraTributaria, Descricao) VALUES (60, 1, 6, 100, '7891000100110', 1, 50, 'REFRIGERANTE 2L CX6')",
                "INSERT IGNORE INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EntradasNFe, EstoqueAtual) VALUES (60, 1, 60, 60)",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (3, 'MARIA CLIENTE', '15877516663', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (3)",
                "INSERT IGNORE INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES (3, 3, '80030000', 'RUA DO CLIENTE', '300', 4106902, 1, 1)",
                // The user's right to return an own NF-e
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, 'true' FROM TbSys_UsuarioParametro WHERE `Key` = 'DevolucaoNfe'",
                "INSERT IGNORE INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'VAREJO')",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (4, 'CONSUMIDOR', '', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (4)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (9, 4)",
                // The company's NF-e preferences (version 4.00 layout, test environment, normal issue, its regime,
                // its certificate, the series of its NF-e), its default price table and its consumer client
                "INSERT IGNORE INTO TbCad_CertificadoDigital (cCertificadoDigital, Serial, Cadeia) VALUES (1, '" + notaFiscal.Certificado.SerialNumber + "', '')",
                "DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro WHERE C.cEmpresa = 1",
                "INSERT IGNORE INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, CASE `Key` " +
                "WHEN 'PacoteLiberacaoNFe' THEN '8' WHEN 'AmbienteNFe' THEN '2' WHEN 'TipoEmissaoNFe' THEN '1' WHEN 'TipoImpressaoDANFE' THEN '1' " +
                "WHEN 'RegimeFiscal' THEN '1' WHEN 'CertificadoDigitalNFe' THEN '1' WHEN 'SerieNFeVenda' THEN '1' WHEN 'TabelaPrecoPadrao' THEN '1' WHEN 'ClienteConsumidorGeral' THEN '9' END FROM TbSys_EmpresaParametro " +
                "WHERE `Key` IN ('PacoteLiberacaoNFe', 'AmbienteNFe', 'TipoEmissaoNFe', 'TipoImpressaoDANFE', 'RegimeFiscal', 'CertificadoDigitalNFe', 'SerieNFeVenda', 'TabelaPrecoPadrao', 'ClienteConsumidorGeral')");
            // The preferences are read when the site starts
            site.Reiniciar();
            // Set only after the restart, so an exception anywhere in the seeding leaves the flag
            // false and the next test's constructor seeds again.
            reiniciado = true;
        }

        /// <summary>
        /// Static, so it outlives the per-test instances and is shared by every test of this class
        /// in the process.
        /// </summary>
        private static bool reiniciado;

        /// <summary>
        /// Opens one connection for the whole batch, so the two SET SESSION statements run first
        /// and hold for every statement after them: an empty sql_mode turns strict mode off and
        /// foreign key checks are off, letting rows go in before or without the rows they refer to.
        /// </summary>
        private static void Executar(params string[] statements)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={SiteFixture.DATABASE};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                foreach (var sql in new[] { "SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0" }.Concat(statements))
                    using (var command = new MySqlCommand(sql, connection))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Supplier 20's NF-e 'numero' entered with its stock (confirmed): its operation and item 'numero'
        /// of 5 boxes of 12 at 60.00.
        /// </summary>
        private static void InserirNotaFornecedor(int numero, string chave)
        {
            // The operation id is numero × 10 (1234 gives 12340) and the item id equals numero, so
            // each test's distinct number keeps its rows apart; the invoice is stored in Estado 1
            // with its stock already confirmed, and 5 × 60.00 gives the 300.00 totals.
            Executar(
                "INSERT INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (" + numero * 10 + ", 1, 1, 'NOTA FISCAL FORNECEDOR', NOW(), CURTIME())",
                "INSERT INTO TbOpr_NotaFiscalFornecedor (Numero, cPessoa, cNotaFiscalModelo, Serie, cEmpresa, cOperacao, cCfop, Chave, DataEmissao, DataLancamento, DataSaida, Estado, " +
                "IsEstoqueConfirmado, cUsuarioEstoqueConfirmado, TotalProdutosValor, TotalNotaValor) VALUES (" + numero + ", 20, '55', '1', 1, " + numero * 10 + ", 1102, '" + chave +
                "', NOW(), NOW(), NOW(), 1, 1, 1, 300.00, 300.00)",
                "INSERT INTO TbOpr_NotaFiscalFornecedorItem (cNotaFiscalFornecedorItem, Numero, cPessoa, cNotaFiscalModelo, Serie, cEmpresa, cProdutoEmbalagem, cCfop, cCstIcms, cCstIpi, " +
                "cCstPis, cCstCofins, CodigoProduto, Descricao, Ean, Unidade, Ncm, Quantidade, ValorUnitarioBruto, ValorUnitarioLiquido, ValorTotalBruto, ValorTotalLiquido) VALUES (" +
                numero + ", " + numero + ", 20, '55', '1', 1, 50, 1102, '102', '50', '50', '50', '50', 'CAIXA 12', '7891000100103', 'CX', '22021000', 5, 60.00, 60.00, 300.00, 300.00)");
        }

        /// <summary>The tab a page's answer opens: its address on the site.</summary>
        private static string Aba(Navegador navegador)
        {
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            // The failure message carries the page's scripts and Falha so a missing tab shows what
            // the page answered instead.
            Assert.True(aba.Success, "the page opens a tab: " + navegador.Scripts + PaginaCadastro.Falha(navegador));
            return WebUtility.HtmlDecode(Regex.Unescape(aba.Groups[1].Value));
        }

        /// <summary>
        /// Logs in, selects the supplier's invoice on its list and clicks "Devolução": the return's page
        /// opened from the tab it asks for; the item 'numero' of the invoice's products selected and its
        /// return window opened by "Devolução" of its actions.
        /// </summary>
        private Navegador Devolver(int numero, out string pagina)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(FORNECEDOR);
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            // The list's selection is posted as the invoice row's values, Numero, supplier 20,
            // model 55, series 1 and company 1, each followed by a pipe.
            campos[PaginaCadastro.Controle(navegador, "consulta$rowSelectionModelGridPanel_gridPanelConsultaControl")] = numero + "|20|55|1|1|";
            // menuDevolucao is clicked on the list page itself; its answer holds the addTab script
            // Aba reads.
            navegador.Clicar(FORNECEDOR, PaginaCadastro.Controle(navegador, "menuDevolucao"), campos);
            pagina = Aba(navegador);
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));

            campos = PaginaCadastro.Campos(navegador);
            // The item row is selected the same way, led by the item id, which
            // InserirNotaFornecedor makes equal to numero.
            campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridProdutos")] = numero + "|" + numero + "|20|55|1|1|";
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "menuDevolucao"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return navegador;
        }

        /// <summary>The return window's quantity confirmed.</summary>
        private static void ConfirmarItem(Navegador navegador, string pagina, string quantidade)
        {
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtQuantidadeDevolucao")] = quantidade;
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmarDevolucaoItem"), campos);
            // Only the status is asserted, and a refused quantity still answers OK with its
            // message in the HTML, so callers check the outcome themselves.
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
        }

        [Fact]
        public void DevolucaoAoFornecedorAutorizadaNaSefazComSaidaDoEstoque()
        {
            // The access key given here is stored as the supplier invoice's Chave and must come
            // back as the return NF-e's ChaveReferenciada.
            InserirNotaFornecedor(1234, "41261111222333000181550010000012341000012342");
            var navegador = Devolver(1234, out string pagina);

            // 2 of the 5 boxes returned
            ConfirmarItem(navegador, pagina, "2");
            // 2 of the 5 boxes at 60.00 give 120.00 for the returned item's net total.
            Assert.Equal(new object[] { 2m, 120m }, OperacoesPaginasTests.Consultar("SELECT I.Quantidade, I.ValorTotalLiquido FROM TbOpr_NotaFiscalFornecedorDevolucaoItem I " +
                "WHERE I.Numero = 1234").Single());

            // The return confirmed to the supplier with the CFOP of a purchase's return: the own NF-e made, its page opened
            var campos = PaginaCadastro.Campos(navegador);
            // CFOP 5202 is the exit CFOP of return rule 51 and person 20 the supplier the own NF-e
            // is addressed to; btnConfirmar's answer opens that NF-e's tab.
            campos[PaginaCadastro.Controle(navegador, "txtCfop")] = "5202";
            campos[PaginaCadastro.Controle(navegador, "txtPessoa")] = "20";
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
            string nota = Aba(navegador);
            // The return itself is left in Estado 1 once confirmed.
            Assert.Equal(1, Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT Estado FROM TbOpr_NotaFiscalFornecedorDevolucao WHERE Numero = 1234").Single()[0]));
            navegador.Abrir(nota);
            Assert.Null(PaginaCadastro.Falha(navegador));

            // Sent from its page: authorised at the SEFAZ stand-in, the supplier's NF-e referenced
            navegador.Clicar(nota, PaginaCadastro.Controle(navegador, "btnGerarAssinarEnviar"), PaginaCadastro.Campos(navegador));
            // Single requires exactly one own NF-e addressed to supplier 20, so only this test may
            // create one.
            var propria = OperacoesPaginasTests.Consultar("SELECT Estado, Chave, NumeroProtocolo, ChaveReferenciada FROM TbOpr_NotaFiscalPropria WHERE cDestinatarioPessoa = 20").Single();
            // Estado 3 is the authorised state; on failure the message lists the page's scripts
            // and each Notification or Msg call found in the unescaped HTML.
            Assert.True(Convert.ToInt32(propria[0]) == 3, navegador.Scripts + string.Join("\n", Regex.Matches(Regex.Unescape(navegador.Html), @"(?:Notification|Msg)\.[^;]*;").Cast<Match>().Select(m => m.Value)));
            Assert.False(string.IsNullOrEmpty(propria[2] as string));
            Assert.Equal("41261111222333000181550010000012341000012342", propria[3]);
            // The SefazServer's Documentos are looked up by the new NF-e's Chave, so it must have
            // reached the server; the stock row then shows 2 × 12 = 24 units out and 60 − 24 = 36
            // left.
            Assert.True(sefaz.Documentos.ContainsKey((string)propria[1]));
            // 2 boxes of 12 left the stock
            Assert.Equal(new object[] { 24m, 36m }, OperacoesPaginasTests.Consultar("SELECT SaidasNFe, EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cEmpresa = 1 AND cProdutoEmbalagem = 50").Single());
        }

        /// <summary>
        /// Own NF-e 'numero' of model 55 sold to the customer, authorised: one item of 2 boxes of 6 at 10.00.
        /// </summary>
        private static void InserirNotaPropria(int numero, string chave)
        {
            // Written as an authorised sale, Estado 3 and CFOP 5102, to customer 3 with a protocol
            // number, operation numero × 10 and item id numero; 2 × 10.00 gives the 20.00 totals.
            Executar(
                "INSERT INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (" + numero * 10 + ", 1, 1, 'NOTA FISCAL', NOW(), CURTIME())",
                "INSERT INTO TbOpr_NotaFiscalPropria (Numero, cEmpresa, cNotaFiscalModelo, Serie, cOperacao, cCfop, Chave, NumeroProtocolo, DataEmissao, DataLancamento, DataSaida, Estado, " +
                "Motivo, Finalidade, PresencaComprador, TransportadoraModalidadeFrete, cRegimeFiscal, EmitenteNomeRazao, EmitenteCpfCnpj, EmitenteRgIe, cDestinatarioPessoa, " +
                "DestinatarioNomeRazao, DestinatarioCpfCnpj, TotalProdutosValor, TotalNotaValor) VALUES (" + numero + ", 1, '55', '1', " + numero * 10 + ", 5102, '" + chave +
                "', '141260000000001', NOW(), NOW(), NOW(), 3, '', 1, 1, 9, 1, 'Comercio Exemplo Ltda', '00000000000191', '9012345678', 3, 'MARIA CLIENTE', '15877516663', 20.00, 20.00)",
                "INSERT INTO TbOpr_NotaFiscalPropriaItem (cNotaFiscalPropriaItem, Numero, cEmpresa, cNotaFiscalModelo, Serie, cProdutoEmbalagem, CodigoProduto, Descricao, Ean, " +
                "Unidade, Quantidade, ValorUnitarioBruto, ValorUnitarioLiquido, ValorTotalBruto, ValorTotalLiquido, Origem, cCstIcms, cCfop, cCstIpi, cCstPis, cCstCofins, Ncm) VALUES (" +
                numero + ", " + numero + ", 1, '55', '1', 60, '60', 'REFRIGERANTE 2L CX6', '7891000100110', 'CX', 2, 10.00, 10.00, 20.00, 20.00, 0, '102', 5102, '50', '50', '50', '22021000')");
        }

        [Fact]
        public void DevolucaoDoClienteAutorizadaNaSefazComEntradaNoEstoque()
        {
            InserirNotaPropria(801, "41261200000000000191550010000008011000008010");
            var navegador = OperacoesPaginasTests.Entrar(site);
            const string lista = "/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropria.aspx?Q=1&TabId=tabPanelPrincipal";
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            // The own invoice's row values, Numero, company 1, model 55 and series 1, each
            // followed by a pipe, select it on the list; the item row below is led by item id 801.
            campos[PaginaCadastro.Controle(navegador, "consulta$rowSelectionModelGridPanel_gridPanelConsultaControl")] = "801|1|55|1|";
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuDevolucao"), campos);
            string pagina = Aba(navegador);
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));

            // 1 of the 2 boxes returned in the item's window
            campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridProdutos")] = "801|801|1|55|1|";
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "menuDevolucao"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtQuantidadeDevolucao")] = "1";
            // The customer's return window confirms with btnConfirmarItem, not the supplier
            // window's btnConfirmarDevolucaoItem.
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmarItem"), campos);
            Assert.Equal(new object[] { 1m }, OperacoesPaginasTests.Consultar("SELECT Quantidade FROM TbOpr_NotaFiscalPropriaDevolucaoItem WHERE cNotaFiscalPropriaItem = 801").Single());

            // Confirmed with the CFOP of a sale's return: the own NF-e of entry made and sent from its page
            campos = PaginaCadastro.Campos(navegador);
            // 1202 is the entry CFOP of return rule 51 and person 3 the customer; the NF-e's tab
            // is read from the answer.
            campos[PaginaCadastro.Controle(navegador, "txtCfop")] = "1202";
            campos[PaginaCadastro.Controle(navegador, "txtPessoa")] = "3";
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
            string nota = Aba(navegador);
            navegador.Abrir(nota);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // btnGerarAssinarEnviar is posted with the NF-e page's fields as they loaded.
            navegador.Clicar(nota, PaginaCadastro.Controle(navegador, "btnGerarAssinarEnviar"), PaginaCadastro.Campos(navegador));
            // Selected by customer and CFOP 1202 so the sale invoice inserted above, with CFOP
            // 5102, is not picked up.
            var propria = OperacoesPaginasTests.Consultar("SELECT Estado, Chave, ChaveReferenciada FROM TbOpr_NotaFiscalPropria WHERE cDestinatarioPessoa = 3 AND cCfop = 1202").Single();
            Assert.True(Convert.ToInt32(propria[0]) == 3, navegador.Scripts);
            Assert.Equal("41261200000000000191550010000008011000008010", propria[2]);
            // Documentos must hold the NF-e's key; with 6 units per box the stock row then counts
            // the sale's 2 boxes as 12 out and the returned box as 6 in, leaving 60 − 12 + 6 = 54.
            Assert.True(sefaz.Documentos.ContainsKey((string)propria[1]));
            // The sale's 2 boxes of 6 out, the returned box back in
            Assert.Equal(new object[] { 12m, 6m, 54m }, OperacoesPaginasTests.Consultar("SELECT SaidasNFe, EntradasPropriaNFe, EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cEmpresa = 1 AND cProdutoEmbalagem = 60").Single());
        }

        [Fact]
        public void DevolucaoDeUmaNotaDeDevolucaoERecusada()
        {
            InserirNotaPropria(901, "41261200000000000191550010000009011000009011");
            // CFOP 1202, flagged IsDevolucao by the seed, makes this sale invoice itself a return.
            Executar("UPDATE TbOpr_NotaFiscalPropria SET cCfop = 1202 WHERE Numero = 901");
            var navegador = OperacoesPaginasTests.Entrar(site);
            const string lista = "/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropria.aspx?Q=1&TabId=tabPanelPrincipal";
            navegador.Abrir(lista);
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "consulta$rowSelectionModelGridPanel_gridPanelConsultaControl")] = "901|1|55|1|";
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuDevolucao"), campos);

            // The refusal comes in the list's own answer, before any return page opens, and no
            // return row is written for invoice 901.
            Assert.Contains("Não é possível gerar uma nota de devolução a partir de uma outra nota de devolução!", Regex.Unescape(navegador.Html));
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cOperacao FROM TbOpr_NotaFiscalPropriaDevolucao WHERE Numero = 901"));
        }

        [Fact]
        public void DevolucaoComItemConfirmadoGuardaQuemALancou()
        {
            InserirNotaFornecedor(1236, "41261111222333000181550010000012361000012363");
            var navegador = Devolver(1236, out string pagina);

            ConfirmarItem(navegador, pagina, "1");

            // The return's totals are updated; the user and date of its opening stay
            var devolucao = OperacoesPaginasTests.Consultar("SELECT QuantidadeTotalDevolvida, cUsuarioUltimaAlteracao, DataUltimaAlteracao FROM TbOpr_NotaFiscalFornecedorDevolucao WHERE Numero = 1236").Single();
            Assert.Equal(1m, Convert.ToDecimal(devolucao[0]));
            // Convert.ToString lets the user id compare as text whatever numeric type the column
            // returns; user 1 is the one the seed gives the return right.
            Assert.Equal("1", Convert.ToString(devolucao[1]));
            // A year above 2000 shows a real date is stored, not an empty or zero one.
            Assert.True(Convert.ToDateTime(devolucao[2]).Year > 2000, "DataUltimaAlteracao kept: " + devolucao[2]);
        }

        [Fact]
        public void DevolucaoDeMaisQueORestanteERecusada()
        {
            InserirNotaFornecedor(1235, "41261111222333000181550010000012351000012358");
            var navegador = Devolver(1235, out string pagina);

            // 6 boxes are asked against the 5 of the supplier's item, none of them yet returned.
            ConfirmarItem(navegador, pagina, "6");

            Assert.Contains("A quantidade para devolução excede a quantidade restante.", Regex.Unescape(navegador.Html));
            // The refusal leaves no item row for the invoice.
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT Quantidade FROM TbOpr_NotaFiscalFornecedorDevolucaoItem WHERE Numero = 1235"));
        }
    }
}
