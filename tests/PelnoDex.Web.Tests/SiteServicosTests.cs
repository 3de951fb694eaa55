/*
 * Drives the site that SiteFixture started through the same HTTP paths its clients use, and checks
 * the answers against rows in the test database. The constructor seeds shared rows once per
 * fixture and restarts the site so it rereads them. Each test then adds rows of its own through
 * Executar and calls the site, either through a Sitio (logged in with Entrar where a session is
 * needed) or through Soap. It reads the outcome back with Valor or by matching the response text.
 * Rows inserted by one test stay visible to the others, so asserted values are tied to distinct
 * keys, packagings and titles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using PelnoDex.Domain.Contracts;
using Tests.Shared;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The started site behind the contract check (logged in, the pages opened directly): the
    /// look-ups, the mobile services over SOAP as the apps call them, the Web API and MVC
    /// controllers and the session kept by the configured session store.
    /// </summary>
    public class SiteServicosTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// SOAP namespace of the waiter service. Soap puts it on the credentials header and on the
        /// method element, and prefixes it to the method name in the SOAPAction header.
        /// </summary>
        private const string GOURMET = "http://www.mobile-service.example/";

        private readonly SiteFixture site;

        /// <summary>
        /// The fixture already seeded. xUnit builds a new instance of this class for every test but
        /// passes the same SiteFixture each time, so comparing against it lets the seeding and
        /// restart below run once per fixture.
        /// </summary>
        private static SiteFixture semeado;

        public SiteServicosTests(SiteFixture site)
        {
            this.site = site;
            if (semeado == site)
                return;
            // Shared rows: seller 3 with person 20, comanda 7, group 5 with products 10 and 11 and
            // their packagings 100 and 110, stock only for 100, and prices 7.5 and 5 in table 1.
            // Soap's header names seller 3, and several tests assert on these keys.
            Executar(
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, ApelidoFantasia, CpfCnpj, TipoPessoa) VALUES (20, 'MARIA GARCOM', 'MARIA', '52998224725', 'F')",
                "INSERT INTO TbCad_PessoaFisica (cPessoa) VALUES (20)",
                "INSERT INTO TbCad_Vendedor (cVendedor, cEmpresa, cPessoa, Senha) VALUES (3, 1, 20, '')",
                // The seller is the logged user's in the service preferences.
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, '3' FROM TbSys_UsuarioParametro WHERE `Key` = 'AtendimentoVendedor'",
                "INSERT INTO TbCad_Comanda (cComanda, cEmpresa, Descricao, Numero, IsBloqueado) VALUES (7, 1, 'COMANDA 7', '7', 0)",
                "INSERT INTO TbCad_ProdutoGrupo (cProdutoGrupo, Descricao) VALUES (5, 'BEBIDAS')",
                "INSERT INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (9001, 'UNIDADE', 'UN')",
                "INSERT INTO TbCad_Produto (cProduto, Descricao, cProdutoGrupo) VALUES (10, 'CERVEJA', 5), (11, 'REFRIGERANTE', 5)",
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, cProdutoUnidade, Descricao, Ean, QtdeEmbalagem, Fator) VALUES " +
                "(100, 10, 9001, 'CERVEJA LATA', '7890000000100', 1, 100), (110, 11, 9001, 'REFRIGERANTE LATA', '7890000000110', 1, 100)",
                "INSERT INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueAtual) VALUES (100, 1, 10)",
                "INSERT INTO TbCad_FormacaoPreco (cTabelaPreco, cProdutoEmbalagem, PrecoVenda) VALUES (1, 100, 7.5), (1, 110, 5)",
                // The company's general consumer and price table, which the site reads when it starts.
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (1, 1)",
                "INSERT IGNORE INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'VAREJO')",
                "DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro " +
                "WHERE C.cEmpresa = 1 AND P.`Key` IN ('ClienteConsumidorGeral', 'TabelaPrecoPadrao')",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, '1' FROM TbSys_EmpresaParametro " +
                "WHERE `Key` IN ('ClienteConsumidorGeral', 'TabelaPrecoPadrao')");
            // The site reads the company parameters and user preferences only when it starts, so
            // the seller and the consumer and price table inserted above take effect only after
            // this restart.
            site.Reiniciar();
            semeado = site;
        }

        private static MySqlConnection Conectar()
        {
            // Each caller opens its own connection and disposes it after a single use.
            var connection = new MySqlConnection($"Server={MariaDb.Server};Database={SiteFixture.DATABASE};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Runs the statements in order on one connection, after two settings that last only for
        /// that session. An empty sql_mode turns off strict mode, so columns left out of an INSERT
        /// take implicit defaults. Turning off foreign key checks lets rows point at keys that no
        /// seeded row has.
        /// </summary>
        private static void Executar(params string[] comandos)
        {
            using (var connection = Conectar())
                foreach (var sql in new[] { "SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0" }.Concat(comandos))
                    using (var command = new MySqlCommand(sql, connection))
                        command.ExecuteNonQuery();
        }

        /// <summary>
        /// ADO.NET gives null here when the query returns no row; the group test's NotNull assert
        /// relies on that.
        /// </summary>
        private static object Valor(string sql)
        {
            using (var connection = Conectar())
            using (var command = new MySqlCommand(sql, connection))
                return command.ExecuteScalar();
        }

        /// <summary>
        /// The installation's service password, which the mobile apps are given (derived from the
        /// site's database configuration, as the services derive it).
        /// </summary>
        private static string SenhaDoServico()
        {
            var assembly = typeof(PelnoDexEntity).Assembly;
            // Cleared first so that, while the password is derived, the only registered
            // configuration is this database's.
            EntityManagerHelper.ClearAllConfigurations();
            EntityManagerHelper.AddConfiguration(assembly.GetName().Name, assembly, MariaDb.Server, SiteFixture.DATABASE, DatabaseTypeEnum.MySql,
                MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
            try
            {
                // Derived from the configuration registered just above, so it matches what the
                // site derives from its config.json, which names the same server, database, user
                // and password.
                return SenhaSuporteUtils.GetVeltatecPassword();
            }
            finally
            {
                // The other fixtures of this assembly register the same entities on their own database.
                EntityManagerHelper.ClearAllConfigurations();
            }
        }

        /// <summary>
        /// Calls a web method over SOAP 1.1 with the apps' credentials header; gives its result element.
        /// </summary>
        private string Soap(string servico, string ns, string metodo, string parametros, string senha)
        {
            // Company 1 and seller 3 in the header match the seeded rows; the password is the only
            // part the refusal tests vary.
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Header>" +
                $"<UserCredentials xmlns=\"{ns}\"><Empresa>1</Empresa><Usuario>veltatec</Usuario><Senha>{senha}</Senha><Vendedor>3</Vendedor></UserCredentials>" +
                $"</soap:Header><soap:Body><{metodo} xmlns=\"{ns}\">{parametros}</{metodo}></soap:Body></soap:Envelope>";
            var sitio = new Sitio(site.Url);
            // The SOAPAction value is the namespace followed by the method name, in quotes, as
            // SOAP 1.1 carries it; for GetVendedor it is the GOURMET namespace ending in
            // GetVendedor.
            sitio.Post("/Services/" + servico, "text/xml", envelope, $"\"{ns}{metodo}\"");
            // A SOAP 1.1 fault comes back with a non-OK status, so a fault stops the test here
            // before any parsing.
            Assert.Equal(HttpStatusCode.OK, sitio.Status);
            // Singleline lets the result span lines. When the element is missing, the failed
            // match's group value is an empty string, and that is what callers get.
            return Regex.Match(sitio.Texto, $"<{metodo}Result>(.*)</{metodo}Result>", RegexOptions.Singleline).Groups[1].Value;
        }

        /// <summary>
        /// Empty when there is no Erro element or it is empty, which is the success case the tests
        /// assert. The text is HTML-decoded so a message written with entities compares equal to
        /// its plain text.
        /// </summary>
        private static string Erro(string resultado) => WebUtility.HtmlDecode(Regex.Match(resultado, "<Erro>(.*?)</Erro>", RegexOptions.Singleline).Groups[1].Value);

        /// <summary>
        /// The record count sent beside the compressed result. int.Parse throws when the element is
        /// absent, which fails the test.
        /// </summary>
        private static int Count(string resultado) => int.Parse(Regex.Match(resultado, "<Count>(\\d+)</Count>").Groups[1].Value);

        /// <summary>
        /// The result the services compress (gzip of its serialized text), as the apps read it.
        /// </summary>
        private static string Descompactar(string resultado)
        {
            // The Result element's text is base64 of gzip bytes. The pattern skips the element's
            // attributes and stops at the next tag.
            var bytes = Convert.FromBase64String(Regex.Match(resultado, "<Result[^>]*>([^<]*)</Result>").Groups[1].Value);
            // Decompressed and read as UTF-8, this gives the serialized text in which the tests
            // look for names and prices.
            using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var leitor = new StreamReader(gzip, Encoding.UTF8))
                return leitor.ReadToEnd();
        }

        [Fact]
        public void ConsultasDoCatalogoAbremEAchamSeusRegistros()
        {
            // The look-up pages of the page catalogue that configure their own grid; the grid's
            // rows are sent with the page. The catalogue's others need what it does not carry: a
            // stored search config (SPED tables, operations, invoice models, contracts).
            Executar("INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('55', 'NOTA FISCAL ELETRONICA')",
                "INSERT INTO TbOpr_NotaFiscalFornecedor (cEmpresa, cPessoa, cNotaFiscalModelo, Serie, Numero, Chave, TotalNotaValor) VALUES " +
                "(1, 20, '55', 1, 1234, '35261211222333000181550010000012341000012345', 150)",
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, ApelidoFantasia, CpfCnpj, TipoPessoa) VALUES (30, 'FORNECEDOR EXEMPLO LTDA', 'FORNECEDOR EXEMPLO', '11444777000161', 'J')",
                "INSERT INTO TbCad_PessoaJuridica (cPessoa) VALUES (30)",
                "INSERT INTO TbCad_Fornecedor (cFornecedor, cPessoa) VALUES (30, 30)");
            var sitio = new Sitio(site.Url).Entrar();
            // Each page path maps to text that must appear in its rows: the seeded person's name,
            // the inserted invoice's key (its supplier is person 20 from the constructor), and the
            // inserted supplier's trade name.
            var consultas = new Dictionary<string, string>
            {
                ["/Consultas/Pessoa/FrmConsulta_PessoaEmail.aspx"] = "MARIA GARCOM",
                ["/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalFornecedor.aspx"] = "35261211222333000181550010000012341000012345",
                ["/Consultas/Fornecedor/FrmCad_FornecedorConsulta.aspx"] = "FORNECEDOR EXEMPLO",
            };
            foreach (var consulta in consultas)
            {
                string html = sitio.Get(consulta.Key);
                Assert.Equal(HttpStatusCode.OK, sitio.Status);
                // The rows are the array argument of an addBulkGrid call in the page. The lazy
                // match ends at the first closing bracket after it, and only that text is
                // searched.
                var linhas = Regex.Match(html, @"addBulkGrid\('[^']*', \[(.*?)\]", RegexOptions.Singleline);
                Assert.True(linhas.Success, consulta.Key + " sends no rows");
                Assert.Contains(consulta.Value, linhas.Groups[1].Value);
            }
        }

        [Fact]
        public void GarcomEntraVeComandasEProdutosEnviaPedidoEBloqueiaComanda()
        {
            // Derived once and used for every call of this flow.
            string senha = SenhaDoServico();

            // The seller's login: the seller of the company, linked to a user.
            var vendedor = Soap("MobileGourmetService.asmx", GOURMET, "GetVendedor", "<vendedorId>3</vendedorId>", senha);
            // An empty Erro means the credentials were accepted and seller 3 was found.
            Assert.Equal("", Erro(vendedor));
            Assert.Contains("MARIA GARCOM", Descompactar(vendedor));

            var comandas = Soap("MobileGourmetService.asmx", GOURMET, "GetAllComandas", "<searchValue></searchValue>", senha);
            // Exactly one comanda, the seeded comanda 7, since no test here inserts another.
            Assert.Equal(1, Count(comandas));
            Assert.Contains("COMANDA 7", Descompactar(comandas));

            // Filtered by group 5 and the text CERV; only the presence of the beer is asserted.
            var produtos = Soap("MobileGourmetService.asmx", GOURMET, "GetAllProdutos", "<grupoId>5</grupoId><searchValue>CERV</searchValue>", senha);
            Assert.Contains("CERVEJA", Descompactar(produtos));

            // The order: two of the packaging on comanda 7, sent (with no additions).
            var pedido = Soap("MobileGourmetService.asmx", GOURMET, "GravarAtendimentoItem",
                "<comandaId>7</comandaId><produtoEmbalagemId>100</produtoEmbalagemId><quantidade>2</quantidade><isFinalizarPedido>true</isFinalizarPedido>" +
                "<atendimentoAdicionalListZipped>H4sIAAAAAAAAA4uOBQApu0wNAgAAAA==</atendimentoAdicionalListZipped>", senha);
            Assert.Equal("", Erro(pedido));
            // This order is the only item on packaging 100, so the sum is exactly 2. The add-ons
            // test uses packaging 110 so that it leaves this sum alone.
            Assert.Equal(2m, Convert.ToDecimal(Valor("SELECT SUM(Quantidade) FROM TbOpr_AtendimentoItem WHERE cProdutoEmbalagem = 100")));

            var bloqueio = Soap("MobileGourmetService.asmx", GOURMET, "BloquearComanda", "<comandaId>7</comandaId>", senha);
            Assert.Equal("", Erro(bloqueio));
            // IsBloqueado was seeded as 0, so reading 1 shows the service wrote the lock.
            Assert.Equal(1, Convert.ToInt32(Valor("SELECT IsBloqueado FROM TbCad_Comanda WHERE cComanda = 7")));
        }

        [Fact]
        public void ServicoDoGarcomRecusaSenhaErrada()
        {
            // The same call that succeeds in the flow test, differing only in the password.
            var vendedor = Soap("MobileGourmetService.asmx", GOURMET, "GetVendedor", "<vendedorId>3</vendedorId>", "senha-errada");

            Assert.Equal("Houve falha na autenticação do uso do serviço web", Erro(vendedor));
        }

        [Fact]
        public void EmpresaDoServicoDoGarcomSoComASenhaDoServico()
        {
            // Company 1 is found with the derived password, so the refusal below comes from the
            // password alone.
            Assert.Equal(1, Count(Soap("MobileGourmetService.asmx", GOURMET, "GetEmpresa", "<empresaId>1</empresaId>", SenhaDoServico())));

            var empresa = Soap("MobileGourmetService.asmx", GOURMET, "GetEmpresa", "<empresaId>1</empresaId>", "senha-errada");

            Assert.Equal("Houve falha na autenticação do uso do serviço web", Erro(empresa));
        }

        [Fact]
        public void BuscaPrecoAchaAEmbalagemPeloEan()
        {
            // Looked up by the EAN of packaging 100.
            var preco = Soap("MobileBuscaPrecoService.asmx", "http://www.buscapreco.example/", "GetProdutoEmbalagemPorEAN", "<ean>7890000000100</ean>", SenhaDoServico());

            Assert.Equal("", Erro(preco));
            string produto = Descompactar(preco);
            Assert.Contains("CERVEJA LATA", produto);
            // The price 7.5 from table 1, serialized with a point as the decimal separator.
            Assert.Contains("7.5", produto);
        }

        [Fact]
        public void AdicionaisDoItemVemComoTabelaDoPedido()
        {
            // Two of an item with bacon added and onion removed, as the order grid's tooltip asks for them (JSON); each
            // add-on's total is the item's quantity times its own.
            Executar("INSERT INTO TbCad_ProdutoAdicional (cProdutoAdicional, Descricao) VALUES (9001, 'BACON'), (9002, 'CEBOLA')",
                "INSERT INTO TbCad_ProdutoAdicionalCategoriaItem (cProdutoAdicionalCategoriaItem, cProdutoAdicional) VALUES (9001, 9001), (9002, 9002)",
                "INSERT INTO TbOpr_AtendimentoItem (cAtendimentoItem, cProdutoEmbalagem, Quantidade) VALUES (9001, 110, 2)",
                "INSERT INTO TbOpr_AtendimentoItemAdicional (cAtendimentoItemAdicional, cAtendimentoItem, cProdutoAdicionalCategoriaItem, ProdutoAdicionalTipo, Quantidade, Valor, ValorTotal) VALUES " +
                "(1, 9001, 9001, 0, 1, 3, 3), (2, 9001, 9002, 1, 1, 0, 0)");
            // No login: this service is called without a session cookie.
            var sitio = new Sitio(site.Url);

            // The template, serialized to JSON, in the service's JSON answer.
            string tabela = Regex.Unescape(Regex.Unescape(sitio.Post("/Services/AdicionaisItemService.asmx/GetAtendimentoItemAdicional", "application/json", "{\"data\":{\"atendimentoItemId\":9001}}")));

            Assert.Equal(HttpStatusCode.OK, sitio.Status);
            // Bacon's total is the item's quantity 2 times the add-on's value 3, giving 6,00 with
            // a comma as the separator. The number in the quantity cell is not checked.
            Assert.Matches(@"Adicionado</td>\s*<td class='template-embalagem'>BACON</td>\s*<td class='template-quantidade'>[^<]* X 3,00 = </td>\s*<td class='template-valor-total'>6,00</td>", tabela);
            // ProdutoAdicionalTipo 0 shows as Adicionado and 1 as Removido; no value is checked
            // for the removed onion.
            Assert.Matches(@"Removido</td>\s*<td class='template-embalagem'>CEBOLA</td>", tabela);
        }

        [Fact]
        public void ContagemDoColetorERecusadaSemOModuloDeBalanco()
        {
            // The company's contract grants no module: the collector's count is refused.
            var contagem = Soap("MobileColetorService.asmx", "http://coletor.example/", "GravarDadosBalanco", "<listaItensBalancoZip></listaItensBalancoZip>", SenhaDoServico());

            // The fixture's company has an empty Contrato, so the count is refused even with the
            // right password and an empty list.
            Assert.Equal("O módulo de balanço não está ativo.", Erro(contagem));
        }

        [Fact]
        public void ContagemDoColetorMc3190ERecusadaComSenhaErrada()
        {
            var contagem = Soap("MobileColetorService.asmx", "http://coletor.example/", "GravarDadosBalancoMc3190",
                "<listaItensBalanco></listaItensBalanco><estoqueBalancoId>1</estoqueBalancoId><isContagemManual>false</isContagemManual>", "senha-errada");

            // With a wrong password the answer is the authentication message, not the module one.
            Assert.Equal("Houve falha na autenticação do uso do serviço web", Erro(contagem));
        }

        [Fact]
        public void RotasDeGridDaApiDevolvemSuasLinhas()
        {
            // As the grids post them: the entity, its columns' access paths, the page and no filter.
            var sitio = new Sitio(site.Url).Entrar();
            // Start 0 and limit 50 give one page, large enough for both seeded packagings.
            const string embalagens = "{\"EntityTypeName\":\"PelnoDex.Domain.Entities.Cadastro.Produto.ProdutoEmbalagemVO\"," +
                "\"AccessPaths\":[\"ProdutoEmbalagemVO__Ean\",\"ProdutoEmbalagemVO__Descricao\"],\"HasPagination\":true,\"Filters\":{},\"OrderBy\":[]," +
                "\"ColumnMetaDataInfo\":{},\"ExtraParams\":{\"start\":\"0\",\"limit\":\"50\"}}";

            var rotas = new Dictionary<string, string>
            {
                ["/api/ProdutoEmbalagem/GetGridData"] = embalagens,
                // The tax rule centre's grid has its filter of packagings with or without a rule (none chosen); a
                // [Serializable] filter is read by its fields.
                ["/api/CentralRegraTributaria/GetProdutoGridData"] = embalagens.Replace("\"Filters\":{}", "\"Filters\":{\"regra\":{\"<CustomName>k__BackingField\":\"HasRegraTributariaAppComputed\"}}"),
                // Any grid controller's generic route.
                ["/api/Registradora/GetGridData"] = embalagens,
            };
            foreach (var rota in rotas)
            {
                string linhas = sitio.Post(rota.Key, "application/json", rota.Value);
                // The response text goes into the failure message, so a failing route shows the
                // server's answer.
                Assert.True(sitio.Status == HttpStatusCode.OK, rota.Key + ": " + linhas);
                Assert.Contains("CERVEJA LATA", linhas);
                Assert.Contains("REFRIGERANTE LATA", linhas);
            }

            // The register's movements are refused without a period or an opening.
            string movimentos = sitio.Post("/api/Registradora/GetRegistradoraData", "application/json", embalagens
                .Replace("Cadastro.Produto.ProdutoEmbalagemVO", "Operacao.Financeiro.Registradora.RegistradoraMovimentacaoVW")
                .Replace("\"Filters\":{}", "\"Filters\":{\"abertura\":{\"<CustomName>k__BackingField\":\"RegistradoraAbertura\"},\"data\":{\"<CustomName>k__BackingField\":\"Data\"}}"));
            // The filter names the opening and date fields with no value, so the range check
            // answers with its message instead of rows.
            Assert.Contains("É necessário definir um intervalo de datas de até no máximo três dias.", movimentos);
        }

        [Fact]
        public void WidgetDaAgendaMostraOsProximosCompromissosDoUsuario()
        {
            // Tomorrow's appointment of the user; one past, one cancelled and another user's are left out.
            Executar("INSERT INTO TbCad_Usuario (cUsuario, Nome, Login) VALUES (2, 'OUTRO', 'outro')",
                "INSERT INTO TbOpr_AgendaCompromisso (cAgendaCompromisso, cEmpresa, cUsuario, Titulo, DataInicio, DataFinal, IsInativo) VALUES " +
                "(9101, 1, 1, 'VISITA FORNECEDOR', DATE_ADD(CURDATE(), INTERVAL 1 DAY), DATE_ADD(CURDATE(), INTERVAL 1 DAY), 0), " +
                "(9102, 1, 1, 'REUNIAO PASSADA', DATE_SUB(CURDATE(), INTERVAL 1 DAY), DATE_SUB(CURDATE(), INTERVAL 1 DAY), 0), " +
                "(9103, 1, 1, 'VISITA CANCELADA', DATE_ADD(CURDATE(), INTERVAL 1 DAY), DATE_ADD(CURDATE(), INTERVAL 1 DAY), 1), " +
                "(9104, 1, 2, 'AGENDA DE OUTRO', DATE_ADD(CURDATE(), INTERVAL 1 DAY), DATE_ADD(CURDATE(), INTERVAL 1 DAY), 0)");
            var sitio = new Sitio(site.Url).Entrar();

            // One page of ten rows is enough for the single appointment that should pass the
            // filters.
            string compromissos = sitio.Post("/api/WidgetHome/GetListaAgendaCompromisso", "application/json", "{\"Page\":1,\"PageSize\":10}");

            Assert.Equal(HttpStatusCode.OK, sitio.Status);
            Assert.Contains("VISITA FORNECEDOR", compromissos);
            Assert.DoesNotContain("REUNIAO PASSADA", compromissos);
            Assert.DoesNotContain("VISITA CANCELADA", compromissos);
            Assert.DoesNotContain("AGENDA DE OUTRO", compromissos);
        }

        [Fact]
        public void CalendarioDaAgendaMarcaSoOsDiasDoUsuarioNaEmpresa()
        {
            // The user's appointment in May 2031; another user's and another company's are left out.
            Executar("INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login) VALUES (93, 'TERCEIRO', 'terceiro')",
                "INSERT INTO TbOpr_AgendaCompromisso (cAgendaCompromisso, cEmpresa, cUsuario, Titulo, DataInicio, DataFinal, IsInativo) VALUES " +
                "(9111, 1, 1, 'MINHA VISITA', '2031-05-10', '2031-05-10', 0), " +
                "(9112, 1, 93, 'VISITA DE OUTRO', '2031-05-20', '2031-05-20', 0), " +
                "(9113, 2, 1, 'VISITA EM OUTRA EMPRESA', '2031-05-25', '2031-05-25', 0)");
            var sitio = new Sitio(site.Url).Entrar();

            // The date picks the month asked for. Days in that month belonging to user 93 or to
            // company 2 must not come back.
            string dias = sitio.Post("/api/WidgetHome/GetAgendaCompromissos", "application/json", "{\"DateTime\":\"2031-05-15T00:00:00\"}");

            Assert.Equal(HttpStatusCode.OK, sitio.Status);
            Assert.Contains("2031-05-10", dias);
            Assert.DoesNotContain("2031-05-20", dias);
            Assert.DoesNotContain("2031-05-25", dias);
        }

        [Fact]
        public void CadastroMvcDeGrupoDeProdutoIncluiEListaOGrupo()
        {
            var sitio = new Sitio(site.Url).Entrar();

            // TxtDescricao is posted as the create form's description. The check that follows is
            // on the row it writes.
            sitio.PostForm("/Cadastros/Produto/ProdutoGrupoOperacao/Create", new Dictionary<string, string> { ["TxtDescricao"] = "LATICINIOS" });
            Assert.Equal(HttpStatusCode.OK, sitio.Status);
            object id = Valor("SELECT cProdutoGrupo FROM TbCad_ProdutoGrupo WHERE Descricao = 'LATICINIOS'");
            Assert.NotNull(id);

            // The filter text LATIC matches the new group but not the seeded BEBIDAS group.
            string grid = sitio.Get("/Cadastros/Produto/ProdutoGrupo/Read_GridCadastro?filterText=LATIC");
            Assert.Equal(HttpStatusCode.OK, sitio.Status);
            Assert.Contains("LATICINIOS", grid);
            Assert.DoesNotContain("BEBIDAS", grid);
        }

        [Fact]
        public void SessaoDoLoginFicaNoBancoPeloProvedorDoWebConfig()
        {
            // web.config names CustomSessionStoreProvider: the logged session is a row of TbSys_Session.
            new Sitio(site.Url).Entrar();

            // A count above zero rather than an exact number, since other tests' logins add rows
            // too. Non-empty SESSIONITEMS shows the items were written, not just a bare row.
            Assert.True(Convert.ToInt64(Valor("SELECT COUNT(*) FROM TbSys_Session WHERE SESSIONITEMS IS NOT NULL AND SESSIONITEMS <> ''")) > 0);
        }
    }
}
