/*
 * Static HTTP helpers that build each request address from ApiUrlUtils.Resolve of a base plus a
 * resource, create and dispose a new HttpClient per call, and exchange JSON or XML through
 * SerializationUtils. The HEAD and GET helpers report failure as false and swallow every
 * exception, including timeouts and cancellation. Both POST helpers rethrow any failure as a
 * WebException carrying the nested messages. The GET helpers share GetStringAsync, which also
 * turns an empty body or an empty JSON array into a null result.
 */
using Veltatec.Base.Utils;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Veltatec.Api.Shared.Utils
{
    public static class HttpClientUtils
    {
        public static async Task<bool> HeadAsync(string urlBase, string resource, CancellationToken cancellationToken = default)
        {
            using (var client = new HttpClient())
            {
                // The two-second limit keeps the probe short; a timeout raises an exception that
                // the catch below turns into false.
                client.Timeout = TimeSpan.FromSeconds(2);

                var requestUri = UriUtils.CombineUris(ApiUrlUtils.Resolve(urlBase), resource);
                try
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Head, requestUri))
                    using (var response = await client.SendAsync(request, cancellationToken))
                    {
                        return response.IsSuccessStatusCode;
                    }
                }
                catch
                {
                    // Network errors, timeouts and cancellation all end here, so callers cannot
                    // tell them apart from a non-success status.
                    return false;
                }
            }
        }

        /// <summary>
        /// Posts obj serialized as JSON and returns nothing; when no timeout is given, the
        /// HttpClient default of 100 seconds applies.
        /// </summary>
        public static async Task PostJsonAsync(string urlBase, string resource, object obj, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            var json = SerializationUtils.ObjectToJson(obj);
            // When a debugger is attached, the request body is written to its output, tagged with
            // the current method name.
            if (System.Diagnostics.Debugger.IsAttached)
                System.Diagnostics.Debugger.Log(1, MethodBase.GetCurrentMethod().Name, json);
            using (var client = new HttpClient())
            {
                if (timeout != null)
                    client.Timeout = timeout.Value;

                var requestUri = UriUtils.CombineUris(ApiUrlUtils.Resolve(urlBase), resource);


                // The body is sent as UTF-8 bytes under a bare application/json content type, with
                // no charset parameter.
                var buffer = Encoding.UTF8.GetBytes(json);
                using (var byteArrayContent = new ByteArrayContent(buffer))
                {
                    byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    try
                    {
                        using (var response = await client.PostAsync(requestUri, byteArrayContent, cancellationToken))
                        {
                            // A non-success status throws here, so it reaches the same catch as
                            // transport failures and cancellation.
                            response.EnsureSuccessStatusCode();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The message starts with a fixed prefix and one line break, followed by
                        // the text from GetMessages; the original exception is kept as
                        // InnerException.
                        var messages = new StringBuilder($"Veltatec API:{NewLine(1)}");
                        messages.AppendLine(ex.GetMessages());

                        throw new System.Net.WebException(messages.ToString(), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the same request as the non-generic overload, but reads the response body and
        /// deserializes it into T.
        /// </summary>
        public static async Task<T> PostJsonAsync<T>(string urlBase, string resource, object obj, TimeSpan? timeout = null, CancellationToken cancellationToken = default) where T : class
        {
            var contentString = string.Empty;
            var json = SerializationUtils.ObjectToJson(obj);
            if (System.Diagnostics.Debugger.IsAttached)
                System.Diagnostics.Debugger.Log(1, MethodBase.GetCurrentMethod().Name, json);
            using (var client = new HttpClient())
            {
                if (timeout != null)
                    client.Timeout = timeout.Value;

                var requestUri = UriUtils.CombineUris(ApiUrlUtils.Resolve(urlBase), resource);


                var buffer = Encoding.UTF8.GetBytes(json);
                using (var byteArrayContent = new ByteArrayContent(buffer))
                {
                    byteArrayContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                    try
                    {
                        using (var response = await client.PostAsync(requestUri, byteArrayContent, cancellationToken))
                        {
                            response.EnsureSuccessStatusCode();

                            using (var content = response.Content)
                            {
                                contentString = await content.ReadAsStringAsync().ConfigureAwait(false);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        var messages = new StringBuilder($"Veltatec API:{NewLine(1)}");
                        messages.AppendLine(ex.GetMessages());

                        throw new System.Net.WebException(messages.ToString(), ex);
                    }
                }
            }

            // Deserialization runs outside the try, so malformed JSON surfaces as the Newtonsoft
            // exception rather than a WebException, and an empty body yields null.
            return SerializationUtils.JsonToObject<T>(contentString);
        }

        /// <summary>
        /// This overload fixes the timeout at five seconds.
        /// </summary>
        public static Task<(bool, T)> GetJsonAsync<T>(string urlBase, string resource, CancellationToken cancellationToken = default) where T : class => GetJsonAsync<T>(urlBase, resource, TimeSpan.FromSeconds(5), cancellationToken);

        public static async Task<(bool, T)> GetJsonAsync<T>(string urlBase, string resource, TimeSpan timeout, CancellationToken cancellationToken = default) where T : class
        {
            // An empty body or the text [] arrives here as a null string with isSuccessful true,
            // so the result is (true, null).
            var (isSuccessful, contentString) = await GetStringAsync(urlBase, resource, timeout, cancellationToken);
            if (!isSuccessful)
                return (isSuccessful, default);

            return (isSuccessful, SerializationUtils.JsonToObject<T>(contentString));
        }

        public static Task<(bool, T)> GetXmlAsync<T>(string urlBase, string resource, CancellationToken cancellationToken = default) where T : class => GetXmlAsync<T>(urlBase, resource, TimeSpan.FromSeconds(5), cancellationToken);

        public static async Task<(bool, T)> GetXmlAsync<T>(string urlBase, string resource, TimeSpan timeout, CancellationToken cancellationToken = default) where T : class
        {
            var (isSuccessful, contentString) = await GetStringAsync(urlBase, resource, timeout, cancellationToken);
            if (!isSuccessful)
                return (isSuccessful, default);

            // XmlToObject also returns null for a null string, so an empty body gives (true,
            // null), as in the JSON path.
            return (isSuccessful, SerializationUtils.XmlToObject<T>(contentString));
        }

        /// <summary>
        /// Returns (false, null) on any failure, (true, null) for an empty body or exactly [], and
        /// (true, body) otherwise.
        /// </summary>
        private static async Task<(bool, string)> GetStringAsync(string urlBase, string resource, TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            string contentString = string.Empty;
            bool isSuccessful;
            using (var client = new HttpClient())
            {
                client.Timeout = timeout;

                var requestUri = UriUtils.CombineUris(ApiUrlUtils.Resolve(urlBase), resource);

                try
                {
                    using (var response = await client.GetAsync(requestUri, cancellationToken))
                    {
                        // The body is read only for a success status; an error status leaves
                        // contentString empty and skips the read.
                        isSuccessful = response.IsSuccessStatusCode;
                        if (isSuccessful)
                        {
                            using (var content = response.Content)
                            {
                                contentString = await content.ReadAsStringAsync().ConfigureAwait(false);
                            }
                        }
                    }
                }
                catch
                {
                    isSuccessful = false;
                }
            }
            // Here default is false for the bool, which matches isSuccessful.
            if (isSuccessful == false)
                return (default, null);

            // The comparison is exact, so "[ ]" with whitespace, or any other empty JSON value, is
            // passed through as text.
            if (contentString.Length == 0 || contentString == "[]")
                return (isSuccessful, null);
            return (isSuccessful, contentString);
        }

        private static string NewLine(int total = 1) => StringUtils.NewLine(total);
    }
}
