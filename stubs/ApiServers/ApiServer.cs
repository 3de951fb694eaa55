// Stand-in for the vendor's REST servers: an HttpListener on localhost that routes every
// "<base path>/api/<resource>" request to the service that owns the resource.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServers
{
    public class Reply
    {
        public int Code = 200;
        public string ContentType = "application/json";
        public string Body = "";

        public static Reply Json(object obj) => new Reply { Body = JsonConvert.SerializeObject(obj) };
        public static Reply Xml(string xml) => new Reply { ContentType = "application/xml", Body = xml };
        public static Reply Status(int code, string text) => new Reply { Code = code, ContentType = "text/plain", Body = text };
    }

    public class ApiServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Func<string, string, Reply>> _routes = new Dictionary<string, Func<string, string, Reply>>();

        public MainApi MainApi { get; } = new MainApi();
        public PixApi Pix { get; } = new PixApi();
        public OrderHubApi OrderHub { get; } = new OrderHubApi();
        public HubDevApi HubDev { get; }
        public BoletoApi Boleto { get; } = new BoletoApi();
        public LiberacaoApi Liberacao { get; } = new LiberacaoApi();
        public EpharmaApi Epharma { get; } = new EpharmaApi();
        public TabelasFiscaisApi TabelasFiscais { get; } = new TabelasFiscaisApi();

        public ApiServer(int port, string dataFile = null)
        {
            HubDev = new HubDevApi(dataFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "consultas.xml"));
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            // Resource names are matched with their case: the Pix "createclient" and the boleto
            // "createClient" are different resources.
            MainApi.Register(_routes);
            Pix.Register(_routes);
            OrderHub.Register(_routes);
            HubDev.Register(_routes);
            Boleto.Register(_routes);
            Liberacao.Register(_routes);
            Epharma.Register(_routes);
            TabelasFiscais.Register(_routes);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await _listener.GetContextAsync(); }
                    catch { return; }
                    _ = Task.Run(() => Handle(ctx));
                }
            });
        }

        private void Handle(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                var path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
                var i = path.IndexOf("/api/", StringComparison.Ordinal);
                var resource = i < 0 ? "" : path.Substring(i + 5);
                var slash = resource.IndexOf('/');
                var name = slash < 0 ? resource : resource.Substring(0, slash);
                var arg = slash < 0 ? "" : resource.Substring(slash + 1);
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();

                if (ctx.Request.HttpMethod == "HEAD" && name == "status")
                    reply = Reply.Status(200, "");
                else if (_routes.TryGetValue(ctx.Request.HttpMethod + " " + name, out var route))
                    reply = route(arg, body);
                else
                    reply = Reply.Status(404, "Recurso não encontrado.");
            }
            catch (Exception ex)
            {
                reply = Reply.Status(400, ex.Message);
            }

            var bytes = Encoding.UTF8.GetBytes(reply.Body ?? "");
            ctx.Response.StatusCode = reply.Code;
            ctx.Response.ContentType = reply.ContentType + "; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            if (ctx.Request.HttpMethod != "HEAD")
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        /// <summary>
        /// Reads a JSON request body; a body that is a JSON string holding JSON is read as the inner JSON.
        /// </summary>
        public static JObject ReadJson(string body)
        {
            var token = JToken.Parse(body);
            if (token.Type == JTokenType.String)
                token = JToken.Parse((string)token);
            return (JObject)token;
        }

        public static string NewId() => Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }
    }
}
