/*
 * Answers every request with status 503 (Service Unavailable) and an empty text/plain body.
 * Because IsReusable is false, each request gets a new handler instance.
 */
using PelnoDex.PDV.Web.IntegratorBusiness;
using System.Web;

namespace PelnoDex.PDV.Web.Services
{
    public class StatusServidor : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.StatusCode = (int)System.Net.HttpStatusCode.ServiceUnavailable;
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
