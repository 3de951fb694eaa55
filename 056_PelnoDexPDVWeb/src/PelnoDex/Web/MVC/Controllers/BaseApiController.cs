/*
 * Base class for the Web API controllers, shaping their responses and turning request checks into
 * exceptions. Actions call ValidateResquest to check Basic authentication, the presence of
 * database configuration and a working connection for the company in the headers, and to bind a
 * repository to that connection. Each failed check throws a typed exception, which
 * InternalServerError maps to an unauthorized, service-unavailable or internal-error result. Ok
 * converts simple values to text before passing them, with the configured application type, to the
 * result helpers.
 */
using Veltatec.Base.Utils;
using Newtonsoft.Json;
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Web.Controllers.Results;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Exceptions;
using PelnoDex.PDV.Web.Helpers;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Utils;
using System;
using System.Collections;
using System.Data.Common;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Results;

namespace PelnoDex.Web.MVC.Controllers
{
    public abstract class BaseApiController : ApiController
    {
        protected readonly string FalhaNaAutenticacao = $"Houve falha na autenticação do uso do PDV Web - API.{StringUtils.NewLine()}Verifique o a data e hora do seu VERTEX PDV.";
        protected const string SistemaGestorNaoConfigurado = "Sistema Gestor não configurado.";
        protected const string SistemaGestorSemConexaoComBancoDados = "Sistema Gestor sem conexão com o banco de dados.";

        protected const string DEFAULT_PREFIX = "api/";

        /// <summary>
        /// ValidateResquest receives its context as a parameter and does not read this property.
        /// </summary>
        protected IDbContext DbContext { get; set; }

        #region Static Constructors

        /// <summary>
        /// Runs once, before the type is first used. Exceptions are discarded so that a database
        /// setup failure cannot leave the type permanently unusable through a type initialization
        /// error.
        /// </summary>
        static BaseApiController()
        {
            try
            {
                DatabaseHelper.ConfigureAllDatabases();
            }
            catch
            {
            }
        }

        #endregion

        /// <summary>
        /// Null properties are left out of the JSON, e.g. an object with Nome "x" and Email null
        /// serializes as {"Nome":"x"}.
        /// </summary>
        public virtual JsonResult<T> Json<T>(T content)
        {
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };

            return base.Json(content, serializerSettings);
        }

        /// <summary>
        /// Hides ApiController.Ok. The checks run in order and the first match wins. The first four
        /// checks test the static type T, and the later ones test the runtime value.
        /// </summary>
        public new IHttpActionResult Ok<T>(T value)
        {
            Type type = typeof(T);

            // string is tested before the IEnumerable branch, because string implements
            // IEnumerable and would otherwise be sent as a sequence.
            if (type == typeof(string))
                return this.Ok(value as string, GetApplicationType());

            if (type.In(typeof(short), typeof(short?), typeof(int), typeof(int?), typeof(long), typeof(long?),
                typeof(decimal), typeof(decimal?), typeof(double), typeof(double?)))
            {
                // Uses the current culture, so decimal 12.5 becomes "12,5" under pt-BR. A null
                // nullable number becomes an empty string.
                string text = value == null ? string.Empty : Convert.ToString(value);
                return this.Ok(text, GetApplicationType());
            }

            // Convert.ToBoolean(null) returns false, so a null bool? is sent as false.
            if (type == typeof(bool) || type == typeof(bool?))
                return this.Ok(Convert.ToBoolean(value), GetApplicationType());

            // Bytes are sent as Base64 text. A null array makes Convert.ToBase64String throw
            // ArgumentNullException.
            if (type == typeof(byte[]))
                return this.Ok(Convert.ToBase64String(value as byte[]), GetApplicationType());

            if (value is IEnumerable enumerable)
                return this.Ok(enumerable, GetApplicationType());

            if (value is IDictionary dictionary)
                return this.Ok(dictionary, GetApplicationType());

            // Covers any other reference type, such as a DTO. A null value of a class type fails
            // both `is` tests and also ends up here.
            if (type.IsClass)
                return this.Ok(value, GetApplicationType());

            // Remaining value types, such as structs or enums, use the plain Web API result, which
            // does not carry the application type.
            return base.Ok(value);
        }

        /// <summary>
        /// Authentication and license failures map to Unauthorized, and configuration failures map
        /// to ServiceUnavailable; each of these passes only the exception message. Any other
        /// exception goes to the internal-error helper together with the application type.
        /// </summary>
        public IHttpActionResult InternalServerError(Exception ex)
        {
            switch (ex)
            {
                case InvalidAuthenticatedException authEx:
                    return this.Unauthorized(authEx.Message, GetApplicationType());

                case InvalidConfigurationException configEx:
                    return this.ServiceUnavailable(configEx.Message, GetApplicationType());

                case InvalidLicenseException licenseEx:
                    return this.Unauthorized(licenseEx.Message, GetApplicationType());

                default:
                    return this.InternalServerError(ex, GetApplicationType());
            }
        }

        protected void ValidateResquest(IDbContext dbContext)
        {
            ValidateResquest(dbContext, out _, out _);
        }

        protected void ValidateResquest(IDbContext dbContext, IRepository repository)
        {
            ValidateResquest(dbContext, out DbConnection connection, out int empresaId);

            // The repository receives the connection and company id only after every check has
            // passed, so it is configured before the action uses it.
            repository.Configure(connection, empresaId);
        }

        /// <summary>
        /// The order matters: authentication is checked before any database work, and the
        /// connection is created for the company id before it is tested. A missing Empresa header
        /// gives company 0.
        /// </summary>
        private void ValidateResquest(IDbContext dbContext, out DbConnection connection, out int empresaId)
        {
            if (!AuthorizationUtils.IsAuthenticated(Request))
            {
                throw new InvalidAuthenticatedException(FalhaNaAutenticacao);
            }

            if (!dbContext.HasConfiguration())
            {
                throw new InvalidConfigurationException(SistemaGestorNaoConfigurado);
            }

            empresaId = GetEmpresaIdFromHeaders();
            dbContext.CreateConnection(empresaId);

            if (!dbContext.TestConnection())
            {
                throw new InvalidConfigurationException(SistemaGestorSemConexaoComBancoDados);
            }

            connection = dbContext.Connection;
        }

        protected int GetEmpresaIdFromHeaders()
        {
            if (!Request.Headers.Contains("Empresa"))
            {
                return 0;
            }

            // Only the first header value is used. A non-numeric value makes Convert.ToInt32 throw
            // FormatException.
            return Convert.ToInt32(Request.Headers.GetValues("Empresa").First());
        }

        protected double GetOperadorIdFromHeaders()
        {
            if (!Request.Headers.Contains("Operador"))
            {
                return 0;
            }

            // Parsed as a double with the current culture, so "1,5" is read as 1.5 under pt-BR.
            return Convert.ToDouble(Request.Headers.GetValues("Operador").First());
        }

        /// <summary>
        /// The enum's numeric value, which Ok and InternalServerError pass to every result helper.
        /// </summary>
        private static int GetApplicationType() =>
            (int)Preferences.ApplicationType;
    }
}
