using System;
using System.Web;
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

                // A missing header converts to 0. A non-numeric header throws FormatException,
                // which the catch below answers as 500.
                var empresaId = Convert.ToInt32(context.Request.Headers["Empresa"]);
                var operadorId = Convert.ToDouble(context.Request.Headers["Operador"]);

                // Confirmation goes through the importer, while the pending-load check in
                // ChecaCargaOperador goes through the exporter with the same two header values.
                var response = GetImporter().ConfirmarRecebimentoCargaOperador( empresaId, operadorId );

                if ( !response.IsSuccessful )
                {
                    ResponseResult( context, response.StatusCode, response.Message );

                    return;
                }

                ResponseResult( context, response.StatusCode );
            }
			catch (Exception ex)
			{
				ResponseResultError(context, ex);
			}
		}
	}
}
