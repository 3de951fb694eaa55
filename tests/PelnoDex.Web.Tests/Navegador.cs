using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// A browser for the site's pages: keeps the cookies (session, version), follows no redirect and
    /// posts a page's form back with its hidden fields, as a DirectEvent reaches its handler.
    /// </summary>
    public class Navegador
    {
        private readonly string url;
        private readonly HttpClient cliente;

        public Navegador(string url)
        {
            this.url = url;
            cliente = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
            {
                Timeout = TimeSpan.FromMinutes(3)
            };
        }

        public HttpStatusCode Status { get; private set; }

        public string Location { get; private set; }

        public string Html { get; private set; }

        /// <summary>
        /// Opens a page. The first visit of a login or main page sets the site's version cookie and
        /// reloads: the page is opened again, as the browser does.
        /// </summary>
        public void Abrir(string pagina)
        {
            Enviar(new HttpRequestMessage(HttpMethod.Get, url + pagina));
            // Mono's FastCGI server now and then answers a page's first requests (its compilation) with a
            // bare "Error 500" page (seen twice in a row); the page is asked for again, as a user reloads it.
            for (int vez = 0; vez < 3 && Status == HttpStatusCode.InternalServerError && Html.Contains("<title>Error 500</title>"); vez++)
                Enviar(new HttpRequestMessage(HttpMethod.Get, url + pagina));
            if (Status == HttpStatusCode.OK && Html.Contains("location.reload"))
                Enviar(new HttpRequestMessage(HttpMethod.Get, url + pagina));
        }

        /// <summary>
        /// Posts the open page back: its hidden fields, the given fields and the event of a control.
        /// </summary>
        public void Clicar(string pagina, string controle, IDictionary<string, string> campos)
        {
            Disparar(pagina, controle, "Click", campos);
        }

        /// <summary>
        /// Posts the open page back with the given event argument for a control (a store's
        /// "Refresh:start:limit").
        /// </summary>
        public void Postar(string pagina, string controle, string argumento, IDictionary<string, string> campos)
        {
            Disparar(pagina, controle, argumento, campos);
        }

        /// <summary>
        /// Posts the open page back to a direct method of the page (through its resource manager),
        /// as the answer of a message box calls it: its hidden fields, the given fields and the call.
        /// </summary>
        public void Chamar(string pagina, string gerenciador, string metodo, IDictionary<string, string> campos)
        {
            Disparar(pagina, gerenciador, "DirectMethod:" + metodo, campos);
        }

        /// <summary>
        /// Posts the open page back raising the named direct event of a control (a grid's row
        /// double click...): its hidden fields, the given fields and the event.
        /// </summary>
        public void Disparar(string pagina, string controle, string evento, IDictionary<string, string> campos)
        {
            var formulario = new Dictionary<string, string>();
            foreach (Match campo in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                formulario[campo.Groups[1].Value] = WebUtility.HtmlDecode(campo.Groups[2].Value);
            foreach (var campo in campos)
                formulario[campo.Key] = campo.Value;
            formulario["__EVENTTARGET"] = controle;
            formulario["__EVENTARGUMENT"] = evento;
            // Encoded here: FormUrlEncodedContent refuses a field as long as a large page's view state.
            string corpo = string.Join("&", formulario.Select(c => WebUtility.UrlEncode(c.Key) + "=" + WebUtility.UrlEncode(c.Value)));
            Enviar(new HttpRequestMessage(HttpMethod.Post, url + pagina) { Content = new StringContent(corpo, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded") });
            // Mono's bare "Error 500" (the request never reached the page, see Abrir; seen twice in a row on a
            // page's first postback too): posted again.
            for (int vez = 0; vez < 3 && Status == HttpStatusCode.InternalServerError && Html.Contains("<title>Error 500</title>"); vez++)
                Enviar(new HttpRequestMessage(HttpMethod.Post, url + pagina) { Content = new StringContent(corpo, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded") });
        }

        /// <summary>
        /// Posts the open page back as a form with a file (multipart), raising a control's click: its
        /// hidden fields, the given fields and the file in the named file field.
        /// </summary>
        public void Anexar(string pagina, string controle, IDictionary<string, string> campos, string campoArquivo, string nomeArquivo, byte[] arquivo)
        {
            var formulario = new Dictionary<string, string>();
            foreach (Match campo in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                formulario[campo.Groups[1].Value] = WebUtility.HtmlDecode(campo.Groups[2].Value);
            foreach (var campo in campos.Where(c => c.Key != campoArquivo))
                formulario[campo.Key] = campo.Value;
            formulario["__EVENTTARGET"] = controle;
            formulario["__EVENTARGUMENT"] = "Click";
            string limite = "----" + Guid.NewGuid().ToString("N");
            var corpo = new System.IO.MemoryStream();
            Action<string> escrever = texto => { var bytes = System.Text.Encoding.UTF8.GetBytes(texto); corpo.Write(bytes, 0, bytes.Length); };
            foreach (var campo in formulario)
                escrever($"--{limite}\r\nContent-Disposition: form-data; name=\"{campo.Key}\"\r\n\r\n{campo.Value}\r\n");
            escrever($"--{limite}\r\nContent-Disposition: form-data; name=\"{campoArquivo}\"; filename=\"{nomeArquivo}\"\r\nContent-Type: {TipoDoAnexo}\r\n\r\n");
            corpo.Write(arquivo, 0, arquivo.Length);
            escrever($"\r\n--{limite}--\r\n");
            var conteudo = new ByteArrayContent(corpo.ToArray());
            conteudo.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + limite);
            Enviar(new HttpRequestMessage(HttpMethod.Post, url + pagina) { Content = conteudo });
        }

        /// <summary>
        /// The content type Anexar gives its file, as the browser names the file's type.
        /// </summary>
        public string TipoDoAnexo { get; set; } = "text/plain";

        /// <summary>
        /// The scripts the page runs when it loads (messages, windows opened), their text unescaped.
        /// </summary>
        public string Scripts => string.Join("\n", Regex.Matches(Html ?? "", @"window\.(?:alert|open)\([^;]*\);").Cast<Match>().Select(x => Regex.Unescape(x.Value)));

        private void Enviar(HttpRequestMessage mensagem)
        {
            using (var resposta = cliente.SendAsync(mensagem).Result)
            {
                Status = resposta.StatusCode;
                Location = resposta.Headers.Location?.OriginalString;
                Html = resposta.Content.ReadAsStringAsync().Result;
            }
        }
    }
}
