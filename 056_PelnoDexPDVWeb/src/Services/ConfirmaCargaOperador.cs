/*
 * Confirms an operator's load after the same authentication and configuration checks that
 * ChecaCargaOperador makes. The company and operator ids are read from headers, and ConfirmarCarga
 * is called on the operator repository. The response has no data, and exceptions become a 500 with
 * the message.
 */
using System;
using System.Web;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.Utils;

namespace PelnoDex.PDV.Web.Services
{
	public class ConfirmaCargaOperador : HttpHandler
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

                var empresaId = Convert.ToInt32(context.Request.Headers["Empresa"]);
                // A missing header becomes 0, and a non-numeric value throws into the catch.
                var operadorId = Convert.ToDouble(context.Request.Headers["Operador"]);

                // Confirmation and the pending-load check in ChecaCargaOperador both go through
                // the operator repository with the same two header values.
                GetOperadorRepository( empresaId ).ConfirmarCarga( operadorId );
                // The response model is built only after ConfirmarCarga returns. An exception from
                // the confirmation skips it and goes to the catch.
                var response = ResponseModel<string>.OK( null );

                if ( !response.IsSuccessful )
                {
                    ResponseResult( context, response.StatusCode, response.Message );

                    return;
                }

                // This overload writes the response's Status text as the body.
                ResponseResult( context, response.StatusCode );
            }
			catch (Exception ex)
			{
				ResponseResultError(context, ex);
			}
		}
	}
}
