/*
 * Runs a TCP listener for Gertec micro-terminals and keeps one MicroTerminalVeltatec per client IP
 * in the static IpDictionary, which the terminals' session threads also update. StartListening
 * blocks its caller: it issues one BeginAccept at a time and waits on allDone until AcceptCallback
 * has handled that connection, checking an abort flag every 500 ms. AcceptCallback decides whether
 * a connection starts a new terminal, revives one that waits for a new socket, or is refused.
 */
using Veltatec.Terminal.Gertec.Classes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using System.Threading;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Recursos.Contracts;

namespace PelnoDex.Web.Recursos.TerminalComandaGertec.Classes.Servidor
{
    public class TerminalGertecServidor
    {
        public EmpresaVO Empresa { get; set; }
        public static ConcurrentDictionary<string, MicroTerminalVeltatec> IpDictionary { get; private set; } = new ConcurrentDictionary<string, MicroTerminalVeltatec>();
        public TerminalGertecServidor(EmpresaVO empresa)
        {
            Empresa = empresa;
        }
        /// <summary>
        /// Blocks inside Main until the listener is aborted, so the server object is returned only
        /// after shutdown.
        /// </summary>
        public static TerminalGertecServidor Start(EmpresaVO empresa)
        {
            TerminalGertecServidor TerminalGertecServidor = new TerminalGertecServidor(empresa);
            TerminalGertecServidor.Main();
            return TerminalGertecServidor;
        }
        public void Main()
        {
            try
            {
                StartListening();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        #region Async Server Events
        // Thread signal.  
        public static ManualResetEvent allDone = new ManualResetEvent(false);

        public class StateObject
        {
            // Client  socket.  
            public Socket ClientSocket = null;
            // Size of receive buffer.  
            public const int BufferSize = 1024;
            // Receive buffer.  
            public byte[] buffer = new byte[BufferSize];
            // Received data string.  
            public StringBuilder sb = new StringBuilder();
        }

        /// <summary>
        /// Binds every IPv4 address on port 6550 with a backlog of 20 pending connections.
        /// </summary>
        public void StartListening()
        {
            // Create a TCP/IP socket.  
            Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Bind the socket to the local endpoint and listen for incoming connections.  
            IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, 6550);
            listener.Bind(localEndPoint);
            listener.Listen(20);
            // Replacing the static dictionary drops entries left by an earlier run; terminals
            // remove themselves from whichever instance is current.
            IpDictionary = new ConcurrentDictionary<string, MicroTerminalVeltatec>();
            bool keepRunning = true;
            while (keepRunning)
            {
                // Set the event to nonsignaled state.  
                allDone.Reset();
                // Start an asynchronous socket to listen for connections.  
                listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);
                // Wait until a connection is made before continuing. 
                while (!allDone.WaitOne(500))
                {
                    // On abort, closing the listener completes the pending BeginAccept with an
                    // error, which AcceptCallback handles. Closing each terminal's socket makes
                    // its blocked Receive fail, so ReceiveGE returns null and every session loop
                    // ends.
                    if (TerminalComandaGertecAssistent.ThreadTerminalComandaGertec.IsAbort)
                    {
                        if (listener.Connected)
                            listener.Shutdown(SocketShutdown.Both);
                        listener.Close();
                        listener.Dispose();
                        foreach (var thread in IpDictionary)
                        {
                            var socket = thread.Value.Socket;
                            if (socket.Connected)
                                socket.Shutdown(SocketShutdown.Both);
                            socket.Close();
                            socket.Dispose();
                        }
                        TerminalComandaGertecAssistent.ThreadTerminalComandaGertec = null;
                        keepRunning = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread for each accepted connection and ends by setting allDone on
        /// every path, so the listening loop can issue the next BeginAccept. A failed EndAccept, as
        /// when the listener is closed, just signals and returns.
        /// </summary>
        public void AcceptCallback(IAsyncResult asyncResult)
        {
            // Get the socket that handles the client request. 
            Socket listener = (Socket)asyncResult.AsyncState;
            Socket socket = null;
            try
            {
                socket = listener.EndAccept(asyncResult);
            }
            catch 
            {
                allDone.Set();
                return;
            }

            // Terminals are keyed by remote IP only, so a reconnect from the same device finds its
            // old entry whatever its source port.
            string ip = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
            if (!IpDictionary.ContainsKey(ip))
            {
                // A new IP gets its own terminal object and session thread.
                MicroTerminalVeltatec TerminalComanda = new MicroTerminalVeltatec(Empresa) { Socket = socket, Ip = ip };
                while (!IpDictionary.TryAdd(ip, TerminalComanda))
                    continue;
                /**para abortar a thread, tem que mudar a chave da propriedade isAbort
                **/
                TerminalComanda.InitThread();
            }
            else
            {
                MicroTerminalVeltatec TerminalComanda = IpDictionary[ip];
                // A terminal whose session has ended takes the new socket and gets a fresh session
                // thread, and InitThread first waits for the old thread to exit. While the session
                // is still active, the connection is refused and the IP's entry is dropped, so the
                // next connection from that IP starts a fresh terminal object.
                if (TerminalComanda.IsWaitingNewSocket)
                {
                    TerminalComanda.Socket = socket;
                    TerminalComanda.IsWaitingNewSocket = false;
                    TerminalComanda.InitThread();
                }
                else
                {
                    //remove o ip do dicionario
                    while (!IpDictionary.TryRemove(ip, out var thread))
                        continue;
                    // The refused socket is shut down and closed, while the running session keeps
                    // its own socket.
                    socket.Shutdown(SocketShutdown.Both);
                    socket.Close();
                }
            }
            // Signal the main thread to continue.  
            allDone.Set();
        }
        #endregion
    }
}
