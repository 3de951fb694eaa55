/*
 * HttpClient helpers that add the company, operator and Basic authentication headers, and that
 * check responses. On a non-success status the check throws with a message taken from the response
 * body. GetErrorMessages tries three JSON shapes in turn: a structured error, a response envelope,
 * then a generic object. It returns an empty string when none of them yields text. Both
 * CheckResult overloads throw InvalidOperationException for 401, 404 and 503, and a plain
 * Exception for any other failure.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Exceptions;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Extensions
{
    public static class PdvRestExtension
    {
        public static void AddEmpresaParameter(this HttpClient client, int empresaId)
        {
            // DefaultRequestHeaders.Add adds a value rather than replacing one. Calling this twice
            // on the same client sends two Empresa values.
            client.DefaultRequestHeaders.Add("Empresa", Convert.ToString(empresaId));
        }

        public static void AddOperadorParameter(this HttpClient client)
        {
            // When the operator is not valid, no Operador header is added and requests go out
            // without it.
            if (AppConfig.Ambiente.IsOperadorValido)
            {
                client.DefaultRequestHeaders.Add("Operador", Convert.ToString(AppConfig.Ambiente.OperadorId));
            }
        }

        public static void SetHttpBasicAuthenticator(this HttpClient client)
        {
            // Uses a fixed user name and an encrypted support password as the Basic credentials.
            // The header stays on the client for every later request.
            client.DefaultRequestHeaders.Authorization = GetBasicAuth("veltatec", EncryptUtils.Encrypt(SenhaSuporteUtils.GetVeltatecPassword()));
        }

        /// <summary>
        /// Retorna o objeto de autenticação 
        /// </summary>
        /// <param name="usuario">Usuário</param>
        /// <param name="senha">Senha</param>
        /// <returns>Objecto Autenticação Http</returns>
        private static AuthenticationHeaderValue GetBasicAuth(string usuario, string senha)
        {
            // User and password are joined with a colon, UTF-8 encoded and Base64 encoded. For
            // example, "a" and "b" become "a:b", then "YTpi", giving the header "Basic YTpi".
            byte[] byteArray = Encoding.UTF8.GetBytes($"{usuario}:{senha}");
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
        }

        private static T JsonToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Any deserialization failure, such as malformed or mismatched JSON, returns default(T),
        /// which is null for these reference types. This lets GetErrorMessages fall through to the
        /// next shape.
        /// </summary>
        private static T TryJsonToObject<T>(string json)
        {
            try
            {
                return JsonToObject<T>(json);
            }
            catch
            {
                return default(T);
            }
        }

        private static string GetErrorMessages(string contentString)
        {
            HttpResponseError responseError = TryJsonToObject<HttpResponseError>(contentString);
            // The null-conditional checks also cover a failed parse. Only one of ExceptionMessage
            // or MessageDetail needs to be present.
            if (responseError?.ExceptionMessage != null || responseError?.MessageDetail != null)
            {
                return responseError.ToString();
            }

            ResponseContent<string> responseContent = TryJsonToObject<ResponseContent<string>>(contentString);
            if (responseContent?.Message != null)
            {
                // When MethodName is present, the controller name is appended on a new line after
                // the message.
                return string.IsNullOrEmpty(responseContent.MethodName)
                    ? responseContent.Message
                    : $"{responseContent.Message}{StringUtils.NewLine(1)}Controlador: {responseContent.MethodName}";

            }

            {
                // Last resort: parse the body as a generic JSON object and let PdvJsonUtils
                // extract messages. A body that is not a JSON object gives null here, and the
                // method ends with an empty string.
                JObject error = TryJsonToObject<JObject>(contentString);
                string adaptedMessage = error != null ? PdvJsonUtils.GetMessages(error) : null;
                if (!string.IsNullOrEmpty(adaptedMessage))
                {
                    return adaptedMessage;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// The body is always read before the status check, and the content is disposed afterwards.
        /// On success the body is deserialized with JsonToObject, not the tolerant variant, so
        /// invalid JSON in a successful response throws. On failure the exception message may be
        /// empty when no error shape matches.
        /// </summary>
        public static async Task<T> CheckResult<T>(this HttpResponseMessage response)
        {
            string contentString;
            using (HttpContent content = response.Content)
            {
                contentString = await content.ReadAsStringAsync().ConfigureAwait(false);
            }

            if (response.IsSuccessStatusCode)
            {
                return JsonToObject<T>(contentString);
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.NotFound:
                case HttpStatusCode.ServiceUnavailable:
                    throw new InvalidOperationException(GetErrorMessages(contentString));
                default:
                    throw new Exception(GetErrorMessages(contentString));
            }
        }

        /// <summary>
        /// On success this returns without reading the body. For 401, 404 and 503 the message is
        /// built only from the status description and the request URI. Other failures read the body
        /// and append the extracted messages after two line breaks.
        /// </summary>
        public static async Task CheckResult(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            string statusCodeDescription = response.StatusCode.Description();
            Uri requestUri = response.RequestMessage.RequestUri;
            string contentString;
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.NotFound:
                case HttpStatusCode.ServiceUnavailable:
                    throw new InvalidOperationException($"{statusCodeDescription}: {requestUri}.");
                default:
                    using (HttpContent content = response.Content)
                    {
                        contentString = await content.ReadAsStringAsync().ConfigureAwait(false);
                    }

                    throw new Exception($"{statusCodeDescription}: {requestUri}.{StringUtils.NewLine(2)}{GetErrorMessages(contentString)}.");
            }
        }
    }
}
