/*
 * Holds the single constant base address for the hub API.
 */
using Veltatec.Base.Utils;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Veltatec.Api.HubDev.Client.Utils
{
    internal static class HttpClientUtils
    {
        public static async Task<T> GetXmlAsync<T>(string urlBase, string resource, CancellationToken cancellationToken = default) where T : class
        {
            string contentString = string.Empty;

            using (HttpClient client = new HttpClient())
            {
                // Only the GET path sets this 5-second limit; the POST client keeps HttpClient's
                // default timeout.
                client.Timeout = TimeSpan.FromSeconds(5);
                string requestUri = UriUtils.CombineUris(urlBase, resource);

                try
                {
                    using (HttpResponseMessage response = await client.GetAsync(requestUri, cancellationToken))
                    {
                        // A non-success status throws here and is wrapped by the catch below, so
                        // callers only ever see a WebException for HTTP failures.
                        response.EnsureSuccessStatusCode();
                        using (HttpContent content = response.Content)
                        {
                            contentString = await content.ReadAsStringAsync().ConfigureAwait(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Cancellation and timeouts land here as well and are also reported as
                    // WebException, with the original exception kept as the inner one.
                    StringBuilder messages = new StringBuilder("Veltatec API:" + StringUtils.NewLine(1));
                    messages.AppendLine(ExceptionUtils.GetMessages(ex));
                    throw new WebException(messages.ToString(), ex);
                }
            }

            // Runs outside the try, so malformed XML surfaces as the serializer's own exception.
            return SerializationUtils.XmlToObject<T>(contentString);
        }

        public static async Task<T> PostJsonAsync<T>(string urlBase, string resource, object obj, CancellationToken cancellationToken = default) where T : class
        {
            string contentString = string.Empty;

            // Serialized before the client exists, so JSON conversion errors propagate unwrapped.
            string json = SerializationUtils.ObjectToJson(obj);

            using (HttpClient client = new HttpClient())
            {
                string requestUri = UriUtils.CombineUris(urlBase, resource);

                byte[] buffer = Encoding.UTF8.GetBytes(json);
                using (ByteArrayContent byteArrayContent = new ByteArrayContent(buffer))
                {
                    // ByteArrayContent has no content type of its own, so this sets exactly
                    // application/json with no charset parameter.
                    byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    try
                    {
                        using (HttpResponseMessage response = await client.PostAsync(requestUri, byteArrayContent, cancellationToken))
                        {
                            response.EnsureSuccessStatusCode();
                            using (HttpContent content = response.Content)
                            {
                                contentString = await content.ReadAsStringAsync().ConfigureAwait(false);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        StringBuilder messages = new StringBuilder("Veltatec API:" + StringUtils.NewLine(1));
                        messages.AppendLine(ExceptionUtils.GetMessages(ex));
                        throw new WebException(messages.ToString(), ex);
                    }
                }
            }

            // An empty reply body yields null here rather than an exception.
            return SerializationUtils.JsonToObject<T>(contentString);
        }
    }
}
