using Veltatec.Base.Utils;
using Veltatec.Integrator.Lib.Enums;
using Veltatec.Serialization.Serializers;
using PelnoDex.PDV.Args;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Service;
using PelnoDex.PDV.Database;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Exceptions;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Helpers;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace PelnoDex.PDV.Data.Sync
{
    /// <summary>
    /// Base of SendData and ReceiveData: the back office's SOAP service (PDVService.asmx) and its
    /// REST api/ routes, both reached from the web-service URL of the global preferences, and the
    /// error reporting the sync forms subscribe to.
    /// </summary>
    public abstract class DataSync
    {
        protected const int DEFAULT_TIME_OUT = 100000;
        protected const int LONG_TIME_OUT = 600000;

        private int timeout;

        public event EventHandler<SyncDataErrorEventArgs> SyncDataError;

        protected PDVService Service { get; private set; }

        /// <summary>
        /// Root of the REST routes: scheme://host:port/virtual-directory/api.
        /// </summary>
        protected string UrlBase { get; private set; }

        protected int EmpresaId { get; private set; }

        protected static bool IsFirebirdDialect => DatabaseDialect.IsFirebirdDialect;

        protected static bool IsMySqlDialect => DatabaseDialect.IsMySqlDialect;

        /// <summary>
        /// Takes the back office from the configured web-service URL, e.g.
        /// http://host:8989/PDVWeb/Services/PDVService.asmx.
        /// </summary>
        protected void Configure(int timeout)
        {
            var uri = new Uri(AppConfig.Sistema.WebServiceUrl);
            Configure(timeout, (int)AppConfig.Empresa.Id, uri.Scheme, uri.Host, uri.Port.ToString(), uri.Segments[1].Replace("/", ""));
        }

        public void Configure(int timeout, int empresaId, string ip, string porta, string diretorioVirtual)
        {
            Configure(timeout, empresaId, new Uri(AppConfig.Sistema.WebServiceUrl).Scheme, ip, porta, diretorioVirtual);
        }

        private void Configure(int timeout, int empresaId, string scheme, string ip, string porta, string diretorioVirtual)
        {
            this.timeout = timeout;
            EmpresaId = empresaId;
            UrlBase = $"{scheme}://{ip}:{porta}/{diretorioVirtual}/api";
            Service = new PDVService
            {
                Url = $"{scheme}://{ip}:{porta}/{diretorioVirtual}/Services/PDVService.asmx",
                Timeout = timeout
            };
            Service.SetUserCredentials(empresaId, AppConfig.Empresa.Cnpj, AssemblyUtils.GetVersion(Assembly.GetExecutingAssembly(), false));
        }

        protected TimeSpan GetTimeout() => TimeSpan.FromMilliseconds(timeout);

        protected T GetAsModel<T>(string resource) => PdvApiHelper.GetAsModel<T>(UrlBase, resource, EmpresaId, GetTimeout());

        protected Task<T> GetAsModelAsync<T>(string resource) => PdvApiHelper.GetAsModelAsync<T>(UrlBase, resource, EmpresaId, GetTimeout());

        protected (T, ApplicationType?) GetAsModelWithApplicationType<T>(string resource) =>
            PdvApiHelper.GetAsModelWithApplicationType<T>(UrlBase, resource, EmpresaId, GetTimeout());

        protected T PostAsModel<T>(string resource, object obj) => PdvApiHelper.PostAsModel<T>(UrlBase, resource, obj, EmpresaId, GetTimeout());

        protected void Post(string resource) => PdvApiHelper.Post(UrlBase, resource, EmpresaId, GetTimeout());

        protected Task PostAsync(string resource, object obj) => PdvApiHelper.PostAsync(UrlBase, resource, obj, EmpresaId, GetTimeout());

        /// <summary>
        /// JSON of the object, zipped, as the service's importer unpacks it.
        /// </summary>
        protected static byte[] Compress<T>(T obj) => CompressUtils.Zip(JsonSerializer.ToJson(obj));

        /// <summary>
        /// Text that is already JSON is zipped as it is.
        /// </summary>
        protected static byte[] Compress(string json) => CompressUtils.Zip(json);

        /// <summary>
        /// Reports the error to the subscribers (the sync forms rethrow it); without subscribers the
        /// error is dropped and the sync goes on with the next entity.
        /// </summary>
        protected void OnSyncDataError(Exception ex, PdvEntity entity = null)
        {
            SyncDataError?.Invoke((object)entity ?? this, new SyncDataErrorEventArgs(ex));
        }

        /// <summary>
        /// The server's error, rebuilt as the exception type it names when that type is known here.
        /// </summary>
        protected static Exception GetWsException(WsResult wsResult)
        {
            try
            {
                wsResult.CheckResult();
            }
            catch (Exception ex)
            {
                return ex;
            }
            return new WsResultException(wsResult?.Erro);
        }

        protected static Exception GetWsException(WsResult wsResult, PdvEntity entity) =>
            new WsResultException(wsResult?.Erro, entity?.TableAttribute?.Description, entity?.FirstKey);

        protected static Exception GetWsException(Exception ex, PdvEntity entity) =>
            new WsResultException(ExceptionUtils.GetMessages(ex), entity?.TableAttribute?.Description, entity?.FirstKey);

        protected static Exception GetWsException(Exception ex, string tableName) =>
            new WsResultException($"Tabela '{tableName}':{NewLine(1)}{ExceptionUtils.GetMessages(ex)}", ex);

        protected static Exception GetWsException(string message) => new WsResultException(message);

        /// <summary>
        /// The back office has put this till out of operation; its reason is the message.
        /// </summary>
        protected static Exception GetWsExceptionFromModoInoperanteMotivo() =>
            new InvalidOperationException(AppConfig.Ambiente.ModoInoperanteMotivo);

        protected static string NewLine(int total = 1) => StringUtils.NewLine(total);
    }
}
