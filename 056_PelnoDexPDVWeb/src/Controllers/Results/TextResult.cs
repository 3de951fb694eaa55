/*
 * Builds an HTTP response from the original request with a fixed status code and an optional UTF-8
 * text body, created only when Web API executes the result.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers.Results
{
    public class TextResult : IHttpActionResult
    {
        private readonly HttpRequestMessage _request;
        private readonly HttpStatusCode _statusCode;
        private readonly string _value;

        public TextResult(HttpRequestMessage request, HttpStatusCode statusCode, string value)
        {
            _request = request;
            _statusCode = statusCode;
            _value = value;
        }

        Task<HttpResponseMessage> IHttpActionResult.ExecuteAsync(CancellationToken cancellationToken)
        {
            var response = _request.CreateResponse(_statusCode);

            // A null or empty value leaves the response with no content, so only the status code
            // is sent.
            if (!string.IsNullOrEmpty(_value))
                response.Content = new StringContent(_value, Encoding.UTF8);

            return Task.FromResult(response);
        }
    }
}
