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
    /// The started site (SiteFixture) whose user may also include, edit and delete registers: the
    /// user's preferences "Incluir/Editar/Excluir Cadastros" stored as the preferences page stores
    /// them, the site started again so that it loads them as it does at its start.
    /// </summary>
    public sealed class CadastroSiteFixture : IDisposable
    {
        private readonly SiteFixture site = new SiteFixture();

        public CadastroSiteFixture()
        {
            PaginaCadastro.Executar("INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) VALUES (41, 1, 1, 'true'), (7, 1, 1, 'true'), (8, 1, 1, 'true')");
            site.Reiniciar();
        }

        public string Url => site.Url;

        public void Dispose()
        {
            site.Dispose();
        }
    }

    /// <summary>
    /// The register pages as the site serves them, behind the login: the pages of the catalogue,
    /// opened as the main page opens them (by their URL and page id), and what a page shows.
    /// </summary>
    public static class PaginaCadastro
    {
        private static string Conexao => $"Server={MariaDb.Server};Database={SiteFixture.DATABASE};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None";

        /// <summary>
        /// Logs in (the session then holds the company and the user); the main page, where the
        /// contract check runs, is not opened.
        /// </summary>
        public static Navegador Entrar(string url)
        {
            var navegador = new Navegador(url);
            navegador.Abrir("/Sistema/FrmLogin.aspx");
            navegador.Clicar("/Sistema/FrmLogin.aspx", "btnEntrar", new Dictionary<string, string> { ["txtLogin"] = SiteFixture.LOGIN, ["txtSenha"] = SiteFixture.SENHA });
            Assert.Equal(HttpStatusCode.Found, navegador.Status);
            return navegador;
        }

        public static void Executar(string sql)
        {
            using (var connection = new MySqlConnection(Conexao))
            {
                connection.Open();
                using (var command = new MySqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The catalogue's pages under the given folder: their id and their site path.
        /// </summary>
        public static List<KeyValuePair<int, string>> Paginas(string pasta)
        {
            var paginas = new List<KeyValuePair<int, string>>();
            using (var connection = new MySqlConnection(Conexao))
            {
                connection.Open();
                using (var command = new MySqlCommand("SELECT cPage, Url FROM TbSys_Page WHERE Url LIKE @pasta ORDER BY Url", connection))
                {
                    command.Parameters.AddWithValue("@pasta", "~" + pasta + "%");
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                            paginas.Add(new KeyValuePair<int, string>(reader.GetInt32(0), reader.GetString(1).Substring(1)));
                }
            }
            return paginas;
        }

        /// <summary>
        /// What is wrong with the page just opened: a status other than 200 or a message of an
        /// error it shows; null when it opened.
        /// </summary>
        public static string Falha(Navegador navegador)
        {
            if (navegador.Status != HttpStatusCode.OK)
            {
                var erro = Regex.Match(navegador.Html ?? "", @"<h1>(.*?)</h1>\s*<h2[^>]*>(.*?)</h2>", RegexOptions.Singleline);
                return $"{(int)navegador.Status} {erro.Groups[1].Value}: {WebUtility.HtmlDecode(erro.Groups[2].Value)}";
            }
            if (navegador.Scripts.Contains("alert("))
                return navegador.Scripts;
            return null;
        }

        /// <summary>
        /// The post-back name of the page's control whose id ends with the given one.
        /// </summary>
        public static string Controle(Navegador navegador, string id)
        {
            var nome = Regex.Match(navegador.Html, @"(?:name=""|__doPostBack\(&#39;)([^""&]*\$" + Regex.Escape(id) + @")(?:""|&#39;)");
            Assert.True(nome.Success, "the page has a control " + id);
            return nome.Groups[1].Value;
        }

        /// <summary>
        /// The fields of the open page (inputs and selects) as a browser posts them back.
        /// </summary>
        public static Dictionary<string, string> Campos(Navegador navegador)
        {
            var campos = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(navegador.Html, @"<input\b[^>]*>"))
            {
                var nome = Regex.Match(input.Value, @"\bname=""([^""]*)""");
                var valor = Regex.Match(input.Value, @"\bvalue=""([^""]*)""");
                if (nome.Success && !input.Value.Contains("type=\"checkbox\""))
                    campos[nome.Groups[1].Value] = WebUtility.HtmlDecode(valor.Groups[1].Value);
            }
            return campos;
        }

        /// <summary>
        /// Includes a record as the user does: on the list page the "Incluir" action opens the edit
        /// form (the tab's URL the page answers with), whose fields (by control id) are posted with
        /// a click of its "Confirmar" button (or the one given); the navigator holds the form's answer.
        /// </summary>
        public static void Incluir(Navegador navegador, string lista, IDictionary<string, string> valores, string acao = "btnIncluir", string confirmar = "btnConfirmar")
        {
            navegador.Abrir(lista);
            navegador.Clicar(lista, Controle(navegador, acao), Campos(navegador));
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            Assert.True(aba.Success, "the list page opens the edit form");
            string formulario = aba.Groups[1].Value;
            navegador.Abrir(formulario);
            Assert.Null(Falha(navegador));
            var campos = Campos(navegador);
            foreach (var valor in valores)
                campos[Controle(navegador, valor.Key)] = valor.Value;
            navegador.Clicar(formulario, Controle(navegador, confirmar), campos);
        }

        /// <summary>
        /// Searches the open list page as its "search all" box does (the text posted with a refresh of
        /// the grid's store) and gives the grid's rows.
        /// </summary>
        public static string Pesquisar(Navegador navegador, string lista, string entidade, string texto)
        {
            var campos = Campos(navegador);
            campos[Veltatec.Data.Framework.Util.FilterUtils.GetFilterAccessPathAll(entidade)] = texto;
            campos[Controle(navegador, entidade)] = texto;
            string store = Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl").Replace("rowSelectionModelGridPanel", "storeGridPanel");
            navegador.Postar(lista, store, "Refresh:0:100", campos);
            Assert.Null(Falha(navegador));
            return Regex.Match(navegador.Html, @"<table>.*?</table>", RegexOptions.Singleline).Value;
        }

        /// <summary>
        /// The list page as the menu opens it: its path with its id in the catalogue.
        /// </summary>
        public static string Lista(string pagina)
        {
            return pagina + "?PageId=" + Paginas(pagina).Single(x => x.Value == pagina).Key;
        }

        /// <summary>
        /// Includes a record through the list page's edit form (saved: the form closes its tab) and
        /// opens the list again: its first load (the rows as the browser gets them).
        /// </summary>
        public static string IncluirEListar(Navegador navegador, string pagina, IDictionary<string, string> valores)
        {
            string lista = Lista(pagina);
            Incluir(navegador, lista, valores);
            Assert.Null(Falha(navegador));
            Assert.Contains("destroy();", navegador.Html);
            navegador.Abrir(lista);
            Assert.Null(Falha(navegador));
            return Regex.Match(navegador.Html, @"addBulkGrid\([^;]*;").Value;
        }

        /// <summary>
        /// The open list's row that shows the given text, selected as a click on it posts it back:
        /// the page's fields with the row's key in the grid's selection.
        /// </summary>
        public static Dictionary<string, string> Selecionar(Navegador navegador, string texto)
        {
            var linha = Regex.Match(navegador.Html, @"\{[^{}]*'" + Regex.Escape(texto) + @"'[^{}]*primaryKey:'([^']*)'\}");
            Assert.True(linha.Success, "the list shows " + texto);
            var campos = Campos(navegador);
            campos[Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl")] = linha.Groups[1].Value;
            return campos;
        }

        /// <summary>
        /// Changes the list's row that shows the given text as the user does: its "Editar" action
        /// opens the edit form filled with the record, whose fields (by control id) are posted with
        /// a click of its "Confirmar" button; the navigator holds the form's answer.
        /// </summary>
        public static void Editar(Navegador navegador, string pagina, string texto, IDictionary<string, string> valores)
        {
            string lista = Lista(pagina);
            navegador.Abrir(lista);
            navegador.Clicar(lista, Controle(navegador, "btnEditar"), Selecionar(navegador, texto));
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            Assert.True(aba.Success, "the list page opens the edit form");
            string formulario = WebUtility.HtmlDecode(aba.Groups[1].Value);
            navegador.Abrir(formulario);
            Assert.Null(Falha(navegador));
            var campos = Campos(navegador);
            foreach (var valor in valores)
                campos[Controle(navegador, valor.Key)] = valor.Value;
            navegador.Clicar(formulario, Controle(navegador, "btnConfirmar"), campos);
        }

        /// <summary>
        /// Deletes the list's row that shows the given text as the user does (the row selected, the
        /// "Excluir" action confirmed) and opens the list again: its first load.
        /// </summary>
        public static string ExcluirEListar(Navegador navegador, string pagina, string texto)
        {
            string lista = Lista(pagina);
            navegador.Abrir(lista);
            var campos = Selecionar(navegador, texto);
            campos["confirmaExclusao"] = "true";
            navegador.Clicar(lista, Controle(navegador, "btnExcluir"), campos);
            Assert.Null(Falha(navegador));
            navegador.Abrir(lista);
            Assert.Null(Falha(navegador));
            return Regex.Match(navegador.Html, @"addBulkGrid\([^;]*;").Value;
        }
    }
}
