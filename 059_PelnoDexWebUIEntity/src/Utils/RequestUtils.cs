/*
 * Extension that returns the HttpContextWrapper stored under the "MS_HttpContext" property of a
 * request message, or null when that key is absent.
 */
using System.Net.Http;
using System.Web;

namespace PelnoDex.Web.UI.Entity.Utils
{
    public static class RequestUtils
    {
        public const string MS_HTTP_CONTEXT = "MS_HttpContext";

        public static HttpContextWrapper GetContextWrapper(this HttpRequestMessage requestMessage)
        {
            if (!requestMessage.Properties.ContainsKey(MS_HTTP_CONTEXT))
            {
                return null;
            }

            // A direct cast, so a stored value of another type throws.
            HttpContextWrapper ctx = (HttpContextWrapper)requestMessage.Properties[MS_HTTP_CONTEXT];
            return ctx;
        }
    }
}
