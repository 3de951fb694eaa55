using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ApiServers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Veltatec.Api.Shared.Utils;
using Xunit;

namespace Veltatec.Api.Tests
{
    /// <summary>
    /// Starts the stand-in of the vendor servers on a free localhost port and points the clients
    /// at it through the VeltatecApiHost setting.
    /// </summary>
    public class ApiServersFixture : IDisposable
    {
        public const string Cnpj = "11.222.333/0001-81";

        public ApiServer Server { get; }
        public string Host { get; }

        public ApiServersFixture()
        {
            var port = FreePort();
            Server = new ApiServer(port);
            Server.Start();
            Host = $"http://127.0.0.1:{port}";
            Environment.SetEnvironmentVariable(ApiUrlUtils.HOST_SETTING, Host);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs the action with the clients pointed at a port where nothing listens.
        /// </summary>
        public async Task ServerDown(Func<Task> action)
        {
            Environment.SetEnvironmentVariable(ApiUrlUtils.HOST_SETTING, $"http://127.0.0.1:{FreePort()}");
            try { await action(); }
            finally { Environment.SetEnvironmentVariable(ApiUrlUtils.HOST_SETTING, Host); }
        }

        /// <summary>
        /// Plays the other side of a server (the payer's bank, the marketplace).
        /// </summary>
        public async Task<JObject> Post(string path, object body)
        {
            using (var client = new HttpClient())
            {
                var response = await client.PostAsync(Host + path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
                return JObject.Parse(await response.Content.ReadAsStringAsync());
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(ApiUrlUtils.HOST_SETTING, null);
            Server.Dispose();
        }
    }

    [CollectionDefinition("ApiServers")]
    public class ApiServersCollection : ICollectionFixture<ApiServersFixture>
    {
    }
}
