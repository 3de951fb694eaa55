/*
 * Holds the HTTP and database helpers shared by the operation page tests, plus two tests of its
 * own: one opens every Operacoes page in the page catalogue table, and the other fires a lookup
 * trigger on the GNRE guide page. A test logs in with Entrar, builds a tab address with Endereco,
 * and posts back through Clicar, which turns control ids into the prefixed names the page posts,
 * found by Nome. Executar and Consultar open a new MySQL connection on each call to the site's
 * database. The collection definition makes every class marked "Operacoes" share one SiteFixture,
 * so these tests and the register tests run one after another against the same started site and
 * database.
 */
using System.Collections.Generic;
using System.Net;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The operation pages as the started site serves them, behind the contract check: the login puts
    /// the user and the company in the session, and each page is opened as the main page's menu opens it
    /// in a tab (its URL from the page catalogue), without opening the main page.
    /// </summary>
    [CollectionDefinition("Operacoes")]
    public class OperacoesColecao : ICollectionFixture<SiteFixture>
    {
    }

    /// <summary>
    /// Joining the "Operacoes" collection hands the constructor the collection's single SiteFixture
    /// and keeps these tests from running in parallel with the other classes in it.
    /// </summary>
    [Collection("Operacoes")]
    public class OperacoesPaginasTests
    {
        /// <summary>
        /// Pages not opened here, with the reason: refused for a reason that stays, opened only from
        /// a row of their list page (its key in the query string), or a fault left open.
        /// </summary>
        private static readonly Dictionary<string, string> FORA = new Dictionary<string, string>
        {
            ["~/Operacoes/Calsalio/FrmLiberacaoCalsalio.aspx"] = "release passwords of contracts: left out of the build on purpose (licence)",
            ["~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx"] = "opened from the counter sale's start with its AtendimentoKeys (AtendimentoBalcaoPaginaTests)",
            ["~/Operacoes/PostoCombustivel/FrmPostoCombustivelLmcOperacao.aspx"] = "no such page file (the catalogue names it)",
            ["~/Operacoes/Seguranca/FrmCad_UsuarioAlterarSenha.aspx"] = "no such page file: the page is FrmUsuarioAlterarSenha.aspx",
            ["~/Operacoes/Servicos/Backup/FrmUploadRetorno.aspx"] = "no such page file: the page is ~/Operacoes/Upload/FrmUploadRetorno.aspx",
            ["~/Operacoes/Atendimento/Entrega/FrmEntregaOperacao.aspx"] = "opened from a row (PrimaryKey)",
            ["~/Operacoes/Atendimento/FrmCondicionalConfirmacao.aspx"] = "opened from a row (PrimaryKey)",
            ["~/Operacoes/Atendimento/FrmCondicionalDevolucao.aspx"] = "opened from a row (PrimaryKey)",
            ["~/Operacoes/Atendimento/FrmCondicionalOperacao.aspx"] = "opened from a row (PrimaryKey)",
            ["~/Operacoes/Estoque/FrmEstoqueBalancoItem.aspx"] = "opened from a row (BalancoPrimaryKey)",
            ["~/Operacoes/Estorno/FrmVendaEstornoOperacao.aspx"] = "opened from a row (PrimaryKey)",
            ["~/Operacoes/Financeiro/ContasReceber/FrmDetalhesVenda.aspx"] = "opened from a row (cVenda)",
            ["~/Operacoes/Financeiro/ContasReceber/Generico/FrmContasReceberDependencias.aspx"] = "opened from a row (OperacaoGeradoraPrimaryKey)",
            ["~/Operacoes/Financeiro/Credito/FrmDetalharMovimentacao.aspx"] = "opened from a row of the movements",
            ["~/Operacoes/Financeiro/CreditoFornecedor/FrmDetalharMovimentacao.aspx"] = "opened from a row of the movements",
            ["~/Operacoes/Financeiro/Registradora/FrmDetalharMovimentacao.aspx"] = "opened from a row of the movements",
            ["~/Operacoes/Financeiro/Tesouraria/FrmDetalharMovimentacao.aspx"] = "opened from a row of the movements",
            ["~/Operacoes/NotaFiscal/Fornecedor/FrmExportarEtiqueta.aspx"] = "opened from a row (PrimaryKey)",
            ["~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorConferenciaCegaSupervisao.aspx"] = "opened from a row (PrimaryKey)",
            ["~/Operacoes/Upload/FrmUploadRetorno.aspx"] = "opened from a row (cOperacao)",
            ["~/Operacoes/Impressoes/Atendimento/FrmVendaImpressoes.aspx"] = "opened from a sale (VendaPrimaryKey)",
            ["~/Operacoes/Atendimento/FrmDetalharDependecia.aspx"] = "opened from a row (Venda)",
            ["~/Operacoes/Compra/FrmCompraNaoFiscalExportarEtiqueta.aspx"] = "opened from a row (PrimaryKey)",
            ["~/Operacoes/Estoque/FrmEstoqueInventarioItem.aspx"] = "opened from a row (InventarioPrimaryKey)",
            ["~/Operacoes/Estorno/FrmVendaEstornoDetalharDependecia.aspx"] = "opened from a row (VendaEstorno)",
            ["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalDetalharDependecia.aspx"] = "opened from a row (NotaPropria)",
            ["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaCartaCorrecao.aspx"] = "opened from a row (PrimaryKey)",
            ["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaCartaCorrecaoOperacao.aspx"] = "opened from a row (PrimaryKey)",
            ["~/Operacoes/Financeiro/ContasPagar/FrmPagamentoDinheiro.aspx"] = "opened from a payment (Operacao)",
            ["~/Operacoes/Financeiro/ContasReceber/FrmRecebimentoDinheiro.aspx"] = "opened from a receipt (Operacao)",
            ["~/Operacoes/Financeiro/Vale/FrmValeCreditoPagamentoDinheiro.aspx"] = "opened from a voucher of the vouchers' list (Vale)",
            ["~/Operacoes/Impressoes/ContasReceber/FrmRecebimentoImpressoes.aspx"] = "opened from a receipt (DocumentoRecebimentoPrimaryKey)",
            ["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"] = "opened from the own invoices' list (Lançar Nota, with its operation type)",
            ["~/Operacoes/Financeiro/ContasPagar/FrmContasPagarPagamento.aspx"] = "opened from the selected rows of the payables (PrimaryKeys)",
            ["~/Operacoes/Financeiro/ContasReceber/FrmContasReceberRecebimento.aspx"] = "opened from the selected rows of the receivables (PrimaryKeys)",
        };

        private readonly SiteFixture site;

        public OperacoesPaginasTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// A browser logged in: the session holds the company and the user.
        /// </summary>
        public static Navegador Entrar(SiteFixture site)
        {
            var navegador = new Navegador(site.Url);
            navegador.Abrir("/Sistema/FrmLogin.aspx");
            navegador.Clicar("/Sistema/FrmLogin.aspx", "btnEntrar", new Dictionary<string, string> { ["txtLogin"] = SiteFixture.LOGIN, ["txtSenha"] = SiteFixture.SENHA });
            // The login post is expected to answer with a redirect, so its status is Found rather
            // than that of the page it leads to; any other status fails here before a page is
            // opened.
            Assert.Equal(HttpStatusCode.Found, navegador.Status);
            return navegador;
        }

        /// <summary>
        /// A page's address as the menu's tab opens it.
        /// </summary>
        public static string Endereco(string url, object pageId)
        {
            // For example, "~/Operacoes/X.aspx" with id 42 becomes
            // "/Operacoes/X.aspx?Q=1&TabId=tabPanelPrincipal&PageId=42". Only leading tildes are
            // trimmed, so the URL must start with "~/" to give a site path.
            return url.TrimStart('~') + "?Q=1&TabId=tabPanelPrincipal&PageId=" + pageId;
        }

        /// <summary>
        /// A control's posted name (its unique id) on the open page, the page's master pages before its id.
        /// </summary>
        public static string Nome(Navegador navegador, string id)
        {
            // Matches either a name attribute or a __doPostBack call (its quote HTML-encoded)
            // whose argument ends in "$" plus the id, and captures the whole prefixed name, e.g.
            // btnAbrir matching "ctl00$content$btnAbrir". The id is placed into the pattern as it
            // stands, so it is read as regex, and the first match on the page wins when several
            // names end with it.
            var nome = System.Text.RegularExpressions.Regex.Match(navegador.Html, "(?:name=\"|__doPostBack\\(&#39;)([^\"&]*\\$" + id + ")[\"&]");
            Assert.True(nome.Success, id + " is on the page");
            return nome.Groups[1].Value;
        }

        /// <summary>
        /// Posts the open page back as the browser does: its lists with their selected options, the
        /// given fields (by id) and the click of a control (by id, or its name when it has no id).
        /// </summary>
        public static void Clicar(Navegador navegador, string pagina, string controle, IDictionary<string, string> campos)
        {
            // Each select posts its first option marked selected, as a browser would, with
            // entities in the value decoded. The tempered match cannot cross "</select>", so a
            // select with no selected option, or with attributes before its name, adds nothing.
            var nomes = new Dictionary<string, string>();
            foreach (System.Text.RegularExpressions.Match lista in System.Text.RegularExpressions.Regex.Matches(navegador.Html,
                "<select name=\"([^\"]+)\"[^>]*>(?:(?!</select>).)*?<option value=\"([^\"]*)\" selected", System.Text.RegularExpressions.RegexOptions.Singleline))
                nomes[lista.Groups[1].Value] = WebUtility.HtmlDecode(lista.Groups[2].Value);
            // Given fields are added after the selects, so a field with the same posted name
            // overrides a select's value; each key goes through Nome, so an id absent from the
            // page fails the test there.
            foreach (var campo in campos)
                nomes[Nome(navegador, campo.Key)] = campo.Value;
            // A control containing "$" is taken as an already full posted name, which lets
            // controls without an id be clicked; anything else is looked up as an id.
            navegador.Clicar(pagina, controle.Contains("$") ? controle : Nome(navegador, controle), nomes);
        }

        /// <summary>
        /// Opens a connection, with SSL off, to the database the started site uses; each caller
        /// disposes the connection it gets.
        /// </summary>
        private static MySqlConnection Conectar()
        {
            var connection = new MySqlConnection($"Server={MariaDb.Server};Database={SiteFixture.DATABASE};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Rows a page reads, written in the site's database.
        /// </summary>
        public static void Executar(params string[] statements)
        {
            // All statements run in order on one connection, so a session setting made by one
            // statement (such as turning foreign key checks off) applies to the statements after
            // it in the same call and ends with the connection.
            using (var connection = Conectar())
                foreach (string sql in statements)
                    using (var command = new MySqlCommand(sql, connection))
                        command.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads every row into an object array before the connection closes, so callers can index
        /// rows and columns afterwards. Values keep the provider's types (decimal for decimal
        /// columns). An empty result gives an empty list, so a caller's [0][0] then throws.
        /// </summary>
        public static List<object[]> Consultar(string sql)
        {
            var linhas = new List<object[]>();
            using (var connection = Conectar())
            {
                using (var command = new MySqlCommand(sql, connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var linha = new object[reader.FieldCount];
                        reader.GetValues(linha);
                        linhas.Add(linha);
                    }
            }
            return linhas;
        }

        /// <summary>
        /// Uses one logged-in browser for every catalogue page under ~/Operacoes/ except those in
        /// FORA. Failures are collected rather than stopping at the first, so one run reports them
        /// all.
        /// </summary>
        [Fact]
        public void CadaPaginaDeOperacaoDoMenuAbre()
        {
            var navegador = Entrar(site);
            var falhas = new List<string>();
            foreach (var pagina in Consultar("SELECT cPage, Url FROM TbSys_Page WHERE Url LIKE '~/Operacoes/%' ORDER BY Url"))
            {
                string url = (string)pagina[1];
                if (FORA.ContainsKey(url))
                    continue;
                navegador.Abrir(Endereco(url, pagina[0]));
                // A page fails when it is not 200, shows the "Server Error" text, or answers with
                // script that goes to the login page, which a 200 status alone would hide.
                if (navegador.Status != HttpStatusCode.OK || navegador.Html.Contains("Server Error") || navegador.Scripts.Contains("FrmLogin.aspx"))
                    falhas.Add(url + " " + (int)navegador.Status + " " + Erro(navegador.Html));
            }

            // The message lists one failure per line, as the URL, the numeric status and the error
            // text taken by Erro.
            Assert.True(falhas.Count == 0, string.Join("\n", falhas));
        }

        /// <summary>
        /// Opens the GNRE guide page by its plain path rather than a tab address and fires the
        /// person field's TriggerClick with no extra fields; the answer must name the person
        /// register page for the lookup to count as opened.
        /// </summary>
        [Fact]
        public void EmitenteDaGuiaGnreBuscaNoCadastroDePessoas()
        {
            var navegador = Entrar(site);
            const string PAGINA = "/Operacoes/NotaFiscal/Gnre/FrmGnreGuiaOperacao.aspx";
            navegador.Abrir(PAGINA);

            navegador.Disparar(PAGINA, Nome(navegador, "txtPessoa"), "TriggerClick", new Dictionary<string, string>());

            Assert.Contains("Cadastros/Pessoa/FrmCad_Pessoa.aspx", navegador.Html);
        }

        private static string Erro(string html)
        {
            // Takes the first of the page title or a "Description:" line. Value is the whole
            // match, tags included, with line breaks flattened to spaces; when neither is found,
            // the first 200 characters are used, or the whole page if it is shorter.
            var erro = System.Text.RegularExpressions.Regex.Match(html, @"<title>(.*?)</title>|Description: (.*?)<", System.Text.RegularExpressions.RegexOptions.Singleline);
            return erro.Success ? erro.Value.Replace("\n", " ") : html.Substring(0, System.Math.Min(200, html.Length));
        }
    }
}
