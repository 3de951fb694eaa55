/*
 * Answers a request for an operator's pending load. The request must pass authentication and the
 * database configuration check, in that order, and each failure returns its own status and
 * message. The company and operator ids are read from request headers and passed to the operator
 * repository. Any exception becomes a 500 response that carries the exception message.
 */
using System;
using System.Web;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.Utils;

namespace PelnoDex.PDV.Web.Services
{
	public class ChecaCargaOperador : HttpHandler
	{
		public override void ProcessRequest(HttpContext context)
		{
			try
			{
				context.Response.ContentType = "text/plain";

				if (!AuthorizationUtils.IsAuthenticated(context))
				{
					ResponseResult(context, System.Net.HttpStatusCode.Unauthorized, FalhaNaAutenticacao);

					return;
				}

				if (!Helpers.DatabaseHelper.HasConfiguration())
				{
					ResponseResult(context, System.Net.HttpStatusCode.ServiceUnavailable, SistemaGestorNaoConfigurado);

					return;
				}

                // A missing header becomes 0 through Convert. A non-numeric value throws and ends
                // in the catch as a 500.
                var empresaId = Convert.ToInt32(context.Request.Headers["Empresa"]);
                var operadorId = Convert.ToDouble(context.Request.Headers["Operador"]);

                var response = ResponseModel<string>.ToJsonCompressedBase64StringOK( GetOperadorRepository( empresaId ).ChecarCarga( operadorId ) );

                if ( !response.IsSuccessful )
                {
                    ResponseResult( context, response.StatusCode, response.Message );

                    return;
                }

                // On success the body is the load as zipped JSON in Base64. On failure only the
                // Message is sent, with its own status code.
                ResponseResult( context, response.StatusCode, response.Data );
            }
			catch (Exception ex)
			{
				// The response body is ex.Message, sent as text/plain.
				ResponseResultError(context, ex);
			}
		}
	}
}
