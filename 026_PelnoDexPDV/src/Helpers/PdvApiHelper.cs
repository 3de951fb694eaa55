/*
 * Wraps REST calls to a PDV service behind static helpers that each build a fresh HttpClient,
 * attach company, operator and basic authentication through PdvRestExtension, send a GET or POST
 * and hand the response to PdvRestExtension.CheckResult. The blocking variants return their result
 * through TaskUtils.Run over the matching async method. The AsModel methods read a
 * ResponseContent<string> envelope whose Data holds JSON, which may be zipped and Base64-encoded,
 * and deserialize it into the caller's type. Private error helpers parse a response body leniently
 * and merge its messages into a new exception of the same kind.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Veltatec.Base.Utils;
using Veltatec.Integrator.Lib.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Helpers
{
    /// <summary>
    /// No state is kept between calls, and each request creates and disposes its own HttpClient.
    /// </summary>
    internal static class PdvApiHelper
    {
        /// <summary>
        /// Returns the tuple directly instead of a Task by running the async version through
        /// TaskUtils.Run.
        /// </summary>
        public static (T, ApplicationType?) GetAsModelWithApplicationType<T>(string urlBase, string resource, int empresaId, TimeSpan timeout)
        {
            return TaskUtils.Run<(T, ApplicationType?)>(() => GetAsModelWithApplicationTypeAsync<T>(urlBase, resource, empresaId, timeout));
        }

        /// <summary>
        /// Decodes in two stages: the envelope is read first, then its Data becomes T.
        /// ApplicationType is mapped from the envelope's raw value to the enum, so both values come
        /// from the same response.
        /// </summary>
        public static async Task<(T, ApplicationType?)> GetAsModelWithApplicationTypeAsync<T>(string urlBase, string resource, int empresaId, TimeSpan timeout)
        {
            var responseContent = await GetAsync<ResponseContent<string>>(urlBase, resource, empresaId, timeout);
            var response = JsonToObjectFromResponseContent<T>(responseContent);
            var applicationType = EnumUtils.GetEnumByValue<ApplicationType>(responseContent.ApplicationType);
            return (response, applicationType);
        }

        /// <summary>
        /// Same as GetAsModelWithApplicationType, but the envelope's application type is discarded.
        /// </summary>
        public static T GetAsModel<T>(string urlBase, string resource, int empresaId, TimeSpan timeout)
        {
            return TaskUtils.Run<T>(() => GetAsModelAsync<T>(urlBase, resource, empresaId, timeout));
        }

        public static async Task<T> GetAsModelAsync<T>(string urlBase, string resource, int empresaId, TimeSpan timeout)
        {
            var responseContent = await GetAsync<ResponseContent<string>>(urlBase, resource, empresaId, timeout);
            return JsonToObjectFromResponseContent<T>(responseContent);
        }

        /// <summary>
        /// Returns whatever CheckResult builds from the response as T. The AsModel methods pass
        /// ResponseContent&lt;string&gt; here to get the envelope.
        /// </summary>
        public static async Task<T> GetAsync<T>(string urlBase, string resource, int empresaId, TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            using (var client = new HttpClient())
            {
                var requestUri = UriUtils.CombineUris(urlBase, resource);
                // TimeSpan.Zero means the client keeps HttpClient's default timeout. HttpClient
                // accepts only positive spans or Timeout.InfiniteTimeSpan, so zero is not
                // assigned.
                if (timeout != TimeSpan.Zero)
                {
                    client.Timeout = timeout;
                }
                // Headers and authentication are set on the client before the request is sent, so
                // the request carries them.
                PdvRestExtension.AddEmpresaParameter(client, empresaId);
                PdvRestExtension.AddOperadorParameter(client);
                PdvRestExtension.SetHttpBasicAuthenticator(client);

                // The response is disposed only after the awaited CheckResult completes, and the
                // client is disposed after that.
                using (var response = await client.GetAsync(requestUri, cancellationToken))
                {
                    return await PdvRestExtension.CheckResult<T>(response);
                }
            }
        }

        /// <summary>
        /// Runs synchronously: obj is serialized as the JSON body, and the envelope in the reply is
        /// decoded into T.
        /// </summary>
        public static T PostAsModel<T>(string urlBase, string resource, object obj, int empresaId, TimeSpan timeout)
        {
            return TaskUtils.Run<T>(() => PostAsModelAsync<T>(urlBase, resource, obj, empresaId, timeout));
        }

        public static async Task<T> PostAsModelAsync<T>(string urlBase, string resource, object obj, int empresaId, TimeSpan timeout)
        {
            var responseContent = await PostAsync<ResponseContent<string>>(urlBase, resource, obj, empresaId, timeout);
            return JsonToObjectFromResponseContent<T>(responseContent);
        }

        /// <summary>
        /// In these Post overloads, omitting obj sends an empty body. Post&lt;T&gt; returns
        /// CheckResult's typed result instead of unwrapping an envelope.
        /// </summary>
        public static void Post(string urlBase, string resource, int empresaId, TimeSpan timetout)
        {
            TaskUtils.Run(() => PostAsync(urlBase, resource, empresaId, timetout));
        }

        public static void Post(string urlBase, string resource, object obj, int empresaId, TimeSpan timetout)
        {
            TaskUtils.Run(() => PostAsync(urlBase, resource, obj, empresaId, timetout));
        }

        public static T Post<T>(string urlBase, string resource, int empresaId, TimeSpan timetout)
        {
            return TaskUtils.Run<T>(() => PostAsync<T>(urlBase, resource, empresaId, timetout));
        }

        public static T Post<T>(string urlBase, string resource, object args, int empresaId, TimeSpan timetout)
        {
            return TaskUtils.Run<T>(() => PostAsync<T>(urlBase, resource, args, empresaId, timetout));
        }

        /// <summary>
        /// Posts an empty string body, for endpoints that act on the resource path alone.
        /// </summary>
        public static async Task PostAsync(string urlBase, string resource, int empresaId, TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            using (var client = new HttpClient())
            {
                var requestUri = UriUtils.CombineUris(urlBase, resource);
                // Unlike GetAsync, the timeout is assigned unconditionally, so callers must pass a
                // positive span or Timeout.InfiniteTimeSpan.
                client.Timeout = timeout;
                PdvRestExtension.AddEmpresaParameter(client, empresaId);
                PdvRestExtension.AddOperadorParameter(client);
                PdvRestExtension.SetHttpBasicAuthenticator(client);

                using (var content = new StringContent(string.Empty))
                using (var response = await client.PostAsync(requestUri, content, cancellationToken))
                {
                    await PdvRestExtension.CheckResult(response);
                }
            }
        }

        public static async Task PostAsync(string urlBase, string resource, object obj, int empresaId, TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            // Serialization runs before the client is created, so a Json.NET failure on obj throws
            // before any request is made.
            var json = ObjectToJson(obj);
            using (var client = new HttpClient())
            {
                var requestUri = UriUtils.CombineUris(urlBase, resource);
                client.Timeout = timeout;
                PdvRestExtension.AddEmpresaParameter(client, empresaId);
                PdvRestExtension.AddOperadorParameter(client);
                PdvRestExtension.SetHttpBasicAuthenticator(client);

                // The JSON is sent as raw UTF-8 bytes, and the Content-Type set below carries no
                // charset parameter.
                var buffer = Encoding.UTF8.GetBytes(json);
                using (var content = new ByteArrayContent(buffer))
                {
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    using (var response = await client.PostAsync(requestUri, content, cancellationToken))
                    {
                        await PdvRestExtension.CheckResult(response);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the same empty-body request as the untyped PostAsync but returns CheckResult's
        /// typed result.
        /// </summary>
        public static async Task<T> PostAsync<T>(string urlBase, string resource, int empresaId, TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            using (var client = new HttpClient())
            {
                var requestUri = UriUtils.CombineUris(urlBase, resource);
                client.Timeout = timeout;
                PdvRestExtension.AddEmpresaParameter(client, empresaId);
                PdvRestExtension.AddOperadorParameter(client);
                PdvRestExtension.SetHttpBasicAuthenticator(client);

                using (var content = new StringContent(string.Empty))
                using (var response = await client.PostAsync(requestUri, content, cancellationToken))
                {
                    return await PdvRestExtension.CheckResult<T>(response);
                }
            }
        }

        /// <summary>
        /// Combines the JSON body of PostAsync with obj and the typed result of PostAsync&lt;T&gt;.
        /// </summary>
        public static async Task<T> PostAsync<T>(string urlBase, string resource, object obj, int empresaId, TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            var json = ObjectToJson(obj);
            using (var client = new HttpClient())
            {
                var requestUri = UriUtils.CombineUris(urlBase, resource);
                client.Timeout = timeout;
                PdvRestExtension.AddEmpresaParameter(client, empresaId);
                PdvRestExtension.AddOperadorParameter(client);
                PdvRestExtension.SetHttpBasicAuthenticator(client);

                var buffer = Encoding.UTF8.GetBytes(json);
                using (var content = new ByteArrayContent(buffer))
                {
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    using (var response = await client.PostAsync(requestUri, content, cancellationToken))
                    {
                        return await PdvRestExtension.CheckResult<T>(response);
                    }
                }
            }
        }

        /// <summary>
        /// When IsCompressed is true, Data is a Base64 string of zipped JSON and is unzipped first.
        /// Otherwise Data is already JSON text; for example, {"Id":5} deserializes straight to T.
        /// </summary>
        private static T JsonToObjectFromResponseContent<T>(ResponseContent<string> responseContent)
        {
            var json = responseContent.IsCompressed
                ? CompressUtils.UnZipFromBase64String(responseContent.Data)
                : responseContent.Data;
            return JsonToObject<T>(json);
        }

        private static T JsonToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        private static string ObjectToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Any parse failure, such as invalid JSON or a shape mismatch, yields default(T) instead
        /// of throwing. For JObject that default is null.
        /// </summary>
        private static T TryJsonToObject<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// When json is null or PdvJsonUtils finds no messages, only the exception messages are
        /// returned. Otherwise the JSON messages are appended after StringUtils.NewLine(1).
        /// </summary>
        private static string ConcatErrors(Exception ex, JObject json)
        {
            var exceptionMessages = ExceptionUtils.GetMessages(ex);
            var jsonMessages = json != null ? PdvJsonUtils.GetMessages(json) : null;
            if (string.IsNullOrEmpty(jsonMessages))
            {
                return exceptionMessages;
            }
            return exceptionMessages + StringUtils.NewLine(1) + jsonMessages;
        }

        /// <summary>
        /// responseContent must be non-null, which GetException ensures by checking its Message
        /// first. Each non-empty part goes on its own line: messages "Erro", Message "Sem estoque"
        /// and MethodName "Vendas" give "Erro", "Sem estoque", "Controlador: Vendas".
        /// </summary>
        private static string ConcatErrors(Exception ex, ResponseContent<string> responseContent)
        {
            var messages = ExceptionUtils.GetMessages(ex);
            if (!string.IsNullOrEmpty(responseContent.Message))
            {
                messages = messages + StringUtils.NewLine(1) + responseContent.Message;
            }
            var methodName = responseContent.MethodName;
            if (!string.IsNullOrEmpty(methodName))
            {
                messages = messages + StringUtils.NewLine(1) + "Controlador: " + methodName;
            }
            return messages;
        }

        /// <summary>
        /// Builds a richer exception from a failed call and its body text, keeping ex as
        /// InnerException so the original stack trace is kept.
        /// </summary>
        private static Exception GetException(Exception ex, string contentString)
        {
            var responseContent = TryJsonToObject<ResponseContent<string>>(contentString);
            // An HttpRequestException is rewrapped as the same type, so catch blocks for that type
            // still match; any other exception becomes a WebException.
            if (ex is HttpRequestException httpException)
            {
                if (!string.IsNullOrEmpty(responseContent?.Message))
                {
                    return new HttpRequestException(ConcatErrors(httpException, responseContent), httpException);
                }
                // Falls back to reading the body as a generic JSON object. If the body does not
                // parse as one, json is null and only the exception messages are used.
                var json = TryJsonToObject<JObject>(contentString);
                return new HttpRequestException(ConcatErrors(ex, json), httpException);
            }

            // As in the branch above, an envelope with a non-empty Message takes priority over
            // generic JSON parsing.
            if (!string.IsNullOrEmpty(responseContent?.Message))
            {
                return new WebException(ConcatErrors(ex, responseContent), ex);
            }
            var jsonContent = TryJsonToObject<JObject>(contentString);
            return new WebException(ConcatErrors(ex, jsonContent), ex);
        }
    }
}
