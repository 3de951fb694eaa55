// Stand-in for the CalreLia tax-rule service: an HTTP server on localhost holding a catalogue of rule
// groups, each with its products (service id, EAN, description). "saneamento" returns, for the products
// sent (by EAN in codigo, or by service id in codCalreLia when tipoCodigo is 2), the groups they belong to with the rules of the
// states asked; "enviarecebedados/{cnpj}" with DESCRPRODUTOS searches the products by description.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CalreLia
{
    public class CalreLiaServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>The catalogue: groups as the service returns them, each with "produtos": [{id, ean, descricao}].</summary>
        public JArray Grupos { get; } = new JArray();

        public string Url { get; }

        public CalreLiaServer(int porta)
        {
            Url = $"http://localhost:{porta}/calrelia/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Atender) { IsBackground = true }.Start();
        }

        private void Atender()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }

                string resposta;
                try
                {
                    string corpo;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        corpo = reader.ReadToEnd();
                    var servico = context.Request.Url.AbsolutePath.Substring(new Uri(Url).AbsolutePath.Length).Trim('/').Split('/');
                    lock (Grupos)
                        resposta = servico[0] == "saneamento" ? Saneamento(JObject.Parse(corpo))
                            : servico[0] == "enviarecebedados" && servico.Length == 2 ? EnviaRecebeDados(servico[1], JObject.Parse(corpo))
                            : null;
                    context.Response.StatusCode = resposta == null ? 404 : 200;
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 400;
                    resposta = new JObject { ["mensagem"] = ex.Message }.ToString();
                }

                var bytes = Encoding.UTF8.GetBytes(resposta ?? string.Empty);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private IEnumerable<JObject> Produtos(JObject grupo) => (grupo["produtos"] as JArray ?? new JArray()).OfType<JObject>();

        private string Saneamento(JObject env)
        {
            var ufs = (env["uf"] as JArray ?? new JArray()).Select(x => (string)x).ToList();
            var enviados = (env["produto"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            var grupos = new JArray();
            var encontrados = 0;

            foreach (var grupo in Grupos.OfType<JObject>())
            {
                // Each product sent is matched by its code: the service id (codCalreLia) for type 2, the EAN (codigo) otherwise
                var achados = enviados.Select(p => Produtos(grupo).FirstOrDefault(c => (int?)p["tipoCodigo"] == 2
                        ? (string)c["id"] == (string)p["codCalreLia"] : (string)c["ean"] == (string)p["codigo"]))
                    .Where(x => x != null).ToList();
                if (achados.Count == 0)
                    continue;

                var retorno = (JObject)grupo.DeepClone();
                retorno.Remove("produtos");
                retorno["regra"] = new JArray((grupo["regra"] as JArray ?? new JArray()).Where(r => ufs.Count == 0 || ufs.Contains((string)r["uf"])));
                retorno["produto"] = new JArray(achados.Select(x => (string)x["ean"]));
                retorno["codCalreLia"] = new JArray(achados.Select(x => (string)x["id"]));
                grupos.Add(retorno);
                encontrados += achados.Count;
            }

            var cabecalho = (JObject)env["cabecalho"] ?? new JObject();
            return new JObject
            {
                ["cabecalho"] = new JObject
                {
                    ["cnpj"] = cabecalho["cnpj"],
                    ["crt"] = cabecalho["crt"],
                    ["amb"] = cabecalho["amb"],
                    ["dthr"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                    ["prodEnv"] = enviados.Count,
                    ["prodRet"] = encontrados,
                    ["transacao"] = Guid.NewGuid().ToString("N"),
                    ["mensagem"] = encontrados == 0 ? "Nenhum produto encontrado." : "OK"
                },
                ["grupo"] = grupos
            }.ToString();
        }

        private string EnviaRecebeDados(string cnpj, JObject dados)
        {
            if ((string)dados["nomeServico"] != "DESCRPRODUTOS")
                return null;

            var texto = ((string)dados["Dados"] ?? string.Empty).Trim();
            var produtos = Grupos.OfType<JObject>().SelectMany(Produtos)
                .Where(p => texto.Length > 0 && ((string)p["descricao"] ?? string.Empty).IndexOf(texto, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(p => new JObject { ["id"] = p["id"], ["codigo"] = p["id"], ["descricao"] = p["descricao"], ["ean"] = p["ean"] })
                .ToList();

            return new JObject
            {
                ["cabecalho"] = new JObject { ["CNPJ"] = cnpj, ["produtosRetornados"] = produtos.Count },
                ["produto"] = new JArray(produtos)
            }.ToString();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
