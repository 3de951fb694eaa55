/*
 * Base class for the HTTP service handlers. Its static constructor configures every database once
 * per AppDomain. The response helpers all end in the int overload of ResponseResult, which sets
 * the status code and writes the body only when it is non-empty. The importer and exporter are
 * built on first use and kept in static fields. GetOperadorRepository resolves the operator
 * repository through Web API and configures it with a new connection for the company.
 */
using System;
using System.Net;
using System.Web;
using System.Web.Http;
using Veltatec.Integrator.Lib.Enums;
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Exporter;
using PelnoDex.PDV.Web.Helpers;
using PelnoDex.PDV.Web.Importer;
using PelnoDex.PDV.Web.Repositories.Contracts;

namespace PelnoDex.PDV.Web.Services
{
	public class HttpHandler : IHttpHandler
	{
		protected readonly string FalhaNaAutenticacao = $"Houve falha na autenticação do uso do webservice.\nVerifique o a data e hora do seu VELTATEC PDV.";
		protected const string SistemaGestorNaoConfigurado = "Sistema Gestor não configurado.";
		protected const string SistemaGestorSemConexaoComBancoDados = "Sistema Gestor sem conexão com o banco de dados.";

		/// <summary>
		/// False makes ASP.NET create a new handler instance for each request.
		/// </summary>
		public bool IsReusable => false;

		private static IImporter importer;
		private static IExporter exporter;

		static HttpHandler()
		{
			try
			{
				// Errors are ignored so that the type initializer can't throw, which would fail
				// every later use of the class.
				DatabaseHelper.ConfigureAllDatabases();
			}
			catch { }
		}

		public virtual void ProcessRequest(HttpContext context)
		{
		}

		protected void ResponseResultOK(HttpContext context)
		{
			ResponseResultOK(context, (string)null);
		}

		protected void ResponseResultOK(HttpContext context, string content)
		{
			ResponseResult(context, HttpStatusCode.OK, content);
		}

		protected void ResponseResultError(HttpContext context, Exception ex)
		{
			ResponseResult(context, HttpStatusCode.InternalServerError, ex.Message);
		}

		protected void ResponseResult(HttpContext context, HttpStatusCode statusCode)
		{
			// The Status text is read before the new code is assigned, so it reflects the code the
			// response had until then.
			ResponseResult(context, statusCode, context.Response.Status);
		}

		protected void ResponseResult(HttpContext context, int statusCode)
		{
			context.Response.StatusCode = statusCode;
		}

		protected void ResponseResult(HttpContext context, int statusCode, string content)
		{
			context.Response.StatusCode = statusCode;

			// Null or empty content sets only the status code.
			if (!string.IsNullOrEmpty(content))
			{
				context.Response.Write(content);
			}
		}

		protected void ResponseResult(HttpContext context, HttpStatusCode statusCode, string content)
		{
			ResponseResult(context, (int)statusCode, content);
		}

		protected static IImporter GetImporter()
		{
			// The importer is built on the first call from the ApplicationType at that moment.
			// Later calls reuse it, even if the preference changes.
			importer = importer ?? (importer = ImporterFactory.CreateImporter(Preferences.ApplicationType));

			return importer;
		}

		protected static IExporter GetExporter()
		{
			// The exporter is cached the same way as the importer.
			exporter = exporter ?? (exporter = ExporterFactory.CreateExporter(Preferences.ApplicationType));

			return exporter;
		}

		/// <summary>
		/// The operator repository of the configured management system, as the Web API resolves it,
		/// on a connection to the company's database.
		/// </summary>
		protected static IOperadorRepository GetOperadorRepository(int empresaId)
		{
			var repository = (IOperadorRepository)GlobalConfiguration.Configuration.DependencyResolver.GetService(typeof(IOperadorRepository));
			var dbContext = new DbContext();
			// Configure gives the repository the new connection and the company id. The connection
			// does not come from RepositoryFactory.
			dbContext.CreateConnection(empresaId);
			repository.Configure(dbContext.Connection, empresaId);

			return repository;
		}
	}
}
