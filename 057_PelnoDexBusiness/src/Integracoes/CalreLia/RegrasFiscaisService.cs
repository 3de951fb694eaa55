using Newtonsoft.Json;
using System.Configuration;
using System.Net;
using System.Text;
using Veltatec.CalreLia.Model.Models;

namespace PelnoDex.Business.Integracoes.CalreLia
{
    /// <summary>
    /// Cliente do serviço de regras fiscais CalreLia: envia o pedido de saneamento e lê o retorno (JSON).
    /// O endereço vem da configuração "CalreLiaUrl".
    /// </summary>
    public class RegrasFiscaisService
    {
        public const string URL_PADRAO = "http://localhost:8095/calrelia/";

        public static string Url => ConfigurationManager.AppSettings["CalreLiaUrl"] ?? URL_PADRAO;

        public SaneamentoRet RequestRegrasFiscais(SaneamentoEnv saneamentoEnv)
        {
            return Post<SaneamentoRet>("saneamento", saneamentoEnv);
        }

        internal static T Post<T>(string servico, object dados)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                string resposta = client.UploadString(Url.TrimEnd('/') + "/" + servico, JsonConvert.SerializeObject(dados));
                return JsonConvert.DeserializeObject<T>(resposta);
            }
        }
    }
}
