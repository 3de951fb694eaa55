using Veltatec.Base.Utils;
using Newtonsoft.Json;
using PelnoDex.PDV.Model.Results;
using System;
using System.Net;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers.Results
{
    /// <summary>
    /// Classe de extensão do resultado de texto para retorno nos controllers seja em formato de texto, json ou sucess
    /// </summary>
    public static class TextResultExtensions
    {
        /// <summary>
        /// Retorno em texto
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="statusCode"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static IHttpActionResult Text(this ApiController controller, HttpStatusCode statusCode, string value)
        {
            // Writes the value as the raw body with the given status code; it is not wrapped in a
            // success or error envelope.
            return new TextResult(controller.Request, statusCode, value);
        }

        /// <summary>
        /// Retorno em texto vazio
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        public static IHttpActionResult Text(this ApiController controller, HttpStatusCode statusCode)
        {
            // Sends only the status code, with an empty body.
            return new TextResult(controller.Request, statusCode, string.Empty);
        }

        /// <summary>
        /// Retorno em formato de dados que podem ser acessados em formato Objeto e JSON no Result
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="controller"></param>
        /// <param name="entity">objeto para ser serializado</param>
        /// <param name="applicationType">Tipo da aplicação que esta chamando esse método</param>
        /// <returns></returns>
        public static IHttpActionResult Ok<T>(this ApiController controller, T entity, int applicationType)
        {
            bool isContentCompressed;
            // The entity is serialized first so that its JSON length decides whether it gets
            // compressed.
            var json = JsonConvert.SerializeObject(entity);

            string content;

            // Payloads over 512 characters are zipped and Base64-encoded. Smaller ones go as plain
            // JSON because compressing them gains little. For example, a 2,000-character product
            // list is zipped, while a 300-character one is sent as is.
            if (json.Length > 512)
            {
                content = CompressUtils.ZipToBase64String(json);
                // The flag tells the client to Base64-decode and unzip the content before parsing
                // it. If this flag and the content format disagree, the terminal cannot read the
                // data.
                isContentCompressed = true;
            }
            else
            {
                content = json;
                isContentCompressed = false;
            }

            // The content, already JSON or zipped text, is wrapped as a string inside the success
            // envelope. The client therefore parses twice: first the envelope, then the content.
            var result = JsonConvert.SerializeObject(ResponseSucess<string>.Ok(content, applicationType, isContentCompressed));

            return new TextResult(controller.Request, HttpStatusCode.OK, result);
        }

        /// <summary>
        /// Retorno Ok em formato de string
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="value"></param>
        /// <param name="applicationType">Tipo da aplicação que esta chamando esse método</param>
        /// <returns></returns>
        public static IHttpActionResult Ok(this ApiController controller, string value, int applicationType)
        {
            // The string goes into the envelope as is and is never compressed, whatever its
            // length. The false flag must stay in step with that.
            var result = JsonConvert.SerializeObject(ResponseSucess<string>.Ok(value, applicationType, false));

            return new TextResult(controller.Request, HttpStatusCode.OK, result);
        }

        /// <summary>
        /// Retorno em formato de NotFound
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="value"></param>
        /// <param name="applicationType">Tipo da aplicação que esta chamando esse método</param>
        /// <returns></returns>
        public static IHttpActionResult NotFound(this ApiController controller, string value, int applicationType)
        {
            // The request path goes into the error body so the client can tell which endpoint
            // failed. Every error helper below follows this same pattern.
            var localPath = controller.ControllerContext.Request.RequestUri.LocalPath;

            var result = JsonConvert.SerializeObject(ResponseError.FromMessage(value, localPath, applicationType));

            return new TextResult(controller.Request, HttpStatusCode.NotFound, result);
        }

        /// <summary>
        /// Retorno em formato de Unauthorized
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="value"></param>
        /// <param name="applicationType">Tipo da aplicação que esta chamando esse método</param>
        /// <returns></returns>
        public static IHttpActionResult Unauthorized(this ApiController controller, string value, int applicationType)
        {
            var localPath = controller.ControllerContext.Request.RequestUri.LocalPath;

            var result = JsonConvert.SerializeObject(ResponseError.FromMessage(value, localPath, applicationType));

            return new TextResult(controller.Request, HttpStatusCode.Unauthorized, result);
        }

        /// <summary>
        /// Retorno em formato de BadRequest
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="value"></param>
        /// <param name="applicationType">Tipo da aplicação que esta chamando esse método</param>
        /// <returns></returns>
        public static IHttpActionResult BadRequest(this ApiController controller, string value, int applicationType)
        {
            var localPath = controller.ControllerContext.Request.RequestUri.LocalPath;

            var result = JsonConvert.SerializeObject(ResponseError.FromMessage(value, localPath, applicationType));

            return new TextResult(controller.Request, HttpStatusCode.BadRequest, result);
        }

        /// <summary>
        /// Retorno em formato de Exception
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="ex"></param>
        /// <param name="applicationType">Tipo da aplicação que esta chamando esse método</param>
        /// <returns></returns>
        public static IHttpActionResult InternalServerError(this ApiController controller, Exception ex, int applicationType)
        {
            var localPath = controller.ControllerContext.Request.RequestUri.LocalPath;

            // This is built from the exception itself rather than from a message, so the error
            // body carries the exception's details.
            var result = JsonConvert.SerializeObject(ResponseError.FromException(ex, localPath, applicationType));

            return new TextResult(controller.Request, HttpStatusCode.InternalServerError, result);
        }

        /// <summary>
        /// Retorno em formato de InternalServerError
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="value"></param>
        /// <param name="applicationType">Tipo da aplicação que esta chamando esse método</param>
        /// <returns></returns>
        public static IHttpActionResult InternalServerError(this ApiController controller, string value, int applicationType)
        {
            var localPath = controller.ControllerContext.Request.RequestUri.LocalPath;

            var result = JsonConvert.SerializeObject(ResponseError.FromMessage(value, localPath, applicationType));

            return new TextResult(controller.Request, HttpStatusCode.InternalServerError, result);
        }

        /// <summary>
        /// Retorno em formato de ServiceUnavailable
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="value"></param>
        /// <param name="applicationType">Tipo da aplicação que esta chamando esse método</param>
        /// <returns></returns>
        public static IHttpActionResult ServiceUnavailable(this ApiController controller, string value, int applicationType)
        {
            var localPath = controller.ControllerContext.Request.RequestUri.LocalPath;

            var result = JsonConvert.SerializeObject(ResponseError.FromMessage(value, localPath, applicationType));

            return new TextResult(controller.Request, HttpStatusCode.ServiceUnavailable, result);
        }
    }
}
