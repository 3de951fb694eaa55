// Stand-in plumbing for the pump controllers: a localhost TCP listener that hands each client to a
// protocol on its own thread.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PumpControllers
{
    public abstract class TcpServer : IDisposable
    {
        private readonly TcpListener listener;

        protected TcpServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = listener.AcceptTcpClient();
                        new Thread(() => { using (client) Atender(client.GetStream()); }) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Serves one client until it closes the connection.
        /// </summary>
        protected abstract void Atender(NetworkStream stream);

        public void Dispose() => listener.Stop();
    }
}
