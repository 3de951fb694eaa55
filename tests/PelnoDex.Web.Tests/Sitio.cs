/*
 * Wraps one HttpClient whose cookie container carries the session cookie from Entrar to later
 * calls, so a logged-in Sitio serves all of a test's requests. Get, Post and PostForm all go
 * through Enviar, which waits for the response and stores its status and text in Status and Texto.
 * Each call overwrites both, so a caller reads them right after its call.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// A client of the started site for what is not a page: the login (its session cookie kept), then
    /// gets and posts of JSON, SOAP or forms to the site's services, controllers and pages.
    /// </summary>
    public class Sitio
    {
        private readonly string url;
        private readonly HttpClient cliente;

        public Sitio(string url)
        {
            this.url = url;
            // Redirects are not followed, so Entrar sees the login's Found status itself.
            cliente = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { Timeout = TimeSpan.FromMinutes(3) };
        }

        public HttpStatusCode Status { get; private set; }

        public string Texto { get; private set; }

        /// <summary>
        /// Logs in as the login page does (its hidden fields posted back with the user's login and password).
        /// </summary>
        public Sitio Entrar()
        {
            const string login = "/Sistema/FrmLogin.aspx";
            Get(login);
            // The first answer can be a page that only reloads itself; a second get returns the
            // form.
            if (Texto.Contains("location.reload"))
                Get(login);
            var campos = new Dictionary<string, string>();
            // Matches hidden inputs whose attributes come in exactly this order. Values are
            // HTML-decoded because FormUrlEncodedContent encodes them again.
            foreach (Match campo in Regex.Matches(Texto, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                campos[campo.Groups[1].Value] = WebUtility.HtmlDecode(campo.Groups[2].Value);
            campos["txtLogin"] = SiteFixture.LOGIN;
            campos["txtSenha"] = SiteFixture.SENHA;
            // These two fields make the post read as a click on the login button.
            campos["__EVENTTARGET"] = "btnEntrar";
            campos["__EVENTARGUMENT"] = "Click";
            Enviar(new HttpRequestMessage(HttpMethod.Post, url + login) { Content = new FormUrlEncodedContent(campos) });
            // A successful login redirects; any other status means the form came back or the
            // request failed.
            if (Status != HttpStatusCode.Found)
                throw new InvalidOperationException("login: " + Status);
            return this;
        }

        public string Get(string caminho)
        {
            return Enviar(new HttpRequestMessage(HttpMethod.Get, url + caminho));
        }

        public string Post(string caminho, string tipo, string corpo, string soapAction = null)
        {
            var mensagem = new HttpRequestMessage(HttpMethod.Post, url + caminho) { Content = new StringContent(corpo, Encoding.UTF8, tipo) };
            if (soapAction != null)
                mensagem.Headers.Add("SOAPAction", soapAction);
            return Enviar(mensagem);
        }

        public string PostForm(string caminho, IDictionary<string, string> campos)
        {
            return Enviar(new HttpRequestMessage(HttpMethod.Post, url + caminho) { Content = new FormUrlEncodedContent(campos) });
        }

        private string Enviar(HttpRequestMessage mensagem)
        {
            // Blocks on the task, so requests run one after another.
            using (var resposta = cliente.SendAsync(mensagem).Result)
            {
                Status = resposta.StatusCode;
                Texto = resposta.Content.ReadAsStringAsync().Result;
                return Texto;
            }
        }
    }
}
